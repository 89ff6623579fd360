namespace Paratext.ProjectProgress
{
	partial class TasksControl
	{
		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.lstTasksAndChecks = new Paratext.Base.HtmlVirtualListControl();
			this.theme = new Paratext.Base.Themes.ThemeExtender();
			this.tableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.ColumnCount = 1;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.Controls.Add(this.lstTasksAndChecks, 0, 0);
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 1;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(459, 323);
			this.tableLayoutPanel.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel, "text_normal");
			// 
			// lstTasksAndChecks
			// 
			this.lstTasksAndChecks.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lstTasksAndChecks.BackColor = System.Drawing.Color.White;
			this.tableLayoutPanel.SetColumnSpan(this.lstTasksAndChecks, 2);
			this.lstTasksAndChecks.HeaderHtml = "";
			this.lstTasksAndChecks.Location = new System.Drawing.Point(2, 2);
			this.lstTasksAndChecks.Margin = new System.Windows.Forms.Padding(2);
			this.lstTasksAndChecks.Name = "lstTasksAndChecks";
			this.lstTasksAndChecks.Size = new System.Drawing.Size(455, 306);
			this.lstTasksAndChecks.TabIndex = 0;
			// 
			// TasksControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "TasksControl";
			this.Size = new System.Drawing.Size(459, 323);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private Paratext.Base.HtmlVirtualListControl lstTasksAndChecks;
		private Paratext.Base.Themes.ThemeExtender theme;

	}
}

namespace Paratext.WindowMenu
{
	partial class ShareLayoutWithProjectsForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lblShareWithProject = new System.Windows.Forms.Label();
			this.cmbAvailableScrTexts = new Paratext.Base.ScrTextComboBox();
			this.lblCurrentlySharedWith = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.listSharedProjects = new System.Windows.Forms.CheckedListBox();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.lblShareWithProject, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.cmbAvailableScrTexts, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblCurrentlySharedWith, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.btnClose, 2, 4);
			this.tableLayoutPanel1.Controls.Add(this.listSharedProjects, 0, 3);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 5;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(384, 261);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// lblShareWithProject
			// 
			this.lblShareWithProject.AutoSize = true;
			this.lblShareWithProject.Location = new System.Drawing.Point(3, 3);
			this.lblShareWithProject.Margin = new System.Windows.Forms.Padding(3);
			this.lblShareWithProject.Name = "lblShareWithProject";
			this.lblShareWithProject.Size = new System.Drawing.Size(95, 13);
			this.lblShareWithProject.TabIndex = 2;
			this.lblShareWithProject.Text = "Share with project:";
			this.lblShareWithProject.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cmbAvailableScrTexts
			// 
			this.cmbAvailableScrTexts.AllowNone = false;
			this.tableLayoutPanel1.SetColumnSpan(this.cmbAvailableScrTexts, 3);
			this.cmbAvailableScrTexts.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cmbAvailableScrTexts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAvailableScrTexts.FormattingEnabled = true;
			this.cmbAvailableScrTexts.Location = new System.Drawing.Point(3, 22);
			this.cmbAvailableScrTexts.Name = "cmbAvailableScrTexts";
			this.cmbAvailableScrTexts.Size = new System.Drawing.Size(378, 21);
			this.cmbAvailableScrTexts.TabIndex = 3;
			this.cmbAvailableScrTexts.SelectedIndexChanged += new System.EventHandler(this.cmbAvailableScrTexts_SelectedIndexChanged);
			// 
			// lblCurrentlySharedWith
			// 
			this.lblCurrentlySharedWith.AutoSize = true;
			this.lblCurrentlySharedWith.Location = new System.Drawing.Point(3, 58);
			this.lblCurrentlySharedWith.Margin = new System.Windows.Forms.Padding(3, 12, 3, 3);
			this.lblCurrentlySharedWith.Name = "lblCurrentlySharedWith";
			this.lblCurrentlySharedWith.Size = new System.Drawing.Size(108, 13);
			this.lblCurrentlySharedWith.TabIndex = 5;
			this.lblCurrentlySharedWith.Text = "Currently shared with:";
			this.lblCurrentlySharedWith.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// btnClose
			// 
			this.btnClose.Location = new System.Drawing.Point(306, 235);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 7;
			this.btnClose.Text = "Close";
			this.btnClose.UseVisualStyleBackColor = true;
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// listSharedProjects
			// 
			this.listSharedProjects.CheckOnClick = true;
			this.tableLayoutPanel1.SetColumnSpan(this.listSharedProjects, 3);
			this.listSharedProjects.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listSharedProjects.FormattingEnabled = true;
			this.listSharedProjects.Location = new System.Drawing.Point(3, 77);
			this.listSharedProjects.Name = "listSharedProjects";
			this.listSharedProjects.Size = new System.Drawing.Size(378, 152);
			this.listSharedProjects.TabIndex = 8;
			// 
			// ShareLayoutWithProjectsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(384, 261);
			this.Controls.Add(this.tableLayoutPanel1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "ShareLayoutWithProjectsForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Share layout: {0}";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label lblShareWithProject;
		private Paratext.Base.ScrTextComboBox cmbAvailableScrTexts;
		private System.Windows.Forms.Label lblCurrentlySharedWith;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.CheckedListBox listSharedProjects;
	}
}

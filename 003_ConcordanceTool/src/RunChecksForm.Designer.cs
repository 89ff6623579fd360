namespace ConcordanceTool
{
	partial class RunChecksForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunChecksForm));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.uiRunChecks = new System.Windows.Forms.Button();
			this.uiClose = new System.Windows.Forms.Button();
			this.uiChecksList = new System.Windows.Forms.CheckedListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.uiSelectAllNone = new System.Windows.Forms.CheckBox();
			this.helpBoxControl1 = new Paratext.Base.Help.HelpBoxControlProxy();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.uiRunChecks, 0, 4);
			this.tableLayoutPanel1.Controls.Add(this.uiClose, 1, 4);
			this.tableLayoutPanel1.Controls.Add(this.uiChecksList, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.uiSelectAllNone, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.helpBoxControl1, 0, 2);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 5;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(362, 429);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// uiRunChecks
			// 
			this.uiRunChecks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.uiRunChecks.AutoSize = true;
			this.uiRunChecks.Location = new System.Drawing.Point(205, 403);
			this.uiRunChecks.Name = "uiRunChecks";
			this.uiRunChecks.Size = new System.Drawing.Size(76, 23);
			this.uiRunChecks.TabIndex = 0;
			this.uiRunChecks.Text = "Run Checks";
			this.uiRunChecks.UseVisualStyleBackColor = true;
			this.uiRunChecks.Click += new System.EventHandler(this.uiRunChecks_Click);
			// 
			// uiClose
			// 
			this.uiClose.AutoSize = true;
			this.uiClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.uiClose.Location = new System.Drawing.Point(287, 403);
			this.uiClose.Name = "uiClose";
			this.uiClose.Size = new System.Drawing.Size(72, 23);
			this.uiClose.TabIndex = 1;
			this.uiClose.Text = "Close";
			this.uiClose.UseVisualStyleBackColor = true;
			// 
			// uiChecksList
			// 
			this.uiChecksList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.uiChecksList.CheckOnClick = true;
			this.tableLayoutPanel1.SetColumnSpan(this.uiChecksList, 2);
			this.uiChecksList.FormattingEnabled = true;
			this.uiChecksList.IntegralHeight = false;
			this.uiChecksList.Location = new System.Drawing.Point(3, 16);
			this.uiChecksList.Name = "uiChecksList";
			this.uiChecksList.Size = new System.Drawing.Size(356, 231);
			this.uiChecksList.TabIndex = 2;
			this.uiChecksList.SelectedIndexChanged += new System.EventHandler(this.uiChecksList_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(3, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(108, 13);
			this.label1.TabIndex = 3;
			this.label1.Text = "Select checks to run:";
			// 
			// uiSelectAllNone
			// 
			this.uiSelectAllNone.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.uiSelectAllNone, 2);
			this.uiSelectAllNone.Location = new System.Drawing.Point(3, 380);
			this.uiSelectAllNone.Name = "uiSelectAllNone";
			this.uiSelectAllNone.Size = new System.Drawing.Size(117, 17);
			this.uiSelectAllNone.TabIndex = 4;
			this.uiSelectAllNone.Text = "Select/Deselect All";
			this.uiSelectAllNone.UseVisualStyleBackColor = true;
			this.uiSelectAllNone.CheckStateChanged += new System.EventHandler(this.uiSelectAllNone_CheckStateChanged);
			// 
			// helpBoxControl1
			// 
			this.helpBoxControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.helpBoxControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tableLayoutPanel1.SetColumnSpan(this.helpBoxControl1, 2);
			this.helpBoxControl1.Text = resources.GetString("helpBoxControl1.HelpText");
			this.helpBoxControl1.Location = new System.Drawing.Point(2, 252);
			this.helpBoxControl1.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.helpBoxControl1.Name = "helpBoxControl1";
			this.helpBoxControl1.Size = new System.Drawing.Size(358, 123);
			this.helpBoxControl1.TabIndex = 5;
			// 
			// RunChecksForm
			// 
			this.AcceptButton = this.uiRunChecks;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.uiClose;
			this.ClientSize = new System.Drawing.Size(386, 453);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "RunChecksForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Checking";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Button uiRunChecks;
		private System.Windows.Forms.Button uiClose;
		private System.Windows.Forms.CheckedListBox uiChecksList;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox uiSelectAllNone;
		private Paratext.Base.Help.HelpBoxControlProxy helpBoxControl1;
	}
}

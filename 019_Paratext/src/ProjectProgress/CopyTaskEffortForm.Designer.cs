namespace Paratext.ProjectProgress
{
    partial class CopyTaskEffortForm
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tblCopyEffortLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lblProjectPlan = new System.Windows.Forms.Label();
            this.lblTaskToCopy = new System.Windows.Forms.Label();
            this.cmbSourcePlan = new System.Windows.Forms.ComboBox();
            this.cmbSourceTask = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblEasiestBooks = new System.Windows.Forms.Label();
            this.lblEasyBooks = new System.Windows.Forms.Label();
            this.lblModerateBooks = new System.Windows.Forms.Label();
            this.lblDifficultBooks = new System.Windows.Forms.Label();
            this.lblEasiestVpd = new System.Windows.Forms.Label();
            this.lblEasyVpd = new System.Windows.Forms.Label();
            this.lblModerateVpd = new System.Windows.Forms.Label();
            this.lblDifficultVpd = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.helpBoxControl = new Paratext.Base.Help.HelpBoxControlProxy();
            this.theme = new Paratext.Base.Themes.ThemeExtender();
            this.tblCopyEffortLayout.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
            this.SuspendLayout();
            //
            // tblCopyEffortLayout
            //
            this.tblCopyEffortLayout.ColumnCount = 5;
            this.tblCopyEffortLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tblCopyEffortLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblCopyEffortLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblCopyEffortLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tblCopyEffortLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tblCopyEffortLayout.Controls.Add(this.lblProjectPlan, 1, 0);
            this.tblCopyEffortLayout.Controls.Add(this.lblTaskToCopy, 2, 0);
            this.tblCopyEffortLayout.Controls.Add(this.cmbSourcePlan, 1, 1);
            this.tblCopyEffortLayout.Controls.Add(this.cmbSourceTask, 2, 1);
            this.tblCopyEffortLayout.Controls.Add(this.groupBox1, 1, 2);
            this.tblCopyEffortLayout.Controls.Add(this.btnOk, 2, 4);
            this.tblCopyEffortLayout.Controls.Add(this.btnCancel, 3, 4);
            this.tblCopyEffortLayout.Controls.Add(this.helpBoxControl, 1, 3);
            this.tblCopyEffortLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tblCopyEffortLayout.Location = new System.Drawing.Point(0, 0);
            this.tblCopyEffortLayout.Name = "tblCopyEffortLayout";
            this.tblCopyEffortLayout.RowCount = 5;
            this.tblCopyEffortLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblCopyEffortLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblCopyEffortLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblCopyEffortLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblCopyEffortLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tblCopyEffortLayout.Size = new System.Drawing.Size(471, 255);
            this.tblCopyEffortLayout.TabIndex = 3;
            this.theme.SetThemeForeColor(this.tblCopyEffortLayout, "text_normal");
            //
            // lblProjectPlan
            //
            this.lblProjectPlan.AutoSize = true;
            this.lblProjectPlan.Location = new System.Drawing.Point(13, 0);
            this.lblProjectPlan.Name = "lblProjectPlan";
            this.lblProjectPlan.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.lblProjectPlan.Size = new System.Drawing.Size(28, 23);
            this.lblProjectPlan.TabIndex = 0;
            this.lblProjectPlan.Text = "Plan";
            this.theme.SetThemeForeColor(this.lblProjectPlan, "text_normal");
            //
            // lblTaskToCopy
            //
            this.lblTaskToCopy.AutoSize = true;
            this.lblTaskToCopy.Location = new System.Drawing.Point(198, 0);
            this.lblTaskToCopy.Name = "lblTaskToCopy";
            this.lblTaskToCopy.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.lblTaskToCopy.Size = new System.Drawing.Size(31, 23);
            this.lblTaskToCopy.TabIndex = 1;
            this.lblTaskToCopy.Text = "Task";
            this.theme.SetThemeForeColor(this.lblTaskToCopy, "text_normal");
            //
            // cmbSourcePlan
            //
            this.cmbSourcePlan.Dock = System.Windows.Forms.DockStyle.Top;
            this.cmbSourcePlan.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSourcePlan.FormattingEnabled = true;
            this.cmbSourcePlan.Location = new System.Drawing.Point(13, 26);
            this.cmbSourcePlan.Name = "cmbSourcePlan";
            this.cmbSourcePlan.Size = new System.Drawing.Size(179, 21);
            this.cmbSourcePlan.TabIndex = 3;
            this.theme.SetThemeForeColor(this.cmbSourcePlan, "text_normal");
            this.cmbSourcePlan.SelectedIndexChanged += new System.EventHandler(this.cmbSourcePlan_SelectedIndexChanged);
            //
            // cmbSourceTask
            //
            this.tblCopyEffortLayout.SetColumnSpan(this.cmbSourceTask, 2);
            this.cmbSourceTask.Dock = System.Windows.Forms.DockStyle.Top;
            this.cmbSourceTask.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSourceTask.FormattingEnabled = true;
            this.cmbSourceTask.Location = new System.Drawing.Point(198, 26);
            this.cmbSourceTask.Name = "cmbSourceTask";
            this.cmbSourceTask.Size = new System.Drawing.Size(260, 21);
            this.cmbSourceTask.TabIndex = 4;
            this.theme.SetThemeForeColor(this.cmbSourceTask, "text_normal");
            this.cmbSourceTask.SelectedIndexChanged += new System.EventHandler(this.cmbSourceTask_SelectedIndexChanged);
            //
            // groupBox1
            //
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.tblCopyEffortLayout.SetColumnSpan(this.groupBox1, 3);
            this.groupBox1.Controls.Add(this.tableLayoutPanel1);
            this.groupBox1.Location = new System.Drawing.Point(13, 53);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(445, 100);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Expected Rate of Progress (Verses per Day)";
            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lblEasiestBooks, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblEasyBooks, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblModerateBooks, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblDifficultBooks, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblEasiestVpd, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblEasyVpd, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblModerateVpd, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblDifficultVpd, 1, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(439, 81);
            this.tableLayoutPanel1.TabIndex = 0;
            this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
            //
            // lblEasiestBooks
            //
            this.lblEasiestBooks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblEasiestBooks.AutoSize = true;
            this.lblEasiestBooks.Location = new System.Drawing.Point(3, 3);
            this.lblEasiestBooks.Name = "lblEasiestBooks";
            this.lblEasiestBooks.Size = new System.Drawing.Size(84, 13);
            this.lblEasiestBooks.TabIndex = 6;
            this.lblEasiestBooks.Text = "Easiest books";
            this.theme.SetThemeForeColor(this.lblEasiestBooks, "text_normal");
            //
            // lblEasyBooks
            //
            this.lblEasyBooks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblEasyBooks.AutoSize = true;
            this.lblEasyBooks.Location = new System.Drawing.Point(3, 23);
            this.lblEasyBooks.Name = "lblEasyBooks";
            this.lblEasyBooks.Size = new System.Drawing.Size(84, 13);
            this.lblEasyBooks.TabIndex = 7;
            this.lblEasyBooks.Text = "Easy books";
            this.theme.SetThemeForeColor(this.lblEasyBooks, "text_normal");
            //
            // lblModerateBooks
            //
            this.lblModerateBooks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblModerateBooks.AutoSize = true;
            this.lblModerateBooks.Location = new System.Drawing.Point(3, 43);
            this.lblModerateBooks.Name = "lblModerateBooks";
            this.lblModerateBooks.Size = new System.Drawing.Size(84, 13);
            this.lblModerateBooks.TabIndex = 8;
            this.lblModerateBooks.Text = "Moderate books";
            this.theme.SetThemeForeColor(this.lblModerateBooks, "text_normal");
            //
            // lblDifficultBooks
            //
            this.lblDifficultBooks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDifficultBooks.AutoSize = true;
            this.lblDifficultBooks.Location = new System.Drawing.Point(3, 64);
            this.lblDifficultBooks.Name = "lblDifficultBooks";
            this.lblDifficultBooks.Size = new System.Drawing.Size(84, 13);
            this.lblDifficultBooks.TabIndex = 9;
            this.lblDifficultBooks.Text = "Difficult books";
            this.theme.SetThemeForeColor(this.lblDifficultBooks, "text_normal");
            //
            // lblEasiestVpd
            //
            this.lblEasiestVpd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.lblEasiestVpd.AutoSize = true;
            this.lblEasiestVpd.Location = new System.Drawing.Point(93, 3);
            this.lblEasiestVpd.Name = "lblEasiestVpd";
            this.lblEasiestVpd.Size = new System.Drawing.Size(136, 13);
            this.lblEasiestVpd.TabIndex = 10;
            this.lblEasiestVpd.Text = "#Calculated! Don\'t localize!";
            this.theme.SetThemeForeColor(this.lblEasiestVpd, "text_normal");
            //
            // lblEasyVpd
            //
            this.lblEasyVpd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.lblEasyVpd.AutoSize = true;
            this.lblEasyVpd.Location = new System.Drawing.Point(93, 23);
            this.lblEasyVpd.Name = "lblEasyVpd";
            this.lblEasyVpd.Size = new System.Drawing.Size(136, 13);
            this.lblEasyVpd.TabIndex = 11;
            this.lblEasyVpd.Text = "#Calculated! Don\'t localize!";
            this.theme.SetThemeForeColor(this.lblEasyVpd, "text_normal");
            //
            // lblModerateVpd
            //
            this.lblModerateVpd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.lblModerateVpd.AutoSize = true;
            this.lblModerateVpd.Location = new System.Drawing.Point(93, 43);
            this.lblModerateVpd.Name = "lblModerateVpd";
            this.lblModerateVpd.Size = new System.Drawing.Size(136, 13);
            this.lblModerateVpd.TabIndex = 12;
            this.lblModerateVpd.Text = "#Calculated! Don\'t localize!";
            this.theme.SetThemeForeColor(this.lblModerateVpd, "text_normal");
            //
            // lblDifficultVpd
            //
            this.lblDifficultVpd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.lblDifficultVpd.AutoSize = true;
            this.lblDifficultVpd.Location = new System.Drawing.Point(93, 64);
            this.lblDifficultVpd.Name = "lblDifficultVpd";
            this.lblDifficultVpd.Size = new System.Drawing.Size(136, 13);
            this.lblDifficultVpd.TabIndex = 13;
            this.lblDifficultVpd.Text = "#Calculated! Don\'t localize!";
            this.theme.SetThemeForeColor(this.lblDifficultVpd, "text_normal");
            //
            // btnOk
            //
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(302, 229);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 11;
            this.btnOk.Text = "OK";
            this.theme.SetThemeForeColor(this.btnOk, "text_normal");
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            //
            // btnCancel
            //
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(383, 229);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 12;
            this.btnCancel.Text = "Cancel";
            this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
            this.btnCancel.UseVisualStyleBackColor = true;
            //
            // helpBoxControl
            //
            this.helpBoxControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tblCopyEffortLayout.SetColumnSpan(this.helpBoxControl, 3);
            this.helpBoxControl.Text = "Select the plan and task containing the effort you want to copy.\r\nValues that w" +
    "ill be copied are shown in the Expected Rate of Progress box.";
            this.helpBoxControl.Hidden = false;
            this.helpBoxControl.Location = new System.Drawing.Point(12, 158);
            this.helpBoxControl.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.helpBoxControl.Name = "helpBoxControl";
            this.helpBoxControl.Size = new System.Drawing.Size(447, 66);
            this.helpBoxControl.TabIndex = 13;
            //
            // CopyTaskEffortForm
            //
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(471, 255);
            this.Controls.Add(this.tblCopyEffortLayout);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CopyTaskEffortForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Copy Efforts";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CopyTaskEffortForm_KeyDown);
            this.tblCopyEffortLayout.ResumeLayout(false);
            this.tblCopyEffortLayout.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tblCopyEffortLayout;
        private System.Windows.Forms.Label lblProjectPlan;
        private System.Windows.Forms.Label lblTaskToCopy;
        private System.Windows.Forms.ComboBox cmbSourcePlan;
        private System.Windows.Forms.ComboBox cmbSourceTask;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lblEasiestBooks;
        private System.Windows.Forms.Label lblEasyBooks;
        private System.Windows.Forms.Label lblModerateBooks;
        private System.Windows.Forms.Label lblDifficultBooks;
        private System.Windows.Forms.Label lblEasiestVpd;
        private System.Windows.Forms.Label lblEasyVpd;
        private System.Windows.Forms.Label lblModerateVpd;
        private System.Windows.Forms.Label lblDifficultVpd;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private Base.Help.HelpBoxControlProxy helpBoxControl;
        private Base.Themes.ThemeExtender theme;
    }
}

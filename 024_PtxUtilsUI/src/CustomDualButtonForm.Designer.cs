namespace PtxUtils.UI
{
	partial class CustomDualButtonForm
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
			this.components = new System.ComponentModel.Container();
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.btnNo = new System.Windows.Forms.Button();
			this.btnYes = new System.Windows.Forms.Button();
			this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
			this.lblMessage = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnMoreHelp = new System.Windows.Forms.Button();
			this.chkConfirm = new System.Windows.Forms.CheckBox();
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.tableLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.ColumnCount = 5;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.Controls.Add(this.btnNo, 3, 2);
			this.tableLayoutPanel.Controls.Add(this.btnYes, 2, 2);
			this.tableLayoutPanel.Controls.Add(this.pictureBoxIcon, 0, 0);
			this.tableLayoutPanel.Controls.Add(this.lblMessage, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.btnCancel, 4, 2);
			this.tableLayoutPanel.Controls.Add(this.btnMoreHelp, 1, 2);
			this.tableLayoutPanel.Controls.Add(this.chkConfirm, 1, 1);
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 2;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.Size = new System.Drawing.Size(424, 116);
			this.tableLayoutPanel.TabIndex = 0;
			// 
			// btnNo
			// 
			this.btnNo.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnNo.AutoSize = true;
			this.btnNo.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btnNo.Location = new System.Drawing.Point(176, 90);
			this.btnNo.MinimumSize = new System.Drawing.Size(90, 0);
			this.btnNo.Name = "btnNo";
			this.btnNo.Size = new System.Drawing.Size(149, 23);
			this.btnNo.TabIndex = 2;
			this.btnNo.Text = "Replace me! (Don't localize)";
			this.btnNo.UseVisualStyleBackColor = true;
			this.btnNo.Click += new System.EventHandler(this.btnDiscard_Click);
			// 
			// btnYes
			// 
			this.btnYes.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnYes.AutoSize = true;
			this.btnYes.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btnYes.Location = new System.Drawing.Point(21, 90);
			this.btnYes.MinimumSize = new System.Drawing.Size(90, 0);
			this.btnYes.Name = "btnYes";
			this.btnYes.Size = new System.Drawing.Size(149, 23);
			this.btnYes.TabIndex = 1;
			this.btnYes.Text = "Replace me! (Don't localize)";
			this.btnYes.UseVisualStyleBackColor = true;
			this.btnYes.Click += new System.EventHandler(this.btnKeep_Click);
			// 
			// pictureBoxIcon
			// 
			this.pictureBoxIcon.Location = new System.Drawing.Point(3, 3);
			this.pictureBoxIcon.Name = "pictureBoxIcon";
			this.tableLayoutPanel.SetRowSpan(this.pictureBoxIcon, 2);
			this.pictureBoxIcon.Size = new System.Drawing.Size(45, 50);
			this.pictureBoxIcon.TabIndex = 3;
			this.pictureBoxIcon.TabStop = false;
			// 
			// lblMessage
			// 
			this.lblMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.lblMessage.AutoSize = true;
			this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.tableLayoutPanel.SetColumnSpan(this.lblMessage, 4);
			this.lblMessage.Location = new System.Drawing.Point(54, 0);
			this.lblMessage.MaximumSize = new System.Drawing.Size(500, 0);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Padding = new System.Windows.Forms.Padding(8);
			this.lblMessage.Size = new System.Drawing.Size(367, 64);
			this.lblMessage.TabIndex = 0;
			this.lblMessage.Text = "#ReplaceMe! (don't localize)";
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.AutoSize = true;
			this.btnCancel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(331, 90);
			this.btnCancel.MinimumSize = new System.Drawing.Size(90, 0);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(90, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnMoreHelp
			// 
			this.btnMoreHelp.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left)));
			this.btnMoreHelp.AutoSize = true;
			this.btnMoreHelp.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btnMoreHelp.Location = new System.Drawing.Point(54, 90);
			this.btnMoreHelp.MinimumSize = new System.Drawing.Size(90, 0);
			this.btnMoreHelp.Name = "btnMoreHelp";
			this.btnMoreHelp.Size = new System.Drawing.Size(90, 23);
			this.btnMoreHelp.TabIndex = 6;
			this.btnMoreHelp.Text = "More help";
			this.btnMoreHelp.UseVisualStyleBackColor = true;
			this.btnMoreHelp.Visible = false;
			this.btnMoreHelp.Click += new System.EventHandler(this.btnMoreHelp_Click);
			// 
			// chkConfirm
			// 
			this.chkConfirm.AutoSize = true;
			this.tableLayoutPanel.SetColumnSpan(this.chkConfirm, 3);
			this.chkConfirm.Location = new System.Drawing.Point(54, 67);
			this.chkConfirm.Name = "chkConfirm";
			this.chkConfirm.Size = new System.Drawing.Size(158, 17);
			this.chkConfirm.TabIndex = 4;
			this.chkConfirm.Text = "Replace me! (Don't localize)";
			this.chkConfirm.UseVisualStyleBackColor = true;
			this.chkConfirm.CheckedChanged += new System.EventHandler(this.chkConfirm_Checked);
			// 
			// notifyIcon
			// 
			this.notifyIcon.Visible = true;
			// 
			// CustomDualButtonForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(424, 116);
			this.Controls.Add(this.tableLayoutPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CustomDualButtonForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Replace me! (Don't localize)";
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxIcon)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.Button btnNo;
		private System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.PictureBox pictureBoxIcon;
		private System.Windows.Forms.Button btnYes;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnMoreHelp;
		private System.Windows.Forms.CheckBox chkConfirm;
	}
}

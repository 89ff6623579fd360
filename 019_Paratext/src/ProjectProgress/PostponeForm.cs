/*
 * Modal dialog that asks for a later stage to postpone a check to, plus a free-text reason. The
 * caller reads StageId and PostponeReason once the dialog closes with OK. Cancel works through
 * CancelButton and the cancel button's own DialogResult.
 */
using System;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Themes;
using Paratext.Data.ProjectProgress;

namespace Paratext.ProjectProgress
{
	public class PostponeForm
		: System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.ComboBox cmbxPostpone;
		private System.Windows.Forms.Label lblPostpone;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.TextBox txtBxReason;
		private System.Windows.Forms.Label lblReason;
		private ThemeExtender theme;

		private PostponeForm()
		{
			InitializeComponent();
			ParatextLocalizer.Ctrl(this);
		}

		public PostponeForm(ProgressInfo progress, int currentStageIndex, string checkName):
			this()
		{
			// Only stages after the current one are offered, and the first of them is preselected.
			// The current stage therefore must not be the last, or setting index 0 on the empty
			// list throws.
			for (int i = currentStageIndex + 1; i < progress.StageCount; i++)
				 cmbxPostpone.Items.Add(progress.GetStage(i));

			cmbxPostpone.SelectedIndex = 0;
			txtBxReason.Focus();
			// The title keeps a {0} placeholder after localization, and it is filled here with the
			// check name.
			this.Text = string.Format(this.Text, checkName);
		}

		public string StageId => ((Stage)cmbxPostpone.SelectedItem).Id;

		public string PostponeReason => txtBxReason.Text;

		private void btnOK_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.cmbxPostpone = new System.Windows.Forms.ComboBox();
			this.lblPostpone = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.txtBxReason = new System.Windows.Forms.TextBox();
			this.lblReason = new System.Windows.Forms.Label();
			this.theme = new global::Paratext.Base.Themes.ThemeExtender();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.cmbxPostpone, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblPostpone, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.btnCancel, 2, 4);
			this.tableLayoutPanel1.Controls.Add(this.btnOK, 1, 4);
			this.tableLayoutPanel1.Controls.Add(this.txtBxReason, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.lblReason, 0, 2);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 5;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(409, 130);
			this.tableLayoutPanel1.TabIndex = 0;
			this.theme.SetThemeForeColor(this.tableLayoutPanel1, "text_normal");
			// 
			// cmbxPostpone
			// 
			this.cmbxPostpone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.cmbxPostpone, 3);
			this.cmbxPostpone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbxPostpone.FormattingEnabled = true;
			this.cmbxPostpone.Location = new System.Drawing.Point(3, 24);
			this.cmbxPostpone.Name = "cmbxPostpone";
			this.cmbxPostpone.Size = new System.Drawing.Size(403, 21);
			this.cmbxPostpone.TabIndex = 0;
			this.theme.SetThemeForeColor(this.cmbxPostpone, "text_normal");
			// 
			// lblPostpone
			// 
			this.lblPostpone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblPostpone.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblPostpone, 3);
			this.lblPostpone.Location = new System.Drawing.Point(3, 0);
			this.lblPostpone.Name = "lblPostpone";
			this.lblPostpone.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.lblPostpone.Size = new System.Drawing.Size(403, 21);
			this.lblPostpone.TabIndex = 1;
			this.lblPostpone.Text = "Postpone check until stage:";
			this.theme.SetThemeForeColor(this.lblPostpone, "text_normal");
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(331, 104);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.theme.SetThemeForeColor(this.btnCancel, "text_normal");
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(250, 104);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 3;
			this.btnOK.Text = "OK";
			this.theme.SetThemeForeColor(this.btnOK, "text_normal");
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// txtBxReason
			// 
			this.txtBxReason.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.txtBxReason, 3);
			this.txtBxReason.Location = new System.Drawing.Point(3, 76);
			this.txtBxReason.Multiline = true;
			this.txtBxReason.Name = "txtBxReason";
			this.txtBxReason.Size = new System.Drawing.Size(420, 27);
			this.txtBxReason.TabIndex = 4;
			this.theme.SetThemeForeColor(this.txtBxReason, "text_normal");
			// 
			// lblReason
			// 
			this.lblReason.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.lblReason.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.lblReason, 3);
			this.lblReason.Location = new System.Drawing.Point(3, 50);
			this.lblReason.Name = "lblReason";
			this.lblReason.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.lblReason.Size = new System.Drawing.Size(131, 21);
			this.lblReason.TabIndex = 5;
			this.lblReason.Text = "Why is check postponed?";
			this.theme.SetThemeForeColor(this.lblReason, "text_normal");
			// 
			// PostponeForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(409, 130);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(332, 168);
			this.Name = "PostponeForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Postpone Check: {0}";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.theme)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
}

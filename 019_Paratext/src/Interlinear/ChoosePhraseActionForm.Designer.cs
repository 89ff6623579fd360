namespace Paratext.Interlinear
{
	partial class ChoosePhraseActionForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.lblMessage = new System.Windows.Forms.Label();
			this.rbDontUseHere = new System.Windows.Forms.RadioButton();
			this.rbRemovePhrase = new System.Windows.Forms.RadioButton();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Controls.Add(this.lblMessage);
			this.flowLayoutPanel1.Controls.Add(this.rbDontUseHere);
			this.flowLayoutPanel1.Controls.Add(this.rbRemovePhrase);
			this.flowLayoutPanel1.Controls.Add(this.btnOK);
			this.flowLayoutPanel1.Controls.Add(this.btnCancel);
			this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// lblMessage
			// 
			this.lblMessage.AutoSize = true;
			this.lblMessage.MaximumSize = new System.Drawing.Size(380, 0);
			this.lblMessage.Name = "lblMessage";
			// 
			// rbDontUseHere
			// 
			this.rbDontUseHere.AutoSize = true;
			this.rbDontUseHere.Checked = true;
			this.rbDontUseHere.Name = "rbDontUseHere";
			this.rbDontUseHere.Text = "Do not use the phrase here (keep it elsewhere)";
			// 
			// rbRemovePhrase
			// 
			this.rbRemovePhrase.AutoSize = true;
			this.rbRemovePhrase.Name = "rbRemovePhrase";
			this.rbRemovePhrase.Text = "Remove the phrase and its glosses everywhere";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Text = "Cancel";
			// 
			// ChoosePhraseActionForm
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(400, 170);
			this.Controls.Add(this.flowLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChoosePhraseActionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Unlink phrase";
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.RadioButton rbDontUseHere;
		private System.Windows.Forms.RadioButton rbRemovePhrase;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
	}
}

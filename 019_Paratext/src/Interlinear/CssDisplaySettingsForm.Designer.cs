namespace Paratext.Interlinear
{
	partial class CssDisplaySettingsForm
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
			this.chkParseBold = new System.Windows.Forms.CheckBox();
			this.chkParseItalic = new System.Windows.Forms.CheckBox();
			this.chkParseGlossBold = new System.Windows.Forms.CheckBox();
			this.chkParseGlossItalic = new System.Windows.Forms.CheckBox();
			this.chkWordGlossBold = new System.Windows.Forms.CheckBox();
			this.chkWordGlossItalic = new System.Windows.Forms.CheckBox();
			this.chkPhraseGlossBold = new System.Windows.Forms.CheckBox();
			this.chkPhraseGlossItalic = new System.Windows.Forms.CheckBox();
			this.lblParseSize = new System.Windows.Forms.Label();
			this.numParseSize = new System.Windows.Forms.NumericUpDown();
			this.lblParseFade = new System.Windows.Forms.Label();
			this.numParseFade = new System.Windows.Forms.NumericUpDown();
			this.btnClose = new System.Windows.Forms.Button();
			this.flowLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numParseSize)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numParseFade)).BeginInit();
			this.SuspendLayout();
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Controls.Add(this.chkParseBold);
			this.flowLayoutPanel1.Controls.Add(this.chkParseItalic);
			this.flowLayoutPanel1.Controls.Add(this.chkParseGlossBold);
			this.flowLayoutPanel1.Controls.Add(this.chkParseGlossItalic);
			this.flowLayoutPanel1.Controls.Add(this.chkWordGlossBold);
			this.flowLayoutPanel1.Controls.Add(this.chkWordGlossItalic);
			this.flowLayoutPanel1.Controls.Add(this.chkPhraseGlossBold);
			this.flowLayoutPanel1.Controls.Add(this.chkPhraseGlossItalic);
			this.flowLayoutPanel1.Controls.Add(this.lblParseSize);
			this.flowLayoutPanel1.Controls.Add(this.numParseSize);
			this.flowLayoutPanel1.Controls.Add(this.lblParseFade);
			this.flowLayoutPanel1.Controls.Add(this.numParseFade);
			this.flowLayoutPanel1.Controls.Add(this.btnClose);
			this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// chkParseBold
			// 
			this.chkParseBold.AutoSize = true;
			this.chkParseBold.Name = "chkParseBold";
			this.chkParseBold.Text = "Parses bold";
			this.chkParseBold.CheckedChanged += new System.EventHandler(this.Setting_Changed);
			// 
			// chkParseItalic
			// 
			this.chkParseItalic.AutoSize = true;
			this.chkParseItalic.Name = "chkParseItalic";
			this.chkParseItalic.Text = "Parses italic";
			this.chkParseItalic.CheckedChanged += new System.EventHandler(this.Setting_Changed);
			// 
			// chkParseGlossBold
			// 
			this.chkParseGlossBold.AutoSize = true;
			this.chkParseGlossBold.Name = "chkParseGlossBold";
			this.chkParseGlossBold.Text = "Parse glosses bold";
			this.chkParseGlossBold.CheckedChanged += new System.EventHandler(this.Setting_Changed);
			// 
			// chkParseGlossItalic
			// 
			this.chkParseGlossItalic.AutoSize = true;
			this.chkParseGlossItalic.Name = "chkParseGlossItalic";
			this.chkParseGlossItalic.Text = "Parse glosses italic";
			this.chkParseGlossItalic.CheckedChanged += new System.EventHandler(this.Setting_Changed);
			// 
			// chkWordGlossBold
			// 
			this.chkWordGlossBold.AutoSize = true;
			this.chkWordGlossBold.Name = "chkWordGlossBold";
			this.chkWordGlossBold.Text = "Word glosses bold";
			this.chkWordGlossBold.CheckedChanged += new System.EventHandler(this.Setting_Changed);
			// 
			// chkWordGlossItalic
			// 
			this.chkWordGlossItalic.AutoSize = true;
			this.chkWordGlossItalic.Name = "chkWordGlossItalic";
			this.chkWordGlossItalic.Text = "Word glosses italic";
			this.chkWordGlossItalic.CheckedChanged += new System.EventHandler(this.Setting_Changed);
			// 
			// chkPhraseGlossBold
			// 
			this.chkPhraseGlossBold.AutoSize = true;
			this.chkPhraseGlossBold.Name = "chkPhraseGlossBold";
			this.chkPhraseGlossBold.Text = "Phrase glosses bold";
			this.chkPhraseGlossBold.CheckedChanged += new System.EventHandler(this.Setting_Changed);
			// 
			// chkPhraseGlossItalic
			// 
			this.chkPhraseGlossItalic.AutoSize = true;
			this.chkPhraseGlossItalic.Name = "chkPhraseGlossItalic";
			this.chkPhraseGlossItalic.Text = "Phrase glosses italic";
			this.chkPhraseGlossItalic.CheckedChanged += new System.EventHandler(this.Setting_Changed);
			// 
			// lblParseSize
			// 
			this.lblParseSize.AutoSize = true;
			this.lblParseSize.Name = "lblParseSize";
			this.lblParseSize.Text = "Parse size (%):";
			// 
			// numParseSize
			// 
			this.numParseSize.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
			this.numParseSize.Maximum = new decimal(new int[] { 200, 0, 0, 0 });
			this.numParseSize.Name = "numParseSize";
			this.numParseSize.ValueChanged += new System.EventHandler(this.Setting_Changed);
			// 
			// lblParseFade
			// 
			this.lblParseFade.AutoSize = true;
			this.lblParseFade.Name = "lblParseFade";
			this.lblParseFade.Text = "Parse strength (%):";
			// 
			// numParseFade
			// 
			this.numParseFade.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
			this.numParseFade.Maximum = new decimal(new int[] { 100, 0, 0, 0 });
			this.numParseFade.Name = "numParseFade";
			this.numParseFade.ValueChanged += new System.EventHandler(this.Setting_Changed);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Name = "btnClose";
			this.btnClose.Text = "Close";
			// 
			// CssDisplaySettingsForm
			// 
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(260, 400);
			this.Controls.Add(this.flowLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "CssDisplaySettingsForm";
			this.ShowInTaskbar = false;
			this.Text = "Display Settings";
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numParseSize)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numParseFade)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.CheckBox chkParseBold;
		private System.Windows.Forms.CheckBox chkParseItalic;
		private System.Windows.Forms.CheckBox chkParseGlossBold;
		private System.Windows.Forms.CheckBox chkParseGlossItalic;
		private System.Windows.Forms.CheckBox chkWordGlossBold;
		private System.Windows.Forms.CheckBox chkWordGlossItalic;
		private System.Windows.Forms.CheckBox chkPhraseGlossBold;
		private System.Windows.Forms.CheckBox chkPhraseGlossItalic;
		private System.Windows.Forms.Label lblParseSize;
		private System.Windows.Forms.NumericUpDown numParseSize;
		private System.Windows.Forms.Label lblParseFade;
		private System.Windows.Forms.NumericUpDown numParseFade;
		private System.Windows.Forms.Button btnClose;
	}
}

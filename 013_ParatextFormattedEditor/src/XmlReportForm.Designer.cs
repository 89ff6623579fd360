using System.Windows.Forms;

namespace Paratext.FormattedEditor
{
	partial class XmlReportForm
	{
		private System.ComponentModel.IContainer components;

		private ToolStrip toolStrip1;
		private ToolStripButton saveToolStripButton;
		private ToolStripButton printToolStripButton;
		private XmlDisplayControl uiXmlDisplayControl;
		private PtxUtils.UI.SaveFileDialogAdapter uiSaveFileDialog;
		private ToolStripSeparator toolStripSeparator1;

		#region Windows Form Designer generated code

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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(XmlReportForm));
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.printToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.uiXmlDisplayControl = new Paratext.FormattedEditor.XmlDisplayControl();
			this.uiSaveFileDialog = new PtxUtils.UI.SaveFileDialogAdapter();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.printToolStripButton,
			this.toolStripSeparator1,
			this.saveToolStripButton});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(582, 25);
			this.toolStrip1.TabIndex = 0;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// printToolStripButton
			// 
			this.printToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("printToolStripButton.Image")));
			this.printToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.printToolStripButton.Name = "printToolStripButton";
			this.printToolStripButton.Size = new System.Drawing.Size(52, 22);
			this.printToolStripButton.Text = "&Print";
			this.printToolStripButton.Click += new System.EventHandler(this.printToolStripButton_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// saveToolStripButton
			// 
			this.saveToolStripButton.Image = ((System.Drawing.Image)(resources.GetObject("saveToolStripButton.Image")));
			this.saveToolStripButton.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.saveToolStripButton.Name = "saveToolStripButton";
			this.saveToolStripButton.Size = new System.Drawing.Size(110, 22);
			this.saveToolStripButton.Text = "&Save as HTML...";
			this.saveToolStripButton.Click += new System.EventHandler(this.saveToolStripButton_Click);
			// 
			// uiXmlDisplayControl
			// 
			this.uiXmlDisplayControl.BackColor = System.Drawing.Color.White;
			this.uiXmlDisplayControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiXmlDisplayControl.Location = new System.Drawing.Point(0, 25);
			this.uiXmlDisplayControl.Margin = new System.Windows.Forms.Padding(2);
			this.uiXmlDisplayControl.Name = "uiXmlDisplayControl";
			this.uiXmlDisplayControl.Size = new System.Drawing.Size(582, 440);
			this.uiXmlDisplayControl.TabIndex = 1;
			// 
			// uiSaveFileDialog
			// 
			this.uiSaveFileDialog.DefaultExt = "html";
			this.uiSaveFileDialog.Filter = "HTML Files|*.html|All files|*.*";
			// 
			// XmlReportForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(582, 465);
			this.Controls.Add(this.uiXmlDisplayControl);
			this.Controls.Add(this.toolStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "XmlReportForm";
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}

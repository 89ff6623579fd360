/*
 * Form that shows an HTML report in an HtmlDisplayControl below a toolstrip with Print and Save as
 * HTML buttons. Setup loads the report. When PerformAutoPrint is set, the print call is queued
 * until the document is ready and is given the form's Close method. Save writes the rebuilt page
 * source as UTF-8 to the file the user picks.
 */
namespace Paratext.FormattedEditor
{
    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using NetLoc;
    using PtxUtils;
    using PtxUtils.Extensions;

    [WMClassAttribute]
    public class HtmlReportForm : Form
    {
        #region Disposables
        readonly HtmlDisplayControl uiHtmlDisplayControl;
        private System.ComponentModel.IContainer components;
        private global::PtxUtils.UI.SaveFileDialogAdapter uiSaveFileDialog;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton printToolStripButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton saveToolStripButton;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Disposables

        #region Variables
        // ReSharper disable once HeapView.ObjectAllocation.Evident
        public bool PerformAutoPrint = false;
        #endregion

        #region Constructor
        public HtmlReportForm() : this(true){}

        public HtmlReportForm(bool displaySaveAsHtmlBtn)
        {
            InitializeComponent();
            // ReSharper disable twice HeapView.ObjectAllocation.Probable
            uiHtmlDisplayControl = new HtmlDisplayControl();
            // Row 0 holds the toolstrip at a fixed 25 pixels, and row 1 takes the remaining
            // height.
            tableLayoutPanel1.Controls.Add (uiHtmlDisplayControl, 0, 1);

            uiHtmlDisplayControl.Dock = DockStyle.Fill;
            // The separator is hidden together with the Save button, so Print is not followed by a
            // stray separator.
            saveToolStripButton.Visible = displaySaveAsHtmlBtn;
            toolStripSeparator1.Visible = displaySaveAsHtmlBtn;
            this.Ctrl();
        }
        #endregion

        #region Methods
        public void Setup (string html, string css, string printCss)
        {
            // The report HTML becomes the display's initial body.
            uiHtmlDisplayControl.Setup (css, printCss, html);
            // PerformAutoPrint is read only here, so it must be set before Setup is called.
            if (PerformAutoPrint)
                uiHtmlDisplayControl.Perform (() =>
                {
                    // Perform holds the call until the document has loaded. Close is passed as the
                    // second argument to Print, whereas the toolbar button passes null.
                    uiHtmlDisplayControl.HtmlEditor.Print (false, Close);
                });
        }
        #endregion

        #region Event handlers
        private void printToolStripButton_Click(object sender, EventArgs e)
        {
            uiHtmlDisplayControl.HtmlEditor.Print (false, null);
        }

        private void saveToolStripButton_Click(object sender, System.EventArgs e)
        {
            // The dialog has OverwritePrompt enabled. GetHtmlSource returns an empty string if no
            // document is loaded, in which case an empty file is written.
            if (uiSaveFileDialog.ShowDialog() == DialogResult.OK)
                File.WriteAllText (uiSaveFileDialog.FileName, uiHtmlDisplayControl.GetHtmlSource(), Encoding.UTF8);
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(HtmlReportForm));
            this.uiSaveFileDialog = new PtxUtils.UI.SaveFileDialogAdapter();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.printToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.tableLayoutPanel1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiSaveFileDialog
            // 
            this.uiSaveFileDialog.AddExtension = true;
            this.uiSaveFileDialog.CheckFileExists = false;
            this.uiSaveFileDialog.CheckPathExists = true;
            this.uiSaveFileDialog.DefaultExt = "html";
            this.uiSaveFileDialog.DereferenceLinks = true;
            this.uiSaveFileDialog.FileName = "";
            this.uiSaveFileDialog.Filter = "HTML Files|*.html|All files|*.*";
            this.uiSaveFileDialog.FilterIndex = 1;
            this.uiSaveFileDialog.InitialDirectory = "";
            this.uiSaveFileDialog.Location = new System.Drawing.Point(0, 0);
            this.uiSaveFileDialog.Name = "uiSaveFileDialog";
            this.uiSaveFileDialog.OverwritePrompt = true;
            this.uiSaveFileDialog.ReadOnlyChecked = false;
            this.uiSaveFileDialog.RestoreDirectory = false;
            this.uiSaveFileDialog.ShowHelp = false;
            this.uiSaveFileDialog.ShowReadOnly = false;
            this.uiSaveFileDialog.Size = new System.Drawing.Size(0, 0);
            this.uiSaveFileDialog.SupportMultiDottedExtensions = false;
            this.uiSaveFileDialog.TabIndex = 0;
            this.uiSaveFileDialog.Title = "";
            this.uiSaveFileDialog.ValidateNames = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.toolStrip1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(582, 465);
            this.tableLayoutPanel1.TabIndex = 1;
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
            this.toolStrip1.TabIndex = 1;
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
            // HtmlReportForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(582, 465);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "HtmlReportForm";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }
}

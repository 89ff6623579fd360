/*
 * Shows markup beside its rendering. A multiline text box sits in the left panel of a split view,
 * and an HtmlEditorAdaptor sits in the right. Every text change reloads the whole text through
 * LoadDocument.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using quavitra;

namespace quavitra.Tools
{
    public class HtmlTestTool : Form
    {
        private const string _defaultHtmlDocument = "<html>\n<body>\n<p>hello world<p>\n</body>\n</html>";

        private IContainer components;
        private SplitContainer splitContainer1;
        private TextBox textBox1;
        private HtmlEditorAdaptor htmlEditorAdaptor1;

        public HtmlTestTool() : this(_defaultHtmlDocument)
        {
        }

        public HtmlTestTool(string initialHtml)
        {
            InitializeComponent();

            Text = "Firefox Rendering on";

            if (initialHtml != null)
            {
                // Removing every \r and then expanding \n turns both "a\r\nb" and "a\nb" into "a",
                // Environment.NewLine, "b".
                initialHtml = initialHtml.Replace("\r", string.Empty).Replace("\n", Environment.NewLine);
            }

            // Null falls back to the default markup. Setting a non-empty Text fires the
            // TextChanged handler wired in InitializeComponent, so the editor loads it at once.
            textBox1.Text = initialHtml ?? _defaultHtmlDocument;
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            htmlEditorAdaptor1.LoadDocument(textBox1.Text);
        }
        
        #region From Visual Studio Generated

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.htmlEditorAdaptor1 = new quavitra.HtmlEditorAdaptor();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.textBox1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.htmlEditorAdaptor1);
            this.splitContainer1.Size = new System.Drawing.Size(784, 562);
            this.splitContainer1.SplitterDistance = 380;
            this.splitContainer1.TabIndex = 0;
            // 
            // htmlEditorAdaptor1
            // 
            this.htmlEditorAdaptor1.AcceptsReturn = true;
            this.htmlEditorAdaptor1.AcceptsTab = false;
            this.htmlEditorAdaptor1.BackColor = System.Drawing.Color.White;
            this.htmlEditorAdaptor1.ChangeCookie = ((uint)(0u));
            this.htmlEditorAdaptor1.CurrentElement = null;
            this.htmlEditorAdaptor1.DefaultPreamble = quavitra.EncodingType.UTF8;
            this.htmlEditorAdaptor1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.htmlEditorAdaptor1.DocumentEncoding = quavitra.EncodingType.WindowsCurrent;
            this.htmlEditorAdaptor1.IsActivationEnabled = true;
            this.htmlEditorAdaptor1.IsActiveContentEnabled = true;
            this.htmlEditorAdaptor1.IsAutoCompleteEnabled = false;
            this.htmlEditorAdaptor1.IsContextMenuEnabled = true;
            this.htmlEditorAdaptor1.IsDesignMode = false;
            this.htmlEditorAdaptor1.IsDivOnEnter = false;
            this.htmlEditorAdaptor1.IsScrollBarShown = true;
            this.htmlEditorAdaptor1.Location = new System.Drawing.Point(0, 0);
            this.htmlEditorAdaptor1.Name = "htmlEditorAdaptor1";
            this.htmlEditorAdaptor1.NeedsActivation = false;
            this.htmlEditorAdaptor1.OpenLinksInNewWindow = false;
            this.htmlEditorAdaptor1.OptionKeyPath = null;
            this.htmlEditorAdaptor1.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
            this.htmlEditorAdaptor1.SelectionBackColor = System.Drawing.Color.Empty;
            this.htmlEditorAdaptor1.SelectionBullets = false;
            this.htmlEditorAdaptor1.SelectionFont = null;
            this.htmlEditorAdaptor1.SelectionForeColor = System.Drawing.Color.Empty;
            this.htmlEditorAdaptor1.SelectionNumbering = false;
            this.htmlEditorAdaptor1.Size = new System.Drawing.Size(400, 562);
            this.htmlEditorAdaptor1.TabIndex = 0;
            this.htmlEditorAdaptor1.WhiteSpacePreWrap = false;
            // 
            // textBox1
            // 
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Location = new System.Drawing.Point(0, 0);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(380, 562);
            this.textBox1.TabIndex = 0;
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox1.MaxLength = int.MaxValue;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // HtmlTestTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.splitContainer1);
            this.Name = "HtmlTestTool";
            this.Text = "HtmlTestTool";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}

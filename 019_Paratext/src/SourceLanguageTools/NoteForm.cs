/*
 * Shows an HTML editor control inside a bordered panel and closes the form as cancelled when
 * Escape is pressed, whether the key reaches the form, the editor or the hidden text box. Once the
 * editor's document reports "complete", focus moves to that text box, so Escape keeps working
 * after the page loads.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Paratext.Base.ParatextWindows;
using quavitra;

namespace Paratext.SourceLanguageTools
{
	[ParatextWMClass]
	public class NoteForm : Form
	{
		private IContainer components;
		internal Panel panelNOTE;
		internal HtmlEditorAdaptorWithoutWsPreWrap webNOTE;
		internal HtmlEditorAdaptor WebBrowser1;
		internal TextBox txtFocus;

		public NoteForm()
		{
			InitializeComponent();
			// KeyPreview is set in InitializeComponent, so the form sees key presses before its
			// child controls do and this handler can catch Escape from most of them.
			KeyDown += NoteForm_KeyDown;
		}

		private void webNOTE_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
		{
			if (e.ReadyState != @"complete")
				return;
			txtFocus.Focus();
		}

		private void webNOTE_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode != Keys.Escape)
				return;
			DialogResult = DialogResult.Cancel;
			// PreviewKeyDownEventArgs has no SuppressKeyPress, so unlike the other two handlers
			// this one cannot swallow the key.
			Dispose();
		}

		private void NoteForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Escape)
				return;
			DialogResult = DialogResult.Cancel;
			Dispose();
			e.SuppressKeyPress = true;
		}

		private void txtFocus_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Escape)
				return;
			DialogResult = DialogResult.Cancel;
			Dispose();
			e.SuppressKeyPress = true;
		}

		[DebuggerNonUserCode]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && components != null)
					components.Dispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		[DebuggerStepThrough]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NoteForm));
			this.panelNOTE = new System.Windows.Forms.Panel();
			this.webNOTE = new quavitra.HtmlEditorAdaptorWithoutWsPreWrap();
			this.WebBrowser1 = new quavitra.HtmlEditorAdaptor();
			this.txtFocus = new System.Windows.Forms.TextBox();
			this.panelNOTE.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelNOTE
			// 
			this.panelNOTE.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panelNOTE.Controls.Add(this.webNOTE);
			this.panelNOTE.Controls.Add(this.WebBrowser1);
			this.panelNOTE.Controls.Add(this.txtFocus);
			this.panelNOTE.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelNOTE.Location = new System.Drawing.Point(0, 0);
			this.panelNOTE.Margin = new System.Windows.Forms.Padding(2);
			this.panelNOTE.Name = "panelNOTE";
			this.panelNOTE.Size = new System.Drawing.Size(435, 62);
			this.panelNOTE.TabIndex = 0;
			// 
			// webNOTE
			// 
			this.webNOTE.AcceptsReturn = true;
			this.webNOTE.AcceptsTab = false;
			this.webNOTE.BackColor = System.Drawing.Color.White;
			this.webNOTE.ChangeCookie = 0u;
			this.webNOTE.CurrentElement = null;
			this.webNOTE.DefaultPreamble = quavitra.EncodingType.UTF8;
			this.webNOTE.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webNOTE.DocumentEncoding = quavitra.EncodingType.WindowsCurrent;
			this.webNOTE.IsActivationEnabled = true;
			this.webNOTE.IsActiveContentEnabled = true;
			this.webNOTE.IsAutoCompleteEnabled = false;
			this.webNOTE.IsContextMenuEnabled = true;
			this.webNOTE.IsDesignMode = false;
			this.webNOTE.IsDivOnEnter = false;
			this.webNOTE.IsScrollBarShown = true;
			this.webNOTE.Location = new System.Drawing.Point(0, 0);
			this.webNOTE.Margin = new System.Windows.Forms.Padding(2);
			this.webNOTE.MinimumSize = new System.Drawing.Size(15, 16);
			this.webNOTE.Name = "webNOTE";
			this.webNOTE.NeedsActivation = false;
			this.webNOTE.OpenLinksInNewWindow = false;
			this.webNOTE.OptionKeyPath = null;
			this.webNOTE.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
			this.webNOTE.SelectionBackColor = System.Drawing.Color.Empty;
			this.webNOTE.SelectionBullets = false;
			this.webNOTE.SelectionFont = null;
			this.webNOTE.SelectionForeColor = System.Drawing.Color.Empty;
			this.webNOTE.SelectionNumbering = false;
			this.webNOTE.Size = new System.Drawing.Size(433, 60);
			this.webNOTE.TabIndex = 1;
			this.webNOTE.WhiteSpacePreWrap = false;
			this.webNOTE.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.webNOTE_PreviewKeyDown);
			this.webNOTE.ReadyStateChanged += new quavitra.ReadyStateChangedHandler(this.webNOTE_ReadyStateChanged);
			// 
			// WebBrowser1
			// 
			this.WebBrowser1.AcceptsReturn = true;
			this.WebBrowser1.AcceptsTab = false;
			this.WebBrowser1.BackColor = System.Drawing.Color.White;
			this.WebBrowser1.ChangeCookie = 0u;
			this.WebBrowser1.CurrentElement = null;
			this.WebBrowser1.DefaultPreamble = quavitra.EncodingType.UTF8;
			this.WebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.WebBrowser1.DocumentEncoding = quavitra.EncodingType.WindowsCurrent;
			this.WebBrowser1.IsActivationEnabled = true;
			this.WebBrowser1.IsActiveContentEnabled = true;
			this.WebBrowser1.IsAutoCompleteEnabled = false;
			this.WebBrowser1.IsContextMenuEnabled = true;
			this.WebBrowser1.IsDesignMode = false;
			this.WebBrowser1.IsDivOnEnter = false;
			this.WebBrowser1.IsScrollBarShown = true;
			this.WebBrowser1.Location = new System.Drawing.Point(0, 0);
			this.WebBrowser1.Margin = new System.Windows.Forms.Padding(2);
			this.WebBrowser1.MinimumSize = new System.Drawing.Size(15, 16);
			this.WebBrowser1.Name = "WebBrowser1";
			this.WebBrowser1.NeedsActivation = false;
			this.WebBrowser1.OpenLinksInNewWindow = false;
			this.WebBrowser1.OptionKeyPath = null;
			this.WebBrowser1.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
			this.WebBrowser1.SelectionBackColor = System.Drawing.Color.Empty;
			this.WebBrowser1.SelectionBullets = false;
			this.WebBrowser1.SelectionFont = null;
			this.WebBrowser1.SelectionForeColor = System.Drawing.Color.Empty;
			this.WebBrowser1.SelectionNumbering = false;
			this.WebBrowser1.Size = new System.Drawing.Size(433, 60);
			this.WebBrowser1.TabIndex = 0;
			this.WebBrowser1.WhiteSpacePreWrap = false;
			// 
			// txtFocus
			// 
			this.txtFocus.Location = new System.Drawing.Point(6, 6);
			this.txtFocus.Margin = new System.Windows.Forms.Padding(2);
			this.txtFocus.Name = "txtFocus";
			this.txtFocus.Size = new System.Drawing.Size(76, 20);
			this.txtFocus.TabIndex = 2;
			this.txtFocus.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtFocus_KeyDown);
			// 
			// NoteForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(435, 62);
			this.Controls.Add(this.panelNOTE);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NoteForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.panelNOTE.ResumeLayout(false);
			this.panelNOTE.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security;
using System.Text;
using System.Windows.Forms;
using Adaptor;
using Gecko.DOM;

namespace quavitra
{
	/// <summary>
	/// A text box drawn with an HTML editor: one input element (a text area when Multiline) filling the page. Values
	/// set before the page has loaded are kept and written into it in OnControlReady.
	/// </summary>
	public class HtmlTextBox : HtmlBaseControl, IHtmlControlEditDesignerTarget, ISupportInitialize
	{
		/// <summary>Replaces the theme's tokens in the page's style.</summary>
		public static Func<string, string> ThemeReplaceTokens;

		private const string _htmlPage = @"<html>
				<head>
				<style>
					body.fillpage { width: 100%; height: 100%; padding: 0 0 0 0; margin: 0 0 0 0; overflow: hidden; }
					.textbox { width: 100%; height: 100%; box-sizing: border-box; border: none; WRAP }
					WHITESPACECSS
				</style>
				</head>
				<body contentEditable=""false"" class=""fillpage"" tabindex=""-1"">TEXTBOX</body></html>";

		private readonly HtmlInputText _input;
		private bool _pageLoaded;
		private bool _readOnly;
		private int _maxLength = 32767;
		private string _title;

		/// <summary>Raised when Alt+X is pressed in the box.</summary>
		public event EventHandler AltXDown;

		public HtmlTextBox()
		{
			_input = new HtmlInputText(() => ControlReady, () => TextBoxElement);
			if (_htmlEditor != null)
				_htmlEditor.HtmlEvent += HtmlTextBox_HtmlEvent;
		}

		/// <summary>The designer sets the box's properties between these: its layout waits until they are all set.</summary>
		void ISupportInitialize.BeginInit() => SuspendLayout();

		void ISupportInitialize.EndInit() => ResumeLayout();

		protected override HtmlEditorAdaptor CreateHtmlEditorAdaptor()
		{
			var copyPaste = new HtmlTextBoxCopyPasteImplementation(this);
			return new HtmlEditorAdaptor(new HtmlEditorAdaptorOptions
			{
				FirefoxOptions = new FirefoxHtmlEditorOptions { WhiteSpacePreWrap = false, CopyPasteImplementation = copyPaste }
			})
			{
				IsDesignMode = false,
				Dock = DockStyle.Fill,
				IsContextMenuEnabled = false
			};
		}

		/// <summary>The editor the box is drawn in.</summary>
		[Browsable(false)]
		public HtmlEditorAdaptor HtmlEditorAdaptor => _htmlEditor;

		/// <summary>True in a forms designer, where the editor shows no page.</summary>
		protected bool ReallyInDesignMode => DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime;

		public bool AcceptsReturn { get; set; }

		public string FontFeatures { get; set; }

		public bool IsTextWrapped { get; set; } = true;

		public bool Multiline { get; set; }

		public ScrollBars ScrollBars { get; set; }

		public bool ShowWhitespace { get; set; }

		public bool SupportsShowWhitespace { get; set; }

		public bool ReplaceWhitespaceMarker { get; set; }

		public bool ReadOnly
		{
			get { return _readOnly; }
			set
			{
				_readOnly = value;
				if (ControlReady)
					TextBoxElement.ReadOnly = value;
			}
		}

		public int MaxLength
		{
			get { return _maxLength; }
			set
			{
				_maxLength = value;
				if (ControlReady)
					TextBoxElement.SetAttribute("maxlength", value.ToString());
			}
		}

		/// <summary>Tooltip of the box.</summary>
		public string Title
		{
			get { return _title; }
			set
			{
				_title = value;
				if (ControlReady)
					TextBoxElement.Title = value ?? string.Empty;
			}
		}

		private GeckoTextControlElement TextBoxElement =>
			(GeckoTextControlElement)((HTMLElementAdaptor)GetTextBoxElement()).m_wrappedElement;

		public IHTMLElement GetTextBoxElement() => GetElementById("textbox");

		public IHTMLElement GetBodyElement() => _htmlEditor?.HtmlDocument2?.GetBody();

		public override string Text
		{
			get { return _input.Text; }
			set
			{
				value = value ?? string.Empty;
				if (Text == value)
					return;
				_input.Text = value;
				OnTextChanged(EventArgs.Empty);
			}
		}

		public int SelectionStart
		{
			get { return _input.SelectionStart; }
			set { _input.SelectionStart = value; }
		}

		public int SelectionLength
		{
			get { return _input.SelectionLength; }
			set { _input.SelectionLength = value; }
		}

		public void Select(int start, int length) => _input.Select(start, length);

		public void Clear()
		{
			Text = string.Empty;
		}

		/// <summary>Nothing is drawn by the editor, so the caret is always in view.</summary>
		public void ScrollToCaret()
		{
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			if (!_pageLoaded && _input != null && _htmlEditor != null && !ReallyInDesignMode)
				Reload();
		}

		/// <summary>Loads the page of the box, keeping its text.</summary>
		protected virtual void Reload()
		{
			var text = Text;
			_pageLoaded = true;
			var whiteSpaceCss = new StringBuilder();
			PtxUtils.CSS.StringBuilderUtils.AppendCssForWhitespace(whiteSpaceCss, "");
			var css = ThemeReplaceTokens == null ? whiteSpaceCss.ToString() : ThemeReplaceTokens(whiteSpaceCss.ToString());
			var box = Multiline ? @"<textarea id=""textbox"" class=""textbox""></textarea>" : @"<input id=""textbox"" class=""textbox"" type=""text""/>";
			_htmlEditor.LoadDocument(_htmlPage.Replace("WHITESPACECSS", css)
				.Replace("WRAP", IsTextWrapped ? "" : "white-space: nowrap;").Replace("TEXTBOX", box));
			_input.Text = text;
			// Loading clears the editor's designers; a first load gets its designer in OnControlReady.
			if (ControlReady)
				_htmlEditor.SetEditDesigner(new HtmlControlEditDesigner(this));
		}

		/// <summary>The keyboard goes into the box's text, as a click into the box puts it there.</summary>
		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
			if (ControlReady)
				TextBoxElement.Focus();
		}

		protected override void OnControlReady()
		{
			_htmlEditor.SetEditDesigner(new HtmlControlEditDesigner(this));
			_input.Apply();
			var element = TextBoxElement;
			element.ReadOnly = _readOnly;
			element.SetAttribute("maxlength", _maxLength.ToString());
			if (_title != null)
				element.Title = _title;
		}

		private void HtmlTextBox_HtmlEvent(object sender, HtmlEventArgs e)
		{
			var keys = HtmlInputText.KeysOf(e.Event);
			switch (e.Event.EventType)
			{
				case "keydown":
					OnKeyDown(new KeyEventArgs(keys));
					break;
				case "keyup":
					OnKeyUp(new KeyEventArgs(keys));
					break;
				case "input":
					OnTextChanged(EventArgs.Empty);
					break;
			}
		}

		#region IHtmlControlEditDesignerTarget

		public void ShowContextMenu()
		{
			var copyPaste = ((IHtmlEditorAdaptor)_htmlEditor).CopyPasteBehaviour;
			DisplaySubMenu(new List<ToolStripMenuItem>
			{
				CreateToolStripMenuItem(Str("HtmlTextBox_1", "Cut"), null, (s, e) => copyPaste.Cut(), !ReadOnly && SelectionLength != 0),
				CreateToolStripMenuItem(Str("HtmlTextBox_2", "Copy"), null, (s, e) => copyPaste.Copy(), SelectionLength != 0),
				CreateToolStripMenuItem(Str("HtmlTextBox_3", "Paste"), null, (s, e) => copyPaste.Paste(), !ReadOnly),
				CreateToolStripMenuItem(Str("HtmlTextBox_4", "Delete"), null, (s, e) => copyPaste.DeleteSelection(), !ReadOnly && SelectionLength != 0),
				CreateToolStripMenuItem("-", null, null),
				CreateToolStripMenuItem(Str("HtmlTextBox_5", "Select All"), null, (s, e) => Select(0, Text.Length), SelectionLength < Text.Length)
			});
		}

		/// <summary>Enter is left to the box only when it takes new lines.</summary>
		public bool EnterPressed() => !(Multiline && AcceptsReturn);

		/// <summary>Escape cancels the dialog the box is on.</summary>
		public void EscapePressed()
		{
			FindForm()?.CancelButton?.PerformClick();
		}

		public void Tab(bool forward)
		{
			Parent?.SelectNextControl(this, forward, true, true, true);
		}

		public void AltX()
		{
			AltXDown?.Invoke(this, EventArgs.Empty);
		}

		public bool KeyPressed(IHTMLEventObj e) => ReadOnly;

		public void MouseClicked(IHTMLEventObj e)
		{
		}

		public void ZoomLarger()
		{
		}

		public void ZoomSmaller()
		{
		}

		public void ZoomActual()
		{
		}

		#endregion
	}
}

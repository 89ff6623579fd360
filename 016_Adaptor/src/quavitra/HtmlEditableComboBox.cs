using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using Adaptor;
using Gecko.DOM;

namespace quavitra
{
	/// <summary>
	/// A combo box with an editable text area drawn with an HTML editor: an input element with a list of options.
	/// Values set before the page has loaded are kept and written into it in OnControlReady.
	/// </summary>
	public class HtmlEditableComboBox : HtmlBaseControl
	{
		private const string _htmlPage = @"<html>
				<head>
				<style>
					body.fillpage { width: 100%; height: 100%; padding: 0 0 0 0; margin: 0 0 0 0; overflow: hidden; }
					input.fillpage { width: 100%; height: 100%; box-sizing: border-box; DIRECTION }
				</style>
				</head>
				<body contentEditable=""false"" class=""fillpage"" tabindex=""-1""><input class=""fillpage"" id=""combobox"" type=""text"" list=""options""/><datalist id=""options""></datalist></body></html>";

		/// <summary>The options of the drop-down list; changes show in the page at once.</summary>
		public class ObjectCollection : List<object>
		{
			private readonly HtmlEditableComboBox _parent;

			internal ObjectCollection(HtmlEditableComboBox parent)
			{
				_parent = parent;
			}

			public new void Add(object item)
			{
				base.Add(item);
				_parent.WriteOptions();
			}

			public new void AddRange(IEnumerable<object> items)
			{
				base.AddRange(items);
				_parent.WriteOptions();
			}

			public new void Clear()
			{
				base.Clear();
				_parent.WriteOptions();
			}
		}

		private readonly HtmlInputText _input;

		/// <summary>Raised when Alt+X is pressed in the box.</summary>
		public event EventHandler AltXDown;

		public HtmlEditableComboBox()
		{
			Items = new ObjectCollection(this);
			_input = new HtmlInputText(() => ControlReady, () => InputElement);
			if (_htmlEditor == null)
				return;
			_htmlEditor.LoadDocument(_htmlPage.Replace("DIRECTION", OptionsAreRTL ? "direction: rtl;" : ""));
			_htmlEditor.BeforeNavigate += HtmlComboBox_BeforeNavigate;
			_htmlEditor.HtmlEvent += HtmlComboBox_HtmlEvent;
		}

		protected override HtmlEditorAdaptor CreateHtmlEditorAdaptor()
		{
			var copyPaste = new HtmlEditableComboBoxCopyPasteImplementation(this);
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
		public HtmlEditorAdaptor HtmlEditorAdaptor => _htmlEditor;

		public ObjectCollection Items { get; }

		/// <summary>Whether the options are written right to left.</summary>
		public virtual bool OptionsAreRTL => false;

		public bool Centered { get; set; }

		public int DropDownWidth { get; set; }

		public bool ExtraPadding { get; set; }

		public bool FormattingEnabled { get; set; }

		public int MaxDropDownItems { get; set; }

		private GeckoInputElement InputElement =>
			(GeckoInputElement)((HTMLElementAdaptor)GetElementById("combobox")).m_wrappedElement;

		/// <summary>The text as it stands in the box.</summary>
		public string RawText => _input.Text;

		public override string Text
		{
			get { return RawText; }
			set { SetTextWithOutChangingComboOptions(value); }
		}

		/// <summary>Puts the text in the box; the list of options stays as it is.</summary>
		public void SetTextWithOutChangingComboOptions(string text)
		{
			text = text ?? string.Empty;
			if (RawText == text)
				return;
			_input.Text = text;
			OnTextChanged(EventArgs.Empty);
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

		protected override void OnControlReady()
		{
			_htmlEditor.SetEditDesigner(new HtmlEditableComboBoxEditDesigner(this));
			_input.Apply();
			WriteOptions();
		}

		private void WriteOptions()
		{
			if (!ControlReady)
				return;
			var options = GetElementById("options");
			options.innerHTML = string.Concat(Items.Select(item => "<option value=\"" + SecurityElement.Escape(item?.ToString() ?? "") + "\"></option>"));
		}

		/// <summary>
		/// Sees each navigation of the page before the editor does; a subclass may take a made-up address the page
		/// navigates to as a message. The base leaves every navigation to the editor's default.
		/// </summary>
		protected virtual void HtmlComboBox_BeforeNavigate(object s, BeforeNavigateEventArgs e)
		{
		}

		private void HtmlComboBox_HtmlEvent(object sender, HtmlEventArgs e)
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

		public void ShowContextMenu()
		{
			var copyPaste = ((IHtmlEditorAdaptor)_htmlEditor).CopyPasteBehaviour;
			DisplaySubMenu(new List<ToolStripMenuItem>
			{
				CreateToolStripMenuItem(Str("HtmlEditableComboBox_1", "Cut"), null, (s, e) => copyPaste.Cut(), SelectionLength != 0),
				CreateToolStripMenuItem(Str("HtmlEditableComboBox_2", "Copy"), null, (s, e) => copyPaste.Copy(), SelectionLength != 0),
				CreateToolStripMenuItem(Str("HtmlEditableComboBox_3", "Paste"), null, (s, e) => copyPaste.Paste()),
			});
		}

		/// <summary>The box holds one line, so Enter never goes into the text (KeyDown has already seen it).</summary>
		public bool EnterPressed() => true;

		public void Tab(bool forward)
		{
			Parent?.SelectNextControl(this, forward, true, true, true);
		}

		public void AltX()
		{
			AltXDown?.Invoke(this, EventArgs.Empty);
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
	}
}

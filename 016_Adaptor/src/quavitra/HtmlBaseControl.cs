using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NetLoc;

namespace quavitra
{
	/// <summary>
	/// Base of the controls drawn with an HTML editor (label, combo box, grid): it makes the editor, fills the control
	/// with it and calls OnControlReady once its page has loaded.
	/// </summary>
	public abstract class HtmlBaseControl : UserControl
	{
		protected HtmlEditorAdaptor _htmlEditor;

		protected HtmlBaseControl()
		{
			_htmlEditor = CreateHtmlEditorAdaptor();
			if (_htmlEditor == null)
				return;
			_htmlEditor.ReadyStateChanged += HtmlEditor_ReadyStateChanged;
			Controls.Add(_htmlEditor);
		}

		/// <summary>Makes the editor the control shows its page in.</summary>
		protected abstract HtmlEditorAdaptor CreateHtmlEditorAdaptor();

		/// <summary>Whether the page has loaded and OnControlReady has run.</summary>
		public bool ControlReady { get; private set; }

		/// <summary>Raised once OnControlReady has run.</summary>
		public event EventHandler AfterControlReady;

		/// <summary>Applies to the loaded page what was set on the control before.</summary>
		protected virtual void OnControlReady()
		{
		}

		private void HtmlEditor_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
		{
			if (e.ReadyState != "complete" || ControlReady)
				return;
			ControlReady = true;
			OnControlReady();
			AfterControlReady?.Invoke(this, EventArgs.Empty);
		}

		protected IHTMLElement GetElementById(string id)
		{
			return _htmlEditor?.DocumentHTML?.GetElementByID(id);
		}

		protected static string Str(string key, string english)
		{
			return Localizer.Str(key, english);
		}

		/// <summary>A menu item; the text "-" makes a separator line.</summary>
		protected ToolStripMenuItem CreateToolStripMenuItem(string text, Image image, EventHandler onClick, bool enabled = true)
		{
			return new ToolStripMenuItem(text, image, onClick) { Enabled = enabled };
		}

		/// <summary>Shows the items as a context menu at the mouse.</summary>
		protected void DisplaySubMenu(List<ToolStripMenuItem> menu)
		{
			var contextMenu = new ContextMenuStrip();
			foreach (var item in menu)
			{
				if (item.Text == "-")
					contextMenu.Items.Add(new ToolStripSeparator());
				else
					contextMenu.Items.Add(item);
			}
			contextMenu.Show(MousePosition);
		}

		/// <summary>Puts one font-face style block for the font into the page, in place of any earlier one.</summary>
		protected void WriteFontFaceBlock(string fontname)
		{
			var fontFaceElement = _htmlEditor.DocumentHTML.GetElementByID("inlineFontFaceStyle");
			if (fontFaceElement != null)
				((IHTMLDOMNode)_htmlEditor.HtmlDocument2.GetBody()).removeChild((IHTMLDOMNode)fontFaceElement);

			var fontCss = new StringBuilder();
			fontCss.Append("<style id='inlineFontFaceStyle'>");
			PtxUtils.CSS.StringBuilderUtils.AppendCssFontFace(fontCss, fontname, FontFamily.Families.Select(x => x.Name));
			fontCss.Append("</style>");
			_htmlEditor.HtmlDocument2.GetBody().innerHTML += fontCss.ToString();
		}
	}
}

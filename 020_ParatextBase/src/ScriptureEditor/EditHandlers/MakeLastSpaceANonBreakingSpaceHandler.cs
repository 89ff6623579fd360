using System;
using System.Windows.Forms;
using Adaptor;
using Paratext.FormattedEditor;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// This class makes the user able to type multiple spaces consecutively. This is useful to easily fix indentations in
	/// verses. It replaces the last typed space with a NBSP, thereby preserving multiple spaces next to each other.
	/// </summary>
	public class MakeLastSpaceANonBreakingSpaceHandler : BasicEditHandler
	{
		private bool _lastKeyPressWasSpace;
		public MakeLastSpaceANonBreakingSpaceHandler(IHtmlEditorAdaptor htmlEditor)
			: base(null, htmlEditor)
		{
		}

		public override void Bind()
		{
			htmlEditor.ContentChanged += HtmlEditor_OnContentChanged;
			base.Bind();
		}

		public override void Unbind()
		{
			htmlEditor.ContentChanged -= HtmlEditor_OnContentChanged;
			base.Unbind();
		}

		public override int PreHandleEvent(int inEvtDispId, quavitra.IHTMLEventObj e)
		{
			// Only a note is made here; the space is replaced after the editor has inserted it,
			// when content changes.
			if (e.EventType == "keydown" && e.keyCode == ' ')
			{
				_lastKeyPressWasSpace = true;
			}
			return 1;
		}

		void HtmlEditor_OnContentChanged(object sender, EventArgs args)
		{
			if (!_lastKeyPressWasSpace)
				return;

			// The flag is cleared first so that only the first content change after a space is
			// acted on.
			_lastKeyPressWasSpace = false;

			var selection = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
			if (selection == null)
				return;

			// Moving back one character must succeed fully (-1), otherwise the caret is at the
			// start and there is no space to replace.
			var mv = selection.moveStart("character", -1);
			if (mv != -1)
				return;

			if (selection.text != " ")
				return;

			// A non-breaking space is not collapsed with the next typed space, so "a  b" keeps
			// both spaces.
			selection.text = "\u00A0";
		}
	}
}

using System;
using System.Windows.Forms;
using Adaptor;
using Paratext.FormattedEditor;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Handles the DoubleClick event recieved by the MSHTML control when a we want to limit selection to only one word.
	/// </summary>
	internal class DoubleClickEditHandler : BasicEditHandler
	{
		public DoubleClickEditHandler(IHtmlEditorAdaptor htmlEditor)
			: base(null, htmlEditor)
		{
		}

		public override void Bind()
		{
			((Control)htmlEditor).DoubleClick += HtmlEditor_DoubleClick;
			base.Bind();
		}

		public override void Unbind()
		{
			((Control)htmlEditor).DoubleClick -= HtmlEditor_DoubleClick;
			base.Unbind();
		}

		private void HtmlEditor_DoubleClick(object sender, EventArgs e)
		{
			// A double-click that leaves no selection needs no trimming.
			if (!htmlEditor.GetSelectionDetails().DoesSelectionRangeExist())
				return;

			var selectionRange = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
			if (selectionRange == null || selectionRange.text == null)
				return;

			// The editor will select the space after a word, which we don't want, as the user has to use the left arrow key to get out
			// and double-click followed by cursoring left is the common sequence of events when double-click-typing to change a word.
			if (selectionRange.text.EndsWith(" ", StringComparison.Ordinal))
			{
				// Exactly one trailing space is dropped; "word " becomes "word".
				selectionRange.moveEnd("character", -1);
				selectionRange.select();
			}
		}
	}
}

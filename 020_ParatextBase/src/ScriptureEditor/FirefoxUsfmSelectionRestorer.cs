using System;
using Adaptor;
using quavitra;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Logic for saving and restoring the selected position of a Usfm ScriptureEditorControl/ScriptureTextBox.  Used for restoring the
	/// selection after applying a text style and for restoring the selection after an UI text style has changed (e.g. fonts,
	/// stylesheet, comment display, notesMode, etc.)
	///
	/// As of version 9.1
	/// </summary>
	public class FirefoxUsfmSelectionRestorer : SelectionRestorer
	{
		/// <summary>
		/// Up to 15 characters of USFM on each side of the selection are kept, so the selection can
		/// be found again after the document is rebuilt.
		/// </summary>
		readonly string contextBefore;
		readonly string contextAfter;
		readonly string selection;
		/// <summary>
		/// -1 marks a restorer built before the document loaded or without a selection, and Restore
		/// then does nothing.
		/// </summary>
		readonly int selStart = -1;
		readonly ScrollPositionRestorer scrollPositionRestorer;

		/// <summary>
		/// Constructs and rembers information about a selection for restoring after an action such as changing the text style.
		/// </summary>
		public FirefoxUsfmSelectionRestorer(IHtmlEditorAdaptor editor)
		{
			if (!editor.IsDocumentLoaded)
				return;

			scrollPositionRestorer = new ScrollPositionRestorer(editor);

			IHTMLTxtRange selRange = HtmlUtilities.GetSelection(editor.HtmlDocument2);
			if (selRange == null)
				return;

			if (editor.HtmlDocument2?.GetBody() == null)
				return;

			UsfmSelection usfmSel = UsfmSelection.CreateFromHtmlEditor(editor, UsfmHtmlUtilities.LegacyPostprocessUsfm);
			if (usfmSel == null)
				return;

			// Context starts at most 15 characters before the cursor; for a 40-character Before,
			// start is 25 and 15 characters are kept.
			var start = usfmSel.Before.Length - 15;
			if (start < 0)
				start = 0;

			selStart = usfmSel.Before.Length;
			contextBefore = usfmSel.Before.Substring(start);
			contextAfter = usfmSel.After.Substring(0, Math.Min(usfmSel.After.Length, 15));
			selection = usfmSel.Selection;
		}

		/// <summary>
		/// Attempts to restore the selection using context.
		/// </summary>
		public virtual void Restore(IHtmlEditorAdaptor editor)
		{
			// Nothing was captured, so there is nothing to restore.
			if (selStart == -1)
				return;
			try
			{
				// Compress white space, since editor's html uses ' ' where the user might have selected
				// "\\p \\v 1"
				string testContextBefore = new Regex(@"\s+").Replace(contextBefore, " ");
				// Adjust selStart according to how much our compression changed the context length
				int adjustmentToSelStart = contextBefore.Length - testContextBefore.Length;
				// With contextBefore "\p  \v 1" (8 characters) compressed to "\p \v 1" (7),
				// newSelStart moves back by 1.
				int newSelStart = selStart - adjustmentToSelStart;
				if ((contextBefore != "" || contextAfter != "" || selection != ""))
				{
					var usfm = editor.ExecuteJavascript("getUsfmOfDocument();");
					usfm = UsfmHtmlUtilities.LegacyPostprocessUsfm(usfm);
					int selIndex = 0;
					int selLength = 0;
					// Tries the estimated offset and then up to four positions before it, stopping
					// at the first context match; if none match, the last attempt's selIndex is
					// used.
					for (int step = 0; step <= 4; step++)
					{
						if (step > 0 && newSelStart > 0)
							newSelStart--;

						// The offset is clamped so that Substring cannot throw when the document
						// became shorter.
						var startIndex = Math.Min(usfm.Length, newSelStart);
						var startText = usfm.Substring(0, startIndex);
						var endText = usfm.Substring(startIndex);

						// If the user had double-spaced before a paragraph or similar latex mark-up, we should not make
						// a hard match for this text if it now comes before the cursor
						if(char.IsWhiteSpace(startText.LastOrDefault()) && char.IsWhiteSpace(endText.FirstOrDefault()))
							endText = endText.Substring(1);

						selIndex = startText.Length;
						if (StringUtils.MatchContexts(startText + endText, testContextBefore, selection, contextAfter, null, ref selIndex, out selLength))
							break;
					}
					editor.ExecuteJavascript($"selectUsfmOffset({selIndex}, {selLength});");
				}

				// Move the cursor to a more appropriate editable spot if it's not in an editable spot
				editor.ExecuteJavascript("moveToEditableRegion()");
				// Runs after moveToEditableRegion so that it adjusts the final cursor position.
				var adaptedRange = HtmlUtilities.GetSelection(editor.HtmlDocument2) as HtmlRangeObjectAdaptor;
				if (adaptedRange != null && adaptedRange.MoveIpAtTextStartToEndOfPreviousSpan("annot_"))
					adaptedRange.select();

				// Scrolling is restored last, because selecting text can scroll the view.
				scrollPositionRestorer.Restore();
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Select exception: " + e.Message + "\nStack trace: " + e.StackTrace);
			}
		}
	}
}

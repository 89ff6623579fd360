/*
 * Saves the current HTML editor selection as a character offset from the document start, together
 * with the selected USFM and up to fifteen characters of USFM context on each side, and later puts
 * the selection back even if the text has changed length. The constructor must run while the
 * original content is loaded, and Restore runs afterwards against the possibly edited document.
 * Restore looks for the saved contexts in a window around the old offset and selects the match. It
 * then moves both ends into an editable region and restores the scroll position. Exceptions during
 * restore are only traced.
 */
using System;
using System.Diagnostics;
using Adaptor;
using quavitra;
using Paratext.FormattedEditor;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Restores selection in a htmlEditor to its original position in a scripture text space, despite
	/// length changes.
	/// </summary>
	public class UsfmSelectionRestorer : SelectionRestorer
	{
		readonly string contextBefore;
		readonly string contextAfter;
		readonly string selection;
		private readonly ScrollPositionRestorer scrollPositionRestorer;
		private readonly Func<string, string> postProcessUsfm;
		/// <summary>
		/// Stays -1 when the document was not loaded or there was no selection, and Restore then
		/// does nothing.
		/// </summary>
		readonly int selStart = -1;

		public UsfmSelectionRestorer(IHtmlEditorAdaptor editor, Func<string, string> postProcessUsfm)
		{
			if (!editor.IsDocumentLoaded)
				return;
			scrollPositionRestorer = new ScrollPositionRestorer(editor);
			this.postProcessUsfm = postProcessUsfm;
			IHTMLTxtRange selection = HtmlUtilities.GetSelection(editor.HtmlDocument2);
			if (selection == null)
				return;
			IHTMLTxtRange forStart = (IHTMLTxtRange)selection.duplicate();
			// Moving back as far as possible returns a negative count of characters moved, so
			// negating it gives the start offset; a move of -42 means the selection began 42
			// characters in.
			selStart = -forStart.move("character", -int.MaxValue);
			forStart = (IHTMLTxtRange)selection.duplicate();
			forStart.collapse(true);
			forStart.moveStart("character", -15); // take fifteen chars of context before start
			// The USFM produced for fifteen displayed characters can be longer, so only its last
			// fifteen characters, those nearest the selection, are kept below.
			contextBefore = UsfmHtmlUtilitiesUI.GetUsfmAfter(forStart.GetStartPointer(), selection.GetStartPointer(), postProcessUsfm);
			if (contextBefore.Length > 15)
			{
				// Handle hidden text which might mess up position.
				contextBefore = contextBefore.Substring(contextBefore.Length - 15);
			}
			forStart = (IHTMLTxtRange)selection.duplicate();
			forStart.collapse(false); // at end
			forStart.moveEnd("character", 15); // take fifteen chars of context after end
			// Mirror of the context before: the USFM from the selection end onward is cut to its
			// first fifteen characters.
			contextAfter = UsfmHtmlUtilitiesUI.GetUsfmAfter(selection.GetEndPointer(), forStart.GetEndPointer(), postProcessUsfm);
			if (contextAfter.Length > 15)
			{
				// Handle hidden text which might mess up position.
				contextAfter = contextAfter.Substring(0, 15);
			}
			// The selected USFM is the middle part that MatchContexts must find between the two
			// contexts.
			this.selection = UsfmHtmlUtilitiesUI.GetUsfmAfter(selection.GetStartPointer(), selection.GetEndPointer(), postProcessUsfm);
		}

		public void Restore(IHtmlEditorAdaptor editor)
		{
			if (selStart == -1)
				return;
			IHTMLBodyElement body = (IHTMLBodyElement)editor.HtmlDocument2.GetBody();
			try
			{
				IHTMLTxtRange scrSelectedText = body.createTextRange();
				scrSelectedText.move("character", selStart);
				// When all three strings are empty there is nothing to match, so the range stays
				// at the raw saved offset.
				if (contextBefore != "" || contextAfter != "" || selection != "")
				{
					IHTMLTxtRange initialRange = (IHTMLTxtRange)scrSelectedText.duplicate();
					// The window never starts before the document: with selStart 30 it moves back
					// 30 rather than 100.
					initialRange.move("character", Math.Max(-100, -selStart));
					IHTMLTxtRange searchRange = (IHTMLTxtRange)scrSelectedText.duplicate();
					searchRange.move("character", 100 + selection.Length);
					string preText = UsfmHtmlUtilitiesUI.GetUsfmAfter(initialRange.GetStartPointer(), scrSelectedText.GetStartPointer(), postProcessUsfm);
					string postText = UsfmHtmlUtilitiesUI.GetUsfmAfter(scrSelectedText.GetStartPointer(), searchRange.GetStartPointer(), postProcessUsfm);
					// Starting at preText.Length puts the search at the old offset inside the
					// combined window text; afterwards searchOffset and foundOffset are used as
					// the USFM start and end of the match.
					int searchOffset = preText.Length;
					int foundOffset;
					StringUtils.MatchContexts(preText + postText, contextBefore, selection, contextAfter, null, ref searchOffset, out foundOffset);
					IMarkupPointer startPointer = initialRange.GetStartPointer();
					UsfmHtmlUtilitiesUI.SeekUsfmPosition(startPointer, searchOffset);
					IMarkupPointer endPointer = initialRange.GetStartPointer();
					// The end pointer starts as a copy of the start, so seeking by foundOffset -
					// searchOffset spans exactly the matched length.
					endPointer.MoveToPointer(startPointer);
					UsfmHtmlUtilitiesUI.SeekUsfmPosition(endPointer, foundOffset - searchOffset);
					scrSelectedText = HtmlUtilities.GetRangeFromPointers(startPointer, endPointer);
				}
				// At the moment it is apparently possible to select before the initial
				// whitespace text node, so we'll move selection
				// to point after that, if the correct node.
				if (scrSelectedText.text == null)
				{
					IHTMLTxtRange rangeEnd = (IHTMLTxtRange)scrSelectedText.duplicate();
					rangeEnd.moveEnd("character", 1);
					// A collapsed range can sit before a zero-width no-break space, so the
					// selection steps one character past it.
					if (rangeEnd.text == "\uFEFF")
						scrSelectedText.move("character", 1);
				}
				IMarkupPointer start = HtmlUtilities.GetStartPointer(scrSelectedText);
				IMarkupPointer end = HtmlUtilities.GetEndPointer(scrSelectedText);
				HtmlUtilities.MoveToEditableRegion(start, 5);
				HtmlUtilities.MoveToEditableRegion(end, 5);
				scrSelectedText = HtmlUtilities.GetRangeFromPointers(start, end);
				scrSelectedText.select();
				// Called after select() so the saved scroll position replaces any scrolling the
				// selection caused.
				if (scrollPositionRestorer != null)
					scrollPositionRestorer.Restore();
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Select exception: "+e.Message+"\nStack trace: "+e.StackTrace);
			}
		}
	}
}

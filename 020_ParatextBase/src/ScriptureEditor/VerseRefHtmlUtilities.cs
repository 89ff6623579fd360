using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Adaptor;
using quavitra;
using Paratext.Data;
using Paratext.FormattedEditor;
using SIL.Scripture;
using SIL.Windows.Forms.Scripture;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Utility functions, constants, and fields relating to USFM (HTML mode).
	/// </summary>
	public static class VerseRefHtmlUtilities
	{
		/// <summary>
		/// Is this html element a verse ref element?
		/// </summary>
		public static bool IsVerseRefElement(IHTMLElement elem)
		{
			if (elem.id == null || !elem.id.StartsWith("cv"))
				return false;
			// Ids need the underscore between chapter and verse; "cv" with no underscore is not a
			// verse marker.
			int index = elem.id.IndexOf('_');
			return (index != -1);
		}

		/// <summary>
		/// Extract the verse reference from the specified element, or return default verse ref.  No
		/// matter the element type this will not return the format of other version/sections or
		/// footnote type elements.
		/// </summary>
		public static VerseRef GetReferenceForElement(IHTMLElement elem, string book,
			ScrVers versification)
		{
			// We're looking for ids of the form cvX_Y, where X is the chapter number and Y is the
			// verse number. Chapter 1 is abbreviated as cv_1, no number before the underscore.
			if (elem.id == null)
				return new VerseRef();
			if (!elem.id.StartsWith("cv"))
				return new VerseRef();
			int index = elem.id.IndexOf('_');
			if (index == -1)
				return new VerseRef();
			// The chapter text sits between the "cv" prefix and the underscore, e.g. "cv3_16"
			// gives chapter "3" and verse "16".
			string chap = elem.id.Substring(2, index - 2);
			string verse = elem.id.Substring(index + 1);
			// "cv_5" has no chapter digits and means chapter 1, verse 5.
			if (chap.Length == 0)
				chap = "1";

			return new VerseRef(book, chap, verse, versification);
		}

		/// <summary>
		/// Look in the document of the htmlEditor for the verse ref element corresponding to the specified
		/// verse reference. If there is no such element, find the closest (the one before it).
		/// </summary>
		public static IHTMLElement FindPreviousClosestVerseRefElement(IHtmlEditorAdaptor htmlEditor, VerseRef verseRef)
		{
			// exact starts false so the fallback scan runs when no element has the exact id.
			bool exact = false;
			return FindVerseRefElement(htmlEditor, verseRef, ref exact);
		}

		/// <summary>
		/// Look in the document of the htmlEditor for the verse ref element matching the specified
		/// verse reference. If there is no such element, find the closest (the one before it).
		/// Return exact true if we found the one requested, false if we had to analyze parent divs
		/// etc.
		/// </summary>
		public static IHTMLElement FindVerseRefElement(IHtmlEditorAdaptor htmlEditor, VerseRef verseRef, ref bool exact)
		{
			// We can't get elements and move selection before the editor view is actually loaded.
			if (!htmlEditor.IsDocumentLoaded || htmlEditor.HtmlDocument2.GetBody() == null)
			{
				exact = false;
				return null;
			}
			IHTMLElement closest = null;
			// A segment such as the "a" in "10a" needs the full ordinal comparison including
			// segment; otherwise only book, chapter and verse numbers are compared.
			bool detailed = verseRef.Segment().Length > 0;
			string targetId = "cv" + verseRef.Chapter + "_" + verseRef.Verse;
			IHTMLElement result = ((IHTMLDocument3) htmlEditor.HtmlDocument2).getElementById(targetId);
			// If the caller passes exact true, only an exact id match is accepted. Extra-material
			// books are never scanned.
			if (result != null || exact || Canon.IsExtraMaterial(verseRef.BookNum))
			{
				exact = result != null;
				return result;
			}
			// No exact match. Sigh...exactly the situation where we need a strategy.
			// Simplest, most reasonably correct, thing to do may be to work back to cvX_0
			// and scan forward (if exact is false, not if the first scan found the verse)
			// looking for the actual passage.
			IHTMLElement start = (IHTMLElement)((IHTMLDocument3)(htmlEditor.HtmlDocument2)).getElementById("cv" + verseRef.Chapter + "_0");
			// Without a verse 0 marker for the chapter the scan starts at the body, which takes
			// longer but reaches the same elements.
			if (start == null)
				start = htmlEditor.HtmlDocument2.GetBody();
			// We want to keep track of candidates. If we're looking for a specific verse bridge
			// such as 9-10b we want to match it; but should be good to settle for 10a if we
			// encounter it first. On the other hand, if we have e.g. 9a-b in the text somewhere
			// and encounter that before reaching 9-10b we don't want to stop there.
			// Accordingly we accept a less accurate match on the way forward, but if we encounter
			// an exact match, we stop then and there.
			foreach (var elt in HtmlUtilities.Forward(start, true))
			{
				// Versification is null because only chapter and verse order is compared here.
				VerseRef thisRef = GetReferenceForElement(elt, verseRef.Book, null);
				if (!thisRef.IsDefault)
				{
					// Don't scan beyond the chapter we're looking for. If we get past
					// everything we're interested in we return what we have.
					if (thisRef.ChapterNum > verseRef.ChapterNum)
						break;

					int matchResult;
					if (detailed)
					{
						// a verse ref matches if the total string *sorts* exactly the same.
						matchResult = string.Compare(thisRef.BBBCCCVVVS, verseRef.BBBCCCVVVS, StringComparison.Ordinal);
					}
					else
					{
						// if we are looking for verse ref with no verse bridge, return first one we come to
						// that is after this verse ref (or last one after if we reach the end of the chapter)
						matchResult = thisRef.BBBCCCVVV.CompareTo(verseRef.BBBCCCVVV);
					}

					if (matchResult == 0)
					{
						// We found it!
						exact = true;
						return elt;
					}
					else if (matchResult < 0)
					{
						// not an exact match
						closest = elt;
					}
				}
			}
			return closest;
		}

		/// <summary>
		/// Returns the verse ref element searching backwards from a pointer.
		/// </summary>
		public static IHTMLElement FindVerseRefElement(IMarkupPointer pointer)
		{
			try
			{
				// The first verse marker going backwards is the one whose verse holds the pointer.
				return HtmlUtilities.PreviousElements(pointer).FirstOrDefault(IsVerseRefElement);
			}
			catch (ArgumentException e) // Inner exception will give reason
			{
				string markupPointerState = HtmlUtilities.DebugMarkupPointerState(pointer);
				Trace.TraceError("FB35978 inner exception : {0} state : {1}", e, markupPointerState);
				return null;
			}
		}

		/// <summary>
		/// Find the pointer that marks the end of the verse that starts with the ref elt, given a
		/// pointer that is either in that verse or in the following one. We can end up with this
		/// situation if being in the following verse makes the verse ref backwards search come up
		/// with this one, but we then search backwards and discover they are indeed in the expected
		/// following verse.
		/// </summary>
		public static IMarkupPointer FindVerseEndPointer(IMarkupPointer pointer)
		{
			// The next verse marker's start is where the current verse ends; null means no later
			// marker.
			IHTMLElement next = HtmlUtilities.NextElements(pointer).FirstOrDefault(IsVerseRefElement);
			return next == null ? null : next.GetStartPointer();
		}

		public static VerseRef GetVerseRefFromPreviousElements(IEnumerable<IHTMLElement> previousElements, VerseRef fallback)
		{
			IHTMLElement elem = previousElements.FirstOrDefault(IsVerseRefElement);

			// The reference takes its book and versification from the fallback, since element ids
			// carry only chapter and verse.
			return (elem == null) ? fallback : GetReferenceForElement(elem, fallback.Book, fallback.Versification);
		}

		public static VerseRef GetVerseRefForPointer(IMarkupPointer pointer, VerseRef fallback)
		{
			return GetVerseRefFromPreviousElements(HtmlUtilities.PreviousElements(pointer), fallback);
		}

		/// <summary>
		/// Get the verse (IHtmlTxtRange) selected in the paratext text editor
		/// </summary>
		public static IHTMLTxtRange GetVerse(IHTMLTxtRange currentSelection)
		{
			if (currentSelection == null)
				return null;

			IMarkupPointer initialStartPointer = currentSelection.GetStartPointer();
			IMarkupPointer initialEndPointer = currentSelection.GetEndPointer();

			IHTMLElement initialRefElem = FindVerseRefElement(initialStartPointer);

			if (initialRefElem == null)
				return null;

			IMarkupPointer startPointer = initialRefElem.GetStartPointer();
			IMarkupPointer endPointer = FindVerseEndPointer(initialEndPointer);
			// With no following marker the range is pushed 10000 characters forward, which runs to
			// the end of the text in practice.
			if (endPointer == null) // last verse in chapter
			{
				IHTMLTxtRange end = (IHTMLTxtRange) currentSelection.duplicate();
				end.move("character", 10000);
				endPointer = end.GetEndPointer();
			}

			// There's something wrong with the selection
			if (startPointer == null || endPointer == null)
				return null;

			IHTMLTxtRange verse = HtmlUtilities.GetRangeFromPointers(startPointer, endPointer);

			// Remove some of the extra HTML that tricks people into selecting something funny
			while (verse.htmlText?.EndsWith(@"</div>", StringComparison.Ordinal) ?? false)
			{
				verse.moveEnd("character", -1);
			}

			return verse;
		}

		public static ScriptureSelection ConvertSelectionToScriptureSelection(
			IHtmlEditorAdaptor editor, VerseRef loadedRef, Func<string, string> postProcessUsfm)
		{
			if (loadedRef.IsDefault)
			{
				return null;
			}

			if (!editor.IsReady)
			{
				return null;
			}

			// The script result fields are read by these exact names, so they must match what
			// convertRangeToScriptureSelection returns.
			Dictionary<string, object> ret = editor.ExecuteJavascriptThatReturnsJSObject(
				$@"convertRangeToScriptureSelection({{book : '{loadedRef.Book}', chapter: {loadedRef.ChapterNum}, verse: {loadedRef.VerseNum}}}, safeGetRange(document.getSelection()))",
				new Tuple<string, Type>("verseRef.book", typeof(string)), new Tuple<string, Type>("verseRef.chapter", typeof(string)), new Tuple<string, Type>("verseRef.verse", typeof(string)), new Tuple<string, Type>("endVerseRef.book", typeof(string)), new Tuple<string, Type>("endVerseRef.chapter", typeof(string)), new Tuple<string, Type>("endVerseRef.verse", typeof(string)), new Tuple<string, Type>("selectedText", typeof(string)), new Tuple<string, Type>("startPosition", typeof(int)), new Tuple<string, Type>("contextBefore", typeof(string)), new Tuple<string, Type>("contextAfter", typeof(string))
				);

			if (ret == null)
			{
				return null;
			}

			VerseRef scrVerseRef = new VerseRef(ret["verseRef.book"].ToString(), ret["verseRef.chapter"].ToString(), ret["verseRef.verse"].ToString(), loadedRef.Versification);
			VerseRef endVerseRef = new VerseRef(ret["endVerseRef.book"].ToString(), ret["endVerseRef.chapter"].ToString(), ret["endVerseRef.verse"].ToString(), loadedRef.Versification);

			// Text and both contexts go through postProcessUsfm; the start position is used as
			// returned.
			return new ScriptureSelection(scrVerseRef, endVerseRef, postProcessUsfm(ret["selectedText"].ToString()), (int)ret["startPosition"], postProcessUsfm(ret["contextBefore"].ToString()), postProcessUsfm(ret["contextAfter"].ToString()));
		}

		/// <summary>
		/// Get the actual selection from the range, then get the VerseRef from the verse ref element
		/// Default to the loaded verseRef if we can't find the selection's verse ref
		/// </summary>
		public static ScriptureSelection ConvertRangeToScriptureSelection(VerseRef loadedRef, IHTMLTxtRange txtRange, Func<string, string> postProcessUsfm)
		{
			if (loadedRef.IsDefault)
				return null;

			if (txtRange == null)
				return null;

			VerseRef scrVerseRef = new VerseRef();

			// is the element containing the selection start a verse reference element (or before one)?
			IHTMLElement refElem = FindVerseRefElement(txtRange.GetStartPointer());
			if (refElem != null)
			{
				scrVerseRef = GetReferenceForElement(refElem, loadedRef.Book, loadedRef.Versification);
			}
			else
			{
				// In the event that we can't find the verse reference element, include the entire chapter
				refElem = txtRange.parentElement();

				// If we can't even find a parent element, (a) give up and (b) don't save the selection
				if (refElem == null)
				{
					// The selection holds only the loaded reference, so no text position is kept.
					return new ScriptureSelection(loadedRef);	// return an empty selection
				}
			}

			if (scrVerseRef.IsDefault)
				scrVerseRef = loadedRef.Clone();

			// is the element containing the selection end a verse reference element?
			VerseRef endVerseRef = GetVerseRefForPointer(txtRange.GetEndPointer(), loadedRef);
			// If the end has no marker either, the selection is taken to end in its start verse.
			if (endVerseRef.IsDefault)
				endVerseRef = scrVerseRef;

			//Get the raw USFM text from the rich text editor text range we have...
			string selectedText = UsfmHtmlUtilitiesUI.GetUsfmAfter(txtRange.GetStartPointer(), txtRange.GetEndPointer(), postProcessUsfm);
			// Context after runs to the next verse marker; a null end pointer is passed on when
			// this is the last verse.
			string contextAfter = UsfmHtmlUtilitiesUI.GetUsfmAfter(HtmlUtilities.GetEndPointer(txtRange), FindVerseEndPointer(HtmlUtilities.GetEndPointer(txtRange)), postProcessUsfm);
			var startPosition = UsfmHtmlUtilitiesUI.GetUsfmAfter(refElem.GetStartPointer(), txtRange.GetStartPointer(), postProcessUsfm);
			// startPosition is the USFM from the anchor to the selection start, so its length is
			// the offset within the verse.
			return new ScriptureSelection(scrVerseRef, endVerseRef, selectedText, startPosition.Length, startPosition, contextAfter);
		}
	}
}

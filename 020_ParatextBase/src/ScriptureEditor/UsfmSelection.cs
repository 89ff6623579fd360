using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using quavitra;
using Paratext.Base.StudyBible;
using Paratext.Data;
using Paratext.FormattedEditor;
using SIL.Scripture;
using Markdig.Helpers;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// Holds a UsfmSelection consisting of three strings: before, selection, and after
	/// </summary>
	public class UsfmSelection
	{
		private static readonly Regex beginningMarkersRegex = new Regex("^(\\\\\\+?[a-z0-9]+ )+", RegexOptions.Compiled);
		private static readonly Regex verseMarkersRegex = new Regex(@"^(\\v [^\s\u00a0]+ )", RegexOptions.Compiled);
		private static readonly Regex footnoteRegex = new Regex(@"^(\s*\\[xf] .*?\\[fx]\*)+", RegexOptions.Compiled);

		public readonly string Before;
		public readonly string Selection;
		public readonly string After;

		/// <summary>
		/// Constructor.
		/// </summary>
		public UsfmSelection(string before, string selection, string after)
		{
			Before = before ?? string.Empty;
			Selection = selection ?? string.Empty;
			After = after ?? string.Empty;
		}


		/// <summary>
		/// Creates a UsfmSelection from the specified IHTMLTxtRange
		/// </summary>
		/// <param name="txtRange">The text range</param>
		/// <param name="postProcessUsfm">Function to apply to the usfm before the splitting into before, selection, after</param>
		public static UsfmSelection
			CreateFromTextRange(IHTMLTxtRange txtRange, Func<string, string> postProcessUsfm)
		{
			return CreateFromPointers(txtRange.GetStartPointer(),
				txtRange.GetEndPointer(), postProcessUsfm);
		}

		/// <summary>
		/// Creates a UsfmSelection from the specified start and end pointers
		/// </summary>
		/// <param name="start">start of selection</param>
		/// <param name="end">end of selection</param>
		/// <param name="postProcessUsfm">Function to apply to the usfm before the splitting into before, selection, after</param>
		public static UsfmSelection
			CreateFromPointers(IMarkupPointer start, IMarkupPointer end, Func<string, string> postProcessUsfm)
		{
			IHTMLElement startElement;
			start.CurrentScope(out startElement);
			return new UsfmSelection(
				UsfmHtmlUtilitiesUI.GetUsfmAfter(
					((IHTMLDocument2)startElement.document).GetBody().GetStartPointer(),
					start, postProcessUsfm),
				UsfmHtmlUtilitiesUI.GetUsfmAfter(start, end, postProcessUsfm),
				UsfmHtmlUtilitiesUI.GetUsfmAfter(end, null, postProcessUsfm));
		}

		/// <summary>
		/// Callback for deciding if an element should be unwrapped. Elements created in the Study Bible with a usfmModify class
		/// are unwrapped by default when creating a UsfmSelection. This callback ensures that we don't unwrap the top-level
		/// element when editing a Study Bible Addition.
		/// </summary>
		internal static bool? IncludeStudyBibleAdditionsUsfmClassNameFilter(string className)
		{
			// Returning null lets later callbacks decide; true unwraps the element and false keeps
			// it.
			switch (className)
			{
				case null:
					return null;	// Keep running the callbacks
				// Hidden content is unwrapped so it becomes editable; this case runs before the
				// general "usfmModify_" prefix rule below.
				case string name when name.StartsWith("usfmModify_hidden", StringComparison.Ordinal):
					return true;	// We also need to unwrap divs with hidden content. This enables us to edit that content.
			}
			// Always unwrap child usfmModify_ elements (consistent with default behavior)
			if (className.StartsWith("usfmModify_replaced", StringComparison.Ordinal))
			{
				return true;
			}
			// Any other "usfmModify_" prefix keeps the element, so the top-level addition is not
			// unwrapped.
			if (className.StartsWith("usfmModify_", StringComparison.Ordinal))
			{
				return false;
			}
			// Always unwrap child elements of note or sidebar
			if (className.Contains("usfmModify_note"))
			{
				return false;
			}
			if (className.Contains("usfmModify_sidebar"))
			{
				return false;
			}
			return null;	// Keep running the callbacks
		}

		/// <summary>
		/// Creates a UsfmSelection from the specified start and end pointers, using special rules for Study Bible Additions.
		/// Other rules are the same.
		/// 
		/// The important rule is - if you find a Study Bible Addition, take it all, as well as its id info. Otherwise
		/// you can only take the modified text and ignore the rest.
		/// </summary>
		/// <param name="start">start of selection</param>
		/// <param name="end">end of selection</param>
		/// <param name="postProcessUsfm">Function to apply to the usfm before the splitting into before, selection, after</param>
		/// <param name="documentStart">The StudyBible Additions use these start and end pointers. Note these are
		/// optional for backward compatibility, as other clients don't use Study Bible Additions, they can continue to pass
		/// pointers to the begin and end of the document.</param>
		/// <param name="documentEnd">The StudyBible Additions use these start and end pointers. Note these are
		/// optional for backward compatibility, as other clients don't use Study Bible Additions, they can continue to pass
		/// pointers to the begin and end of the document.</param>
		public static UsfmSelection
			StudyBibleCreateFromPointers(IMarkupPointer start, IMarkupPointer end, Func<string, string> postProcessUsfm,
			IMarkupPointer documentStart = null, IMarkupPointer documentEnd = null)
		{
			IHTMLElement startElement;
			start.CurrentScope(out startElement);
			IHTMLElement current;
			start.CurrentScope(out current);
			Guid guid;
			string guidAndSequenceString;
			if (current.IsEditableElementStudyBibleAddition(out guid, out guidAndSequenceString))
			{
				// edit the entire study bible note because study bible additions can't be edited separately.
				var additionsElement = current.GetStudyBibleAdditionElement(true);
				var selections = new UsfmSelection(
					UsfmHtmlUtilitiesUI.GetUsfmAfter(
					   additionsElement.GetStartPointer(),
					   start, postProcessUsfm),
					UsfmHtmlUtilitiesUI.GetUsfmAfter(start, end, postProcessUsfm),
					UsfmHtmlUtilitiesUI.GetUsfmAfter(end, additionsElement.GetEndPointer(), postProcessUsfm));
				// Before.Length is the caret offset inside the addition, because Before here
				// starts at the addition element rather than the document.
				return new StudyBibleUsfmSelection(selections, guid, guidAndSequenceString, (uint) selections.Before.Length);
			}
			if (documentStart == null)
			{
				documentStart = ((IHTMLDocument2)startElement.document).GetBody().GetStartPointer();
			}

			var before = UsfmHtmlUtilitiesUI.GetUsfmAfter(
				documentStart, start, postProcessUsfm, IncludeStudyBibleAdditionsUsfmClassNameFilter);
			// Tweaking the IP position just after deleting a selection was causing issues, as we'd get the data
			//from one position and but then the IP would be a space off. Handle this to keep the IP in the right spot
			// This is only a problem for Study Bible Additions, the rest of the selections work fine
			before = before.Replace("  "," ");
			var selection = UsfmHtmlUtilitiesUI.GetUsfmAfter(start, end, postProcessUsfm,IncludeStudyBibleAdditionsUsfmClassNameFilter);
			var after = UsfmHtmlUtilitiesUI.GetUsfmAfter(end, documentEnd, postProcessUsfm,IncludeStudyBibleAdditionsUsfmClassNameFilter);
			// Tweaking the IP position just after deleting a selection was causing issues, as we'd get the data
			//from one position and but then the IP would be a space off. Handle this to keep the IP in the right spot
			// This is only a problem for Study Bible Additions, the rest of the selections work fine
			after = after.Replace("  "," ");
			return new UsfmSelection(before, selection, after);
		}

		/// <summary>
		/// Creates a UsfmSelection from the specified Html editor
		/// </summary>
		public static UsfmSelection
			CreateFromHtmlEditor(Adaptor.IHtmlEditorAdaptor htmlEditor, Func<string, string> postProcessUsfm)
		{
			// An empty range is passed when nothing is selected, so the script always has a range
			// to read.
			var jsResult = htmlEditor.ExecuteJavascriptThatReturnsJSObject(
				@"getUsfmSelection(((window.getSelection().rangeCount > 0 && window.getSelection().getRangeAt(0)) || document.createRange()), null);",
				new Tuple<string, Type>("before", typeof(string)),
				new Tuple<string, Type>("selection", typeof(string)),
				new Tuple<string, Type>("after", typeof(string)));
			// A null result gives a null selection rather than an exception; callers must check
			// for it.
			if (jsResult == null)
				return null;

			// Each part is post-processed on its own here, while the pointer-based methods pass
			// the function to GetUsfmAfter.
			return new UsfmSelection(postProcessUsfm((string)jsResult["before"]),
				postProcessUsfm((string)jsResult["selection"]),
				postProcessUsfm((string)jsResult["after"]));
		}

		/// <summary>
		/// Creates a UsfmSelection from the specified Html editor, using special rules for Study Bible Additions.
		/// Other rules are the same.
		/// 
		/// The important rule is - if you find a Study Bible Addition, take it all, as well as its id info. Otherwise
		/// you can only take the modified text and ignore the rest.
		/// </summary>
		public static UsfmSelection
			StudyBibleCreateFromHtmlEditor(Adaptor.IHtmlEditorAdaptor htmlEditor, Func<string, string> postProcessUsfm)
		{
			var txtRange = htmlEditor.HtmlDocument2.GetSelection();
			// Unlike CreateFromHtmlEditor, having no selection here throws instead of returning
			// null.
			if (txtRange == null)
				throw new ArgumentException("No range selected");

			return StudyBibleCreateFromPointers(txtRange.GetStartPointer(), txtRange.GetEndPointer(), postProcessUsfm);
		}

		/// <summary>
		/// Creates a UsfmSelection from the current selection of the specified UsfmPane
		/// </summary>
		public static UsfmSelection CreateFromUsfmPane(UsfmPane usfmPane, ScrText scrText)
		{
			if (usfmPane == null || usfmPane.Usfm == null)
				return null;

			// Line breaks become spaces so selection positions count each break as one character,
			// matching the normalized selected text below.
			string usfm = usfmPane.Usfm.ToString().Replace("\r\n", " ");
			ScriptureSelection selection = usfmPane.Selection;
			List<UsfmToken> tokens = UsfmToken.Tokenize(scrText, usfmPane.BaseReference.BookNum, usfm, false);
			StringBuilder before = new StringBuilder();
			StringBuilder after = new StringBuilder();
			ScrParserState bodyParserState = new ScrParserState(scrText, usfmPane.BaseReference);
			var firstPass = false;
			for (int i = 0; i < tokens.Count; i++)
			{
				bodyParserState.UpdateState(tokens, i, false);
				// Tokens from the first one whose verse equals the selection's verse onward go to
				// After, so StartPosition is an offset into After; once set, the flag stays true.
				if (bodyParserState.VerseRef.Equals(selection.VerseRef))
					firstPass = true;

				if (!firstPass)
					before.Append(tokens[i].ToUsfm(false, true));
				else
					after.Append(tokens[i].ToUsfm(false, true));
			}

			// Both the start and the count are clamped to After's length, so a stale position
			// never makes Substring throw.
			var startIndex = Math.Min(after.Length, selection.StartPosition);
			var selectionText = "";
			if (selection.SelectedText != "")
			{
				selectionText = UsfmToken.NormalizeUsfm(scrText.ScrStylesheet(bodyParserState.VerseRef.BookNum),
					selection.SelectedText,
					scrText.Language.RightToLeft,
					scrText);
				selectionText = selectionText.Replace("\r\n", " ");
				// Normalizing may add a trailing space the user did not select; it is dropped so
				// the selected length matches the pane.
				if (!selection.SelectedText.EndsWith(" ") && selectionText.EndsWith(" "))
					selectionText = selectionText.Substring(0, selectionText.Length - 1);
			}
			var count = selectionText.Length;
			if (startIndex + count > after.Length)
				count = after.Length - startIndex;
			return new UsfmSelection(before + after.ToString().Substring(0, startIndex),
									 after.ToString().Substring(startIndex, count),
									 after.ToString().Substring(startIndex + count));
		}

		/// <summary>
		/// Sets the usfm and selection of a UsfmPane
		/// </summary>
		public static void ApplyToUsfmPane(UsfmSelection usfmSelection, UsfmPane usfmPane, ScrText scrText)
		{
			string usfm;
			ScriptureSelection selection;
			usfmSelection.ConvertToScriptureSelection(scrText, usfmPane.BaseReference, out usfm, out selection);
			usfmPane.SetSource(usfm, FormattedEditorControl.SetSourceProperties.preserveUndoStack);
			usfmPane.SetSelection(selection.VerseRef, selection.StartPosition, selection.SelectedText.Length);
		}

		/// <summary>
		/// Converts this UsfmSelection to a useful form for assigning to UsfmPane
		/// </summary>
		/// <param name="scrText">The scripture text</param>
		/// <param name="baseVerseRef">The verse reference of the beginning of this selection</param>
		/// <param name="usfm">Output containing the USFM in string form</param>
		/// <param name="scriptureSelection">Output containing the ScriptureSelection</param>
		public void ConvertToScriptureSelection(ScrText scrText, VerseRef baseVerseRef, out string usfm, out ScriptureSelection scriptureSelection)
		{
			string beforeUsfm = UsfmToken.AddDirectionMarksAsNeeded(Before, scrText.RightToLeft, scrText);
			string selectionUsfm = UsfmToken.AddDirectionMarksAsNeeded(Selection, scrText.RightToLeft, scrText);
			// this is a little bit kludgey, but it's the best way I can come up with to get the reference of the current selection (the part after the beforeUsfm)
			List<UsfmToken> tokens = UsfmToken.Tokenize(scrText, baseVerseRef.BookNum, beforeUsfm, false);
			ScrParserState bodyParserState = new ScrParserState(scrText, baseVerseRef);
			// Replaying every token of Before leaves the parser at the verse where the selection
			// starts.
			for (int i = 0; i < tokens.Count; i++)
				bodyParserState.UpdateState(tokens, i, false);
			if (tokens.Count > 0)
				bodyParserState.VerseOffset += tokens[tokens.Count - 1].ToUsfm(false, true).Length;
			usfm = UsfmToken.NormalizeUsfm(scrText, baseVerseRef.BookNum, beforeUsfm + selectionUsfm + After);
			scriptureSelection = new ScriptureSelection(bodyParserState.VerseRef, selectionUsfm, bodyParserState.VerseOffset);
		}

		public UsfmSelection TrimStart()
		{
			// System.Char.IsWhiteSpace skips the non-breaking space which we often want to skip
			var selection = Selection.TrimStart();
			return selection.Length < Selection.Length
				? new UsfmSelection(Before + Selection.Substring(0, Selection.Length - selection.Length),
				selection, After)
				: this;
		}

		public UsfmSelection TrimEnd()
		{
			// Trimmed trailing characters move to the front of After, keeping Before + Selection +
			// After unchanged.
			var selection = Selection.TrimEnd();
			return selection.Length < Selection.Length
				? new UsfmSelection(Before, selection, Selection.Substring(selection.Length) + After)
				: this;
		}

		public UsfmSelection TrimEndWhiteSpaceAndPunctuation(CharacterCategorizer categorizer)
		{
			var selectionEnd = Selection.Length;
			// Stops at zero, so a selection made only of punctuation and spaces becomes empty with
			// all of it moved to After.
			while (selectionEnd > 0 && (categorizer.IsPunctuation(Selection[selectionEnd - 1]) || Selection[selectionEnd - 1].IsWhitespace()))
				selectionEnd--;
			return selectionEnd < Selection.Length
				? new UsfmSelection(Before, Selection.Substring(0, selectionEnd), Selection.Substring(selectionEnd) + After)
				: this;
		}

		/// <summary>
		/// Returns a selection whose edges are moved out of verse, note, figure and style markers;
		/// returns this when nothing changed, so callers can compare references.
		/// </summary>
		public UsfmSelection MoveOffMarker(CharacterCategorizer cc, bool callerBeforeText = false)
		{
			bool updated = false;
			var before = Before;
			var selection = Selection;
			var after = After;
			var all = Before + Selection + After;
			Match match = verseMarkersRegex.Match(all);
			int matchLength = match.Length;
			if (match.Success && matchLength > before.Length)
			{
				// A verse marker at the very start of the text always ends up entirely in Before,
				// so the caret never sits inside "\v 3 "; the selection shrinks by however much of
				// the marker it covered, never below zero.
				before = all.Substring(0, matchLength);
				selection = all.Substring(matchLength, Math.Max(selection.Length - (matchLength - Before.Length), 0));
				after = all.Substring(matchLength + selection.Length);
				// The Study Bible subtype is rebuilt with its addition and element id so those
				// survive the adjustment.
				return (this is StudyBibleUsfmSelection sbUsfmVerse)
					? new StudyBibleUsfmSelection(before, selection, after,sbUsfmVerse.SelectedAddition, sbUsfmVerse.ElementId)
					: new UsfmSelection(before, selection, after);
			}
			if (selection == "")
			{
				// An empty caret just before one or more footnotes or cross references is moved
				// past them, so typing lands after the note rather than inside its "\f ... \f*"
				// span.
				Match fnMatch = footnoteRegex.Match(after);
				if (fnMatch.Success)
				{
					before += after.Substring(0, fnMatch.Length);
					after = after.Substring(fnMatch.Length);
					updated = true;
				}
			}
			// A backslash after the last space or '*' in Before means the caret sits inside a
			// marker's name; the text is then moved into Before up to and including the next
			// space, first from Selection and then from After.
			int lastIndex = before.LastIndexOf('\\');
			if (lastIndex != -1)
			{
				int endOfMarker = before.LastIndexOfAny(new[] { ' ', '*' });
				if (endOfMarker < lastIndex)
				{
					updated = true;
					bool needToMoveSpaceAfter = false;
					int spaceIndex;
					if (selection.Length > 0)
					{
						spaceIndex = selection.IndexOf(' ');
						if (spaceIndex != -1)
						{
							before += selection.Substring(0, spaceIndex + 1);
							selection = selection.Substring(spaceIndex + 1);
						}
						else
						{
							before += selection;
							selection = "";
							needToMoveSpaceAfter = true;
						}
					}
					else
						needToMoveSpaceAfter = true;
					if (needToMoveSpaceAfter)
					{
						spaceIndex = after.IndexOf(' ');
						if (spaceIndex != -1)
						{
							before += after.Substring(0, spaceIndex + 1);
							after = after.Substring(spaceIndex + 1);
						}
						else
						{
							// With no space left in After there is nowhere outside the marker to
							// land, so the original selection is returned unchanged even if the
							// footnote step above already moved text.
							return this;	// We can't move a space to separate this from the marker, so we do nothing
						}
					}
				}
			}
			// if the text is empty, avoid ending up with a marker at the end of the before string
			// empty paragraph with only StyleMarker doesn't behave properly in the edittor
			// Fig text must not go after off the marker or it will be taken out of the figure.
			if (selection == "" && after.Length > 0 && after[0] == '\\' &&
				!after.StartsWith("\\fig ", StringComparison.OrdinalIgnoreCase))
			{
				Match markersMatch = beginningMarkersRegex.Match(after);
				if (markersMatch.Success)
				{
					updated = true;
					// If Before ends with a single word-separating space, that space is handed to
					// After so the caret stays in the text before the markers; otherwise all
					// leading markers are pulled into Before.
					if (EndsWithNonMarkerSpace(before))
					{
						after = " " + after;
						before = before.Substring(0, before.Length - 1);
					}
					else
					{
						before += after.Substring(0, markersMatch.Length);
						after = after.Substring(markersMatch.Length);
					}
				}
			}
			// if we're positioned right next to a character that's part of a word, and
			// we don't seem to be already part-way through a word, go to the beginning or end of that word.
			if (selection == "" && before.Length > 0 &&
				after.Length > 0 && cc.IsWordFormingCharacter(before[before.Length - 1], true) &&
				before[before.Length - 1] != '*' && cc.IsWordFormingCharacter(after[0], true))
			{
				// callerBeforeText decides whether the caret goes to the start or the end of the
				// adjoining word.
				if (callerBeforeText)
					MoveIPBeforeWord(cc, ref before, ref after);
				else
					MoveIPAfterWord(cc, ref before, ref after);
				updated = true;
			}

			// Moves a trailing "\fig " back into After so Before never ends with an open figure
			// marker; 5 is the length of "\fig ".
			if (before.EndsWith("\\fig ", StringComparison.OrdinalIgnoreCase))
			{
				before = before.Substring(0, before.Length - 5);
				after = "\\fig " + after;
				updated = true;
			}

			return (updated)
				? (this is StudyBibleUsfmSelection sbUsfm)
					? new StudyBibleUsfmSelection(before, selection, after,sbUsfm.SelectedAddition, sbUsfm.ElementId)
					: new UsfmSelection(before, selection, after)
				: this;
		}

		public bool SelectionStartsParagraph(ScrStylesheet stylesheet)
		{
			if (After.Length == 0 || After[0] != '\\')
				return false;

			Match beginningMarkersMatch = beginningMarkersRegex.Match(After);
			if (!beginningMarkersMatch.Success)
				return false;

			// Only the first marker of the match is used: Substring(1) drops the backslash and
			// Trim removes the separating space, e.g. "\p " gives "p".
			var tag = beginningMarkersMatch.Groups[1].Captures[0].Value.Substring(1).Trim();
			var tagIndex = stylesheet.GetTagIndex(tag);
			return tagIndex >= 0 && stylesheet[tagIndex].StyleType == ScrStyleType.Paragraph;
		}

		/// <summary>
		/// Expands the selection to the nearest word.
		/// </summary>
		/// <param name="cc">CharacterCategorizer providing a definition of a word</param>
		/// <returns>Selection expanded to the nearest word</returns>
		public UsfmSelection ExpandSelectionToNearestWord(CharacterCategorizer cc)
		{
			// Find the offset of the text to be searched for a word. This way we avoid searching for a word
			// inside a verse reference, the footnote reference letters, or the footnote letter alone
			int before = Before.Length;
			var beforeString = Before;
			var selection = Selection;
			var after = After;

			// This regex find the characters starting at the end of the verse reference that will be tested
			// for a space to determine word boundaries. When we don't have a verse reference, it's 0, just start at the beginning.
			Match verseRefMatch = Regex.Match(beforeString, @"(\\v\s\d+)[^\\]*$");
			var verseReferenceLength = verseRefMatch.Success ? verseRefMatch.Groups[0].Value.Length : 0;

			ScriptureSelection.ExpandToNearestWord(cc, ref before, ref beforeString, ref selection,
				ref after, verseReferenceLength);

			return new UsfmSelection(beforeString, selection, after);
		}

		public override bool Equals(Object obj)
		{
			var usfmSel = obj as UsfmSelection;
			return usfmSel != null && Before == usfmSel.Before && Selection == usfmSel.Selection && After == usfmSel.After;
		}

		public override int GetHashCode()
		{
			// Adds the three string hashes; unchecked arithmetic lets the sum wrap without error.
			return Before.GetHashCode() + Selection.GetHashCode() + After.GetHashCode();
		}

		public override string ToString()
		{
			// '|' only marks the edges for display; the parts can contain '|' themselves.
			return Before + "|" + Selection + "|" + After;
		}

		/// <summary>
		/// Returns <c>true</c> if the specified string ends with a single space preceeded by a non-space. Also returns <c>true</c> if it contains a single space and no
		/// backslashes.  I.e. " * " return <c>true</c> and " * \f " (where the '*' stands for a single non-space chararacter) return<c>false</c>.
		/// </summary>
		private bool EndsWithNonMarkerSpace(string str)
		{
			// Scans backward from before the final space: a backslash first means the space ends a
			// marker such as "\f ", while a space followed by a non-whitespace character means an
			// earlier word exists.
			if (String.IsNullOrEmpty(str))
				return false;

			// Ends with a space preceded by a non-space
			if (str[str.Length - 1] != ' ')
				return false;

			// Check for a marker
			for (int i = str.Length - 2; i >= 0; i--)
			{
				if (str[i] == '\\')
					return false;
				if (str[i] == ' ' && !str[i + 1].IsWhitespace())
					return true;
			}
			return true;
		}

		/// <summary>
		/// Moves the IP from the beginning of a word as far back as possible before the
		/// start of the word
		/// </summary>
		private void MoveIPBeforeWord(CharacterCategorizer cc, ref string before, ref string after)
		{
			// if there are any non-word-forming characters in a row just before this location,
			// move the IP back so there are none
			int moveIndex = 0;
			// Finds the start of the word run ending Before; when Before is all word characters
			// the whole of it moves to After.
			for (int i = before.Length - 1; i >= 0; i--)
			{
				if (!cc.IsWordFormingCharacter(before[i], true))
				{
					moveIndex = i + 1;
					break;
				}
			}
			if (moveIndex > 0)
			{
				after = before.Substring(moveIndex) + after;
				before = before.Substring(0, moveIndex);
			}
			else
			{
				after = before + after;
				before = string.Empty;
			}
		}

		/// <summary>
		/// Moves the IP from the beginning of a word as far forward as possible before the
		/// non-word-forming character that follows this word
		/// </summary>
		private void MoveIPAfterWord(CharacterCategorizer cc, ref string before, ref string after)
		{
			// if there are any non-word-forming characters in a row just after this location,
			// move the IP forward so there are none
			int moveIndex = 0;
			// Finds the end of the word run at the start of After; when the first character is not
			// word-forming the index stays 0 and all of After moves into Before.
			for (int i = 0; i < after.Length; i++)
			{
				if (!cc.IsWordFormingCharacter(after[i], true))
				{
					moveIndex = i;
					break;
				}
			}
			if (moveIndex > 0)
			{
				before = before + after.Substring(0, moveIndex);
				after = after.Substring(moveIndex);
			}
			else
			{
				before = before + after;
				after = string.Empty;
			}
		}
	}
}

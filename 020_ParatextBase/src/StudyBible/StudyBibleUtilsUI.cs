using Adaptor;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.StudyBible;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SIL.Scripture;
using quavitra;

namespace Paratext.Base.StudyBible
{
	/// <summary>
	/// This class contains any methods that modify the UI when using the View Additions window
	/// </summary>
	public static class StudyBibleUtilsUI
	{
		/// <summary>
		/// Extended notes sidebars or sidebars that appear before the represented string by offset
		/// in the editor will alter the location that actually needs to be pointed to in the editor,
		/// so shift the offset by that number
		/// </summary>
		private static string RemoveExtendedNotesAndSideBarsFromText(ref int offset, string editorusfm)
		{
			// Tokenizes the whole editor USFM so that every \ef...\ef*, \ex...\ex* and
			// \esb...\esbe span can be found and dropped from the returned text.
			var tokenizer = new TextTokenizer(editorusfm);

			var newEditorUsfm = new StringBuilder(editorusfm.Length);

			var removedLength = 0;
			string endTokenForStartToken = null;

			foreach (var token in tokenizer.GetTokens())
			{
				// Only look for a new start marker when no span is open. A nested start marker
				// inside an open span is copied over as ordinary span content and does not restart
				// the search.
				if (endTokenForStartToken == null)
					endTokenForStartToken = GetEndMarkerForRawSBMarkers(token.Text);

				// Tokens inside a span are left out of the result. Their length counts against the
				// offset only when the token starts before the offset, so spans after the offset
				// do not move it.
				if (endTokenForStartToken == null)
					newEditorUsfm.Append(token.Text);
				else if (offset > token.Offset)
					removedLength += token.Text.Length;

				// The end marker is still inside the span, so it is skipped before the span
				// closes. The next token is checked again for a start marker.
				if (token.Text == endTokenForStartToken)
					endTokenForStartToken = null;
			}

			// Example: offset 40 with a 12-character \ef...\ef* span that starts at 10 gives an
			// offset of 28 in the returned text. If a span runs past the offset, every token in it
			// that starts before the offset is subtracted.
			offset = offset - removedLength;

			return newEditorUsfm.ToString();
		}

		/// <summary>
		/// Determines whether the given element is a child of a replace note.  This is a method
		/// so that I did not have to check both parent and grandparent in a bunch of places
		/// </summary>
		/// <param name="element">The element that may be the child of a replace note</param>
		/// <returns>
		/// <c>True</c> if the given element is a child of a replace note, <c>False</c> otherwise
		/// </returns>
		private static bool IsChildOfReplaceNote(IHTMLElement element)
		{
			// Both the direct parent and the grandparent are checked here.
			var parentElementClass = element.parentElement?.className;
			var grandparentElementClass = element.parentElement?.parentElement?.className;
			return (parentElementClass != null && parentElementClass.Contains("usfmModify_replacenote"))
				|| (grandparentElementClass != null && grandparentElementClass.Contains("usfmModify_replacenote"));
		}

		/// <summary>
		/// Returns the end marker for the given token if it is actually a SB/SFM start marker.
		/// </summary>
		/// <param name="token">The token</param>
		internal static string GetEndMarkerForRawSBMarkers(string token)
		{
			// Null means the token is not one of the three raw study Bible start markers. Callers
			// rely on null to mean "not in a span".
			string endTokenForStartToken = null;
			switch (token)
			{
				case "\\ef":
					endTokenForStartToken = "\\ef*";
					break;
				case "\\ex":
					endTokenForStartToken = "\\ex*";
					break;
				case "\\esb":
					endTokenForStartToken = "\\esbe";
					break;
			}

			return endTokenForStartToken;
		}

		/// <summary>
		/// Determines whether the selected paragraph(s) can be replaced.
		/// </summary>
		/// <param name="ss">The ss.</param>
		/// <param name="selection">The selection.</param>
		/// <param name="adaptor">The adaptor.</param>
		/// <param name="studyBibleSourceObject">The study bible source object.</param>
		/// <returns>
		/// <c>true</c> if the selected paragraph(s) can be replaced, <c>false</c> otherwise.
		/// </returns>
		public static bool CanReplacePara(ScrStylesheet ss, UsfmSelection selection, IHtmlEditorAdaptor adaptor,
			StudyBibleSourceObject studyBibleSourceObject)
		{
			// Replacing needs at least one selected section paragraph, and there must be no
			// paragraph-attached addition (or AddParagraph at verse end) already in the selection.
			return GetSelectedParagraphs(ss, selection, false, true).Any() &&
				!GetSelectedStudyBibleElements(adaptor, studyBibleSourceObject, AttachmentType.Paragraph).Any();
		}

		/// <summary>
		/// Determines whether the selected paragraph(s) can be hidden.
		/// </summary>
		/// <param name="ss">The ss.</param>
		/// <param name="selection">The selection.</param>
		/// <param name="adaptor">The adaptor.</param>
		/// <param name="studyBibleSourceObject">The study bible source object.</param>
		/// <returns>
		/// <c>true</c> if the selected paragraph(s) can be hidden, <c>false</c> otherwise.
		/// </returns>
		public static bool CanHidePara(ScrStylesheet ss, UsfmSelection selection, IHtmlEditorAdaptor adaptor,
			StudyBibleSourceObject studyBibleSourceObject)
		{
			// Uses exactly the same rule as CanReplacePara.
			return GetSelectedParagraphs(ss, selection, false, true).Any() &&
				!GetSelectedStudyBibleElements(adaptor, studyBibleSourceObject, AttachmentType.Paragraph).Any();
		}

		/// <summary>
		/// Determines whether the specified Usfm selection can have a new side bar added, for UI purposes
		/// </summary>
		/// <param name="ss">The ss.</param>
		/// <param name="usfmSelection">The Usfm selection to check.</param>
		/// <param name="selection">The actual selection we want to make</param>
		/// <param name="adaptor">The adaptor we are using to get selection details</param>
		/// <param name="studyBibleSourceObject">The study bible source that the current selection is based on</param>
		/// <param name="chapterTokens">The tokens in the verse we want to add the side bar at</param>
		/// <returns>
		/// <c>true</c> if [can add sidebar] [the specified selection]; otherwise, <c>false</c>.
		/// </returns>
		public static bool CanAddSidebar(ScrStylesheet ss, UsfmSelection usfmSelection, ScriptureSelection selection, IHtmlEditorAdaptor adaptor, StudyBibleSourceObject studyBibleSourceObject,
			List<UsfmToken> chapterTokens)
		{
			// Either selection being null means there is nothing to attach to.
			if (usfmSelection == null || selection == null)
				return false;

			var verseRef = selection.VerseRef;

			Guid attachmentId;
			// A sidebar cannot be added inside an existing addition. This also covers an element
			// that carries an attachment id but is not counted as an editable addition.
			if (StudyBibleUtilsUI.IsEditableElementStudyBibleAddition(adaptor.GetSelectionDetails().GetSelectionAnchorElement(), out attachmentId, out _)
				|| attachmentId != Guid.Empty)
				return false;

			// If a selected paragraph already qualifies, with the text before the IP excluded, the
			// sidebar can attach there without scanning the chapter.
			if (StudyBibleUtilsUI.GetSelectedParagraphs(ss, usfmSelection, false, false, true).Any())
				return true;

			// Verse 0 has no earlier verse marker, so there is no paragraph before it to find.
			if (verseRef.VerseNum == 0)
				return false;

			// Cloned because the TakeWhile below writes each verse number into compareRef. Writing
			// into verseRef itself would corrupt the comparison.
			var compareRef = verseRef.Clone();
			var tokenPriorToVerseMarker = chapterTokens
				// This also ensures the check is only done on the same chapter as needed
				.SkipWhile(x => (verseRef.VerseNum != 0 && x.Marker != "c") ||
					x.Data != verseRef.ChapterNum.ToString(CultureInfo.InvariantCulture))
				// Take tokens until the first verse that is not before the ref we have specified
				.TakeWhile(x =>
				{
					// The assignment always gives a non-null value here. It is only a way to set
					// compareRef inline before CompareTo runs. Scanning stops at the first verse
					// that is not before verseRef, and at any verse token without data.
					if (x.Type == UsfmTokenType.Verse)
						return x.HasData && (compareRef.Verse = x.Data) != null && compareRef.CompareTo(verseRef) < 0;
					return true;
				})
				.LastOrDefault(x => x.Type == UsfmTokenType.Paragraph);
			// True only if a paragraph marker comes before the selected verse within its chapter.
			return tokenPriorToVerseMarker != null;
		}

		/// <summary>
		/// Gets all the paragraphs selected in the method.
		/// </summary>
		/// <param name="ss">The ss.</param>
		/// <param name="selection">The selection.</param>
		/// <param name="ipMustBeAtParaBoundary">if set to <c>true</c> the IP is at para boundary.</param>
		/// <param name="sectionParasOnly">if set to <c>true</c> only return section paragraphs</param>
		/// <param name="exclusiveBeforeIP">If true, then before text at the IP is not included.</param>
		/// <returns>All the paragraphs selectd in the method.</returns>
		public static IEnumerable<ScrTag> GetSelectedParagraphs(ScrStylesheet ss, UsfmSelection selection,
			bool ipMustBeAtParaBoundary, bool sectionParasOnly, bool exclusiveBeforeIP = false)
		{
			// A null selection yields nothing.
			if (selection != null)
			{
				// With no context at all the position is unknown, so nothing is returned.
				if (selection.Before == null && selection.After == null)
					yield break;

				// This is the insertion-point case. The paragraph is taken from the text before
				// the IP, and may also include a marker that starts right after it.
				if (string.IsNullOrEmpty(selection.Selection) && !ipMustBeAtParaBoundary)
				{
					var trailingMarker = string.Empty;
					if (!exclusiveBeforeIP)
					{
						// This is an InsertionPoint situation, but the insertion point is between chapter/verse/paragraph marker and the label/number
						trailingMarker = StudyBibleUtils.GetMarkerFromAfterStr(selection.After);
					}

					// Paragraph style in effect before the IP, or null if there is none.
					var exStyle = UsfmToken.Tokenize(ss, selection.Before) //
					.Where(t => t.Marker != null) //
					.Where(t => t.Type == UsfmTokenType.Paragraph) //
					.Select(t => ss.GetTag(t.Marker)) //
					.LastOrDefault(t => t.StyleType == ScrStyleType.Paragraph);
					// The same lookup with the marker just after the IP appended. If that gives a
					// different style, the IP sits at the start of that new paragraph.
					var afterStyle = UsfmToken.Tokenize(ss, selection.Before + trailingMarker) //
					.Where(t => t.Marker != null) //
					.Where(t => t.Type == UsfmTokenType.Paragraph) //
					.Select(t => ss.GetTag(t.Marker)) //
					.LastOrDefault(t => t.StyleType == ScrStyleType.Paragraph);

					// The new paragraph is preferred when it passes the type check. Otherwise the
					// paragraph the IP is already in is used.
					if (exStyle != afterStyle && StudyBibleUtils.CheckParaType(afterStyle, sectionParasOnly))
						yield return afterStyle;
					else if (StudyBibleUtils.CheckParaType(exStyle, sectionParasOnly))
						yield return exStyle;
				}
				else
				{
					// We will want to make these modifications at the start of the paragraph, but we need to ensure we
					// aren't actually selecting after the start
					if (string.IsNullOrEmpty(selection.Selection))
					{
						// Only applies when the text after the IP begins with a marker, which
						// means the IP is at a paragraph boundary.
						if (selection.After?.TrimStart().StartsWith(@"\", StringComparison.Ordinal) == true)
						{
							var offset = 0;
							// Sidebars and extended notes before the marker are removed so that
							// the first marker is the real paragraph marker. The offset result is
							// not used.
							var afterString = RemoveExtendedNotesAndSideBarsFromText(ref offset, selection.After);
							// Example: "\p text" becomes "p".
							var afterMarker = afterString.Trim().Trim(new[] { '\\' }).Split().FirstOrDefault();
							var paraStyle = ss.GetTag(afterMarker);

							// A marker that is not a paragraph, or that fails the type check,
							// yields nothing. In that case there is no fallback to the selection
							// logic below.
							if (paraStyle.StyleType != ScrStyleType.Paragraph ||
								!StudyBibleUtils.CheckParaType(paraStyle, sectionParasOnly))
							{
								yield break;
							}

							yield return paraStyle;
							yield break;
						}
					}

					var selectedText = selection.Selection;
					if (!string.IsNullOrEmpty(selectedText))
					{
						// We want to ensure we don't include paragraph markers in the selection before the character we want to mess with,
						// but we can ignore it if we are moving to include paragraph text in the Selection portion, since that indicates
						// we were not at the marker
						Func<UsfmToken, bool> skipTillFirstParagraphMarker = t =>
							t.Marker == null || ss.GetTag(t.Marker).StyleType != ScrStyleType.Paragraph;
						// When the selection starts in text, the paragraph marker before it is
						// prepended so that the paragraph containing the start is counted.
						if (!selectedText.TrimStart().StartsWith(@"\", StringComparison.Ordinal))
						{
							// The tokens are reversed so the TakeWhile/SkipWhile pair collects the
							// text back to and including the nearest paragraph marker. The final
							// Reverse restores the original order.
							var beforeTokens = UsfmToken.Tokenize(ss, selection.Before).AsEnumerable().Reverse().ToArray();
							var beforeParaText = beforeTokens.TakeWhile(skipTillFirstParagraphMarker)
								.Concat(beforeTokens.SkipWhile(skipTillFirstParagraphMarker).Take(1)).Reverse();

							var paraTextBuilder = new StringBuilder();
							foreach (var paraToken in beforeParaText)
								paraTextBuilder.Append(paraToken.ToUsfm(useText: true));

							selectedText = paraTextBuilder?.ToString() + selectedText;
						}

						// All paragraph styles in the selection, in order.
						var tokens = UsfmToken.Tokenize(ss, selectedText);
						List<ScrTag> styles = new List<ScrTag>();
						foreach (var token in tokens.Where(t => t.Marker != null))
						{
							var style = ss.GetTag(token.Marker);
							if (style.StyleType == ScrStyleType.Paragraph)
							{
								// If any paragraph in the selection fails the type check, nothing
								// is returned. This is why the styles are buffered before
								// yielding.
								if (!StudyBibleUtils.CheckParaType(style, sectionParasOnly))
								{
									yield break;
								}
								styles.Add(style);
							}
						}

						foreach (var style in styles)
							yield return style;
					}
				}
			}
		}

		/// <summary>
		/// Gets the paragraphs selected, allowing for IP selection also.
		/// </summary>
		/// <param name="ss">The scripture stylesheet.</param>
		/// <param name="selection">The Usfm selection.</param>
		/// <param name="verseRef">The verse ref.</param>
		/// <param name="scrText">The source Scripture text.</param>
		/// <param name="insertionRef">The verse reference which will be edited.</param>
		/// <param name="verseChanged">Whether the paragraph was found in a later verse than the given verse</param>
		/// <returns>
		/// The paragraphs selected.
		/// </returns>
		public static IEnumerable<ScrTag> GetSelectedParagraphsAfter(ScrStylesheet ss, UsfmSelection selection, VerseRef verseRef, ScrText scrText, out VerseRef insertionRef, out bool verseChanged)
		{
			// If no later verse is used, the insertion point stays at the given verse.
			insertionRef = verseRef;
			verseChanged = false;

			// 0x1C000 masks text-property bits, and any of those bits set excludes the paragraph
			// style.
			bool excludedParagraphType(ScrTag s) => StudyBibleUtils.IsExcludedMarker(s.Marker)
				|| ((int)s.TextProperties & 0x1C000) != 0;

			bool checkParaType(ScrTag s) => s != null && !excludedParagraphType(s);

			if (selection == null)
				return Enumerable.Empty<ScrTag>();

			// Paragraph markers inside the selected text itself take priority.
			var paraStyles = UsfmToken.Tokenize(ss, selection.Selection)
				.Where(t => StudyBibleUtils.IsValidForAddParagraph(t))
				.Select(t => ss.GetTag(t.Marker))
				.Where(t => t.StyleType == ScrStyleType.Paragraph && checkParaType(t))
				.ToArray();

			if (paraStyles.Length > 0)
				return paraStyles;

			var textBefore = string.Empty;
			// If the IP sits right after a backslash, the backslash is moved to the front of the
			// after text so that the marker tokenizes whole.
			if (!string.IsNullOrWhiteSpace(selection.Before) && selection.Before.TrimEnd().EndsWith(@"\"))
				textBefore = @"\";
			var afterTokens = UsfmToken.Tokenize(ss, textBefore + selection.After);

			var scanningRef = verseRef.Clone();
			// Limits NextVerse to the current book. The loop also stops at the end of the chapter.
			var inThisBook = new BookSet(scanningRef.BookNum, scanningRef.BookNum);

			while (afterTokens != null)
			{
				var style = afterTokens
					.Where(t => StudyBibleUtils.IsValidForAddParagraph(t))
					.Select(t => ss.GetTag(t.Marker))
					.Where(t => t.StyleType == ScrStyleType.Paragraph && checkParaType(t))
					.FirstOrDefault();
				if (style != null)
					return new[] { style };
				// Stops once there are no more verses, or the next verse falls in another chapter.
				if (scanningRef.NextVerse(inThisBook) == false || scanningRef.ChapterNum != verseRef.ChapterNum)
					break;

				// Get the text of the next verse
				afterTokens = scrText.Parser.GetVerseTokens(scanningRef, false, false)?.Tokens;

				// A verse with no tokens ends the loop without moving insertionRef.
				if (afterTokens != null)
				{
					verseChanged = true;
					insertionRef = scanningRef;
				}
			}

			return Enumerable.Empty<ScrTag>();
		}
		/// <summary>
		/// Gets the selected study bible elements, whether directly selected or simply one element in a multi-element addition
		/// </summary>
		/// <param name="editorAdaptor">The study bible modification adaptor.</param>
		/// <param name="studyBibleSourceObject">The study bible source object.</param>
		/// <param name="attachmentType">Type of the attachment.</param>
		/// <returns>The selected study bible elements</returns>
		public static IEnumerable<IHTMLElement> GetSelectedStudyBibleElements(IHtmlEditorAdaptor editorAdaptor,
			StudyBibleSourceObject studyBibleSourceObject, AttachmentType attachmentType)
		{
			var selectionDetails = editorAdaptor.GetSelectionDetails();
			// Every selected element is mapped to its enclosing addition element. Distinct removes
			// duplicates when several children belong to the same addition.
			var foundElements = selectionDetails.AllElementsInSelection()
				.Select(e => GetStudyBibleAdditionElement(e))
				.Where(x => x != null)
				.Distinct();

			if (attachmentType == AttachmentType.Unspecified)
			{
				// We won't find any specified additions if this is the case, so just give back what we found
				foreach (var found in foundElements)
					yield return found;
			}
			else
			{
				// Keeps only elements whose addition GUID matches an addition of the requested
				// type.
				var additions = studyBibleSourceObject.Additions.Where(x => x.Attachment.Type == attachmentType).ToList();
				if (attachmentType == AttachmentType.Paragraph)
				{
					// We want to add in AddParagraph marks
					additions.AddRange(studyBibleSourceObject.Additions.Where(
						x => x.Attachment.Type == AttachmentType.VerseEnd && x.Type == ModificationType.AddParagraph));
				}

				foreach (var found in foundElements)
				{
					StudyBibleUtilsUI.IsEditableElementStudyBibleAddition(found, out var usfmModifyId, out _);
					if (additions.Any(x => x.Guid == usfmModifyId))
						yield return found;
				}
			}
		}

		/// <summary>
		/// Attempts to get the study Bible addition that the current selection is within
		/// </summary>
		/// <param name="doc">The doc.</param>
		/// <param name="ignoreId">if true, will simply attempt to get a guid out of the id of the editable element rather than searching for an id</param>
		/// <returns>the study bible addition the selection is in, otherwise, <c>null</c></returns>
		public static Guid GetSelectedStudyBibleAddition(IHTMLDocument2 doc, bool ignoreId = false)
		{
			// Returns Guid.Empty if the selection is not a range.
			if (HtmlUtilities.GetSelection(doc) is HtmlRangeObjectAdaptor range)
			{
				// Check the parents of the parent of the selection first, as we aren't
				// guaranteed to have the selection actually get the callee
				for (var el = range.GetExactParentElement(); el != null; el = el.parentElement)
				{
					// If we are in a paragraph, sidebar, or sig, we can get the AttachmentId
					// directly
					var attachmentId = el.GetAttribute("attachmentId", 0);
					// The nearest element that has an attachmentId decides the result. If that id
					// is not a GUID, the search ends with Guid.Empty and outer ancestors are not
					// checked.
					if (attachmentId != DBNull.Value && attachmentId != null)
					{
						if (Guid.TryParse(attachmentId as string, out var stringAsGuid))
							return stringAsGuid;
						break;
					}

					if (!ignoreId)
					{
						var tagName = el.GetAttribute("class", 0);
						// Matches class names such as usfmModify_added. The element's id must then
						// be a GUID, or the search ends.
						if (tagName != DBNull.Value && usfmModifyRegex.IsMatch(tagName.ToString()))
						{
							var id = el.GetAttribute("id", 0);
							if (id == DBNull.Value || !Guid.TryParse(id as string, out var stringAsGuid))
								break;
							return stringAsGuid;
						}
					}
				}
			}

			return Guid.Empty;
		}

		/// <summary>
		/// Approves the disconnected entry by changing the disconnected entry in the additions to be connected
		/// </summary>
		/// <param name="scrText">The scr text.</param>
		/// <param name="additions">The additions.</param>
		/// <param name="disconnectedEntry">The disconnected entry.</param>
		public static void ApproveDisconnectedEntry(ScrText scrText, List<UsfmModify> additions,
			DisconnectEntry disconnectedEntry)
		{
			var disconnectedAddition = disconnectedEntry.DisconnectedAddition;

			Nullable<VerseRef> verseRef = null;
			// Without a displayed location, only verse start and verse end additions can be
			// approved, and only when the reason data carries the target verse.
			if (disconnectedEntry.DisplayedLocation == null)
			{
				if (disconnectedAddition.Attachment.Type != AttachmentType.VerseStart &&
					disconnectedAddition.Attachment.Type != AttachmentType.VerseEnd)
					return;
				if (disconnectedEntry.ReasonData is VerseRef refData)
					verseRef = refData;
				else
					return;
			}

			// The stored addition is left as it is. A clone with the new attachment replaces it in
			// the list.
			var newUsfmModify = disconnectedEntry.DisconnectedAddition.DeepClone();
			if (!verseRef.HasValue)
				newUsfmModify.Attachment = disconnectedEntry.DisplayedLocation;
			else
				newUsfmModify.Attachment.VerseRefStr = verseRef.Value.ToString();
			StudyBibleUtils.Replace(additions, newUsfmModify, disconnectedEntry.DisconnectedAddition);
		}

		/// <summary>
		/// Determines whether the element is a study bible addition.
		/// It checks the class name to decide so.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="useQuotedText">
		/// if set to <c>true</c> then get usfmModify element from given quote text.
		/// </param>
		/// <returns></returns>
		public static IHTMLElement GetStudyBibleAdditionElement(this IHTMLElement element, bool useQuotedText = true)
		{
			while (element != null)
			{
				var className = element.className;
				if (className != null)
				{
					// Addition elements are usfmModify_* classes, boxes (sidebars), and \ef or \ex
					// notes that do not sit under a replace note (as its child or grandchild).
					if (usfmModifyRegex.IsMatch(className)
						|| !IsChildOfReplaceNote(element) && (className.Contains("usfm_ef") || className.Contains("usfm_ex"))
						|| className.StartsWith("box", StringComparison.Ordinal))
					{
						return element;
					}
				}

				// Usfm additions have clicked text display their callers instead.
				if (useQuotedText && className != null && className.StartsWith("quote", StringComparison.Ordinal))
				{
					// Clicked quoted text is mapped to its caller element by swapping "quote" for
					// "caller" in its id. The result may be null if no such element exists.
					return ((IHTMLDocument3)element.document).getElementById(element.id.Replace("quote", "caller"));
				}

				element = element.parentElement;
			}

			return null;
		}

		/// <summary>
		/// Determines whether the element is one of the study bible addition.
		/// It checks the class name and id to decide so.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>
		///   <c>true</c> if [is add study bible addition] [the specified element]; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsEditableElementStudyBibleAddition(IHTMLElement element)
		{
			return IsEditableElementStudyBibleAddition(element, out _, out _);
		}

		/// <summary>
		/// Determines whether the element is one of the study bible addition, and gets the guid and id of the HTML
		/// element if so.
		/// </summary>
		/// <param name="element"> The element.</param>
		/// <param name="usfmModifyId">The guid of the usfm modify this element represents.</param>
		/// <param name="id">The id of the element</param>
		/// <returns>
		///   <c>true</c> if [is add study bible addition] [the specified element]; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsEditableElementStudyBibleAddition(this IHTMLElement element, out Guid usfmModifyId, out string id)
		{
			usfmModifyId = Guid.Empty;
			id = null;

			element = GetStudyBibleAdditionElement(element);
			if (element == null)
				return false;

			// Get the guid from the attachment id attribute
			var attachmentGuidString = element.GetAttribute("attachmentId", 0)?.ToString();
			Guid.TryParse(attachmentGuidString, out usfmModifyId);

			// Check the id
			var idString = element.id;
			// Only callee elements count. The GUID is cleared so that callers do not act on a
			// non-callee.
			if (idString == null || !idString.StartsWith("callee_", StringComparison.Ordinal))
			{
				usfmModifyId = Guid.Empty;
				return false;
			}

			id = element.id;
			if (usfmModifyId == Guid.Empty)
				return false;

			{
				// Check the class names
				var className = element.className;

				// Order matters because the checks use Contains. A more specific class such as
				// addedcut, replacenote or hiddennote must be tested before its prefix (added,
				// replace, hidden). Classes that match none of these checks count as editable.
				if (className.Contains("usfmModify_addedcut"))
					return false;
				if (className.Contains("usfmModify_added"))
					return true;
				if (className.Contains("usfmModify_replaced"))
					return false;
				if (className.Contains("usfmModify_missingreplaced"))
					return false;
				if (className.Contains("usfmModify_replacednote"))
					return false;
				if (className.Contains("usfmModify_replacecut"))
					return false;
				if (className.Contains("usfmModify_replacenote"))
					return true;
				if (className.Contains("usfmModify_replace"))
					return true;
				if (className.Contains("usfmModify_hiddennote"))
					return false;
				if (className.Contains("usfmModify_hidden"))
					return false;
				if (className.Contains("usfmModify_disconnectedhidden"))
					return false;
				if (className.Contains("usfmModify_disconnectedreplacenote"))
					return false;

				return true;
			}
		}

		/// <summary>
		/// Uses the the actually selected text to determine different portions of the contexts and applies it to the USFM for the specified additions
		/// obtained by the study bible ui control.
		/// </summary>
		/// <param name="scrText">The scripture for which the ui control is summarizing study bible data.</param>
		/// <param name="newUsfmSelection">The selection including context that the additions should be updated to match.</param>
		/// <param name="currentUsfmSelection">The usfm selection that was shown to the user, which the <see cref="newUsfmSelection"/> should be sliced from.</param>
		/// <param name="currentUsfm">The current usfm on the ui control.</param>
		/// <returns>an adjusted <see cref="StudyBibleSourceObject"/></returns>
		/// <exception cref="ArgumentException">if <see cref="currentUsfm"/> is not a StudyBibleSourceObject</exception>
		internal static object ApplyUsfmSelectionDiffToStudyBibleElement(ScrText scrText, StudyBibleUsfmSelection newUsfmSelection,
			UsfmSelection currentUsfmSelection, object currentUsfm)
		{
			// Example of the slicing below: the content before the old Before context is kept, the
			// new before, selection and after are inserted, and then the rest after the old after
			// context is kept.
			if (!(currentUsfm is StudyBibleSourceObject))
				throw new ArgumentException("currentUsfm is not a ViewUsfmXhtmlConverter.StudyBibleSourceObject");

			var sbUsfmSelection = newUsfmSelection;
			var studyBibleSourceObject = (StudyBibleSourceObject)currentUsfm;
			var additions = studyBibleSourceObject.Additions;
			var addition = additions.SingleOrDefault(x => x.Guid == sbUsfmSelection.SelectedAddition);
			// An unknown selected addition leaves the source unchanged.
			if (addition == null)
				return currentUsfm;

			// We want to make sure we do exactly what we said we would, so just cut off the before and the after we said we would
			// to ensure we replace the previously selected text with now what is selected
			var beforeIndex = 0;
			StringUtils.MatchContexts(addition.UsfmContent, "", currentUsfmSelection.Before, "", null, ref beforeIndex, out var currBeforeEndIndex);
			// Clamped below so that an old context longer than the content does not make Substring
			// throw.
			var afterStart = currBeforeEndIndex + currentUsfmSelection.Selection.Length + currentUsfmSelection.After.Length;
			addition.SetUsfmContent(
				addition.UsfmContent.Substring(0, beforeIndex) + newUsfmSelection.Before + newUsfmSelection.Selection +
				newUsfmSelection.After + addition.UsfmContent.Substring(Math.Min(afterStart, addition.UsfmContent.Length)),
				scrText, addition.Attachment.BookNum);
			// A new source object is returned so that the control sees a changed value. The
			// additions list is the same one, edited in place.
			return new StudyBibleSourceObject(currentUsfm.ToString(), additions, studyBibleSourceObject.Pane);
		}

		/// <summary>
		/// Creates a new paragraph at the specified position
		/// </summary>
		/// <param name="scrText">The scripture text we are modifying</param>
		/// <param name="currentSelection">The current selection we have in the UsfmEditorBox</param>
		/// <param name="scriptureSelection">The scripture selection</param>
		/// <returns></returns>
		public static UsfmModify CreateNewParagraphAtSelection(ScrText scrText, UsfmSelection currentSelection, ScriptureSelection scriptureSelection)
		{
			// Returns null when there is no selection or no verse.
			if (currentSelection == null || scriptureSelection.VerseRef.IsDefault)
				return null;

			var verseRef = scriptureSelection.VerseRef;

			// This may move verseRef forward to the later verse that holds the next paragraph.
			var selectedElements = GetSelectedParagraphsAfter(scrText.DefaultStylesheet, currentSelection, verseRef.Clone(), scrText, out verseRef, out var verseChanged);

			// Returns null when the verse text cannot be found.
			var verseUsfm = scrText.Parser.GetVerseUsfm(verseRef);

			if (verseUsfm == null)
				return null;

			verseRef = verseUsfm.VerseRef;

			// In the verse changed scenario, we want to set the before and after context to be blank, and the selection to be the whole text of the verse
			currentSelection = verseChanged ? new UsfmSelection(verseUsfm.Usfm, "", "") : currentSelection;

			// When the IP sits between a backslash and its marker name, the backslash is moved
			// into the after text so the whole marker follows the IP.
			if (string.IsNullOrEmpty(currentSelection.Selection) && !string.IsNullOrWhiteSpace(currentSelection.After) && !string.IsNullOrWhiteSpace(currentSelection.Before) && currentSelection.Before.TrimEnd().EndsWith(@"\"))
			{
				// This means that the IP is actually between the backslash for the marker and the label/number, so just make sure that isn't taken in consideration
				var newBefore = currentSelection.Before.Substring(0, currentSelection.Before.Length - 1);
				var newAfter = @"\" + currentSelection.After;
				currentSelection = new UsfmSelection(newBefore, currentSelection.Selection, newAfter);
			}

			var wordSelection = new StudyBibleWordSelection(scrText.CharacterCategorizer, scrText.DefaultStylesheet,
				verseUsfm.Usfm, new ScriptureSelection(verseRef, currentSelection.Selection, currentSelection.Before.Length, currentSelection.Before, currentSelection.After));

			// A qualifying paragraph gives a paragraph-attached addition.
			if (selectedElements.Any())
			{
				return StudyBibleUtils.CreateUsfmModify(scrText, wordSelection, @"\ip ", AttachmentType.Paragraph,
					ModificationType.AddParagraph, false, selectedElements);
			}

			// Without a paragraph, a verse-end paragraph is only allowed in split file format.
			if (!scrText.StudyBibleOperations.IsSplitFileFormat)
				return null;

			// The chapter 1 introduction (verse 0) needs an existing paragraph.
			if (verseRef.ChapterNum == 1 && verseRef.VerseNum == 0)
			{
				var hasParagraphTokens = wordSelection.UsfmVerseTokens.Any(t => t.Type == UsfmTokenType.Paragraph);
				if (!hasParagraphTokens)
					return null;
			}
			return StudyBibleUtils.CreateUsfmModify(scrText, wordSelection, @"\ip ", AttachmentType.VerseEnd, ModificationType.AddParagraph, false);
		}

		/// <summary>
		/// Handles the cut HTML editor command which cuts the current study bible addition and pastes it for cut-paste
		/// </summary>
		/// <param name="editorControl">The editor control.</param>
		/// <param name="htmlEditor">The HTML editor.</param>
		public static bool HandleCut(UsfmSinglePaneControl editorControl, IHtmlEditorAdaptor htmlEditor)
		{
			// Only a study Bible selection can cut an addition.
			if (!(editorControl.UsfmSelection is StudyBibleUsfmSelection ss))
				return false;

			var additionToCut = ss.SelectedAddition;
			var sbSourceObject = (StudyBibleSourceObject)editorControl.Usfm;
			var additions = sbSourceObject.Additions;
			// An addition that is already deleted cannot be cut again.
			var addition = additions.FirstOrDefault(x => x.Guid == additionToCut && !x.Deleted);
			if (addition == null)
				return false;

			// Get rid of the extra paragraph formatting in a block quote
			var usfmToCompare = cutRegex.Match(addition.UsfmContent);
			var additionContentWithoutBlockquoteFormat =
				usfmToCompare.Success && usfmToCompare.Groups.Count > 1 ? usfmToCompare.Groups[1].Value : addition.UsfmContent;

			// Get rid of potential block quote formatting in the selection to compare with
			usfmToCompare = cutRegex.Match(editorControl.UsfmSelection.Selection);
			var selectionWithoutBlockquoteFormat = usfmToCompare.Success && usfmToCompare.Groups.Count > 1
				? usfmToCompare.Groups[1].Value
				: editorControl.UsfmSelection.Selection;

			// We should not allow the cut to take place if there is some contextual difference in the selection and the addition
			if (StringUtils.NormalizeSpaces(selectionWithoutBlockquoteFormat).Trim() !=
				StringUtils.NormalizeSpaces(additionContentWithoutBlockquoteFormat).Trim())
				return false;

			// Marks the addition as cut. Reassigning Usfm with a new object refreshes the control.
			editorControl.ScriptureText.StudyBibleOperations.AdditionBeingCut = addition;
			sbSourceObject = new StudyBibleSourceObject(sbSourceObject.ToString(), additions, sbSourceObject.Pane);
			editorControl.Usfm = sbSourceObject;
			return true;
		}

		/// <summary>
		/// Pastes a study bible addition in text/USFM/SB format into the editor.
		/// </summary>
		/// <param name="additionToPaste">The addition to paste.</param>
		/// <param name="editor">The editor.</param>
		/// <param name="characterCategorizer">The character categorizer.</param>
		public static UsfmModify StudyBiblePaste(UsfmModify additionToPaste, ScriptureEditorControl editor,
			CharacterCategorizer characterCategorizer)
		{
			bool isStudyBibleOrSplitFileMode = editor.FocusedPaneView.IsStudyBibleAdditions();

			// We don't allow pasting into anything if it's an empty or multiple selection.
			if (!isStudyBibleOrSplitFileMode)
				return null;
			var scriptureSelection = editor.Selection;
			// Selections that span more than one verse are rejected.
			if (!scriptureSelection.VerseRef.Equals(scriptureSelection.EndVerseRef))
				return null;

			var verseUsfmText =
				editor.ScriptureText.Parser.GetVerseUsfmText(scriptureSelection.VerseRef, true, true);

			UsfmModify result = null;
			AttachmentType targetAttachmentType = additionToPaste.Attachment.Type;

			// Word additions in split file format need before and after context, so they are
			// pasted as a selection.
			if (editor.ScriptureText.StudyBibleOperations.IsSplitFileFormat &&
				targetAttachmentType == AttachmentType.Word &&
				additionToPaste.Type == ModificationType.AddUsfm)
			{
				// In this file format, change the paste from Word to Selection since it will need a Before and After
				// marker to be generated.
				targetAttachmentType = AttachmentType.Selection;
			}

			// For a paragraph marker, we may well turn it into a Paragraph addition instead of a VerseEnd addition.
			// CreateNewParagraphAtSelection should deal gracefully with something else being intended.
			if (additionToPaste.Type == ModificationType.AddParagraph &&
				(targetAttachmentType == AttachmentType.Paragraph ||
				 targetAttachmentType == AttachmentType.VerseEnd))
			{
				var currentSelection = new UsfmSelection(scriptureSelection.ContextBefore, scriptureSelection.SelectedText,
					scriptureSelection.ContextAfter);

				result = StudyBibleUtilsUI.CreateNewParagraphAtSelection(editor.ScriptureText, currentSelection, scriptureSelection);

				if (result != null)
					result.UsfmContentInternal = additionToPaste.UsfmContentInternal;
			}
			else if (additionToPaste.Type == ModificationType.AddSidebar && targetAttachmentType == AttachmentType.Paragraph)
			{
				var paraStyles = StudyBibleUtilsUI.GetSelectedParagraphsAfter(editor.ScrStylesheet,
					editor.UsfmSelection, scriptureSelection.VerseRef, editor.ScriptureText, out var newVerseRef,
					out var verseChanged).ToArray();
				if (!paraStyles.Any())
					return null;

				var curUsfmSelection = editor.UsfmSelection;
				// When the paragraph comes from a later verse, that whole verse becomes the
				// selection.
				if (verseChanged)
				{
					verseUsfmText = editor.ScriptureText.Parser.GetVerseUsfmText(newVerseRef, true, true);
					curUsfmSelection = new UsfmSelection(verseUsfmText, "", "");
				}
				scriptureSelection = ToUsfmScriptureSelection(newVerseRef, curUsfmSelection);
				var wordSelection = new StudyBibleWordSelection(characterCategorizer, editor.ScrStylesheet,
					verseUsfmText,
					ToUsfmScriptureSelection(scriptureSelection.VerseRef, curUsfmSelection));

				result = StudyBibleUtils.CreateUsfmModify(editor.ScriptureText, wordSelection,
					additionToPaste.UsfmContent, AttachmentType.Paragraph,
					ModificationType.AddSidebar, false, paraStyles);
			}
			// Can only paste a word, selection, verse start or verse end addition
			// And we've already dealt with paragraphs above.
			else if (targetAttachmentType == AttachmentType.Selection ||
				targetAttachmentType == AttachmentType.Word ||
				targetAttachmentType == AttachmentType.VerseStart ||
				targetAttachmentType == AttachmentType.VerseEnd)
			{
				var sel = editor.UsfmSelection;
				// A non-empty selection is trimmed and widened to whole words.
				if (sel.Selection != "")
				{
					sel = sel.TrimStart();
					sel = sel.TrimEnd();
					sel = sel.ExpandSelectionToNearestWord(editor.ScriptureText.Language.CharacterCategorizer);
				}
				else if (additionToPaste.Type == ModificationType.AddSidebar)
				{
					// move the selection forward unless it's the end of verse
					sel = sel.MoveOffMarker(editor.ScriptureText.Language.CharacterCategorizer);
				}
				scriptureSelection = ToUsfmScriptureSelection(scriptureSelection.VerseRef, sel);

				// Modify the usfm to reflect the new references
				var settings = editor.ScriptureText.Settings;
				// Example: chapter 3, verse "4-5" with ":" and "–" as separators gives "3:4–5".
				var chapterVerse = scriptureSelection.VerseRef.Chapter + settings.ChapterVerseSeparator +
					scriptureSelection.VerseRef.Verse.Replace("-", settings.VerseRangeSeparatorList.First());
				var newUsfmContent = additionToPaste.UsfmContent;

				// So that we don't replace the wrong text, insert the new reference before the old reference, then
				// remove the old reference
				var m = referenceRegex.Match(newUsfmContent);
				if (m.Success && m.Groups.Count > 1)
				{
					var oldChapterVerse = m.Groups[1].Value;
					// A case-insensitive search finds the first occurrence, which could come
					// before the \fr field if the same text appears earlier.
					var indexToInsert = newUsfmContent.IndexOf(oldChapterVerse, StringComparison.InvariantCultureIgnoreCase);
					newUsfmContent = newUsfmContent.Substring(0, indexToInsert)
						+ chapterVerse + newUsfmContent.Substring(indexToInsert + oldChapterVerse.Length);
				}

				var wordSelection = new StudyBibleWordSelection(characterCategorizer, editor.ScrStylesheet,
					verseUsfmText, scriptureSelection);
				// Only for a selection do we actually generate new before/after text.
				result = StudyBibleUtils.CreateUsfmModify(editor.ScriptureText, wordSelection,
					newUsfmContent, targetAttachmentType == AttachmentType.Selection
						? AttachmentType.Selection
						: AttachmentType.Word,
					additionToPaste.Type, true);
				if (result != null)
				{
					// The quoted text is refreshed from the final selection.
					StudyBibleUtils.UpdateExFootnoteQuote(editor.ScriptureText, editor.ScrStylesheet, result, sel.Selection);
				}
			}

			return result;
		}

		/// <summary>
		/// Converts a UsfmSelection to a ScriptureSelection.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <param name="usfmSelection">The Usfm selection.</param>
		/// <returns>A ScriptureSelection</returns>
		public static ScriptureSelection ToUsfmScriptureSelection(VerseRef verseRef, UsfmSelection usfmSelection)
		{
			// Returns null for a null selection. The offset is the length of the before text.
			if (usfmSelection == null)
				return null;
			return new ScriptureSelection(verseRef, usfmSelection.Selection, usfmSelection.Before.Length,
				usfmSelection.Before, usfmSelection.After);
		}

		private static readonly Regex cutRegex = new Regex(
			@"(?:\\e(?:f|x|sb|rq) ?-? )?((?:(?!\\e(?:f|x|sbe|rqe)\*).)+)", RegexOptions.Compiled);

		private static readonly Regex referenceRegex = new Regex(@"\\e(?:f|x)e? .*\\(?:fr|xo) (.*?) \\(?:fq|xq|ft|xt)",
			RegexOptions.Compiled);

		private static readonly Regex usfmModifyRegex = new Regex("usfmModify_[a-z]", RegexOptions.Compiled);
	}
}

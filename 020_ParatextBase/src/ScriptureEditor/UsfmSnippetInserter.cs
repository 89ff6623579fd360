using System;
using System.Linq;
using System.Text.RegularExpressions;
using Paratext.Base.StudyBible;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using SIL.Scripture;

namespace Paratext.Base.ScriptureEditor
{
    /// <summary>
    /// This class encapsulates the necessary functionality to insert things
    /// into a scripture editor text at the given place in the USFM
    /// </summary>
    public class UsfmSnippetInserter
    {
        private readonly ScrStylesheet scrStylesheet;
        private readonly VerseRef baseVerseRef;

        /// <summary>
        /// Initializes a new instance of the <see cref="UsfmSnippetInserter"/> class
        /// </summary>
        /// <param name="scrStylesheet">The scr stylesheet</param>
        /// <param name="baseVerseRef">The current base verse reference</param>
        public UsfmSnippetInserter(ScrStylesheet scrStylesheet, VerseRef baseVerseRef)
        {
            this.scrStylesheet = scrStylesheet;
            this.baseVerseRef = baseVerseRef;
        }

        private static string GetFallbackCaller(char marker)
        {
            switch (marker)
            {
                case 'f':
                    return "+";
                case 'e':
                case 'x':
                default:
                    return "-";
            }
        }

        /// <summary>
        /// Inserts the given footnote snippet along with appropriate caller and reference
        /// The sel.Selection is the quote
        /// </summary>
        /// <param name="sel">Current selection</param>
        /// <param name="currentRef">the verse ref at the verse containing the insertion</param>
        /// <param name="marker">the marker for the inserted note</param>
        /// <param name="chapterVerseSeparator">The chapter-verse separator to use</param>
        /// <param name="verseRangeSeparator">The verse range separator to use</param>
        /// <param name="scrText">the current scripture text</param>
        /// <param name="oroSetting">Origin Range Option setting.</param>
        /// <param name="defaultCaller">Optional. Default caller if none is provided for footnote or cross reference</param>
        /// <param name="includeReference">Optional. Whether a reference should be included with the note, default is `true`</param>
        /// <returns>the edited string</returns>
        internal UsfmSelection InsertNote(UsfmSelection sel, VerseRef currentRef, string marker,
            string chapterVerseSeparator, string verseRangeSeparator, ScrText scrText, OriginRangeOption? oroSetting = null,
            string defaultCaller = null, bool includeReference = true)
        {
            // With the spread option, a selected verse number is not quoted into the note; instead
            // the note goes where the selection was and the verse number is moved after the note's
            // end marker.
            bool selectionWasVerseNumber = oroSetting == OriginRangeOption.SpreadTranslationVerse && sel.Selection.Contains("\\v ");
            var refToUse = DetermineReference(sel, currentRef, scrText, oroSetting);

            var note = CreateNoteUsfm(scrStylesheet, refToUse, sel, marker, chapterVerseSeparator, verseRangeSeparator,
                defaultCaller, false, includeReference);

            if (note == null)
                throw new ArgumentException($"Unknown note type: {marker}");

            // The selection text is kept ahead of the note so the quote stays in the scripture
            // text; the cursor is left empty inside the note, just before its end marker.
            var result = sel.Before + (selectionWasVerseNumber ? $"{note}" : $"{sel.Selection}{note}");
            var editedText = new UsfmSelection(result, "", $"{(selectionWasVerseNumber ? $"\\{marker}*{sel.Selection}" : $"\\{marker}*")}{sel.After}");

            // A study bible selection has to keep its addition, element id and character offset,
            // or the edit would lose which study bible element it belongs to.
            if (sel is StudyBibleUsfmSelection studyBibleUsfmSelection)
            {
                return new StudyBibleUsfmSelection(editedText, studyBibleUsfmSelection.SelectedAddition,
                    studyBibleUsfmSelection.ElementId, studyBibleUsfmSelection.CharOffset);
            }

            return editedText;
        }

        public static string CreateNoteUsfm(ScrStylesheet scrStylesheet, VerseRef verseRef, UsfmSelection sel, string marker,
            string chapterVerseSeparator, string verseRangeSeparator, string defaultCaller, bool includeEndMaker, bool includeReference = true)
        {
            // Footnotes fall back to "+" and every other marker, including 'e' and 'x', to "-".
            // Only the first character of the marker is checked here, so marker must not be empty.
            if (String.IsNullOrEmpty(defaultCaller))
                defaultCaller = GetFallbackCaller(marker[0]);

            // The order of these tests matters: "ef" and "ex" do not start with "f" or "x", so
            // they reach the later branch, but any marker beginning with "f" or "x" is taken by
            // the first two branches.
            if (marker.StartsWith("f"))
            {
                // The quote passes isFootnote as true, so verse numbers inside the selection
                // survive as \+fv ... \+fv* instead of being dropped.
                return $@"\{marker} {defaultCaller} \fr {verseRef.Chapter}{chapterVerseSeparator}{GetFormattedVerse(verseRef, verseRangeSeparator)}" +
                    (sel.Selection != "" ? $" \\fq {RemoveMarkersAndFootnotes(sel.Selection, scrStylesheet, true)}" : "") + @" \ft ";
            }

            if (marker.StartsWith("x"))
            {
                return $@"\{marker} {defaultCaller} \xo {verseRef.Chapter}{chapterVerseSeparator}{GetFormattedVerse(verseRef, verseRangeSeparator)}" +
                    (sel.Selection != "" ? $@" \xq {RemoveMarkersAndFootnotes(sel.Selection, scrStylesheet, true)}" : "") + @" \xt ";
            }

            // Only this branch honours includeReference and includeEndMaker; plain footnotes and
            // cross references always carry a reference and never an end marker.
            if (marker.StartsWith("ef") || marker.StartsWith("ex"))
            {
                string noteMarker = marker;
                bool isStudyBibleNote = marker.StartsWith("ef");
                string firstMarker = isStudyBibleNote ? "fr" : "xo";
                string secondMarker = isStudyBibleNote ? "fq" : "xq";
                string thirdMarker = isStudyBibleNote ? "ft" : "xt";
                string reference = includeReference ? $"\\{firstMarker} {verseRef.Chapter}{chapterVerseSeparator}{GetFormattedVerse(verseRef, verseRangeSeparator)}" : "";
                // Here RemoveMarkersAndFootnotes is called without isFootnote, so verse numbers in
                // the quote are dropped rather than kept as \+fv.
                return $"\\{noteMarker} {defaultCaller} {reference}" +
                    (sel.Selection != "" ? $" \\{secondMarker} {RemoveMarkersAndFootnotes(sel.Selection, scrStylesheet)}" : "") +
                    $" \\{thirdMarker} " + (includeEndMaker ? $"\\{noteMarker}*" : string.Empty);
            }

            // Null signals an unknown note type; InsertNote turns this into an ArgumentException.
            return null;
        }

        private static string GetFormattedVerse(VerseRef verseRef, string verseRangeSeparator)
        {
            // The verse is first reduced to its outer bounds, then every "-" is swapped for the
            // project's range separator; for example, with "–", "3-5" becomes "3–5".
            return SimplifyVerseRef(verseRef.Verse).Replace("-", verseRangeSeparator);
        }

        /// <summary>
        /// Keeps only the first and last part of a multi-part range, for example "3-4-6" becomes
        /// "3-6". A single verse or a plain "3-5" comes back unchanged.
        /// </summary>
        private static string SimplifyVerseRef(string verse)
        {
            var splitVerse = verse.Split(new[] { '-' });
            if (splitVerse.Length <= 2)
                return verse;

            return splitVerse[0] + "-" + splitVerse[splitVerse.Length - 1];
        }

        public UsfmSelection InsertStudyBibleNote(UsfmSelection sel, VerseRef currentRef, string style, string refStyle, string quoteStyle, string textStyle, string chapterVerseSeparator, string verseRangeSeparator, ScrText scrText, string defaultCaller = null)
        {
            var refToUse = DetermineReference(sel, currentRef, scrText);

            // The caller defaults to "-" when none is given. Unlike CreateNoteUsfm, an empty
            // string is kept as the caller.
            var result = sel.Before + sel.Selection +
                $@"\{style} {defaultCaller ?? "-"} \{refStyle} {refToUse.Chapter}{chapterVerseSeparator}{GetFormattedVerse(refToUse, verseRangeSeparator)}" +
                (sel.Selection != "" ? $@" \{quoteStyle} " + RemoveMarkersAndFootnotes(sel.Selection) : "") +
                $@" \{textStyle} ";

            return new UsfmSelection(result, "", $"\\{style}*" + sel.After);
        }

        public UsfmSelection InsertStudyBibleSidebar(UsfmSelection sel)
        {
            var tokenizedAfter = UsfmToken.Tokenize(scrStylesheet, sel.Selection + sel.After).ToList();
            // When the selection starts a new paragraph, or nothing follows, the sidebar can open
            // right at the cursor.
            if (tokenizedAfter.Count == 0 || tokenizedAfter[0].Type == UsfmTokenType.Paragraph)
            {
                var result = sel.Before + @"\esb \ms ";
                return new UsfmSelection(result, "", @"\esbe " + sel.Selection + sel.After);
            }

            var tokenizedBefore = UsfmToken.Tokenize(scrStylesheet, sel.Before).ToList();
            // Otherwise the sidebar is opened in front of the last paragraph marker before the
            // cursor, so that paragraph is moved inside the sidebar instead of being split.
            int lastMarkerIndex = tokenizedBefore.FindLastIndex(t => t.Type == UsfmTokenType.Paragraph);
            if (lastMarkerIndex == -1)
            {
                var result = sel.Before + @"\esb \ms ";
                return new UsfmSelection(result, "", @"\esbe " + sel.Selection + sel.After);
            }
            else
            {
                // Tokens are written back through ToUsfm, so the text before the cursor is rebuilt
                // from tokens rather than copied as it stood.
                var before = string.Join("", tokenizedBefore.Take(lastMarkerIndex).Select(t => t.ToUsfm(false, true))) + @"\esb \ms ";
                var after = @"\esbe " + string.Join("", tokenizedBefore.Skip(lastMarkerIndex).Select(t => t.ToUsfm(false, true))) + sel.Selection + sel.After;
                return new UsfmSelection(before, "", after);
            }
        }

        public UsfmSelection InsertVerseNumber(UsfmSelection sel, VerseRef currentRef, ScrText scrText)
        {
            var verse = DetermineReference(sel, currentRef, scrText);
            // An invalid reference leaves the selection unchanged.
            if (!verse.Valid)
                return sel;

            // Usually we only insert the next verse number for the views (in the editor).
            // However, on mergepage, we have logic to merge markup from different revisions by checking 
            // if a the "next verse" exists below in before or after. So we do need to repair discontinuous markup by inserting
            // the missing verse number here.
            var nextVerse = verse.AllVerses(true).Last();
            // The next verse is taken after the last verse of a bridge, so for a current verse
            // "3-5" it is verse 6.
            nextVerse.NextVerse();
            // Nothing is inserted when the next verse would fall in another chapter or book.
            if (nextVerse.Chapter != verse.Chapter || nextVerse.Book != verse.Book)
                return sel;

            ScrParserState state = new ScrParserState(scrText, scrStylesheet, baseVerseRef);
            var tScrusfm =UsfmToken.Tokenize(scrStylesheet, sel.Before + sel.Selection + sel.After).ToList();
            // The whole text, not only the part after the cursor, is scanned, so a next verse that
            // is present anywhere, even inside a bridge, stops the insert.
            for (int index = 0; index < tScrusfm.Count; index++)
            {
                state.UpdateState(tScrusfm, index);
                // Do not insert if the next verse is found anywhere else within the verse bridging after current verse
                if (state.VerseRef.AllVerses().Any(verse => verse.Equals(nextVerse)))
                    return sel;
            }
            // The new verse marker goes before the selection and the cursor is left directly after
            // it.
            var result = sel.Before + $"\\v {nextVerse.Verse} ";
            return new UsfmSelection(result, "", sel.Selection + sel.After);
        }

        public UsfmSelection InsertFigure(UsfmSelection sel, string figureData)
        {
            return new UsfmSelection(sel.Before, sel.Selection, $@"\fig {figureData}\fig*" + sel.After);
        }

        public UsfmSelection InsertCategory(UsfmSelection sel, string category)
        {
            var candidate = $@"\cat {category}\cat* ";
            // For an ordinary selection the category is placed right after the nearest \esb or \ef
            // caller before the cursor; with neither present the selection is returned unchanged.
            if (!(sel is StudyBibleUsfmSelection))
            {
                var match = Regex.Match(sel.Before, @"(\\esb )|(\\ef \S+ )", RegexOptions.RightToLeft);
                if (!match.Success) return sel;

                var before = sel.Before.Substring(0, match.Index + match.Length);
                before += candidate;
                var after = sel.Before.Substring(match.Index + match.Length) + sel.Selection + sel.After;
                // Any category that directly followed that point is removed, so the new one
                // replaces it and categories do not pile up.
                after = Regex.Replace(after, @"^\s*\\cat .*?\\cat\*\s*", "");
                return new UsfmSelection(before, "", after);
            }

            var beforePart = string.Empty;
            var afterPart = string.Empty;
            var checkString = @"\ef ";
            var callerMatch = Regex.Match(sel.Before, @"^\\ef \S+ ");
            // In a study bible element the category goes after a leading \ef marker and its
            // caller, or at the very start if there is none.
            if (sel.Before.StartsWith(checkString))
            {
                var prefixLength = callerMatch.Success ? callerMatch.Length : checkString.Length;
                beforePart = sel.Before.Substring(0, prefixLength) + candidate;
                afterPart = sel.Before.Substring(prefixLength) + sel.Selection + sel.After;  
            }
            else
            {
                beforePart = candidate;
                afterPart = sel.Before + sel.Selection + sel.After;
            }
            afterPart = Regex.Replace(afterPart, @"^\s*\\cat .*?\\cat\*\s*", "");
            var usfmSelectable = (StudyBibleUsfmSelection) sel;
            // The character offset is not carried over here, unlike in InsertNote.
            return new StudyBibleUsfmSelection(new UsfmSelection(beforePart, "", afterPart), usfmSelectable.SelectedAddition, usfmSelectable.ElementId);
        }

        /// <summary>
        /// Inserts the given USFM into the scripture editor at the cursor
        /// </summary>
        /// <param name="scriptureEditor">The editor to work within.</param>
        /// <param name="usfm">The USFM to insert.</param>
        public static void InsertUsfm(ScriptureEditorControl scriptureEditor, string usfm)
        {
            UsfmSelection sel = scriptureEditor.UsfmSelection;
            if (sel == null)
            {
                return;
            }

            scriptureEditor.UsfmSelection = new UsfmSelection(sel.Before, usfm, sel.After);
        }

        /// <summary>
        /// Inserts the given USFM into the scripture editor at the cursor, and moves
        /// the cursor to the position indicated.
        /// </summary>
        /// <param name="scriptureEditor">The editor to work within.</param>
        /// <param name="usfm">The USFM to insert.</param>
        /// <param name="cursorOffset">The local offset (from the start of usfm) at which to create the selection. This can be in either direction.</param>
        public static void InsertUsfmOffsetCursor(ScriptureEditorControl scriptureEditor, string usfm,
            int cursorOffset = 0)
        {
            UsfmSelection sel = scriptureEditor.UsfmSelection;
            if (sel == null)
            {
                return;
            }

            // cursorOffset must lie between 0 and the length of usfm, or Substring throws; the
            // text before the offset ends up before the cursor.
            scriptureEditor.UsfmSelection = new UsfmSelection(sel.Before + usfm.Substring(0, cursorOffset), "",
                usfm.Substring(cursorOffset) + sel.After);
        }

        /// <summary>
        /// Inserts a verse number after current selection while in the scripture editor
        /// </summary>
        /// <param name="scrText">Scripture Text</param>
        /// <param name="scrStylesheet">Stylesheet for the Scripture</param>
        /// <param name="baseVerseRef">Base/Starting Reference for the Scripture Editor to insert into</param>
        /// <param name="usfmSelectable">UsfmSelectable to use</param>
        /// <param name="currentVerse">VerseRef of current verse that the selection is in.</param>
        public static void InsertVerseNumber(ScrText scrText, ScrStylesheet scrStylesheet, VerseRef baseVerseRef,
            VerseRef currentVerse, UsfmSelectable usfmSelectable)
        {
            UsfmSelection usfmSelection = usfmSelectable.UsfmSelection;
            if (usfmSelection == null)
            {
                return;
            }

            if (scrStylesheet == null)
            {
                return;
            }

            var inserter = new UsfmSnippetInserter(scrStylesheet, baseVerseRef);
            usfmSelectable.UsfmSelection = inserter.InsertVerseNumber(usfmSelection, currentVerse, scrText);
        }

        /// <summary>
        /// Inserts Footnote into the current selection while in the scripture editor
        /// </summary>
        /// <param name="scrStylesheet">Stylesheet for the Scripture</param>
        /// <param name="baseVerseRef">Base/Starting Reference for the Scripture Editor to insert into</param>
        /// <param name="currentRef">the verse ref at the verse containing the insertion</param>
        /// <param name="usfmSelectable">UsfmSelectable to use</param>
        /// <param name="marker">marker for note type</param>
        /// <param name="scrText">scripture Text</param>
        /// <param name="defaultCaller">Optional. Default caller if none is provided for footnote or cross reference</param>
        /// <param name="includeReference">Optional. Whether a reference should be included with the note, default is <c>true</c></param>
        public static void InsertNote(ScrStylesheet scrStylesheet, VerseRef baseVerseRef, VerseRef currentRef,
            UsfmSelectable usfmSelectable, string marker, ScrText scrText, string defaultCaller = null, bool includeReference = true)
        {
            UsfmSelection usfmSelection = usfmSelectable.UsfmSelection;
            if (usfmSelection == null)
            {
                return;
            }

            var separator = scrText.Settings.ChapterVerseSeparator;
            // Only the first listed range separator is used when writing verse ranges.
            var verseRangeSeparator = scrText.Settings.VerseRangeSeparatorList.First();
            var oroSetting = scrText.Settings.OriginRangeSetting;
            var inserter = new UsfmSnippetInserter(scrStylesheet, baseVerseRef);
            // dirty hack to move cursor position off of potential must-be-kept-together \ef or \f marker
            // before copying the usfmSelection.  (Because the UsfmSelection.Selection is copied too.)
            usfmSelection = usfmSelection.MoveOffMarker(scrText.CharacterCategorizer, scrText.CallerBeforeSelection);
            
            usfmSelectable.UsfmSelection = inserter.InsertNote(usfmSelection, currentRef, marker, separator,
                verseRangeSeparator, scrText, oroSetting, defaultCaller, includeReference);
        }
        
        public static void InsertStudyBibleSidebar(ScrStylesheet scrStylesheet, VerseRef baseVerseRef, UsfmSelectable usfmSelectable)
        {
            UsfmSelection usfmSelection = usfmSelectable.UsfmSelection;
            if (usfmSelection == null)
            {
                return;
            }

            var inserter = new UsfmSnippetInserter(scrStylesheet, baseVerseRef);
            usfmSelectable.UsfmSelection = inserter.InsertStudyBibleSidebar(usfmSelection);
        }

        /// <summary>
        /// Inserts figure information into the current selection while in the scripture editor
        /// </summary>
        /// <param name="scrStylesheet">Stylesheet for the Scripture</param>
        /// <param name="baseVerseRef">Base/Starting Reference for the Scripture Editor to insert into</param>
        /// <param name="usfmSelectable">UsfmSelectable to use</param>
        /// <param name="usfmSelection">the usfm selection in advance of insertion</param>
        /// <param name="figureData">the marker content to insert</param>
        public static void InsertFigure(ScrStylesheet scrStylesheet, VerseRef baseVerseRef, UsfmSelectable usfmSelectable,
            UsfmSelection usfmSelection, string figureData)
        {
            if (usfmSelection == null)
            {
                return;
            }

            var inserter = new UsfmSnippetInserter(scrStylesheet, baseVerseRef);
            usfmSelectable.UsfmSelection = inserter.InsertFigure(usfmSelection, figureData);
        }

        public static void InsertCategory(ScrStylesheet scrStylesheet, VerseRef baseVerseRef, UsfmSelectable usfmSelectable,
            string category)
        {
            UsfmSelection usfmSelection = usfmSelectable.UsfmSelection;
            if (usfmSelection == null)
            {
                return;
            }

            var inserter = new UsfmSnippetInserter(scrStylesheet, baseVerseRef);
            usfmSelectable.UsfmSelection = inserter.InsertCategory(usfmSelection, category);
        }

        /// <summary>
        /// Determines the reference for the current selection.
        /// </summary>
        private VerseRef DetermineReference(UsfmSelection sel, VerseRef currentRef, ScrText scrText, OriginRangeOption? oroSetting = null)
        {
            ScrParserState state = new ScrParserState(scrText, scrStylesheet, baseVerseRef);
            var tokenizedTargetText = sel.Before;
            // In the case we are spreading a selected verse number and we're having to spread that verse number into 
            // the following text, we need to do that first to determine the verses correctly.
            if (oroSetting != null)
            {
                // Only a selection that holds a "\v" followed by digits is added to the parsed
                // text, so the selected verse number counts toward the reference.
                var perhapsLastSelectedVerse = Regex.Matches(sel.Selection, @"\\v\s(\d+)").Cast<Match>().LastOrDefault()?.Value;
                if (!string.IsNullOrEmpty(perhapsLastSelectedVerse))
                {
                    tokenizedTargetText += sel.Selection;
                }
            }
            var tScrusfm = UsfmToken.Tokenize(scrStylesheet, tokenizedTargetText).ToList();
            for (int index = 0; index < tScrusfm.Count; index++)
                state.UpdateState(tScrusfm, index);

            // A cursor inside a section heading has no verse of its own, so the reference is taken
            // from the first verse that follows the heading.
            if (state.ParaTag?.TextType != ScrTextType.Section)
            {
                var verseRef = state.VerseRef;
                var firstVerse = currentRef.AllVerses().First().Verse;
                var lastVerse = verseRef.AllVerses().Last().Verse;
                // When the line starts in one verse and the state has moved on to another, the
                // reference becomes a bridge from the first to the last, for example 4-6.
                if (firstVerse != lastVerse)
                {
                    // If there are multiple verses on this line, use them all when originating to following content.
                    // this is to allow translations to put footnotes/STBs on the last verse of the line even if that wouldn't be where
                    // the difference originates.
                    if ((oroSetting ?? OriginRangeOption.EntireVerseBridge) != OriginRangeOption.SpreadTranslationVerse)
                    {
                        verseRef.Verse = firstVerse + "-" + lastVerse;
                    }
                }

                return verseRef;
            }

            tScrusfm = UsfmToken.Tokenize(scrStylesheet, sel.After).ToList();
            return ScrParserState.GetVerseAfterSection(state, tScrusfm, 0, false);
        }

        private string RemoveMarkersAndFootnotes(string text)
        {
            return RemoveMarkersAndFootnotes(text, scrStylesheet);
        }

        /// <summary>
        /// Strips markup and drops any embedded note up to its end marker, keeping only plain text.
        /// The result is trimmed, so text that is only spaces or notes yields an empty string.
        /// </summary>
        private static string RemoveMarkersAndFootnotes(string text, ScrStylesheet scrStylesheet, bool isFootnote = false)
        {
            var retVal = "";
            var footNoteText = "";
            var isInFootnote = false;
            foreach (var t in UsfmToken.Tokenize(scrStylesheet, text))
            {
                var tag = t.Marker != null ? scrStylesheet.GetTag(t.Marker) : null;

                if (tag != null)
                {
                    if (!isInFootnote && tag.RawTextType == ScrTextType.NoteText)
                    {
                        isInFootnote = true;
                        // Stores the end marker so the note is skipped until its own end marker,
                        // not an earlier one.
                        footNoteText = tag.Endmarker;
                    }

                    if (isInFootnote && tag.Marker == footNoteText)
                    {
                        isInFootnote = false;
                        continue;
                    }
                    if (isInFootnote)
                    {
                        continue;
                    }

                    if (tag.TextProperties == ScrTextProperties.verse && isFootnote)
                    {
                        retVal += @"\+fv " + t.Data + @"\+fv*";
                    }
                }

                if (!isInFootnote && t.Type == UsfmTokenType.Text)
                {
                    retVal += t.Text;
                }
            }
            return retVal.Trim();
        }
    }
}

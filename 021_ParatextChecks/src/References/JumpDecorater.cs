using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using SIL.Scripture;
using PtxUtils;

namespace Paratext.Checks.References
{
    /// <summary>
    /// Methods to apply JUMP markup to supplied USFM text.
    /// </summary>
    /// <remarks>
    /// N.B. This class is in the ParatextChecks library because it needs access to cross reference
    ///	logic within scanners that is not in the Main Paratext project.
    /// </remarks>
    public class JumpDecorater
    {
        private static readonly char[] stopChars = new[] { '|', '\\' };
        private readonly CrossReferenceScanner crsMain;
        private readonly ParallelPassageReferenceScanner pprsMain;
        private readonly ScrText scrText;
        private readonly ProjectSettings settings;
        private StringBuilder output;
        private int startOffsetCurrentRef;
        private VerseRef currentProcessingRef;
        private VerseRef prevProcessingRef;
        private List<string> failuresList;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="scrText"></param>
        public JumpDecorater(ScrText scrText)
        {
            this.scrText = scrText;
            settings = scrText.Settings;

            crsMain = new CrossReferenceScanner(scrText);
            pprsMain = new ParallelPassageReferenceScanner(scrText);
        }

        /// <summary>
        /// Apply JUMP markup to the supplied USFM.
        /// </summary>
        /// <param name="usfm">The USFM to decorate</param>
        /// <param name="currentRef">The curernt reference</param>
        /// <param name="failures">List of failure messages, if any</param>
        /// <returns>The decorated USFM</returns>
        public string Decorate(string usfm, VerseRef currentRef, out List<string> failures)
        {
            // The \ref and \ref* markers must be known to the stylesheet before tokenizing, or the
            // inserted jump markup would not be recognised as character style markup.
            EnsureXrefMarkerInStylesheet(scrText.ScrStylesheet(currentRef.BookNum));
            // Normalizing first keeps the offsets reported by the tokenizer below consistent with
            // the text held in output.
            usfm = UsfmToken.NormalizeUsfm(scrText, currentRef.BookNum, usfm);
            crsMain.CurrentRef = currentRef;
            pprsMain.CurrentRef = currentRef;
            failuresList = new List<string>();

            // Every failure is both traced and collected, so the caller gets the full list through
            // the out parameter rather than an exception.
            FailedParse handleFailure = (error, refOffset, xref) =>
            {
                string failMessage = $"{currentRef.Book ?? "???"} - {error.ErrorMessage} at {xref}";
                Trace.TraceWarning("JumpDecorator.Decorate: {0}", failMessage);
                failuresList.Add(failMessage);
            };

            // Offsets restart at the top of the text for the cross-reference pass; HandleParsedRef
            // advances this as verse markers are found.
            startOffsetCurrentRef = 0;
            prevProcessingRef = new VerseRef();
            output = new StringBuilder(usfm);
            CrossReferencesManager.ParseProjectXRefs(scrText, currentRef.BookNum, crsMain, false,
                UsfmToken.Tokenize(scrText, currentRef.BookNum, usfm, true), true, (refOffset, xref, marker, standAloneXt, isFootnoteRef, inSidebar) =>
                {
                    // Each reference starts fresh so the scanner's current position from a
                    // previous reference does not carry over.
                    crsMain.StartNewReference();
                    currentProcessingRef = crsMain.CurrentRef;

                    // No processing needed for cross references inside footnotes... Paratext doesn't currently treat them
                    // any differently anyway.
                    if (isFootnoteRef)
                        return;
                    ReferenceError error;
                    if (standAloneXt)
                    {
                        error = crsMain.ParseXtMarkerText(xref, false, refOffset, marker, false, false, false,
                            new CrossRefScannerSettings(true, true, true, false, HandleParsedRef, handleFailure));
                    }
                    else
                    {
                        error = crsMain.HandleParsedRef(xref, refOffset,
                            new CrossRefScannerSettings(true, true, false, false, HandleParsedRef, handleFailure));
                    }

                    if (error != null)
                    {
                        handleFailure(error, refOffset, xref);
                    }
                });

            // The parallel-passage pass rescans the already decorated output, so its offsets come
            // from a new tokenization and the search position must restart at zero.
            startOffsetCurrentRef = 0;
            prevProcessingRef = new VerseRef();
            CrossReferencesManager.ParseProjectParallelRefs(scrText, currentRef.BookNum, pprsMain,
                UsfmToken.Tokenize(scrText, currentRef.BookNum, output.ToString(), true),
                false, true, (refOffset, xref, marker) =>
                {
                    pprsMain.StartNewReference();
                    currentProcessingRef = pprsMain.CurrentRef;
                    ReferenceError error = pprsMain.HandleParsedRef(xref, refOffset,
                        new RefScannerSettings(true, true, (matches, vrefs, startOffset, refIsBookOnly, linkHrefProvided) => // a successfull parse of 1 ref
                        {
                            // The parallel scanner reports offsets one past where this class
                            // expects them, so one is subtracted before marking.
                            HandleParsedRef(matches, vrefs, startOffset - 1, refIsBookOnly, linkHrefProvided);
                        },
                        (err, startOffset, refStr) => handleFailure(err, startOffset - 1, refStr)));
                    if (error != null)
                    {
                        handleFailure(error, refOffset, xref);
                    }
                }, (ppRef, refOffset, refStr, errorMessage, messageID) => handleFailure(new ReferenceError(errorMessage, messageID, refOffset, refStr), refOffset, refStr), true);
            // The out list is the same instance filled by handleFailure and MarkReferenceLink
            // during both passes.
            failures = failuresList;
            return output.ToString();
        }

        /// <summary>
        /// Ensure that the stylesheet contains the required cross-ref markers
        /// </summary>
        /// <param name="stylesheet"></param>
        private static void EnsureXrefMarkerInStylesheet(ScrStylesheet stylesheet)
        {
            // GetTag is used for its side effect of returning a tag that can be filled in when the
            // stylesheet lacks it.
            var xref = stylesheet.GetTag("ref");
            if (xref.StyleType == ScrStyleType.Unknown)
            {
                xref.StyleType = ScrStyleType.Character;
                xref.Endmarker = "ref*";
            }

            var xrefEnd = stylesheet.GetTag("ref*");
            if (xrefEnd.StyleType == ScrStyleType.Unknown)
            {
                xrefEnd.StyleType = ScrStyleType.EndMarker;
            }
        }

        /// <summary>
        /// Called from a string of related callbacks from the scanner to build the jump markup
        /// as valid refs are found.
        ///
        /// Fixes TE-9338.
        ///
        /// N.B. This implementation assumes that paratext will not be parsing for references in the same
        ///	passage at the same time as this is happening.
        /// </summary>
        /// <param name="refToMark">Reference text to be marked with a JUMP link</param>
        /// <param name="linkPart">The scripture reference target of the JUMP link</param>
        /// <param name="startOffset">The numeric offset of the text that is to be marked up.</param>
        /// <param name="isRtl">Is the text containing the reference right-to-left</param>
        public void MarkReferenceLink(string refToMark, string linkPart, int startOffset, bool isRtl)
        {
            int actualStartPos;
            // The search stops at '|' or '\', so it never matches text already inside an earlier
            // \ref ...|target\ref* link or across a marker.
            var startPos = StringUtils.IndexOfIgnoringDirectionMarks(output, refToMark, startOffset, stopChars, out actualStartPos);

            // A reference whose text cannot be found is reported, not thrown, and the output is
            // left unchanged for it.
            if (startPos == -1)
            {
                string failMessage = $"Could not find piece({refToMark}) in {currentProcessingRef}";
                failuresList.Add(failMessage);

                Trace.TraceWarning("JumpDecorator.MarkReferenceLink: {0}", failMessage);
                return;
            }

            var replaceStr = "\\ref " + UsfmToken.AddDirectionMarksAsNeeded(refToMark, isRtl, scrText) + "|" + linkPart + "\\ref*";
            // The first actualStartPos characters are overwritten and the rest of the replacement
            // is inserted after them.
            ReplaceRange(output, startPos, actualStartPos, replaceStr);

            // Keeps later searches aligned with the grown text; e.g. replacing 7 characters with a
            // 20-character link moves later text 13 places right.
            startOffsetCurrentRef += replaceStr.Length - actualStartPos;
        }

        /// <summary>
        /// This replaces a range of characters in a StringBuilder with a string to replace that range.
        /// </summary>
        /// <param name="bldr">The StringBuilder to be modified</param>
        /// <param name="replaceStartIndex">Index of the start of the replacement range</param>
        /// <param name="numCharacterToReplace">The amount of characters to be replaced</param>
        /// <param name="replaceStr">The string that will contain the new characters replacing the old ones.
        /// If replaceStr is long than the range itself, it's truncated</param>
        private static void ReplaceRange(StringBuilder bldr, int replaceStartIndex, int numCharacterToReplace, string replaceStr)
        {
            // replaceStr must be at least numCharacterToReplace long, or indexing it throws; the
            // summary's truncation remark is not what this loop does.
            for (int i = 0; i < numCharacterToReplace; i++)
                bldr[i + replaceStartIndex] = replaceStr[i];
            bldr.Insert(replaceStartIndex + numCharacterToReplace, replaceStr.Substring(numCharacterToReplace));
        }

        /// <summary>
        /// Called from <see cref="ScriptureRefScanner.HandleParsedRef(string, int, RefScannerSettings, ParsingType, bool, PartialRefData)"/>
        /// when a reference has been successfully parsed to iterate through any verse overrides.
        /// </summary>
        /// <param name="matches">List of verse/chapter overrides</param>
        /// <param name="vrefs">Array of parsed (expanded) verseRef instances</param>
        /// <param name="startOffsetInVerse">Start offset of the verse portion of the original hyphenated reference</param>
        /// <param name="isBookOnly">Is only the book OR the book chapter part of the reference i.e. no verse
        /// </param>
        /// <param name="linkHrefProvided">True if a link reference was specified</param>
        /// <remarks>Get link target (at least the required part of its vref)</remarks>
        private void HandleParsedRef(List<MatchInfo> matches, VerseRef[] vrefs, int startOffsetInVerse, bool isBookOnly, bool linkHrefProvided)
        {
            // The verse or chapter marker is located only once per processed reference; further
            // parts of the same reference reuse startOffsetCurrentRef.
            if (prevProcessingRef.IsDefault || !currentProcessingRef.Equals(prevProcessingRef))
            {
                int refFoundIndx;
                if (currentProcessingRef.VerseNum == 0)
                {
                    // If the ref is for a chapter, the chapter-marker should appear near the beginning of the text
                    refFoundIndx = currentProcessingRef.ChapterNum == 1 ?
                        0 : StringUtils.IndexOf(output, "\\c " + currentProcessingRef.Chapter, startOffsetCurrentRef);
                }
                else
                {
                    if (prevProcessingRef.IsDefault || currentProcessingRef.ChapterNum != prevProcessingRef.ChapterNum)
                    {
                        // If the refComponent is less than what I am currently linking to,
                        // start searching from the beginning of the string, since I may
                        // have inserted something at startOffsetCurrentRef
                        var chapterStartIndx = StringUtils.IndexOf(output, "\\c " + currentProcessingRef.Chapter, startOffsetCurrentRef);
                        // The forward search can miss when the chapter marker lies before the
                        // current offset, so the whole text is searched again.
                        if (chapterStartIndx == -1)
                            chapterStartIndx = StringUtils.IndexOf(output, "\\c " + currentProcessingRef.Chapter);
                        // Without its chapter marker the reference cannot be placed, so nothing is
                        // marked.
                        if (chapterStartIndx == -1)
                            return;

                        startOffsetCurrentRef = chapterStartIndx;
                    }
                    refFoundIndx = StringUtils.IndexOfIgnoringDirectionMarks(output, "\\v " + currentProcessingRef.Verse,
                        startOffsetCurrentRef, null, out _);
                }

                if (refFoundIndx == -1)
                    return;

                startOffsetCurrentRef = refFoundIndx;
                // Cloned so later changes to currentProcessingRef do not alter the saved
                // comparison value.
                prevProcessingRef = currentProcessingRef.Clone();
            }

            var startOffset = startOffsetCurrentRef + startOffsetInVerse;
            var refOnly = matches[0].RefOnly;
            // Two matches mean a chapter range, linked as a single piece of text such as "Genesis
            // 1-2".
            if (matches.Count > 1)
            {
                // Chapter range - e.g. Genesis 1-2
                string refToMark = refOnly + matches[0].MajorRangeSep + matches[1].RefOnly;
                MarkReferenceLink(refToMark, RefString(vrefs), startOffset, scrText.RightToLeft);
                return;
            }

            var firstMatch = matches[0];
            if (firstMatch.FollowingVerses == null)
            {
                MarkReferenceLink(refOnly, RefString(vrefs), startOffset, scrText.RightToLeft);
                return;
            }

            var firstVerseRef = vrefs[0];
            var runningRefOnly = firstMatch.Book + firstMatch.BookChapSep + firstMatch.Chapter + firstMatch.ChapVerseSep;
            var runningText = new StringBuilder();
            runningText.Append(firstMatch.Verse);
            int runningTextStartOffset = 0;
            foreach (var otherVerse in firstMatch.FollowingVerses)
            {
                // Separators not in the sequence list (such as range separators) stay within the
                // current link text, so "3-5" becomes one link.
                if (settings.VerseSequenceSeparatorList.All(v => v != otherVerse.VerseSep))
                {
                    runningText.Append(otherVerse.VerseSep).Append(otherVerse.Verse);
                    continue;
                }

                // Our separator indicates that this is a verse range
                AddRefLink(firstVerseRef, runningText.ToString(), runningRefOnly, startOffset + runningTextStartOffset);
                // startOffsetCurrentRef moved when the previous link was inserted, so the base
                // offset is recomputed from it.
                startOffset = startOffsetCurrentRef + startOffsetInVerse;
                runningTextStartOffset = otherVerse.Verse.Index;
                // Only the first link in a sequence carries the book and chapter text; "Gen 1:3,7"
                // links "Gen 1:3" and then just "7".
                runningRefOnly = "";
                runningText.Clear().Append(otherVerse.Verse);
            }
            AddRefLink(firstVerseRef, runningText.ToString(), runningRefOnly, startOffset + runningTextStartOffset);
        }

        /// <summary>
        /// Add a reference link to the main string.
        /// </summary>
        /// <param name="targetBaseRef">The registered project reference target</param>
        /// <param name="verseText">The text of the link including the reference</param>
        /// <param name="refStartStr">The book, chapter and any initial(?) verse reference pattern</param>
        /// <param name="startOffset">The index of the start of the link in the original text</param>
        /// <remarks>This handles both single references and ranges.</remarks>
        private void AddRefLink(VerseRef targetBaseRef, string verseText, string refStartStr, int startOffset)
        {
            var targetRef = targetBaseRef.Clone();
            // Vernacular digits become ASCII and every project range separator becomes '-', so the
            // verse text can be parsed into a verse or range.
            targetRef.TrySetVerseUnicode(StringUtils.ReplaceAll(StringUtils.ConvertVernacularNumbers(verseText), settings.VerseRangeSeparatorList, '-'.ToString()));
            var refToMark = refStartStr + verseText;
            MarkReferenceLink(refToMark, RefString(targetRef.AllVerses(true).ToArray()), startOffset, scrText.RightToLeft);
        }

        /// <summary>
        /// Generate a reference string from some VerseRef's.
        /// </summary>
        private string RefString(VerseRef[] vrefs)
        {
            var firstRef = vrefs[0]; // Should never be a zero-length array
            if (vrefs.Length == 1)
            {
                //If accessing a Scripture link, or if GoTo feature, the VerseNum has to be 0 for a "Whole chapter" goto;
                return firstRef.VerseNum == 0 ? firstRef.Book + " " + firstRef.Chapter : FormatVerseRef(firstRef);
            }

            var lastRef = vrefs[vrefs.Length - 1];
            // Two whole books both at chapter 1 verse 0 are written as a book range such as
            // "GEN-EXO".
            if (firstRef.BookNum != lastRef.BookNum &&
                     firstRef.ChapterNum == 1 && firstRef.VerseNum == 0 &&
                     lastRef.ChapterNum == 1 && lastRef.VerseNum == 0)
            {
                return firstRef.Book + "-" + lastRef.Book;
            }
            if (firstRef.VerseNum == 0 && lastRef.VerseNum == 0)
            {
                return firstRef.Book + " " + firstRef.Chapter + "-" + lastRef.Chapter;
            }
            if (firstRef.Chapter == lastRef.Chapter)
            {
                // Same chapter, so only the last verse is added, e.g. "GEN 1:3-5".
                return FormatVerseRef(firstRef) + "-" + lastRef.VerseNum + StandardSegment(lastRef);
            }

            return FormatVerseRef(firstRef) + "-" + lastRef.Chapter + ":" + lastRef.VerseNum + StandardSegment(lastRef);
        }

        private string FormatVerseRef(VerseRef firstRef)
        {
            return firstRef.Book + " " + firstRef.Chapter + ":" + firstRef.VerseNum + StandardSegment(firstRef);
        }

        private string StandardSegment(VerseRef verseRef)
        {
            int segment = verseRef.SegmentNumber(scrText.Language.VerseSegmentList);
            // Only segments 0 to 25 map to a letter 'a' to 'z'; any other value leaves the suffix
            // empty.
            if (segment < 0 || segment > 25)
                return "";
            return ((char)('a' + segment)).ToString();
        }
    }
}

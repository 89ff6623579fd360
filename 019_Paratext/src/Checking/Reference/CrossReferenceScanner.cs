/*
 * Validates and parses USFM cross-references: the caller, the \xo origins and the \xt, \xdc, \xot
 * and \xnt body references. Every entry point first normalizes markers with
 * RemoveExtraneousMarkers, then splits the text on a marker regex whose capture group keeps each
 * marker as its own array element, and passes body text to the inherited ParseReferenceString,
 * which reports results through the CrossRefScannerSettings delegates. Origin text goes through
 * ValidateXoMarkerText, which sets inOriginRef so the overridden hooks (CreateMatchInfo,
 * GetBookChapterVerse, ProcessBook, ValidateMatches) treat the match as an origin with an optional
 * verse segment. xoSegmentCount and prevXoSegment carry segment order across the successive
 * origins of one reference and are cleared by StartNewReference, which ValidateRef and ParseXref
 * call before they start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NetLoc;
using Paratext.Base.Checking;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectSettingsAccess;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Checking.Reference
{
    /// <summary>
    /// Class for scanning cross-references 
    /// </summary>
    public class CrossReferenceScanner : ScriptureRefScanner
    {
        /// <summary>
        /// Match info used only while an origin is parsed; it adds the verse segment group to the
        /// book, chapter and verse groups. CreateMatchInfo creates it whenever inOriginRef is set,
        /// which is what makes the casts in ProcessBook and ValidateMatches valid.
        /// </summary>
        private sealed class OriginMatchInfo : MatchInfo
        {
            /// <summary>
            /// Segment text of the origin, taken from the origin regex's "seg" group, or from the
            /// book group that ProcessBook moves into it.
            /// </summary>
            public GroupInfo Segment;

            /// <summary>
            /// True for an origin that gives only a segment, with no book, chapter or verse; such
            /// an origin takes the rest of its reference from CurrentRef and is not compared with
            /// the caller's position.
            /// </summary>
            public bool SegmentOnly
            {
                get { return !Book.Matched && !Chapter.Matched && !Verse.Matched && Segment.Matched; }
            }

            /// <summary>
            /// Counts the segment as a reference part, so an origin holding only a segment still
            /// counts as having a reference.
            /// </summary>
            public override bool AnyRefPart
            {
                get { return base.AnyRefPart || Segment.Matched; }
            }

            public override string ToString()
            {
                return base.ToString() + " " + (string)Segment;
            }
        };

        /// <summary>
        /// Used by RemoveQuotedText; only the text before the first \xq or \xk survives.
        /// </summary>
        private static readonly Regex quotedTextSplitter = new Regex(@"\\xq|\\xk", RegexOptions.Compiled);
        /// <summary>
        /// Splitter for checklist text, where markers may be wrapped in parentheses and may end
        /// with *; the capture group makes Regex.Split return each marker as its own element
        /// between the text parts.
        /// </summary>
        private static readonly Regex xRefFromCheckList = new Regex(@"(\(?\\(?:xq|xk|xot|xop|xnt|xta|xt|xdc|xo)\*?\)?)",
            RegexOptions.Compiled);
        /// <summary>
        /// Splitter for raw USFM; a marker must be followed by *, whitespace or end of text, so a
        /// word that merely begins with a marker name is not split. \xop and \xta are not split out
        /// here.
        /// </summary>
        private static readonly Regex xRefFromUsfm = new Regex(@"(\\(?:xot|xnt|xdc|xo|xq|xk|\+?xt)(?:\*|\s|$))",
            RegexOptions.Compiled);
        /// <summary>
        /// Splitter used by ValidateXrefBody. Every marker may carry a + prefix and the following
        /// whitespace is captured with the marker, which is why markers are compared after TrimEnd.
        /// </summary>
        private static readonly Regex xRefSplitter = new Regex(@"(\\\+?(?:xdc|xot|xnt|xop|xo|xta|xt|xq|xk)\*?(?:\s|$))",
            RegexOptions.Compiled);
        /// <summary>
        /// Drops a closing \xt* whose section contains no other backslash, so "\xt Gen 1:1\xt*"
        /// becomes "\xt Gen 1:1".
        /// </summary>
        private static readonly Regex xtRemover = new Regex(@"(\\\+?xt [^\\]*)\\\+?xt\*", RegexOptions.Compiled);
        private static readonly Regex xdcRemover = new Regex(@"(\\xdc [^\\]*)\\xdc\*", RegexOptions.Compiled);
        private static readonly Regex xotRemover = new Regex(@"(\\xot [^\\]*)\\xot\*", RegexOptions.Compiled);
        private static readonly Regex xntRemover = new Regex(@"(\\xnt [^\\]*)\\xnt\*", RegexOptions.Compiled);
        /// <summary>
        /// Removes \xta or \xop together with its text, up to the next backslashes or the end, and
        /// puts the backslashes back through $3. For example, "\xta Also \xt Gen 1:1" becomes "\xt
        /// Gen 1:1".
        /// </summary>
        private static readonly Regex xtaAndXopRemover = new Regex(@"((\\xta|\\xop)[^\\]*)(\\+|$)", RegexOptions.Compiled);
        /// <summary>
        /// Turns the \xdc, \xot or \xnt that directly follows an origin's text into \xt, in both
        /// the plain and the parenthesized checklist form, so "\xo 1.2 \xot Gen 1:1" becomes "\xo
        /// 1.2 \xt Gen 1:1". Backslashes in the replacement text are literal.
        /// </summary>
        private static readonly Regex xdcXntXotToXt = new Regex(@"(\\xo [^\\]*)(\\xdc|\\xot|\\xnt)|(\(\\xo\) [^\\]*)(\((?:\\xdc|\\xot|\\xnt)\))",
            RegexOptions.Compiled);
        /// <summary>
        /// Drops any remaining \xdc, \xot or \xnt opener and keeps the text after it, for example
        /// "\xt Gen 1:1 \xdc Sir 1:1" becomes "\xt Gen 1:1 Sir 1:1"; the parenthesized form also
        /// drops the space before it.
        /// </summary>
        private static readonly Regex extraneousMarkerRemover = new Regex(@"( \(\\(?:xdc|xot|xnt)\)|\\(?:xdc|xot|xnt)) ([^\\]*)", RegexOptions.Compiled);

        /// <summary>
        /// After the removers have run, any closing marker that is still present had no opener of
        /// its own in the same run of text.
        /// </summary>
        private static readonly Regex unmatchedMarkerDetector = new Regex(@"\\\+?(xt|xdc|xot|xnt)\*",
            RegexOptions.Compiled);

        /// <summary>
        /// Built from the same book-name source as the body references; ValidateXoMarkerText
        /// requires it to cover the whole trimmed origin text.
        /// </summary>
        private readonly Regex originRegex;
        /// <summary>
        /// Ordered segment labels from the language settings; the label at index xoSegmentCount is
        /// the one the next segmented origin must use.
        /// </summary>
        private readonly string[] verseSegments;
        /// <summary>
        /// Number of origins accepted by ValidateXoSegment since the last StartNewReference.
        /// </summary>
        private int xoSegmentCount;
        /// <summary>
        /// Segment text of the last accepted origin; an empty string means that origin had no
        /// segment, and null means no origin has been accepted yet.
        /// </summary>
        private string prevXoSegment;

        /// <summary>
        /// Indicates whether the reference in question is an origin reference. If true, certain
        /// settings must be interpreted differently (because, for example, origin references
        /// cannot be segments). This must be reset to false after checking each origin reference.
        /// </summary>
        private bool inOriginRef;

        #region Error objects
        /// <summary>
        /// Messages are localized once per scanner. The numbered placeholders are filled from the
        /// arguments passed to ReferenceError, which for quoted text are wrapped in "||".
        /// </summary>
        private readonly string errMissingCaller = Localizer.Str("Missing caller");
        private readonly string errXtMissing = Localizer.Str(@"Missing \xt");
        private readonly string errOriginInvalid = Localizer.Str("Invalid reference in {1} origin: {2}{0}{2}");
        private readonly string errInconsistentRefInOrigin = Localizer.Str("Expected origin reference [{3}{0}{3}] but found reference [{3}{1}{3}] in {2} origin");
        private readonly string errMissingPunctuationBeforeXo = Localizer.Str(@"Missing or invalid punctuation before \xo: {1}{0}{1}");
        private readonly string errXoOriginMissing = Localizer.Str(@"Missing reference or segment in \xo origin");
        private readonly string errFrOriginMissing = Localizer.Str(@"Missing reference in \fr origin");
        private readonly string errCallerNotInExpectedLocation = Localizer.Str("Caller in reference [{0}] but should be in [{1}]");
        private readonly string errCallerNotWithinOriginRange = Localizer.Str("Caller in reference [{0}] but should be within the range [{1}]");
        private readonly string errOriginSegmentUnexpected = Localizer.Str(@"Unexpected segment [{1}{0}{1}] in \xo origin");
        private readonly string errOriginSegmentExpected = Localizer.Str(@"Expected segment [{2}{0}{2}] but found [{2}{1}{2}] in \xo origin");
        private readonly string errOriginSegmentMissing = Localizer.Str(@"Unexpected segment [{2}{0}{2}] or missing segment [{2}{1}{2}] in \xo origin");
        private readonly string errOriginSegmentMissingButUndefined = Localizer.Str(@"Expected segment (but not enough segments defined) and found [{1}{0}{1}] in \xo origin");
        private readonly string errUnexpectedMarker = Localizer.Str("Unexpected marker: {1}{0}{1}");
        private readonly string errUnmatchedEndMarker = Localizer.Str("Unmatched end marker: {1}{0}{1}");
        private readonly string errTwoConsecutiveXos = Localizer.Str(@"\xo cannot immediately follow \xo");
        #endregion
        
        /// <summary>
        /// Constructor
        /// </summary>
        public CrossReferenceScanner(ScrText scrText, ReferenceRegexHelper regexHelper = null)
            : base(scrText.SettingsScrText, regexHelper ?? ReferenceRegexHelper.Get(scrText.SettingsScrText))
        {
            // Read once here, so a scanner keeps the segment list that was current when it was
            // built.
            verseSegments = scrLanguage.VerseSegmentList;
            // Uses the base field rather than the parameter, because the parameter may be null and
            // the base constructor received the fallback helper.
            originRegex = this.regexHelper.OriginRegex(ScannerSource);
        }

        /// <summary>
        /// Reset the scanner to expect the beginning of a new reference.
        /// </summary>
        public override void StartNewReference()
        {
            // Also clears the origin state, so segment order from one cross-reference never
            // carries into the next.
            base.StartNewReference();
            inOriginRef = false;
            xoSegmentCount = 0;
            prevXoSegment = null;
        }

        #region Validate References
        /// <summary>
        /// Validates xref as stored in the XrefList element of the project
        /// </summary>
        /// <param name="xref">Cross reference</param>
        /// <param name="inSidebar">true to indicate that the reference is in the sidebar</param>
        /// <param name="marker">The xref marker, as a string (ignored for this checker)</param>
        /// <returns>ReferenceError if an error was detected, otherwise null</returns>
        public override ReferenceError ValidateRef(string xref, string marker, bool inSidebar)
        {
            // Fails fast when the text contains no body marker at all; the error offset is the end
            // of the text. Empty input also stops here, which keeps caller[0] below from being
            // read on an empty array.
            if (xref.Length == 0 || (!xref.Contains(@"\xt") && !xref.Contains(@"\+xt") && !xref.Contains(@"\xdc")
                && !xref.Contains(@"\xnt") && !xref.Contains(@"\xot")))
            {
                return new ReferenceError(errXtMissing, MessageId.Ref_XtMarkerMissing, xref.Length);
            }

            // Resets origin state first, because ValidateXrefBody and the check below read
            // xoSegmentCount and prevXoSegment.
            StartNewReference();
            xref = xref.Trim();
            // \xta and \xop sections are stripped before the caller is split off, so they never
            // reach the origin or body checks.
            xref = xtaAndXopRemover.Replace(xref, "$3");
            // Splits into the caller and the body at the first space, for example "+ \xo 1.1 \xt
            // Gen 1:1" becomes "+" and "\xo 1.1 \xt Gen 1:1".
            var caller = xref.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (caller.Length >= 1)
            {
                // A first token that starts with a backslash is a marker, so the caller was left
                // out.
                if (string.IsNullOrEmpty(caller[0]) || caller[0][0] == '\\')
                    return new ReferenceError(errMissingCaller, MessageId.Ref_CallerMissing, 1);
            }
            // The body starts one character after the caller when a space follows it; this offset
            // keeps body error positions relative to the whole cross-reference.
            var bodyOffset = xref.IndexOf(' ') >= 0 ? caller[0].Length + 1 : caller[0].Length;

            // A caller with nothing after it has no body.
            if (caller.Length == 1)
            {
                return new ReferenceError(errXtEmpty, MessageId.Ref_XtRefMissing, bodyOffset);
            }

            var error = ValidateXrefBody(caller[1], bodyOffset, inSidebar);
            if (error != null)
                return error;

            // One segmented origin alone is an incomplete sequence. With labels "a" and "b", a
            // single "\xo 1.1a" leaves the count at 1 and the expected label at "b", so a
            // missing-segment error is given; when no further label is defined, the segment itself
            // is reported as unexpected. The offset is the end of the cross-reference.
            if (xoSegmentCount == 1 && !string.IsNullOrEmpty(prevXoSegment))
            {
                return string.IsNullOrEmpty(CurrentSegmentLabel) ?
                    new ReferenceError(errOriginSegmentUnexpected,
                        "||" + prevXoSegment + "||",
                        MessageId.Ref_OriginSegMissingOrUnexpected, false,
                        xref.Length) :
                    new ReferenceError(errOriginSegmentMissing,
                        "||" + prevXoSegment + "||",
                        "||" + CurrentSegmentLabel + "||",
                        MessageId.Ref_OriginSegMissing, false,
                        xref.Length);
            }

            return null;
        }
        #endregion

        #region Parsing references
        /// <summary>
        /// Returns the CrossReference corresponding to xref, a cross-reference in USFM. The origin reference
        /// is reset to origin after parsing each \xo within a cross-reference.
        /// </summary>
        public CrossReference GetXrefFromUsfm(string xrefUsfm, VerseRef origin, out ReferenceError error)
        {
            // Records the first origin error other than a nonexistent verse, so a bad origin fails
            // the whole parse only after ParseXref has finished.
            ReferenceError originError = null;
            var xRefParts = new List<XRefPart>();
            var partTargets = new List<VerseRange>();
            // Origin for the targets gathered so far; it starts at the caller's verse and each
            // valid \xo replaces it.
            VerseRef xRefOrigin = origin;
            var scannerSettings = new CrossRefScannerSettings(true, true, false, false,
                // When a body reference is parsed, add it to the list and start a new one.
                (matches, references, offset, isRefBookOnly) =>
                {
                    // The expectation is that ParseReferenceString is called once for each reference in the xref, and
                    // so each call to ParseReferenceString adds just one reference to the list
                    if (!isRefBookOnly)
                    {
                        // Stores the references from one parse call as a single range.
                        partTargets.Add(new VerseRange(references));
                    }
                    else
                    {
                        // The front-end \xt elements are for an entire book, so set the reference values to all zeros.
                        var versification = references[0].Versification;
                        // A book-only target becomes chapter 0, verse 0 of that book, and a second
                        // reference gives the end book, so a book span such as Gen–Exo is kept as
                        // a range.
                        var start = new VerseRef(references[0].BookNum, 0, 0, versification);
                        var end = references.Length > 1 ? new VerseRef(references[1].BookNum, 0, 0, versification) : start;
                        partTargets.Add(new VerseRange(start, end));
                    }
                },
                null,
                // When we see an origin marker, add the reference part to the list and start a new one.
                (originText) =>
                {
                    // Targets gathered so far are grouped under the origin that preceded them, and a
                    // new group is started. A group with no targets is dropped.
                    if (partTargets.Count > 0)
                        xRefParts.Add(new XRefPart(xRefOrigin, new List<VerseRange>(partTargets)));
                    // The list is cleared after it is copied, so the stored part keeps its own
                    // targets.
                    partTargets.Clear();
                    VerseRef originRef;
                    // Each origin is parsed as a first origin outside a footnote, and the callback
                    // receives its resolved reference.
                    ReferenceError xoError = ValidateXoMarkerText(originText, 0, true, false, out originRef);
                    // An origin that fails validation falls back to the caller's verse, so its
                    // targets are still grouped.
                    xRefOrigin = xoError == null ? originRef : origin;
                    if (xoError != null && xoError.MessageID != MessageId.Ref_DoesNotExist)
                        originError = xoError;
                });
            // The USFM splitter drives both callbacks: body text reaches the first delegate and
            // the text after each \xo reaches the origin delegate.
            error = ParseXref(xrefUsfm, 0, scannerSettings, xRefFromUsfm);
            if (error != null)
                return null;
            if (originError != null)
            {
                error = originError;
                return null;
            }
            // Targets after the last origin are stored here, because no later \xo flushes them.
            if (partTargets.Count > 0)
                xRefParts.Add(new XRefPart(xRefOrigin, new List<VerseRange>(partTargets)));
            return new CrossReference(xRefParts);
        }

        #region IRefScanner Implementation

        /// <summary>
        /// Collects only the first reference of each parsed reference into a flat list, using the
        /// checklist splitter; on any error the list is null.
        /// </summary>
        public override List<VerseRef> GetScrRefListFromRef(string xref, out ReferenceError error)
        {
            var bodyVerses = new List<VerseRef>();
            var scannerSettings = new CrossRefScannerSettings(true, true, true, false,
                (matches, references, offset, isBookOnly) =>
                {
                    bodyVerses.Add(references[0]);
                });
            error = ParseXref(xref, 0, scannerSettings, xRefFromCheckList);
            if (error != null)
                return null;
            return bodyVerses;
        }

        #endregion

        #region Method that handles refs parsed from checklist contents (including history)
        /// <summary>
        /// Process a reference parsed from the checking results
        /// </summary>
        /// <returns>ReferenceError if an error was detected, otherwise null</returns>
        public ReferenceError HandleParsedRef(string xref, int offset, CrossRefScannerSettings scannerSettings)
        {
            // Same parse as GetScrRefListFromRef, but the caller supplies the settings and the
            // offset of this text within the full cross-reference.
            return ParseXref(xref, offset, scannerSettings, xRefFromCheckList);
        }
        #endregion
        #endregion

        /// <summary>
        /// Book names in cross-references follow the project's \xt name source; this also selects
        /// the origin regex built in the constructor.
        /// </summary>
        protected override ProjectSettingsAccess.BookNameSource ScannerSource
        {
            get { return settings.XtSource; }
        }

        #region Private methods
        /// <summary>
        /// Returns the label of the segment that we are currently verifying (for error reporting).
        /// </summary>
        private string CurrentSegmentLabel
        {
            get
            {
                // Gives an empty string once every defined label has been used, for example at a
                // count of 2 with labels "a" and "b"; the error builders use the empty string to
                // pick the "not enough segments defined" message.
                return xoSegmentCount < verseSegments.Length ? verseSegments[xoSegmentCount] : "";
            }
        }

        /// <summary>
        /// Parse xref and call the delegates of the scanner settings with each reference parsed.
        /// </summary>
        /// <param name="xref">Cross reference</param>
        /// <param name="initialOffset">Offset of xref in original cross reference body</param>
        /// <returns>ReferenceError if an error was detected, otherwise null</returns>
        private ReferenceError ParseXref(string xref, int initialOffset,
            CrossRefScannerSettings scannerSettings, Regex splitter)
        {
            // Name of the last opening marker, without the backslash or +, which is passed along
            // with each body text part.
            var marker = "";
            StartNewReference();
            // Normalization can fail on an unmatched closing marker, which ends the parse before
            // splitting.
            xref = RemoveExtraneousMarkers(xref, initialOffset, out var error);
            if (error != null)
                return error;
            // With the USFM splitter, "\xo 1.1 \xt Gen 1:1" splits into "", "\xo ", "1.1 ", "\xt
            // ", "Gen 1:1", so marker and text parts alternate after an optional leading text
            // part.
            var parts = splitter.Split(xref);
            // Checked again after normalization, which may have rewritten or removed body markers.
            if (!parts.Any(s => s.Contains(@"\xt") || s.Contains(@"\+xt") || s.Contains(@"\xdc") || s.Contains(@"\xot") || s.Contains(@"\xnt")))
                return new ReferenceError(errXtMissing, MessageId.Ref_XtMarkerMissing, initialOffset + xref.Length);
            int index = 0;
            int offset = 0;
            bool isQuoted = false;
            bool lastPart = false;
            // isQuoted becomes true after the first marker; text before any marker is stepped
            // over, and later text parts are parsed as references.
            while (index < parts.Length)
            {
                var split = parts[index];
                if (index > 0)
                    offset = parts.Take(index).Sum(s => s.Length);
                // Whitespace and parentheses are stripped only for comparison, so the checklist
                // form "(\xo)" matches "\xo".
                var tempXref = parts[index].Trim().TrimStart('(').TrimEnd(')');
                var leadsWithBackslash = tempXref.StartsWith('\\');
                var endsWithStar = leadsWithBackslash && tempXref.EndsWith('*');
                // Handles marker parts, text that comes before any marker, and the empty part that
                // follows a closing *-marker.
                if (!isQuoted || (tempXref.Length == 0 && lastPart) || leadsWithBackslash)
                {
                    index++;
                    // The quoted text after \xq or \xk is skipped along with its marker, since it
                    // holds words and not references.
                    if (tempXref == @"\xq" || tempXref == @"\xk")
                    {
                        index++;
                    }
                    else
                    {
                        // \xta and \xop skip their text and return at once, so the current marker
                        // and isQuoted stay as they were.
                        if (tempXref == @"\xta" || tempXref == @"\xop")
                        {
                            index++;
                            continue;
                        }
                        // The text after \xo goes to the origin handler, if there is one, and is
                        // then skipped, so it is never parsed as a body reference.
                        if (tempXref == @"\xo")
                        {
                            if (scannerSettings.HandleOrigin != null && parts.Length > index)
                                scannerSettings.HandleOrigin(parts[index]);
                            offset += parts[index - 1].Length;
                            index++;
                        }
                    }
                    if (leadsWithBackslash)
                    {
                        // "\+xt" and "\xt" both give "xt", so the nested form is handled the same
                        // as the plain one.
                        marker = tempXref.StartsWith(@"\+", StringComparison.Ordinal) ? tempXref.Substring(2) : tempXref.Substring(1);
                        isQuoted = true;
                    }
                    // Remembers a closing marker, so the empty part that follows it is consumed
                    // here rather than parsed as a reference.
                    lastPart = endsWithStar;
                }
                else
                {
                    lastPart = false;
                    bool anyPartsAfterBodyRef = false;
                    // Looks for any later non-blank part without a backslash; if there is none,
                    // this text is passed as the final segment.
                    for (int i = index + 1; i < parts.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(parts[i].Trim()) && !parts[i].Contains(@"\"))
                        {
                            anyPartsAfterBodyRef = true;
                            break;
                        }
                    }
                    // remove any leading space without affecting the parenting
                    int trimLength = 0;
                    // Only leading whitespace is removed, and the offset moves by the same amount,
                    // so error positions still point into the original text.
                    if (split.StartsWith(' '))
                    {
                        var initialLength = split.Length;
                        split = split.TrimStart();
                        trimLength = initialLength - split.Length;
                    }
                    // With no failed-parse handler the parse stops on the first error; with a
                    // handler the error is left to the handler and the loop goes on.
                    error = ParseReferenceString(split, initialOffset + offset + trimLength, !anyPartsAfterBodyRef,
                        marker, scannerSettings, scannerSettings.HandleFailedParse == null, out var foundOriginMarker);
                    if (error != null && scannerSettings.HandleFailedParse == null)
                    {
                        return error;
                    }

                    index++;
                    // A successful parse that leaves the out flag false ends the loop with an
                    // empty-reference error at the end of this text, unless the next part opens a
                    // \xdc, \xnt or \xot section.
                    if (error == null && !foundOriginMarker)
                    {
                        if (index < parts.Length &&
                            (parts[index].StartsWith(@"\xdc") || parts[index].StartsWith(@"\xnt") ||
                             parts[index].StartsWith(@"\xot")))
                            continue;
                        int errorOffset = initialOffset + offset + split.Length;
                        return new ReferenceError(errXtEmpty, MessageId.Ref_XtRefMissing, errorOffset);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Validate references in xref
        /// </summary>
        /// <param name="body">The body of the cross reference</param>
        /// <param name="bodyOffset">Offset of the body in the caller</param>
        /// <param name="inSidebar">true indicates that the reference appears in the sidebar</param>
        /// <returns>ReferenceError if an error was detected in the body, otherwise null</returns>
        private ReferenceError ValidateXrefBody(string body, int bodyOffset, bool inSidebar)
        {
            // The body is normalized with its own offset, so an unmatched-marker error points into
            // the whole cross-reference.
            body = RemoveExtraneousMarkers(body, bodyOffset, out var error);
            if (error != null)
                return error;

            // One part means no markers at all, so the body is treated as plain "origin
            // references" text.
            var parts = xRefSplitter.Split(body);
            if (parts.Length == 1)
                return ValidateCrossReferenceWithoutMarkup(body, bodyOffset);

            // hasOrigin records any \xo, foundBody records any body section, and xoText holds
            // origin text waiting to be validated after the body section that follows it.
            bool hasOrigin = false, foundBody = false;
            bool isFirstXo = false;
            string xoText = null;
            int xoOffset = -1;
            // Saved so the book of the last parsed reference can be restored after a body
            // reference to another book.
            int currBookNum = CurrentRef.BookNum;
            // Starts at the first marker, so any text before it is ignored; marker parts sit at
            // odd indexes and each is followed by its text.
            for (int index = 1; index < parts.Length;)
            {
                var markerPart = parts[index].TrimEnd();
                // Offset of the text that follows this marker.
                var thisOffset = bodyOffset + GetOffset(parts, index + 1);
                if (markerPart == @"\xo")
                {
                    // An \xo with no element after it has no origin.
                    if (index + 1 >= parts.Length)
                        return new ReferenceError(errXoOriginMissing, MessageId.Ref_OriginSegOrRefMissing,
                            bodyOffset + GetOffset(parts, index), markerPart);
                    // The marker two parts back is an \xo with only its own text between, as in
                    // "\xo 1.1 \xo 1.2".
                    if (index > 1 && parts[index - 2].TrimEnd() == @"\xo")
                        return new ReferenceError(errTwoConsecutiveXos, MessageId.Ref_xoFollowsXo,
                            thisOffset, parts[index].Trim());
                    // Quoted text inside the origin is dropped before validation.
                    xoText = RemoveQuotedText(parts[index + 1]);
                    xoOffset = thisOffset;
                    // Only an \xo that is the very first marker counts as the first origin.
                    isFirstXo = index < 2;
                    hasOrigin = true;
                    index += 2;
                    continue;
                }
                // Despite its name, this is the marker that follows the current marker's text, or
                // null at the end.
                var nextOrigin = index + 2 < parts.Length ? parts[index + 2].Trim() : null;
                var expectingTextNext = IsTextMarker(markerPart);
                if (IsBodyMarker(markerPart))
                {
                    if (parts.Length > index + 1)
                    {
                        foundBody = true;
                        bool nextFieldIsXo = nextOrigin != null && nextOrigin == @"\xo";
                        // A body section is final unless another body section or an \xo follows
                        // it; this controls the final-punctuation rules in the reference parser.
                        bool isFinalSegment = nextOrigin == null || !IsBodyMarker(nextOrigin) && !nextFieldIsXo;
                        error = ParseXtMarkerText(parts[index + 1], isFinalSegment, thisOffset, markerPart,
                            nextFieldIsXo, true, true, new CrossRefScannerSettings(true));
                        if (error != null)
                            return error;
                        index += 2;
                    }
                    // A pending origin is validated only after a body section follows it. The book
                    // number is restored first, so an origin after "\xt Exo 2:1" does not take
                    // Exodus as its book.
                    if (xoText != null)
                    {
                        LastParsedBookNum = currBookNum; // reset to current, in case of cross-book ref in \xt
                        error = ValidateXoMarkerText(xoText, xoOffset, isFirstXo, false);
                        if (error != null)
                            return error;
                        xoText = null;
                    }
                    else if (!hasOrigin && !inSidebar)
                    {
                        return new ReferenceError(errXoOriginMissing, MessageId.Ref_OriginSegOrRefMissing, bodyOffset, string.Empty);
                    }
                }
                else 
                {
                    // \xk or \xq must be followed, after its text, by a body marker; otherwise the
                    // marker is reported.
                    if (expectingTextNext && (nextOrigin == null || !IsBodyMarker(nextOrigin)))
                    {
                        return new ReferenceError(errUnexpectedMarker, "||" + markerPart + "||",
                            MessageId.Ref_MarkerUnexpected, scrLanguage.RightToLeft, bodyOffset + GetOffset(parts, index), markerPart);
                    }
                    if (expectingTextNext) // Reset book name in case of cross-book ref (\xk or \xq)
                    {
                        LastParsedBookNum = currBookNum; 
                    }
                    // Steps one part at a time, so the text after such a marker is passed over on
                    // the next pass.
                    index++;
                }
            }
            // Checked again after the loop, for bodies that contain no body section.
            if (!hasOrigin && !inSidebar)
                return new ReferenceError(errXoOriginMissing, MessageId.Ref_OriginSegOrRefMissing, bodyOffset, "");

            if (!foundBody)
                return new ReferenceError(errXtEmpty, MessageId.Ref_XtRefMissing, bodyOffset + body.Length);

            return null;
        }

        /// <summary>
        /// Remvoes any text in quotation marks from text.
        /// </summary>
        private static string RemoveQuotedText(string text)
        {
            // For example, "1.1 \xq word" gives "1.1 ". Text without either marker comes back
            // whole.
            var parts = quotedTextSplitter.Split(text);
            text = parts[0];
            return text;
        }

        /// <summary>
        /// Is this a cross reference without markup (USFM < 3.0 and not following paratext extensions?
        /// </summary>
        private ReferenceError ValidateCrossReferenceWithoutMarkup(string body, int offset)
        {
            // The first word is the origin and the rest is the body, for example "1.1 Gen 2:3"
            // gives "1.1" and "Gen 2:3". Origin errors here use offset 0, and only the body uses
            // the given offset.
            var parts = body.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 1)
                return new ReferenceError(errXoOriginMissing, MessageId.Ref_OriginSegOrRefMissing, 0, string.Empty);
            var error = ValidateXoMarkerText(parts[0], 0, true, false);
            if (error != null)
                return error;
            return ParseXtMarkerText(parts[1], true, offset, "xt", false, true, true, new CrossRefScannerSettings(true));
        }

        /// <summary>
        /// Validate an expecetd reference within the quaoted text in \xo
        /// </summary>
        internal ReferenceError ValidateXoMarkerText(string text, int offsetInCrossRef, bool isFirstXo, bool inFootnote)
        {
            // Validates an origin for callers that do not need its resolved reference.
            return ValidateXoMarkerText(text, offsetInCrossRef, isFirstXo, inFootnote, out _);
        }
        
        /// <summary>
        /// Validate an expecetd reference within the quaoted text in \xo
        /// </summary>
        internal ReferenceError ValidateXoMarkerText(string text, int offsetInCrossRef, bool isFirstXo, bool inFootnote, out VerseRef originRef)
        {
            originRef = default(VerseRef);
            // Trailing whitespace is removed and a chapter is expected first; only the first
            // origin may be marked as a possible first reference.
            var state = new RefScannerState(text.TrimEnd(), offsetInCrossRef,
                isFirstXo ? PositionStatus.PossibleFirst : PositionStatus.NotFirst, "xo", ExpectedReferencePattern.ExpectChapter);

            // While this is set, the overridden hooks build and check OriginMatchInfo; the finally
            // block clears it even when an exception is thrown.
            inOriginRef = true;
            try
            {
                Match match = originRegex.Match(state.Reference);
                // The regex must cover the whole trimmed text, so "1.1 extra" fails because the
                // match is shorter than the text.
                if (!match.Success || match.Length == 0 || match.Length < state.Reference.TrimStart().Length)
                {
                    return ReportOriginError(text.Trim(), offsetInCrossRef, inFootnote);
                }

                VerseRef originVRef = default;

                // The callback keeps the first parsed reference as the origin.
                var error = ValidateRegexMatch(match, state,
                    new CrossRefScannerSettings(true, true, false, inFootnote, (matches, references, offset, only) =>
                        {
                            originVRef = references[0];
                        }));

                if (error != null)
                    return error;

                // Set only on success, so on any error the caller gets the default VerseRef.
                originRef = originVRef;
            }
            finally
            {
                inOriginRef = false;
            }

            return null;
        }

        /// <summary>
        /// Enforces segment order across the origins of one cross-reference: the first origin may
        /// not be a bare segment, segmented and unsegmented origins may not be mixed, and segments
        /// must follow verseSegments in order.
        /// </summary>
        private ReferenceError ValidateXoSegment(OriginMatchInfo match, RefScannerState state)
        {
            string segment = match.Segment.Text.TrimEnd();

            // A first origin such as "\xo b" has no verse for the segment to attach to.
            if (xoSegmentCount == 0 && match.SegmentOnly)
            {
                return new ReferenceError(errOriginInvalid, "||" + segment + "||",
                    "\\xo", MessageId.Ref_OriginInvalid,
                    scrLanguage.RightToLeft, state.Offset + match.Segment.Index, segment);
            }

            // An unsegmented origin after a segmented one breaks the sequence, so the error names
            // the label that was expected next.
            if (string.IsNullOrEmpty(segment))
            {
                if (!string.IsNullOrEmpty(prevXoSegment))
                {
                    string wholeRef = match.WholeRef.TrimEnd();
                    return string.IsNullOrEmpty(CurrentSegmentLabel) ?
                        new ReferenceError(errOriginSegmentMissingButUndefined, "||" + wholeRef + "||",
                            MessageId.Ref_OriginSegNotDefined, scrLanguage.RightToLeft, state.Offset, wholeRef) :
                        new ReferenceError(errOriginSegmentExpected, "||" + CurrentSegmentLabel + "||",
                            "||" + wholeRef + "||",
                            MessageId.Ref_OriginSegFoundButWrong, scrLanguage.RightToLeft, state.Offset, wholeRef);
                }
            }
            else
            {
                // A segment after an earlier unsegmented origin is unexpected.
                if (xoSegmentCount > 0 && string.IsNullOrEmpty(prevXoSegment))
                {
                    return new ReferenceError(errOriginSegmentUnexpected, "||" + segment + "||",
                        MessageId.Ref_OriginSegUnexpected, scrLanguage.RightToLeft,
                        state.Offset + match.Segment.Index, segment);
                }
                string reference = match.Segment.Text.TrimEnd();
                // Every defined label has already been used.
                if(xoSegmentCount > verseSegments.Length - 1)
                {
                    return new ReferenceError(errOriginSegmentMissingButUndefined, "||" + reference + "||",
                        MessageId.Ref_OriginSegNotDefined, scrLanguage.RightToLeft, state.Offset, reference);
                }

                // With labels "a" and "b", a second origin "1.1b" passes, while "1.1c" reports
                // that "b" was expected.
                if (verseSegments[xoSegmentCount] != segment)
                {
                    return new ReferenceError(errOriginSegmentExpected, "||" + verseSegments[xoSegmentCount] + "||",
                        "||" + segment + "||", MessageId.Ref_OriginSegFoundButWrong,
                        scrLanguage.RightToLeft, state.Offset + match.Segment.Index, segment);
                }
            }

            // Recorded only on success; an empty segment is stored as "", which marks the origin
            // as unsegmented.
            prevXoSegment = segment;
            xoSegmentCount++;

            return null;
        }

        // Methods that override base class methods
        #region Virtual methods
        public ReferenceError ParseXtMarkerText(string text, bool isFinalSegment, int offset, string marker,
            bool nextFieldIsXo, bool isInCrossRef, bool stopOnError, CrossRefScannerSettings xrefSettings)
        {
            // When the body text comes right before an \xo and the settings do not require final
            // punctuation on segments, the text must end with a major divider.
            if (isInCrossRef && nextFieldIsXo && !settings.SegmentsMustHaveFinalPunctuation &&
                !string.IsNullOrEmpty(text))
            {
                // Splits on the inherited major divider; "Gen 1:1;" splits into "Gen 1:1" and "",
                // which passes, while "Gen 1:1" is a single piece and is reported.
                var lastRefPart = majorReferenceDivider.Split(text);
                if (lastRefPart.Length <= 1 || lastRefPart[lastRefPart.Length - 1].Trim() != "")
                {
                    string snippet = lastRefPart[lastRefPart.Length - 1].TrimEnd();
                    return new ReferenceError(errMissingPunctuationBeforeXo, "||" + snippet + "||",
                        MessageId.Ref_PuncBeforeOriginMissing, scrLanguage.RightToLeft, offset + GetOffset(lastRefPart, lastRefPart.Length - 1),
                        snippet);
                }
            }
            // The out flag is not used on this path.
            return ParseReferenceString(text, offset, isFinalSegment, marker, xrefSettings, stopOnError, out var foundOriginMarker);
        }

        protected override ReferenceError ProcessBook(ref VerseRef verseRef, MatchInfo match, RefScannerState state)
        {
            // Origins carry no book name, so a matched book group is moved into the segment, and
            // the book comes from the current reference.
            if (inOriginRef)
            {
                if (match.Book.Matched)
                {
                    ((OriginMatchInfo) match).Segment = match.Book;
                    match.Book = GroupInfo.NotMatched;
                }

                // A bare segment that is not the first origin takes the whole current reference.
                if (((OriginMatchInfo) match).SegmentOnly && state.Position != PositionStatus.PossibleFirst)
                {
                    // use the reference as it was before previous body reference in the \xt field
                    verseRef.CopyFrom(CurrentRef);
                }
                else
                {
                    verseRef.BookNum = CurrentRef.BookNum;
                }
            }
            return base.ProcessBook(ref verseRef, match, state);
        }

        protected override ReferenceError ProcessChapter(ref VerseRef verseRef, MatchInfo match, RefScannerState state)
        {
            // Defers to the base behaviour.
            ReferenceError error = base.ProcessChapter(ref verseRef, match, state);
            return error;
        }

        protected override MatchInfo CreateMatchInfo()
        {
            // Origin parsing needs the segment-aware match type; every other parse uses the base
            // type.
            return inOriginRef ? new OriginMatchInfo() : base.CreateMatchInfo();
        }

        protected override List<MatchInfo> GetBookChapterVerse(Match match)
        {
            var matches = base.GetBookChapterVerse(match);
            // Only the first match of an origin receives the "seg" group.
            if (inOriginRef)
                ((OriginMatchInfo) matches[0]).Segment = new GroupInfo(match.Groups["seg"]);
            return matches;
        }

        protected override ReferenceError ValidateMatches(List<MatchInfo> matches, RefScannerState state,
            RefScannerSettings scannerSettings, out VerseRef[] matchedReferences)
        {
            matchedReferences = null;
            // Outside origins, when the settings have not been reviewed and versification checking
            // is requested, nothing is validated and no references are returned.
            if (!inOriginRef && !SettingsHaveBeenReviewed && scannerSettings.CheckVersification)
                return null;

            if (!inOriginRef)
                return base.ValidateMatches(matches, state, scannerSettings, out matchedReferences);

            // Process \xo in src project
            var originMatch = (OriginMatchInfo) matches[0];
            // Segment order is checked before the reference itself, so a segment error comes
            // first.
            ReferenceError error = ValidateXoSegment(originMatch, state);
            if (error != null)
                return error;

            error = base.ValidateMatches(matches, state, scannerSettings, out matchedReferences);
            if (error != null)
                return error;

            // A bare segment has no verse of its own to compare with the caller.
            if (matchedReferences != null && !((OriginMatchInfo) matches[0]).SegmentOnly)
            {
                error = ValidateOriginWithCurrentReference(matchedReferences[0], matches[0], state, scannerSettings);
                if (error != null)
                    return error;
            }

            return null; 
        }

        /// <summary>
        /// Don't complain about missing final punctuation in origin reference. 
        /// </summary>
        protected override bool ShouldProcessFinalPunctuation(RefScannerState state, RefScannerSettings scannerSettings)
        {
            // Settings for a stand-alone \xt never process final punctuation; other settings use
            // the base rule.
            return !((CrossRefScannerSettings)scannerSettings).IsStandAloneXt && base.ShouldProcessFinalPunctuation(state, scannerSettings);
        }
        #endregion

        /// <summary>
        /// For example, for an origin of 3:4-6, FirstVerse gives 3:4, LastVerse gives 3:6, and any
        /// other setting gives 3:4-6.
        /// </summary>
        private VerseRef GetExpectedOriginReference(VerseRef originVRef)
        {
            switch (settings.OriginRangeSetting)
            {
                case OriginRangeOption.FirstVerse:
                    return originVRef.AllVerses().First();
                case OriginRangeOption.LastVerse:
                    return originVRef.AllVerses().Last();
                default:
                    return originVRef;
            }
        }

        private ReferenceError ValidateOriginWithCurrentReference(VerseRef originVRef, MatchInfo match,
            RefScannerState state, RefScannerSettings scannerSettings)
        {
            // Footnote origins are reported as \fr and cross-reference origins as \xo.
            string xoPart = ((CrossRefScannerSettings)scannerSettings).IsNormalFootnote ? @"\fr" : @"\xo";

            // The origin must equal the caller's reference as a whole.
            if (settings.OriginRangeSetting == OriginRangeOption.WholeReference)
            {
                int cmp = originVRef.CompareTo(CurrentRef, null, true, true);
                if (cmp != 0)
                {
                    return new ReferenceError(errInconsistentRefInOrigin,
                        "||" + CurrentRef.ChapterNum + settings.ChapterVerseSeparator + CurrentRef.Verse + "||",
                        "||" + match.WholeRef + "||",
                        "||" + xoPart + "||", MessageId.Ref_OriginRefFoundButWrong,
                        scrLanguage.RightToLeft, state.Offset, match.WholeRef);
                }
            }
            else if (settings.OriginRangeSetting == OriginRangeOption.AllVerses)
            {
                // Verse 0 stands for a whole chapter, so the range runs from 0 to the chapter's
                // last verse.
                int firstVerseNum = originVRef.VerseNum == 0
                    ? 0
                    : originVRef.AllVerses(true).First().VerseNum;
                int lastVerseNum = originVRef.VerseNum == 0
                    ? originVRef.LastVerse
                    : originVRef.AllVerses(true).Last().VerseNum;
                // Each verse of the caller is checked, for example with origin 5:2-4 a caller at
                // 5:3 passes, while a caller at 5:3-5 reports 5:5.
                var callers = CurrentRef.AllVerses(true);
                VerseRef firstCallerOutsideRange = callers.FirstOrDefault(v => v.ChapterNum != originVRef.ChapterNum ||
                                                                               v.VerseNum < firstVerseNum ||
                                                                               v.VerseNum > lastVerseNum);
                if (firstCallerOutsideRange.IsDefault)
                    return null;

                return new ReferenceError(errCallerNotWithinOriginRange,
                    "||" + firstCallerOutsideRange.ChapterNum + settings.ChapterVerseSeparator +
                    firstCallerOutsideRange.Verse + "||",
                    "||" + originVRef.ChapterNum + settings.ChapterVerseSeparator + originVRef.Verse + "||",
                    MessageId.Ref_CallerInWrongVerseRange,
                    scrLanguage.RightToLeft, state.Offset, match.WholeRef);
            }
            else
            {
                // For FirstVerse and LastVerse the origin is reduced to a single verse and
                // compared with the caller.
                VerseRef expectedOriginVRef = GetExpectedOriginReference(originVRef);
                var callerVRef = CurrentRef.Clone();
                // A caller that is a verse bridge, such as 3:4-5, is reduced to 4 for FirstVerse
                // and to 5 otherwise.
                if (callerVRef.AllVerses(false).First().Verse != callerVRef.AllVerses(false).Last().Verse) // caller is verse bridge     
                {
                    // for a verse bridge, compare to first or last verse as appropriate
                    callerVRef.Verse = settings.OriginRangeSetting == OriginRangeOption.FirstVerse
                        ? callerVRef.AllVerses(false).First().Verse
                        : callerVRef.AllVerses(false).Last().Verse;
                }
                int cmp = expectedOriginVRef.CompareTo(callerVRef, null, false, false);
                if (cmp != 0)
                {
                    return new ReferenceError(errCallerNotInExpectedLocation,
                        "||" + CurrentRef.ChapterNum + settings.ChapterVerseSeparator + CurrentRef.Verse + "||",
                        "||" + expectedOriginVRef.ChapterNum + settings.ChapterVerseSeparator +
                        expectedOriginVRef.Verse + "||",
                        MessageId.Ref_CallerInWrongVerse,
                        scrLanguage.RightToLeft, state.Offset, match.WholeRef);
                }
            }
            return null;
        }

        /// <summary>
        /// Removes \xt, \xdc, \xot, and \xnt markers if they only surround text in the same marker and are not preceded or followed
        /// by a marker ending with *. Removes extraneous markers, too. i.e.,
        /// \xt ![\\]*\\xt\* is turned into !$1, \xdc ![\\]*\\xdc\* is turned into !$1, \xot ![\\]*\\xot\* is turned into !$1 and \xnt ![\\]*\\xnt\* is
        /// turned into !$1. A space followed by ( \xot|\xnt|\xdc), or \xot|\xnt|\xdc without being preceded by a space are removed.
        /// </summary>
        /// <param name="body">Original cross reference text</param>
        /// <param name="offset">Position within cross reference where text begins at</param>
        /// <param name="error">out parameter containing error information or null</param>
        /// <returns>body without extraneous markers</returns>
        private string RemoveExtraneousMarkers(string body, int offset, out ReferenceError error)
        {
            // The order matters: closers are removed first, then the opener after an origin
            // becomes \xt, and only then are the remaining openers dropped. Running them in
            // another order would leave closers for the detector to report.
            var temp1 = xtRemover.Replace(body, "$1");
            var temp2 = xdcRemover.Replace(temp1, "$1");
            var temp3 = xotRemover.Replace(temp2, "$1");
            var temp4 = xntRemover.Replace(temp3, "$1");
            var temp5 = xdcXntXotToXt.Replace(temp4, "$1$3\\xt");
            var temp6 = extraneousMarkerRemover.Replace(temp5, "$2");
            var match = unmatchedMarkerDetector.Match(temp6);
            if (match.Success)
            {
                // The error offset is the position of the leftover marker in the body text as it
                // was passed in.
                error = new ReferenceError(errUnmatchedEndMarker, "||" + match.Value + "||",
                    MessageId.Ref_EndMarkerUnmatched, scrLanguage.RightToLeft, offset + body.IndexOf(match.Value, StringComparison.Ordinal), match.Value);
                // On error no normalized text is returned; callers check the error first.
                return null;
            }
            error = null;
            return temp6;
        }

        /// <summary>
        /// Returns the offset of the given part of an array of substrings.
        /// </summary>
        private static int GetOffset(string[] parts, int index)
        {
            // For example, for "a", "\xo ", "1.1" and index 2, the offset is 1 + 4 = 5.
            var offset = 0;
            for (int i = 0; i <= index - 1; i++)
            {
                offset += parts[i].Length;
            }
            return offset;
        }

        /// <summary>
        /// Determines whether the marker is one that is meant to contain either
        /// references or text.
        /// </summary>
        private static bool IsBodyMarker(string marker)
        {
            // The comparison is exact, so callers must trim trailing whitespace before calling.
            return marker == @"\xt" || marker == @"\+xt" || marker == @"\xdc" || marker == @"\xot" || marker == @"\xnt";
        }

        /// <summary>
        /// Determines whether the marker is one that expects to contain text (e.g., \xk or \xq).
        /// </summary>
        private static bool IsTextMarker(string marker)
        {
            // These markers hold quoted words that are never parsed as references.
            return marker == @"\xk" || marker == @"\xq";
        }

        /// <summary>
        /// Report an error in the origin
        /// </summary>
        /// <returns>ReferenceError object</returns>
        private ReferenceError ReportOriginError(string originText, int offset, bool inNormalFootnote)
        {
            // Empty text means the origin is missing, worded for \fr in footnotes and \xo
            // otherwise.
            if (string.IsNullOrEmpty(originText))
            {
                return new ReferenceError(
                    inNormalFootnote ? errFrOriginMissing : errXoOriginMissing,
                    inNormalFootnote ? MessageId.Ref_FootnoteOriginMissing : MessageId.Ref_OriginSegOrRefMissing,
                    offset, originText);
            }
            // After more than one accepted origin, a failed match is reported as a segment error,
            // because a segment was expected there.
            if (xoSegmentCount > 1)
            {
                return string.IsNullOrEmpty(CurrentSegmentLabel) ?
                    new ReferenceError(errOriginSegmentMissingButUndefined, "||" + originText + "||",
                        MessageId.Ref_OriginSegNotDefined, scrLanguage.RightToLeft, offset, originText) :
                    new ReferenceError(errOriginSegmentExpected,
                        "||" + CurrentSegmentLabel + "||", "||" + originText + "||",
                        MessageId.Ref_OriginSegFoundButWrong,
                        scrLanguage.RightToLeft, offset, originText);
            }

            // Any other failure is a plain invalid origin, named with the marker it came from.
            var refPart = inNormalFootnote ? @"\fr" : @"\xo";
            return new ReferenceError(errOriginInvalid, "||" + originText + "||",
                refPart, MessageId.Ref_OriginInvalid,
                scrLanguage.RightToLeft, offset, originText);
        }
        #endregion
    }
}

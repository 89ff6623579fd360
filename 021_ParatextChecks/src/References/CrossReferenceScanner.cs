/*
 * Validates the USFM text of cross-reference notes and extracts their target references, on top of
 * the general reference parsing in ScriptureRefScanner. ValidateRef splits off the caller, strips
 * \xta and \xop text, and hands the body to ValidateXrefBody. That method parses each target
 * segment and then validates the \xo origin that came before it. While an origin is parsed,
 * inOriginRef is set, and the overridden CreateMatchInfo, GetBookChapterVerse, ProcessBook and
 * ValidateMatches switch to origin rules: segment labels are checked in order against the
 * language's list, and the origin is compared with ExpectedRef according to OriginRangeSetting.
 * GetXrefFromUsfm, GetScrRefListFromRef and HandleParsedRef run ParseXref with callbacks that
 * collect targets, either grouped by origin or as a flat list, and the per-reference fields are
 * reset by StartNewReference, which ValidateRef and ParseXref call before parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NetLoc;
using PtxUtils;
using SIL.Scripture;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectSettingsAccess;

namespace Paratext.Checks.References
{
    /// <summary>
    /// Instance fields change during every validation call, so one instance works on one reference
    /// at a time; origins are compared with ExpectedRef, which follows whatever was last assigned
    /// to CurrentRef.
    /// </summary>
    public class CrossReferenceScanner : ScriptureRefScanner
    {
        /// <summary>
        /// The numbered placeholders in these templates receive the extra arguments passed with
        /// each ReferenceError below, where the offending text is wrapped in "||".
        /// </summary>
        private readonly string errMissingCaller = Localizer.Str("CrossReferenceScanner_1", "Missing caller");
        private readonly string errXtMissing = Localizer.Str("CrossReferenceScanner_2", @"Missing \xt");
        /// <summary>
        /// The marker name, \xo or \fr, is passed as an argument, so ReportOriginError and
        /// ValidateXoSegment share this message for cross-reference and footnote origins.
        /// </summary>
        private readonly string errOriginInvalid = Localizer.Str("CrossReferenceScanner_3",
               "Invalid reference in {1} origin: {2}{0}{2}");
        /// <summary>
        /// Raised by ValidateOriginWithExpectedReference when the origin does not agree with
        /// ExpectedRef under the current OriginRangeSetting.
        /// </summary>
        private readonly string errInconsistentRefInOrigin = Localizer.Str("CrossReferenceScanner_4",
            "Expected origin reference [{2}{0}{2}] but found reference [{2}{1}{2}]");
        /// <summary>
        /// Raised by ParseXtMarkerText when target text that is followed by another \xo does not
        /// end with a major reference divider.
        /// </summary>
        private readonly string errMissingPunctuationBeforeXo = Localizer.Str("CrossReferenceScanner_5",
            "Missing or invalid punctuation before \\xo: {1}{0}{1}");
        private readonly string errXoOriginMissing = Localizer.Str("CrossReferenceScanner_6", @"Missing reference or segment in \xo origin");
        /// <summary>
        /// Chosen instead of the \xo message when ReportOriginError is called for an empty footnote
        /// origin.
        /// </summary>
        private readonly string errFrOriginMissing = Localizer.Str("CrossReferenceScanner_7", @"Missing reference in \fr origin");
        /// <summary>
        /// RemoveQuotedText keeps only the piece before the first \xq or \xk, so all quoted and
        /// keyword text is dropped from an origin.
        /// </summary>
        private static readonly Regex quotedTextSplitter = new Regex(@"\\xq|\\xk", RegexOptions.Compiled);
        /// <summary>
        /// The whole marker is captured, so Split keeps each marker as its own element; parentheses
        /// and a trailing star are allowed for check-list forms such as "(\xt)". Longer names come
        /// before their prefixes (xot and xop before xo, xta before xt), so "\xot" is not split as
        /// "\xo".
        /// </summary>
        private static readonly Regex xRefFromCheckList = new Regex(@"(\(?\\(?:xq|xk|xot|xop|xnt|xta|xt|xdc|xo)\*?\)?)", RegexOptions.Compiled);
        /// <summary>
        /// Each marker must be followed by a star, whitespace or the end, so "\xta" and "\xop" are
        /// not taken as "\xt" and "\xo"; those two are not listed, so their text stays inside the
        /// neighbouring part.
        /// </summary>
        private static readonly Regex xRefFromUsfm = new Regex(@"(\\(?:xot|xnt|xdc|xo|xq|xk|\+?xt)(?:\*|\s|$))", RegexOptions.Compiled);
        /// <remarks>
        /// In a cross ref, the markers that come at the beginning of a text segment and thereby act as delimiter markers are
        /// xdc|xot|xnt|xop|xo|xta|xt|xq|xk with an optional trailing *. If there is no space
        /// after the marker, then it is matched by \\? but not captured (i.e., included in the text of a split array element).
        /// </remarks>
        private static readonly Regex xRefSplitter = new Regex(@"(\\\+?(?:xdc|xot|xnt|xop|xo|xta|xt|xq|xk)\*?(?:\s|$))", RegexOptions.Compiled);
        /// <summary>
        /// Remove pairs of \+xt or \+xt* which are useless.
        /// </summary>
        /// <remarks>If embedded in a link, \+xt may appear at the end of the link target. Thus the trailing \+xt is not
        /// useless, while the first one is.</remarks>
        private static readonly Regex xtRemover = new Regex(@"(\\\+?xt [^\\]*)\\\+?xt\*", RegexOptions.Compiled);
        /// <summary>
        /// Remove pairs of xdc or xdc* which are useless.
        /// </summary>
        private static readonly Regex xdcRemover = new Regex(@"(\\xdc [^\\]*)\\xdc\*", RegexOptions.Compiled);
        /// <summary>
        /// Remove pairs of xot or xot* which are useless.
        /// </summary>
        private static readonly Regex xotRemover = new Regex(@"(\\xot [^\\]*)\\xot\*", RegexOptions.Compiled);
        /// <summary>
        /// Remove pairs of xnt or xnt* which are useless.
        /// </summary>
        private static readonly Regex xntRemover = new Regex(@"(\\xnt [^\\]*)\\xnt\*", RegexOptions.Compiled);
        /// <summary>
        /// Find xta or xop markers.
        /// </summary>
        private static readonly Regex xtaXopFinder = new Regex(@"\\\+?(xta|xop) ", RegexOptions.Compiled);
        /// <summary>
        /// Change xdc, xot and xnt markers after xo to xt.
        /// </summary>
        private static readonly Regex xdcXntXotToXt = new Regex(@"(\\xo [^\\]*)(\\xdc|\\xot|\\xnt)|(\(\\xo\) [^\\]*)(\(\\(?:xdc|xot|xnt)\))", RegexOptions.Compiled);
        /// <summary>
        /// Remove useless xdc, xot and xnt markers.
        /// </summary>
        private static readonly Regex extraneousMarkerRemover = new Regex(@"( \(\\(?:xdc|xot|xnt)\)|\\(?:xdc|xot|xnt)) ([^\\]*)", RegexOptions.Compiled);
        /// <summary>
        /// Find unmatched end markers.
        /// </summary>
        private static readonly Regex unmatchedMarkerDetector = new Regex(@"\\\+?(xt|xdc|xot|xnt)\*", RegexOptions.Compiled);

        /// <summary>
        /// Used in the SpecifiedVerseInCallerRange check when none of the caller's bridged verses
        /// lie in the origin.
        /// </summary>
        private readonly string errCallerInBridgeOriginNotInRange = Localizer.Str("CrossReferenceScanner_9",
            "Caller is within the bridge [{0}] but {1} [{2}] is not within the bridge");
        /// <summary>
        /// Used in the same check when only some of the caller's bridged verses lie in the origin.
        /// </summary>
        private readonly string errCallerInBridgeOriginOnlyPart = Localizer.Str("CrossReferenceScanner_11",
            "Expected origin reference [{0}] but found reference [{1}]");

        /// <summary>
        /// The segment messages are raised by ValidateXoSegment, ReportOriginError and the closing
        /// check in ValidateRef, depending on whether a label was missing, wrong, unexpected or
        /// beyond the defined list.
        /// </summary>
        private readonly string errOriginSegmentUnexpected = Localizer.Str("CrossReferenceScanner_12", @"Unexpected segment [{1}{0}{1}] in \xo origin");
        private readonly string errOriginSegmentExpected = Localizer.Str("CrossReferenceScanner_13", @"Expected segment [{2}{0}{2}] but found [{2}{1}{2}] in \xo origin");
        private readonly string errOriginSegmentMissing = Localizer.Str("CrossReferenceScanner_14", @"Unexpected segment [{2}{0}{2}] or missing segment [{2}{1}{2}] in \xo origin");
        private readonly string errOriginSegmentMissingButUndefined = Localizer.Str("CrossReferenceScanner_15", @"Expected segment (but not enough segments defined) and found [{1}{0}{1}] in \xo origin");
        private readonly string errUnexpectedMarker = Localizer.Str("CrossReferenceScanner_16", "Unexpected marker: {1}{0}{1}");
        private readonly string errUnmatchedEndMarker = Localizer.Str("CrossReferenceScanner_17", "Unmatched end marker: {1}{0}{1}");
        /// <summary>
        /// Raised by ValidateXrefBody when one \xo follows another with only origin text between
        /// them and no target.
        /// </summary>
        private readonly string errTwoConsecutiveXos = Localizer.Str("CrossReferenceScanner_18", @"\xo cannot immediately follow \xo");

        /// <summary>
        /// Unhandled match info needs to be available to derived classes.
        /// </summary>
        public sealed class OriginMatchInfo : MatchInfo
        {
            /// <summary>
            /// Segment label of an origin, taken from the origin regex's "seg" group, or moved here
            /// from the book group by ProcessBook.
            /// </summary>
            public GroupInfo Segment;

            /// <summary>
            /// True for a bare segment origin, for example "b" in a second \xo after "3.4a".
            /// </summary>
            public bool SegmentOnly => !Book.Matched && !Chapter.Matched && !Verse.Matched && Segment.Matched;

            /// <summary>
            /// Lets a lone segment count as a reference part wherever the base scanner tests
            /// AnyRefPart.
            /// </summary>
            public override bool AnyRefPart => base.AnyRefPart || Segment.Matched;

            public override string ToString()
            {
                return base.ToString() + " " + (string)Segment;
            }
        }

        /// <summary>
        /// Built from the helper for ScannerSource; ValidateXoMarkerText requires it to match the
        /// whole trimmed origin.
        /// </summary>
        private readonly Regex originRegex;
        /// <summary>
        /// Ordered segment labels of the project language; the label expected for the next origin
        /// is the one at index xoSegmentCount.
        /// </summary>
        private readonly string[] verseSegments;
        /// <summary>
        /// Number of origins accepted so far in the current reference; only ValidateXoSegment
        /// increments it, and StartNewReference sets it back to zero.
        /// </summary>
        private int xoSegmentCount;
        /// <summary>
        /// Segment text of the last accepted origin: empty when that origin had none, null before
        /// any origin in the current reference.
        /// </summary>
        private string prevXoSegment;
        /// <summary>
        /// True only while ValidateXoMarkerText runs, which routes the overridden match hooks to
        /// origin handling.
        /// </summary>
        private bool inOriginRef = false;

        /// <summary>
        /// When no helper is passed, one is obtained for this project and the optional previous
        /// settings and book names; that same helper goes to the base constructor.
        /// </summary>
        public CrossReferenceScanner(ScrText scrText, ReferenceRegexHelper regexHelper = null,
            ProjectSettings prevProjectSettings = null, BookNames prevBookNames = null)
            : base(scrText, regexHelper ?? ReferenceRegexHelper.Get(scrText, prevProjectSettings, prevBookNames),
                prevProjectSettings, prevBookNames)
        {
            verseSegments = scrLanguage.VerseSegmentList;
            // this.regexHelper holds the helper chosen in the base call, whether it was passed in
            // or obtained.
            originRegex = this.regexHelper.OriginRegex(ScannerSource);
        }

        /// <summary>
        /// Clears origin tracking along with the base state; both ValidateRef and ParseXref call it
        /// first, so segment order is checked within a single reference only.
        /// </summary>
        public override void StartNewReference()
        {
            base.StartNewReference();
            inOriginRef = false;
            // Zero makes the next origin count as the first, so CurrentSegmentLabel yields the
            // first label again.
            xoSegmentCount = 0;
            prevXoSegment = null;
        }

        /// <summary>
        /// Returns the first problem found in a whole cross reference, caller plus body, or null
        /// when it passes.
        /// </summary>
        public override ReferenceError ValidateRef(string xref, string marker, bool inSidebar)
        {
            // Plain substring tests: the note needs at least one of \xt, \+xt, \xdc, \xnt or \xot
            // somewhere, and the error is placed at the end of the text.
            if (xref.Length == 0
                || (!xref.Contains(@"\xt") && !xref.Contains(@"\+xt") && !xref.Contains(@"\xdc") && !xref.Contains(@"\xnt") && !xref.Contains(@"\xot")))
            {
                return new ReferenceError(errXtMissing, MessageId.Ref_XtMarkerMissing, xref.Length);
            }

            StartNewReference();

            xref = xref.Trim();

            // Alternate caller and published-original text is removed before the caller split, so
            // its contents are never parsed as references.
            xref = RemoveXtaAndXopFromText(xref);

            // Trim the origin
            var splits = xref.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);

            // Assume the caller is the first segment and continue if it is correctly escaped.
            if (splits.Length >= 1)
            {
                // A body that begins straight with a marker has no caller, e.g. "\xo 1.2 \xt Gen
                // 1:1" fails at offset 1.
                if (string.IsNullOrEmpty(splits[0]) || splits[0][0] == '\\')
                    return new ReferenceError(errMissingCaller, MessageId.Ref_CallerMissing, 1);
            }

            // Position of the body in the trimmed text: for "+ \xo 1.2: \xt Gen 1:1" the caller
            // "+" gives 2.
            int bodyOffset = xref.IndexOf(' ') >= 0 ? splits[0].Length + 1 : splits[0].Length;
            // Only a caller and no body at all.
            if (splits.Length == 1)
            {
                return new ReferenceError(errXtEmpty, MessageId.Ref_XtRefMissing, bodyOffset);
            }

            // Validate the body of the xref
            var error = ValidateXrefBody(splits[1], bodyOffset, inSidebar);
            if (error != null)
                return error;

            // One origin carried a segment label but no second origin followed; with labels "a"
            // and "b", a lone "\xo 3.4a" ends here with count 1 and prevXoSegment "a".
            if (xoSegmentCount == 1 && !string.IsNullOrEmpty(prevXoSegment))
            {
                // When a next label exists the message names both the unexpected label and the
                // missing one; otherwise it names only the unexpected one.
                if (!string.IsNullOrEmpty(CurrentSegmentLabel))
                {
                    return new ReferenceError(errOriginSegmentMissing,
                        "||" + prevXoSegment + "||",
                        "||" + CurrentSegmentLabel + "||",
                        MessageId.Ref_OriginSegMissing, false, xref.Length);
                }

                return new ReferenceError(errOriginSegmentUnexpected,
                    "||" + prevXoSegment + "||",
                    MessageId.Ref_OriginSegMissingOrUnexpected, false, xref.Length);
            }
            return null;
        }

        /// <summary>
        /// Builds a CrossReference whose parts pair each origin with the target ranges listed after
        /// it; the origin argument is used for targets before the first \xo and whenever an origin
        /// cannot be resolved.
        /// </summary>
        public CrossReference GetXrefFromUsfm(string xrefUsfm, VerseRef origin, out ReferenceError error)
        {
            ReferenceError originError = null;
            var refParts = new List<XRefPart>();
            var partTargets = new List<VerseRange>();
            var xRefOrigin = origin;
            var scannerSettings = new CrossRefScannerSettings(true, true, false, false,
                handleSuccessfulMatch: (matches, refs, offset, isRefBookOnly, linkHrefProvided) =>
                {
                    // A book-only target becomes a range from chapter 0 verse 0 of the first book
                    // to the same position of the second book, or of the first again when only one
                    // book was named.
                    if (!isRefBookOnly)
                    {
                        partTargets.Add(new VerseRange(refs));
                        return;
                    }
                    var versification = refs[0].Versification;
                    var firstBookVerseRef = new VerseRef(refs[0].BookNum, 0, 0, versification);
                    var lastBookVerseRef = refs.Length > 1
                        ? new VerseRef(refs[1].BookNum, 0, 0, versification)
                        : firstBookVerseRef;
                    partTargets.Add(new VerseRange(firstBookVerseRef, lastBookVerseRef));
                },
                handleOrigin: (originText, offset) =>
                {
                    // A new \xo closes the group of targets gathered under the previous origin; a
                    // copy is stored because the shared list is cleared next.
                    if (partTargets.Count > 0)
                        refParts.Add(new XRefPart(xRefOrigin, new List<VerseRange>(partTargets)));
                    partTargets.Clear();
                    // Each origin is validated as a first origin outside footnotes; its VerseRef
                    // becomes the origin for the targets that follow.
                    var originValidationError = ValidateXoMarkerText(originText, offset, isFirstXo: true, inFootnote: false, out var originRef);
                    xRefOrigin = originValidationError == null ? originRef : origin;
                    // An origin naming a verse that does not exist falls back to the origin
                    // argument silently; any other origin error is kept and reported after
                    // parsing.
                    if (originValidationError != null && originValidationError.MessageID != MessageId.Ref_DoesNotExist)
                        originError = originValidationError;
                });

            // A parse error takes precedence over an origin error; both yield a null result.
            error = ParseXref(xrefUsfm, 0, scannerSettings, xRefFromUsfm);
            if (error != null)
                return null;
            if (originError != null)
            {
                error = originError;
                return null;
            }
            // Targets after the last \xo, or all targets when there was none, form the final part.
            if (partTargets.Count > 0)
                refParts.Add(new XRefPart(xRefOrigin, new List<VerseRange>(partTargets)));
            return new CrossReference(refParts);
        }

        /// <summary>
        /// Collects only refs[0] of each successful match, so a range contributes its first verse;
        /// returns null with the error on the first failure.
        /// </summary>
        public override List<VerseRef> GetScrRefListFromRef(string xref, out ReferenceError error)
        {
            var bodyVerses = new List<VerseRef>();
            var scannerSettings = new CrossRefScannerSettings(true, true, true, false,
                handleSuccessfulMatch: (matches, refs, offset, isBookOnly, linkHrefProvided) => bodyVerses.Add(refs[0]));
            error = ParseXref(xref, 0, scannerSettings, xRefFromCheckList);
            if (error != null)
                return null;
            return bodyVerses;
        }

        /// <summary>
        /// Lets callers parse check-list formatted text with their own settings and callbacks;
        /// offset shifts every reported position.
        /// </summary>
        public ReferenceError HandleParsedRef(string xref, int offset, CrossRefScannerSettings scannerSettings)
        {
            return ParseXref(xref, offset, scannerSettings, xRefFromCheckList);
        }

        /// <summary>
        /// Setting CurrentRef also sets ExpectedRef, so ExpectedRef must be assigned afterwards to
        /// differ from the caller's verse.
        /// </summary>
        public override VerseRef CurrentRef
        {
            get => base.CurrentRef;
            set
            {
                ExpectedRef = value;
                base.CurrentRef = value;
            }
        }

        public VerseRef ExpectedRef { get; set; }

        public override BookNameSource ScannerSource => settings.XtSource;

        /// <summary>
        /// Label expected for the next origin, or empty once the list is used up: with labels
        /// "a","b" and count 2 it returns "".
        /// </summary>
        private string CurrentSegmentLabel => xoSegmentCount < verseSegments.Length ? verseSegments[xoSegmentCount] : "";

        /// <summary>
        /// For "3.4 \xq words" it returns "3.4 ".
        /// </summary>
        private static string RemoveQuotedText(string text)
        {
            return quotedTextSplitter.Split(text)[0];
        }

        /// <summary>
        /// Removes each \xta or \xop marker together with its text, up to the next backslash not
        /// followed by '+' or the next such marker. For "a \xta foo \xt Gen 1:1" the text "foo " is
        /// skipped and "a \xt Gen 1:1" is returned.
        /// </summary>
        internal static string RemoveXtaAndXopFromText(string text)
        {
            StringBuilder sb = null;
            var rangeStart = 0;
            var matches = xtaXopFinder.Matches(text);
            for (int i = 0; i < matches.Count; i++)
            {
                Match match = matches[i];
                // The builder is created only on the first match, so text without these markers is
                // returned as the same instance.
                if (sb == null)
                    sb = new StringBuilder(text.Length);
                sb.Append(text.Substring(rangeStart, match.Index - rangeStart));
                rangeStart = match.Index + match.Length;

                var nextStart = i + 1 < matches.Count
                    ? matches[i + 1].Index
                    : text.Length;

                // A backslash followed by '+' is a nested marker and is skipped with the alternate
                // text; the scan never passes the start of the next match, whose text the next
                // iteration removes.
                while (rangeStart < nextStart)
                {
                    if (text[rangeStart] == '\\' && (rangeStart + 1 >= nextStart || text[rangeStart + 1] != '+'))
                        break;
                    rangeStart++;
                }
            }

            if (sb == null)
                return text;

            sb.Append(text.Substring(rangeStart));
            return sb.ToString();
        }

        /// <summary>
        /// Walks the split parts, treating every marker as the qualifier for the text parts after
        /// it and passing each such text to ParseReferenceString; origins go to HandleOrigin, while
        /// quoted, \xta and \xop text is skipped.
        /// </summary>
        private ReferenceError ParseXref(string xref, int initialOffset, CrossRefScannerSettings scannerSettings, Regex splitter)
        {
            StartNewReference();
            // Later offsets are positions in this reduced text, where redundant end markers are
            // gone and \xdc, \xot and \xnt markers are folded.
            xref = RemoveExtraneousMarkers(xref, initialOffset, out var error);
            if (error != null)
                return error;
            // The splitters capture whole markers, so parts alternate between text and the markers
            // that separate it.
            var parts = splitter.Split(xref);
            // Same body-marker requirement as ValidateRef, applied to the reduced text.
            if (!parts.Any(s => s.Contains(@"\xt") || s.Contains(@"\+xt") || s.Contains(@"\xdc") || s.Contains(@"\xot") || s.Contains(@"\xnt")))
            {
                return new ReferenceError(errXtMissing, MessageId.Ref_XtMarkerMissing, (initialOffset + xref.Length));
            }

            var marker = string.Empty;
            int ind = 0;
            int offset = 0;
            bool previousPartWasMarker = false;
            bool previousPartWasDanglingEndMarker = false;
            while (ind < parts.Length)
            {
                string currentPart = parts[ind];
                // Start of the current part in the reduced text, recomputed as the sum of all
                // earlier part lengths.
                if (ind > 0)
                    offset = parts.Take(ind).Sum(s => s.Length);
                // Spaces and check-list parentheses are stripped so "(\xt)" and "\xt " compare
                // alike.
                var currentMarker = parts[ind].Trim().TrimStart('(').TrimEnd(')');
                bool isMarker = currentMarker.StartsWith('\\');
                bool isEndMarker = isMarker && currentMarker.EndsWith('*');
                // Parts are skipped until the first marker has been seen; after that only text
                // parts are parsed, except an empty part right after a marker ending in '*'.
                if (!previousPartWasMarker || (currentMarker.Length == 0 && previousPartWasDanglingEndMarker) || isMarker)
                {
                    ind++;
                    // The second increment steps over the quoted or keyword text that follows.
                    if (currentMarker == @"\xq" || currentMarker == @"\xk")
                    {
                        // just skip quoted text
                        ind++;
                    }
                    // These markers and their text are stepped over without changing the current
                    // qualifier marker.
                    if (currentMarker == @"\xta" || currentMarker == @"\xop")
                    {
                        // handle xta and xop value
                        ind++;
                        // just skip to next alt caller source or physical pub of original text and vice versa
                        continue;
                    }
                    // The origin text is the part after the marker, reported at the position just
                    // past the marker name; the extra increment keeps it from being parsed as a
                    // target.
                    if (currentMarker == @"\xo")
                    {
                        // Handle origin
                        if (scannerSettings.HandleOrigin != null && parts.Length > ind)
                            scannerSettings.HandleOrigin.Invoke(parts[ind], initialOffset + offset + currentMarker.Length);
                        offset += parts[ind - 1].Length;
                        ind++;
                    }
                    // register the qualifier marker
                    if (isMarker)
                    {
                        // Stored without the leading backslash or "\+", so "\+xt" becomes "xt",
                        // and passed to ParseReferenceString as the qualifier.
                        marker = currentMarker.StartsWith(@"\+", StringComparison.Ordinal)
                            ? currentMarker.Substring(2)
                            : currentMarker.Substring(1);
                        previousPartWasMarker = true;
                    }
                    // Remembered so an empty part after an end marker is not parsed.
                    previousPartWasDanglingEndMarker = isEndMarker;
                    // just skip
                    continue;
                }

                previousPartWasDanglingEndMarker = false;

                // are we at the last segment?
                bool lastSegment = true;
                // A part is last when no later part holds non-blank text free of backslashes; the
                // result is passed to ParseReferenceString as its final-segment flag.
                for (int i = ind + 1; i < parts.Length; i++)
                {
                    var p = parts[i].Trim();
                    if (!string.IsNullOrEmpty(p) && !p.Contains(@"\"))
                    {
                        lastSegment = false;
                        break;
                    }
                }

                // process reference
                int lenOfOmittedSpacesAtBeginningOfSegment = 0;
                // Leading spaces are trimmed and their count is added to the offset, so positions
                // still point at the first visible character.
                if (currentPart.StartsWith(' '))
                {
                    var originalLen = currentPart.Length;
                    currentPart = currentPart.TrimStart();
                    lenOfOmittedSpacesAtBeginningOfSegment = originalLen - currentPart.Length;
                }

                // Without HandleFailedParse the parse stops at the first error and that error is
                // returned; with it, the loop goes on to the next part.
                error = ParseReferenceString(currentPart, initialOffset + offset + lenOfOmittedSpacesAtBeginningOfSegment, lastSegment, marker, scannerSettings, scannerSettings.HandleFailedParse == null, out var referenceMatched);
                if (error != null && scannerSettings.HandleFailedParse == null)
                {
                    // When grabbing a reference from a check list, we want the associated text of the error to be specific, to the point of the ref
                    return error;
                }

                ind++;

                // Check for pair of end markers
                if (error == null && !referenceMatched)
                {
                    // Text that parsed without error but held no reference is accepted only when
                    // the next part starts with \xdc, \xnt or \xot; otherwise the error points at
                    // its end.
                    if (ind >= parts.Length || (!parts[ind].StartsWith(@"\xdc") && !parts[ind].StartsWith(@"\xnt") && !parts[ind].StartsWith(@"\xot")))
                    {
                        var errPos = initialOffset + offset + currentPart.Length;
                        return new ReferenceError(errXtEmpty, MessageId.Ref_XtRefMissing, errPos);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Handles a body with no recognized markers: the first word is the origin and the rest are
        /// targets, e.g. "1.2 Gen 3:4" gives origin "1.2" and target "Gen 3:4".
        /// </summary>
        private ReferenceError ValidateCrossReferenceWithoutMarkup(string body, int offset)
        {
            // Only one body part.
            var crossRefSplits = body.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            // A single word leaves no targets, reported at offset 0 as a missing origin or
            // reference.
            if (crossRefSplits.Length == 1)
            {
                return new ReferenceError(errXoOriginMissing, MessageId.Ref_OriginSegOrRefMissing, 0);
            }

            // Validate the origin
            var error = ValidateXoMarkerText(crossRefSplits[0], 0, true, inFootnote: false);
            // The origin was validated at offset 0 as a first origin; the targets are now parsed
            // as \xt text at the body offset, stopping at the first error.
            if (error != null)
                return error;

            // no real markup - so use xt
            return ParseXtMarkerText(crossRefSplits[1], true, offset, "xt",
                nextFieldIsXo: false, isInCrossRef: true, stopOnError: true,
                xrefSettings: new CrossRefScannerSettings(true, true, false, false));
        }

        /// <summary>
        /// Validates a marked body from left to right. Each \xo stores its origin text, and that
        /// origin is validated only after the following body marker's text has been parsed; \xk and
        /// \xq must be followed by a body marker.
        /// </summary>
        private ReferenceError ValidateXrefBody(string body, int bodyOffset, bool inSidebar)
        {
            body = RemoveExtraneousMarkers(body, bodyOffset, out var error);
            if (error != null)
                return error;
            // With the capturing splitter, even indices hold text and odd indices hold markers
            // with their trailing whitespace; a single element means no marker matched.
            var xoParts = xRefSplitter.Split(body);
            if (xoParts.Length == 1) // No markup!
            {
                return ValidateCrossReferenceWithoutMarkup(body, bodyOffset);
            }

            string origin = null;
            int originOffset = -1;
            // Book of the caller, written into LastParsedBookNum before each origin check and
            // after \xk or \xq.
            var bookNum = CurrentRef.BookNum;

            bool valOrigin = false;
            bool valBody = false;
            bool firstXo = false;
            // convert xoParts into a collection containing the alternating opening markers (with following space) and the text.
            for (int x = 1; x < xoParts.Length;)
            {
                var marker = xoParts[x].TrimEnd();
                // Position of the text after this marker, from summing all earlier element
                // lengths.
                var nextPartOffset = bodyOffset + GetOffset(xoParts, x + 1);
                if (marker == @"\xo")
                {
                    // A trailing \xo with nothing after it.
                    if (x + 1 >= xoParts.Length)
                        return new ReferenceError(errXoOriginMissing, MessageId.Ref_OriginSegOrRefMissing, bodyOffset + GetOffset(xoParts, x), marker);
                    // xoParts[x - 2] is the previous marker, so this catches "\xo 1.2 \xo 1.3"
                    // with no target between them.
                    if (x > 1 && xoParts[x - 2].TrimEnd() == @"\xo")
                        return new ReferenceError(errTwoConsecutiveXos, MessageId.Ref_xoFollowsXo, nextPartOffset, xoParts[x].Trim());

                    // Quoted and keyword text is cut off and the origin is kept pending until the
                    // next body marker.
                    origin = RemoveQuotedText(xoParts[x + 1]);
                    originOffset = nextPartOffset;
                    // Only x == 1 qualifies, meaning the body opens with this \xo.
                    firstXo = x < 2;
                    valOrigin = true;
                    // skip over text values
                    x += 2;
                    continue;
                }

                // marker is body marker
                // however, it might be at the end of the string
                string nextMarker = x + 2 < xoParts.Length ? xoParts[x + 2].Trim() : null;
                var isTextMarker = IsTextMarker(marker);
                if (IsBodyMarker(marker))
                {
                    if (xoParts.Length > x + 1)
                    {
                        valBody = true;
                        // The text is final when nothing follows or the next marker is neither a
                        // body marker nor \xo; when \xo follows, ParseXtMarkerText may also demand
                        // a closing divider.
                        bool nextPartIsXo = nextMarker != null && nextMarker == @"\xo";
                        bool isFinalSegmentInBody = nextMarker == null || !IsBodyMarker(nextMarker) && !nextPartIsXo;
                        error = ParseXtMarkerText(xoParts[x + 1], isFinalSegmentInBody, nextPartOffset, marker,
                            nextPartIsXo, isInCrossRef: true, stopOnError: true,
                            xrefSettings: new CrossRefScannerSettings(true, true, false, false));

                        if (error != null)
                            return error;
                        // Proceed over continuation text of body
                        x += 2;
                    }

                    // Check any origin segment previously defined
                    if (origin != null)
                    {
                        // Set back to the caller's book, captured before the loop, just before the
                        // pending origin is checked.
                        LastParsedBookNum = bookNum;
                        error = ValidateXoMarkerText(origin, originOffset, firstXo, inFootnote: false);
                        if (error != null)
                            return error;
                        // Cleared so the same origin is not checked again by a later body marker.
                        origin = null;
                    }
                    else if (!valOrigin && !inSidebar)
                    {
                        // A body marker with no origin before it is allowed only in sidebars.
                        return new ReferenceError(errXoOriginMissing, MessageId.Ref_OriginSegOrRefMissing, bodyOffset);
                    }
                    continue;
                }

                // Marker must be a continuation of cross reference text or unknown -  marker is not one of (\xt, \xdc, \xnt, \xot)
                if (isTextMarker)
                {
                    // \xk or \xq must be followed by a body marker, as in "\xk word \xt Gen 1:1";
                    // anything else, including the end of the body, is an unexpected marker.
                    if (nextMarker == null || !IsBodyMarker(nextMarker))
                    {
                        // quoted or keywords markers must follow one of (\xt, \xdc, \xnt, \xot)
                        return new ReferenceError(errUnexpectedMarker,
                            "||" + marker + "||",
                            MessageId.Ref_MarkerUnexpected, scrLanguage.RightToLeft,
                            bodyOffset + GetOffset(xoParts, x), marker);
                    }
                }

                if (isTextMarker)
                    LastParsedBookNum = bookNum;
                // Moves one element only, so the text after \xk or \xq is stepped over on the next
                // pass as an element that matches none of the cases; unknown markers are passed
                // the same way.
                x++;
            }

            // Bodies without any \xo pass only in sidebars.
            if (!valOrigin && !inSidebar)
            {
                return new ReferenceError(errXoOriginMissing, MessageId.Ref_OriginSegOrRefMissing, bodyOffset);
            }
            // Markers were present but none was a body marker.
            if (!valBody)
            {
                return new ReferenceError(errXtEmpty, MessageId.Ref_XtRefMissing, bodyOffset + body.Length);
            }
            return null;
        }

        /// <summary>
        /// Normalizes marker pairs before splitting and rejects leftover end markers. "\xt Gen
        /// 1:1\xt*" becomes "\xt Gen 1:1"; in "\xo 1.2 \xdc Tob 1:2" the \xdc becomes \xt; a \xdc
        /// anywhere else is dropped, so its text joins the segment before it.
        /// </summary>
        private string RemoveExtraneousMarkers(string body, int offset, out ReferenceError error)
        {
            var step1 = xtRemover.Replace(body, "$1");
            var step2 = xdcRemover.Replace(step1, "$1");
            var step3 = xotRemover.Replace(step2, "$1");
            var step4 = xntRemover.Replace(step3, "$1");
            // Only one of the two alternatives matches at a time, so "$1$3" restores whichever \xo
            // part matched and the marker after it is replaced by \xt.
            var step5 = xdcXntXotToXt.Replace(step4, "$1$3\\xt");
            var result = extraneousMarkerRemover.Replace(step5, "$2");
            // Any \xt*, \+xt*, \xdc*, \xot* or \xnt* still present had no opening marker with
            // backslash-free text before it.
            var detectUnmatchedEndMarkers = unmatchedMarkerDetector.Match(result);
            if (detectUnmatchedEndMarkers.Success)
            {
                // The offset comes from searching the unreduced body for the same marker text, so
                // it points at its first occurrence in the input.
                error = new ReferenceError(errUnmatchedEndMarker,
                    "||" + detectUnmatchedEndMarkers.Value + "||",
                    MessageId.Ref_EndMarkerUnmatched, scrLanguage.RightToLeft,
                    offset + body.IndexOf(detectUnmatchedEndMarkers.Value, StringComparison.Ordinal),
                    detectUnmatchedEndMarkers.Value);
                // Null text signals failure; callers check error first.
                return null;
            }

            error = null;
            return result;
        }

        /// <summary>
        /// Sum of lengths of the elements before index, i.e. the start of parts[index] when the
        /// parts came from a capturing split: for ["a ", "\xo ", "1.2 "] and index 2 it returns 6.
        /// </summary>
        private static int GetOffset(string[] parts, int index)
        {
            int offset = 0;
            for (int i = 0; i <= index - 1; i++)
            {
                offset += parts[i].Length;
            }
            return offset;
        }

        private static bool IsBodyMarker(string marker)
        {
            return marker == @"\xt" || marker == @"\+xt" || marker == @"\xdc" || marker == @"\xot"
                            || marker == @"\xnt";
        }

        private static bool IsTextMarker(string marker)
        {
            return marker == @"\xk" || marker == @"\xq";
        }

        /// <summary>
        /// Picks the message for an origin that did not match the origin regex: empty text is a
        /// missing origin; after two or more accepted origins it is read as a wrong or undefined
        /// segment; otherwise it is an invalid \xo or \fr origin.
        /// </summary>
        private ReferenceError ReportOriginError(string originText, int offset, bool inNormalFootnote)
        {
            if (string.IsNullOrEmpty(originText))
            {
                return new ReferenceError(inNormalFootnote ? errFrOriginMissing : errXoOriginMissing,
                    inNormalFootnote ? MessageId.Ref_FootnoteOriginMissing : MessageId.Ref_OriginSegOrRefMissing,
                    offset, originText);
            }

            if (xoSegmentCount > 1)
            {
                if (!string.IsNullOrEmpty(CurrentSegmentLabel))
                {
                    return new ReferenceError(errOriginSegmentExpected,
                        "||" + CurrentSegmentLabel + "||",
                        "||" + originText + "||",
                        MessageId.Ref_OriginSegFoundButWrong, scrLanguage.RightToLeft, offset, originText);
                }

                return new ReferenceError(errOriginSegmentMissingButUndefined,
                    "||" + originText + "||",
                    MessageId.Ref_OriginSegNotDefined, scrLanguage.RightToLeft, offset, originText);
            }

            var originMarker = inNormalFootnote ? @"\fr" : @"\xo";
            return new ReferenceError(errOriginInvalid,
                "||" + originText + "||",
                originMarker,
                MessageId.Ref_OriginInvalid, scrLanguage.RightToLeft, offset, originText);
        }

        /// <summary>
        /// Same check for callers that do not need the parsed origin.
        /// </summary>
        internal ReferenceError ValidateXoMarkerText(string text, int offsetInCrossRef, bool isFirstXo, bool inFootnote, SuccessfullPartParse successfullParse = null)
        {
            return ValidateXoMarkerText(text, offsetInCrossRef, isFirstXo, inFootnote, out _, successfullParse);
        }

        /// <summary>
        /// Parses origin text as a chapter-first reference with the origin hooks active and returns
        /// the first error; on success originRef is the first reference matched, and
        /// successfullParse also receives each match.
        /// </summary>
        internal ReferenceError ValidateXoMarkerText(string text, int offsetInCrossRef, bool isFirstXo, bool inFootnote, out VerseRef originRef, SuccessfullPartParse successfullParse = null)
        {
            originRef = default;
            var marker = inFootnote ? "fr" : "xo";
            // Trailing spaces are dropped; the first origin is scanned as position First and later
            // ones as NonFinal, which ProcessBook uses to decide whether a bare segment takes the
            // caller's reference.
            var state = new RefScannerState(text.TrimEnd(), offsetInCrossRef, isFirstXo ? PositionStatus.First : PositionStatus.NonFinal, marker, ExpectedReferencePattern.ExpectChapter);
            // Reset in finally, so neither an exception nor an early return leaves later target
            // parsing in origin mode.
            inOriginRef = true;
            try
            {
                // The match must be at least as long as the text without leading spaces; "1.2
                // junk" fails when the regex covers only "1.2", and ReportOriginError picks the
                // message.
                if (!(originRegex.Match(state.Reference) is var match) || match.Success == false || match.Length == 0 || match.Length < state.Reference.TrimStart().Length)
                    return ReportOriginError(text.Trim(), offsetInCrossRef, inFootnote);
                VerseRef oRef = default;
                var error = ValidateRegexMatch(match, state, new CrossRefScannerSettings(true, true, false, inFootnote,
                    handleSuccessfulMatch: (matches, refs, offset, only, linkHrefProvided) =>
                    {
                        // A local is captured because originRef is an out parameter and cannot be
                        // used inside the lambda.
                        oRef = refs[0];
                        successfullParse?.Invoke(matches, refs, offset, only, linkHrefProvided);
                    }));
                if (error != null)
                    return error;
                originRef = oRef;
            }
            finally
            {
                inOriginRef = false;
            }
            return null;
        }

        /// <summary>
        /// Checks the origin's segment label against the expected sequence and, on success, records
        /// it and advances xoSegmentCount. With labels "a","b", "3.4a" followed by "b" passes;
        /// "3.4a" followed by "c" fails as a wrong segment.
        /// </summary>
        private ReferenceError ValidateXoSegment(OriginMatchInfo match, RefScannerState state)
        {
            var verseSeg = match.Segment.Text.TrimEnd();
            // A bare segment is rejected as the first origin of a reference.
            if (xoSegmentCount == 0 && match.SegmentOnly)
            {
                return new ReferenceError(errOriginInvalid,
                    "||" + verseSeg + "||",
                    @"\xo",
                    MessageId.Ref_OriginInvalid, scrLanguage.RightToLeft,
                    state.Offset + match.Segment.Index, verseSeg);
            }

            // An origin without a segment is accepted unless the previous origin had one.
            if (string.IsNullOrEmpty(verseSeg))
            {
                // previous segment was defined but this one is missing
                if (!string.IsNullOrEmpty(prevXoSegment))
                {
                    var wholeRef = match.WholeRef.TrimEnd();
                    if (!string.IsNullOrEmpty(CurrentSegmentLabel))
                    {
                        return new ReferenceError(errOriginSegmentExpected,
                            "||" + CurrentSegmentLabel + "||",
                            "||" + wholeRef + "||",
                            MessageId.Ref_OriginSegFoundButWrong, scrLanguage.RightToLeft, state.Offset,
                            wholeRef);
                    }

                    return new ReferenceError(errOriginSegmentMissingButUndefined,
                        "||" + wholeRef + "||",
                        MessageId.Ref_OriginSegNotDefined, scrLanguage.RightToLeft, state.Offset, wholeRef);
                }
            }
            else
            {
                // segment was defined previously but wasn't this time
                if (xoSegmentCount > 0 && string.IsNullOrEmpty(prevXoSegment))
                {
                    // For example "3.4" followed by "3.5b": the second has a label while the first
                    // had none.
                    return new ReferenceError(errOriginSegmentUnexpected,
                        "||" + verseSeg + "||",
                        MessageId.Ref_OriginSegUnexpected, scrLanguage.RightToLeft, state.Offset + match.Segment.Index, verseSeg);
                }

                // segment is defined but we've run out of segments
                if (xoSegmentCount > verseSegments.Length - 1)
                {
                    // With two labels, a third labelled origin ends here.
                    var matchedSegment = match.Segment.Text.TrimEnd();
                    return new ReferenceError(errOriginSegmentMissingButUndefined,
                        "||" + matchedSegment  + "||",
                        MessageId.Ref_OriginSegNotDefined, scrLanguage.RightToLeft, state.Offset, matchedSegment);
                }

                // segment is defined but it doesn't match expected value
                if (verseSegments[xoSegmentCount] != verseSeg)
                {
                    // The found label differs from the one at the current position in the list.
                    return new ReferenceError(errOriginSegmentExpected,
                        "||" + verseSegments[xoSegmentCount] + "||",
                        "||" + verseSeg + "||",
                        MessageId.Ref_OriginSegFoundButWrong, scrLanguage.RightToLeft,
                        state.Offset + match.Segment.Index, verseSeg);
                }
            }

            // prevXoSegment becomes "" for an unlabelled origin, which later makes a labelled one
            // unexpected.
            prevXoSegment = verseSeg;
            xoSegmentCount++;
            return null;
        }

        /// <summary>
        /// In a cross reference where \xo follows, the text must end with a major reference
        /// divider, a check made only when SegmentsMustHaveFinalPunctuation is off; the text is
        /// then parsed with ParseReferenceString.
        /// </summary>
        public ReferenceError ParseXtMarkerText(string text, bool isFinalSegment, int offset, string marker, bool nextFieldIsXo, bool isInCrossRef, bool stopOnError, CrossRefScannerSettings xrefSettings)
        {
            if (isInCrossRef && nextFieldIsXo && !settings.SegmentsMustHaveFinalPunctuation && !string.IsNullOrEmpty(text))
            {
                var segments = majorReferenceDivider.Split(text);
                // One piece means no divider at all; otherwise the piece after the last divider
                // must be blank.
                if (segments.Length <= 1 || segments[segments.Length - 1].Trim() != "")
                {
                    var lastSegment = segments[segments.Length - 1].TrimEnd();
                    // The error points at that last piece, located by summing the lengths of the
                    // pieces before it.
                    return new ReferenceError(errMissingPunctuationBeforeXo,
                        "||" + lastSegment + "||",
                        MessageId.Ref_PuncBeforeOriginMissing, scrLanguage.RightToLeft,
                        offset + GetOffset(segments, segments.Length - 1), lastSegment);
                }
            }

            return ParseReferenceString(text, offset, isFinalSegment, marker, xrefSettings, stopOnError, out var _);
        }

        /// <summary>
        /// In origins, a match in the book group is treated as a segment label. A bare segment
        /// after the first origin takes the caller's whole reference; otherwise only the book
        /// number is taken from CurrentRef.
        /// </summary>
        protected override ReferenceError ProcessBook(ref VerseRef verseRef, MatchInfo match, RefScannerState state)
        {
            if (inOriginRef)
            {
                // treat book match as a segment
                if (match.Book.Matched)
                {
                    ((OriginMatchInfo)match).Segment = match.Book;
                    match.Book = GroupInfo.NotMatched;
                }
                if (((OriginMatchInfo)match).SegmentOnly && state.Position != PositionStatus.First)
                    verseRef.CopyFrom(CurrentRef);
                else
                    verseRef.BookNum = CurrentRef.BookNum;
            }
            return base.ProcessBook(ref verseRef, match, state);
        }

        protected override ReferenceError ProcessChapter(ref VerseRef verseRef, MatchInfo match, RefScannerState state)
        {
            return base.ProcessChapter(ref verseRef, match, state);
        }

        /// <summary>
        /// The origin hooks cast match infos to OriginMatchInfo, so origin parsing must create that
        /// type.
        /// </summary>
        protected override MatchInfo CreateMatchInfo()
        {
            return !inOriginRef ? base.CreateMatchInfo() : new OriginMatchInfo();
        }

        /// <summary>
        /// The origin regex's "seg" group fills Segment on the first match; ProcessBook replaces it
        /// when the book group matched.
        /// </summary>
        protected override List<MatchInfo> GetBookChapterVerse(Match match)
        {
            var matches = base.GetBookChapterVerse(match);
            if (inOriginRef)
            {
                // the origin is a segment, not a book
                ((OriginMatchInfo)matches[0]).Segment = new GroupInfo(match.Groups["seg"]);
            }
            return matches;
        }

        protected override ReferenceError ValidateMatches(List<MatchInfo> matches, RefScannerState state, RefScannerSettings scannerSettings, out VerseRef[] matchedReferences)
        {
            matchedReferences = null;

            // Outside origins, matches are not validated and no references are produced while
            // SettingsHaveBeenReviewed is false and CheckVersification is requested.
            if (!inOriginRef && !SettingsHaveBeenReviewed && scannerSettings.CheckVersification)
            {
                return null;
            }

            // for origins we only need to check the bridge consistency
            if (!inOriginRef)
            {
                // Target references use the base rules unchanged.
                return base.ValidateMatches(matches, state, scannerSettings, out matchedReferences);
            }

            // only proceed with matching reference if Origin is in the same range as the caller
            var originMatchInfo = (OriginMatchInfo)matches[0];

            // Do some work on the segmented part
            var error = ValidateXoSegment(originMatchInfo, state);
            if (error != null)
                return error;

            // Validate the book/chapter/verse part if it exists
            error = base.ValidateMatches(matches, state, scannerSettings,
                out matchedReferences);
            if (error != null)
                return error;

            // Check against possible CurrentCallerRef
            if (matchedReferences != null && !((OriginMatchInfo)matches[0]).SegmentOnly)
            {
                // A bare segment stands for the caller's reference and is not compared with
                // ExpectedRef.
                error = ValidateOriginWithExpectedReference(matchedReferences[0], matches[0], state, scannerSettings);
                if (error != null)
                    return error;
            }

            // After all origin checks pass, the base scanner's whitespaceError is returned, so a
            // recorded whitespace problem surfaces only then.
            return whitespaceError;
        }

        /// <summary>
        /// Stand-alone \xt text skips final punctuation processing entirely.
        /// </summary>
        protected override bool ShouldProcessFinalPunctuation(RefScannerState state, RefScannerSettings scannerSettings)
        {
            return !((CrossRefScannerSettings)scannerSettings).IsStandAloneXt && base.ShouldProcessFinalPunctuation(state, scannerSettings);
        }

        /// <summary>
        /// Reduces an origin range to its first or last verse for the matching OriginRangeSetting;
        /// other settings keep it whole. For "2:3-5", FirstVerseRefInRange gives 2:3.
        /// </summary>
        private VerseRef GetExpectedOriginReference(VerseRef originVRef)
        {
            switch (settings.OriginRangeSetting)
            {
                case OriginRangeOption.FirstVerseRefInRange:
                    return originVRef.AllVerses().First();
                case OriginRangeOption.LastVerseRefInRange:
                    return originVRef.AllVerses().Last();
                default:
                    return originVRef;
            }
        }

        /// <summary>
        /// Compares a parsed origin with ExpectedRef in one of four ways, chosen by
        /// OriginRangeSetting and ExpectedRef.HasMultiple, returning null on agreement.
        /// </summary>
        private ReferenceError ValidateOriginWithExpectedReference(VerseRef originVRef, MatchInfo match,
            RefScannerState state, RefScannerSettings scannerSettings)
        {
            // Marker name placed in the not-in-bridge message.
            var errMissingOriginFootnote = ((CrossRefScannerSettings)scannerSettings).IsNormalFootnote ? @"\fr" : @"\xo";

            if (settings.OriginRangeSetting == OriginRangeOption.ExactVerseInRange)
            {
                // Compared with the flags shown; any difference reports the caller's chapter and
                // verse text against the origin as written.
                if (originVRef.CompareTo(ExpectedRef, null, true, true) != 0)
                {
                    return new ReferenceError(errInconsistentRefInOrigin,
                        "||" + ExpectedRef.ChapterNum.ToString() + settings.ChapterVerseSeparator + ExpectedRef.Verse + "||",
                        "||" + match.WholeRef + "||",
                        MessageId.Ref_OriginRefFoundButWrong, scrLanguage.RightToLeft, state.Offset,
                        match.WholeRef);
                }
            }
            else if (settings.OriginRangeSetting == OriginRangeOption.SpecifiedVerseInCallerRange)
            {
                // Verse bounds of the origin; an origin without a verse spans 0 to
                // originVRef.LastVerse. For "3:4-6" the bounds are 4 and 6.
                var callerFirstVerseInRange = match.Verse.Matched ? originVRef.AllVerses(true).First().VerseNum : 0;
                var callerLastVerseInRange = match.Verse.Matched ? originVRef.AllVerses(true).Last().VerseNum : originVRef.LastVerse;   

                var callerAllVerses = ExpectedRef.AllVerses(true);
                // First caller verse outside the origin's chapter or bounds: caller 3:5 with
                // origin 3:4-6 finds none and passes, while caller 3:5-8 yields 3:7.
                var callerVerseOutOfRange = callerAllVerses.FirstOrDefault(v =>
                    v.ChapterNum != originVRef.ChapterNum
                    || v.VerseNum < callerFirstVerseInRange
                    || v.VerseNum > callerLastVerseInRange);

                if (callerVerseOutOfRange.IsDefault)
                {
                    return null;
                }

                // Bridge cases are split by how many caller verses the origin lacks: for caller
                // 3:5-8 and origin 3:4-6, verses 7 and 8 are missing, two of four, so the
                // only-part message is used.
                if (ExpectedRef.HasMultiple)
                {
                    var originRefParts = new HashSet<VerseRef>(originVRef.AllVerses(false));
                    var callerRefParts = ExpectedRef.AllVerses(false).ToList();
                    var callerRefPartsNotInOrigin =
                        callerRefParts.Where(v => !originRefParts.Contains(v)).ToList();
                    if (callerRefPartsNotInOrigin.Count > 0 && callerRefPartsNotInOrigin.Count < callerRefParts.Count)
                    {
                        // Caller mentions multiple verses and Origin refers to some within\outside the Caller bridge.
                        return new ReferenceError(errCallerInBridgeOriginOnlyPart,
                            "||" + ExpectedRef.ChapterNum.ToString() + settings.ChapterVerseSeparator + ExpectedRef.Verse + "||",
                            "||" + originVRef.ChapterNum.ToString() + settings.ChapterVerseSeparator + originVRef.Verse + "||",
                            MessageId.Ref_CallerInWrongVerseRange,
                            scrLanguage.RightToLeft, state.Offset,
                            match.WholeRef);
                    }

                    // No caller verse is in the origin, e.g. caller 3:5-8 with origin 3:10.
                    if (callerRefPartsNotInOrigin.Count == callerRefParts.Count)
                    {
                        // Caller referrs to multiple verses and Origin refers to ones outside of Caller's bridge
                        return new ReferenceError(errCallerInBridgeOriginNotInRange,
                            "||" + callerVerseOutOfRange.ChapterNum.ToString() + settings.ChapterVerseSeparator + ExpectedRef.Verse + "||",
                            errMissingOriginFootnote,
                            "||" + originVRef.ChapterNum.ToString() + settings.ChapterVerseSeparator + originVRef.Verse + "||",
                            MessageId.Ref_CallerInWrongVerseRange,
                            scrLanguage.RightToLeft, state.Offset,
                            match.WholeRef);
                    }
                }

                // Reached for a single caller verse outside the origin, e.g. caller 3:7 with
                // origin 3:4-6, and for bridge cases not caught above.
                return new ReferenceError(errInconsistentRefInOrigin,
                        "||" + callerVerseOutOfRange.ChapterNum.ToString() + settings.ChapterVerseSeparator + ExpectedRef.Verse + "||",
                        "||" + originVRef.ChapterNum.ToString() + settings.ChapterVerseSeparator + originVRef.Verse + "||",
                        MessageId.Ref_CallerInWrongVerseRange, scrLanguage.RightToLeft,
                        state.Offset,
                        match.WholeRef);
            }
            else if (ExpectedRef.HasMultiple) // SpecificRef and CurrentVerse, need to check full refstring including bridge
            {
                // The whole caller reference, bridge included, must equal the origin under the
                // flags shown.
                if (originVRef.CompareTo(ExpectedRef, null, true, false) != 0)
                {
                    return new ReferenceError(errInconsistentRefInOrigin,
                        "||" + ExpectedRef.ChapterNum.ToString() + settings.ChapterVerseSeparator + ExpectedRef.Verse + "||",
                        "||" + originVRef.ChapterNum.ToString() + settings.ChapterVerseSeparator + originVRef.Verse + "||",
                        MessageId.Ref_CallerInWrongVerse, scrLanguage.RightToLeft,
                        state.Offset, match.WholeRef);
                }
            }
            else
            {
            // The origin is reduced by GetExpectedOriginReference; with LastVerseRefInRange,
            // origin 2:3-5 becomes 2:5.
            var verseRef = GetExpectedOriginReference(originVRef);
            var expectedRef = ExpectedRef.Clone();
            // A caller whose first and last verses differ keeps only its first verse under
            // FirstVerseRefInRange and its last verse under any other setting.
            if (expectedRef.AllVerses().First().Verse != expectedRef.AllVerses().Last().Verse)
                expectedRef.Verse = settings.OriginRangeSetting == OriginRangeOption.FirstVerseRefInRange
                    ? expectedRef.AllVerses().First().Verse : expectedRef.AllVerses().Last().Verse;
            // Compared with the flags shown; the message shows the reduced caller against the
            // origin as written.
            if (verseRef.CompareTo(expectedRef, null, false, false) != 0)
            {
                    return new ReferenceError(errInconsistentRefInOrigin,
                        "||" + expectedRef.ChapterNum.ToString() + settings.ChapterVerseSeparator + expectedRef.Verse + "||",
                        "||" + originVRef.ChapterNum.ToString() + settings.ChapterVerseSeparator + originVRef.Verse + "||",
                        MessageId.Ref_CallerInWrongVerse, scrLanguage.RightToLeft,
                        state.Offset, match.WholeRef);
                }
            }
            return null;
        }
    }
}

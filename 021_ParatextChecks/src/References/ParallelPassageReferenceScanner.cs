using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectSettingsAccess;
using PtxUtils;
using SIL.Extensions;
using static Paratext.Checks.ScannedCheckSettingsCache;
using SIL.Scripture;
using static SIL.Scripture.VerseRef;

namespace Paratext.Checks.References
{
    /// <summary>
    /// This class scans for cross-references and notifies any callback found of the <see cref="ReferenceError"/>.
    /// Object is to support styled text and RTF rendering
    /// </summary>
    public class ParallelPassageReferenceScanner : ScriptureRefScanner
    {
        /// <summary>
        /// The capture group keeps the bracketed marker fields in the Split result so their lengths
        /// still count toward offsets.
        /// </summary>
        private static readonly Regex fieldSplit = new Regex(@"(\(\\(?:ior|r|fr|rq|mr|sr)\))", RegexOptions.Compiled);
        private static readonly List<string> referenceMarkers = new List<string>(new[] { "r", "ior", "sr", "mr", "fig", "rq" });
        private static readonly List<string> referenceFields = new List<string>(new[] { @"(\fr)", @"(\r)", @"(\ior)", @"(\sr)", @"(\mr)", @"(\rq)" });

        private readonly string errMissingReference = NetLoc.Localizer.Str("ParallelPassageReferenceScanner_1", "Missing reference");
        private readonly string errMissingFinalParenthesis = NetLoc.Localizer.Str("ParallelPassageReferenceScanner_2", "Missing final parenthesis");
        private readonly string errMissingInitialParenthesis = NetLoc.Localizer.Str("ParallelPassageReferenceScanner_3", "Missing initial parenthesis");
        private readonly string errMissingParentheses = NetLoc.Localizer.Str("ParallelPassageReferenceScanner_4",
            "Parentheses usually surround references in {0} for this project");
        private readonly string errUnexpectedParentheses = NetLoc.Localizer.Str("ParallelPassageReferenceScanner_5",
            "Parentheses usually do not surround references in {0} for this project");

        private HashSet<char> initialPunc;
        private HashSet<char> finalPunc;
        private readonly ScannedCheckSettingsCache cache;

        /// <inheritdoc />
        public ParallelPassageReferenceScanner(ScrText scrText,
            ReferenceRegexHelper regexHelper = null,
            ProjectSettings prevProjectSettings = null, BookNames prevBookNames = null)
            : base(scrText, regexHelper ?? ReferenceRegexHelper.Get(scrText, prevProjectSettings, prevBookNames),
            prevProjectSettings, prevBookNames)
        {
            cache = Get(scrText);
        }

        #region Properties

        /// <summary>
        /// Don't accept a book-only reference as typically supplied by \ior
        /// </summary>
        protected override bool AllowBookOnlyRef => false;

        /// <summary>
        /// Is the supplied marker
        /// </summary>
        protected override bool ExpectFinalPunctuation(string marker)
        {
            // Markers with no cached setting are treated as not requiring final punctuation; both
            // the cache and the base class must agree.
            if (!cache.FinalPuncRequired.TryGetValue(marker, out bool result))
                result = false;

            return result && base.ExpectFinalPunctuation(marker);
        }
        #endregion

        #region Static methods
        /// <summary>
        /// Check if the given marker is in the list referenceMarkers.
        /// </summary>
        /// <param name="marker">The marker to compare</param>
        /// <returns><c>True</c> if the given marker is an element of the referenceMarkers list</returns>
        public static bool IsMarkerScannerCaresAbout(string marker)
        {
            return referenceMarkers.Contains(marker);
        }
        #endregion

        #region Public methods
        /// <inheritdoc />
        public override ReferenceError ValidateRef(string parallelRef, string marker, bool inSidebar)
        {
            // Checked before indexing the first character in CheckParentheses, which would fail on
            // an empty string.
            if (string.IsNullOrEmpty(parallelRef))
                return new ReferenceError(errMissingReference, MessageId.Ref_Missing);

            StartNewReference();

            // Parenthesis conventions are checked before parentheses are stripped, because
            // stripping hides what was there.
            var error = CheckParentheses(parallelRef, marker);
            if (error != null)
                return error;

            parallelRef = RemoveParenthesisFromRef(parallelRef, out int offset, out error);
            if (error != null)
                return error;

            bool refsContinue;
            return ParseReferenceString(parallelRef, offset, true, marker,
                new RefScannerSettings(true, true), true, out refsContinue);
        }

        /// <inheritdoc />
        public override List<VerseRef> GetScrRefListFromRef(string xref, out ReferenceError error)
        {
            StartNewReference();
            var bodyVerses = new List<VerseRef>();
            // Only the first verse of each parsed reference is collected, so a range contributes
            // its start only.
            var scannerSettings = new RefScannerSettings(true, true, (_, refs, _, _, _) => bodyVerses.Add(refs[0]));
            error = HandleParsedRef(xref, 0, scannerSettings);
            // Any error discards the partial list and returns null.
            return error == null ? bodyVerses : null;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Iterates through a string that is assigned to the \ior tag,
        /// parses it and inserts the beginning and ending reference
        /// locations into the <paramref name="references"/> list.
        ///
        /// The goal is to determine if this string is a cross-book reference
        /// spanning a conflicting book setting. For example:
        ///
        /// \r (1 John 5:19-Jn 5:21)
        ///
        /// In this example the word Jn is a valid book in the NT, but in this
        /// case, because there is already a valid book in front of it, the Jn
        /// must refer to a book in the second canon, in this case 3 John.
        ///
        /// This is similar to the cross-book reference case for phrases such as
        /// "chapters 4-5", because both 4 and 5 are numbers, and numbers can only
        /// occur in a cross book reference range as the starting and ending
        /// locations. So this method iterates through such a phrase looking for
        /// any cross-book references.
        ///
        /// <seealso cref="ScriptureRefScanner.HandleParsedRef(string, int, RefScannerSettings)"/>
        /// </summary>
        /// <param name="xref">Cross reference to process</param>
        /// <param name="offset">The offset of the xref string</param>
        /// <param name="scannerSettings">scanner settings</param>
        /// <returns>True if the reference was an OK xref</returns>
        public ReferenceError HandleParsedRef(string xref, int offset, RefScannerSettings scannerSettings)
        {
            var majorSeparatorList = settings.MajorSeparatorList.ToList();

            // offsetAdj accommodates any leading paren field that gets removed and the required offset correction
            int offsetAdj = 0;

            var strs = fieldSplit.Split(xref);
            for (var j = 0; j < strs.Length; j++)
            {
                var field = strs[j];
                // Offsets accumulate over every earlier piece, including the removed marker
                // fields, so positions map back into xref.
                if (j > 0)
                    offsetAdj += strs[j - 1].Length;
                if (String.IsNullOrEmpty(field) || referenceFields.Contains(field))
                    continue;

                var majorRef = RemoveParenthesisFromRef(field, out int fieldOffset, out ReferenceError error);
                if (error != null)
                    return error;
                // Leading whitespace and an opening parenthesis removed from the field shift the
                // start of its references.
                int fieldStart = offset + fieldOffset;

                // Need to iterate through the different refs after splitting based on the major punctuation
                int i = 0;
                var refStrs = majorReferenceDivider.Split(majorRef);
                for (var m = 0; m < refStrs.Length; m++)
                {
                    var scrRef = refStrs[m];
                    if (m > 0)
                        i += refStrs[m - 1].Length;
                    // Pieces that are just a major separator are skipped but their length still
                    // advances i.
                    if (majorSeparatorList.FirstOrDefault(sep => sep.SameIgnoringTypesOfWhitespace(scrRef)) != null)
                        continue;

                    int refStartOffset = fieldStart + offsetAdj + i;
                    var position = (m == 0) ? PositionStatus.First : PositionStatus.NonFinal;
                    var refState = new RefScannerState(scrRef, refStartOffset, position);

                    error = ParseMajorReference(refState, scannerSettings);
                    // With a failure callback, parsing continues to report every bad reference;
                    // without one, the first error is returned.
                    if (error != null && scannerSettings.HandleFailedParse == null)
                        return error;
                }
            }

            return null;
        }

        /// <inheritdoc />
        public override BookNameSource ScannerSource => settings.RSource;

        /// <summary>
        /// Validates the correct use of parentheses around given reference string,
        /// based on how the other references in the project use parentheses.
        /// </summary>
        /// <param name="parallelRef">reference string to be validated</param>
        /// <param name="marker">USFM marker of text</param>
        /// <returns>Reference error if invalid parentheses, <c>null</c> if ok.</returns>
        private ReferenceError CheckParentheses(string parallelRef, string marker)
        {
            if (initialPunc == null || finalPunc == null)
                InitializePunctuation();

            var expectedParens = ExpectedParentheses(marker);
            // Without an established open and close pair for this marker, no parenthesis
            // convention is enforced.
            if (expectedParens == null || expectedParens.Count != 2)
                return null;
            // One parenthesis at either end counts as having parentheses; an unmatched one is
            // reported later by RemoveParenthesisFromRef.
            var hasParens = initialPunc.Contains(parallelRef[0]) || finalPunc.Contains(parallelRef[parallelRef.Length - 1]);
            var rtl = scrLanguage.RightToLeft;

            // A space as the opening character records that the project normally writes this
            // marker without parentheses.
            if (expectedParens[0] != ' ' && !hasParens)
                return new ReferenceError(errMissingParentheses, @"\" + marker, MessageId.Ref_ParensExpected, rtl, 0, parallelRef);
            if (expectedParens[0] == ' ' && hasParens)
                return new ReferenceError(errUnexpectedParentheses, @"\" + marker, MessageId.Ref_ParensNotExpected, rtl, 0, parallelRef);

            return null;
        }

        /// <summary>
        /// Gets the cached usage of parentheses for a marker.
        /// </summary>
        /// <param name="marker">The USFM marker</param>
        /// <returns>List of two characters representing the opening and closing parentheses,
        /// if tests of project standards have found cache-able usage; otherwise <c>null</c>.</returns>
        private List<char> ExpectedParentheses(string marker)
        {
            var expectedParens = new List<char>();
            if (!cache.PunctuationUsage.TryGetValue(marker + "(", out char openChar))
                return null;

            if (!cache.PunctuationUsage.TryGetValue(marker + ")", out char closeChar))
                return null;

            // Both characters must be known, and either both real or both spaces, before a
            // convention is returned.
            if (ParenthesesNotUsed(openChar, closeChar))
                return null;

            expectedParens.Add(openChar);
            expectedParens.Add(closeChar);

            return expectedParens;
        }

        /// <summary>
        /// Determines if the project standards for the given parentheses characters (opening and closing)
        /// indicate that they are not used.
        /// </summary>
        /// <param name="openChar">Opening parenthesis; <c>'\0'</c> = no data, <c>' '</c> = not used</param>
        /// <param name="closeChar">Closing parenthsis; <c>'\0'</c> = no data, <c>' '</c> = not used</param>
        /// <returns><c>true</c> if either or both characters are <c>'\0'</c>, or one is <c>' '</c>,
        /// indicating that their usage is not expected or not established; otherwise <c>false</c></returns>
        private static bool ParenthesesNotUsed(char openChar, char closeChar)
        {
            // '\0' means no usage data was gathered for that character.
            if (openChar == '\0' || closeChar == '\0')
                return true;

            // One side used and the other not is inconsistent, so no convention is taken from it.
            return (openChar == ' ' && closeChar != ' ') || (openChar != ' ' && closeChar == ' ');
        }

        /// <summary>
        /// Removes parentheses around parallelRef, if they are there. Ensures there
        /// is a left all right parentheses.
        /// </summary>
        /// <param name="parallelRef">Actual text with potential paren locations</param>
        /// <param name="offset">Length of parentheses popped off the start</param>
        /// <param name="error">Error description if any</param>
        /// <returns>parallelRef with parens removed</returns>
        private string RemoveParenthesisFromRef(string parallelRef, out int offset, out ReferenceError error)
        {
            offset = 0;
            error = null;

            // Whitespace-only text is returned unchanged with no error, before indexing the first
            // character.
            if (String.IsNullOrWhiteSpace(parallelRef))
                return parallelRef;

            var initialLength = parallelRef.Length;
            parallelRef = parallelRef.TrimStart();
            offset += initialLength - parallelRef.Length;

            if (initialPunc == null || finalPunc == null)
                InitializePunctuation();

            parallelRef = parallelRef.TrimEnd();
            if (initialPunc.Contains(parallelRef[0]))
            {
                if (!finalPunc.Contains(parallelRef[parallelRef.Length - 1]))
                {
                    error = new ReferenceError(errMissingFinalParenthesis, MessageId.Ref_FinalParenMissing, 0, parallelRef);
                    return null;
                }

                // Only one character is removed from each end, so nested or doubled parentheses
                // keep their inner pair.
                parallelRef = parallelRef.Substring(1, parallelRef.Length - 2);
                offset += 1;
            }
            else if (finalPunc.Contains(parallelRef[parallelRef.Length - 1]))
            {
                error = new ReferenceError(errMissingInitialParenthesis, MessageId.Ref_InitialParenMissing, 0, parallelRef);
                return null;
            }

            return parallelRef;
        }

        /// <summary>
        /// Prepares the punctuation characters for validating reference strings.
        /// </summary>
        private void InitializePunctuation()
        {
            initialPunc = new HashSet<char>();
            finalPunc = new HashSet<char>();

            // Round parentheses are always accepted, in addition to any pair the project uses.
            initialPunc.Add('(');
            finalPunc.Add(')');

            // Cache keys are a marker followed by "(" or ")", so dropping the last character gives
            // each marker once.
            var parenMarkers = cache.PunctuationUsage.Keys.Select(m => m.Substring(0, m.Length - 1)).Distinct();
            foreach (var marker in parenMarkers)
            {
                var expectedParens = ExpectedParentheses(marker);
                if (expectedParens != null)
                {
                    initialPunc.Add(expectedParens[0]);
                    finalPunc.Add(expectedParens[1]);
                }
            }
        }
        #endregion
    }
}

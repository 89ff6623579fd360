/*
 * Finds paragraphs, and when switched on footnotes, cross references and figure captions, whose
 * last visible text does not end in sentence-final punctuation, and reports them as inventory
 * items keyed by marker. Initialize turns the project parameters into the marker sets, trim
 * characters and switches that the processors read, so it must run before GetReferencesInternal.
 * GetReferencesInternal walks the book's USFM once and sends each token to one of three
 * ParagraphFinalPunctuationProcessor instances that add to one shared result list. Each processor
 * holds the last text token it saw and checks it when a sentence boundary arrives or the stream
 * ends. Run then reports each result whose key is not among the valid items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.ToolsMenu;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Checking.Checks
{
    /// <summary>
    /// Inventory keys are a paragraph or note marker such as "p", or in advanced mode that marker
    /// plus "_" and the final punctuation character, such as "p_,". The valid and invalid item
    /// lists are stored under the two parameter names returned below.
    /// </summary>
    public class ParagraphFinalPunctuationCheck : ScriptureInventoryBase
    {
        /// <summary>
        /// Paragraph markers left out of both generated default lists (markers to check and markers
        /// starting a new sentence). They are still checked if a user lists them in the parameter
        /// itself.
        /// </summary>
        private static readonly HashSet<string> ignoreMissingFinalPunctuationTags = new HashSet<string>
        {
            "h", "h1", "h2", "h3",
            "toc1", "toc2", "toc3",
            "is", "is1", "is2",
            "imt", "imt1", "imt2", "imt3", "imt4",
            "imte", "imte1", "imte2",
            "iot", "io1", "io2", "io3", "io4", "ior",
            "ili", "ili1", "ili2",
            "ca", "cl", "cp", "cd"
        };
        /// <summary>
        /// Note markers whose contents go to the note processor when the footnote or cross
        /// reference switch is on; they also supply the note keys in the advanced default valid
        /// items.
        /// </summary>
        private static readonly string[] footnoteStartMarkers = { "f", "fe", "ef", "efe" };
        private static readonly string[] crossRefStartMarkers = { "x", "ex" };

        /// <summary>
        /// Parameter keys under which the options below are stored and which Initialize reads back.
        /// </summary>
        public const string sentenceFinalPunctuationParameter = "SentenceFinalPunctuation";
        public const string markersCheckedForFinalPunctuationParameter = "MarkersCheckedForFinalPunctuation";
        public const string markersAlwaysStartingNewSentenceParameter = "MarkersStartingNewSentencesForFinalPunctuation";
        public const string markersSkippedForFinalPunctuationParameter = "MarkersSkippedForFinalPunctuation";
        public const string checkFinalPunctuationInFootnotesParameter = "CheckFinalPunctuationInFootnotes";
        public const string checkFinalPunctuationInCrossRefsParameter = "CheckFinalPunctuationInCrossRefs";
        public const string checkFinalPunctuationInFiguresParameter = "CheckFinalPunctuationInFigures";
        public const string ignoreWhenFollowedByFinalPunctuationParameter = "IgnoreWhenFollowedByFinalPunctuationParameter";
        public const string validParagraphFinalPunctuationItems = "ValidParagraphFinalPunctuationItems";
        public const string invalidParagraphFinalPunctuationItems = "InvalidParagraphFinalPunctuationItems";
        /// <summary>
        /// Always at the start of the new-sentence list; DefaultSentenceEndingMarkers appends
        /// qualifying title paragraphs to it.
        /// </summary>
        private const string defaultSentenceEndingMarkers = "ip p b is is1 is2";
        /// <summary>
        /// ValidFinalPunctuation splits this into single characters; the spaces only separate them.
        /// </summary>
        private const string defaultSentenceFinalPunctuation = ". ! ?";
        /// <summary>
        /// Text in these character styles is skipped, so it never counts as a paragraph's last
        /// text.
        /// </summary>
        private const string defaultMarkersSkipped = "qs";

        /// <summary>
        /// Characters removed from the end of text before its last character is tested: quote
        /// characters, plus closing matched-pair punctuation that is not itself sentence-final.
        /// </summary>
        internal List<char> charsToTrim;
        /// <summary>
        /// Paragraph markers whose final text is checked; only the body processor applies this
        /// filter.
        /// </summary>
        internal HashSet<string> markersToBeChecked;
        /// <summary>
        /// Maps a paragraph marker to the markers that, when they form the next boundary, cancel
        /// the check on it; built from "a/b" pairs.
        /// </summary>
        internal Dictionary<string, List<string>> markerCombos;
        /// <summary>
        /// Markers whose arrival forces a check of the pending text, whatever paragraph it came
        /// from.
        /// </summary>
        internal HashSet<string> markersAlwaysEndingSentences;
        /// <summary>
        /// Character styles whose tokens, markers and text alike, the processors ignore.
        /// </summary>
        internal HashSet<string> markersToBeSkipped;
        /// <summary>
        /// Each switch is set when its parameter starts with "Y".
        /// </summary>
        private bool processFootnotes;
        private bool processCrossRefs;
        private bool processFigures;

        /// <summary>
        /// Built anew on every read, so the markers-to-check and new-sentence defaults reflect the
        /// project stylesheet at that moment.
        /// </summary>
        public override List<CMSOption> InventoryOptions
        {
            get
            {
                List<CMSOption> options = new List<CMSOption>();

                CMSOption option = new CMSOption(sentenceFinalPunctuationParameter,
                    Localizer.Str("Sentence Final Punctuation"),
                    Localizer.Str("List of punctuation that may be used at the end of a sentence, excluding quotation marks."),
                    defaultSentenceFinalPunctuation)
                    {
                        AllowAutoCorrect = true
                    };
                options.Add(option);

                option = new CMSOption(markersCheckedForFinalPunctuationParameter,
                    Localizer.Str("Markers Checked for Final Punctuation"),
                    Localizer.Str("List of markers that should be checked for final punctuation."),
                    DefaultMarkersToCheck(checksDataSource));
                options.Add(option);

                // Each default entry is previous/next; Initialize keeps only entries that split
                // into exactly two parts on '/'.
                option = new CMSOption(ignoreWhenFollowedByFinalPunctuationParameter,
                    Localizer.Str("Marker Sequences to Ignore"),
                    Localizer.Str("When these paragraph markers occur in sequence, only the last marker in the sequence is checked for final punctuation.\r\n\r\nExample marker sequences:\r\nq1/q2 q2/q3 li1/li2 li2/li3\r\n\r\nExplanation:\r\nq1/q2 would never check final punctuation in any q1 in your project where it is followed by q2\r\n\r\nq1/q2 q2/q3 would never check final punctuation in any:\r\n  * q1 followed by q2,\r\n  * q2 followed by q3, or\r\n  * q1 followed by q2, followed by q3."),
                    "q/q q1/q1 q1/q2 q2/q2 q2/q1 q2/q3 q3/q3 q3/q2 q3/q4 q4/q4 /q4/q3 li/li li1/li1 li1/li2 li2/li2 li2/li1 li2/li3 li3/li3 li3/li2 li3/li4 li4/li4 li4/li3 " +
                    "qm/qm qm1/qm1 qm1/qm2 qm2/qm2 qm2/qm1 qm2/qm3 qm3/qm3 qm3/qm2 " +
                    "lim/lim lim1/lim1 lim1/lim2 lim2/lim2 lim2/lim1 lim2/lim3 lim3/lim3 lim3/lim2 lim3/lim4 lim4/lim4 lim4/lim3 " +
                    "iq/iq iq1/iq1 iq1/iq2 iq2/iq2 iq2/iq1 iq2/iq3 iq3/iq3 iq3/iq2 " +
                    "li/li li1/li1 li1/li2 li2/li2 li2/li1");
                options.Add(option);

                option = new CMSOption(markersAlwaysStartingNewSentenceParameter,
                    Localizer.Str("Markers that Start New Sentence"),
                    Localizer.Str("List of markers that always start a new sentence so paragraphs before these should have sentence final punctuation."),
                    DefaultSentenceEndingMarkers(checksDataSource));
                options.Add(option);

                option = new CMSOption(markersSkippedForFinalPunctuationParameter,
                    Localizer.Str("Markers Skipped During Processing"),
                    Localizer.Str("List of character style markers that will be skipped during processing. This is for markers like \\qs that can occur after the end of the sentence."),
                    defaultMarkersSkipped);
                options.Add(option);

                option = new CMSOption(checkFinalPunctuationInFootnotesParameter,
                    Localizer.Str("Check Final Punctuation in Footnotes"),
                    Localizer.Str("'Yes' means that the final punctuation of footnotes should be checked."),
                    "No");
                options.Add(option);

                option = new CMSOption(checkFinalPunctuationInCrossRefsParameter,
                    Localizer.Str("Check Final Punctuation in Cross References"),
                    Localizer.Str("'Yes' means that the final punctuation of cross references should be checked."),
                    "No");
                options.Add(option);

                option = new CMSOption(checkFinalPunctuationInFiguresParameter,
                    Localizer.Str("Check Final Punctuation in Figures"),
                    Localizer.Str("'Yes' means that the final punctuation of figures should be checked."),
                    "No");
                options.Add(option);

                return options;
            }
        }

        protected override string ValidItemsParameterName
        {
            get
            {
                return validParagraphFinalPunctuationItems;
            }
        }

        protected override string InvalidItemsParameterName
        {
            get
            {
                return invalidParagraphFinalPunctuationItems;
            }
        }

        public override IEnumerable<string> AlwaysValidItems
        {
            get
            {
                return Enumerable.Empty<string>();
            }
        }

        public override string InventoryColumnHeader
        {
            get
            {
                return Localizer.Str("Marker");
            }
        }

        public override string CheckName
        {
            get
            {
                return "Markers Missing Final Sentence Punctuation";
            }
        }

        /// <summary>
        /// Figure tokens go only to figureProcessor and note tokens only to noteProcessor, so a
        /// footnote or figure at the end of a paragraph never replaces the paragraph's own last
        /// text. Tokens of notes or figures whose switch is off reach no processor at all.
        /// </summary>
        protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
        {
            List<TextTokenSubstring> result = new List<TextTokenSubstring>();

            // The parser starts at chapter 1, verse 0 of the book with no sink; its State and
            // Token are read after each ProcessToken call.
            ScrStylesheet styleSheet = checksDataSource.ScrText.ScrStylesheet(checksDataSource.BookNum);
            VerseRef bookRef = new VerseRef(checksDataSource.BookNum, 1, 0, checksDataSource.ScrText.Settings.Versification);
            UsfmParser parser = new UsfmParser(styleSheet, checksDataSource.UsfmTokens, bookRef, null);
            // Only the body processor is limited to markersToBeChecked; the note and figure
            // processors check whatever note or figure they receive.
            var bodyProcessor = new ParagraphFinalPunctuationProcessor(this, checksDataSource, true, result);
            var noteProcessor = new ParagraphFinalPunctuationProcessor(this, checksDataSource, false, result);
            var figureProcessor = new ParagraphFinalPunctuationProcessor(this, checksDataSource, false, result);

            // Note markers that are routed to noteProcessor; empty when both switches are off.
            var markers = new List<string>();
            if (processFootnotes)
                markers.AddRange(footnoteStartMarkers);
            if (processCrossRefs)
                markers.AddRange(crossRefStartMarkers);
            // True while inside a checked note. The first token of such a note calls
            // SetTokenValues with the note tag, so its results are keyed by f, x and so on; later
            // tokens go through ProcessToken.
            bool isFootnoteCrossRef = false;
            while (parser.ProcessToken())
            {
                if (parser.State.IsFigure)
                {
                    if (processFigures)
                    {
                        // A fig marker stores the figure tag and verse position; each text token
                        // inside the figure (marker null) is checked at once by EndFigure.
                        if (parser.Token.Marker == "fig")
                            figureProcessor.StartFigure(parser);
                        else if (parser.Token.Marker == null)
                            figureProcessor.EndFigure(parser);
                    }
                }
                else if (parser.State.NoteTag != null)
                {
                    if (markers.Contains(parser.State.NoteTag.Marker))
                    {
                        if (!isFootnoteCrossRef)
                        {
                            isFootnoteCrossRef = true;
                            noteProcessor.SetTokenValues(parser, parser.State.NoteTag);
                        }
                        else
                        {
                            noteProcessor.ProcessToken(parser);
                        }
                    }
                }
                else
                {
                    // The first token outside the note closes it: the note's pending text is
                    // checked before the body processor sees that token.
                    if (isFootnoteCrossRef)
                    {
                        noteProcessor.FinalProcessing();
                        isFootnoteCrossRef = false;
                    }
                    bodyProcessor.ProcessToken(parser);
                }
            }
            // At the end of the book a note still open is flushed first, then the last body text.
            if (isFootnoteCrossRef)
                noteProcessor.FinalProcessing();
            bodyProcessor.FinalProcessing();

            return result;
        }

        public override PtxUtils.Enum<CheckType> Type
        {
            get
            {
                return CheckType.ParagraphFinalPunctuation;
            }
        }

        public override CheckDataFormat NeededFormat
        {
            get
            {
                return CheckDataFormat.TextTokens;
            }
        }

        /// <summary>
        /// Must run before GetReferencesInternal, which reads every field set here. Example: with
        /// the default ". ! ?", a closing matched-pair character such as ')' is added to
        /// charsToTrim, while a closing pair character that is also listed as final punctuation is
        /// kept and can end a sentence.
        /// </summary>
        public override void Initialize(ChecksDataSource source)
        {
            string[] quotes = { source.ScrText.Settings.Quotes.ToString(),
                                source.ScrText.Settings.InnerQuotes.ToString(),
                                source.ScrText.Settings.InnerInnerQuotes.ToString() };

            // Ignore quotes and parens
            List<char> wordFinalPunc = ValidFinalPunctuation(source);
            // Every character of the three quote settings except '|', each once.
            charsToTrim = quotes.SelectMany(qu => qu).Where(c => c != '|').Distinct().ToList();
            MatchedPairsCheck.MatchedPairCategorizer categorizer = new MatchedPairsCheck.MatchedPairCategorizer(source);
            charsToTrim.AddRange(categorizer.ClosingPuncts.Where(closingPunct => !wordFinalPunc.Contains(closingPunct)));

            // In advanced mode an empty valid list is seeded with marker_punctuation items, so
            // paragraphs ending in the configured punctuation are not reported by default.
            if (source.ShowSentenceFinalAdvanced &&
                source.GetParameterValue(ParagraphFinalPunctuationCheck.validParagraphFinalPunctuationItems) == "")
            {
                source.SetParameterValue(ParagraphFinalPunctuationCheck.validParagraphFinalPunctuationItems,
                                            DefaultAdvancedValidItems(source));
            }

            // An empty parameter falls back to the stylesheet-derived default, as do the
            // new-sentence and skipped lists below.
            string markersCheckedForFinalPunctuation = source.GetParameterValue(ParagraphFinalPunctuationCheck.markersCheckedForFinalPunctuationParameter);
            if (string.IsNullOrEmpty(markersCheckedForFinalPunctuation))
                markersCheckedForFinalPunctuation = DefaultMarkersToCheck(source);
            markersToBeChecked = new HashSet<string>(markersCheckedForFinalPunctuation.Split(new char[] { ' ' }));

            // Unlike the other lists this value is not replaced by a default when empty; an empty
            // string yields no pairs.
            string pairsToIgnore = source.GetParameterValue(ParagraphFinalPunctuationCheck.ignoreWhenFollowedByFinalPunctuationParameter);
            markerCombos = new Dictionary<string, List<string>>();
            // Example: "q1/q2 q1/q3 q2/q3" gives q1 → [q2, q3] and q2 → [q3]; entries without
            // exactly one '/' are dropped.
            foreach (string[] markers in pairsToIgnore.Split(new char[] { ' ' }).Select(m => m.Split(new char[] { '/' })).Where(c => c.Length == 2))
            {
                List<string> combos;
                if (!markerCombos.TryGetValue(markers[0], out combos))
                {
                    markerCombos[markers[0]] = combos = new List<string>();
                }
                combos.Add(markers[1]);
            }

            string markersStartingNewSentence = source.GetParameterValue(ParagraphFinalPunctuationCheck.markersAlwaysStartingNewSentenceParameter);
            if (string.IsNullOrEmpty(markersStartingNewSentence))
                markersStartingNewSentence = DefaultSentenceEndingMarkers(source);
            markersAlwaysEndingSentences = new HashSet<string>(markersStartingNewSentence.Split(new char[] { ' ' }));

            string markersSkipped = source.GetParameterValue(ParagraphFinalPunctuationCheck.markersSkippedForFinalPunctuationParameter);
            if (string.IsNullOrEmpty(markersSkipped))
                markersSkipped = defaultMarkersSkipped;
            markersToBeSkipped = new HashSet<string>(markersSkipped.Split(new char[] { ' ' }));

            // Any value starting with a capital "Y", such as "Yes", turns a switch on; the option
            // default "No" leaves it off.
            processFootnotes = source.GetParameterValue(checkFinalPunctuationInFootnotesParameter).StartsWith("Y");
            processCrossRefs = source.GetParameterValue(checkFinalPunctuationInCrossRefsParameter).StartsWith("Y");
            processFigures = source.GetParameterValue(checkFinalPunctuationInFiguresParameter).StartsWith("Y");

            base.Initialize(source);
        }

        /// <summary>
        /// Every result whose key is missing from the valid-items list is reported, keyed by marker
        /// or, in advanced mode, by marker_punctuation. The error is placed at the stored verse
        /// offset plus the substring's offset.
        /// </summary>
        public override void Run(int bookNum, ChecksDataSource source,
            IRecordCheckError recordError)
        {
            string errString = Localizer.Str("Punctuation missing at end of paragraph");

            // Built from the space-separated valid-items parameter; Initialize may have seeded it
            // in advanced mode.
            HashSet<string> validItems = new HashSet<string>();
            foreach (string item in checksDataSource.GetParameterValue(ParagraphFinalPunctuationCheck.validParagraphFinalPunctuationItems).Split(new char[] { ' ' }))
            {
                validItems.Add(item);
            }

            foreach (TextTokenSubstring token in GetReferences(source.TextTokens, ""))
            {
                if (!validItems.Contains(token.InventoryText))
                {
                    ParatextTextToken ptt = (ParatextTextToken)token.Token;
                    recordError.RecordError(ptt.VerseRef, "",
                        ptt.VerseOffset + token.Offset, "#" + errString,
                        Type, MessageId.FinalPuncPara_ParaEndPuncMissing,
                        VerseListItemType.Standard);
                }
            }
        }

        /// <summary>
        /// Each non-space character of the parameter, or of ". ! ?" when it is empty, becomes one
        /// entry, so "!?" counts as two marks and not as a sequence. Example: ". ! ?" gives '.',
        /// '!' and '?'.
        /// </summary>
        public static List<char> ValidFinalPunctuation(ChecksDataSource source)
        {
            string sentenceFinalPunctuation = source.GetParameterValue(ParagraphFinalPunctuationCheck.sentenceFinalPunctuationParameter);
            if (string.IsNullOrEmpty(sentenceFinalPunctuation))
                sentenceFinalPunctuation = defaultSentenceFinalPunctuation;
            return sentenceFinalPunctuation.Where(c => c != ' ')
                .ToList();
        }

        /// <summary>
        /// Reads the stylesheet of book 1, not of the current book. A paragraph style qualifies
        /// when it is scripture or other text, has the paragraph, publishableAsParagraph and
        /// canOwnText flags and is not in the ignore set. Markers are joined with single spaces;
        /// the result is empty if none qualify.
        /// </summary>
        private static string DefaultMarkersToCheck(ChecksDataSource source)
        {
            StringBuilder bldr = new StringBuilder();
            foreach (var tag in source.ScrText.ScrStylesheet(1).Tags)
            {
                if (tag.StyleType == ScrStyleType.Paragraph)
                {
                    if (((tag.TextType == ScrTextType.scriptureText) || (tag.TextType == ScrTextType.otherText))
                        && tag.TextProperties.HasFlag(ScrTextProperties.paragraph)
                        && tag.TextProperties.HasFlag(ScrTextProperties.publishableAsParagraph)
                        && tag.TextProperties.HasFlag(ScrTextProperties.canOwnText)
                        && !ignoreMissingFinalPunctuationTags.Contains(tag.Marker))
                    {
                        if (bldr.Length != 0)
                            bldr.Append(" ");
                        bldr.Append(tag.Marker);
                    }
                }
            }
            return bldr.ToString();
        }

        /// <summary>
        /// Pairs each default marker with each sentence-final character, so markers "p q1" and ".
        /// !" give "p_. p_! q1_. q1_!". Note and figure keys are added only for the switches that
        /// are on.
        /// </summary>
        private static string DefaultAdvancedValidItems(ChecksDataSource source)
        {
            StringBuilder bldr = new StringBuilder();
            List<char> finalPuncts = ValidFinalPunctuation(source);
            foreach (string marker in DefaultMarkersToCheck(source).Split(' '))
            {
                AddItemForMarker(bldr, finalPuncts, marker);
            }
            if (source.GetParameterValue(checkFinalPunctuationInFootnotesParameter).StartsWith("Y"))
            {
                foreach (string footnoteMarker in footnoteStartMarkers)
                {
                    AddItemForMarker(bldr, finalPuncts, footnoteMarker);
                }
            }
            if (source.GetParameterValue(checkFinalPunctuationInCrossRefsParameter).StartsWith("Y"))
            {
                foreach (string crossRefMarker in crossRefStartMarkers)
                {
                    AddItemForMarker(bldr, finalPuncts, crossRefMarker);
                }
            }
            if (source.GetParameterValue(checkFinalPunctuationInFiguresParameter).StartsWith("Y"))
            {
                AddItemForMarker(bldr, finalPuncts, "fig");
            }
            return bldr.ToString();
        }

        /// <summary>
        /// Appends marker_punc for each character, separated by a space from any earlier content.
        /// </summary>
        private static void AddItemForMarker(StringBuilder bldr, List<char> finalPuncts, string marker)
        {
            foreach (char punc in finalPuncts)
            {
                if (bldr.Length != 0)
                    bldr.Append(" ");
                bldr.Append(marker + "_" + punc);
            }
        }

        /// <summary>
        /// Starts from the fixed list and appends title-type paragraph styles that pass the same
        /// flag and exclusion tests as DefaultMarkersToCheck.
        /// </summary>
        private static string DefaultSentenceEndingMarkers(ChecksDataSource source)
        {
            StringBuilder bldr = new StringBuilder(defaultSentenceEndingMarkers);

            foreach (var tag in source.ScrText.ScrStylesheet(1).Tags)
            {
                if (tag.StyleType == ScrStyleType.Paragraph
                    && (tag.TextType == ScrTextType.title)
                    && tag.TextProperties.HasFlag(ScrTextProperties.paragraph)
                    && tag.TextProperties.HasFlag(ScrTextProperties.publishableAsParagraph)
                    && tag.TextProperties.HasFlag(ScrTextProperties.canOwnText)
                    && !ignoreMissingFinalPunctuationTags.Contains(tag.Marker))
                {
                    bldr.Append(" ");
                    bldr.Append(tag.Marker);
                }
            }
            return bldr.ToString();
        }

        public ParagraphFinalPunctuationCheck()
        {
        }
    }

    /// <summary>
    /// One instance serves one stream: body, notes or figures. It remembers the last non-empty
    /// publishable text token with its verse and offset, plus the most recent paragraph tag;
    /// CheckPrevToken turns that pending token into a result when it lacks sentence-final
    /// punctuation.
    /// </summary>
    class ParagraphFinalPunctuationProcessor
    {
        private readonly ParagraphFinalPunctuationCheck check;
        private readonly ChecksDataSource checksDataSource;
        private readonly List<TextTokenSubstring> results;
        /// <summary>
        /// True for body text; only then are results limited to markersToBeChecked.
        /// </summary>
        private readonly bool processingParagraphs;

        private readonly ScrStylesheet styleSheet;
        private readonly CharacterCategorizer charCat;
        private readonly List<char> wordFinalPunc;

        /// <summary>
        /// Pending text to be checked at the next boundary; null when nothing is pending.
        /// </summary>
        private UsfmToken prevToken;
        private VerseRef prevVerse;
        private int prevVerseOffset;
        /// <summary>
        /// Last marker seen of any style; handed to SetTokenValues for text tokens.
        /// </summary>
        private ScrTag prevTag;
        /// <summary>
        /// Last paragraph marker seen, or the note or figure tag; its marker becomes the inventory
        /// key and decides whether the body check applies.
        /// </summary>
        private ScrTag prevParaTag;

        internal ParagraphFinalPunctuationProcessor(ParagraphFinalPunctuationCheck check, ChecksDataSource checksDataSource, bool processingParagraphs, List<TextTokenSubstring> results)
        {
            this.check = check;
            this.checksDataSource = checksDataSource;
            this.results = results;
            this.processingParagraphs = processingParagraphs;

            styleSheet = checksDataSource.ScrText.ScrStylesheet(checksDataSource.BookNum);
            charCat = checksDataSource.ScrText.CharacterCategorizer;
            // Position used if a check happens before any text position has been recorded.
            prevVerse = new VerseRef(checksDataSource.BookNum, 1, 0, checksDataSource.ScrText.Settings.Versification);
            wordFinalPunc = ParagraphFinalPunctuationCheck.ValidFinalPunctuation(checksDataSource);
        }

        /// <summary>
        /// Checks the pending text first if this marker ends a sentence, then updates the tags,
        /// then stores the token as new pending text if it is visible text in a checked paragraph
        /// or note. Because the check runs before prevParaTag is updated, it judges the paragraph
        /// that precedes the boundary marker.
        /// </summary>
        internal void ProcessToken(UsfmParser parser)
        {
            // Tokens inside skipped character styles, qs by default, neither end a sentence nor
            // become pending text, so text in them after the final punctuation does not hide that
            // punctuation.
            if (parser.State.CharTag != null && check.markersToBeSkipped.Contains(parser.State.CharTag.Marker))
                return;

            ScrTag tag = parser.Token.Marker != null ? styleSheet.GetTag(parser.Token.Marker) : null;
            // A boundary is a chapter marker not directly followed by nb, a marker from the
            // new-sentence list, or a d marker after a checked paragraph; nothing happens unless
            // text is pending.
            if (tag != null && prevToken != null &&
                (tag.Marker == "c" && GetTokenMarker(parser.Index + 1) != "nb" ||
                 check.markersAlwaysEndingSentences.Contains(tag.Marker) ||                 // paragraph that always ends sentence
                 (tag.Marker == "d" && check.markersToBeChecked.Contains(prevParaTag.Marker))))    // d can mix up the sentence ending check
                CheckPrevToken(tag);

            if (tag != null)
            {
                prevTag = tag;
                if (tag.StyleType == ScrStyleType.Paragraph)
                    prevParaTag = tag;
            }

            if (tag == null)
            {
                if (IsParaToCheck(parser.State.ParaTag)
                    || parser.State.NoteTag != null)
                {
                    // Text that is empty once whitespace and trailing quotes are trimmed does not
                    // replace the pending token, so a token holding only a closing quote leaves
                    // the text before it to be checked.
                    if (parser.Token.Text != null && !string.IsNullOrEmpty(TrimEndQuotesAndWhitespace(parser.Token.Text)))
                    {
                        SetTokenValues(parser, prevTag);
                    }
                }
            }
        }

        /// <summary>
        /// Looks ahead in the same token list the parser walks; past the end it returns null, so a
        /// chapter marker at the very end still counts as a boundary.
        /// </summary>
        private string GetTokenMarker(int index)
        {
            if (index >= checksDataSource.UsfmTokens.Count)
                return null;
            return checksDataSource.UsfmTokens[index].Marker;
        }

        /// <summary>
        /// Non-publishable text clears the pending token instead of replacing it. For a note start
        /// or a figure the given tag becomes prevParaTag, which keys their results by the note
        /// marker or by fig.
        /// </summary>
        internal void SetTokenValues(UsfmParser parser, ScrTag tag)
        {
            prevToken = parser.State.IsPublishable ? parser.Token : null;
            prevVerse = parser.State.VerseRef.Clone();
            prevVerseOffset = parser.State.VerseOffset;
            if ((parser.State.NoteTag == tag) || parser.State.IsFigure)
            {
                //this is footnote or figure text
                prevParaTag = tag;
            }
        }

        /// <summary>
        /// Flushes the pending token when a note ends or the book ends.
        /// </summary>
        internal void FinalProcessing()
        {
            if (prevToken != null)
                CheckPrevToken();
        }

        internal void StartFigure(UsfmParser parser)
        {
            ScrTag tag = styleSheet.GetTag(parser.Token.Marker);
            SetTokenValues(parser, tag);
        }

        /// <summary>
        /// Called for each text token inside a figure; each one is checked at once, using the verse
        /// position stored by StartFigure.
        /// </summary>
        internal void EndFigure(UsfmParser parser)
        {
            if (parser.Token.Text != null)
            {
                prevToken = parser.Token;
                CheckPrevToken();
            }
        }

        /// <summary>
        /// Nothing is checked when no paragraph tag is known, when body text sits under an
        /// unchecked marker, or when the boundary marker follows prevParaTag in markerCombos. These
        /// early returns leave prevToken set for a later boundary; a completed check clears it.
        /// </summary>
        private void CheckPrevToken(ScrTag currentTag = null)
        {
            if (prevParaTag == null)
                return;
            if (processingParagraphs &&
                !check.markersToBeChecked.Contains(prevParaTag.Marker))
            {
                return;
            }
            // Example: with q1/q2, a pending q1 line followed by a q2 boundary is not checked; if
            // the q2 line then gets text, that text becomes pending instead.
            List<string> markerCombos;
            if (currentTag != null
                && check.markerCombos.TryGetValue(prevParaTag.Marker, out markerCombos)
                && markerCombos.Contains(currentTag.Marker))
            {
                return;
            }
            // Example: if ” is among the quote characters, "Go.” " trims to "Go." and ends in '.',
            // so nothing is added in normal mode. LastOrDefault gives '\0' for empty text, which
            // is skipped.
            string text = prevToken.Text != null ? TrimEndQuotesAndWhitespace(prevToken.Text) : "";
            char lastCh = text.LastOrDefault();
            // In advanced mode each non-empty ending is added, and Run decides through the valid
            // items which endings are acceptable.
            if (lastCh != '\0' && (!wordFinalPunc.Contains(lastCh) || checksDataSource.ShowSentenceFinalAdvanced))
            {
                ParatextTextToken paratextToken = new ParatextTextToken(prevToken.Text,
                                        prevVerse, prevVerseOffset, null, null, null,
                                        TextType.OtherText, false, false, false, false);
                TextTokenSubstring skippedText = new TextTokenSubstring(paratextToken,
                                        text.Length, 0);
                skippedText.InventoryText = prevParaTag.Marker;
                // So a paragraph ending in a comma gives "p_,", while one ending in a letter stays
                // keyed as plain "p".
                if (checksDataSource.ShowSentenceFinalAdvanced && charCat.IsPunctuation(lastCh))
                {
                    // add the last character to the key, so the user can specify a final punctuation only at the end of some paragraphs.
                    skippedText.InventoryText += "_" + lastCh;
                }
                results.Add(skippedText);
            }

            prevToken = null;
        }

        /// <summary>
        /// A paragraph is checked only if its style is a paragraph style listed in
        /// markersToBeChecked; null gives false.
        /// </summary>
        private bool IsParaToCheck(ScrTag paraTag)
        {
            return paraTag != null &&
                paraTag.StyleType == ScrStyleType.Paragraph &&
                check.markersToBeChecked.Contains(paraTag.Marker);
        }

        /// <summary>
        /// Walks back from the end over whitespace and charsToTrim and returns the prefix before
        /// them; input made only of such characters gives an empty string.
        /// </summary>
        private string TrimEndQuotesAndWhitespace(string text)
        {
            int i = text.Length - 1;
            for (; i >= 0 && (char.IsWhiteSpace(text[i]) || check.charsToTrim.Contains(text[i])); i--)
            {
            }
            return text.Substring(0, i + 1);
        }
    }
}

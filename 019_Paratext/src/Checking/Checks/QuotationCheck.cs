/*
 * Scans a book's text tokens for quotation-mark problems, and Run records each found substring
 * that IsValid rejects. GetReferencesInternal sends each kind of text to its own
 * QuotationCheckProcessor (body, section headings, sidebars, footnotes and figures), so open
 * quotes in one stream are never matched against closes in another. A side processor is flushed,
 * with ProcessCurrentResults then FinalizeResult, whenever the token stream moves into a different
 * kind of text, and every processor is flushed at the end. All processors add to one result list
 * unless RecordMainProblemsOnly sends the side processors' findings to a list that is then
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.Data.ProjectSettingsAccess;
using PtxUtils;
using Paratext.ToolsMenu;

namespace Paratext.Checking.Checks
{
    public class QuotationCheck : ScriptureInventoryBase
    {
        /// <summary>
        /// Returned by ValidItemsParameterName and InvalidItemsParameterName below.
        /// </summary>
        private const string validItemsParameter = "ValidQuotationMarks";
        private const string invalidItemsParameter = "InvalidQuotationMarks";

        private CharacterCategorizer characterCategorizer;
        /// <summary>
        /// When true, only mainProcessor adds to the returned list; the heading, sidebar, footnote
        /// and figure processors write into a separate list that nothing reads.
        /// </summary>
        internal bool RecordMainProblemsOnly;
        /// <summary>
        /// When set, it builds mainProcessor in place of the default constructor; unlike that
        /// constructor it is not given desiredKey.
        /// </summary>
        internal Func<ChecksDataSource, CharacterCategorizer, QuotationMarkInfo, List<TextTokenSubstring>, QuotationCheckProcessor> MainQuotationProcessorFactory;

        /// <summary>
        /// A paragraph start with one of these styles skips every token until the next paragraph
        /// start whose style is not in this list.
        /// </summary>
        private readonly string[] ignoredParagraphStyles = { "sr", "mr", "r", "iot", "io", "io1", "io2", "io3", "io4" };

        public override Enum<CheckType> Type => CheckType.Quotation;

        public override CheckDataFormat NeededFormat => CheckDataFormat.TextTokens;

        public override string CheckMarkSettingsKey => "Check_Quotations";

        /// <summary>
        /// Setup counts as complete only if the Quotes parameter has something other than spaces.
        /// </summary>
        public override bool SetupComplete => checksDataSource.GetParameterValue("Quotes").Trim(' ') != "";

        public override string LocalizedSetupCommand => Localizer.Str("'Project > Project settings > Quotation rules'");

        public override void Initialize(ChecksDataSource source)
        {
            base.Initialize(source);
            // Cached so that every processor built in GetReferencesInternal uses the same
            // categorizer.
            characterCategorizer = checksDataSource.CharacterCategorizer;
        }

        public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
        {
            // An empty key collects every reference, because OutputError2 treats "" as matching
            // any inventory text.
            List<TextTokenSubstring> references = GetReferences(source.TextTokens, "");
            foreach (TextTokenSubstring tts in references.Where(tts => !IsValid(tts.InventoryText)))
            {
                // The text reads as the message followed by the inventory text between || marks; a
                // message with MessageId.None is recorded as a Normal item, not an Error.
                recordError.RecordError(tts.Token, tts.Offset, tts.Length, this,
                    tts.Message.Text + ": ||" + tts.InventoryText + "||", tts.Message.Id,
                    tts.Message.Id != MessageId.None ? VerseListItemType.Error : VerseListItemType.Normal);
            }
        }

        public override List<CMSOption> InventoryOptions => null;

        protected override string ValidItemsParameterName => validItemsParameter;

        protected override string InvalidItemsParameterName => invalidItemsParameter;

        public override string CheckName => "Quotation Errors";

        public override string InventoryColumnHeader => Localizer.Str("Quotations");

        protected override List<TextTokenSubstring> GetReferencesInternal(IEnumerable<ITextToken> tokens, string desiredKey)
        {
            var result = new List<TextTokenSubstring>();
            QuotationMarkInfo quotationInfo;
            try
            {
                // Bad quotation settings are rethrown as a missing-settings error carrying the
                // same message.
                quotationInfo = checksDataSource.ScrText.QuotationMarkInfo;
            }
            catch (InvalidQuoteSettingsException e)
            {
                throw new RequiredCheckSettingsMissingException(e.Message);
            }

            QuotationCheckProcessor mainProcessor = MainQuotationProcessorFactory == null
                ? new QuotationCheckProcessor(checksDataSource, characterCategorizer, quotationInfo, desiredKey, result)
                : MainQuotationProcessorFactory(checksDataSource, characterCategorizer, quotationInfo, result);

            // With RecordMainProblemsOnly this is a fresh list that is never returned, so the side
            // processors still run but their findings are lost.
            List<TextTokenSubstring> otherResults = RecordMainProblemsOnly ? new List<TextTokenSubstring>() : result;
            var sectionProcessor = new QuotationCheckProcessor(checksDataSource, characterCategorizer, quotationInfo, desiredKey, otherResults);
            bool inSideBar = false;
            bool inCrossReference = false;
            bool inIgnoredParagraph = false;
            // Verse numbers become markers for the main processor only if some ContinueAt entry
            // ends in "/v"; for example an entry "»/v" turns this on.
            bool verseNumbersContinueQuotes = quotationInfo.ContinueAt.Any(c => c.EndsWith("/v", StringComparison.Ordinal));
            var sideBarProcessor = new QuotationCheckProcessor(checksDataSource, characterCategorizer, quotationInfo, desiredKey, otherResults);
            var footnoteProcessor = new QuotationCheckProcessor(checksDataSource, characterCategorizer, quotationInfo, desiredKey, otherResults);
            var figureProcessor = new QuotationCheckProcessor(checksDataSource, characterCategorizer, quotationInfo, desiredKey, otherResults);

            foreach (ITextToken token in tokens)
            {
                // Only paragraph starts change the flag, so it carries over to every later token
                // of that paragraph.
                if (token.IsParagraphStart)
                    inIgnoredParagraph = ignoredParagraphStyles.Contains(token.StyleName);

                if (inIgnoredParagraph)
                    continue;

                // Figure tokens never reach the branches below, so a figure does not affect the
                // quotes of the body text.
                if (token.StyleName == "fig")
                {
                    // figureProcessor is also flushed here, before it takes the token, so quotes
                    // are balanced within each fig token on its own and not across two fig tokens
                    // in a row.
                    FinalizeNonVerseMarkers(footnoteProcessor, sectionProcessor, figureProcessor);
                    figureProcessor.ProcessToken(token);
                    continue;
                }

                // Note text flushes headings and figures but not footnoteProcessor, so quotes can
                // span several tokens of one note; a new note start flushes the previous note.
                if (token.TextType == TextType.NoteText)
                {
                    FinalizeNonVerseMarkers(null, sectionProcessor, figureProcessor);
                    if (token.IsNoteStart)
                    {
                        footnoteProcessor.ProcessCurrentResults();
                        footnoteProcessor.FinalizeResult();
                        // Tokens of an "x" note are skipped until the next note start, so cross
                        // references are never checked.
                        inCrossReference = token.StyleName == "x";
                    }
                    if (!inCrossReference)
                        footnoteProcessor.ProcessToken(token);
                }

                // Every token must be a ParatextTextToken, or this cast throws
                // InvalidCastException.
                var ptxToken = (ParatextTextToken)token;
                // Only the paragraph-start token of a publishable heading goes to
                // sectionProcessor; mainProcessor gets just a marker token for it, so the heading
                // text never enters the body's quote tracking.
                if (ptxToken.TextType == TextType.Section && ptxToken.IsPublishable && ptxToken.IsParagraphStart)
                {
                    FinalizeNonVerseMarkers(footnoteProcessor, sectionProcessor, figureProcessor);
                    sectionProcessor.ProcessToken(token);
                    mainProcessor.CreateMarkerToken(token);
                }
                else if (token.TextType == TextType.VerseText || token.TextType == TextType.NonVerseText)
                {
                    FinalizeNonVerseMarkers(footnoteProcessor, sectionProcessor, figureProcessor);
                    // Sidebar tokens build up in their own processor, which is flushed once, at
                    // the first body token after the sidebar.
                    if (token.InSideBar)
                    {
                        sideBarProcessor.ProcessToken(token);
                        inSideBar = true;
                    }
                    else
                    {
                        if (inSideBar)
                        {
                            sideBarProcessor.ProcessCurrentResults();
                            sideBarProcessor.FinalizeResult();
                            inSideBar = false;
                        }
                        mainProcessor.ProcessToken(token);
                    }
                }
                else if (ptxToken.TextType == TextType.ChapterNumber)
                {
                    // Chapter numbers always become markers in the main stream; verse numbers only
                    // do when verseNumbersContinueQuotes is set.
                    mainProcessor.CreateMarkerToken(ptxToken);
                }
                else if (token.TextType == TextType.VerseNumber && verseNumbersContinueQuotes)
                {
                    mainProcessor.CreateMarkerToken(ptxToken);
                }
            }

            // Final flush, so quotes still open at the end of the book are reported by each
            // processor.
            FinalizeNonVerseMarkers(footnoteProcessor, sectionProcessor, figureProcessor);
            mainProcessor.ProcessCurrentResults();
            mainProcessor.FinalizeResult();
            sideBarProcessor.ProcessCurrentResults();
            sideBarProcessor.FinalizeResult();
            return result;
        }

        /// <summary>
        /// A null argument leaves that processor untouched; the note branch passes null so a note
        /// in progress is not cut off.
        /// </summary>
        private void FinalizeNonVerseMarkers(QuotationCheckProcessor footnoteProcessor, QuotationCheckProcessor sectionProcessor,
            QuotationCheckProcessor figureProcessor)
        {
            if (footnoteProcessor != null)
            {
                footnoteProcessor.ProcessCurrentResults();
                footnoteProcessor.FinalizeResult();
            }
            if (sectionProcessor != null)
            {
                sectionProcessor.ProcessCurrentResults();
                sectionProcessor.FinalizeResult();
            }
            if (figureProcessor != null)
            {
                figureProcessor.ProcessCurrentResults();
                figureProcessor.FinalizeResult();
            }
        }

        /// <summary>
        /// iterate through the text, keeping track of whether we are in quotation marks or not for the current quotation level at all
        /// times. We track how many paragraph starts (and non-breaking paras like in poetry) ago a level of quote mark started so that
        /// we can have an appropriate tolerance after paragraph breaks while still ensuring there is an open quote to go along with the
        /// close quote we might see.
        /// </summary>
        internal class QuotationCheckProcessor : ProcessQuotationRelatedTokens
        {
            /// <summary>
            /// Holds the last trace tokens seen since the previous error, at most
            /// precedingContextMax, and prints them just before the next error.
            /// </summary>
            private readonly List<QuotationMarkToken> precedingContext = new List<QuotationMarkToken>();
            /// <summary>
            /// Both limits stay 0 unless VerboseQuotes is "Yes", so by default PrintTrace stores
            /// and prints nothing.
            /// </summary>
            private readonly int precedingContextMax;
            private readonly int followingContextMax;
            private int followingContextInd;
            private readonly string desiredKey;
            private readonly List<TextTokenSubstring> result;

            public QuotationCheckProcessor(ChecksDataSource source, CharacterCategorizer characterCategorizer, QuotationMarkInfo categorizer, string desiredKey, List<TextTokenSubstring> result) : base(characterCategorizer, categorizer)
            {
                this.desiredKey = desiredKey;
                this.result = result;
                if (source.GetParameterValue("VerboseQuotes") == "Yes")
                {
                    precedingContextMax = 5;
                    followingContextMax = 5;
                }
                // Starting at the limit means no trace is printed as following context until the
                // first error resets the counter.
                followingContextInd = followingContextMax;
            }

            protected override void PrintTrace(QuotationRelatedToken qmTok, QuoteMessages.ContinuerLevels message)
            {
                PrintTrace(qmTok, new InventoryMessage(QuoteMessages.ContinuerLevel(message), MessageId.None));
            }
            protected override void PrintTrace(QuotationRelatedToken qmTok, QuoteMessages.Msg message)
            {
                PrintTrace(qmTok, QuoteMessages.Text(message));
            }
            /// <summary>
            /// The buffered traces are printed first, then the error itself; the counter reset lets
            /// the next followingContextMax traces print as following context.
            /// </summary>
            protected override void PrintError(QuotationRelatedToken qrTok, InventoryMessage message)
            {
                PrintPrecedingContext();
                qrTok.Tts.Message = message;
                OutputError2(qrTok);
                followingContextInd = 0;
            }

            private void PrintPrecedingContext()
            {
                foreach (QuotationMarkToken qo in precedingContext)
                {
                    OutputError2(qo);
                }
                precedingContext.Clear();
            }

            /// <summary>
            /// Filters by desiredKey; "" accepts every token.
            /// </summary>
            private void OutputError2(QuotationRelatedToken qrTok)
            {
                if (desiredKey == "" || desiredKey == qrTok.Tts.InventoryText)
                {
                    result.Add(qrTok.Tts);
                }
            }

            /// <summary>
            /// A new TextTokenSubstring is built so the trace message does not replace a Message
            /// already set on the token's own substring.
            /// </summary>
            private void PrintTrace(QuotationRelatedToken qmTok, InventoryMessage message)
            {
                var tts = new TextTokenSubstring(qmTok.Tts.Token, qmTok.Tts.Offset, qmTok.Tts.Length);
                tts.Message = message;
                var old = new QuotationMarkToken(tts, quotationCategorizer);
                // With VerboseQuotes on, the up to 5 traces after an error are printed at once;
                // later traces are buffered, and reaching the limit of 5 drops the oldest.
                if (followingContextInd < followingContextMax)
                {
                    OutputError2(old);
                    followingContextInd++;
                    // make sure following context is only used once
                    precedingContext.Clear();
                }
                else if (precedingContextMax > 0)
                {
                    if (precedingContext.Count >= precedingContextMax)
                    {
                        precedingContext.RemoveAt(0);
                    }
                    precedingContext.Add(old);
                }
            }
        }
    }
}

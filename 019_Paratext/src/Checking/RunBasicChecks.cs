using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using PtxUtils;
using NetLoc;
using Paratext.Data.Find;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Checking;
using Paratext.Data.Filters;
using Paratext.SubsystemInterfaces;
using PtxUtils.Progress;
using Paratext.Data.Languages;
using Paratext.Data.StudyBible;
using SIL.Scripture;

namespace Paratext.Checking
{
    /// <summary>
    /// Shared container for data used by standard back-translation checks. Also serves as a
    /// data source for basic checks.
    /// </summary>
    public class ChecksDataSource
    {
        /// <summary></summary>
        protected List<UsfmToken> usfmTokens;

        /// <summary></summary>
        protected List<ParatextTextToken> textTokens;

        /// <summary></summary>
        protected string bookUsfm;

        /// <summary></summary>
        protected readonly ScrText scrText;

        /// <summary></summary>
        protected int bookNum;

        /// <summary>
        /// Create an instance of ChecksData
        /// </summary>
        /// <param name="_ScriptureText">Source of text for back translation and source
        /// of stylesheet styles</param>

        public ChecksDataSource(ScrText _ScriptureText)
        {
            // When the project holds study Bible additions, the wrapped merged text replaces the
            // given one, so every later read, including the ScrText property and the selected
            // passage set, sees the merged content.
            scrText = _ScriptureText;
            if (scrText.Settings.IsStudyBibleAdditions)
                scrText = new MergedStudyBible(scrText);
            SelectedPassageSet = new SelectedPassages(scrText.SettingsScrText.Settings.BooksPresentSet);
        }

        /// <summary></summary>
        public ScrText ScrText => scrText;

        /// <summary></summary>
        public SelectedPassages SelectedPassageSet { get; set; }

        /// <summary></summary>
        public int BookNum => bookNum;

        /// <summary></summary>
        public bool SbaContentOnly { get; set; }

        /// <summary>
        /// Settings under these keys are read as style lists; spaces in them are swapped for
        /// zero-width spaces on read and swapped back on write, so a value survives a get and set
        /// round trip unchanged.
        /// </summary>
        private static readonly List<string> styleParams = new List<string> { "PoeticStyles"
            , "IntroductionOutlineStyles", "ContinueAt"
        };

        /// <summary>
        /// Get the value of the given key. If the specified key has a value that
        /// will be interpreted as a style, spaces are replaced with nbsp.
        /// </summary>
        /// <param name="key">key to get from the settings</param>
        /// <returns>value of given key, nbsp replaces spaces on style keys</returns>
        public string GetParameterValue(string key)
        {
            // Although the summary says nbsp, the replacement character is Chars.zwsp. A missing
            // key yields an empty string, never null.
            return styleParams.Contains(key) ?
                scrText.SettingsScrText.Settings.GetSetting(key, "").Replace(' ', Chars.zwsp) :
                scrText.SettingsScrText.Settings.GetSetting(key, "");
        }

        /// <summary>
        /// Get the value of the given setting.
        /// </summary>
        /// <param name="setting">setting to get</param>
        /// <returns>value of given setting</returns>
        public string GetParameterValue(Setting setting)
        {
            return scrText.SettingsScrText.Settings.GetSetting(setting, "");
        }

        /// <summary>
        /// Set the value of the given key
        /// </summary>
        /// <param name="key">key to set the value</param>
        /// <param name="value">value to store</param>
        public void SetParameterValue(string key, string value)
        {
            // This reverses the swap done in GetParameterValue for style keys. Other keys are
            // stored exactly as given.
            if (styleParams.Contains(key))
                scrText.SettingsScrText.Settings.SetSetting(key, value.Replace(Chars.zwsp, ' '));
            else
                scrText.SettingsScrText.Settings.SetSetting(key, value);
        }

        /// <summary>
        /// Set the value of the given key
        /// </summary>
        /// <param name="setting">setting to store</param>
        /// <param name="value">value to store</param>
        public void SetParameterValue(Setting setting, string value)
        {
            // Routes through the string overload, so a Setting whose name matches a style key gets
            // the same zero-width space handling.
            SetParameterValue(setting.ToString(), value);
        }

        /// <summary>Get character information for this project</summary>
        public LanguageCharacters LanguageCharacters => scrText.SettingsScrText.Language.Characters;

        /// <summary>Get language engine for this project</summary>
        public ScrLanguage LanguageEngine => scrText.SettingsScrText.Language;

        /// <summary>
        /// Gets or sets whether we should show the advanced view of the Basic Quote Checks
        /// or not
        /// </summary>
        public bool ShowCombinations
        {
            get => scrText.SettingsScrText.Settings.GetSetting
                (ChecksDataSource.AdvancedViewParameterName, "") == "True";
            set => scrText.SettingsScrText.Settings.SetSetting
                (ChecksDataSource.AdvancedViewParameterName, value ? "True" : "False");
        }

        /// <summary>
        /// Gets or sets whether we should show the advanced view of the Character Quote Checks
        /// or not
        /// </summary>
        public bool MarkerShowCombinations
        {
            get => scrText.SettingsScrText.Settings.GetSetting
                (ChecksDataSource.MarkersAdvancedViewParameterName, "") == "True";
            set => scrText.SettingsScrText.Settings.SetSetting
            (ChecksDataSource.MarkersAdvancedViewParameterName, value ? "True" : "False");
        }

        /// <summary>
        /// Gets or sets whether we should show the advanced view of the Character Quote Checks
        /// or not
        /// </summary>
        public bool CharacterShowCombinations
        {
            // Unlike the other advanced-view flags, this one defaults to true: only an explicit
            // "False" turns it off, so an empty or missing setting reads as on.
            get => scrText.SettingsScrText.Settings.GetSetting
                (ChecksDataSource.CharacterAdvancedViewParameterName, "") != "False";
            set => scrText.SettingsScrText.Settings.SetSetting
            (ChecksDataSource.CharacterAdvancedViewParameterName, value ? "True" : "False");
        }

        /// <summary>
        /// Gets or sets whether we should show the advanced view of the Sentence-final Punctuation Capitalization Check
        /// or not
        /// </summary>
        public bool ShowSentenceFinalAdvanced
        {
            get => scrText.SettingsScrText.Settings.GetSetting
                (ChecksDataSource.SentenceFinalAdvancedViewParameterName, "") == "True";
            set => scrText.SettingsScrText.Settings.SetSetting
                (ChecksDataSource.SentenceFinalAdvancedViewParameterName, value ? "True" : "False");
        }

        /// <summary></summary>
        public const string AdvancedViewParameterName = "AdvancedView";
        /// <summary></summary>
        public const string CharacterAdvancedViewParameterName = "CharacterAdvancedView";
        /// <summary></summary>
        public const string MarkersAdvancedViewParameterName = "MarkerAdvancedView";
        /// <summary></summary>
        public const string SentenceFinalAdvancedViewParameterName = "SentenceFinalAdvancedView";
        /// <summary></summary>
        public virtual void Save()
        {
            scrText.Save();
        }

        /// <summary>
        /// Returns text based on format needed
        /// </summary>
        /// <param name="bookNum"></param>
        /// <param name="chapterNum"></param>
        /// <param name="neededFormat">format needed for text</param>
        public virtual void GetText(int bookNum, int chapterNum, CheckDataFormat neededFormat)
        {
            // The book number is stored before any fetch, because BookNum and ReportFail read it
            // afterwards.
            this.bookNum = bookNum;
            var joinedText = scrText.GetJoinedText(bookNum);
            var vref = new VerseRef(bookNum, chapterNum, 0, joinedText.Settings.Versification);

            // With SBA-only content, the requested format is ignored and all three caches are
            // refilled from the generated additions USFM. Text tokens starting with a zero-width
            // space are dropped from the result.
            if (scrText.Settings.IsStudyBibleAdditions && SbaContentOnly)
            {
                bookUsfm = GenerateUsfmForSba();
                usfmTokens = UsfmToken.Tokenize(joinedText.ScrStylesheet(bookNum), bookUsfm, false);
                textTokens = joinedText.Parser.GetTextTokens(vref, usfmTokens, false, false)
                    .Where(t => !t.Text.StartsWith(Chars.zwsp)).ToList();
                return;
            }
            
            // Each cache is refreshed only when its flag is requested. Caches that are not
            // requested keep the data from an earlier book, so callers must ask for every format
            // they read.
            if ((neededFormat & CheckDataFormat.BookUsfm) != 0)
            {
                bookUsfm = joinedText.Parser.GetBookUsfm(bookNum);
            }
            // Text tokens are built from the USFM tokens, so asking for TextTokens also refreshes
            // UsfmTokens.
            if ((neededFormat & CheckDataFormat.TextTokens) != 0 ||
                (neededFormat & CheckDataFormat.UsfmTokens) != 0)
            {
                // create usfm tokens list
                // need tree if fetching a verse to get sidebar content
                usfmTokens = joinedText.Parser.GetUsfmTokens(vref, chapterNum > 0, true);
            }
            if ((neededFormat & CheckDataFormat.TextTokens) != 0)
            {
                textTokens = joinedText.Parser.GetTextTokens(vref, usfmTokens, false, false);
            }
        }

        /// <summary>
        /// Return last fetched usfm tokens
        /// </summary>
        public virtual List<UsfmToken> UsfmTokens => usfmTokens;

        /// <summary>
        /// Get last fetched text tokens
        /// </summary>
        public virtual IEnumerable<ITextToken> TextTokens => textTokens;

        /// <summary></summary>
        public string BookUsfm => bookUsfm;

        /// <summary>
        /// Get the categorizer used on text
        /// </summary>
        public CharacterCategorizer CharacterCategorizer => scrText.SettingsScrText.CharacterCategorizer;

        /// <summary>Set parameter values to the default when not already present.</summary>
        /// <param name="CMSOptions">list of parameters with default values</param>
        public void SetDefaultParameterValues(List<Paratext.ToolsMenu.CMSOption> CMSOptions)
        {
            foreach (var option in CMSOptions)
            {
                // Existing non-empty values are never overwritten, and options with no default are
                // skipped.
                if (!String.IsNullOrEmpty(option.DefaultValue) &&
                    scrText.SettingsScrText.Settings.GetSetting(option.Name, "") == "")
                {
                    scrText.SettingsScrText.Settings.SetSetting(option.Name, option.DefaultValue);
                }
            }
        }

        /// <summary>
        /// Debug failure of checking. Only the first failure is reported.
        /// </summary>
        /// <param name="message">message to show to user</param>
        public void ReportFail(string message)
        {
            // The flag is static, so after the first failure, later failures from any instance in
            // the process are silent.
            if (failureAlreadyReported)
                return; // already reported this time around
            failureAlreadyReported = true;
            var joinedText = scrText.GetJoinedText(bookNum);
            var usfm = joinedText.Parser.GetBookUsfm(bookNum);
            System.Diagnostics.Trace.Fail(message + "\r\n" + usfm);
        }

        private static bool failureAlreadyReported;
    
    private string GenerateUsfmForSba()
        {
            var usfmModifier =
                new UsfmModifier(scrText, scrText.StudyBibleOperations
                    .GetSelectedAdditions(attachment => attachment.Attachment.BookNum == bookNum, false))
                    {
                        ApplyDisconnectedItems = true,
                        AddUsfm = true, AddSidebar = true, AddParagraph = true,
                        HideParagraph = true, ReplaceParagraph = true,
                        ForFindReplace = true, ReplaceBaseText = true
                    };
            // Additions are applied on top of the base project's USFM for the current bookNum.
            // GetText must have set bookNum first.
            var baseUsfm = scrText.Settings.TranslationInfo.BaseScrText.Parser.GetBookUsfm(bookNum);
            return usfmModifier.Apply(baseUsfm, bookNum, false);
        }
    }

    /// <summary>
    /// Class to run basic checks and return their results
    /// </summary>
    public class RunBasicChecks : IRecordCheckError
    {
        #region Member variables
        /// <summary>
        /// Cap on results kept per check. One overflow notice is added when the cap is reached; see
        /// RecordError.
        /// </summary>
        private const int maxCheckingResults = 5000;
        private readonly ChecksDataSource checksDataSource;
        private readonly List<ScriptureCheckBase> checksToRun;
        private List<VerseListItem> checkListResults;
        private readonly ScrText scrText;
        private CheckingStatusRecorder recorder;

        /// <summary>Message shown when running a check requires setup</summary>
        public static string setupNeeded;

        static RunBasicChecks()
        {
            Localizer.Default.RegisterAndUpdateLocUpdater(new SimpleLocUpdater(loc =>
            {
                // Placeholder {0} receives the localized check name and {1} the setup command, as
                // filled in by ValidateCheckSetup.
                setupNeeded = Localizer.Str("Results from the {0} check may be " +
                                            "misleading because settings are incomplete.\n\n" +
                                            "You can edit the settings using {1}.");
            }));
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="scrText">ScrText instance</param>
        /// <param name="checksToRun">checks to run</param>
        /// <param name="sbaContentOnly">true if running checks against SBA content only</param>
        public RunBasicChecks(ScrText scrText, List<ScriptureCheckBase> checksToRun, bool sbaContentOnly)
        {
            this.checksToRun = checksToRun;
            checksDataSource = new ChecksDataSource(scrText);
            // Taken from the data source, so this may be the merged study Bible text rather than
            // the one passed in.
            this.scrText = checksDataSource.ScrText;
            checksDataSource.SbaContentOnly = sbaContentOnly;
        }
        #endregion

        internal static VerseListItem OverflowItem
        {
            get
            {
                return new VerseListItem(string.Format("# " + Localizer.Str("Only showing first {0} results"),
                    maxCheckingResults));
            }
        }

        #region Main execution method
        /// <summary>
        /// Run basic checks and show the results on the resulting list window
        /// all at one time.
        /// </summary>
        /// <param name="checksToRun">checks to run</param>
        /// <param name="scrText">text to checks</param>
        /// <param name="booksToCheck">range of Chapters to check</param>
        /// <param name="firstChpater">first chapter to check</param>
        /// <param name="lastChapter">last chapter to check</param>
        /// <param name="owningTextForm">window to pass to set for foundListWindow.OwnerForm</param>
        /// <param name="sbaContentOnly">true if we are only running checks on SBA content</param>
        /// <returns></returns>
        public static bool Run(List<ScriptureCheckBase> checksToRun, ScrText scrText,
            SelectedPassages booksToCheck, int firstChpater, int lastChapter, ITextWindow owningTextForm,
            bool sbaContentOnly)
        {
            // A BookSet is passed to the BookSet overload so that the chapter range is kept. For
            // any other passage set, the chapter range is dropped and -1 is passed instead.
            if (booksToCheck is BookSet bookSet)
                return Run(checksToRun, scrText, bookSet, firstChpater, lastChapter, owningTextForm,
                    sbaContentOnly);

            var runner = new RunBasicChecks(scrText, checksToRun, sbaContentOnly);
            try
            {
                // A cancellation surfaces here as ProgressCancelledException and makes this method
                // return false.
                ProgressUtils.Execute("", CancelModes.NoButtonOrBar,
                    () => runner.ReportCheckResults(owningTextForm, booksToCheck, -1, -1),
                    false);
                return true;
            }
            catch (ProgressCancelledException)
            {
                // User cancelled, so do not clean up. User might currently be running
                // another scripture checking task.
                return false;
            }
        }

        /// <summary>
        /// Run basic checks and show the results on the resulting list window
        /// all at one time.
        /// </summary>
        /// <param name="checksToRun">checks to run</param>
        /// <param name="scrText">text to checks</param>
        /// <param name="booksToCheck">books to Check</param>
        /// <param name="owningTextForm">window to pass to set for foundListWindow.OwnerForm</param>
        /// <param name="sbaContentOnly">true if we are only running checks on SBA content</param>
        public static void Run(List<ScriptureCheckBase> checksToRun, ScrText scrText,
            BookSet booksToCheck, ITextWindow owningTextForm, bool sbaContentOnly)
        {
            Run(checksToRun, scrText, booksToCheck, -1, -1, owningTextForm, sbaContentOnly);
        }

        /// <summary>
        /// Run basic checks and show the results on the resulting list window
        /// all at one time.
        /// </summary>
        /// <param name="checksToRun">checks to run</param>
        /// <param name="scrText">text to checks</param>
        /// <param name="booksToCheck">range of Chapters to check</param>
        /// <param name="firstChpater">first chapter to check</param>
        /// <param name="lastChapter">last chapter to check</param>
        /// <param name="owningTextForm">window to pass to set for foundListWindow.OwnerForm</param>
        /// <param name="sbaContentOnly">true if we are only running checks on SBA content</param>
        /// <returns></returns>
        public static bool Run(List<ScriptureCheckBase> checksToRun, ScrText scrText,
            BookSet booksToCheck, int firstChpater, int lastChapter, ITextWindow owningTextForm,
            bool sbaContentOnly)
        {
            var runner = new RunBasicChecks(scrText, checksToRun, sbaContentOnly);

            try
            {
                ProgressUtils.Execute("",
                    CancelModes.NoButtonOrBar, () => runner.ReportCheckResults(owningTextForm,
                        new SelectedPassages(booksToCheck), firstChpater, lastChapter),
                    false);
                return true;
            }
            catch (ProgressCancelledException)
            {
                // User cancelled, so do not clean up. User might currently be running
                // another scripture checking task.
                return false;
            }
        }

        /// <summary>
        /// Run a single check against the given version history
        /// </summary>
        /// <param name="check">Check to run</param>
        /// <param name="cds">Check data source</param>
        /// <param name="firstChapter">first chapter to check</param>
        /// <param name="lastChapter">last chapter to check</param>
        /// <param name="setupComplete">true if the verse list is complete, false if it is incomplete</param>
        /// <returns>verse list of results</returns>
        public List<VerseListItem> RunSingleCheck(ScriptureCheckBase check,
            ChecksDataSource cds, int firstChapter, int lastChapter, out bool setupComplete)
        {
            // This replaces the list that RecordError appends to, so results from an earlier check
            // run are not carried into this one.
            checkListResults = new List<VerseListItem>();
            try
            {
                check.Run(cds.BookNum, cds, this);
                if (firstChapter != -1 && lastChapter != -1)
                {
                    KeepErrorsInRange(checkListResults, firstChapter, lastChapter);
                }
            }
            catch (RequiredCheckSettingsMissingException e)
            {
                // A settings-missing message is added only once, even when the same exception
                // repeats.
                if(!checkListResults.Exists(vli=>vli.Message.EndsWith(e.Message, StringComparison.Ordinal)))
                    checkListResults.Add(new VerseListItem(e.Message));
            }
            // setupComplete is computed even when the check threw, so callers can tell incomplete
            // settings apart from an empty result.
            setupComplete = string.IsNullOrEmpty(ValidateCheckSetup(check, cds));
            return checkListResults;
        }
        /// <summary>
        /// Setup and prepare everything for Running a check, reset it, and use it over and over
        /// for differnt chapters
        /// </summary>
        /// <param name="saveResults">whether to save results to file</param>
        /// <param name="cds">new checks data source or null to use created one</param>
        /// <param name="clearParserCache">true to clear the parser cache</param>
        public void Initialize(bool saveResults, ChecksDataSource cds = null, bool clearParserCache = true)
        {
            if (clearParserCache)
                scrText.Parser.ClearCaches();
            // Resource projects never record checking status, regardless of saveResults.
            recorder = saveResults && !scrText.IsResourceProject ?
                new CheckingStatusRecorder(scrText) : null;

            foreach (var check in checksToRun)
            {
                // Every check is initialized against the same data source. When cds is null, the
                // one created in the constructor is used.
                check.Initialize(cds ?? checksDataSource);
            }
        }
        #endregion

        #region IRecordCheckError implementation
        /// <summary>
        /// Record a check error.
        /// </summary>
        /// <param name="_tok">Text token (from Paratext) that is the choke point of the problem.</param>
        /// <param name="offset">offset of the text to highlight</param>
        /// <param name="length">length of text to highlight</param>
        /// <param name="check">check that that found the error</param>
        /// <param name="message">message to store along with item</param>
        /// <param name="messageId">message ID</param>
        /// <param name="type">type of result</param>
        public void RecordError(ITextToken _tok, int offset, int length, ScriptureCheckBase check,
            string message, Enum<MessageId> messageId, VerseListItemType type = VerseListItemType.Error)
        {
            var tok = (ParatextTextToken)_tok;
            string text = "";
            int selectionStart = 0;
            if (tok.Text != null)
            {
                // Offset and length are relative to the token text, and the stored selection start
                // is shifted by the token's verse offset. When the token has no text, the text is
                // empty and the start is 0.
                text = tok.Text.Substring(offset, length);
                selectionStart = tok.VerseOffset + offset;
            }
            RecordError(tok.VerseRef, text, selectionStart,
                message, check.Type, messageId, type);
        }

        /// <summary>
        /// Record a check error. The decision was made, that check results need
        /// their own data object instead of sharing <see cref="ParatextTextToken"/>.
        /// </summary>
        /// <param name="vref">Verse reference.</param>
        /// <param name="text">Text selected in editor.</param>
        /// <param name="selectionStart">Offset of the text to highlight in verse.</param>
        /// <param name="message">Message to store along with item.</param>
        /// <param name="checkType">Type of the check that that found the error.</param>
        /// <param name="messageId">Message ID</param>
        /// <param name="type">Type of result.</param>
        public void RecordError(VerseRef vref, string text, int selectionStart, string message, Enum<CheckType> checkType,
            Enum<MessageId> messageId, VerseListItemType type = VerseListItemType.Error)
        {
            // The list is allowed to grow to exactly maxCheckingResults + 1, so the Count check
            // adds the overflow item only once. For example, the 5001st error adds the notice and
            // every later error is dropped.
            if (checkListResults.Count >= maxCheckingResults)
            {
                // report the too many results issue once then forget about it
                if (checkListResults.Count == maxCheckingResults)
                    checkListResults.Add(OverflowItem);
                return;
            }
            VerseListItem item;
            if (!vref.IsDefault)
            {
                // The verse ref is cloned so the stored selection does not change if the caller
                // reuses or mutates vref.
                ScriptureSelection sel = new ScriptureSelection(vref.Clone(), text, selectionStart);
                item = new VerseListItem(sel, message, messageId, type);
            }
            else
            {
                // This should only happen once or twice per check
                // Don't want to add an extra field to every single error
                // But forcing a verse ref seems problematic also
                checksDataSource.ReportFail("Check could not determine Verse reference - ask Robin to determine why check failed");
                item = new VerseListItem(null, message, messageId, type);
            }
            checkListResults.Add(item);
        }
        #endregion

        #region Run private method
        private List<VerseListItem> Run(SelectedPassages booksToCheck, int firstChapter,
            int lastChapter, out bool atLeastOneCheckSetup)
        {
            Dictionary<ScriptureCheckBase, List<VerseListItem>> results =
                new Dictionary<ScriptureCheckBase, List<VerseListItem>>();

            // The formats needed by all checks are OR-ed together so each book's text is fetched
            // once for every check.
            CheckDataFormat textFormat = new CheckDataFormat();

            // setup temporary check data structures and check-data-source formats.
            foreach (var check in checksToRun)
            {
                results[check] = new List<VerseListItem>();
                textFormat |= check.NeededFormat;
            }
            List<VerseListItem> checkErrors = new List<VerseListItem>();
            // The progress total counts book-and-check pairs. For example, 3 books and 4 checks
            // give 12 steps, and each inner iteration adds one.
            using (IProgressSession progress = Progress.Mgr.StartTask(0, booksToCheck.Count * checksToRun.Count, Localizer.Str("Running Basic Checks")))
            {
                // Run each of the checks for each chapter
                foreach (var bookNum in booksToCheck.BooksWithSelection)
                {
                    if (progress.Cancelled)
                        break;
                    // Chapter 0 fetches the whole book, and chapter filtering happens afterwards
                    // in KeepErrorsInRange.
                    checksDataSource.GetText(bookNum, 0, textFormat);
                    foreach (var check in checksToRun)
                    {
                        Progress.Mgr.EndProgressIfCancelled();
                        // Pointing the shared list at this check's bucket makes RecordError
                        // accumulate results per check across all books.
                        checkListResults = results[check];
                        try
                        {
                            check.Run(bookNum, checksDataSource, this);
                            if (firstChapter != -1 && lastChapter != -1)
                            {
                                // Results are filtered after each book, so earlier books in the
                                // same bucket are filtered again. This has no extra effect,
                                // because the filter gives the same outcome each time.
                                KeepErrorsInRange(checkListResults, firstChapter, lastChapter);
                            }
                            if (recorder != null)
                                recorder.RecordOneCheck(checkListResults, bookNum, check.Type);
                        }
                        catch (RequiredCheckSettingsMissingException e)
                        {
                            // Settings-missing messages go into the combined list, de-duplicated
                            // across books and checks.
                            if(!checkErrors.Exists(vli=>vli.Message.EndsWith(e.Message, StringComparison.Ordinal)))
                                checkErrors.Add(new VerseListItem(e.Message));
                        }
                        progress.Incr(1);
                    }
                }
                if (recorder != null)
                    CheckingStatuses.Get(scrText).Save();
                // add setup incomplete errors first
                atLeastOneCheckSetup = false;
                foreach (var check in checksToRun)
                {
                    // For each check, any setup warning is placed ahead of that check's results.
                    // The final Sort may reorder them.
                    string msg = ValidateCheckSetup(check, checksDataSource);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        checkErrors.Add(new VerseListItem(msg));
                    }
                    else
                    {
                        atLeastOneCheckSetup = true;
                    }
                    checkErrors.AddRange(results[check]);
                }
            }

            return checkErrors;
        }

        private static void KeepErrorsInRange(List<VerseListItem> errorList,
            int firstChapter, int lastChapter)
        {
            errorList.RemoveAll(item =>
            {
                // Items with no verse reference, such as message-only entries, are removed as
                // well.
                return !(item.VerseReference.HasValue &&
                       (item.VerseReference.Value.ChapterNum >= firstChapter &&
                        item.VerseReference.Value.ChapterNum <= lastChapter));
            });
        }

        private static string ValidateCheckSetup(ScriptureCheckBase check, ChecksDataSource cds)
        {
            return check.SetupComplete ? null
                : string.Format(setupNeeded, check.GetLocalizedCheckName(cds), check.LocalizedSetupCommand);
        }
        #endregion

        #region ReportCheckResults private method
        /// <summary>
        /// Do all of the text data preparation, run the checks and report their results in one method
        /// </summary>
        /// <param name="textForm"></param>
        /// <param name="booksToCheck">range of Chapters to check</param>
        /// <param name="firstChapter">first chapter to check</param>
        /// <param name="lastChapter">last chapter to check</param>
        private void ReportCheckResults(ITextWindow textForm, SelectedPassages booksToCheck, int firstChapter, int lastChapter)
        {
            Initialize(true);
            bool setupOneItem;
            var checkErrors = Run(booksToCheck, firstChapter, lastChapter, out setupOneItem);

            // Run never returns null here.
            if (checkErrors == null)
                return;

            // For partial books, results are narrowed to the selected passages. Items without a
            // verse reference are kept.
            if (booksToCheck.HasPartialBooks)
            {
                var passageFilter = booksToCheck.PassageFilter;
                checkErrors.RemoveAll(e =>
                    e.VerseReference != null && !passageFilter.Accept(e.VerseReference.Value));
            }

            if (checkErrors.Count == 0)
            {
                var item = new VerseListItem("# " + Localizer.Str("No errors found."));
                checkErrors.Add(item);
            }

            // Sorting happens off the UI thread, before the list is handed to the window.
            checkErrors.Sort();

            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                // If the main form is already gone when this runs, the results are discarded.
                if (MainForm.Current == null)
                    return;
                string label = CreateCheckSettingsLabel(booksToCheck, firstChapter, lastChapter);
                var list = MainForm.Current.Windows.FindOrCreateListWindow(true);
                list.LoadCheckResults(new BasicCheckVerseListHandler(this, label,
                    booksToCheck, firstChapter, lastChapter), checkErrors, textForm);
            });
        }

        private sealed class BasicCheckVerseListHandler : DefaultVerseListHandler
        {
            private readonly RunBasicChecks basicChecks;
            private readonly SelectedPassages booksToCheck;
            private readonly int firstChapter;
            private readonly int lastChapter;

            public BasicCheckVerseListHandler(RunBasicChecks checks, string headerText,
                SelectedPassages bookSet, int first, int last)
                : base(headerText, VerseListType.BasicChecksResult)
            {
                basicChecks = checks;
                booksToCheck = bookSet;
                firstChapter = first;
                lastChapter = last;
            }

            public override bool SupportsReload => true;

            public override void ReloadList(object owningForm)
            {
                // Reloading reruns the whole pipeline, including Initialize and status recording.
                // The owning form is expected to be a TextForm, and the cast throws otherwise.
                basicChecks.ReportCheckResults((TextForm) owningForm, booksToCheck, firstChapter, lastChapter);
            }
        }

        private string CreateCheckSettingsLabel(SelectedPassages booksToCheck, int firstChapter, int lastChapter)
        {
            StringBuilder label = new StringBuilder();
            label.Append(GetBookString(booksToCheck, firstChapter, lastChapter));
            // Despite its name, this flag becomes true after the first name is written, so it
            // controls when to add a comma separator.
            bool first = false;
            label.Append("; Checks run: ");
            // Only checks whose setup is complete are listed in the label.
            foreach (var check in checksToRun.Where(c=>c.SetupComplete))
            {
                if (first)
                    label.Append(", ");
                label.Append(check.GetLocalizedCheckName(checksDataSource));
                first = true;
            }
            return label.ToString();
        }

        private string GetBookString(SelectedPassages booksToCheck, int firstChapter,
            int lastChapter)
        {
            if (booksToCheck is BookSet bookSet)
            {
                int bookNum = bookSet.FirstSelectedBookNum;
                var bookString = booksToCheck.Count == 1 ? CanonX.BookNumberToName(bookNum)
                    : BookSetX.Summary(bookSet, scrText.Settings.BooksPresentSet);

                // A chapter range is shown only when exactly one book is checked and both chapter
                // bounds are set.
                if (bookSet.Count == 1 && firstChapter != -1 && lastChapter != -1)
                {
                    return bookString + " " + firstChapter + "-" + lastChapter;
                }
                return bookString;
            }
            return booksToCheck.Summary(null);
        }
        #endregion
    }

    /// <summary>
    /// Normalized identifier for a verse segment.  This is used to create the list of segments that
    /// can be referenced in the chapter & verse list.
    /// </summary>
    public sealed class VerseSegment
    {
        private readonly int verseNum;
        private readonly int segmentNum;
        private readonly string[] segmentCallers;

        /// <summary>
        /// Create a new VerseSegment based on a verse reference
        /// </summary>
        /// <param name="verseRef">reference to parse the segment from</param>
        /// <param name="segmentCallers">list of segments callers (on the book, not chapter, not verse)</param>
        public VerseSegment(VerseRef verseRef, string[] segmentCallers)
        {
            this.segmentCallers = verseRef.GetSegments(segmentCallers);
            string curSegment = verseRef.Segment();
            verseNum = verseRef.VerseNum;
            // IndexOf returns -1 when the segment is not listed, which gives 0 and means no
            // segment. For example, with segment callers {"a","b"}, segment "b" gives SegmentNum
            // 2.
            segmentNum = Array.IndexOf(this.segmentCallers, curSegment) + 1;
        }

        /// <summary>number of verse based on reference</summary>
        public int VerseNum => verseNum;

        /// <summary>number of segment - calculated based on segment list in the source
        /// verse reference</summary>
        public int SegmentNum => segmentNum;

        /// <summary>segment value itself</summary>
        public string SegmentValue => segmentNum != 0 ? segmentCallers[segmentNum - 1] : "";

        /// <summary>Create a string representation of the verse segment</summary>
        public override string ToString()
        {
            // For example, verse 3 with segment "b" produces "3b", and with no segment it produces
            // "3".
            return verseNum.ToString() + SegmentValue;
        }
    }
}

/*
 * Runs a list of scripture checks over selected books and merges what they report into one sorted
 * list of verse list items. A static Run overload builds a runner, then ReportCheckResults calls
 * Initialize and the private Run inside a progress task; a cancelled task makes Run return null.
 * The private Run points checkListResults at a separate list for each check before that check
 * runs, so the RecordError callbacks fill that check's list. Settings messages and per-check
 * errors are then combined, filtered to the selected passages and sorted.
 */
using System;
using System.Collections.Generic;
using PtxUtils;
using PtxUtils.Progress;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Filters;
using Paratext.Data.Find;
using SIL.Scripture;

namespace Paratext.Checks
{
    #region RunBasicChecks

    /// <summary>
    /// Runs a series of checks on scripture.  All data which needs to be precalculated is done exactly once.  
    /// Thread safe and abortable.
    /// </summary>
    public class RunBasicChecks : IRecordCheckError
    {
        #region Data members

        /// <summary>
        /// Cap applied to each list that RecordError fills. In the private Run each check has its
        /// own list, so each check may report up to this many errors before the overflow marker is
        /// added.
        /// </summary>
        private const int maxCheckingResults = 5000;
        /// <summary>
        /// Format arguments are {0} the localized check name and {1} the check's setup command,
        /// filled in by ValidateCheckSetup.
        /// </summary>
        public static readonly string setupNeeded = NetLoc.Localizer.Str("RunBasicChecks_1",
            "Results from the {0} check may be misleading because settings are incomplete." +
            "\n\nYou can edit the settings using {1}.");

        private readonly ChecksDataSource checksDataSource;
        private readonly List<ScriptureCheckBase> checksToRun;
        /// <summary>
        /// The list RecordError currently writes to. RunSingleCheck and the private Run reassign it
        /// before each check runs.
        /// </summary>
        private List<VerseListItem> checkListResults;
        private readonly ScrText scrText;

        /// <summary>
        /// Null when results are not saved or the project is a resource project; the private Run
        /// then skips recording and saving checking statuses.
        /// </summary>
        private CheckingStatusRecorder recorder;

        #endregion

        #region OverflowItem
        /// <summary>
        /// Builds a new item on every access, carrying the "# " prefix also used for the "No errors
        /// found" item.
        /// </summary>
        internal static VerseListItem OverflowItem =>
            new VerseListItem("# " + string.Format(
                NetLoc.Localizer.Str("RunBasicChecks_2", "Only showing first {0} results"), maxCheckingResults));
        #endregion

        #region Run() methods
        /// <summary>
        /// Takes a passage selection that may cover partial books. Chapter limits are only honoured
        /// on the BookSet path; the selection path always passes -1, -1.
        /// </summary>
        public static List<VerseListItem> Run(List<ScriptureCheckBase> checksToRun, ScrText scrText, 
            SelectedPassages booksToCheck, int firstChapter, int lastChapter, bool sbaContentOnly)
        {
            // When the selection converts to a non-null BookSet, the work goes to the BookSet
            // overload, which applies the chapter limits.
            BookSet fixedBooks = (BookSet)booksToCheck;
            if (fixedBooks != null)
                return Run(checksToRun, scrText, fixedBooks, firstChapter, lastChapter, sbaContentOnly);

            // A new runner is built for each call, so no checking state carries over between
            // calls.
            RunBasicChecks runner = new RunBasicChecks(scrText, checksToRun, sbaContentOnly);
            try
            {
                List<VerseListItem> results = null;
                // ReportCheckResults runs inside the progress task and sets the captured results.
                // A ProgressCancelledException is caught below and turned into a null result.
                ProgressUtils.Execute("", CancelModes.Stop,
                                      () =>
                                      {
                                          Progress.Mgr.Reset();
                                          results = runner.ReportCheckResults(booksToCheck, -1, -1);
                                      });
                return results;
            }
            catch (ProgressCancelledException)
            {
                return null;
            }
        }

        /// <summary>
        /// Convenience overload with no chapter limits; -1, -1 disables the chapter filtering.
        /// </summary>
        public static List<VerseListItem> Run(List<ScriptureCheckBase> checksToRun, ScrText scrText, 
            BookSet booksToCheck, bool sbaContentOnly)
        {
            return Run(checksToRun, scrText, booksToCheck, -1, -1, sbaContentOnly);
        }

        /// <summary>
        /// Wraps the BookSet in a SelectedPassages and passes the chapter limits through, so
        /// KeepErrorsInRange is applied per check.
        /// </summary>
        public static List<VerseListItem> Run(List<ScriptureCheckBase> checksToRun, ScrText scrText, 
            BookSet booksToCheck, int firstChapter, int lastChapter, bool sbaContentOnly)
        {
            RunBasicChecks runner = new RunBasicChecks(scrText, checksToRun, sbaContentOnly);
            try
            {
                List<VerseListItem> results = null;
                ProgressUtils.Execute("", CancelModes.Stop,
                                      () =>
                                      {
                                          Progress.Mgr.Reset();
                                          results = runner.ReportCheckResults(
                                              new SelectedPassages(booksToCheck), firstChapter, lastChapter);
                                      });
                return results;
            }
            catch (ProgressCancelledException)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs one check on the book held by cds, outside any progress task and without calling
        /// Initialize. It reports whether that check's setup is complete.
        /// </summary>
        public List<VerseListItem> RunSingleCheck(ScriptureCheckBase check, ChecksDataSource cds,
										  int firstChapter, int lastChapter, out bool setupComplete)
        {
            List<VerseListItem> results = new List<VerseListItem>();
            // Points RecordError at the local list, so everything the check records goes into the
            // returned results.
            checkListResults = results;
            try
            {
                check.Run(cds.BookNum, cds, this);
                if (firstChapter != -1 && lastChapter != -1)
                    KeepErrorsInRange(results, firstChapter, lastChapter);
            }
            catch (RequiredCheckSettingsMissingException e)
            {
                // The settings message is added only if no existing item's message already ends
                // with it, so one message never appears twice.
                if (!results.Exists(vli => vli.Message.EndsWith(e.Message, StringComparison.Ordinal)))
                    results.Add(new VerseListItem(e.Message));
            }

            // ValidateCheckSetup returns null or empty only when the check reports SetupComplete.
            setupComplete = string.IsNullOrEmpty(ValidateCheckSetup(check, cds));

            return results;
        }
        #endregion

        /// <summary>
        /// Owns one ChecksDataSource, which every check uses unless Initialize is given another
        /// source. The project is read back from that source.
        /// </summary>
        public RunBasicChecks(ScrText scrText, List<ScriptureCheckBase> checksToRun, bool sbaContentOnly)
        {
            this.checksToRun = checksToRun;
            checksDataSource = new ChecksDataSource(scrText);
            this.scrText = checksDataSource.ScrText;
            checksDataSource.SbaContentOnly = sbaContentOnly;
        }

        #region Private methods
        /// <summary>
        /// Also removes items with no verse reference, including the overflow marker. Example: with
        /// chapters 3 to 5, an item in chapter 2 or chapter 6 is dropped, and one in chapter 4
        /// stays.
        /// </summary>
        private static void KeepErrorsInRange(List<VerseListItem> errorList, int firstChapter, int lastChapter)
        {
            errorList.RemoveAll(item => !item.VerseReference.HasValue ||
                                        item.VerseReference.Value.ChapterNum < firstChapter ||
                                        item.VerseReference.Value.ChapterNum > lastChapter);
        }
        #endregion

        
        #region IRecordCheckError Members
        /// <summary>
        /// Must run before the checks do. It optionally clears the parser caches, creates or clears
        /// the status recorder, and initializes each check with cds or the runner's own data
        /// source.
        /// </summary>
        public void Initialize(bool saveResults, ChecksDataSource cds = null, bool clearParserCache = true)
        {
            if (clearParserCache)
                scrText.Parser.ClearCaches();

            // A runner initialized with saveResults false sets recorder to null, so a previous
            // recorder is dropped.
            recorder = (saveResults && !scrText.IsResourceProject ? new CheckingStatusRecorder(scrText) : null);

            foreach (ScriptureCheckBase check in checksToRun)
                check.Initialize(cds ?? checksDataSource);
        }

        /// <summary>
        /// Turns a token-relative error into a verse-relative one. When the token has no text, the
        /// error gets empty text and selection start 0.
        /// </summary>
        public void RecordError(ITextToken _tok, int offset, int length, Enum<CheckType> checkType, string message,
								Enum<MessageId> messageId, VerseListItemType type = VerseListItemType.Normal)
        {
            ParatextTextToken tok = (ParatextTextToken)_tok;
            string text = "";
            int selectionStart = 0;
            if (tok.Text != null)
            {
                // The length is clamped to the token's end. Example: with text "abcdef", offset 4
                // and length 10, the selection is "ef". selectionStart is offset plus the token's
                // offset within the verse.
                text = tok.Text.Substring(offset, Math.Min(length, tok.Text.Length - offset));
                selectionStart = tok.VerseOffset + offset;
            }

            RecordError(tok.VerseRef, text, selectionStart, message, checkType, messageId, type);
        }

        /// <summary>
        /// Appends to checkListResults, which must be set first by RunSingleCheck or the private
        /// Run.
        /// </summary>
        public void RecordError(VerseRef vref, string text, int selectionStart, string message,
                                Enum<CheckType> checkType, Enum<MessageId> messageId,
                                VerseListItemType type = VerseListItemType.Normal)
        {
            // At exactly the cap the overflow item is added, taking the count past the cap. Every
            // later call sees a count above the cap and records nothing.
            if (checkListResults.Count >= maxCheckingResults)
            {
                if (checkListResults.Count == maxCheckingResults)
                    checkListResults.Add(OverflowItem);
                return;
            }

            VerseListItem error;
            // A default reference has no location, so the item gets a null selection and a failure
            // is reported through the data source.
            if (!vref.IsDefault)
                error = new VerseListItem(new ScriptureSelection(vref.Clone(), text, selectionStart), message, messageId, type);
            else
            {
                // Can't work out a sensible verse ref - this usually indicates a bug in one of the checks.
                checksDataSource.ReportFail("Check could not determine Verse reference - ask Morgan to determine why check failed");
                error = new VerseListItem(null, message, messageId, type);
            }
            checkListResults.Add(error);
        }
        #endregion

        /// <summary>
        /// Gives each check its own error list, runs every check on each selected book, and then
        /// builds the results. For each check, a setup message (if any) is followed by that check's
        /// errors. atLeastOneCheckSetup is true when any check's setup is complete.
        /// </summary>
        private List<VerseListItem> Run(SelectedPassages booksToCheck, int firstChapter, int lastChapter, out bool atLeastOneCheckSetup)
        {
            Dictionary<ScriptureCheckBase, List<VerseListItem>> errorLists = new Dictionary<ScriptureCheckBase, List<VerseListItem>>();
            // Combining the formats every check needs lets GetText load each book once for all
            // checks.
            CheckDataFormat format = 0;
            foreach (ScriptureCheckBase check in checksToRun)
            {
                errorLists[check] = new List<VerseListItem>();
                format |= check.NeededFormat;
            }

            List<VerseListItem> results = new List<VerseListItem>();
            // The progress total is the selected book count times the check count, and each check
            // run on a book adds one step.
            using (IProgressSession progressSession =
                Progress.Mgr.StartTask(0, booksToCheck.Count * checksToRun.Count, NetLoc.Localizer.Str("RunBasicChecks_3", "Running Basic Checks")))
            {
                foreach (int bookNum in booksToCheck.BooksWithSelection)
                {
                    if (progressSession.Cancelled)
                        break;

                    // Loads the book's data into the shared source before any check on that book
                    // reads it.
                    checksDataSource.GetText(bookNum, 0, format);
                    foreach (ScriptureCheckBase check in checksToRun)
                    {
                        Progress.Mgr.EndProgressIfCancelled();
                        // Points RecordError at this check's list, so its errors build up there
                        // across all books.
                        checkListResults = errorLists[check];
                        try
                        {
                            // Check for book null are all checked inside the checks that need it!
                            // Otherwise when we run them from guided checking, which is only for
                            // one book, things can go awry.
                            check.Run(bookNum, checksDataSource, this);
                                
                            // It is possible the book has errors in one part that are caused by
                            // something in another part - so if the caller has assigned us a single book to run,
                            // it is probably best to report all results, as it may confuse the user if they set
                            // ranges and do a find all and they get less results. We only use the chapter filtering
                            // if they want to run checks over a block of text.
                            if (firstChapter != -1 && lastChapter != -1)
                                KeepErrorsInRange(checkListResults, firstChapter, lastChapter);

                            // Records the check's whole list for the book. That list also holds
                            // errors from earlier books.
                            recorder?.RecordOneCheck(checkListResults, bookNum, check.Type);
                        }
                        catch (RequiredCheckSettingsMissingException e)
                        {
                            // Settings messages go into the combined results, not into the check's
                            // own list, and duplicates are skipped.
                            if (!results.Exists(vli => vli.Message.EndsWith(e.Message, StringComparison.Ordinal)))
                                results.Add(new VerseListItem(e.Message));
                        }
                        progressSession.Incr(1);
                    }
                }

                // Statuses are saved once, after every book has been processed.
                if (recorder != null)
                    CheckingStatuses.Get(scrText).Save();

                // Setup is validated after the checks have run, so a check's state after running
                // decides whether it is set up.
                atLeastOneCheckSetup = false;
                foreach (ScriptureCheckBase check in checksToRun)
                {
                    string checkSetupMessage = ValidateCheckSetup(check, checksDataSource);
                    if (!string.IsNullOrEmpty(checkSetupMessage))
                        results.Add(new VerseListItem(checkSetupMessage));
                    else
                        atLeastOneCheckSetup = true;
                    // Errors are grouped by check at this point; ReportCheckResults sorts them
                    // later.
                    results.AddRange(errorLists[check]);
                }
            }
            return results;
        }

        /// <summary>
        /// Returns a formatted setup message when the check is not set up, and null otherwise.
        /// </summary>
        private static string ValidateCheckSetup(ScriptureCheckBase check, ChecksDataSource cds)
        {
            if (!check.SetupComplete)
            {
                return string.Format(setupNeeded, check.GetLocalizedCheckName(cds), check.LocalizedSetupCommand);
            }

            return null;
        }

        /// <summary>
        /// Chapter limits of -1 mean no chapter filtering. Results are always saved for projects
        /// that are not resource projects.
        /// </summary>
        private List<VerseListItem> ReportCheckResults(SelectedPassages booksToCheck, int firstChapter, int lastChapter)
        {
            // Passing true asks for results to be saved, and the parser caches are cleared.
            Initialize(true);
            List<VerseListItem> results = Run(booksToCheck, firstChapter, lastChapter, out _);
            if (results == null)
                return null;

            // Only partial selections need the passage filter; whole books already limit which
            // books were checked.
            if (booksToCheck.HasPartialBooks)
            {
                SelectedPassageFilter passageFilter = booksToCheck.PassageFilter;
                // Items with no verse reference are kept, such as settings messages and the
                // overflow marker.
                results.RemoveAll(e => e.VerseReference != null && !passageFilter.Accept(e.VerseReference.Value));
            }
            // An empty result is replaced by a single "No errors found" item, so callers always
            // get at least one entry.
            if (results.Count == 0)
            {
                VerseListItem noError = new VerseListItem("# " + NetLoc.Localizer.Str("RunBasicChecks_4", "No errors found."));
                results.Add(noError);
            }

            // Sorting uses VerseListItem's own ordering, which mixes the groups built check by
            // check.
            results.Sort();
            return results;
        }
    }
    #endregion
}

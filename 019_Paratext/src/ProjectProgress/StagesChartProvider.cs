/*
 * Builds the HTML for a project-progress chart that has one row per selected book and one column
 * per planned stage, plus an "inProgress" column; each cell holds a link that marks every task of
 * a stage complete or incomplete for that book. The HtmlProvider base asks for headings, row
 * headers and cells. RedrawStarted first refills the failing-check table that GetCellContents
 * reads through GetTasksMayBeCompleted. InitializePartiallyCompleteTasks builds per-book notes and
 * footnote numbers, which cells show as "(n)" and the inProgress column lists in full. Clicked
 * links arrive in HandleLinkClicked as colon-separated commands; each edit runs inside a
 * StagesChangeWatcher on the undo stack, after which the notes are rebuilt and completed chapters
 * are recorded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using Adaptor;

using NetLoc;

using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Themes;
using Paratext.Data.Users;
using Paratext.ProjectMenu;
using Paratext.SubsystemInterfaces;

using PtxUtils.UndoRedo;
using SIL.Scripture;

namespace Paratext.ProjectProgress
{
    public class StagesChartProvider : HtmlProvider
    {
        /// <summary>
        /// Stored in bookIdStageIndexToFailingChecks for each stage that follows a stage whose
        /// entry is nonzero. Because the value is itself nonzero, the block cascades: if stage 0
        /// has 2 failing checks, stage 1 gets -1, and then stage 2 also gets -1.
        /// </summary>
        private const int ineligibleForCompletion = -1; // Use a negative number since this value will never actually appear in failing checks.

        /// <summary>
        /// Localized labels and tooltips for headings, buttons and cells. In the format strings,
        /// {0} and {1} are filled with counts or stage names where they are used.
        /// </summary>
        private readonly string inProgressColHeadingStr = Localizer.Str("StagesChartProvider_1", "In Progress");
        private readonly string stageStr = Localizer.Str("StagesChartProvider_2", "Stage");
        private readonly string allStagesStr = Localizer.Str("StagesChartProvider_3", "All Stages");
        private readonly string allStagesTooltipStr = Localizer.Str("StagesChartProvider_4", "Mark all stages complete for this book");
        private readonly string allBooksStr = Localizer.Str("StagesChartProvider_5", "All Books");
        private readonly string allBooksTooltipStr = Localizer.Str("StagesChartProvider_6", "Mark all books complete for this stage");
        private readonly string completeTooltipStr = Localizer.Str("StagesChartProvider_7", "Mark stage complete for this book");
        private readonly string uncompleteTooltipStr = Localizer.Str("StagesChartProvider_8", "Mark stage incomplete for this book");
        private readonly string taskStr = Localizer.Str("StagesChartProvider_9", "Task");
        private readonly string tasksStr = Localizer.Str("StagesChartProvider_10", "Tasks");
        /// <summary>
        /// InitializePartiallyCompleteTasks picks one of these three strings by comparing the issue
        /// count with the number of checks that have issues.
        /// </summary>
        private readonly string failingChecksPluralErrorsPluralChecksStr = Localizer.Str("StagesChartProvider_11", "{0} issues in {1} checks");
        private readonly string failingChecksSingularErrorsSingularChecksStr = Localizer.Str("StagesChartProvider_12", "{0} issue in {1} check");
        private readonly string failingChecksPluralErrorsSingularChecksStr = Localizer.Str("StagesChartProvider_13", "{0} issues in {1} check");
        private readonly string ineligibleCheckboxTooltipStr = Localizer.Str("StagesChartProvider_14", "You cannot mark {0} as complete until {1} is complete and has no issues.");
        private readonly string goToAllTasksTooltipStr = Localizer.Str("StagesChartProvider_15", "Go to All Tasks for {0}");
        private readonly string checksNotRunStr = Localizer.Str("StagesChartProvider_16", "Book is missing or empty, required checks not run");

        /// <summary>
        /// Lazily loaded caches of the embedded stylesheet, print stylesheet and script; each is
        /// read from its resource only once.
        /// </summary>
        private string css;
        private string printCss;
        private string javascript;
        private readonly ScrText scrText;
        private readonly ReadOnlyProjectProgressInfo progress;
        private readonly UndoRedoStack undoRedoStack;
        /// <summary>
        /// Maps book number, then stage id, to the note lines shown in the inProgress column. A
        /// stage appears here only when it was also given a footnote number in
        /// bookIdStageIdToCallerNumber.
        /// </summary>
        private readonly Dictionary<int, Dictionary<string, List<string>>> bookNumToStageIdToPartialTasks = new Dictionary<int, Dictionary<string, List<string>>>();
        /// <summary>
        /// Key is the book number and stage id joined by "-", for example 40 and stage S give
        /// "40-S". Within a book, values run 1, 2, 3… in stage order, and
        /// GetInProgressTasksDescription relies on that numbering having no gaps.
        /// </summary>
        private readonly Dictionary<string, int> bookIdStageIdToCallerNumber = new Dictionary<string, int>();
        private readonly TaskAndCheckProgressManager manager;
        private BookSet selectedBooks;
        /// <summary>
        /// Key is the book id with the stage index appended and no separator, for example "GEN" and
        /// 2 give "GEN2". The value is the number of failing checks, or ineligibleForCompletion.
        /// The table is rebuilt on every RedrawStarted.
        /// </summary>
        private Dictionary<string, int> bookIdStageIndexToFailingChecks = new Dictionary<string, int>();
        /// <summary>
        /// True when none of the selected books is in the plan. The chart then collapses to one
        /// empty row and one empty column that hold a message.
        /// </summary>
        private bool booksNotInPlan;

        public event Action ViewRefreshRequested;
        public event Action<ProgressViewType, int, IViewSettings> ViewChangeRequested;

        /// <summary>
        /// Assigning through the SelectedBooks property, rather than the field, also computes
        /// booksNotInPlan and the column headings.
        /// </summary>
        public StagesChartProvider(ScrText scrText, ReadOnlyProjectProgressInfo progress, BookSet selectedBooks, IEnumerable<string> columnHeadings, UndoRedoStack undoRedoStack)
            : base(columnHeadings)
        {
            this.scrText = scrText;
            this.undoRedoStack = undoRedoStack;
            this.progress = progress;
            this.manager = TaskAndCheckProgressManager.Get(scrText);
            SelectedBooks = new BookSet(selectedBooks);
        }

        public BookSet SelectedBooks
        {
            get { return selectedBooks; }
            set
            {
                selectedBooks = value;
                // An empty intersection switches the chart into message mode.
                booksNotInPlan = (selectedBooks.Intersect(progress.PlannedBooks).Count == 0);  // (Set isn't empty yet.)
                // The inherited heading list is rebuilt on every assignment so the columns always
                // match the current selection. In message mode a single empty heading is added,
                // which GetColumnHeading turns into "".
                columnHeadings.Clear();

                if (booksNotInPlan)
                    columnHeadings.Add("");
                else
                    columnHeadings.AddRange(StagesChartControl.StandardColumnHeadings(progress));
            }
        }

        public IHtmlEditorAdaptor HtmlEditor { private get; set; }
        /// <summary>
        /// Raised by SetAllTasksInStage, with the completed flag, when a ManualByProject task
        /// changes state.
        /// </summary>
        public event ProjectTaskStatusChangeHandler ProjectTastStatusChanged;

        /// <summary>
        /// Some tasks like the edited by this project one are inferred at the moment rather than saved to a
        /// collection, but when we have a stage with some number of tasks completed but not all of them we want
        /// to record that partial progress so it can be reported in tooltips and on the allTasks page. This is
        /// done once in response to a books present change and then updated whenever the user takes an action
        /// on the chart that affects the count of completed tasks or checks.
        /// </summary>
        public void InitializePartiallyCompleteTasksForAllBooks()
        {
            // Rebuilds notes and footnote numbers for every selected book.
            foreach (var bookNum in SelectedBooks.SelectedBookNumbers)
                InitializePartiallyCompleteTasks(bookNum);
        }

        /// <summary>
        /// The basic CSS for this chart (without any themed color replacements applied)
        /// </summary>
        public string OriginalCSS
        {
            get
            {
                if (css == null)
                {
                    // GetManifestResourceStream(Type, name) scopes the resource name by this
                    // type's namespace.
                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(
                        GetType(), "StagesChart.css");
                    css = new StreamReader(stream).ReadToEnd();
                }
                return css;
            }
        }

        public override string CSS
        {
            get
            {
                // Read-only progress also gets the print stylesheet. Theme tokens are replaced on
                // every call rather than being cached.
                string css = progress.IsReadOnly ? OriginalCSS + PrintCss : OriginalCSS;
                return Theme.Current.ReplaceTokens(css, true);
            }
        }

        public override string PrintCss
        {
            get
            {
                if (printCss == null)
                {
                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "StagesChartPrint.css");
                    printCss = Theme.Current.ReplaceTokens(new StreamReader(stream).ReadToEnd(), true);
                }
                return printCss;
            }
        }

        public override string JavaScript
        {
            get
            {
                if (javascript == null)
                {
                    Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "StagesChart.js");
                    javascript = new StreamReader(stream).ReadToEnd();
                }
                // The base script is prepended on every call; only this chart's own part is
                // cached.
                return base.JavaScript + javascript;
            }
        }

        public override bool HasFooter
        {
            get { return false; }
        }

        public override List<string> RowLabels
        {
            get
            {
                // NOTE: This doesn't quite meet the Windows Content requirements. HTML row labels need to persist when
                // scrolling, but we allow them to scroll away.
                return booksNotInPlan ? new List<string> { "" } : SelectedBooks.SelectedBookIds.ToList();
            }
        }

        public override string HeadingSpanText
        {
            get { return ""; }
        }

        public override bool AllowRangeCopy
        {
            get { return false; }
        }

        public override void RedrawStarted()
        {
            // GetTasksMayBeCompleted indexes the failing-check table directly, so this must run
            // for the current books and stages before any cell is rendered.
            InitializeFailingCheckCounts();
        }

        public override string GetColumnHeading(string shortColumnName, string longColumnName = "")
        {
            // Empty headings occur in message mode.
            if (string.IsNullOrEmpty(shortColumnName))
                return "";

            if (shortColumnName == "inProgress")
                return progress.IsReadOnly ? "" : inProgressColHeadingStr;

            var stage = progress.GetStage(shortColumnName);
            var taskCount = stage.Tasks.Count;
            // The "All Books" button appears only for users who may edit progress when the view is
            // not read-only. Its setallbooks:<stageId> link is handled by HandleLinkClicked, which
            // calls CheckColumn.
            string markAllBooks = !scrText.Permissions.CanEdit(PermissionType.Progress) || progress.IsReadOnly ? "" :
                "<a href='setallbooks:" + stage.Id + "' id='setallbooks:" + stage.Id + "'>" +
                    "<div class='button' title='" + allBooksTooltipStr + "'>" +
                        "<table class='small'><tr><td>" + allBooksStr +
                            "</td><td><div class='checkmark'>&#160;</div></td></tr></table>" +
                    "</div>" +
                "</a>";

            // Builds the stage name, task count and button; for example, a stage with 3 tasks
            // renders as "<name><br />(3 Tasks)<br />" followed by the button markup.
            return $"{WebUtility.HtmlEncode(stage.BestName)}<br />({taskCount} {(taskCount == 1 ? taskStr : tasksStr)})<br />{markAllBooks}";
        }

        public override IEnumerable<string> GetColumnIds(bool preferShortName)
        {
            // Column ids are the same as the headings: stage ids, plus "inProgress" when present.
            return columnHeadings;
        }

        public override string TableClassList(bool multipleSelectionMode)
        {
            return "stages";
        }

        public override string GetHeadingClass(string columnName)
        {
            return "";
        }

        public override bool RowBeginsNewCategory(int rowIndex)
        {
            return false;
        }

        public override string DisabledString()
        {
            return scrText.Permissions.CanEdit(PermissionType.Progress) ? "" : " aria-disabled='true'";
        }

        public override int GetRowIndex(string rowName)
        {
            // Returns -1 for a row name that is not present, as List.IndexOf does.
            return RowLabels.IndexOf(rowName);
        }

        public override string GetRowHeader(string bookId)
        {
            var goToTasksTooltip = string.Format(goToAllTasksTooltipStr, CanonX.BookIdToName(bookId));
            // The "All Stages" button appears only when the user may edit progress, the book is
            // present in the project, the view is not read-only and checks should run for the
            // book. These are the same conditions HandleLinkClicked re-checks before calling
            // CheckRow.
            string markAllStages = !scrText.Permissions.CanEdit(PermissionType.Progress) ||
                !scrText.Settings.BooksPresentSet.SelectedBookIds.Contains(bookId) ||
                progress.IsReadOnly || !manager.ShouldRunChecksForBook(Canon.BookIdToNumber(bookId, true)) ? "" :
                "<td><a href = 'setallstages:" + bookId + "'>" +
                    "<div class='button' title='" + allStagesTooltipStr + "'>" +
                        "<table class='small'>" +
                            "<tr><td>" + allStagesStr + "</td><td><div class='checkmark'>&#160;</div></td></tr>" +
                        "</table>" +
                    "</div>" +
                "</a></td>";
            // The book id itself links to alltasks:<bookId>, which HandleLinkClicked turns into a
            // Tasks view request.
            return "<table class='rowtable'><tr><td>" +
                "<a href='alltasks:" + bookId + "' id='alltasks:" + bookId + "' title='" + goToTasksTooltip + "'>" + bookId + "</a>" +
                "</td>" + markAllStages + "</tr></table>";
        }

        public override string GetCellClass(string rowName, string columnName)
        {
            return "";
        }

        public override string GetCellContents(string rowName, string columnName)
        {
            // The empty row exists only in message mode.
            if (rowName == "")
            {
                if (SelectedBooks.Count == 1)
                    return ProgressViewsForm.BookNotInPlanMessage(SelectedBooks.FirstSelectedBookNum, true, true);
                return Localizer.Str("StagesChartProvider_17", "None of the selected books are in the project plan.");
            }
            var bookNum = Canon.BookIdToNumber(rowName, true);
            if (columnName == "inProgress")
                return progress.IsReadOnly ? "" : GetInProgressTasksDescription(bookNum);

            // Editing needs both progress permission and the book being present in the project.
            bool userMayEdit = scrText.Permissions.CanEdit(PermissionType.Progress) && scrText.Settings.BooksPresentSet.IsSelected(bookNum);
            var stageIndex = GetColumnIndex(columnName);
            var stage = progress.GetStage(stageIndex);
            var lastChapter = scrText.GetLastChapterEditableByAnyUser(bookNum);
            // Status is computed from manual tasks up to the last chapter any user may edit.
            var completeStatus = stage.GetManualTasksStatus(bookNum, lastChapter);
            var incompletePrerequisiteStage = stage.GetIncompletePrerequisiteStage(bookNum, progress);  // Task prerequisites only!

            // True when no prerequisite stage has incomplete tasks; failing checks are judged
            // separately through tasksMayBeCompleted.
            var checksEligible = incompletePrerequisiteStage == null;
            var noTasksToRun = !manager.ShouldRunChecksForBook(bookNum);
            // False when any prerequisite stage, followed through its own prerequisites, has a
            // nonzero entry in the failing-check table from the last redraw.
            var tasksMayBeCompleted = GetTasksMayBeCompleted(rowName, stage) && userMayEdit;
            var statusStr = "";
            switch (completeStatus)
            {
                case TaskCompleteStatus.Complete:
                    statusStr = "finished"; break;
                case TaskCompleteStatus.Partial:
                    statusStr = "partial"; break;
                case TaskCompleteStatus.Incomplete:
                    statusStr = "unfinished"; break;
            }
            // Only a complete stage counts. This lets a finished cell stay clickable so it can be
            // unchecked even when its prerequisites are now blocked.
            var hasTasks = statusStr == "finished";
            // The blocked tooltip names this stage and the first incomplete prerequisite found.
            var toolTip = incompletePrerequisiteStage != null && !hasTasks && userMayEdit ? string.Format(ineligibleCheckboxTooltipStr, stage.BestName, incompletePrerequisiteStage.BestName) : null;
            // Builds the cell's CSS class. && binds tighter than ||, so the Disabled test reads
            // ((!tasksMayBeCompleted || !checksEligible) && !hasTasks) || !userMayEdit ||
            // noTasksToRun. Example: an Incomplete stage behind failing checks gives "unfinished"
            // + "Disabled" = "unfinishedDisabled".
            if (progress.IsReadOnly)
                statusStr += "ReadOnly";
            else if ((!tasksMayBeCompleted || !checksEligible) && !hasTasks || !userMayEdit || noTasksToRun)
                statusStr += "Disabled";

            StringBuilder htmlWriter = new StringBuilder();

            // Checkable box
            if ((tasksMayBeCompleted || hasTasks) && !noTasksToRun)
            {
                string control;
                // The control word becomes the first part of the href. HandleLinkClicked ignores
                // "disabled" and toggles the stage on "complete" or "uncomplete".
                if (!checksEligible && !hasTasks)
                    control = "disabled"; // Grayed out check
                else if (completeStatus == TaskCompleteStatus.Complete)
                    control = "uncomplete"; // Checked
                else
                    control = "complete"; // Unchecked

                // When the cell is actionable, the toggle tooltip replaces the
                // blocked-prerequisite one.
                if ((checksEligible || hasTasks) && !progress.IsReadOnly)
                    toolTip = completeStatus == TaskCompleteStatus.Complete ? uncompleteTooltipStr : completeTooltipStr;

                // The link has the form control:bookId:stageId, for example
                // "complete:GEN:<stageId>", which HandleLinkClicked splits on ':'.
                htmlWriter.AppendFormat("<div class='checkcell'><a href='{0}:{1}:{2}' id='{1}:{2}' class='{3}' title='{4}'>&#160;</a></div>",
                    control, rowName, stage.Id, statusStr, WebUtility.HtmlEncode(toolTip));
            }
            else
                htmlWriter.AppendFormat("<div class='checkcell'><span class='{0}'{1}>&#160;</span></div>",
                    statusStr, toolTip != null && completeStatus != TaskCompleteStatus.Complete ? " title='" + WebUtility.HtmlEncode(toolTip) + "'" : "");

            // Footnote number
            int callerNumber;
            // The footnote number comes from InitializePartiallyCompleteTasks and points at the
            // matching entry in the inProgress column.
            if (bookIdStageIdToCallerNumber.TryGetValue(bookNum + "-" + stage.Id, out callerNumber) && !progress.IsReadOnly)
                htmlWriter.AppendFormat("<div class='checkcell'><span class='caller'>({0})</span></div>", callerNumber);
            else
                htmlWriter.Append("<div class='checkcell'>&#160;</div>");

            return htmlWriter.ToString();
        }

        private bool GetTasksMayBeCompleted(string bookId, Stage currentStage)
        {
            // A task cannot be completed if it has a failing check on any of its prerequisite stages.
            // Checks on the current stage don't count.
            foreach (var prerequisiteStage in currentStage.GetPrerequisiteStages(progress))
            {
                // Table keys use the prerequisite stage's index in progress.Stages, matching how
                // InitializeFailingCheckCounts numbers them.
                int stageIndex = progress.GetStageIndex(prerequisiteStage);
                // Any nonzero entry blocks, including ineligibleForCompletion. The recursion also
                // blocks when a deeper prerequisite fails; for example, "GEN3" is checked through
                // stage 3's own prerequisites as well.
                if (bookIdStageIndexToFailingChecks[bookId + stageIndex] != 0 || !GetTasksMayBeCompleted(bookId, prerequisiteStage))
                    return false;
            }

            return true;
        }

        private int GetFailingChecksCount(List<Check> checksInStage, TaskAndCheckProgress bookProgress)
        {
            int failingCheckCount = 0;
            foreach (var check in checksInStage)
            {
                // A check counts once if it has at least one issue; the notes-assigned-to-me check
                // type is never counted.
                if (bookProgress.GetNumberOfIssuesForTask(check.Id) > 0 && check.Type != TaskType.NotesAssignedToMeCheck)
                    failingCheckCount++;
            }
            return failingCheckCount;
        }

        public override void HandleLinkClicked(string target, IWin32Window owningWindow, SelectedCellState selectedCell)
        {
            // Example: "complete:GEN:S" splits into ["complete", "GEN", "S"]. actions[1] is read
            // as a book id before the command is known.
            var actions = target.Split(new[] { ':' });
            var bookNum = Canon.BookIdToNumber(actions[1], true);

            if (actions[0] == "alltasks")
            {
                // Use a plain New Tasks View request with a specific tab if given, vs a customized view that
                // is usually what we want.
                var viewSettings = actions.Length == 3 ? new TasksViewSettings(int.Parse(actions[2]), 0) : null;
                ViewChangeRequested?.Invoke(ProgressViewType.Tasks, bookNum, viewSettings);
            }
            else if (actions[0] == "complete" || actions[0] == "uncomplete")
            {
                // Only this book's row is redrawn after a single-cell toggle.
                ToggleCell(actions[1], actions[2]);
                UpdateRow(actions[1]);
            }
            else if (actions[0] == "setallstages")
            {
                // Repeats the button's checks-should-run condition before completing the whole
                // row.
                if (actions.Length >= 2 && !string.IsNullOrEmpty(actions[1]) && manager.ShouldRunChecksForBook(bookNum))
                {
                    CheckRow(actions[1]);
                    UpdateRow(actions[1]);
                }
            }
            else if (actions[0] == "setallbooks")
            {
                // A column-wide change can touch every row, so the whole view is asked to refresh.
                CheckColumn(actions[1]);
                ViewRefreshRequested?.Invoke();
            }
            else if (actions[0] != "disabled")
                base.HandleLinkClicked(target, owningWindow, selectedCell);
        }

        public override int GetValueForKey(string rowName, string columnName)
        {
            throw new NotSupportedException();  // This is a cell grid only method.
        }

        /// <summary>
        /// Completes every task in the stage if any is incomplete, and clears them all otherwise.
        /// </summary>
        public override void ToggleCell(string bookId, string stageId)
        {
            var bookNum = Canon.BookIdToNumber(bookId, true);
            var lastChapter = scrText.GetLastChapterEditableByAnyUser(bookNum);
            var stage = progress.GetStage(stageId);

            // The undo description is chosen by count. With 4 tasks in the stage, 4 incomplete
            // gives "complete all", 1 incomplete gives "complete remaining", and 0 gives "clear
            // all".
            var incompleteTasks = progress.GetIncompleteTasks(stage, bookNum).ToList();
            string desc;
            if (incompleteTasks.Count == 0)
                desc = string.Format(Localizer.Str("StagesChartProvider_18", "clear all tasks for {0} on stage {1}"), bookId, stage.BestName);
            else if (incompleteTasks.Count == stage.Tasks.Count)
                desc = string.Format(Localizer.Str("StagesChartProvider_19", "complete all tasks for {0} on stage {1}"), bookId, stage.BestName);
            else
                desc = string.Format(Localizer.Str("StagesChartProvider_20", "complete remaining tasks for {0} on stage {1}"), bookId, stage.BestName);
            // The watcher records the whole change under desc on the undo stack when it is
            // disposed.
            using (new StagesChangeWatcher(undoRedoStack, desc, progress))
            {
                if (incompleteTasks.Count > 0)
                    SetAllTasksInStage(stage, bookNum, lastChapter, true);
                else
                    SetAllTasksInStage(stage, bookNum, lastChapter, false);
                // Completion state has changed, so this book's notes and footnote numbers are
                // rebuilt before completed chapters are recorded.
                InitializePartiallyCompleteTasks(bookNum);
                manager.GetOrCreate(bookNum).RecordCompletedChapters();
            }
        }

        /// <summary>
        /// Completes every stage of the book that has incomplete tasks and no failing checks along
        /// its prerequisite chain. Those checks use the table from the last redraw, which is not
        /// refreshed during this loop.
        /// </summary>
        public override void CheckRow(string bookId)
        {
            var bookNum = Canon.BookIdToNumber(bookId, true);
            var lastChapter = scrText.GetLastChapterEditableByAnyUser(bookNum);
            var desc = string.Format(Localizer.Str("StagesChartProvider_21", "complete all tasks for {0} on all eligible stages"), bookId);
            using (new StagesChangeWatcher(undoRedoStack, desc, progress))
            {
                foreach (var stage in progress.Stages)
                {
                    if (progress.GetIncompleteTasks(stage, bookNum).Any() &&
                        GetTasksMayBeCompleted(bookId, stage))
                    {
                        SetAllTasksInStage(stage, bookNum, lastChapter, true);
                    }
                }
                InitializePartiallyCompleteTasks(bookNum);

                manager.GetOrCreate(bookNum).RecordCompletedChapters();
            }
        }

        /// <summary>
        /// Fills the failing-check table for every selected book in stage order. Once a stage's
        /// entry is nonzero, each later stage of that book is stored as ineligibleForCompletion
        /// without being counted.
        /// </summary>
        private void InitializeFailingCheckCounts()
        {
            bookIdStageIndexToFailingChecks.Clear();
            foreach (var bookId in SelectedBooks.SelectedBookIds)
            {
                var bookNum = Canon.BookIdToNumber(bookId, true);
                var stagesToChecks = manager.GetOrCreate(bookNum).FindStageLocationForChecks();
                var bookProgress = manager.GetOrCreate(bookNum);
                int stageIndex = 0;
                foreach (var stage in progress.Stages)
                {
                    if (stageIndex > 0)
                    {
                        if (bookIdStageIndexToFailingChecks[bookId + (stageIndex - 1)] != 0)
                        {
                            bookIdStageIndexToFailingChecks[bookId + stageIndex] = ineligibleForCompletion;
                            stageIndex++;
                            continue;
                        }
                    }
                    bookIdStageIndexToFailingChecks[bookId + stageIndex] = GetFailingChecksCount(stagesToChecks[stage.Id], bookProgress);
                    stageIndex++;
                }
            }
        }

        /// <summary>
        /// Rebuilds the notes and footnote numbers for one book. Numbering restarts at 1 and
        /// increases in stage order for each stage that receives a note.
        /// </summary>
        private void InitializePartiallyCompleteTasks(int bookNum)
        {
            bookNumToStageIdToPartialTasks.Remove(bookNum);
            var stagesToChecks = manager.GetOrCreate(bookNum).FindStageLocationForChecks();
            var lastChapter = scrText.GetLastChapterEditableByAnyUser(bookNum);
            var footnoteNumber = 1;
            var alreadyNoted = false;
            foreach (var stage in progress.Stages)
            {
                // Checks are not run for books that don't need checking so don't create tip notes for 
                // checks on those books.
                var noChecksToRun = stagesToChecks[stage.Id].Any(c => c.Type != TaskType.NotesAssignedToMeCheck) && !manager.ShouldRunChecksForBook(bookNum);

                bookIdStageIdToCallerNumber.Remove(bookNum + "-" + stage.Id);
                var taskManager = manager.GetOrCreate(bookNum);
                var failingCheckCount = taskManager.GetNumberOfIssuesInStage(stage.Id);
                // Only stages with issues, or with checks that cannot run, are considered for a
                // note.
                if (failingCheckCount != 0 || noChecksToRun)
                {
                    var partialTasks = progress.GetInProgressTasks(stage, bookNum).ToList();
                    var incompleteTasks = progress.GetIncompleteTasks(stage, bookNum).Count();
                    // Priority within a stage: first the partial-task lines, then the not-run
                    // message, and finally an issue summary, which is given only when every task
                    // in the stage is complete.
                    if (partialTasks.Count > 0)
                    {
                        EnsureStageIdToPartialTasks(bookNum);
                        bookNumToStageIdToPartialTasks[bookNum].Add(stage.Id, GetPartiallyCompleteTaskDescriptions(partialTasks, bookNum, lastChapter));
                        bookIdStageIdToCallerNumber[bookNum + "-" + stage.Id] = footnoteNumber++;
                    }
                    else if (noChecksToRun)
                    {
                        // Avoid duplication across stages
                        if (alreadyNoted == false)
                        {
                            EnsureStageIdToPartialTasks(bookNum);
                            bookNumToStageIdToPartialTasks[bookNum].Add(stage.Id,
                                new List<string> { checksNotRunStr });
                            bookIdStageIdToCallerNumber[bookNum + "-" + stage.Id] = footnoteNumber++;
                            alreadyNoted = true;
                        }
                    }
                    else if (failingCheckCount > 0 && incompleteTasks == 0)
                    {
                        EnsureStageIdToPartialTasks(bookNum);
                        // Counts the checks in this stage that have any issues, again excluding
                        // the notes check type.
                        var issuesInChecks = stagesToChecks[stage.Id].Count(c => c.Type != TaskType.NotesAssignedToMeCheck && taskManager.GetNumberOfIssuesForTask(c.Id) > 0);
                        if (issuesInChecks > 0)
                        {
                            string checkingStatusStr;
                            // Example: failingCheckCount 3 and issuesInChecks 1 select "{0} issues
                            // in {1} check", giving "3 issues in 1 check".
                            if (issuesInChecks == 1 && failingCheckCount == 1)
                                checkingStatusStr = failingChecksSingularErrorsSingularChecksStr;
                            else if (issuesInChecks == 1)
                                checkingStatusStr = failingChecksPluralErrorsSingularChecksStr;
                            else
                                checkingStatusStr = failingChecksPluralErrorsPluralChecksStr;
                            bookNumToStageIdToPartialTasks[bookNum].Add(stage.Id,
                                new List<string>
                                {
                                    string.Format(checkingStatusStr, failingCheckCount, issuesInChecks)
                                });
                            bookIdStageIdToCallerNumber[bookNum + "-" + stage.Id] = footnoteNumber++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the inner dictionary for a book on first use so the Add calls that follow have a
        /// target.
        /// </summary>
        private void EnsureStageIdToPartialTasks(int bookNum)
        {
            Dictionary<string, List<string>> stageIdToPartialTasks;
            if (!bookNumToStageIdToPartialTasks.TryGetValue(bookNum, out stageIdToPartialTasks))
            {
                stageIdToPartialTasks = new Dictionary<string, List<string>>();
                bookNumToStageIdToPartialTasks.Add(bookNum, stageIdToPartialTasks);
            }
        }

        /// <summary>
        /// Sets completion for each task in the stage according to its type, all under the progress
        /// update lock. ManualByProject tasks are project-wide, ManualByBook tasks are set per
        /// book, and every other type is set chapter by chapter from 1 to lastChapter under the
        /// current user's name. Results are updated after each task, and the event is raised once
        /// the lock is released.
        /// </summary>
        private void SetAllTasksInStage(Stage stage, int bookNum, int lastChapter, bool completed)
        {
            bool projectTaskChanged = false;
            using (progress.UpdateLock(true))
            {
                foreach (var task in stage.Tasks)
                {
                    if (task.Type == TaskType.ManualByProject)
                    {
                        if (completed) // This can't be marked as incomplete unless it's complete.
                        {
                            if (!task.IsComplete(-1, 0))
                            {
                                task.SetCompleteStatus(true);
                                projectTaskChanged = true;
                            }
                        }
                        else
                        {
                            // A project-wide task is cleared only if no other planned book has all
                            // of this stage's manual tasks complete. For example, clearing GEN
                            // while EXO's manual tasks are all complete leaves the project task
                            // set.
                            if (!progress.PlannedBooks.SelectedBookNumbers.Where(bn => (bn != bookNum)).Any(bn => AreManualTasksComplete(stage, bn)))
                            {
                                task.SetCompleteStatus(false);
                                projectTaskChanged = true;
                            }
                        }
                    }
                    else if (task.Type == TaskType.ManualByBook)
                    {
                        task.SetCompleteStatus(bookNum, completed);
                    }
                    else
                    {
                        // Chapters are always numbered from 1, so a lastChapter of 0 or less sets
                        // nothing.
                        for (int chapter = 1; chapter <= lastChapter; chapter++)
                            task.SetCompleteStatus(bookNum, chapter, completed, scrText.User.Name, new DateTimeOffset());
                    }
                    manager.GetOrCreate(bookNum).UpdateResults(task, stage.Id);
                }
            }

			if (projectTaskChanged)
                ProjectTastStatusChanged?.Invoke(completed);
        }

        /// <summary>
        /// Only ManualByChapter and ManualByBook tasks are tested; other types never cause a false
        /// result. Chapter tasks are checked through the versification's last chapter, not the last
        /// editable chapter.
        /// </summary>
        private bool AreManualTasksComplete(Stage stage, int bookNum)
        {
            foreach (var task in stage.Tasks)
            {
                if (task.Type == TaskType.ManualByChapter)
                {
                    if (!task.IsCompleteForAllChapters(bookNum, scrText.Settings.Versification.GetLastChapter(bookNum)))
                        return false;
                }
                else if (task.Type == TaskType.ManualByBook)
                {
                    if (!task.IsComplete(bookNum))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For one stage, completes every planned book that has no incomplete prerequisite stage,
        /// is present in the project, still has incomplete tasks and has checks enabled. Unlike
        /// CheckRow, this does not consult the failing-check table.
        /// </summary>
        private void CheckColumn(string stageId)
        {
            var stage = progress.GetStage(stageId);
            var desc = string.Format(Localizer.Str("StagesChartProvider_22", "complete all tasks for {0} on all eligible books"), stage.BestName);
            using (new StagesChangeWatcher(undoRedoStack, desc, progress))
            {
                bool changesMade = false;
                foreach (var bookNum in progress.PlannedBooks.SelectedBookNumbers)
                {
                    if (stage.GetIncompletePrerequisiteStage(bookNum, progress) == null &&
                        scrText.Settings.BooksPresentSet.IsSelected(bookNum) &&
                        progress.GetIncompleteTasks(stage, bookNum).Any() &&
                        manager.ShouldRunChecksForBook(bookNum))
                    {
                        var lastChapter = scrText.GetLastChapterEditableByAnyUser(bookNum);
                        SetAllTasksInStage(stage, bookNum, lastChapter, true);
                        InitializePartiallyCompleteTasks(bookNum);
                        changesMade = true;
                    }
                }
                // Completed chapters are recorded once for all books, and only if at least one
                // book changed.
                if (changesMade)
                    manager.RecordCompletedChaptersForAllBooks();
            }
        }

        /// <summary>
        /// Returns "" for a book with no notes; otherwise builds one table row per footnote.
        /// </summary>
        private string GetInProgressTasksDescription(int bookNum)
        {
            Dictionary<string, List<string>> stageIdToPartialTasks;
            if (!bookNumToStageIdToPartialTasks.TryGetValue(bookNum, out stageIdToPartialTasks))
                return "";

            var goToTasksTooltip = string.Format(goToAllTasksTooltipStr, CanonX.BookNumberToName(bookNum));
            var htmlWriter = new StringBuilder();
            htmlWriter.Append("<table><tbody>");
            // Walks footnote numbers from 1 to the number of noted stages. For each number it
            // finds the "bookNum-" key holding that value to recover the stage id, so the numbers
            // must be contiguous and unique per book.
            for (int callerNumber = 1; callerNumber <= stageIdToPartialTasks.Count; ++callerNumber)
            {
                var keyStart = bookNum + "-";
                var stageId = bookIdStageIdToCallerNumber.First(b => (b.Value == callerNumber && b.Key.StartsWith(keyStart))).Key.Substring(keyStart.Length);
                var stage = progress.GetStage(stageId);
                int stageIndex = progress.GetStageIndex(stage);
                // Stage numbers shown to the user are 1-based; index 0 displays as "Stage 1". The
                // link carries the book id and the 0-based stage index.
                htmlWriter.AppendFormat("<tr><td><span class='caller'>({0})</span></td>" +
                                        "<td><div><a href='allTasks:{1}:{2}' title='{3}'>{4} {5}: {6}</a></div>",
                    callerNumber, Canon.BookNumberToId(bookNum), stageIndex, WebUtility.HtmlEncode(goToTasksTooltip),
                    stageStr, stageIndex + 1, WebUtility.HtmlEncode(stage.BestName));
                foreach (var taskNote in stageIdToPartialTasks[stageId])
                    htmlWriter.AppendFormat("<div>{0}</div>", WebUtility.HtmlEncode(taskNote));
                htmlWriter.Append("</td></tr>");
            }
            htmlWriter.Append("</tbody></table>");

            return htmlWriter.ToString();
        }

        /// <summary>
        /// Produces one line per task in the form "name - user percent". Percentages use integer
        /// division, so 2 of 3 chapters gives 66.
        /// </summary>
        private List<string> GetPartiallyCompleteTaskDescriptions(List<Task> partialTasks, int bookNum, int chaptersInBook)
        {
            var result = new List<string>();
            foreach (var task in partialTasks)
            {
                var sb = new StringBuilder();
                sb.AppendFormat("{0} - ", task.BestName);
                var assignments = task.GetOrCreateBookAssignments(bookNum);
                if (assignments.ChapterAssignments.Count > 0)
                {
                    for (int i = 0; i < assignments.ChapterAssignments.Count; i++)
                    {
                        var chaptersComplete = task.GetCompletedChapters(bookNum, chaptersInBook, assignments.ChapterAssignments[i]).Count();
                        var chaptersAssigned = assignments.ChapterAssignments[i].Chapters.Count;
                        int percentComplete = 100 * chaptersComplete / chaptersAssigned;
                        // When an assignment covers as many chapters as chaptersInBook, the
                        // chapter list is omitted; otherwise the assigned chapters appear before
                        // the percentage in parentheses.
                        if (chaptersInBook == chaptersAssigned)
                            sb.AppendFormat("{0} {1}%", assignments.ChapterAssignments[i].ParatextUser, percentComplete);
                        else
                            sb.AppendFormat("{0} {1} ({2}%)", assignments.ChapterAssignments[i].ParatextUser,
                                assignments.ChapterAssignments[i].ChaptersStr, percentComplete);
                        if (i < assignments.ChapterAssignments.Count - 1)
                        {
                            sb.Append(", ");
                        }
                    }
                }
                else
                {
                    // With no chapter assignments, the whole book is reported under the unassigned
                    // label, measured against the last editable chapter.
                    var chaptersComplete = task.GetCompletedChapters(bookNum, chaptersInBook).Count();
                    var chaptersTotal = scrText.GetLastChapterEditableByAnyUser(bookNum);
                    int percentComplete = 100 * chaptersComplete / chaptersTotal;
                    sb.AppendFormat("{0} {1}%", Paratext.Data.ProjectComments.Filters.UserFilter.unassignedStr, percentComplete);
                }
                result.Add(sb.ToString());
            }
            return result;
        }
    }
}

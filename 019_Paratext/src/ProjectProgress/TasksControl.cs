using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Drawing.Design;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.Filters;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Terms;
using Paratext.Data.Themes;
using Paratext.Base.CommonForms;
using Paratext.SubsystemInterfaces;
using ProgressInfo = Paratext.Data.ProjectProgress.ProgressInfo;
using Task = Paratext.Data.ProjectProgress.Task;
using PtxUtils;
using PtxUtils.UI;
using PtxUtils.UndoRedo;
using PtxUtils.Progress;
using SIL.Scripture;
using IWin32Window = System.Windows.Forms.IWin32Window;
using static System.String;
using DialogAdapters;
using Paratext.Base.Themes;

namespace Paratext.ProjectProgress
{
    /// <summary>
    /// Windows Forms control that displays a list of stages and tasks for a project.
    ///
    /// This ASCII drawing represents the way the list of projects is laid out. The numbers
    /// indicate the contained objects.
    /// The top level consists of stages which are expandable. The tasks in the stages are
    /// trimmed in one drawing to emphasize the stage structure, but the actual control
    /// displays the next level - the tasks - as shown in the lower drawing.
    /// <![CDATA[
    ///   │1│ Stage 1
    ///   │2│     '        '         '
    ///    │    ................
    ///    │    │     .     .    │    │   │
    ///    │    │<-----4----->│
    ///    │    │    Task 1   │    │   │
    ///    │    │4 by column 3│    │   │
    ///    │
    ///    │
    ///   │5│ Stage 2
    ///   │6│     '        '        '
    ///    │    .................
    ///    │    │    .     .    .    .    .    .    .    .    .    .    .    .    .    ▲
    ///    │    │<-----28 (4 rows of 7)---->│<-- 1 row, 1 col, may have children --->│ 12
    ///    │    │ 9-19 chapters/verses      │    Task 2                │  1            v
    ///    │    │19 excluded                │
    ///    │    .................
    ///    │    │    .     .    .    .    .    .    .    .    .    .    .    .    .    .
    ///    │    │<-----28 (4 rows of 7)---->│<-- 1 row, 2 cols, may have children -->│ 13
    ///    │    │ 9-19 chapters/verses      │Task 3: Not started                     │  1 2
    ///    │    │19 excluded                │(suffix has important static text)      │
    ///    │    .................
    ///    │    │    .     .    .    .    .    .    .    .    .    .    .    .    .    .
    ///    │    │<-----28 (4 rows of 7)---->│<-- 1 row, 2 col, may have children --->│ 14
    ///    │    │ 9-19 chapters/verses      │Task 4                                  │  1 2
    ///    │    │19 excluded                │
    ///    │    .................
    ///    │
    ///    │
    ///    ]]>
    /// </summary>
    public partial class TasksControl : ProgressUserControl
    {
        [ExcludeFromCodeCoverage]
        private TasksControl()
        {
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);
            settings = MementoUI.Get<TasksSettingsMemento>(this);
        }

        protected TasksControl(ScrText scrText, ReadOnlyProjectProgressInfo progress) : this()
        {
            this.scrText = scrText;
            this.progress = progress;
            this.manager = TaskAndCheckProgressManager.Get(scrText);
        }

        public TasksControl(ScrText scrText, ReadOnlyProjectProgressInfo progress, ProgressViewType viewType)
            : this(scrText, progress)
        {
            this.viewType = viewType;
            // Already set by the chained constructor; assigning again gives the same manager for
            // this project.
            this.manager = TaskAndCheckProgressManager.Get(scrText);

            // Read whether to hide completed tasks.
            if (!settings.HideCompletedProjectTasks.TryGetValue(scrText.Guid, out hideCompletedTasks))
            {
                // What to initialize this if it isn't there yet.
                hideCompletedTasks = true;
            }
            lstTasksAndChecks.ForceArrowCursor = false;
            lstTasksAndChecks.AllowMouseInteraction = true;

            this.lstTasksAndChecks.Css = Css;
            this.lstTasksAndChecks.JavaScript = JavaScript;
            this.lstTasksAndChecks.RenderItem += lstTasksAndChecks_RenderItem;
            this.lstTasksAndChecks.MinItemHeight = 8;
            // Wire up all the events that drive the behavior of the rows
            lstTasksAndChecks.HtmlEditor.BeforeNavigate += BeforeNavigate;
            // So we can position the footer after scrolling
            this.lstTasksAndChecks.PostScrollEvent += (sender, args) =>
            {
                // The footer is placed by script, so it has to be moved again after every scroll.
                lstTasksAndChecks.HtmlEditor.ExecuteJavascript("positionFooter()");
            };
            // and the same for zooming
            var zoomHelper = HtmlZoomHelper.Setup(lstTasksAndChecks.HtmlEditor);
            zoomHelper.ZoomChanged += (sender, args) =>
            {
                // Window Forms and WebKit don't play well together, and it's easier to just say something happened to force
                // a re-layout than to write the code to handle all the various cases
                ProgressUtils.InvokeLaterOnIdle(() =>
                {
                    if (!IsDisposed)
                        lstTasksAndChecks.RedrawItems();
                });
            };
            InitializeEditHandlers(lstTasksAndChecks.HtmlEditor);
        }

        private string Css
        {
            get
            {
                // Load the styles we use for the different rows
                var file = viewType == ProgressViewType.AllTasks ? "AllTasks.css" : "MyTasks.css";
                var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), file);
                // A missing view stylesheet fails at once; the common stylesheet stream is not
                // checked.
                if (stream == null)
                    throw new FileNotFoundException(file);
                var commonCssStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "TasksCommon.css");
                // The view-specific styles come first and the common styles after them, so common
                // rules win on equal specificity; theme tokens are replaced in both.
                return Theme.Current.ReplaceTokens(new StreamReader(stream).ReadToEnd() + new StreamReader(commonCssStream).ReadToEnd(), true);
            }
        }

        private string JavaScript
        {
            get
            {
                // Load the supporting Javascript we use for adding event handlers and scaling images
                var javascriptStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "Tasks.js");
                if (javascriptStream == null)
                    throw new FileNotFoundException("Tasks.js");
                return new StreamReader(javascriptStream).ReadToEnd();

            }
        }

        protected List<int> ExpandedStageIndices
        {
            get
            {
                // Created on demand so callers always get a list; the field itself stays null
                // until something asks for it, which SetupAllTasks relies on.
                if (expandedStageIndices == null)
                    expandedStageIndices = new List<int>();
                return expandedStageIndices;
            }
        }


        protected readonly List<RowInfo> rows = new List<RowInfo>();

        private readonly UndoRedoStack undoRedoStack = new UndoRedoStack();

        /// <summary>
        /// Maps draft portion ids to the chapters still needed to be completed.
        /// Used "minCheckerCount" as the cutoff instead of deadlines, since those do not have to match.
        /// </summary>
        private readonly Dictionary<string, ChapterAssignment> incompleteAssignmentsByPortion = new Dictionary<string, ChapterAssignment>();

        /// <summary>
        /// This is for book priorities that have 2+ assigned checkers and are waiting for checks
        /// </summary>
        protected readonly HashSet<int> expandedBookPriorities = new HashSet<int>();

        /// <summary>
        /// Stage or task Id's of recently updated things, so we can show completed tasks
        /// </summary>
        private readonly HashSet<string> recentlyUpdatedTasks = new HashSet<string>();

        /// <summary>
        /// Stage Id's of stages in which the "optional" checks have been expanded
        /// </summary>
        private HashSet<string> optionalChecksExpanded = new HashSet<string>();

        private readonly TasksSettingsMemento settings;

        private System.ComponentModel.IContainer components;

        private static readonly string loadMessageStr = Localizer.Str(
            "TasksControl_1", "Loading results for {0}");

        private static readonly string stageStr =
            Localizer.Str("TasksControl_2", "Stage");

        private static readonly string targetCompletionDateStr = Localizer.Str(
            "TasksControl_3", "Target Completion Date for {0}, Stage {1}");
        private static readonly string targetCompletionDateTooltipStr = Localizer.Str(
            "TasksControl_4", "Click to set target completion date for stage");
        private static readonly string completedStageStr = Localizer.Str(
            "TasksControl_5", "Completed");
        private static readonly string inProgressStageStr = Localizer.Str(
            "TasksControl_6", "In Progress");
        private static readonly string notStartedStageStr = Localizer.Str(
            "TasksControl_7", "Not started");
        private static readonly string completedChaptersStr = Localizer.Str(
            "TasksControl_8", "Completed:");
        private static readonly string completedProjectStr = Localizer.Str(
            "TasksControl_9", "Project task completed");
        private static readonly string incompleteProjectStr = Localizer.Str(
            "TasksControl_10", "Project task incomplete");
        private static readonly string completedBookStr =
            Localizer.Str("TasksControl_11", "completed");
        private static readonly string incompleteBookStr =
            Localizer.Str("TasksControl_12", "incomplete");
        private static readonly string chapterAssignmentDlgTitleWithAssignedUser = Localizer.Str(
            "TasksControl_13", "{0}: Chapters Assigned to {1}");
        private static readonly string selectCompletedChaptersTooltipStr = Localizer.Str(
            "TasksControl_14", "Click to select completed chapters");
        private static readonly string postponeStr = Localizer.Str(
            "TasksControl_15", "Postpone...");
        private static readonly string unpostponeStr = Localizer.Str(
            "TasksControl_16", "Undo Postpone");
        private static readonly string postonedStageStr = Localizer.Str(
            "TasksControl_17", "Postponed to Stage {0}");
        private static readonly string noVerseTextStr = Localizer.Str(
            "TasksControl_18", "All verses empty");
        private static readonly string noChaptersStr = Localizer.Str(
            "TasksControl_19", "none");
        private static readonly string noAvailableTasksStr = Localizer.Str(
            "TasksControl_20", "{0} does not have any task assignments in {1}.");
        private static readonly string selectedScripturePortionStr = Localizer.Str(
            "TasksControl_21", "the selected scripture passages");
        private static readonly string completedChaptersDialogTitleStr = Localizer.Str(
            "TasksControl_22", "{0}: Completed Chapters");
        private static readonly string completeBookTaskTooltipStr = Localizer.Str(
            "TasksControl_23", "Mark book task as complete");
        private static readonly string uncompleteBookTaskTooltipStr = Localizer.Str(
            "TasksControl_24", "Mark book task as incomplete");
        private static readonly string completeProjectTaskTooltipStr = Localizer.Str(
            "TasksControl_25", "Mark project task as complete");
        private static readonly string uncompleteProjectTaskTooltipStr = Localizer.Str(
            "TasksControl_26", "Mark project task as incomplete");
        private static readonly string noChaptersToAssignTooltipStr = Localizer.Str(
            "TasksControl_27", "No chapters currently available for assignment");
        private static readonly string stillUnassignedTooltipStr = Localizer.Str(
            "TasksControl_28", "Still unassigned:");
        private static readonly string addUserTooltipStr = Localizer.Str(
            "TasksControl_29", "Add another team member, to assign them specific chapters");
        private static readonly string addChapterTooltipStr = Localizer.Str(
            "TasksControl_30", "Add one completed chapter.");
        private static readonly string removeChapterTooltipStr = Localizer.Str(
            "TasksControl_31", "Remove one completed chapter.");
        private static readonly string addAllChaptersTooltipStr = Localizer.Str(
            "TasksControl_32", "Set all assigned chapters to complete.");
        private static readonly string addRemainingChaptersTooltipStr = Localizer.Str(
            "TasksControl_33", "Set all remaining chapters to complete.");
        private static readonly string removeAllChaptersTooltipStr = Localizer.Str(
            "TasksControl_34", "Set all assigned chapters to incomplete.");
        private static readonly string unassignedUserStr = UserFilter.GetLocalizedUsername(string.Empty);

        private static readonly string unrecognizedTaskOrCheckStr = Localizer.Str(
            "TasksControl_35", "Unrecognized task or check");
        private static readonly string blockedTasksTooltipStr = Localizer.Str(
            "TasksControl_36", "Click to show blocked tasks");
        private static readonly string blockableTasksTooltipStr = Localizer.Str(
            "TasksControl_37", "Click to hide blocked tasks");
        private static readonly string waitingForBookTaskStr =
            Localizer.Str("TasksControl_38", "Waiting for task:");

        private static readonly string waitingForBookTaskTooltipStr =
            Localizer.Str("TasksControl_39", "Click to highlight task: \"{0}\"");

        private static readonly string blockedByStageStr =
            Localizer.Str("TasksControl_40", "Blocked by stage:");

        private static readonly string waitingForStageStr =
            Localizer.Str("TasksControl_41", "Waiting for stage:");
        private static readonly string waitingForStageTooltipStr =
            Localizer.Str("TasksControl_42", "Click to highlight stage: \"{0}\"");
        private static readonly string waitingForTaskStr =
            Localizer.Str("TasksControl_43", "Waiting for task:");
        private static readonly string waitingForCheckStr =
            Localizer.Str("TasksControl_44", "Waiting for check:");
        private static readonly string oneChapterWaitingForStageStr
            = Localizer.Str("TasksControl_45", "Waiting for stage: \"{1}\"\nChapter {0}");
        private static readonly string chaptersWaitingForStageStr
            = Localizer.Str("TasksControl_46", "Waiting for stage: \"{1}\"\nChapters {0}");
        private static readonly string chaptersWaitingStr =
            Localizer.Str("TasksControl_47", "Waiting:");
        private static readonly string oneChapterWaitingForTaskStr
            = Localizer.Str("TasksControl_48", "Waiting for task: \"{1}\"\nChapter {0}");
        private static readonly string chaptersWaitingForTaskStr
            = Localizer.Str("TasksControl_49", "Waiting for task: \"{1}\"\nChapters {0}");

        private static readonly string bookStr = Localizer.Str("TasksControl_50", "Book: ");
        private static readonly string previousBookStr = Localizer.Str("TasksControl_51", "Previous book: ");
        private static readonly string nextBookStr = Localizer.Str("TasksControl_52", "Next book: ");
        private static readonly string priorityStr = Localizer.Str("TasksControl_53", "Priority: ");
        private static readonly string previousPriorityStr = Localizer.Str("TasksControl_54", "Previous priority: ");
        private static readonly string noPreviousPriorityStr = Localizer.Str("TasksControl_55", "No previous priority");
        private static readonly string noPreviousPriorityAssignmentStr = Localizer.Str("TasksControl_56", "No previous assignment");
        private static readonly string noPreviousBookStr = Localizer.Str("TasksControl_57", "No previous book");
        private static readonly string noPreviousBookAssignmentStr = Localizer.Str("TasksControl_58", "No previous book assignment");
        private static readonly string nextPriorityStr = Localizer.Str("TasksControl_59", "Next priority: ");
        private static readonly string noNextPriorityStr = Localizer.Str("TasksControl_60", "No next priority");
        private static readonly string noNextPriorityAssignmentStr = Localizer.Str("TasksControl_61", "No next assignment");
        private static readonly string noNextBookStr = Localizer.Str("TasksControl_62", "No next book");
        private static readonly string noNextBookAssignmentStr = Localizer.Str("TasksControl_63", "No next book assignment");
        private static readonly string currentBookStr = Localizer.Str("TasksControl_64", "Current book:");
        private static readonly string currentPriorityStr = Localizer.Str("TasksControl_65", "Current priority:");
        private static readonly string customFilterStr = Localizer.Str("TasksControl_66", "Custom filter:");
        private static readonly string unsavedFilterStr = Localizer.Str("TasksControl_67", "Unsaved filter:");

        private readonly ScrText scrText;
        private readonly ReadOnlyProjectProgressInfo progress;
        private readonly ProgressViewType viewType;
        private readonly TaskAndCheckProgressManager manager;
        private SelectedBooks lastSelectedBooks;
        protected SelectedPassages passages;
        private SelectedPassages singleBookPassages;
        protected BookPriority singleBookPortion;
        protected int singleBookNum;
        protected int singleBookNumChapters;

        private bool hideCompletedTasks;
        private bool hideBlockedTasks;
        private bool hasBlockedTasks;
        private bool hasCompletedTasks;
        private bool displayingRecentlyCompletedTasks;
        private bool optionalCheckDisplayed;
        private SelectedBooks prevBook, nextBook;
        private bool selectedPriorityIsFirstDefined, selectedPriorityIsLastDefined;
        private bool selectedBookIsFirst, selectedBookIsLast;
        private List<int> expandedStageIndices; // Used to force a stage to be expanded, other than the automatic one we first expand.
        private System.Windows.Forms.Timer timer;
        private int expandedMyTasksLimit, unexpandedMyTasksLimit;

        private static readonly string taskColumnStr = Localizer.Str(
            "TasksControl_68", "Required Tasks/Checks");

        private static readonly string assignmentColumnStr = Localizer.Str(
            "TasksControl_69", "Assigned to");

        private static readonly string statusColumnStr = Localizer.Str(
            "TasksControl_70", "Status");

        private string highlightedTaskId, highlightedStageId;

        private static MarkdownInfoForm markdownInfoForm;

        public static bool HandleCompletedChaptersForTask(ProgressInfo progInfo, TaskAndCheckProgressManager mgr,
                                                           int bookNum, Task task)
        {
            Stage stage = progInfo.GetStage(progInfo.GetStageIndexForTask(task.Id));
            var prog = mgr.GetOrCreate(bookNum);
            // Results must be updated for this task's stage before the completed chapters are
            // recomputed from them.
            prog.UpdateResults(task, stage.Id);
            // See if completed chapters changed. If it did, recompute the set of completed chapters.
            bool result = prog.RecordCompletedChapters();
            prog.UpdatePermissionsForUsers();
            return result;
        }

        public override Control ParentControl => lstTasksAndChecks;

        #region ProgressUserControl Overrides

        /// <summary>
        /// Requires passages, which Setup sets first.
        /// </summary>
        public override string LoadMessage => string.Format(loadMessageStr, passages.Summary());

        public override UndoRedoStack UndoRedoStack => undoRedoStack;

        public override bool SupportsPrinting => false;

        public override bool SupportsSettings => false;

        public override void Setup(SelectedBooks newBooks, IViewSettings viewSettings = null)
        {
            recentlyUpdatedTasks.Clear();
            // Ensure that if box is created with same books, not to reinitialize. Used in Summary navigation to not lose context when navigating back.
            if (!newBooks.Equals(lastSelectedBooks))
            {
                // Remember what we're setting up
                lastSelectedBooks = newBooks;
                // Create that List<BookPriority> wrapper
                passages = newBooks.UsesTranslationPriority ? new SelectedPassages(newBooks.PriorityList.Select(p => p.Id).ToList(), scrText) : new SelectedPassages(newBooks.GetViewedBooks());

                // Suppose we changed to a new set of selected books, the expanded stage index no longer applies.
                expandedStageIndices = null;
                singleBookPassages = null;
            }
            // Extra caching that is only relevant when we only have one book
            if (passages.IsSingleBook)
            {
                singleBookPortion = passages.AllPassages.Single();
                singleBookNum = singleBookPortion.BookNum;
                // The chapter count is the last chapter any user may edit, not necessarily the
                // book's full chapter count.
                singleBookNumChapters = scrText.GetLastChapterEditableByAnyUser(singleBookNum);
            }
            else
            {
                singleBookPortion = null;
                singleBookNum = singleBookNumChapters = -1;
            }

            var tasksViewSettings = viewSettings as TasksViewSettings;
            if (tasksViewSettings != null)
            {
                // For a single book, we know what specific stage we want, so we can
                // expand it. If we want "no" stage, leave it that way.
                ExpandedStageIndices.Clear();
                // The requested stage index is used as given, including one meaning no stage;
                // SetupAllTasks then leaves it alone because the list is non-null.
                ExpandedStageIndices.Add(tasksViewSettings.ExpandedStageIndex);
                // A book number of zero or less keeps the current selection; a positive one
                // replaces passages with just that book.
                if( tasksViewSettings.BookNum > 0 )
                {
                    // Switch into one-book mode for that book
                    passages = new SelectedPassages(new[]{ new BookPriority(tasksViewSettings.BookNum)});
                    ChangedSelectedBooks(new SelectedBooks(tasksViewSettings.BookNum));
                }
            }
        }

        public override void TranslationPrioritiesChanged()
        {
            // This will force the next call of Setup() to perform its complete translation-priority-dependent recalculations.
            lastSelectedBooks = null;
        }

        public override bool HandleNothingToDisplay()
        {
            // Nothing is loaded yet, so report nothing to display without touching the list.
            if (progress == null || passages == null)
            {
                return true;
            }
            // True when no viewed book is in the planned books.
            if (passages.BooksWithSelection.All(bookNum => !progress.PlannedBooks.IsSelected(bookNum)))
            {
                // My Tasks for a single unplanned book still lays out its own view, which offers
                // the previous and next planned bookmarks.
                if (viewType == ProgressViewType.MyTasks && passages.BooksWithSelection.Count() == 1)
                {
                    return false;
                }
                // A single item holds the message that nothing is planned.
                lstTasksAndChecks.ItemCount = 1;
                return true;
            }
            return false;
        }

        #endregion
        #region UI Management

        public override void LoadData()
        {
            incompleteAssignmentsByPortion.Clear();

            foreach (var bookNum in passages.BooksWithSelection)
            {
                var taskProgress = manager.GetOrCreate(bookNum);

                // Ensure immediately that the results are up to date
                if (progress != null && taskProgress.TotalTasks != progress.TotalRecognizedTasksAndChecks)
                {
                    // Something else changed in the project
                    manager.ClearCache(bookNum);
                    taskProgress = manager.GetOrCreate(bookNum);
                }
                // Completed chapters are recorded before permissions are updated, since
                // permissions may depend on them; the same order is used in
                // HandleCompletedChaptersForTask.
                taskProgress.RecordCompletedChapters();
                taskProgress.UpdatePermissionsForUsers();
            }
        }

        public override void SaveChanges()
        {
            // Nothing to do
            return;
        }

        public override void LayoutView()
        {
            // Create the necessary rows for the view
            switch (viewType)
            {
                case ProgressViewType.AllTasks:
                    SetupAllTasks();
                    break;
                case ProgressViewType.MyTasks:
                    // Custom filters go first because they may be priority or book based;
                    // SetupMyTasksForCustomFilter chooses between those two by whether priority
                    // ids are present.
                    if (lastSelectedBooks.PassageType == PassageType.CustomFilter_NoBooks || lastSelectedBooks.PassageType == PassageType.CustomFilter_ForcedToBooks)
                    {
                        SetupMyTasksForCustomFilter();
                    }
                    else if (lastSelectedBooks.UsesTranslationPriority)
                    {
                        SetupMyTasksForPriority();
                    }
                    else
                    {
                        SetupMyTasksForBooks();
                    }
                    break;
            }
            // Rows are rebuilt after every layout, so expansion and hiding state set above take
            // effect at once.
            CreateRows();
        }

        protected void ToggleOptionalChecks( string stageId )
        {
            if( optionalChecksExpanded.Contains( stageId ))
                optionalChecksExpanded.Remove( stageId);
            else
                optionalChecksExpanded.Add( stageId );
            CreateRows();
        }

        private void ToggleHideOptions()
        {
            ContextMenuStrip popupMenu = new ContextMenuStrip();
            popupMenu.ShowImageMargin = false;
            popupMenu.ShowCheckMargin = false;
            // Attaching the menu to the list replaces any earlier one, so each call builds a fresh
            // menu from the current flags.
            lstTasksAndChecks.ContextMenuStrip = popupMenu;

            if(hasCompletedTasks)
            {
                // The label reads "Show" only when completed tasks are hidden and no recently
                // completed ones are on display.
                popupMenu.Items.Add( new ToolStripMenuItem((hideCompletedTasks && !displayingRecentlyCompletedTasks) ? Localizer.Str("TasksControl_71", "Show completed tasks") : Localizer.Str("TasksControl_72", "Hide completed tasks"), null, (sender, args) => ToggleCompletedTasks()));
            }
            if(hasBlockedTasks)
            {
                popupMenu.Items.Add( new ToolStripMenuItem(hideBlockedTasks ? Localizer.Str("TasksControl_73", "Show blocked tasks") : Localizer.Str("TasksControl_74", "Hide blocked tasks"), null, (sender, args) => ToggleBlockedTasks()));
            }

            popupMenu.Show(Control.MousePosition);

        }

        private void ToggleBlockedTasks()
        {
            hideBlockedTasks = !hideBlockedTasks;
            CreateRows();
        }

        private void ToggleBookPortion(int bookPortionId)
        {
            if( expandedBookPriorities.Contains( bookPortionId))
                expandedBookPriorities.Remove( bookPortionId);
            else
                expandedBookPriorities.Add( bookPortionId );
            CreateRows();
        }

        private void ToggleCompletedTasks()
        {
            // No matter what we do, if we've got a list of recently completed/updated things, we're going to remove it.
            recentlyUpdatedTasks.Clear();
            // If we're trying to hide tasks, it applies to the whole project, so no changes required, just redisplay
            if (!displayingRecentlyCompletedTasks)
            {
                hideCompletedTasks = !hideCompletedTasks;
                // The choice is saved per project, keyed by the project's Guid, and restored by
                // the constructor.
                settings.HideCompletedProjectTasks[scrText.Guid] = hideCompletedTasks;
                MementoUI.Set(this, settings);
            }
            CreateRows();
        }

        #endregion
        #region Creating Rows

        /// <summary>
        /// Set up which stages are expanded in the project view
        /// </summary>
        protected void SetupAllTasks()
        {
            // Only the All Tasks layout calls this, so the guard matters only if it is called from
            // elsewhere.
            if (viewType == ProgressViewType.MyTasks)
                return; // This is not relevant for MyTasks, since there we're showing tasks for books.

            // A non-null list means stages were chosen explicitly through Setup; keep them.
            if (expandedStageIndices != null)
                return;  // The expanded stages were specifically set already

            ExpandedStageIndices.Clear();
            // We may have multiple books selected; we want a mixture of the stages that are
            // active in those projects
            foreach( var bookNum in passages.BooksWithSelection)
            {
                var taskProgress = manager.GetOrCreate(bookNum);
                // Active stages are all the stages that have some tasks. Most stages have at least
                // the project task, but since the project task can be unselected, some stages won't
                // have any tasks for some projects.
                // We also need to watch out for the possibility that the scripture portion being viewed has not
                // yet reached a given stage anyway. In that case, typically nobody will be allowed to execute
                // any tasks in the stage, so ideally we shouldn't show those. That's why ActiveStages
                // is based on what verses have been written to, rather than simply what tasks are selected.
                foreach (var stageIndex in taskProgress.ActiveStages)
                {
                    if (!ExpandedStageIndices.Contains(stageIndex))
                        ExpandedStageIndices.Add(stageIndex);
                }
            }
            // No book has an active stage, so expand the first incomplete stage of the first book
            // that has one; a result below zero means that book has none.
            if (ExpandedStageIndices.Count == 0)
            {
                foreach( var bookNum in passages.BooksWithSelection)
                {
                    // We don't want to do this if we couldn't find any, but we found some in the ActiveStages.
                    var index = progress.GetFirstIncompleteStageIndex(bookNum);
                    if( index >= 0 )
                    {
                        ExpandedStageIndices.Add(index);
                        break;
                    }
                }
            }
        }

        private void SetupMyTasksForBooks()
        {
            // Figure out whether there are any available earlier and later book assignments to serve as bookmarks for the current user
            prevBook = nextBook = null;
            int bookNum = passages.BooksWithSelection.First(), prevBookNum;
            if (!progress.PlannedBooks.IsSelected(bookNum))
            {
                // When the first viewed book is not itself planned, start from the nearest planned
                // book below it; if none exists, the book number is kept, which marks the
                // selection as first.
                prevBookNum = progress.PlannedBooks.SelectedBookNumbers.Where(b => b < bookNum).DefaultIfEmpty(bookNum).Max();
                selectedBookIsFirst = bookNum == prevBookNum;
            }
            else
            {
                prevBookNum = progress.PlannedBooks.PreviousSelected(bookNum);
                selectedBookIsFirst = bookNum == prevBookNum;
            }

            // Search backwards
            do
            {
                // The viewed book itself is never offered as the previous bookmark, even when it
                // has assignments.
                if (prevBookNum != bookNum && HasAssignmentInBook(prevBookNum))
                {
                    prevBook = new SelectedBooks(prevBookNum);
                    break;
                }
                int lastPrevBookNum = prevBookNum;
                prevBookNum = progress.PlannedBooks.PreviousSelected(prevBookNum);
                // PreviousSelected returns its argument unchanged once there is no earlier planned
                // book, so an unchanged value is the only exit from the backward search.
                if (prevBookNum == lastPrevBookNum)
                {
                    break;  // We've reached the first book
                }
            } while (true);

            // The forward search anchors on the last viewed book, so a range of several books is
            // skipped over as a whole.
            bookNum = passages.BooksWithSelection.Last();
            int nextBookNum;
            if (!progress.PlannedBooks.IsSelected(bookNum))
            {
                // Mirror of the backward case: with no planned book above the last viewed book,
                // the book number is kept and the selection counts as last.
                nextBookNum = progress.PlannedBooks.SelectedBookNumbers.Where(b => b > bookNum).DefaultIfEmpty(bookNum).Min();
                selectedBookIsLast = bookNum == nextBookNum;
            }
            else
            {
                nextBookNum = progress.PlannedBooks.NextSelected(bookNum);
                selectedBookIsLast = bookNum == nextBookNum;
            }


            // Search forwards
            do
            {
                if (nextBookNum != bookNum && HasAssignmentInBook(nextBookNum))
                {
                    nextBook = new SelectedBooks(nextBookNum);
                    break;
                }
                int lastNextBookNum = nextBookNum;
                nextBookNum = progress.PlannedBooks.NextSelected(nextBookNum);
                // NextSelected likewise returns its argument at the last planned book, ending the
                // forward search.
                if (nextBookNum == lastNextBookNum)
                {
                    break;  // We've reached the last book
                }
            } while (true);
        }

        private bool HasAssignmentInBook(int bookNum)
        {
            // Work assigned to the team as a whole counts as an assignment for the selected user
            // when choosing previous and next bookmarks.
            return progress.HasAssignmentInBook(bookNum, SelectedUser, false) || progress.HasAssignmentInBook(bookNum, "Team", false);
        }

        private void SetupMyTasksForCustomFilter()
        {
            if (passages.PriorityIds.Any())
            {
                SetupMyTasksForPriority();
            }
            else
            {
                SetupMyTasksForBooks();
            }
        }

        private void SetupMyTasksForPriority()
        {
            // Initialize state
            prevBook = nextBook = null;
            // Both flags start true so that an early return leaves the view with no previous or
            // next priority to step to.
            selectedPriorityIsFirstDefined = selectedPriorityIsLastDefined = true;

            // For priorities, the priorities we might track are all the ones that are defined.
            // Even though we don't display books that are not active for this stage, we are
            // going to anchor the three priorities around the priority we are displaying.
            var definedPriorities = TranslationPriorities.Get(scrText).DefinedPriorities.ToList();

            // Can be more than one priority viewed concurrently using book collection set using Choose Books dialog.
            var priorityIndices = passages.PriorityIds.Select(priorityId => definedPriorities.FindIndex(p => p.Id == priorityId)).Where(index => index >= 0).OrderBy(index => index).ToList();
            // No viewed priority is still defined, so both bookmarks stay null and both first and
            // last flags stay true.
            if (priorityIndices.Count == 0)
            {
                // Probably don't want to expand the books that are showing in any way
                return;
            }

            // Lowest and highest priorities being currently viewed.
            int priorityIdx = priorityIndices[0];
            int endPriorityIdx = priorityIndices[priorityIndices.Count - 1]; // We're assuming we've got a reasonable number of priorities. If we ever get a huge amount, beware inefficient accessors.

            // Now look at the ones before the ones that we're displaying to see which one has a task for the currently selected user.
            // We need to do this first, because if we are displaying everything before priority 0, we don't need to look for one.
            selectedPriorityIsFirstDefined = priorityIdx == 0;
            // Walks downward from the priority just below the lowest viewed one and stops at the
            // nearest that has work for the selected user; priorities in between are skipped even
            // if they exist.
            for (int i = priorityIdx- 1; i>= 0; i--)
            {
                // Weird way of calling, but it gets the right method TranslationPriority/String rather than NullPriority/String.
                if(manager.PriorityHasWork(definedPriorities[i], SelectedUser))
                {
                    prevBook = new SelectedBooks(definedPriorities[i], PassageType.MyTasksForPriority);
                    break;
                }
            }

            // The last flag is about position among defined priorities, not about whether a later
            // priority has work; nextBook may be null while this is false.
            selectedPriorityIsLastDefined = endPriorityIdx == definedPriorities.Count - 1;
            // Searches upward from just past the highest viewed priority, e.g. viewing indices 2
            // and 4 of 7 checks indices 5 and 6.
            for( int i = endPriorityIdx + 1; i < definedPriorities.Count; i++)
            {
                if( manager.PriorityHasWork( definedPriorities[i], SelectedUser ))
                {
                    nextBook = new SelectedBooks( definedPriorities[i], PassageType.MyTasksForPriority);
                    break;
                }
            }
        }

        /// <summary>
        /// Create rows for each of the tasks and stages. Must be called again whenever whether or not
        /// any tasks are complete changes.
        /// </summary>
        private void CreateRows()
        {

            // Called from idle callbacks and menu handlers that may run after disposal.
            if (IsDisposed == false)
            {
                if (viewType == ProgressViewType.AllTasks)
                {
                    CreateAllTasksRows();
                }
                else if (viewType == ProgressViewType.MyTasks)
                {
                    CreateMyTasksRows();
                }
                // The item count is set from rows only after they are rebuilt, so the list never
                // asks for a row that does not exist.
                lstTasksAndChecks.ItemCount = rows.Count;
            }
        }

        #endregion

    }
}

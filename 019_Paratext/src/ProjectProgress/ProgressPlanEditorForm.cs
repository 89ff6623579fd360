/*
 * Builds a modal WinForms dialog that shows a ProgressInfo plan of stages and tasks and lets
 * administrators add, remove and tune them along with their progress checks and per-book effort
 * values. The constructors are layered: the private parameterless one builds the controls and
 * orders the schema checks, the common one wires the plan list, captures label templates and
 * applies permissions, and the public ones add a project-specific plan updater or a project-less
 * "Save as..." mode. Edits go through planList or straight into the shared progress object,
 * followed by a reload of stages and tasks and UpdateState. OK saves through SaveProgress and then
 * refreshes user permissions per book, while Cancel either saves, stays open, or discards through
 * CancelChanges and a project reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.Help;
using Paratext.Base.ProjectProgress;
using Paratext.Base.Themes;
using Paratext.Checking;
using Paratext.Checks;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectProgress;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.Scripture;
using Stage = Paratext.Data.ProjectProgress.Stage;
using Check = Paratext.Data.ProjectProgress.Check;

namespace Paratext.ProjectProgress
{
    /// <summary>
    /// ProgressPlanEditorForm allows a user to view and edit a project plan including stages, tasks, and progress checks.
    /// </summary>
    public partial class ProgressPlanEditorForm : Form, IModalWindow
    {
        #region member variables
        /// <summary>
        /// Position of the effort page within tabTaskProperties; the common constructor uses it to
        /// keep a reference to that page in effortsPage.
        /// </summary>
        private const int effortTabIndex = 1;

        private readonly string effortErrorMessage =
            Localizer.Str("Verses per day must not increase with the increase in book difficulty.");
        private readonly string defaultTaskName = Localizer.Str("Task (New)");
        private readonly string defaultStageName = Localizer.Str("Stage (New)");
        private readonly string neverOptionalText = Localizer.Str("Never");

        private readonly ScrText scrText;
        private readonly ProgressInfo progress;
        private readonly PlanVersionUpdater planUpdater;
        /// <summary>
        /// A set of IDs of tasks that are recently added to the plan.
        /// Prevents saving those tasks in plan change notification
        /// as modification instead of addition.
        /// </summary>
        private HashSet<string> newTasks = new HashSet<string>();

        /// <summary>
        /// Format templates read from the designer text of labels and link labels in the common
        /// constructor, kept apart from the controls so the original placeholder text stays
        /// available separately from the controls' current Text.
        /// </summary>
        private string templateProjectNotes;
        private string templateMissingVersesInBT;
        private string templateOutOfDateInBT;
        private string templateCurrentTask;
        private string templateEasiestBooks;
        private string templateEasyBooks;
        private string templateModerateBooks;
        private string templateDifficultBooks;
        /// <summary>
        /// Preview titles formatted with the project name (empty when there is no project) and the
        /// best name of the selected stage or task.
        /// </summary>
        private string stageTitleTemplate = Localizer.Str("{0} Stage: {1} Preview");
        private string taskTitleTemplate = Localizer.Str("{0} Task: {1} Preview");
        /// <summary>
        /// Preview page template: placeholder 0 takes style sheet text and placeholder 1 the body
        /// markup, and the body is rendered non-editable with normal white-space wrapping.
        /// </summary>
        private const string basePreviewHtml =
            "<html>\r\n" +
            "<head>\r\n" +
            "<style type=\"text/css\">\r\n" +
            "{0}\r\n" +
            "</style>\r\n" +
            "</head>\r\n" +
            "<body style=\"white-space: normal;\" contenteditable=\"false\">\r\n" +
            "{1}\r\n" +
            "</body>\r\n" +
            "</html>";
        private const string basePreviewCss =
            "{\r\n"+
            "    font-family: \"Verdana\";\r\n" +
            "    font-size: 100%; /* 16px */\r\n" +
            "    margin: 0;\r\n" +
            "    border: 0;\r\n" +
            "    padding: 0;\r\n" +
            "}";

        /// <summary>
        /// Schema checks in the display order built by the parameterless constructor: all
        /// even-indexed checks first, then all odd-indexed ones.
        /// </summary>
        private readonly List<ScriptureCheckBase> validProgressChecks = new List<ScriptureCheckBase>();
        private readonly TabPage effortsPage;
        private readonly DisplayValueList taskStartList;
        private readonly DisplayValueList taskCompleteList;
        private readonly DisplayValueList taskEditingList;
        private bool stageComboLoading;
        private bool ignoreInterlinearIndexChanged;
        private readonly Dictionary<ComboBoxValue, Stage> assignedRequiredStages;
        private readonly Dictionary<ComboBoxValue, Stage> assignedOptionalStages;
        private readonly Dictionary<object, ComboBox> optionalComboByTag;
        private bool updatingEffort;
        private bool stageNameChanged;
        private bool isAdministrator;

        #endregion

        #region controls

        private IContainer components;
        private TableLayoutPanel tblMainLayout;
        private Label lblPlanName;
        private Button cmdOK;
        private Button cmdCancel;
        private ParatextTabControl tabTasksChecks;
        private TabPage tabTasks;
        private TableLayoutPanel tblTasksTabLayout;
        private Button cmdAddTask;
        private Button cmdAddStage;
        private TabPage tabChecks;
        private TabControl tabTaskProperties;
        private TabPage tabBasicPage;
        private TableLayoutPanel tblBasicLayout;
        private Button cmdRemoveTask;
        private Label lblTaskStart;
        private ComboBox cmbTaskStart;
        private Label lblTaskComplete;
        private ComboBox cmbMarkComplete;
        private Label lblRequiresEditing;
        private ComboBox cmbRequiresEditing;
        private TabPage tabEffortPage;
        private TableLayoutPanel tblEffort;
        private Label lblEffortInstructions;
        private Label lblCurrentTask;
        private Label lblExpectedProgress;
        private TableLayoutPanel tblChecks;
        private GroupBox grpBasicChecks;
        private TableLayoutPanel tblBasicChecksLayout;
        private GroupBox grpUnresolvedNotes;
        private TableLayoutPanel tblUnresolvedNotes;
        private Label lblProjectNotes;
        private Label lblSpellingNotes;
        private Label lblBiblicalTermNotes;
        private ComboBox cmbProjectNotes;
        private ComboBox cmbSpellingDiscussion;
        private ComboBox cmbBiblicalTermDiscussion;
        private GroupBox grpBackTranslation;
        private TableLayoutPanel tblBackTranslation;
        private GroupBox grpSpelling;
        private TableLayoutPanel tblSpelling;
        private Label lblUnknownWords;
        private Label lblIncorrectWords;
        private ComboBox cmbUnknownWords;
        private ComboBox cmbIncorrectWords;
        private GroupBox grpOther;
        private TableLayoutPanel tblOther;
        private Label lblParallelPassages;
        private Label lblInterlinear;
        private Label lblBiblicalTerms;
        private ComboBox cmbParallelPassages;
        private ComboBox cmbInterlinearStatus;
        private ComboBox cmbBiblicalTerms;
        private ErrorProvider errorProvider;
        private NumericUpDown nupEasiest;
        private NumericUpDown nupEasy;
        private NumericUpDown nupModerate;
        private NumericUpDown nupDifficult;
        private LinkLabel lnkEasiestBooks;
        private LinkLabel lnkEasyBooks;
        private LinkLabel lnkModerateBooks;
        private LinkLabel lnkDifficultBooks;
        private Button btnManagePlans;
        private Button cmdCopyEffort;
        private ToolTip toolTip;
        private TextBox txtPlanName;
        private ThemedHelpButtonProxy themedHelpButton1;
        private PlanListControl planList;
        private Panel tabChecksPanel;
        private RibbonWarningMessage rbnTaskChanged;
        private RibbonWarningMessage rbnNewPlanVersion;
        private UndoPlanUpdateRibbon rbnUndoUpdate;
        private ComboBox cmbProjectNotesOpt;
        private ComboBox cmbSpellingDiscussionOpt;
        private ComboBox cmbBiblicalTermDiscussionOpt;
        private ComboBox cmbUnknownWordsOpt;
        private ComboBox cmbIncorrectWordsOpt;
        private ComboBox cmbParallelPassagesOpt;
        private ComboBox cmbInterlinearStatusOpt;
        private ComboBox cmbBiblicalTermsOpt;
        private TableLayoutPanel tblCheckInstructions;
        private Label lblRequiredChecksHeading;
        private Label lblOptionalCheckHeading;
        private SIL.Windows.Forms.Widgets.AutoHeightLabel lblOptionalChecksDesc;
        private ThemeExtender theme;
        private NameAndDescriptionControl nadControl;
        private SIL.Windows.Forms.Widgets.AutoHeightLabel lblRequirdChecksDesc;

        #endregion

        #region constructors and form overrides

        /// <summary>
        /// Initializes a new instance of the ProgressPlanEditorForm class.
        /// </summary>
        private ProgressPlanEditorForm() // WFD
        {
            // Controls must exist before localization and before the common constructor reads
            // label texts as templates.
            InitializeComponent();
            // The IDE doesn't support the concept of localizable controls inside multiple C# classes
            // https://stackoverflow.com/questions/11447176/should-i-be-able-to-design-a-winforms-windows-user-control-using-inheritance-in
            NetLoc.ParatextLocalizer.Ctrl(this);

            // Start by getting the list of all stage checks per known check type
            var allProgressChecks = BasicChecks.GetAllChecks(CheckType.Schema).ToList();

            // Reorders the check list by taking every second item from index 0, then every second
            // item from index 1; for checks A, B, C, D, E the result is A, C, E, B, D.
            for (var i = 0; i < allProgressChecks.Count; i += 2)
            {
                validProgressChecks.Add(allProgressChecks[i]);
            }

            for (var i = 1; i < allProgressChecks.Count; i += 2)
            {
                validProgressChecks.Add(allProgressChecks[i]);
            }
        }


        /// <summary>
        /// Initializes a new instance of the ProgressPlanEditorForm class.
        /// </summary>
        /// <param name="progressInfo">Project progress data to review or edit.</param>
        /// <param name="selectedStageIndex">Initially selected stage (optional)</param>
        public ProgressPlanEditorForm(ProgressInfo progressInfo, int selectedStageIndex = 0)
            : this(null, progressInfo, selectedStageIndex)
        {
            // Runs after the common constructor so it works on the fully set-up form; in this
            // project-less mode OK saves the plan under a new name, and help opens under the base
            // plan editor's form name.
            UpdateWindowTitle();
            themedHelpButton1.OverrideFormName = "BaseProjectPlanEditorForm";
            cmdOK.Text = Localizer.Str("Save as...");
        }

        /// <summary>
        /// Initializes a new instance of the ProgressPlanEditorForm class.
        /// </summary>
        /// <param name="scrText">ScrText of project to edit</param>
        /// <param name="selectedStageIndex">Initially selected stage (optional)</param>
        public ProgressPlanEditorForm(ScrText scrText, int selectedStageIndex = 0)
            : this(scrText, scrText.Progress, selectedStageIndex)
        {
            // Only the project constructor creates the plan updater, so it is null in the
            // project-less mode and is not available while the common constructor runs.
            planUpdater = new PlanVersionUpdater(scrText, scrText.Progress);
            planUpdater.SetVersionMessage(rbnNewPlanVersion);
        }

        /// <summary>
        /// The step of plan editing the form is opened for.
        /// </summary>
        public enum Phase
        {
            ReorderBooks
        }

        /// <summary>
        /// Opens the plan editor of the project for the given phase; the editor shows the whole
        /// plan from its first stage in every phase.
        /// </summary>
        public ProgressPlanEditorForm(ScrText scrText, Phase phase) : this(scrText)
        {
        }

        /// <summary>
        /// Common constructor from which the public constructors are layered.
        /// </summary>
        /// <param name="scrText">Optional ScrText of the project to edit</param>
        /// <param name="progress">Progress information to review or edit.</param>
        /// <param name="selectedStageIndex">Initially selected stage</param>
        private ProgressPlanEditorForm(
            ScrText scrText,
            ProgressInfo progress,
           int selectedStageIndex) : this()
        {
            // The common constructor chains to the parameterless one first, so every control and
            // validProgressChecks already exist here.
            DialogRestorer.Register(this);

            // The designer title is a format string; with no project, String.Format inserts an
            // empty string for the null name.
            Text = String.Format(Text, scrText?.Name);
            this.scrText = scrText;
            this.progress = progress;

            AutoDirectionAdapter.Adapt(txtPlanName);
            // Plan list changes feed back into this form: plan updates reload checks and state,
            // and update messages go to ShowUpdateMessage.
            planList.PlanUpdated += PlanListPlanUpdated;
            planList.DisplayUpdateMessage += ShowUpdateMessage;

            templateProjectNotes = lblProjectNotes.Text;
            templateMissingVersesInBT = Localizer.Str("Missing Verses ({0})");
            templateOutOfDateInBT = Localizer.Str("Out of Date Verses ({0})");
            templateCurrentTask = lblCurrentTask.Text;
            templateEasiestBooks = lnkEasiestBooks.Text;
            templateEasyBooks = lnkEasyBooks.Text;
            templateModerateBooks = lnkModerateBooks.Text;
            templateDifficultBooks = lnkDifficultBooks.Text;
            effortsPage = tabTaskProperties.TabPages[effortTabIndex];
            taskStartList = new DisplayValueList();
            taskCompleteList = new DisplayValueList();
            taskEditingList = new DisplayValueList();
            assignedRequiredStages = new Dictionary<ComboBoxValue, Stage>();
            assignedOptionalStages = new Dictionary<ComboBoxValue, Stage>();
            optionalComboByTag = new Dictionary<object, ComboBox>();
            // Editing a plan without a project counts as administrator; otherwise the project's
            // permissions decide, and this flag drives both the plan list and the read-only
            // lockdown below.
            isAdministrator = scrText == null || scrText.Permissions.AmAdministrator;
            planList.Setup(isAdministrator, progress, null, rbnTaskChanged, false);
            rbnUndoUpdate.SetUp(scrText, progress, RefreshDisplay);

            // An empty plan shows instructions instead of a list; for a non-empty plan the given
            // stage is selected with task index -1, which means the stage itself rather than one
            // of its tasks.
            if (progress.StageCount > 0)
            {
                planList.LoadStagesAndTasks(selectedStageIndex, -1);
            }
            else
            {
                planList.DisplayInstructions();
            }

            LoadCheckItems();

            // Availability fixing may save the plan, so it runs only for project-less plans or
            // users whose role is not observer, and only when there are stages to fix.
            if (progress.StageCount == 0)
            {
                ClearDetails();
            }
            else if (scrText == null || scrText.Permissions.HaveRoleNotObserver)
            {
                FixTasksAndNotifyUserIfAvailabilityChanged(progress, rbnTaskChanged);
            }

            UpdateState();

            // Non-administrators can view the plan, but not change anything.
            if (!isAdministrator)
            {
                // Chained assignment turns every edit control off in one statement; the name and
                // description editor gets isAdministrator separately when a selection is made.
                cmdAddStage.Enabled =
                cmdAddTask.Enabled =
                cmbTaskStart.Enabled =
                cmbRequiresEditing.Enabled =
                cmbMarkComplete.Enabled =
                cmdRemoveTask.Enabled = false;
                lnkEasiestBooks.Enabled =
                lnkEasyBooks.Enabled =
                lnkModerateBooks.Enabled =
                lnkDifficultBooks.Enabled =
                nupEasiest.Enabled =
                nupEasy.Enabled =
                nupModerate.Enabled =
                nupDifficult.Enabled =
                cmdCopyEffort.Enabled =
                cmdOK.Enabled =
                btnManagePlans.Enabled = false;
            }
        }

        /// <summary>
        /// Shows the form as a dialog and converts its DialogResult; a component that is not a
        /// Control is passed on as a null owner.
        /// </summary>
        public AlertResult ShowModalWindow(IComponent owningControl = null)
        {
            return FormUtils.ToAlertResult(ShowDialog(owningControl as Control));
        }

        /// <summary>
        /// Shared helper: when FixTaskAvailability reports any change, the plan is saved so the
        /// same fix is not repeated, but the ribbon warning appears only when that change is
        /// flagged as an error.
        /// </summary>
        public static void FixTasksAndNotifyUserIfAvailabilityChanged(
            ProgressInfo progressInfo,
            RibbonWarningMessage ribbonMessage)
        {
            if (progressInfo.FixTaskAvailability(out bool isError))
            {
                if (isError)
                {
                    var warningMessage = Localizer.Str("When loading the project plan, changes were made to the 'When can this task start' setting of at least one task.\n" +
                                                       "Please check this setting and update it if necessary. Any recorded progress has not been modified.");
                    ShowUpdateMessage(ribbonMessage, warningMessage);
                }

                // This one fix is worth saving the plan, which will prevent the message from appearing next time.
                progressInfo.Save(null);
            }
        }

        /// <summary>
        /// Null when nothing is selected in the plan list; otherwise Task is null when a stage row
        /// is selected.
        /// </summary>
        private ListItemInfo ActiveItemInfo => planList.CurrentItem;

        /// <summary>
        /// Stage names are checked before task names, so if stage 2 and a task in stage 1 both have
        /// duplicates, the stage name is returned.
        /// </summary>
        private string FirstDuplicateName => FirstDuplicateStageName ?? FirstDuplicateTaskName;

        /// <summary>
        /// Yields the best name of the first stage, in plan order, for which IsStageNameUnique is
        /// false, or null when every stage name passes.
        /// </summary>
        private string FirstDuplicateStageName
        {
            get
            {
                foreach (var stage in progress.Stages)
                {
                    if (!IsStageNameUnique(stage))
                    {
                        return stage.BestName;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Walks stages in order and returns the best name of the first task in the earliest stage
        /// that fails IsTaskNameUnique, or null if none fail.
        /// </summary>
        private string FirstDuplicateTaskName
        {
            get
            {
                foreach (var stage in progress.Stages)
                {
                    var badTask = stage.Tasks.FirstOrDefault(task => !IsTaskNameUnique(task));
                    if (badTask != null)
                    {
                        return badTask.BestName;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Lazy query over the checks of every stage that keeps back translation chapter/verse and
        /// status checks; it is re-evaluated on each enumeration, so it reflects the current
        /// stages.
        /// </summary>
        private IEnumerable<Check> BackTranslationChecks =>
            from s in progress.Stages
            from c in s.Checks
            where c.Type == TaskType.BackTranslationChapterVerse || c.Type == TaskType.BackTranslationStatus
            select c;


        /// <summary>
        /// Iterator that yields the project first and then each back translation found for it; with
        /// no project it yields nothing. The back translation list is materialized before the first
        /// one is yielded.
        /// </summary>
        private IEnumerable<ScrText> ProjectAndItsBackTranslations
        {
            get
            {
                if (scrText != null)
                {
                    yield return scrText;
                }

                var backTranslations = scrText?.FindBackTranslationScrTexts().ToList();
                if (backTranslations != null)
                {
                    foreach (var backTranslation in backTranslations)
                    {
                        yield return backTranslation;
                    }
                }
            }
        }

        /// <summary>
        /// Total count of tags from SafeGetTagsForProject over the project and all its back
        /// translations; zero when there is no project.
        /// </summary>
        private int ProjectNoteRowCount => ProjectAndItsBackTranslations.Sum(scr => SafeGetTagsForProject(scr).Count());

        #endregion

        #region control events

        /// <summary>
        /// Check items are reloaded only when the action text contains "stage" (case-sensitive),
        /// because checks belong to stages; every action refreshes state.
        /// </summary>
        private void PlanListPlanUpdated(string action)
        {
            if (action.Contains("stage"))
            {
                LoadCheckItems();
            }
            UpdateState();
        }

        /// <summary>
        /// Three display modes: nothing selected clears details; a stage row hides task-only
        /// controls and offers stage removal; a task row shows and loads task details.
        /// </summary>
        private void planList_SelectionChanged(int stageIndex, int taskIndex)
        {
            if (ActiveItemInfo == null)
            {
                ClearDetails();
            }
            else if (ActiveItemInfo.Task == null)
            {
                SetTaskItemsVisible(false);
                cmdRemoveTask.Text = Localizer.Str("Remove Stage");
                nadControl.PreviewTitle = string.Format(stageTitleTemplate, scrText?.Name ?? "",
                                                        ActiveItemInfo.Stage.BestName);
            }
            else
            {
                SetTaskItemsVisible(true);
                LoadTaskDetails();
                cmdRemoveTask.Text = Localizer.Str("Remove Task");
                nadControl.PreviewTitle = string.Format(taskTitleTemplate, scrText?.Name ?? "", ActiveItemInfo.Task.BestName);
            }
            // When nothing is selected, both conditional expressions evaluate to null through the
            // null-conditional operators, so the name and description editor receives null lists.
            nadControl.Setup(
                ActiveItemInfo?.Task == null ? ActiveItemInfo?.Stage.Names : ActiveItemInfo.Task.Names,
                ActiveItemInfo?.Task == null ? ActiveItemInfo?.Stage.Descriptions : ActiveItemInfo.Task.Descriptions,
                isAdministrator);

            // Effort values are revalidated for the newly selected item before state is refreshed.
            ValidateEffortValue();
            UpdateState();
        }

        /// <summary>
        /// Inserts a default manual-by-chapter task right after the selected task, or at position 0
        /// when a stage row is selected (task index -1 plus one).
        /// </summary>
        private void cmdAddTask_Click(object sender, EventArgs e)
        {
            if (ActiveItemInfo == null)
            {
                var fMsg = Localizer.Str("An existing item must be selected for task to be added to a stage.");
                var fTitle = Localizer.Str("Paratext");
                Alert.Show(this, fMsg, fTitle, AlertButtons.OK, AlertLevel.Warning);
                return;
            }

            if (!progress.AllowPlanToBeModified)
            {
                return;
            }

            // The task is named in the current UI language, and the name is made unique before the
            // task is added.
            string taskName = GetUniqueTaskName();
            var task = ActiveItemInfo.Stage.AddTask(TaskType.ManualByChapter, taskName,
                                                    Localizer.Default.LanguageId, ActiveItemInfo.TaskIndex + 1);

            // Defaults apply only to a task inserted at the top of a stage: in the first stage it
            // starts when the book starts, and in later stages it waits for the previous stage by
            // chapter, provided there is no project or the project's minimum data version supports
            // that mode. Example: with stage index 1 selected, the new task's prerequisite is the
            // Id of stage 0.
            if (ActiveItemInfo.TaskIndex == -1)
            {
                if (ActiveItemInfo.StageIndex == 0)
                {
                    task.Availability = AvailabilityType.WhenBookStarts;
                }
                else if (scrText == null || scrText.Settings.MinParatextDataVersion >= ParatextInfo.MinParatextVersionSupportingStageByChapter)
                {
                    task.Availability = AvailabilityType.WhenStageIsCompleteByChapter;
                    task.DependsOnPreviousStage = true;
                    task.PrerequisiteStageId = progress.GetStage(ActiveItemInfo.StageIndex - 1).Id;
                }
            }

            // Recorded as new so the save reports it as an addition rather than a modification.
            newTasks.Add(task.Id);
            progress.SetBasePlanModified();

            UpdateState();
            // Reselects the inserted task using indices read before the reload: same stage, task
            // index plus one.
            planList.LoadStagesAndTasks(ActiveItemInfo.StageIndex, ActiveItemInfo.TaskIndex + 1);
        }

        /// <summary>
        /// On a blank plan, Yes opens plan management instead of adding a stage, Cancel aborts, and
        /// the other answer falls through to add a stage; for non-empty plans the modification
        /// permission is checked instead.
        /// </summary>
        private void cmdAddStage_Click(object sender, EventArgs e)
        {
            if (progress.StageCount == 0)
            {
                var text = Localizer.Str("You have chosen to add a stage to a blank project plan. We recommend that you begin with an approved base plan.");
                var caption = Localizer.Str("Paratext");
                var btnYes = Localizer.Str("Select a base plan (recommended)");
                var btnNo = Localizer.Str("Continue with blank plan");
                using (var msg = new CustomDualButtonForm(text, caption, btnYes, btnNo, AlertLevel.Info))
                {
                    var answer = msg.ShowDialog();
                    if (answer == DialogResult.Yes)
                    {
                        btnManagePlans_Click(null, null);
                        return;
                    }

                    if (answer == DialogResult.Cancel)
                    {
                        return;
                    }
                }
            }
            else if (!progress.AllowPlanToBeModified)
            {
                return;
            }
            // The new stage goes right after the selected stage, or first when nothing is
            // selected, and is then selected as a stage row.
            int stageIndex = (ActiveItemInfo == null) ? 0 : ActiveItemInfo.StageIndex + 1;
            string stageName = GetUniqueStageName();
            progress.AddStage(stageName, stageIndex);
            // Inserting a stage changes which stage precedes others, so task availability is fixed
            // again; the error flag is not reported here.
            progress.FixTaskAvailability(out bool isError);
            planList.LoadStagesAndTasks(stageIndex, -1);
            LoadCheckItems();
            UpdateState();
        }

        private void cmdRemoveTask_Click(object sender, EventArgs e)
        {
            if (ActiveItemInfo == null || !progress.AllowPlanToBeModified)
            {
                return;
            }

            // A task that was added and then removed in this session is dropped from the new-task
            // set, so it is not reported as an addition on save.
            if (ActiveItemInfo.Task != null)
            {
                if (newTasks.Contains(ActiveItemInfo.Task.Id))
                    newTasks.Remove(ActiveItemInfo.Task.Id);
            }

            // The plan list performs the removal and returns the indices to select next; a
            // returned task index of -1 means a stage row is selected, and check items are then
            // reloaded.
            planList.RemoveStageOrTask(ActiveItemInfo.StageIndex, ActiveItemInfo.TaskIndex, out int stageIndex, out int taskIndex);
            if (taskIndex == -1)
            {
                LoadCheckItems();
            }
            planList.LoadStagesAndTasks(stageIndex, taskIndex);
            UpdateState();
        }

        /// <summary>
        /// The display is refreshed after the management dialog closes, whatever result it returns,
        /// since the plan may have been replaced.
        /// </summary>
        private void btnManagePlans_Click(object sender, EventArgs e)
        {
            using (var dlg = new ManageProgressPlansForm(scrText, progress))
            {
                dlg.ShowDialog(this);
                RefreshDisplay();
            }
        }

        /// <summary>
        /// Update the screen's display if something was changed elsewhere.
        /// </summary>
        private void RefreshDisplay()
        {
            // Keeps the current selection if there is one, otherwise selects the first stage row;
            // the undo ribbon also calls this after it restores a plan.
            if (ActiveItemInfo != null)
            {
                planList.LoadStagesAndTasks(ActiveItemInfo.StageIndex, ActiveItemInfo.TaskIndex);
            }
            else
            {
                planList.LoadStagesAndTasks(0, -1);
            }
            LoadCheckItems();
            UpdateState();
            UpdateWindowTitle();
        }

        private void SaveProgress()
        {
            bool changedSomethingElse = false;
            // The interlinear combo holds DisplayValue items whose Value is a Stage, or null when
            // no stage is chosen; a null choice clears the project's interlinear model text.
            var chosenStage = (Stage)((DisplayValue)cmbInterlinearStatus.SelectedItem).Value;
            if (chosenStage == null)
            {
                if (!string.IsNullOrEmpty(scrText?.Settings.InterlinearModelText))
                {
                    scrText.Settings.InterlinearModelText = null;
                    changedSomethingElse = true;
                }
            }

            // This path saves the progress with the new-task set and the project unconditionally
            // and always closes with OK, so changedSomethingElse matters only in the base-plan
            // path below.
            if (!progress.Data.IncludeExtendedData && scrText != null)
            {
                // Ctrl-Shift-T menu allows you to set this to false.  In this case,
                // we don't want to bother checking for base plan, and we want to allow progress to be saved even
                // though your username versions don't match.
                TaskAndCheckProgressManager.Get(scrText).ClearCache();
                progress.Save(newTasks);
                scrText.Save();
                DialogResult = DialogResult.OK;
            }
            else if(progress.SaveBasePlan(this) != null)
            {
                DialogResult = DialogResult.OK;

                if (changedSomethingElse)
                {
                    scrText.Save();
                }
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            SaveProgress();

            // Because of the change in 9.1 that shifts the balance of effort towards the Translators,
            // when converting a project, the User Permissions should refresh.
            // Users who were listed as Translators for multiple phases in an Administrator Project
            // will need to be updated. This will be done by the plugin.
            if (scrText == null)
                return;

            // Runs under a progress display for every book that has automatic permissions, asking
            // the progress manager's entry for each book to update its users' permissions; it runs
            // after SaveProgress whatever DialogResult that set.
            ProgressUtils.Execute(Localizer.Str("Updating permissions for changes"), () =>
            {
                // proceed with the book set
                BookSet booksToChange = scrText.Permissions.GetBooksWithAutomaticPermission();
                var manager = TaskAndCheckProgressManager.Get(scrText);

                foreach (int bookNum in booksToChange.SelectedBookNumbers)
                {
                    manager.GetOrCreate(bookNum).UpdatePermissionsForUsers();
                }
            });
        }

        /// <summary>
        /// A modified plan gives three outcomes: keep saves through SaveProgress, Cancel closes
        /// only the prompt and leaves the editor open, and discard reverts the plan, the name and
        /// description edits and the project settings before closing.
        /// </summary>
        private void cmdCancel_Click(object sender, EventArgs e)
        {
            if (progress.IsModified)
            {
                var text = Localizer.Str("Changes have been made to the project plan.");
                var caption = Localizer.Str("Paratext");
                var btnYes = Localizer.Str("Keep changes");
                var btnNo = Localizer.Str("Discard changes");
                using (var msg = new CustomDualButtonForm(text, caption, btnYes, btnNo, AlertLevel.Analysis))
                {
                    var answer = msg.ShowDialog(this);
                    if (answer == DialogResult.Yes)
                    {
                        SaveProgress();
                    }
                    else if (answer == DialogResult.Cancel)
                    {
                        return;
                    }
                    else
                    {
                        progress.CancelChanges();
                        nadControl.Cancel();
                        scrText?.Reload(true, false);
                        DialogResult = DialogResult.Cancel;
                    }
                }
            }
            else
            {
                // Even without plan changes, the same revert steps run, including the project
                // reload.
                progress.CancelChanges();
                nadControl.Cancel();
                scrText?.Reload(true, false);
                DialogResult = DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Needs both a selection and a project; the four verses-per-day values chosen in the copy
        /// dialog are written to the current task together, then the effort controls are reloaded.
        /// </summary>
        private void cmdCopyEffort_Click(object sender, EventArgs e)
        {
            if (ActiveItemInfo == null || scrText == null)
            {
                return;
            }

            using (var dlg = new CopyTaskEffortForm(scrText, ActiveItemInfo.Task))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    using (progress.UpdateLock())
                    {
                        ActiveItemInfo.Task.EasiestBooksVPD = dlg.EasiestVpd;
                        ActiveItemInfo.Task.EasyBooksVPD = dlg.EasyVpd;
                        ActiveItemInfo.Task.ModerateBooksVPD = dlg.ModerateVpd;
                        ActiveItemInfo.Task.DifficultBooksVPD = dlg.DifficultVpd;
                    }
                    LoadEffort();
                }
            }
        }

        /// <summary>
        /// The StageOrTaskIndexChanging guard stops values loaded for a newly selected task from
        /// being written back while the selection changes; otherwise the value is stored whether or
        /// not validation flags it.
        /// </summary>
        private void nupEasiest_ValueChanged(object sender, EventArgs e)
        {
            if (planList.StageOrTaskIndexChanging || ActiveItemInfo == null)
            {
                return;
            }
            ValidateEffortValue();
            using (progress.UpdateLock())
            {
                ActiveItemInfo.Task.EasiestBooksVPD = (int)nupEasiest.Value;
            }
            UpdateState();
        }

        /// <summary>
        /// Same flow as the easiest-books handler, for the easy-books value.
        /// </summary>
        private void nupEasy_ValueChanged(object sender, EventArgs e)
        {
            if (planList.StageOrTaskIndexChanging)
            {
                return;
            }
            ValidateEffortValue();
            using (progress.UpdateLock())
            {
                ActiveItemInfo.Task.EasyBooksVPD = (int)nupEasy.Value;
            }
            UpdateState();
        }

        /// <summary>
        /// Same flow as the easiest-books handler, for the moderate-books value.
        /// </summary>
        private void nupModerate_ValueChanged(object sender, EventArgs e)
        {
            if (planList.StageOrTaskIndexChanging)
            {
                return;
            }
            ValidateEffortValue();
            using (progress.UpdateLock())
            {
                ActiveItemInfo.Task.ModerateBooksVPD = (int)nupModerate.Value;
            }
            UpdateState();
        }

        /// <summary>
        /// Same flow as the easiest-books handler, for the difficult-books value.
        /// </summary>
        private void nupDifficult_ValueChanged(object sender, EventArgs e)
        {
            if (planList.StageOrTaskIndexChanging)
            {
                return;
            }

            ValidateEffortValue();

            using (progress.UpdateLock())
            {
                ActiveItemInfo.Task.DifficultBooksVPD = (int)nupDifficult.Value;
            }

            UpdateState();
        }

        private void NumericUpDown_KeyUp(object sender, KeyEventArgs e)
        {
            // Although UpDownControl... internally sorts out its weird nothing events,
            // we can't believe the values during an edit when a field goes invalid.
            // This is why we recalculate/validate after the user does an edit action.
            ProgressUtils.InvokeLaterOnIdle(ValidateEffortValue);
        }
        #endregion
    }
}

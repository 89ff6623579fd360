/*
 * Renders a plan's stages and tasks as rows of an HTML virtual list and turns clicks on the rows'
 * action links into edits of the plan. Setup picks one of two modes: a source plan, whose task
 * rows offer copy links, or the current plan in progress, whose rows offer move and remove links
 * to administrators. LoadStagesAndTasks flattens the plan into lstStagesAndTasks, one row per
 * stage followed by its tasks, and the list's RenderItem callback builds each row's HTML from that
 * list on demand. Link clicks arrive in HtmlEditor_BeforeNavigate as "action:stage[:task]"
 * targets. Each is applied to the plan, followed by a task availability fix and a reload, and then
 * reported through PlanUpdated.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Adaptor;
using quavitra;
using PtxUtils;
using PtxUtils.UI;
using NetLoc;
using Paratext.Base;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Themes;

namespace Paratext.ProjectProgress
{
    /// <summary>
    /// Shows the current list of stages and tasks in a Plan.
    /// </summary>
    public class PlanListControl : UserControl
    {
        /// <summary>
        /// Raised at the end of each handled link click with the link's action word, such as
        /// movetaskup or removestage, after the list has been reloaded.
        /// </summary>
        public delegate void PlanUpdatedHandler(string action);
        public event PlanUpdatedHandler PlanUpdated;

        /// <summary>
        /// Raised when a copy link is clicked in the source plan. A handler inserts the task into
        /// the current plan and reports where it went through NewStageIndex and NewTaskIndex; a
        /// negative stage index means nothing was inserted.
        /// </summary>
        public delegate void CopyTaskHandler(CopyTaskArgs args);
        public event CopyTaskHandler CopyTask;

        /// <summary>
        /// Raised with the selected row's stage and task indexes. The task index is -1 for a stage
        /// row, and both are -1 when no row is selected or the list is empty.
        /// </summary>
        public delegate void SelectionChangedHandler(int stageIndex, int taskIndex);
        public event SelectionChangedHandler SelectionChanged;

        /// <summary>
        /// When a handler is attached, warnings about changed task start settings go to it together
        /// with ribbonMessage instead of to a message box.
        /// </summary>
        public delegate void UpdateMessageHandler(RibbonWarningMessage ribbonMessage, string message);
        public event UpdateMessageHandler DisplayUpdateMessage;
        RibbonWarningMessage ribbonMessage;

        /// <summary>
        /// Flat row model: entry i is row i of lstPlanItems, with each stage row followed by one
        /// row per task of that stage. LoadStagesAndTasks rebuilds it whole.
        /// </summary>
        private readonly List<ListItemInfo> lstStagesAndTasks = new List<ListItemInfo>();
        private ProgressInfo progress;
        private ProjectProgressData sourcePlanData;
        private ProjectProgressData currentBasePlan;
        /// <summary>
        /// True when showing sourcePlanData (copy mode) rather than progress.Data. Setup sets it
        /// when progress is null or a source plan is given.
        /// </summary>
        private bool isSourcePlan;
        private bool managingPlan;
        /// <summary>
        /// When true, the list shows a single instruction row instead of the plan rows.
        /// </summary>
        private bool displayInstructions;
        private bool isAdministrator;
        /// <summary>
        /// alreadyCopiedToolTip and selectTaskToolTip hold a ready-made " title='...'" attribute
        /// that is inserted straight into a div tag. copyTaskToolTip is plain text used as a
        /// RowTooltip.
        /// </summary>
        private readonly string alreadyCopiedToolTip;
        private readonly string copyTaskToolTip;
        private readonly string selectTaskToolTip;

        private System.ComponentModel.IContainer components = null;
        private HtmlVirtualListControl lstPlanItems;

        /// <summary>
        /// Row under the list's selection, or null when nothing is selected or the selected row is
        /// out of range.
        /// </summary>
        internal ListItemInfo CurrentItem
        {
            get
            {
                if (lstPlanItems.SelectedIndex < 0 || lstPlanItems.SelectedIndex >= lstStagesAndTasks.Count)
                    return null;

                return lstStagesAndTasks[lstPlanItems.SelectedIndex];
            }
        }

        /// <summary>
        /// Indicates whether the plan contains any tasks to copy to another plan
        /// </summary>
        internal bool HasCopyableTasks
        {
            get
            {
                // A task row counts as copyable only if neither its id nor its name matches a task
                // anywhere in the current plan. It reads progress, so a current plan must be set.
                return lstStagesAndTasks.Any(listItem => listItem.Task != null && !ItemInCurrentPlan(listItem));
            }
        }

        /// <summary>A flag that is true when the stage or task index is changing
        /// </summary>
        internal bool StageOrTaskIndexChanging { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlanListControl()
        {
            // InitializeComponent must run first, because it creates lstPlanItems, whose editor is
            // hooked next.
            InitializeComponent();

            ((IHtmlEditorAdaptorEvents)lstPlanItems.HtmlEditor).BeforeNavigate += HtmlEditor_BeforeNavigate;

            // The leading space and title attribute let this text be appended directly inside a
            // div tag as a hover tooltip.
            alreadyCopiedToolTip = String.Format(" title='{0}'", Localizer.Str("Already copied to current plan"));
            copyTaskToolTip = Localizer.Str("Copy this task just below your selection in the Current Plan.");
            selectTaskToolTip =
                String.Format(" title='{0}'", Localizer.Str("Select this row in order to move it, or to copy new tasks below it."));
        }

        /// <summary>
        /// Set up the plan list for displaying.
        /// </summary>
        /// <param name="isAdmin">Flag indicating whether user is an administrator</param>
        /// <param name="progressInfo">The view model for display.</param>
        /// <param name="srcPlanData">Source plan to display, may be null if the progressInfo is to be displayed.</param>
        public void Setup(bool isAdmin, ProgressInfo progressInfo, ProjectProgressData srcPlanData, RibbonWarningMessage rbnWarningMessage, bool isManagingPlan)
        {
            isAdministrator = isAdmin;
            progress = progressInfo;
            sourcePlanData = srcPlanData;
            managingPlan = isManagingPlan;
            ribbonMessage = rbnWarningMessage;
            // A null progress forces source mode even when srcPlanData is null; LoadStagesAndTasks
            // then shows an empty list.
            isSourcePlan = progress == null ||  sourcePlanData != null;
            // Only in current-plan mode is the base plan data looked up from the plan's base type
            // and id.
            if (!isSourcePlan)
                currentBasePlan = ReadOnlyProjectProgressInfo.GetBasePlanData(progress.BasePlanType, progress.BasePlanId);

            // Note: Don't get the Html editor or it will remain hidden, not sure why.
            lstPlanItems.Css = GetCSS();
            // Passing -1, -1 requests no particular item, so the first row is selected if there is
            // one.
            LoadStagesAndTasks(-1, -1);
        }

        /// <summary>
        /// Sets out parameters with current stage and task index.
        /// </summary>
        public void SelectedStageAndTask(out int stageIndex, out int taskIndex)
        {
            // The upper bound check covers the instruction row from DisplayInstructions, which has
            // no entry in lstStagesAndTasks.
            if (lstPlanItems.SelectedIndex == -1 || lstPlanItems.SelectedIndex >= lstStagesAndTasks.Count)
            {
                // No valid row is selected, revert to the current row in the current plan.
                stageIndex = -1;
                taskIndex = -1;
            }
            else
            {
                var selectedItem = lstStagesAndTasks[lstPlanItems.SelectedIndex];
                stageIndex = selectedItem.StageIndex;
                taskIndex = selectedItem.TaskIndex;
            }
        }

        /// <summary>
        /// Load the current plan, or source plan, and display it.
        /// </summary>
        public void LoadStagesAndTasks(int selectedStage, int selectedTask)
        {
            // Rows are rebuilt from scratch, so callers pass the stage and task they want selected
            // afterwards. A task of -1 selects the stage row.
            lstStagesAndTasks.Clear();

            int rowToSelect = -1;
            int nextRow = 0;
            ProjectProgressData plan = isSourcePlan ? sourcePlanData : progress.Data;
            if (plan == null)
            {
                lstPlanItems.ItemCount = 0;
                return;
            }

            for (int stageIndex = 0; stageIndex < plan.StageCount; stageIndex++)
            {
                var stage = plan.Stages[stageIndex];

                // Example: stages with 2 and 1 tasks give row 0 for stage 0, rows 1-2 for its
                // tasks, row 3 for stage 1 and row 4 for its task. Asking for stage 1, task 0
                // selects row 4.
                if (selectedStage == stageIndex && selectedTask == -1)
                    rowToSelect = nextRow;

                lstStagesAndTasks.Add(new ListItemInfo(stage, nextRow++, stageIndex, -1));

                for (int taskIndex = 0; taskIndex < stage.Tasks.Count; taskIndex++)
                {
                    if (selectedStage == stageIndex && selectedTask == taskIndex)
                        rowToSelect = nextRow;

                    lstStagesAndTasks.Add(new ListItemInfo(stage, nextRow++, stageIndex, taskIndex));
                }
            }

            // Reloading always leaves instruction mode.
            displayInstructions = false;
            // Setting ItemCount makes the virtual list request its rows again through
            // lstPlanItems_RenderItem.
            lstPlanItems.ItemCount = lstStagesAndTasks.Count;
            // If the requested item wasn't found, row 0 is selected. With no rows there is nothing
            // to select, so listeners are told directly with -1, -1.
            if (lstStagesAndTasks.Count > 0)
                lstPlanItems.SelectedIndex = (rowToSelect >= 0) ? rowToSelect : 0;
            else
                SelectionChanged?.Invoke(-1, -1);
        }

        /// <summary>
        /// Display instructions when there's no base plan to work from.
        /// </summary>
        public void DisplayInstructions()
        {
            // Shows one row, whose HTML lstPlanItems_RenderItem builds from the instruction text.
            // The next LoadStagesAndTasks call clears this mode.
            displayInstructions = true;
            lstPlanItems.ItemCount = 1;
        }

        /// <summary>
        /// Re-renders the rows without rebuilding lstStagesAndTasks. It is for when an item's
        /// content changed but the plan's shape did not.
        /// </summary>
        public void RefreshCurrentItem()
        {
            // Set to same count to refresh the current item renderer
            lstPlanItems.ItemCount = lstStagesAndTasks.Count;
        }

        /// <summary>
        /// Remove selected task or stage and all its tasks.
        /// </summary>
        public void RemoveStageOrTask(int stageIndex, int taskIndex, out int selectedStage, out int selectedTask)
        {
            // Both outputs start at -1, so the early returns (item not found, dialog declined)
            // request no particular selection.
            selectedStage = selectedTask = -1;

            // The row is found by its indexes in lstStagesAndTasks, so the indexes must match the
            // plan as last loaded.
            var selectedItem = lstStagesAndTasks.Find(item => item.StageIndex == stageIndex && item.TaskIndex == taskIndex);
            if (selectedItem == null)
                return;

            Task taskToSelect = null;
            string action;

            // A null Task marks a stage row.
            if (selectedItem.Task == null)
            {
                // Removing a stage
                if (progress.Data.IncludeExtendedData)
                {
                    // When the plan includes extended data, deleting a stage first needs a
                    // confirmation that names the base plan.
                    CustomDualButtonForm removeExtendedDataDialog = new CustomDualButtonForm(String.Format(
                        NetLoc.Localizer.Str("You are deleting a stage. Any team who updates to this version of {0} may choose to keep or discard this stage and its associated progress data."),
                        progress.BasePlanName), NetLoc.Localizer.Str("Paratext"),
                        NetLoc.Localizer.Str("Keep stage"), NetLoc.Localizer.Str("Delete stage"), AlertLevel.Warning);
                    DialogResult result = removeExtendedDataDialog.ShowDialog();
                    // No is the "Delete stage" button. Any other result, including closing the
                    // dialog, keeps the stage.
                    if (result != DialogResult.No)
                        return;
                }

                // When this is the only stage and it has tasks, there is nowhere to move them, so
                // the user can only confirm deleting them all. An empty last stage skips this
                // prompt.
                if (progress.StageCount == 1 && selectedItem.Stage.Tasks.Count > 0)
                {
                    // removing last stage
                    string msgBoxMsg =
                        Localizer.Str("Are you sure you want to remove the last stage: {0}?\n\nAll tasks will be deleted.");
                    if (Alert.Show(FindForm(), String.Format(msgBoxMsg, selectedItem.Stage.BestName), Localizer.Str("Paratext"),
                        AlertButtons.YesNo, AlertLevel.Critical) != AlertResult.OK)
                    {
                        return;
                    }
                    // Tasks are removed from the end so that the indexes not yet visited don't
                    // shift.
                    using (progress.UpdateLock(true))
                    {
                        for (int i = selectedItem.Stage.Tasks.Count - 1; i >= 0; i--)
                            selectedItem.Stage.RemoveTask(selectedItem.Stage.Tasks[i]);
                    }
                }
                else if (selectedItem.Stage.Tasks.Count > 0)
                {
                    // Tasks are offered a move to the previous stage, or to stage index 1 when the
                    // first stage is removed. Example: removing index 0 offers index 1; removing
                    // index 3 offers index 2.
                    var otherStage =
                        progress.GetStage(selectedItem.StageIndex > 0 ? selectedItem.StageIndex - 1 : 1);
                    string msgBoxMsg;
                    // The stronger warning is used when any task in the stage has recorded status
                    // entries.
                    if (selectedItem.Stage.Tasks.Any(t => t.TaskStatus.Count > 0))
                    {
                        msgBoxMsg = Localizer.Str("Stage \"{0}\" has recorded progress data. This data will be lost if you delete the stage.\n\nIf you do not want to lose your progress data, you need to rename or move this stage.") +
                                    "\n\n" + Localizer.Str("Click Move to move tasks in \"{0}\" to \"{1}\" and to retain progress data.\nClick Delete to remove stage \"{0}\" and all its progress data.");
                        msgBoxMsg = String.Format(msgBoxMsg, selectedItem.Stage.BestName, otherStage.BestName);
                    }
                    else
                    {
                        msgBoxMsg = String.Format(Localizer.Str("Click Move to move tasks in \"{0}\" to \"{1}\".\nClick Delete to remove stage \"{0}\" and all its tasks."), selectedItem.Stage.BestName, otherStage.BestName);
                    }
                    var options = new CustomDualButtonFormOptions() { ShowCancelButton = true };
                    var result = CustomDualButtonForm.Show(FindForm(), msgBoxMsg,
                        Localizer.Str("Move tasks or delete stage?"),
                        Localizer.Str("Move"), Localizer.Str("Delete"), AlertLevel.Critical, options);
                    // Yes is the Move button and No is Delete. Cancel leaves the plan unchanged.
                    if (result == DialogResult.Cancel)
                        return;
                    if (result == DialogResult.Yes)
                        progress.MoveTaskAndChecks(selectedItem.Stage, otherStage);
                    else
                    {
                        using (progress.UpdateLock(true))
                        {
                            for (int i = selectedItem.Stage.Tasks.Count - 1; i >= 0; i--)
                                selectedItem.Stage.RemoveTask(selectedItem.Stage.Tasks[i]);
                        }
                    }
                }
                // Every path that gets this far removes the stage itself, whether its tasks were
                // moved, deleted or it had none.
                progress.RemoveStage(selectedItem.StageIndex);
                if (progress.StageCount > 0)
                {
                    // Selection moves to the stage now at the same index, or to the new last
                    // stage. Example: removing index 4 out of 5 stages leaves 4 and selects index
                    // 3.
                    selectedStage = Math.Min(selectedItem.StageIndex, progress.StageCount - 1);
                }
                else
                {
                    using (progress.UpdateLock(true))
                    {
                        // Removed last stage, revert to no plan
                        progress.BasePlanType = BasePlanType.None;
                        progress.BasePlanId = null;
                        progress.BasePlanModified = false;
                        progress.BasePlanName = null;
                    }
                }
                // The action text names the removed stage in any start-setting warning raised by
                // UpdateTaskAvailability.
                action = String.Format(Localizer.Str("Removing stage \"{0}\""), selectedItem.Stage.BestName);
            }
            else
            {
                // Removing a task
                if (progress.Data.IncludeExtendedData)
                {
                    CustomDualButtonForm removeExtendedDataDialog = new CustomDualButtonForm(String.Format(
                        NetLoc.Localizer.Str("You are deleting a task. Any team who updates to this version of {0} may choose to keep or discard this task and its associated progress data."),
                        progress.BasePlanName), NetLoc.Localizer.Str("Paratext"),
                        NetLoc.Localizer.Str("Keep task"), NetLoc.Localizer.Str("Delete task"), AlertLevel.Warning);
                    DialogResult result = removeExtendedDataDialog.ShowDialog();
                    if (result != DialogResult.No)
                        return;
                }
                // Only a task with recorded status gets the extra Yes/No prompt, which defaults to
                // the second button.
                if (selectedItem.Task.TaskStatus.Count > 0)
                {
                    string msgBoxMsg = Localizer.Str(
                        "Task \"{0}\" has recorded progress data. This data will be lost if you delete the task.\n\n" +
                        "If you do not want to lose your progress data, you need to rename or move this task.\n\n" +
                        "Are you sure you want to remove the task?");
                    if (Alert.Show(FindForm(), String.Format(msgBoxMsg, selectedItem.Task.BestName), Localizer.Str("Remove task with progress?"),
                        AlertButtons.YesNo, AlertLevel.Warning, AlertDefaultButton.Button2) != AlertResult.OK)
                    {
                        return;
                    }
                }
                var removedTask = selectedItem.Task;
                // The task removal and the base-plan-modified mark happen under the same update
                // lock.
                using (progress.UpdateLock(true))
                {
                    selectedItem.Stage.RemoveTask(removedTask);
                    progress.SetBasePlanModified();
                }
                selectedStage = selectedItem.StageIndex;
                // Selection stays at the same task index, or falls back to the new last task.
                // Example: removing index 2 of 3 tasks selects index 1. Removing the only task
                // yields -1, which selects the stage row.
                selectedTask = Math.Min(selectedItem.TaskIndex, selectedItem.Stage.Tasks.Count - 1);
                // A task is passed on only when one slid into the removed task's slot. Its
                // FirstTaskManuallySet flag is then cleared before availability is fixed.
                if (selectedTask == selectedItem.TaskIndex)
                    taskToSelect = selectedItem.Stage.Tasks[selectedTask];
                action = String.Format(Localizer.Str("Removing task \"{0}\""), removedTask.BestName);
            }
            // Both branches end here to re-derive task availability. The list is not reloaded
            // here; the out values tell the caller what to select when it reloads.
            UpdateTaskAvailability(action, taskToSelect);
        }

        /// <summary>
        /// Tells the user that fixing availability changed at least one task's start setting. It
        /// goes to DisplayUpdateMessage when that has a handler, otherwise to a message box owned
        /// by owningControl.
        /// </summary>
        public void DisplayReviewTaskStartMessage(Control owningControl, string action)
        {
            string msg = Localizer.Str("{0} required Paratext to change the 'When can this task start' setting of at least one task.\nPlease check this setting and update it if necessary. Any recorded progress has not been modified.");
            msg = String.Format(msg, action);
            if (DisplayUpdateMessage != null)
                DisplayUpdateMessage.Invoke(ribbonMessage, msg);
            else
                Alert.Show(owningControl, msg, NetLoc.Localizer.Str("Paratext"));
        }

        private void HtmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
        {
            // Links do nothing unless a current plan exists and allows changes.
            if (progress == null || progress.AllowPlanToBeModified == false)
                return;

            Trace.TraceInformation("PlanListControl.HtmlEditor_BeforeNavigate target link: " + e.Target);

            // Targets look like "movetaskup:2:0" or "removestage:3": an action, a stage index and,
            // for task actions, a task index. A missing task index becomes -1.
            var parsedTarget = e.Target.Split(':');
            // Cancelling keeps the embedded editor from navigating to the link target; the click
            // is handled here instead.
            e.Cancel = true;
            var stagIndex = int.Parse(parsedTarget[1]);
            var taskIndex = parsedTarget.Length == 3 ? int.Parse(parsedTarget[2]) : -1;
            // selectedStage and selectedTask start as the clicked item, and each case may change
            // them to choose the row selected after the reload.
            int selectedStage = stagIndex;
            int selectedTask = taskIndex;

            switch (parsedTarget[0])
            {
                case "copytask":
                {
                    // Indexes refer to sourcePlanData, since copy links are rendered only in
                    // source mode. The handler receives the result of Memento.Clone rather than
                    // the source task object.
                    var taskToCopy = Memento.Clone(sourcePlanData.Stages[stagIndex].Tasks[taskIndex]);

                    var copyTaskArgs = new CopyTaskArgs(taskToCopy);
                    CopyTask?.Invoke(copyTaskArgs);

                    // A handler that inserted the task sets NewStageIndex. The task right after
                    // the new one, if any, is passed on so its start setting is re-derived.
                    if (copyTaskArgs.NewStageIndex >= 0)
                    {
                        var newStage = progress.GetStage(copyTaskArgs.NewStageIndex);
                        var newTask = newStage.Tasks[copyTaskArgs.NewTaskIndex];
                        var reviewTask = newStage.Tasks.Count > (copyTaskArgs.NewTaskIndex + 1) ? newStage.Tasks[copyTaskArgs.NewTaskIndex + 1] : null;
                        UpdateTaskAvailability(string.Format(Localizer.Str("Copying task \"{0}\""), newTask.BestName), reviewTask);
                    }

                    break;
                }

                case "movetaskup":
                {
                    // Moving the first task of a stage up crosses into the previous stage, which
                    // needs AllowMoveTaskToAnotherStage to agree. A refusal returns before any
                    // change, reload or event.
                    if (taskIndex == 0 && !AllowMoveTaskToAnotherStage())
                        return;

                    // MoveTask reports where the task ended up. The moved task has its flag
                    // cleared, and so do the next two tasks below it if it stayed in the same
                    // stage.
                    progress.MoveTask(stagIndex, taskIndex, true, out selectedStage, out selectedTask);
                    var selectedStageItem = progress.GetStage(selectedStage);
                    var movedTask = selectedStageItem.Tasks[selectedTask];
                    var followingTask = (selectedStage == stagIndex && selectedStageItem.Tasks.Count > (selectedTask + 1)) ? selectedStageItem.Tasks[selectedTask + 1] : null;
                    var thirdTask = (selectedStage == stagIndex && selectedStageItem.Tasks.Count > (selectedTask + 2)) ? selectedStageItem.Tasks[selectedTask + 2] : null;
                    UpdateTaskAvailability(string.Format(Localizer.Str("Moving task \"{0}\""), movedTask.BestName),
                        movedTask, followingTask, thirdTask);
                    break;
                }

                case "movetaskdown":
                {
                    // Likewise, moving the last task of a stage down crosses into the next stage.
                    if (taskIndex == (progress.GetStage(stagIndex).Tasks.Count - 1) && !AllowMoveTaskToAnotherStage())
                        return;

                    progress.MoveTask(stagIndex, taskIndex, false, out selectedStage, out selectedTask);
                    var selectedStageItem = progress.GetStage(selectedStage);
                    var movedTask = selectedStageItem.Tasks[selectedTask];
                    var followingTask = (selectedStage == stagIndex && selectedStageItem.Tasks.Count > (selectedTask + 1)) ? selectedStageItem.Tasks[selectedTask + 1] : null;
                    // After a move down, the tasks just below and just above the new spot are
                    // passed on, but only if the task stayed in the same stage.
                    var previousTask = (selectedStage == stagIndex && selectedTask - 1 >= 0) ? selectedStageItem.Tasks[selectedTask - 1] : null;
                    UpdateTaskAvailability(string.Format(Localizer.Str("Moving task \"{0}\""), movedTask.BestName),
                                    followingTask, previousTask);
                    break;
                }

                case "removetask":
                    // The removal reports the selection to use on reload, or -1s when it stopped
                    // early.
                    RemoveStageOrTask(stagIndex, taskIndex, out selectedStage, out selectedTask);
                    break;

                case "movestageup":
                {
                    var movedStage = progress.GetStage(stagIndex);
                    // Selection follows the moved stage to its new index.
                    progress.MoveStage(stagIndex, stagIndex - 1);
                    selectedStage--;
                    UpdateTaskAvailability(string.Format(Localizer.Str("Moving stage \"{0}\""), movedStage.BestName));
                    break;
                }

                case "movestagedown":
                {
                    var movedStage = progress.GetStage(stagIndex);
                    progress.MoveStage(stagIndex, stagIndex + 1);
                    selectedStage++;
                    UpdateTaskAvailability(string.Format(Localizer.Str("Moving stage \"{0}\""), movedStage.BestName));
                    break;
                }

                case "removestage":
                    RemoveStageOrTask(stagIndex, taskIndex, out selectedStage, out selectedTask);
                    // Listeners are notified after RemoveStageOrTask returns and before the reload
                    // below.
                    StageRemoved?.Invoke(this, new EventArgs());
                    break;
            }

            // Every action that reaches this point, including a copy, marks the base plan
            // modified. The early returns above skip it.
            using (progress.UpdateLock(true))
            {
                progress.SetBasePlanModified();
            }

            // The reload comes before PlanUpdated, so listeners see rows and indexes that match
            // the edited plan.
            LoadStagesAndTasks(selectedStage, selectedTask);
            PlanUpdated?.Invoke(parsedTarget[0]);
        }

        /// <summary>
        /// Fired after the user removes a stage from the plan.
        /// </summary>
        public event EventHandler StageRemoved;

        private void lstPlanItems_RenderItem(object sender, HtmlVirtualListItemRenderEventArgs e)
        {
            // The instruction row shows guidance for administrators toward Manage Plans and Add
            // Stage, and a plain notice for everyone else.
            if (displayInstructions && e.Index == 0)
            {
                var instruct = isAdministrator ? Localizer.Str("Click <b>Manage Plans...</b> to use your organization's base plan as the starting point for your project plan (recommended).<br><br>Or, click <b>Add Stage...</b> to use this blank plan as the starting point.")
                    : Localizer.Str("Project administrator has not created project plan.");
                e.Html = string.Format("<td class=instruct>{0}</td>", instruct);
                return;
            }

            // Rows out of range of lstStagesAndTasks get no HTML.
            if (e.Index < 0 || e.Index >= lstStagesAndTasks.Count)
                return;

            var curItem = lstStagesAndTasks[e.Index];
            if (isSourcePlan)
            {
                e.Html = GetSourcePlanItemHtml(curItem);
                // Only task rows not yet in the current plan get the copy tooltip.
                e.RowTooltip = curItem.Task != null && !ItemInCurrentPlan(curItem) ? copyTaskToolTip : null;
            }
            else
            {
                e.Html = GetCurrentPlanItemHtml(curItem);
            }
        }

        private void lstPlanItems_SelectedIndexChanged(object sender, SelectedIndexChangedEventArgs e)
        {
            // Without a listener, the StageOrTaskIndexChanging flag is not touched.
            if (SelectionChanged == null)
                return;

            // StageOrTaskIndexChanging stays true for the listener's whole call and is reset even
            // if it throws, so code reached from the listener can tell the change came from the
            // list.
            StageOrTaskIndexChanging = true;
            try
            {
                int stageIndex, taskIndex;
                SelectedStageAndTask(out stageIndex, out taskIndex);
                SelectionChanged(stageIndex, taskIndex);
            }
            finally
            {
                StageOrTaskIndexChanging = false;
            }
        }

        private void PlanListControl_SizeChanged(object sender, EventArgs e)
        {
            // To get column width to adjust to the width of the list control, we need to re-render the list by resetting the
            // item count (not necessarily changing it).  We need the list item column to adjust because the Edit and Save buttons on
            // the right side of the plan panel are proportional to the width of the panel, and if the list's
            // column widths are fixed, the items will disappear behind the buttons.
            lstPlanItems.ItemCount = displayInstructions ? 1 : lstStagesAndTasks.Count;
            // Keeps the selected row visible after the re-render.
            lstPlanItems.ScrollSelectedIntoView(0);
        }

        /// <summary>
        /// Clears FirstTaskManuallySet on each non-null affected task, then lets the plan re-derive
        /// task availability. If that changed any start setting, the user is told, with the action
        /// named.
        /// </summary>
        private void UpdateTaskAvailability(string action, params Task[] affectedTasks)
        {
            var reviewTasks = false;
            foreach (var t in affectedTasks.Where(t => t != null))
                t.FirstTaskManuallySet = false;
            bool getStartPrecMsg;
            progress.FixTaskAvailability(out getStartPrecMsg);
            reviewTasks |= getStartPrecMsg;
            if (reviewTasks)
                DisplayReviewTaskStartMessage(this, action);
        }

        /// <summary>
        /// Stage rows show "Stage n: name" with a 1-based n, plus stage-level move and remove
        /// links. Task rows get an indent cell and task-level links; the {4} slot adds the select
        /// tooltip only while a plan is being managed.
        /// </summary>
        private string GetCurrentPlanItemHtml(ListItemInfo curItem)
        {
            if (curItem.Task == null)
            {
                return string.Format(
                    "<td colspan=2><div class=stage>" +
                    "{0}: {1}</div></td><td>{2}</td><td>{3}</td><td>{4}</td>",
                    string.Format(Localizer.Str("Stage {0}"), curItem.StageIndex + 1),
                    curItem.Stage.BestName,
                    MoveStageUpLink(curItem),
                    MoveStageDownLink(curItem),
                    RemoveStageLink(curItem));
            }
            return string.Format(
                "<td class=indent></td><td><div class=task{4}>{0}</div></td><td>{1}</td><td>{2}</td><td>{3}</td>",
                curItem.Task.BestName, MoveTaskUpLink(curItem), MoveTaskDownLink(curItem), RemoveTaskLink(curItem),
                managingPlan ? selectTaskToolTip : "");
        }

        /// <summary>
        /// Each link's text is a non-breaking space. Its icon comes from CSS background images,
        /// keyed by the href prefix and shown only on the selected row.
        /// </summary>
        private string RemoveTaskLink(ListItemInfo curItem)
        {
            if (isAdministrator)
                return string.Format("<a href='removetask:{0}:{1}'>&#160;</a>", curItem.StageIndex, curItem.TaskIndex);
            return "";
        }

        private string MoveTaskDownLink(ListItemInfo curItem)
        {
            // The arrow appears only for administrators and only where ListItemInfo allows it,
            // given the stage count and row count. The stage down link uses the same check.
            if (!isAdministrator || !curItem.ShowDownArrow(progress.StageCount, lstStagesAndTasks.Count))
                return "";
            return string.Format("<a href='movetaskdown:{0}:{1}'>&#160;</a>", curItem.StageIndex, curItem.TaskIndex);
        }

        private string MoveTaskUpLink(ListItemInfo curItem)
        {
            if (!isAdministrator || !curItem.ShowUpArrow())
                return "";
            return string.Format("<a href='movetaskup:{0}:{1}'>&#160;</a>", curItem.StageIndex, curItem.TaskIndex);
        }

        /// <summary>
        /// Only administrators get a remove link. It carries just the stage index.
        /// </summary>
        private object RemoveStageLink(ListItemInfo curItem)
        {
            if (isAdministrator)
                return string.Format("<a href='removestage:{0}'>&#160;</a>", curItem.StageIndex);
            return "";
        }

        private string MoveStageDownLink(ListItemInfo curItem)
        {
            if (!isAdministrator || !curItem.ShowDownArrow(progress.StageCount, lstStagesAndTasks.Count))
                return "";
            return string.Format("<a href='movestagedown:{0}'>&#160;</a>", curItem.StageIndex);
        }

        private string MoveStageUpLink(ListItemInfo curItem)
        {
            if (!isAdministrator || !curItem.ShowUpArrow())
                return "";
            return string.Format("<a href='movestageup:{0}'>&#160;</a>", curItem.StageIndex);
        }

        /// <summary>
        /// Source rows number stages with a 1-based "n." prefix. Items matched in the current plan
        /// get the inplan class and alreadyCopiedToolTip, and stage rows have an empty link cell.
        /// </summary>
        private string GetSourcePlanItemHtml(ListItemInfo curItem)
        {
            bool inCurrentPlan = ItemInCurrentPlan(curItem);
            if (curItem.Task == null)
            {
                return string.Format("<td colspan=2><div class='stage{0}' {1}>{2}. {3}</div></td><td></td>",
                    inCurrentPlan ? " inplan" : "",
                    inCurrentPlan ? alreadyCopiedToolTip : "",
                    curItem.StageIndex + 1,
                    curItem.Stage.BestName);
            }
            return string.Format(
                "<td class=indent></td><td><div class='task{0}' {1}>{2}</div></td><td>{3}</td>",
                inCurrentPlan ? " inplan" : "",
                inCurrentPlan ? alreadyCopiedToolTip : "",
                curItem.Task.BestName,
                CopyTaskLink(curItem));
        }

        /// <summary>
        /// There is no copy link for non-administrators or for tasks already in the current plan.
        /// </summary>
        private string CopyTaskLink(ListItemInfo curItem)
        {
            if (!isAdministrator || ItemInCurrentPlan(curItem))
                return "";
            return string.Format("<a href='copytask:{0}:{1}'>&#160;</a>", curItem.StageIndex, curItem.TaskIndex);
        }

        /// <summary>
        /// Matches by id or by display name. A stage row matches any current stage; a task row
        /// matches a task in any current stage, not only a stage of the same name. Example: a
        /// source task named "Drafting" counts as present if any current stage has a task with that
        /// name.
        /// </summary>
        private bool ItemInCurrentPlan(ListItemInfo info)
        {
            var stage = progress.Stages.FirstOrDefault(s => s.Id == info.Stage.Id || s.BestName == info.Stage.BestName);
            if (info.TaskIndex == -1)
                return stage != null;

            foreach (var s in progress.Stages)
            {
                if (s.Tasks.Any(t => t.Id == info.Task.Id || t.BestName == info.Task.BestName))
                {
                    return true; // found it
                }
            }
            return false;
        }

        private bool AllowMoveTaskToAnotherStage()
        {
            // Only a project plan in current-plan mode can move tasks across stages.
            if (isSourcePlan  || !(progress is ProjectProgressInfo) )
                return false;

            // No prompt is needed without a base plan, or once the user has already agreed for
            // this plan.
            if (String.IsNullOrEmpty(progress.BasePlanName) ||  progress.Data.BasePlanTaskMovedStage)
                return true;

            var prjProgInfo = (ProjectProgressInfo)progress;
            string title = string.Format(Localizer.Str("Move task to different stage: {0}"), prjProgInfo.ScrText.Name);
            string msgBoxMsg = Localizer.Str("Your Project Plan is currently based on \"{0}\".\n\n" +
                "You are moving a task to a different stage. This has the following consequences:\n" +
                "  • Recorded progress for this task will be lost.\n" +
                "  • You will not be able to update to a new version of \"{0}\".");
            msgBoxMsg = string.Format(msgBoxMsg, RemoveVersionNumber(progress.BasePlanName));
            var options = new CustomDualButtonFormOptions
            {
                DefaultButton = AlertDefaultButton.Button2,
                ShowCancelButton = true
            };
            using (var confirmNewStageForm = new CustomDualButtonForm(msgBoxMsg, title,
                       Localizer.Str("Move task to new stage"), Localizer.Str("Cancel"), AlertLevel.Warning, options))
            {
                // The answer is stored in the plan data, so after a Yes later cross-stage moves
                // skip the prompt. Cancel or closing the dialog stores false.
                progress.Data.BasePlanTaskMovedStage = (confirmNewStageForm.ShowDialog() == DialogResult.Yes);
                return progress.Data.BasePlanTaskMovedStage;
            }
        }

        /// <summary>
        /// Strips trailing whitespace, a trailing "-" and a trailing parenthesised run of digits
        /// and dots, in that order. Example: "Plan (1.2) -" becomes "Plan (1.2)" and then "Plan".
        /// </summary>
        private string RemoveVersionNumber(string basePlanName)
        {
            basePlanName = basePlanName.TrimEnd();
            // Remove trailing "-"
            if (basePlanName.EndsWith("-", StringComparison.Ordinal))
                basePlanName = basePlanName.Substring(0, basePlanName.Length - 1).TrimEnd();
            // Remove "(...)"
            basePlanName = Regex.Replace(basePlanName, @"\([0-9.]*\)$", "").TrimEnd();
            return basePlanName;
        }

        /// <summary>
        /// The stage and task widths subtract the fixed button and indent widths, so long names are
        /// cut off with an ellipsis instead of pushing the links off the row.
        /// </summary>
        private string GetCSS()
        {
            const string css = @"
tr
{
    font-family: Arial, sans-serif;
    font-size: 80%;
}

.indent
{
    width: 30px;
    min-width: 30px;
    max-width: 30px;
}

.stage
{
    width: calc(100vw - 60px);  /* 60 px is width of buttons */
    min-width: calc(100vw - 60px);
    max-width: calc(100vw - 60px);
}

.task
{
    width: calc(100vw - 90px);  /* 90 px is width of buttons + width of indent */
    min-width: calc(100vw - 90px);
    max-width: calc(100vw - 90px);
}

.stage,
.task
{
    white-space: nowrap; /* for text-overflow */
    overflow: hidden;
    text-overflow: ellipsis;
}

td.inplan
{
    color: (color: text_disabled);
}

a
{
    text-decoration: none;
    background-position: center;
    background-repeat: no-repeat;
    padding-left: 6px;
    padding-right: 6px;
}

tr.selected a[href^=""removestage:""],
tr.selected a[href^=""removetask:""]
{
    background-image: url(""(image:trash)"");
}

tr.selected a[href^=""removestage:""]:hover,
tr.selected a[href^=""removetask:""]:hover
{
    background-image: url(""(image:trash_mouseover)"");
}

tr.selected a[href^=""movestagedown:""],
tr.selected a[href^=""movetaskdown:""]
{
    background-image: url(""(image:arrow_circle_down)"");
}

tr.selected a[href^=""movestagedown:""]:hover,
tr.selected a[href^=""movetaskdown:""]:hover
{
    background-image: url(""(image:arrow_circle_down_mouseover)"");
}

tr.selected a[href^=""movestageup:""],
tr.selected a[href^=""movetaskup:""]
{
    background-image: url(""(image:arrow_circle_up)"");
}

tr.selected a[href^=""movestageup:""]:hover,
tr.selected a[href^=""movetaskup:""]:hover
{
    background-image: url(""(image:arrow_circle_up_mouseover)"");
}

tr:hover a[href^=""copytask:""]
{
    background-image: url(""(image:arrow_right)"");
}

tr:hover a[href^=""copytask:""]:hover
{
    background-image: url(""(image:arrow_right_mouseover)"");
}
";
            // The stylesheet contains parenthesised theme tokens such as (image:trash), which pass
            // through Theme.Current.ReplaceTokens before the CSS is used.
            return Theme.Current.ReplaceTokens(css, true);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; child controls are left to
            // base.Dispose.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates lstPlanItems docked to fill the control, and wires its selection and render
        /// callbacks and this control's resize handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstPlanItems = new Paratext.Base.HtmlVirtualListControl();
            this.SuspendLayout();
            // 
            // lstPlanItems
            // 
            this.lstPlanItems.AutoSize = true;
            this.lstPlanItems.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.lstPlanItems.BackColor = System.Drawing.Color.White;
            this.lstPlanItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstPlanItems.HeaderHtml = "";
            this.lstPlanItems.Location = new System.Drawing.Point(0, 0);
            this.lstPlanItems.Margin = new System.Windows.Forms.Padding(2);
            this.lstPlanItems.Name = "lstPlanItems";
            this.lstPlanItems.Size = new System.Drawing.Size(388, 447);
            this.lstPlanItems.TabIndex = 0;
            this.lstPlanItems.SelectedIndexChanged += new System.EventHandler<Paratext.Base.SelectedIndexChangedEventArgs>(this.lstPlanItems_SelectedIndexChanged);
            this.lstPlanItems.RenderItem += new System.EventHandler<Paratext.Base.HtmlVirtualListItemRenderEventArgs>(this.lstPlanItems_RenderItem);
            // 
            // PlanListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lstPlanItems);
            this.Name = "PlanListControl";
            this.Size = new System.Drawing.Size(388, 447);
            this.SizeChanged += new System.EventHandler(this.PlanListControl_SizeChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

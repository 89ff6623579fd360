using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectProgress;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.UI;

namespace Paratext.ProjectProgress
{
	public partial class ProgressPlanEditorForm : Form, IModalWindow
	{
	#region Event Handlers
		/// <summary>
		/// Catch the changes to the combo box
		/// </summary>
		private void cmbTaskStart_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Changing the stage or task selection repopulates these combos and raises this event.
			// Writing the plan at that point would copy the old task's values onto the newly
			// selected one.
			if (ActiveItemInfo == null || ActiveItemInfo.Task == null || planList.StageOrTaskIndexChanging)
				return;

			// Figure out what was chosen
			ComboBoxValue val = (ComboBoxValue)taskStartList[cmbTaskStart.SelectedIndex].Value;

			// The selection already matches the task, so skip taking the update lock.
			if ((val.Selector == ActiveItemInfo.Task.Availability.ToString()) && (val.Details == ActiveItemInfo.Task.PrerequisiteStageId))
				return;

			Enum<AvailabilityType> availability = new Enum<AvailabilityType>(val.Selector);
			bool firstTaskManuallySet = ActiveItemInfo.TaskIndex == 0 &&
				(availability == AvailabilityType.AfterPreviousTaskForBook || availability == AvailabilityType.AfterPreviousTaskForChapter);

			// Reloading the combo puts the selection back to the task's current value. The change
			// is therefore dropped without touching the plan when the project cannot store a first
			// task that depends on the previous task.
			if (firstTaskManuallySet && scrText != null && !scrText.ProjectSupportsVersion(this, ParatextInfo.MinParatextVersionSupportingFirstTaskDependingOnPreviousStage))
			{
				LoadTaskStartCombo();
				return;
			}
			// Same revert for by-chapter stage completion when the project does not support it.
			if (availability == AvailabilityType.WhenStageIsCompleteByChapter && scrText != null && !scrText.ProjectSupportsVersion(this, ParatextInfo.MinParatextVersionSupportingStageByChapter))
			{
				LoadTaskStartCombo();
				return;
			}

			using (progress.UpdateLock())
			{
				// Alter the listing to show it reflects the new value
				ActiveItemInfo.Task.Availability = availability;
				ActiveItemInfo.Task.PrerequisiteStageId = val.Details;
				// Becomes true only when the prerequisite is the stage immediately before this
				// one. When there is no prerequisite (Details null) it is false.
				ActiveItemInfo.Task.DependsOnPreviousStage = val.Details != null && progress.GetStage(ActiveItemInfo.StageIndex - 1).Id == val.Details;
				// Recorded only for the first task (TaskIndex 0) when it is set to start after a
				// previous task.
				ActiveItemInfo.Task.FirstTaskManuallySet = firstTaskManuallySet;
			}
		}

		/// <summary>
		/// Keeps the availability consistent with a new completion granularity. For example,
		/// AfterPreviousTaskForBook becomes AfterPreviousTaskForChapter when the type becomes
		/// ManualByChapter, and WhenStageIsCompleteByChapter becomes WhenStageIsComplete for
		/// ManualByBook. Any other pairing is returned unchanged.
		/// </summary>
		internal static Enum<AvailabilityType> GetAvailability(ProgressInfo progress, Enum<TaskType> newTaskType, Enum<AvailabilityType> selectedTaskAvailability)
		{
			if (newTaskType == TaskType.ManualByChapter &&
				selectedTaskAvailability == AvailabilityType.AfterPreviousTaskForBook)
				return AvailabilityType.AfterPreviousTaskForChapter;
			// The by-chapter stage form is used only when the plan supports it. Otherwise
			// WhenStageIsComplete is kept.
			if (newTaskType == TaskType.ManualByChapter &&
				selectedTaskAvailability == AvailabilityType.WhenStageIsComplete &&
				progress.SupportsStageByChapter)
				return AvailabilityType.WhenStageIsCompleteByChapter;
			if (newTaskType == TaskType.ManualByBook &&
				selectedTaskAvailability == AvailabilityType.AfterPreviousTaskForChapter)
				return AvailabilityType.AfterPreviousTaskForBook;
			if (newTaskType == TaskType.ManualByBook &&
				selectedTaskAvailability == AvailabilityType.WhenStageIsCompleteByChapter)
				return AvailabilityType.WhenStageIsComplete;
			return selectedTaskAvailability;
		}

		/// <summary>
		/// Catch the changes to the combo box
		/// </summary>
		private void cmbMarkComplete_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ActiveItemInfo == null || ActiveItemInfo.Task == null || planList.StageOrTaskIndexChanging)
				return;

			// Figure out what was chosen
			ComboBoxValue val = (ComboBoxValue)taskCompleteList[cmbMarkComplete.SelectedIndex].Value;

			if (val.Selector == ActiveItemInfo.Task.Type.ToString())
				return;

			using (progress.UpdateLock())
			{
				// Alter the listing to show it reflects the new value
				var newTaskType = new Enum<TaskType>(val.Selector);
			
				// Uses the task's current availability, adjusted for the new type, before the type
				// itself is replaced.
				ActiveItemInfo.Task.Availability = GetAvailability(progress, newTaskType, ActiveItemInfo.Task.Availability);
			
				ActiveItemInfo.Task.Type = newTaskType;
			}

			// The start and editing choices depend on the task type, so both combos are rebuilt
			// after the change.
			LoadTaskStartCombo();
			LoadTaskEditingCombo();
		}
		
		/// <summary>
		/// Catch the changes to the combo box
		/// </summary>
		private void cmbRequiresEditing_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (ActiveItemInfo == null || ActiveItemInfo.Task == null || planList.StageOrTaskIndexChanging)
				return;

			// Figure out what was chosen
			int index = cmbRequiresEditing.SelectedIndex;
			// Selector holds the project name and Details holds the editing type.
			ComboBoxValue val = (ComboBoxValue)taskEditingList[index].Value;

			using (progress.UpdateLock())
			{
				// Alter the listing to show it reflects the new value
				ActiveItemInfo.Task.EditingRequiredList.Clear();
				// A null Selector means no editing is required, so the list is left empty.
				if (val.Selector != null)
					ActiveItemInfo.Task.EditingRequiredList.Add(new EditingRequiredItem(new Enum<EditingRequiredType>(val.Details), val.Selector));
			}
		}

		private void lnkEasiestBooks_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			UpdateBooksForLevel(BookDifficultyLevel.Easiest, NetLoc.Localizer.Str("ProgressPlanEditorForm_24", "Easiest"));
		}

		private void lnkEasyBooks_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			UpdateBooksForLevel(BookDifficultyLevel.Easy, NetLoc.Localizer.Str("ProgressPlanEditorForm_25", "Easy"));
		}

		private void lnkModerateBooks_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			UpdateBooksForLevel(BookDifficultyLevel.Moderate, NetLoc.Localizer.Str("ProgressPlanEditorForm_26", "Moderate"));
		}

		private void lnkDifficultBooks_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			UpdateBooksForLevel(BookDifficultyLevel.Difficult, NetLoc.Localizer.Str("ProgressPlanEditorForm_27", "Difficult"));
		}

		/// <summary>
		/// Catch the changes to the combo box
		/// </summary>
		private void stageCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			ComboBox changedCombo = (ComboBox)sender;
			ComboBoxValue val = (ComboBoxValue)changedCombo.Tag;

			// Returns null while stageComboLoading is set. The optional combo is still updated
			// with that null.
			Stage selectedStage = UpdateComboBoxSelection(changedCombo, assignedRequiredStages, stage => stage?.Checks);

			// Add the selected stage to the Optional stage combo and remove it from there.
			var wasLoading = stageComboLoading;
			stageComboLoading = true; // Prevent recursive calls to this method, which can cause
										// index out of bounds exceptions and other errors as the
										// combo boxes are in various and incomplete states.
			AddStagesToOptionalCombo(optionalComboByTag[val], new Enum<TaskType>(val.Selector), val.Details, selectedStage, val);

			// Restores the previous value rather than clearing it, so a call made during an outer
			// load leaves that load's suppression in place.
			stageComboLoading = wasLoading;
		}

		/// <summary>
		/// Catch the changes to the combo box
		/// </summary>
		private void optionalStageCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateComboBoxSelection((ComboBox)sender, assignedOptionalStages, stage => stage?.OptionalChecks);
		}

		private void cmbInterlinearStatus_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Skipped during combo loading and while ResetInterlinearSelectedIndex sets the index
			// itself.
			if (stageComboLoading || ignoreInterlinearIndexChanged)
				return; // Ignore these events if adding special check combos
			stageCombo_SelectedIndexChanged(sender, e);
		}

		private void tabTasksChecks_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Stage names appear in the check combos, so they are reloaded only after a rename.
			if (stageNameChanged)
				LoadCheckItems();
		}

		private void UpdateComboBoxDropDownWidth(object sender, EventArgs e)
		{
			ComboBox comboBox = (ComboBox)sender;
			// Starts from the current width, so the drop-down only ever grows here.
			int width = comboBox.DropDownWidth;
			using (Graphics g = comboBox.CreateGraphics())
			{
				Font font = comboBox.Font;
				// The scroll bar width is added only when the list will scroll.
				int vertScrollBarWidth = (comboBox.Items.Count > comboBox.MaxDropDownItems)
					? SystemInformation.VerticalScrollBarWidth : 0;

				foreach (string s in comboBox.Items.Cast<object>().Select(obj => comboBox.GetItemText(obj)))
				{
					int newWidth = TextRenderer.MeasureText(g, s, font).Width + vertScrollBarWidth;
					if (newWidth > width)
						width = newWidth;
				}
			}
			comboBox.DropDownWidth = width;
		}

		private void rbnNewPlanVersion_LinkClicked(string target)
		{
			// Nothing changes on screen unless the migration reports success.
			if (planUpdater.MigratePlan(this))
			{
				// If we have a message reporting that we will upgrade to a new version, remove that message
				// since we just did that.
				rbnNewPlanVersion.Visible = false;

				// Stop rbnNewPlanVersion from putting up yet another message reporting a message
				// has been dismissed (which in fact is a false positive).
				planUpdater.MessageDismissed();
				RefreshDisplay(); // Let user verify that we didn't lose any checks.

				// Ensure that after rbnNewPlanVersion gets the chance to finish doing whatever it does
				// when a link is clicked, our ribbon message has been replaced (so that its option to
				// revert the plan stays put). Execute later, but not as an idle task. Doing this as an idle task
				// results in it never being run if there is real work to be performed or the user moves
				// the mouse, both of which are likely.
				PtxUtils.Progress.ProgressUtils.InvokeLaterOnUIThread((ThreadStart)(() =>
				{
					if (!rbnUndoUpdate.IsDisposed)
						rbnUndoUpdate.ShowMessage();
				}));
			}
		}

		private void rbnNewPlanVersion_MessageDismissed(object sender, EventArgs e)
		{
			planUpdater.MessageDismissed();
		}
	#endregion

	#region Methods
		// Pulled out so that it can be unit tested in a non-UI thread
		internal static DisplayValueList GetBasePlans(ScrText projectToSkip)
		{
			var list = new DisplayValueList();

			// Always add in the None option
			list.Add(new DisplayValue(NetLoc.Localizer.Str("ProgressPlanEditorForm_28", "*None*"),
				new ComboBoxValue(BasePlanType.None.ToString(), null)));

			// Now do the standard plans
			foreach (StandardPlanInfo info in ProgressInfo.GetStandardPlans())
				list.Add(new DisplayValue(info.PlanFileName,
					new ComboBoxValue(BasePlanType.StandardPlan.ToString(), info.PlanId)));

			// Now the projects
			string projectStr = NetLoc.Localizer.Str("ProgressPlanEditorForm_29", "{0} Plan");
			// Excludes the project being edited and any project whose plan has no stages.
			foreach(ScrText text in ScrTextCollection.ScrTexts(IncludeProjects.Everything).Where(text => text != projectToSkip && text.Progress.StageCount > 0))
			{
				// Skip ourselves...
				list.Add(new DisplayValue(string.Format(projectStr, text.Name), 
											new ComboBoxValue(BasePlanType.ProjectPlan.ToString(), text.Guid.ToString())));
			}

			return list;
		}

		internal static string LocalizedWhenStarts(Enum<AvailabilityType> whenStarts, Enum<TaskType> taskType, string stageName = null)
		{
			var anyTime = NetLoc.Localizer.Str("ProgressPlanEditorForm_30", "Any time");
			var afterPrevTaskChapter = NetLoc.Localizer.Str("ProgressPlanEditorForm_31", "After previous task is complete for chapter");
			var afterStageChapter = NetLoc.Localizer.Str("ProgressPlanEditorForm_32", "After {0} is complete for chapter");
			var afterStageBook = NetLoc.Localizer.Str("ProgressPlanEditorForm_33", "After {0} is complete for book");

			if (whenStarts == AvailabilityType.WhenProjectStarts)
				return anyTime;
			if (whenStarts == AvailabilityType.WhenBookStarts)
				return anyTime;
			if (whenStarts == AvailabilityType.AfterPreviousTaskForChapter)
				return afterPrevTaskChapter;
			if (whenStarts == AvailabilityType.AfterPreviousTaskForBook)
			{
				return NetLoc.Localizer.Str("ProgressPlanEditorForm_34", "After previous task is complete for book");
			}
			if (whenStarts == AvailabilityType.WhenStageIsComplete)
			{
				var loc = (taskType == TaskType.ManualByChapter)
					? afterStageBook
					: afterStageChapter;
				return string.Format(loc, stageName);
			}
			if(whenStarts == AvailabilityType.WhenStageIsCompleteByChapter)
			{
				return string.Format(afterStageChapter, stageName);
			}
			// Any AvailabilityType not handled above is an error.
			throw new ArgumentException("Unknown AvailabilityType: " + whenStarts);
		}

		internal static string LocalizedMarkComplete(Enum<TaskType> taskType)
		{
			if (taskType == TaskType.ManualByBook)
				return NetLoc.Localizer.Str("ProgressPlanEditorForm_35", "By book");
			if (taskType == TaskType.ManualByChapter)
				return NetLoc.Localizer.Str("ProgressPlanEditorForm_36", "By chapter");
			if (taskType == TaskType.ManualByProject)
				return NetLoc.Localizer.Str("ProgressPlanEditorForm_37", "By project");
			throw new ArgumentException("Unknown TaskType: " + taskType);
		}

		internal static string LocalizedEditingRequired(EditingRequiredItem editingRequired, string baseProjName)
		{
			// A missing editing item is shown the same as EditingRequiredType.None.
			if (editingRequired == null || editingRequired.Type == EditingRequiredType.None)
				return NetLoc.Localizer.Str("ProgressPlanEditorForm_38", "No");
			if (editingRequired.Type == EditingRequiredType.ScriptureText)
				return string.Format(NetLoc.Localizer.Str("ProgressPlanEditorForm_39", "Scripture Text ({0})"), baseProjName);
			// Every remaining type is shown as a back translation named by the item's Project.
			return string.Format(NetLoc.Localizer.Str("ProgressPlanEditorForm_40", "Back Translation ({0})"), editingRequired.Project);
		}

		private Stage UpdateComboBoxSelection(ComboBox changedCombo, Dictionary<ComboBoxValue, Stage> assignedStages, Func<Stage, List<Check>> checkList)
		{
			if (stageComboLoading)
				return null;

			ComboBoxValue tagValue = (ComboBoxValue)changedCombo.Tag;
			Stage selectedStage = (Stage)((DisplayValue)changedCombo.SelectedItem).Value;

			using (progress.UpdateLock())
			{
				Stage origStage;
				// If the check already belongs to a stage, it is moved as it is. Otherwise a new
				// check is created on the selected stage.
				if (assignedStages.TryGetValue(tagValue, out origStage))
				{
					// Remove from old one
					Check check = checkList(origStage).First(c => c.IsMatch(tagValue.Selector, tagValue.Details));

					if (origStage != selectedStage)
					{
						// Clear Prefinished books when we change stage
						check.PostponedBooks.Clear();
						checkList(origStage).Remove(check);

						// Add to new one
						checkList(selectedStage)?.Add(check);
					}
				}
				else
				{
					// Add to new one
					selectedStage?.AddCheck(new Enum<TaskType>(tagValue.Selector), tagValue.Details, assignedStages == assignedOptionalStages);
				}

				// The dictionary always mirrors the current combo selection. No selection means no
				// entry.
				if (selectedStage != null)
					assignedStages[tagValue] = selectedStage;
				else // Otherwise we should remove it.
					assignedStages.Remove(tagValue);
			}

			return selectedStage;
		}

		private static void ShowUpdateMessage(RibbonWarningMessage ribbonMessage, string msg)
		{
			// Launch asynchronously so that each call to this will (likely) have completed
			// before the other four times this is called in rapid succession will be called.
			// This eliminates the potential for a race condition leading to the ribbon
			// update message simply getting lost.
			PtxUtils.Progress.ProgressUtils.InvokeLaterOnIdle((ThreadStart) delegate ()
			{
				ribbonMessage.SetMessage(new ILabelSpan[] { new LabelTextSpan(msg, null, null) });
				ribbonMessage.Visible = true;
			});
		}

		private void UpdateWindowTitle()
		{
			var template = NetLoc.Localizer.Str("ProgressPlanEditorForm_41", "Base project plan: {0}");
			// Falls back to the project plan name when the plan has no base plan name.
			this.Text = string.Format(template, progress.BasePlanName ?? progress.GetProjectPlanName("", false));
		}

		private void ResetInterlinearSelectedIndex()
		{
			try
			{
				// Setting SelectedIndex raises the change event. The flag makes
				// cmbInterlinearStatus_SelectedIndexChanged ignore it, and finally clears the flag
				// even if that throws.
				ignoreInterlinearIndexChanged = true;
				cmbInterlinearStatus.SelectedIndex = 0;
			}
			finally
			{
				ignoreInterlinearIndexChanged = false;
			}
		}

		/// <summary>
		/// Checks the actual list of Stages for existing unique name and returns the first match
		/// of the default name string along with a series of integers until that name is unique
		/// </summary>
		/// <returns>A unique stage name</returns>
		private string GetUniqueStageName()
		{
			var cnt = 0;
			string uNm;
			do
			{
				// The first try is the bare default name. Later tries start at " (2)", e.g.
				// "Stage", "Stage (2)", "Stage (3)"; " (1)" is never produced.
				uNm = defaultStageName + ((cnt++ > 0) ? " (" + cnt + ")" : "");
			}
			while (!IsStageNameUnique(uNm)); // Ensure not in use or exit loop

			return uNm;
		}

		/// <summary>
		/// Checks the actual list of Task Names for existing unique name and returns the first match
		/// of the default name string along with a series of integers until that name is unique
		/// </summary>
		/// <returns>A unique task name</returns>
		private string GetUniqueTaskName()
		{
			var cnt = 0;
			string uNm;
			do
			{
				uNm = defaultTaskName + ((cnt++ > 0) ? " (" + cnt + ")" : "");
			}
			while (!IsTaskNameUnique(uNm));	// Ensure not in use or exit loop

			return uNm;
		}

		private bool IsStageNameUnique(Stage stage)
		{
			return IsStageNameUnique(stage.BestName, stage.Id);
		}

		private bool IsStageNameUnique(string stageName, string currentStageId = null)
		{
			// currentStageId leaves out the stage being checked, so its own name does not count as
			// a clash. A plan with no stages always reports the name as unique.
			return progress.StageCount == 0 || progress.Stages.Where(s => s.Id != currentStageId).All(s => s.BestName != stageName);
		}

		private bool IsTaskNameUnique(Task task)
		{
			return IsTaskNameUnique(task.BestName, task.Id);
		}

		private bool IsTaskNameUnique(string taskName, string currentTaskId = null)
		{
			// Task names must be unique across all stages, not only within one stage.
			return progress.Stages.All(s => s.Tasks.Where(t => t == null || t.Id != currentTaskId).Select(t => t.BestName).All(ot => ot != taskName));
		}

		/// <summary>
		/// Load the combos on the check tab.  This must be done after clearing the plan.
		/// </summary>
		private void LoadCheckItems()
		{
			LoadProjectNoteCombos();
			LoadBackTranslationCombos();
			LoadSelectStageCombo(cmbSpellingDiscussion, cmbSpellingDiscussionOpt, TaskType.SpellingNoteCheck, null);
			LoadSelectStageCombo(cmbBiblicalTermDiscussion, cmbBiblicalTermDiscussionOpt, TaskType.RenderingNoteCheck, null);
			LoadSelectStageCombo(cmbUnknownWords, cmbUnknownWordsOpt, TaskType.SpellCheckUnknown, null);
			LoadSelectStageCombo(cmbIncorrectWords, cmbIncorrectWordsOpt, TaskType.SpellCheckIncorrect, null);
			LoadSelectStageCombo(cmbParallelPassages, cmbParallelPassagesOpt, TaskType.PassageCheck, null);
			LoadSelectStageCombo(cmbInterlinearStatus, cmbInterlinearStatusOpt, TaskType.InterlinearGlosses, null);
			LoadSelectStageCombo(cmbBiblicalTerms, cmbBiblicalTermsOpt, TaskType.BiblicalTermRenderings, null);

			// With no project loaded, interlinear checks are allowed. Otherwise the project's
			// permissions decide, and the controls also require isAdministrator.
			var canCheckInterlinear = scrText == null || scrText.Permissions.GrantsAccess(true);
			cmbInterlinearStatus.Enabled = cmbInterlinearStatusOpt.Enabled =
				lblInterlinear.Enabled = canCheckInterlinear && isAdministrator;
			// Without access, any existing interlinear assignment is cleared through the helper so
			// its change handler does not fire.
			if (!canCheckInterlinear && cmbInterlinearStatus.SelectedIndex != 0)
				ResetInterlinearSelectedIndex();

			if (scrText != null && scrText.Settings.IsStudyBibleAdditions)
			{
				// SB-29 says we shouldn't even see Term notes or parallel passages tasks.
				lblBiblicalTermNotes.Enabled = cmbBiblicalTermDiscussion.Enabled = cmbBiblicalTermDiscussionOpt.Enabled =
				lblParallelPassages.Enabled = cmbParallelPassages.Enabled = cmbParallelPassagesOpt.Enabled = false;
				cmbBiblicalTermDiscussion.SelectedIndex = cmbBiblicalTermDiscussionOpt.SelectedIndex = 0;
				cmbParallelPassages.SelectedIndex = cmbParallelPassagesOpt.SelectedIndex = 0;
				lblBiblicalTerms.Enabled = cmbBiblicalTerms.Enabled = cmbBiblicalTermsOpt.Enabled = false;
				cmbBiblicalTerms.SelectedIndex = cmbBiblicalTermsOpt.SelectedIndex = 0;
				lblInterlinear.Enabled = cmbInterlinearStatus.Enabled = cmbInterlinearStatusOpt.Enabled = false;
				cmbInterlinearStatus.SelectedIndex = cmbInterlinearStatusOpt.SelectedIndex = 0;
			}

			// A single row means the basic check controls have not been created yet. Later loads
			// only refresh them.
			if (tblBasicChecksLayout.RowCount == 1)
				AddBasicCheckControls();
			else
				UpdateBasicCheckCombos();

			// Cleared last so the next tab change does not reload again.
			stageNameChanged = false;
		}

		private void LoadProjectNoteCombos()
		{
			// The table holds one row per note tag plus three extra rows: the spelling and term
			// discussion rows and the trailing row. If the count does not match, the rows have not
			// been built yet. They are built once here, and later loads reuse them.
			if (ProjectNoteRowCount + 3 != tblUnresolvedNotes.RowCount)
			{
				bool first = true;
				foreach (var project in ProjectAndItsBackTranslations)
				{
					foreach (var tag in SafeGetTagsForProject(project))
					{
						// The first tag reuses the designer's cmbProjectNotes row. Each later tag
						// gets a new row.
						if (first)
						{
							lblProjectNotes.Text = string.Format(templateProjectNotes, GetNoteTaskDescription(project, tag));
							LoadSelectStageCombo(cmbProjectNotes, cmbProjectNotesOpt, GetNoteTaskType(project), GetNoteDetails(project, tag));
							first = false;
						}
						else
						{
							AddProjectNoteControls(project, tag);
						}
					}
				}
				// Adds the trailing row below the notes that MakeAllRowsAutoSized sizes with the
				// rest.
				tblUnresolvedNotes.RowCount++;
				MakeAllRowsAutoSized(tblUnresolvedNotes);
				return;
			}
			foreach (var project in ProjectAndItsBackTranslations)
			{
				foreach (var tag in SafeGetTagsForProject(project))
				{
					var cmbs = FindNoteComboBox(project, tag);
					LoadSelectStageCombo(cmbs.Item1, cmbs.Item2, GetNoteTaskType(project), GetNoteDetails(project, tag));
				}
			}
		}

		private static IEnumerable<CommentTag> SafeGetTagsForProject(ScrText scr)
		{
			if (scr != null)
				return CommentTags.Get(scr).GetAllTags(true, false, false);
			// With no project, only the To Do and conflict tags are offered.
			return new[] { CommentTag.CreateToDoTag(), CommentTag.ConflictTag };
		}

		private Enum<TaskType> GetNoteTaskType(ScrText scr)
		{
			// Notes from any project other than this one, such as a back translation, use the
			// derived note check type.
			if (scr != null && scr != scrText)
				return TaskType.DerivedProjectNoteCheck;
			return TaskType.NoteCheck;
		}

		private string GetNoteTaskDescription(ScrText scr, CommentTag tag)
		{
			if(scr == null || scr == scrText)
				return tag.Name;
			return tag.Name + " - " + scr.Name;
		}

		private string GetNoteDetails(ScrText scr, CommentTag tag)
		{
			if (scr == null || scr == scrText)
				return tag.Id.ToString();
			// Derived checks are keyed as "ProjectName|TagId", e.g. "BT|3". Notes from this
			// project use the bare tag id.
			return scr.Name + "|" + tag.Id;
		}

		private Tuple<ComboBox, ComboBox> FindNoteComboBox(ScrText scr, CommentTag tag)
		{
			var typeStr = GetNoteTaskType(scr).ToString();
			var detailStr = GetNoteDetails(scr, tag);
			foreach(Control control in tblUnresolvedNotes.Controls)
			{
				var comboBox = control as ComboBox;
				// Column 3 holds the required-stage combo, and the optional combo sits in column 2
				// of the same row.
				if (comboBox != null && tblUnresolvedNotes.GetColumn(control) == 3)
				{
					// Is this the combo box for our note?
					var val = comboBox.Tag as ComboBoxValue;
					if (val != null && val.Selector == typeStr && val.Details == detailStr)
					{
						// Found our combo box.  Now find the optional one.
						var optComboBox = (ComboBox)tblUnresolvedNotes.GetControlFromPosition(2, tblUnresolvedNotes.GetRow(control));
						return new Tuple<ComboBox, ComboBox>(comboBox, optComboBox);
					}
				}	
			}
			// Reaching here means the table rows are out of step with the project's tags.
			throw new ApplicationException("Could not find control for notes: " + scr.Name + " (" + tag.Name + ")");
		}

		private void AddProjectNoteControls(ScrText scr, CommentTag tag)
		{
			tblUnresolvedNotes.RowCount++;
			// Keeps term discussion on the last row and spelling discussion on the row above it.
			// The new note row is then placed just above spelling discussion.
			tblUnresolvedNotes.SetRow(lblBiblicalTermNotes, tblUnresolvedNotes.RowCount - 1);
			tblUnresolvedNotes.SetRow(cmbBiblicalTermDiscussion, tblUnresolvedNotes.RowCount - 1);
			tblUnresolvedNotes.SetRow(cmbBiblicalTermDiscussionOpt, tblUnresolvedNotes.RowCount - 1);
			tblUnresolvedNotes.SetRow(lblSpellingNotes, tblUnresolvedNotes.RowCount - 2);
			tblUnresolvedNotes.SetRow(cmbSpellingDiscussion, tblUnresolvedNotes.RowCount - 2);
			tblUnresolvedNotes.SetRow(cmbSpellingDiscussionOpt, tblUnresolvedNotes.RowCount - 2);

			var cmbs = AddStageControlsToTable(tblUnresolvedNotes, string.Format(templateProjectNotes, GetNoteTaskDescription(scr, tag)),
				tblUnresolvedNotes.RowCount - 3);
			LoadSelectStageCombo(cmbs.Item1, cmbs.Item2, GetNoteTaskType(scr), GetNoteDetails(scr, tag));
		}
	#endregion
	}
}

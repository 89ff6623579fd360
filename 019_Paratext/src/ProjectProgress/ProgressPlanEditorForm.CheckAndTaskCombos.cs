/*
 * Builds and refreshes the stage-assignment rows of the progress plan editor and the detail
 * controls of the selected task. Back-translation rows and basic-check rows are each a label plus
 * an optional-stage combo and a required-stage combo in a TableLayoutPanel. LoadSelectStageCombo
 * fills each pair from progress.Stages and preselects the stage whose checks match the row's task
 * type and details. It records those choices in assignedRequiredStages and assignedOptionalStages,
 * keyed by the ComboBoxValue tag the two combos share. The task detail methods fill the start,
 * completion, editing and effort controls of ActiveItemInfo. UpdateState and ValidateEffortValue
 * mark errors and enable OK only when names are unique, efforts never rise from easiest to
 * difficult books, and the user is an administrator.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Repository;
using Paratext.Checks;
using Paratext.SubsystemInterfaces;
using SIL.Xml;
using WeifenLuo.WinFormsUI.Docking;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;

namespace Paratext.ProjectProgress
{
	public partial class ProgressPlanEditorForm : Form, IModalWindow
	{
	/// <summary>
	/// Rebuilds tblBackTranslation from an empty table. Each back translation becomes a tuple of
	/// display name, check details ("Name|Guid") and a flag that is true when the project exists
	/// only in saved checks.
	/// </summary>
	private void LoadBackTranslationCombos()
	{
		tblBackTranslation.RowCount = 0;
		tblBackTranslation.Controls.Clear();

		List<Tuple<string, string, bool>> backTranslations;
		// With no project there is nothing to look up, so the list stays empty.
		if (scrText == null)
		{
			backTranslations = new List<Tuple<string, string, bool>>();
		}
		else
		{
			// Only editable projects that declare themselves a back translation of scrText are
			// offered.
			var realBackTranslations = ScrTextCollection.ScrTexts(IncludeProjects.Editable)
				.Where(text => text.Settings.TranslationInfo.IsBackTranslationFor(scrText)).ToList();
			foreach (ScrText backTranslation in realBackTranslations)
			{
				// The Guid is part of the details string built below, so each project must have
				// one before that string is composed.
				VersioningManager.EnsureHasGuid(backTranslation);
			}

			backTranslations = realBackTranslations.Select(bt => new Tuple<string, string, bool>(bt.Name, bt.Name + "|" + bt.Guid, false)).ToList();

			// add the BTs that are in the saved data, but no longer exist.
			foreach (var check in BackTranslationChecks)
			{
				// A saved check whose details match no current project is added once under the
				// text before '|'. Later checks with the same details then match it, so the
				// chapter/verse check and the status check for one back translation do not add two
				// rows.
				if (!backTranslations.Any(bt => bt.Item2 == check.Details))
				{
					backTranslations.Add(new Tuple<string, string, bool>(check.Details.Split('|')[0], check.Details, true));
				}
			}
		}

		// Shows a single label-only row when there is nothing to assign and the project is not a
		// daughter. Both combos stay in the table but are hidden.
		if (backTranslations.Count == 0 && (scrText == null || scrText.Settings.TranslationInfo.Type != ProjectType.Daughter))
		{
			tblBackTranslation.RowCount++;
			var cboBT = AddStageControlsToTable(tblBackTranslation, Localizer.Str("ProgressPlanEditorForm_42", "No Back Translations"), 0);
			cboBT.Item1.Visible = false;
			cboBT.Item2.Visible = false;
		}
		else
		{
			if (backTranslations.Count * 2 + 1 != tblBackTranslation.RowCount)
			{
				foreach (var backTranslation in backTranslations)
				{
					// Saved-only back translations are labeled with the localized "missing" suffix
					// so they can still be reassigned or cleared.
					var displayName = backTranslation.Item3
						? String.Format(Localizer.Str("ProgressPlanEditorForm_43", "{0} - missing"), backTranslation.Item1)
						: backTranslation.Item1;
					AddBackTranslationControls(displayName, backTranslation.Item2);
				}
			}
		}

		// A daughter project gets one extra DerivedStatus row below the back-translation rows,
		// whether or not any back translations exist.
		if (scrText != null && scrText.Settings.TranslationInfo.Type == ProjectType.Daughter)
		{
			tblBackTranslation.RowCount++;
			// After the increment, RowCount - 1 is the row just added.
			var cboBT = AddStageControlsToTable(tblBackTranslation, Check.GetDescriptionForType(TaskType.DerivedStatus, null, scrText),
				tblBackTranslation.RowCount - 1); // Insert above next empty row
			LoadSelectStageCombo(cboBT.Item1, cboBT.Item2, TaskType.DerivedStatus);
		}

		// Leaves a trailing empty row, as AddBasicCheckControls does.
		tblBackTranslation.RowCount++;

		MakeAllRowsAutoSized(tblBackTranslation);
	}

	/// <summary>
	/// Adds two rows for one back translation: missing verses (BackTranslationChapterVerse) and
	/// then out-of-date status (BackTranslationStatus). Both use the same checkDetails, so both
	/// refer to the same project. For example, with RowCount 1 it grows to 3 and uses rows 1 and 2.
	/// </summary>
	private void AddBackTranslationControls(string displayName, string checkDetails)
	{
		tblBackTranslation.RowCount += 2;
		var cboBTChapVerse = AddStageControlsToTable(tblBackTranslation,
			String.Format(templateMissingVersesInBT, displayName), tblBackTranslation.RowCount - 2);
		LoadSelectStageCombo(cboBTChapVerse.Item1, cboBTChapVerse.Item2, TaskType.BackTranslationChapterVerse, checkDetails);
		var cboBTOutOfDate = AddStageControlsToTable(tblBackTranslation,
			String.Format(templateOutOfDateInBT, displayName), tblBackTranslation.RowCount - 1);
		LoadSelectStageCombo(cboBTOutOfDate.Item1, cboBTOutOfDate.Item2, TaskType.BackTranslationStatus, checkDetails);
	}

	/// <summary>
	/// Replaces every row style with AutoSize, one per row, so RowStyles has as many entries as
	/// RowCount.
	/// </summary>
	private static void MakeAllRowsAutoSized(TableLayoutPanel tableLayout)
	{
		tableLayout.RowStyles.Clear();
		for (var i = 0; i < tableLayout.RowCount; i++)
		{
			tableLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
		}
	}

	/// <summary>
	/// Lays out one row per entry in validProgressChecks, in list order, passing the check type
	/// name as details. Three checks give rows 0 to 2 and a final RowCount of 4, counting the empty
	/// last row. UpdateBasicCheckCombos relies on this row order.
	/// </summary>
	private void AddBasicCheckControls()
	{
		var nextRow = 0;
		tblBasicChecksLayout.RowCount = 1;
		foreach (var check in validProgressChecks)
		{
			// RowCount starts at 1 to hold row 0, so it only grows for the second and later
			// checks.
			if (nextRow > 0)
				tblBasicChecksLayout.RowCount++;

			var cboBasic = AddStageControlsToTable(tblBasicChecksLayout, check.GetLocalizedCheckName(null), nextRow++);
			LoadSelectStageCombo(cboBasic.Item1, cboBasic.Item2, TaskType.BasicCheck, check.Type.ToString());
		}

		tblBasicChecksLayout.RowCount++;	// Add another (empty) row
	}

	/// <summary>
	/// Places the label in column 0, the optional combo in column 2 and the required combo in
	/// column 3, and returns them as (required, optional). Only the required combo gets its
	/// selection handler here; LoadSelectStageCombo attaches the optional one.
	/// </summary>
	private Tuple<ComboBox, ComboBox> AddStageControlsToTable(TableLayoutPanel tablePanel, string labelText, int row)
	{
		var label = CreateLabel(labelText);
		// The match is on the exact English label text. For Study Bible additions projects these
		// two labels are greyed out, in step with the combos that LoadSelectStageCombo disables.
		if ((labelText.Equals("Chapter/Verse Numbers") || labelText.Equals("Quotation types")) && this.scrText != null)
		    label.Enabled = !this.scrText.Settings.IsStudyBibleAdditions;
		// Control names come from the label text plus "req" or "opt", so two rows with the same
		// label get the same names.
		var safeName = labelText.ToSafeText();
		var comboReqd = new ComboBox();
		comboReqd.Name = safeName + "req";
		comboReqd.Anchor = AnchorStyles.Left | AnchorStyles.Right;
		comboReqd.DropDownStyle = ComboBoxStyle.DropDownList;
		comboReqd.Font = new Font(comboReqd.Font, FontStyle.Regular);
		theme.SetThemeForeColor(comboReqd, "text_normal");
		comboReqd.SelectedIndexChanged += stageCombo_SelectedIndexChanged;
		comboReqd.DropDown += UpdateComboBoxDropDownWidth;

		var comboOpt = new ComboBox();
		comboOpt.Name = safeName + "opt";
		comboOpt.Anchor = AnchorStyles.Left | AnchorStyles.Right;
		comboOpt.DropDownStyle = ComboBoxStyle.DropDownList;
		comboOpt.Font = new Font(comboReqd.Font, FontStyle.Regular);
		theme.SetThemeForeColor(comboOpt, "text_normal");
		comboOpt.DropDown += UpdateComboBoxDropDownWidth;

		tablePanel.Controls.Add(label, 0, row);
		tablePanel.Controls.Add(comboOpt, 2, row);
		tablePanel.Controls.Add(comboReqd, 3, row);

		return new Tuple<ComboBox, ComboBox>(comboReqd, comboOpt);
	}

	private static Label CreateLabel(string labelText)
	{
		var label = new Label();
		label.Name = labelText.ToSafeText();
		label.Text = labelText;
		label.TextAlign = ContentAlignment.MiddleRight;
		label.Font = new Font(label.Font, FontStyle.Regular);
		label.Anchor = AnchorStyles.Right;
		label.AutoSize = true;
		return label;
	}

	/// <summary>
	/// Reloads the basic-check combos in place by reading them back from the table by position. The
	/// rows must still be in the order AddBasicCheckControls used, or the casts and the
	/// check-to-row pairing are wrong.
	/// </summary>
	private void UpdateBasicCheckCombos()
	{
		var nextRow = 0;
		foreach (var check in validProgressChecks)
		{
			var comboReqd = (ComboBox)tblBasicChecksLayout.GetControlFromPosition(3, nextRow);
			var comboOpt = (ComboBox)tblBasicChecksLayout.GetControlFromPosition(2, nextRow++);
			LoadSelectStageCombo(comboReqd, comboOpt, TaskType.BasicCheck, check.Type.ToString());
		}
	}

	/// <summary>
	/// Fills one required/optional pair and selects the stages currently assigned to the task type
	/// and details. stageComboLoading is true while items and selections are set here and false
	/// again at the end.
	/// </summary>
	private void LoadSelectStageCombo(ComboBox comboReqd, ComboBox comboOpt,
		Enum<TaskType> taskType, string details = null)
	{
		stageComboLoading = true;

		// If not administrator, disable combo box selection changes by user
		comboReqd.Enabled = comboOpt.Enabled = isAdministrator;

		// Both combos carry the same tag object, and optionalComboByTag maps that tag to the
		// optional combo so it can be found from the required combo.
		var tagValue = new ComboBoxValue(taskType.ToString(), details);
		comboOpt.Tag = comboReqd.Tag = tagValue;
		optionalComboByTag[comboReqd.Tag] = comboOpt;

		// Index 0 is "Never required", followed by every stage. The returned item is the stage
		// whose Checks contain a match, if any.
		var selectedItem = AddStagesToCombo(
			comboReqd,
			taskType,
			details,
			Localizer.Str("ProgressPlanEditorForm_44", "Never required"),
			progress.Stages,
			stage => stage?.Checks);

		Stage selectedStage = null;
		if (selectedItem != null)
		{
			comboReqd.SelectedItem = selectedItem;
			selectedStage = selectedItem.Value as Stage;
			assignedRequiredStages[tagValue] = selectedStage;
		}
		else
		{
			//If we don't find a valid selected item, it means there is no stage assigned to this Check. Default to "Never required".
			comboReqd.SelectedIndex = 0;
			assignedRequiredStages.Remove(tagValue);
		}

		// The optional list depends on the required stage, so it must be built after the required
		// selection is settled.
		AddStagesToOptionalCombo(comboOpt, taskType, details, selectedStage, tagValue);

		// In Study Bible additions projects the chapter/verse and quotation-type checks are forced
		// to their no-selection items and disabled.
		if (scrText != null && scrText.Settings.IsStudyBibleAdditions)
		{
			if (details != null && (details.Equals("ChapterVerse") ||
			    details.Equals("QuotationTypes")))
			{
			    comboReqd.Enabled = comboOpt.Enabled = false;
				comboReqd.SelectedIndex = comboOpt.SelectedIndex = 0;
			}
		}


		// Removing before adding keeps repeated loads from attaching the handler twice. Attaching
		// it after the selections are set means the loading above does not raise it.
		comboOpt.SelectedIndexChanged -= optionalStageCombo_SelectedIndexChanged;
		comboOpt.SelectedIndexChanged += optionalStageCombo_SelectedIndexChanged;

		stageComboLoading = false;
	}

	/// <summary>
	/// When a required stage exists, only stages before it are offered. Take(index) stops before
	/// that stage: a required stage at index 2 leaves stages 0 and 1 plus the no-selection item,
	/// and one at index 0 leaves only the no-selection item.
	/// </summary>
	private void AddStagesToOptionalCombo(ComboBox comboOpt, Enum<TaskType> taskType, string details, Stage selectedStage, ComboBoxValue tagValue)
	{
		//Optional Stage ComboBox may only offer stages before the Required Stage, so limit the optional choices to those
		DisplayValue selectedOptionalStage;

		if (selectedStage != null)
		{
			selectedOptionalStage = AddStagesToCombo(comboOpt, taskType, details, neverOptionalText,
				progress.Stages.Take(progress.GetStageIndex(selectedStage)), stage => stage?.OptionalChecks);
		}
		else //If there is no stage assigned to this required Check, then we must allow the Optional Stage ComboBox to set it to any value
		{
			selectedOptionalStage = AddStagesToCombo(comboOpt, taskType, details, neverOptionalText, progress.Stages,
				stage => stage?.OptionalChecks);
		}

		if (selectedOptionalStage != null) //If we don't find a valid selected item, it means there is no stage assigned to this Check. Default to the no-selection item.
		{
			comboOpt.SelectedItem = selectedOptionalStage;
			// selectedStage is reused here to hold the optional stage that is recorded.
			selectedStage = selectedOptionalStage.Value as Stage;
			assignedOptionalStages[tagValue] = selectedStage;
		}
		else
		{
			// This also covers an optional assignment at or after the required stage, because that
			// stage is not in the list and so is never returned.
			comboOpt.SelectedIndex = 0;
			assignedOptionalStages.Remove(tagValue);
		}
	}

	/// <summary>
	/// Clears the combo and adds a no-selection item with a null value, then one item per stage, in
	/// order. When several stages hold a matching check, the last one wins because each match
	/// overwrites selectedItem. Returns null when none matches.
	/// </summary>
	private DisplayValue AddStagesToCombo(ComboBox combo, Enum<TaskType> taskType,
		string details, string noSelectionText, IEnumerable<Stage> stages, Func<Stage, List<Check>> checkList)
	{
		DisplayValue selectedItem = null;

		combo.Items.Clear();
		combo.Items.Add(new DisplayValue(noSelectionText, null));
		foreach (var stage in stages)
		{
			var stageItem = new DisplayValue(stage.BestName, stage);
			combo.Items.Add(stageItem);

			if (checkList(stage).Any(check => check.IsMatch(taskType.ToString(), details)))
			{
				selectedItem = stageItem;
			}
		}
		return selectedItem;
	}

	/// <summary>
	/// Refreshes the plan name, button states and error markers. A duplicate stage name is reported
	/// in preference to a duplicate task name.
	/// </summary>
	private void UpdateState()
	{
		txtPlanName.Text = progress.Data.BasePlanName;
		cmdAddTask.Enabled = ActiveItemInfo != null && isAdministrator;
		cmdRemoveTask.Enabled = ActiveItemInfo != null && isAdministrator;
		cmdCopyEffort.Enabled = ActiveItemInfo != null && scrText != null && isAdministrator;
		string duplicateName = FirstDuplicateName;
		if (duplicateName != null)
		{
			var stageName = FirstDuplicateStageName;
			if (stageName != null)
				errorProvider.SetError(planList, String.Format(Localizer.Str("ProgressPlanEditorForm_45", "Duplicate stage name: {0}"), stageName));
			else
				errorProvider.SetError(planList, String.Format(Localizer.Str("ProgressPlanEditorForm_46", "Duplicate task name: {0}"), FirstDuplicateTaskName));
		}
		else
			errorProvider.SetError(planList, null);

		// The plan list is disabled only when the duplicate is the name of the item being edited.
		// This keeps the user on that item until it is renamed, while other duplicates still allow
		// navigation.
		bool duplicateNameEditedNode = ActiveItemInfo != null && duplicateName != null && duplicateName == ActiveItemInfo.Name;

		planList.Enabled = duplicateName == null || !duplicateNameEditedNode;

		// An effort error is shown on the OK button and, like a duplicate name, keeps OK disabled.
		var taskWithInvalidEffort = ValidateAllTaskEfforts();
		if (taskWithInvalidEffort != null)
		{
			var stage = progress.GetStageFromTaskId(taskWithInvalidEffort.Id);
			errorProvider.SetError(cmdOK, String.Format(Localizer.Str("ProgressPlanEditorForm_47", "Invalid effort in \"{0}\" stage for task:\n  {1}"),
				stage.BestName, taskWithInvalidEffort.BestName));
		}
		else
			errorProvider.SetError(cmdOK, null);
		cmdOK.Enabled = duplicateName == null && taskWithInvalidEffort == null && isAdministrator;
	}

	/// <summary>
	/// Returns the first task, in stage order, where a harder difficulty level has more verses per
	/// day than the next easier one, or null if there is none. Equal values pass: 10, 8, 8, 5 is
	/// valid, while 8, 10, 6, 5 fails on the first comparison.
	/// </summary>
	private Task ValidateAllTaskEfforts()
	{
		return progress.Stages.SelectMany(stage => stage.Tasks).FirstOrDefault(task =>
			task.EasiestBooksVPD < task.EasyBooksVPD ||
			task.EasyBooksVPD < task.ModerateBooksVPD ||
			task.ModerateBooksVPD < task.DifficultBooksVPD);
	}

	/// <summary>
	/// Shows or hides the task controls and adds or removes the efforts tab as the second page. The
	/// page-count checks stop it from being added twice or from removing the first page.
	/// </summary>
	private void SetTaskItemsVisible(bool visible)
	{
		lblTaskStart.Visible = visible;
		cmbTaskStart.Visible = visible;
		lblTaskComplete.Visible = visible;
		cmbMarkComplete.Visible = visible;
		lblRequiresEditing.Visible = visible;
		cmbRequiresEditing.Visible = visible;
		if (visible)
		{
			if (tabTaskProperties.TabPages.Count == 1)
				tabTaskProperties.TabPages.Add(effortsPage);
		}
		else
		{
			if (tabTaskProperties.TabPages.Count == 2)
				tabTaskProperties.TabPages.RemoveAt(1);
		}
	}

	/// <summary>
	/// Expects ActiveItemInfo and its Task to be set; the start combo uses them without null
	/// checks.
	/// </summary>
	private void LoadTaskDetails()
	{
		LoadTaskStartCombo();
		LoadTaskCompleteCombo();
		LoadTaskEditingCombo();
		LoadEffort();
	}

	/// <summary>
	/// Rebuilds the start-condition choices for the active task and selects the one that matches
	/// its current Availability and PrerequisiteStageId.
	/// </summary>
	private void LoadTaskStartCombo()
	{
		taskStartList.Clear();
		string prevStageDesc = Localizer.Str("ProgressPlanEditorForm_48", "previous stage");
		if (ActiveItemInfo.Task.Type != TaskType.ManualByProject)
		{
			taskStartList.Add(LocalizedWhenStarts(AvailabilityType.WhenBookStarts, ActiveItemInfo.Task.Type, null),
				new ComboBoxValue(AvailabilityType.WhenBookStarts.ToString(), null));
			// && binds tighter than ||, so this means: the previous stage exists and has tasks, or
			// the task is not the first in its stage. In other words, there is a previous task to
			// wait for.
			if (ActiveItemInfo.StageIndex > 0 && progress.GetStage(ActiveItemInfo.StageIndex - 1).Tasks.Count > 0 ||
				ActiveItemInfo.TaskIndex > 0)
			{
				if (ActiveItemInfo.Task.Type == TaskType.ManualByChapter)
				{
					taskStartList.Add(LocalizedWhenStarts(AvailabilityType.AfterPreviousTaskForChapter, ActiveItemInfo.Task.Type, null),
						new ComboBoxValue(AvailabilityType.AfterPreviousTaskForChapter.ToString(), null));
				}

				taskStartList.Add(LocalizedWhenStarts(AvailabilityType.AfterPreviousTaskForBook, ActiveItemInfo.Task.Type, null),
					new ComboBoxValue(AvailabilityType.AfterPreviousTaskForBook.ToString(), null));
			}
			if (ActiveItemInfo.StageIndex > 0)
			{
				var stage = progress.GetStage(ActiveItemInfo.StageIndex - 1);

				if (ActiveItemInfo.Task.Type == TaskType.ManualByChapter)
				{
					taskStartList.Add(LocalizedWhenStarts(AvailabilityType.WhenStageIsCompleteByChapter,
						ActiveItemInfo.Task.Type, prevStageDesc), new ComboBoxValue(
						AvailabilityType.WhenStageIsCompleteByChapter.ToString(), stage.Id));
				}

				taskStartList.Add(LocalizedWhenStarts(AvailabilityType.WhenStageIsComplete, ActiveItemInfo.Task.Type, prevStageDesc),
					new ComboBoxValue(AvailabilityType.WhenStageIsComplete.ToString(), stage.Id));

				// A prerequisite stage other than the immediately previous one is kept as an extra
				// choice so the existing setting can still be selected and shown.
				if (ActiveItemInfo.Task.PrerequisiteStageId != null && stage.Id != ActiveItemInfo.Task.PrerequisiteStageId)
				{
					var prereqStage = progress.GetStage(ActiveItemInfo.Task.PrerequisiteStageId);
					if (prereqStage != null)
						taskStartList.Add(LocalizedWhenStarts(AvailabilityType.WhenStageIsComplete, ActiveItemInfo.Task.Type, prereqStage.BestName),
							new ComboBoxValue(AvailabilityType.WhenStageIsComplete.ToString(), prereqStage.Id));
				}
			}
			cmbTaskStart.Items.Clear();
			taskStartList.AddToComboBox(cmbTaskStart, false);
			// If the current setting is not in the list, the first entry (when the book starts) is
			// selected.
			cmbTaskStart.SelectedIndex = taskStartList.LookupValueIndex(new ComboBoxValue(
				ActiveItemInfo.Task.Availability.ToString(), ActiveItemInfo.Task.PrerequisiteStageId), 0);
			cmbTaskStart.Enabled = isAdministrator && taskStartList.Count > 1; // Enable if there is more than just the default choice
		}
		else
		{
			// Project-level tasks have one fixed choice: completion of the previous stage, or
			// project start for the first stage. The combo is shown disabled.
			if (ActiveItemInfo.StageIndex > 0)
			{
				taskStartList.Add(LocalizedWhenStarts(AvailabilityType.WhenStageIsComplete, ActiveItemInfo.Task.Type, prevStageDesc),
					new ComboBoxValue(AvailabilityType.WhenStageIsComplete.ToString(),
					progress.GetStage(ActiveItemInfo.StageIndex - 1).Id));
			}
			else
			{
				// Even though we have only one possible option, for user convenience,
				// make it the current setting so that we don't accidentally overwrite
				// the desired setting with the value that should always be the only choice
				// for the first stage.
				taskStartList.Add(LocalizedWhenStarts(AvailabilityType.WhenProjectStarts, ActiveItemInfo.Task.Type, null),
					new ComboBoxValue(AvailabilityType.WhenProjectStarts.ToString(), null));
			}
			cmbTaskStart.Items.Clear();
			taskStartList.AddToComboBox(cmbTaskStart, false);
			cmbTaskStart.SelectedIndex = 0;
			cmbTaskStart.Enabled = false;
		}
	}

	/// <summary>
	/// The three manual completion types are added once and reused. A task whose type is not one of
	/// them falls back to index 0, which is by book.
	/// </summary>
	private void LoadTaskCompleteCombo()
	{
		// If there are currently no items on this page, this is the first time through, so add the static choices.
		if (taskCompleteList.Count == 0)
		{
			taskCompleteList.Add(LocalizedMarkComplete(TaskType.ManualByBook), new ComboBoxValue(
				TaskType.ManualByBook.ToString(), null));
			taskCompleteList.Add(LocalizedMarkComplete(TaskType.ManualByChapter), new ComboBoxValue(
				TaskType.ManualByChapter.ToString(), null));
			taskCompleteList.Add(LocalizedMarkComplete(TaskType.ManualByProject), new ComboBoxValue(
				TaskType.ManualByProject.ToString(), null));
			taskCompleteList.AddToComboBox(cmbMarkComplete, false);
		}
		cmbMarkComplete.SelectedIndex = taskCompleteList.LookupValueIndex(new ComboBoxValue(
			ActiveItemInfo.Task.Type.ToString(), null), 0);
	}

	private void LoadTaskEditingCombo()
	{
		// If there are currently no items on this page, this is the first time through, so add the static choices.
		string scrTextName = scrText?.Name ?? Localizer.Str("ProgressPlanEditorForm_49", "Main");

		// The list holds a no-requirement entry with an all-null value and a scripture-text entry
		// keyed by the project name, or by the localized "Main" when there is no project.
		if (taskEditingList.Count <= 1)
		{
			taskEditingList.Add(LocalizedEditingRequired(null, scrTextName),
				new ComboBoxValue(null, null));
			taskEditingList.Add(LocalizedEditingRequired(new EditingRequiredItem(EditingRequiredType.ScriptureText,
					null), scrTextName), new ComboBoxValue(scrTextName,
				EditingRequiredType.ScriptureText.ToString()));

			taskEditingList.AddToComboBox(cmbRequiresEditing, false);
		}

		if (ActiveItemInfo.Task.Type != TaskType.ManualByProject)
		{
			// Only the first editing requirement is shown. A ScriptureText requirement is matched
			// by scrTextName and any other by its Project; an unmatched requirement falls back to
			// index 0.
			var eri = ActiveItemInfo.Task.EditingRequiredList.FirstOrDefault();
			cmbRequiresEditing.SelectedIndex =
				eri == null
					? 0
					: taskEditingList.LookupValueIndex(new ComboBoxValue(
						eri.Type == EditingRequiredType.ScriptureText ? scrTextName : eri.Project,
						eri.Type.ToString()), 0);
			cmbRequiresEditing.Enabled =isAdministrator;
		}
		else
		{
			// Project-level tasks cannot require editing, so the combo is fixed on the first entry
			// and disabled.
			cmbRequiresEditing.SelectedIndex = 0;
			cmbRequiresEditing.Enabled = false;
		}
	}

	/// <summary>
	/// Shows the task name and the number of books at each difficulty, then loads the four
	/// verses-per-day values.
	/// </summary>
	private void LoadEffort()
	{
		if (ActiveItemInfo?.Task == null)
			return;
		// Set label text
		lblCurrentTask.Text = String.Format(templateCurrentTask, ActiveItemInfo.Task.BestName);
		lnkEasiestBooks.Text = string.Format(templateEasiestBooks,
			progress.GetBooksAtDifficulty(BookDifficultyLevel.Easiest).Count);
		lnkEasyBooks.Text = string.Format(templateEasyBooks,
			progress.GetBooksAtDifficulty(BookDifficultyLevel.Easy).Count);
		lnkModerateBooks.Text = string.Format(templateModerateBooks,
			progress.GetBooksAtDifficulty(BookDifficultyLevel.Moderate).Count);
		lnkDifficultBooks.Text = string.Format(templateDifficultBooks,
			progress.GetBooksAtDifficulty(BookDifficultyLevel.Difficult).Count);
		// Load up the efforts edit fields
		updatingEffort = true;
		// Each value is clamped to the range 1 to the control's Maximum, so 0 shows as 1 and a
		// value above Maximum shows as Maximum.
		nupEasiest.Value = Math.Max(Math.Min((decimal)ActiveItemInfo.Task.EasiestBooksVPD, nupEasiest.Maximum), 1);
		nupEasy.Value = Math.Max(Math.Min((decimal)ActiveItemInfo.Task.EasyBooksVPD, nupEasy.Maximum), 1);
		nupModerate.Value = Math.Max(Math.Min((decimal)ActiveItemInfo.Task.ModerateBooksVPD, nupModerate.Maximum), 1);
		nupDifficult.Value = Math.Max(Math.Min((decimal)ActiveItemInfo.Task.DifficultBooksVPD, nupDifficult.Maximum), 1);
		// updatingEffort makes ValidateEffortValue return at once while the four values are set
		// one by one. Otherwise a half-loaded set could be flagged, and validation then runs once
		// at the end.
		updatingEffort = false;
		ValidateEffortValue(); // Make sure order from easiest to most difficult books (decreasing VPD)
	}

	private void ClearDetails()
	{
		SetTaskItemsVisible(false);
	}

	/// <summary>
	/// Clears all four error markers first, so a pair that is now in order loses its marker.
	/// </summary>
	private void ValidateEffortValue()
	{
		if (updatingEffort)
			return;

		errorProvider.SetError(nupEasiest, null);
		errorProvider.SetError(nupEasy, null);
		errorProvider.SetError(nupModerate, null);
		errorProvider.SetError(nupDifficult, null);

		// With no active item, or a TaskIndex of -1, the markers stay cleared.
		if (ActiveItemInfo == null || ActiveItemInfo.TaskIndex == -1)
			return;

		bool goodOrder = true;

		// order is: easiest, easy, moderate, difficult
		if (nupEasiest.Value < nupEasy.Value)
		{
			errorProvider.SetError(nupEasiest, effortErrorMessage);
			errorProvider.SetError(nupEasy, effortErrorMessage);
			goodOrder = false;
		}
		if (nupEasy.Value < nupModerate.Value)
		{
			errorProvider.SetError(nupEasy, effortErrorMessage);
			errorProvider.SetError(nupModerate, effortErrorMessage);
			goodOrder = false;
		}
		if (nupModerate.Value < nupDifficult.Value)
		{
			errorProvider.SetError(nupModerate, effortErrorMessage);
			errorProvider.SetError(nupDifficult, effortErrorMessage);
			goodOrder = false;
		}

		// Switches to the efforts tab, page index 1, so the marked controls are visible.
		if (tabTaskProperties.SelectedIndex != 1 && !goodOrder)
			tabTaskProperties.SelectedIndex = 1;
	}
}
}

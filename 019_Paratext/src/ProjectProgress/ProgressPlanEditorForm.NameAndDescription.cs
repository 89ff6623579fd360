/*
 * Handles edits from the plan editor's name-and-description control and from the difficulty-level
 * book chooser, writing them into progress or into the stage or task that ActiveItemInfo points
 * to. Depending on the handler, the item counts as a stage when TaskIndex is -1 or when Task is
 * null, and as a task otherwise. Name edits refresh the plan list, check uniqueness, update the
 * preview title and then call UpdateState.
 */
using System.Windows.Forms;
using Paratext.Base.CommonForms;
using Paratext.Data;
using NetLoc;
using Paratext.Base.ProjectProgress;
using Paratext.Data.ProjectProgress;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.ProjectProgress
{
	public partial class ProgressPlanEditorForm : Form, IModalWindow
	{
		private void UpdateBooksForLevel(BookDifficultyLevel level, string description)
		{
			BookSet oldBooksAtLevel = progress.GetBooksAtDifficulty(level);
			string title = Localizer.Str("ProgressPlanEditorForm_50", "Choose Books");
			string info = string.Format(Localizer.Str("ProgressPlanEditorForm_51", "Choose books that are classified as '{0}' difficulty level"),
				 description);
			// Offers the planned books when there is no scripture text or when any books are
			// planned; only a text with no planned books falls back to every book in its
			// versification.
			BookSet booksIncludedInChooser = scrText == null || progress.PlannedBooks.Count > 0 ? progress.PlannedBooks :
				scrText.Settings.Versification.ScriptureBooks;
			using (BookChooserForm dlg = new BookChooserForm(title, booksIncludedInChooser, oldBooksAtLevel, null, false, true))
			{
				dlg.BookHelpText = info;
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					// Replaces the level's whole book set with the chosen passages, then reloads
					// effort before UpdateState runs.
					progress.SetBooksAtDifficulty(level, dlg.SelectedPassages);
					LoadEffort();
					UpdateState();
				}
			}
		}

		/// <summary>
		/// Updates the description for the current language of the current task or stage
		/// </summary>
		private void nadControl_DescriptionChanged(string newDescription)
		{
			if (ActiveItemInfo == null)
				return;
			// A TaskIndex of -1 means the stage itself is active, so the description is stored
			// under the control's current language in the stage's dictionary.
			if (ActiveItemInfo.TaskIndex == -1)
				ActiveItemInfo.Stage.Descriptions[nadControl.CurrentLanguageId] = newDescription;
			else
				ActiveItemInfo.Task.Descriptions[nadControl.CurrentLanguageId] = newDescription;
			nadControl.UpdateLanguageList();
		}

		/// <summary>
		/// Replaces the entire list of names and descriptions for the current task or stage
		/// </summary>
		private void nadControl_LocalizationsChanged(SerializableStringDictionary names, SerializableStringDictionary descriptions)
		{
			if (ActiveItemInfo == null)
				return;

			// Both dictionaries are replaced inside a single update lock on progress, so names and
			// descriptions change together.
			using (progress.UpdateLock(true))
			{
				if (ActiveItemInfo.Task == null)
				{
					ActiveItemInfo.Stage.Names = names;
					ActiveItemInfo.Stage.Descriptions = descriptions;
				}
				else
				{
					ActiveItemInfo.Task.Names = names;
					ActiveItemInfo.Task.Descriptions = descriptions;
				}
			}
		}

		/// <summary>
		/// Updates the name for the current language of the current task or stage
		/// </summary>
		private string nadControl_ValidateName(string newName)
		{
			if (ActiveItemInfo == null)
				return null;
			string error;
			if (ActiveItemInfo.TaskIndex == -1)
			{
				// The name is stored and stageNameChanged is set before the uniqueness check, so a
				// duplicate is kept; the method returns null for a unique name and the localized
				// message otherwise.
				ActiveItemInfo.Stage.Names[nadControl.CurrentLanguageId] = newName;
				planList.RefreshCurrentItem();
				stageNameChanged = true;
				error = IsStageNameUnique(ActiveItemInfo.Stage) ? null : Localizer.Str("ProgressPlanEditorForm_52", "Stage name must be unique");
				// Only a unique name updates the preview, filling the template with the project
				// name (empty without a text) and the new name.
				if (string.IsNullOrEmpty(error))
					nadControl.PreviewTitle = string.Format(stageTitleTemplate, scrText?.Name ?? "", newName);
			}
			else
			{
				ActiveItemInfo.Task.Names[nadControl.CurrentLanguageId] = newName;
				planList.RefreshCurrentItem();
				error = IsTaskNameUnique(ActiveItemInfo.Task) ? null : Localizer.Str("ProgressPlanEditorForm_53", "Task name must be unique");
				if (string.IsNullOrEmpty(error))
					nadControl.PreviewTitle = string.Format(taskTitleTemplate, scrText?.Name ?? "", newName);
			}
			nadControl.UpdateLanguageList();
			// Runs after every name edit, whether or not the name was valid.
			UpdateState();
			return error;
		}

		/// <summary>
		/// Update the head section preview to reflect the newly chosen language for the current item
		/// </summary>
		private void nadControl_LanguageChanged(string newLanguageId)
		{
			if (ActiveItemInfo == null)
				nadControl.PreviewTitle = "";
			else
			{
				string stageName;
				string taskName;
				// Uses the stage template when Task is null and the task template otherwise; a
				// language with no stored name puts "" into the title in place of the name.
				nadControl.PreviewTitle = ActiveItemInfo.Task == null ?
					string.Format(stageTitleTemplate, scrText?.Name ?? "",
					ActiveItemInfo.Stage.Names.TryGetValue(newLanguageId, out stageName) ? stageName : "") :
					string.Format(taskTitleTemplate, scrText?.Name ?? "",
					ActiveItemInfo.Task.Names.TryGetValue(newLanguageId, out taskName) ? taskName : "");
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Owned components are released only on an explicit dispose, not during finalization.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}

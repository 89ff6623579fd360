/*
 * Extension helpers for project progress: collecting optional check results for a stage, computing
 * percent complete from dated status revisions, and saving the current plan as a standard plan.
 * CalculateProgress relies on CompletedDaysToDate, which adds up verse counts of chapters whose
 * status revision was committed by the end date, divided by each stage's difficulty. SaveBasePlan
 * prompts for a validated new name when no base plan exists, or uses a save-as dialog otherwise.
 * It then writes a cloned copy to the standard plan folder and points the live progress at the new
 * plan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.CommonForms;
using Paratext.Checks;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Repository;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;
using System.IO;
using SubTask = Paratext.Data.ProjectProgress.Task;

namespace Paratext.ProjectProgress
{
	/// <summary>
	/// Only TaskToCopy is set by the constructor; the stage and task indices stay 0 until the
	/// caller assigns them.
	/// </summary>
	public class CopyTaskArgs
	{
		public SubTask TaskToCopy;
		public int NewStageIndex;
		public int NewTaskIndex;

		public CopyTaskArgs(SubTask taskToCopy)
		{
			TaskToCopy = taskToCopy;
		}
	}

	public static class ProjectProgressInfoX
	{
		public static IEnumerable<CheckResultBase> GetOptionalCheckResults(this ProjectProgressInfo info,
			Stage stage, ChecksDataSource cds)
		{
			// Unrecognized checks are skipped and null results are dropped; because this is an
			// iterator, checks run only as the caller enumerates.
			foreach (var check in stage.OptionalChecks.Where(c => !c.IsUnrecognized))
			{
				var result = check.GetResults(cds);
				if (result != null)
					yield return result;
			}
		}

		/// <summary>
		/// Calculate progress toward overall task completion (all books) using formula
		/// PercentComplete := Days of Work Completed to Date / Work Days in Work Schedule
		/// </summary>
		/// <returns>
		/// Percentage value of project progress to date
		/// </returns>
		public static float CalculateProgress(this ProjectProgressInfo info,
			HgRevisionCollection hgRevisionCollection, DateTime endDate)
		{
			// Both operands are rounded to two decimals before dividing; for example, 50 completed
			// of 200 total gives 25. A total of zero or less yields 0 instead of dividing.
			var completedDaysToDateRounded = (float)Math.Round(
				CompletedDaysToDate(info, hgRevisionCollection, endDate), 2, MidpointRounding.AwayFromZero);
			var totalDaysRounded = (float)Math.Round(info.TotalDays, 2, MidpointRounding.AwayFromZero);
			return totalDaysRounded > 0 ? (100 * completedDaysToDateRounded / totalDaysRounded): 0;
		}

		public static ProjectProgressData SaveBasePlan(this ProgressInfo progress, Form owner)
		{
			const int currentVersion = 3;

			// Every path that saves nothing returns null: an empty plan here, a cancelled prompt
			// or dialog, or a blank name.
			if (progress.StageCount == 0)
			{
				Alert.Show(owner, Localizer.Str("ProjectProgressInfoX_1", "Current plan is empty and cannot be saved"),
					Localizer.Str("ProjectProgressInfoX_2", "Paratext"));
				return null;
			}

			string planName;
			string planId;
			Version version;

			// No base plan yet means a brand-new standard plan with version 1.0 and a fresh GUID;
			// otherwise the save-as dialog supplies the name, id and version.
			if (string.IsNullOrEmpty(progress.BasePlanId))
			{
				planName = InputBoxForm.Show(owner,
					Localizer.Str("ProjectProgressInfoX_3", "Plan Name:"),
					Localizer.Str("ProjectProgressInfoX_4", "Saving Current Plan as New Standard"),
					null, null, new InputBoxOptions(false), ValidatePlanName);
				// A null result means the prompt was cancelled; the name is space-normalized
				// before the emptiness check.
				if (planName != null)
					planName = planName.NormalizeSpaces();
				if (string.IsNullOrEmpty(planName))
					return null;
				version = new Version(1, 0);
				planId = Guid.NewGuid().ToString();
			}
			else
			{
				using (var form = new SaveAsForm(progress))
				{
					if (form.ShowDialog(owner) != DialogResult.OK)
						return null;
					planName = form.PlanName;
					planId = form.PlanId;
					version = form.PlanVersion;
				}
			}

			// Changes are made on a clone so the live data keeps its own base-plan links. The
			// saved copy is marked as a standard plan with no base plan of its own, and its file
			// name is the plan name plus ".xml".
			var spd = progress.Data.Clone();
			spd.IncludeExtendedData = true;
			spd.VersionId = currentVersion;
			spd.BasePlanModified = false;
			spd.BasePlanTaskMovedStage = false;
			spd.BasePlanType = BasePlanType.StandardPlan;
			spd.BasePlanName = null;
			spd.BasePlanId = null;
			spd.PlanId = planId;
			spd.PlanVersion = version;
			spd.SetXml(Path.Combine(ProgressInfo.StandardPlanFolder, planName + ".xml"));

			// All four properties of the live progress are changed inside one update lock.
			using (progress.UpdateLock(true))
			{
				progress.BasePlanType = BasePlanType.StandardPlan;
				progress.BasePlanId = planId;
				progress.BasePlanName = planName;
				progress.BasePlanModified = false;
			}
			return spd;
		}

		public static string ValidatePlanName(string input)
		{
			input = input.NormalizeSpaces();

			if (string.IsNullOrEmpty(input))
				return Localizer.Str("ProjectProgressInfoX_5", "Plan name cannot be empty");

			// Rejects a name that matches, ignoring case, an existing plan file name, either as
			// written or with its version word and numbers removed.
			if (ProgressInfo.GetStandardPlans().Any(p => string.Equals(p.PlanFileName, input, StringComparison.InvariantCultureIgnoreCase)) ||
				ProgressInfo.GetStandardPlans().Any(p => string.Equals(ProjectProgressUtils.RemoveVersionWordAndNumbersFromFileName(p.PlanFileName), input, StringComparison.InvariantCultureIgnoreCase)))
				return Localizer.Str("ProjectProgressInfoX_6", "Plan name already exists");

			if (PathUtils.FileNameHasInvalidChars(input))
			{
				string msg = Localizer.Str("ProjectProgressInfoX_7", "Names for base plans cannot contain the following characters: {0}");
				return string.Format(msg, PathUtils.DisplayableInvalidFileNameChars());
			}

			// Null signals a valid name; any other return value is the message to show.
			return null;
		}

		/// <summary>
		/// Calculates days of work completed to date
		/// </summary>
		/// <returns>
		/// Calculated value of days of work completed to date
		/// </returns>
		private static float CompletedDaysToDate(ProjectProgressInfo info, HgRevisionCollection allRevisions,
			DateTime endDate)
		{
			// Each stage and planned book is visited; a chapter counts only if its status revision
			// exists and was committed on or before endDate. Chapter indices are 0-based, hence
			// chapter + 1 for the verse lookup. A null ChapterStatus makes the loop condition
			// false, so that book is skipped. Example: a 30-verse chapter with stage difficulty 10
			// adds 3.
			float totalDifficultyCountCompleteProportion = 0;
			var scrVers = info.ScrText.Settings.Versification;

			for (int stage = 0; stage < info.StageCount; stage++)
			{
				foreach (var book in info.PlannedBooks.SelectedBookNumbers)
				{
					var calculatedDifficultyForStage = info.GetCalculatedDifficultyForStage(book, stage);
					var chapterWiseStageBookStatus = info.GetBookProgress(stage, book);
					for (int chapter = 0; chapter < chapterWiseStageBookStatus.ChapterStatus?.Count; chapter++)
					{
						var statusVersion = chapterWiseStageBookStatus.ChapterStatus[chapter];
						var revision = allRevisions[statusVersion];
						if (revision != null)
						{
							if (revision.CommitTimeStamp.DateTime.CompareTo(endDate) <= 0)
							{
								totalDifficultyCountCompleteProportion += scrVers.GetLastVerse(book, chapter + 1) / (float)calculatedDifficultyForStage;
							}
						}
					}
				}
			}

			return totalDifficultyCountCompleteProportion;
		}
	}
}

/*
 * Detects when a project's progress plan, taken from a standard base plan, is older than the
 * current version of that base plan; it shows a ribbon message about the update and carries out
 * the merge. The constructor loads the base plan and computes two flags that SetVersionMessage and
 * MigratePlan both read. Dismissals are held in a static dictionary keyed by project Guid. The
 * static constructor seeds it from user settings, and MessageDismissed updates it. MigratePlan
 * lets the user keep tasks that would be dropped, calls UpdatePlan to merge the base plan into a
 * copy of the progress data, then saves and prompts for a Send/Receive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Users;
using Paratext.Repository;
using PtxUtils.Extensions;
using SIL.Extensions;

namespace Paratext.ProjectProgress
{
	internal class PlanVersionUpdater
	{
		private readonly ScrText scrText;
		private readonly ReadOnlyProjectProgressInfo progress;

		/// <summary>
		/// Shared by all instances; maps a project Guid to the base plan version whose message was
		/// dismissed, and hides the message only while that version equals the current base plan
		/// version.
		/// </summary>
		private static readonly Dictionary<HexId, Version> dismissedNewPlanVersions = new Dictionary<HexId, Version>();
		private readonly ProjectProgressData basePlanData;
		private readonly bool hasNewBasePlanVersion;
		private readonly bool taskMovedStages;

		static PlanVersionUpdater()
		{
			if (Properties.Settings.Default.ProgressPlanUpdateDismissed == null)
				return;

			foreach (var kvp in Properties.Settings.Default.ProgressPlanUpdateDismissed)
				dismissedNewPlanVersions[HexId.FromStr(kvp.Key)] = Version.Parse(kvp.Value);
		}

		internal PlanVersionUpdater(ScrText scrText, ReadOnlyProjectProgressInfo progress)
		{
			this.scrText = scrText;
			this.progress = progress;

			// For custom plans or an unnamed base plan, basePlanData stays null and both flags
			// stay false, so SetVersionMessage hides the message.
			if (progress.BasePlanType != BasePlanType.StandardPlan ||
				string.IsNullOrEmpty(progress.BasePlanName))
			{
				return;
			}

			basePlanData = ReadOnlyProjectProgressInfo.GetBasePlanData(BasePlanType.StandardPlan, progress.BasePlanId);
			if (basePlanData == null)
				return;

			// Example: project data at 1.2 and base plan at 1.3 gives true; equal versions give
			// false.
			hasNewBasePlanVersion = progress.Data.PlanVersion < basePlanData.PlanVersion;
			taskMovedStages = HasTaskMovedStages();
		}

		internal void SetVersionMessage(Base.RibbonWarningMessage rbnMessage)
		{
			if (basePlanData == null)
			{
				rbnMessage.Visible = false;
				return;
			}

			// A dismissal recorded for 1.3 stops hiding the message once the base plan reaches
			// 1.4, because the versions must match.
			var dismissedVersion = dismissedNewPlanVersions.TryGetValue(scrText.Guid, out var version) && version == basePlanData.PlanVersion;
			// When a task has moved stages the message is hidden, since MigratePlan would throw in
			// that case.
			if (taskMovedStages || !hasNewBasePlanVersion || dismissedVersion || progress.IsReadOnly)
			{
				rbnMessage.Visible = false;
				return;
			}

			rbnMessage.Icon = Base.RibbonIconType.Exclamation;
			rbnMessage.MessageType = Base.RibbonMessageType.Information;
			rbnMessage.UnderlineLinksWhenHoverOverLabel = true;

			// Administrators get the full explanation plus a "migratePlan" link; the second
			// placeholder adds " (version N)" only when the plan name contains a version.
			if (scrText.Permissions.AmAdministrator)
			{
				string basePlanName = progress.BasePlanName.RemoveVersionWordAndNumbersFromFileName();
				string versionFromPlanName = progress.BasePlanName.GetVersionFromFileName();
				string message = Localizer.Str("PlanVersionUpdater_1", "You are using {0}{1}. An update is available: {2} (version {3}).\nYou should update to get the latest changes and use Send/Receive to share it with your entire team. You will not lose any of your progress data. If there are any conflicts due to plan customizations you have made, you will be able to review them.");
				rbnMessage.SetMessage(new Base.Themes.HtmlUI.LabelTextSpan(string.Format(message,
						basePlanName,
						string.IsNullOrEmpty(versionFromPlanName) ? "" : " (" + Localizer.Str("PlanVersionUpdater_2", "version ") + versionFromPlanName + ")",
						basePlanName,
						basePlanData.PlanVersion),
					null),
					new Base.Themes.HtmlUI.LabelNewLineSpan(),
					new Base.Themes.HtmlUI.LabelLinkSpan("migratePlan", new Base.Themes.HtmlUI.LabelTextSpan(Localizer.Str("PlanVersionUpdater_3", "Update to new version of project plan"),
						null,
						new Base.Themes.HtmlUI.TextStyle(true))));

				rbnMessage.Visible = true;
				return;
			}

			// Users who can edit progress but are not administrators are told to ask the
			// administrator; everyone else sees nothing.
			if (scrText.Permissions.CanEdit(PermissionType.Progress))
			{
				string message = Localizer.Str("PlanVersionUpdater_4", "A new version of the {0} plan is available. Ask your project administrator to update it.");
				rbnMessage.SetMessage(new Base.Themes.HtmlUI.LabelTextSpan(string.Format(message, progress.BasePlanName.RemoveVersionFromFileName()), null));
				rbnMessage.Visible = true;
				return;
			}


			rbnMessage.Visible = false;
		}

		/// <summary>
		/// Reads basePlanData without a null check, so it must only be called while the message is
		/// showing, when basePlanData is set.
		/// </summary>
		internal void MessageDismissed()
		{
			dismissedNewPlanVersions[scrText.Guid] = basePlanData.PlanVersion;
			// An administrator's dismissal lasts only for this session in memory; for other users
			// it is also written to settings and reloaded by the static constructor.
			if (!scrText.Permissions.AmAdministrator)
			{
				if (Properties.Settings.Default.ProgressPlanUpdateDismissed == null)
					Properties.Settings.Default.ProgressPlanUpdateDismissed = new PtxUtils.SerializableStringDictionary();

				Properties.Settings.Default.ProgressPlanUpdateDismissed[scrText.Guid.ToString()] = basePlanData.PlanVersion.ToString();
				Properties.Settings.Default.SafeSave();
			}
		}

		internal bool MigratePlan(Form owner)
		{
			if (taskMovedStages)
				throw new ApplicationException("Cannot migrate plan when task has moved between stages");

			List<string> keepTaskIds = new List<string>();

			// If any project stage or task is absent from the base plan, the user picks which
			// tasks to keep; cancelling returns false before any data is changed.
			if (AnyTasksDeleted())
			{
				using (var form = new ConfirmRemovedTasksForm(progress, basePlanData))
				{
					if (form.ShowDialog(owner) != DialogResult.OK)
						return false;

					keepTaskIds = form.KeepTaskIds;
				}
			}

			// UpdatePlan replaces progress.Data, so the version, plan id and name below are set on
			// the merged data before it is saved.
			UpdatePlan(scrText, progress, basePlanData, keepTaskIds);

			progress.Data.CheckBackTranslationChecks(scrText);
			progress.Data.PlanVersion = basePlanData.PlanVersion;
			progress.BasePlanId = basePlanData.PlanId;
			progress.BasePlanName = progress.GetProjectPlanName();
			progress.Save();
			SendReceiveProjectsForm.CoaxUserToDoASendReceive(new[] { scrText });
			return true;
		}

		/// <summary>
		/// Backs up the progress, then edits a copy of the data that replaces progress.Data only at
		/// the end. Base stages are walked in order: each matching project stage is moved to the
		/// base position and its tasks and values are overwritten; missing stages are inserted.
		/// Unmatched stages and tasks are then removed unless keepTaskIds holds them.
		/// </summary>
		internal static void UpdatePlan(ScrText scrText, ReadOnlyProjectProgressInfo progress, ProjectProgressData basePlan, List<string> keepTaskIds)
		{
			progress.CreateBackup();
			var newPlanData = progress.CloneData();
			basePlan = ProjectProgressData.CloneAllData(basePlan);

			for (int baseIndex = 0; baseIndex < basePlan.StageCount; baseIndex++)
			{
				var baseStage = basePlan.Stages[baseIndex];

				var planStage = newPlanData.Stages.Find(s => s.Id == baseStage.Id);
				if (planStage != null)
				{
					/* Update stage */
					int planIndex = newPlanData.Stages.IndexOf(planStage);
					// Counts earlier project stages that are absent from the base plan yet hold a
					// kept task, since those survive removal. Example: project [X, A] where X is
					// not in the base plan but holds a kept task, and base [A]: the offset is 1,
					// so A goes to index 1 and X stays first.
					int insertionOffset = planIndex > 0
						? Enumerable.Count(Enumerable.Range(0, planIndex),
							r => basePlan.Stages.Find(s => s.Id == newPlanData.Stages[r].Id) == null &&
								Enumerable.Any(keepTaskIds, id => Enumerable.Any(newPlanData.Stages[r].Tasks, t => t.Id == id)))
						: 0;

					newPlanData.Stages.Remove(planStage);
					newPlanData.Stages.Insert(baseIndex + insertionOffset, planStage);

					for (int baseTaskIndex = 0; baseTaskIndex < baseStage.Tasks.Count; baseTaskIndex++)
					{
						var baseTask = baseStage.Tasks[baseTaskIndex];
						// A base task missing from this stage is inserted at its base position.
						var planTask = planStage.Tasks.Find(t => t.Id == baseTask.Id);

						if (planTask == null)
						{
							/* Insert Task */
							planStage.Tasks.Insert(baseTaskIndex, baseTask);
						}
						else
						{
							/* Update Task */
							int planTaskIndex = planStage.Tasks.IndexOf(planTask);
							int offset = 0;

							if (planTaskIndex > 0)
							{
								// Kept tasks before this one push it down by one each. Math.Min
								// clamps the index because the list is one shorter after the
								// Remove.
								offset = Enumerable.Count(Enumerable.Range(0, planTaskIndex),
									r => keepTaskIds.Contains(planStage.Tasks[r].Id));
							}

							planStage.Tasks.Remove(planTask);
							planStage.Tasks.Insert(Math.Min(baseTaskIndex + offset, planStage.Tasks.Count), planTask);

							// Only the fields copied below take the base plan's values; the task
							// Id and any other fields keep the project's values.
							planTask.Names.Clear();
							planTask.Names.AddRange(baseTask.Names);
							planTask.Descriptions.Clear();
							planTask.Descriptions.AddRange(baseTask.Descriptions);

							planTask.Type = baseTask.Type;
							planTask.Availability = baseTask.Availability;
							planTask.PrerequisiteStageId = baseTask.PrerequisiteStageId;
							planTask.EditingRequiredList.Clear();
							planTask.EditingRequiredList.AddRange(baseTask.EditingRequiredList);
							planTask.FirstTaskManuallySet = baseTask.FirstTaskManuallySet;
							planTask.DependsOnPreviousStage = baseTask.DependsOnPreviousStage;
						}

					}

					/* Update Stage values */
					planStage.Names.Clear();
					planStage.Names.AddRange(baseStage.Names);
					planStage.Descriptions.Clear();
					planStage.Descriptions.AddRange(baseStage.Descriptions);

					planStage.Checks.Clear();
					planStage.Checks.AddRange(baseStage.Checks);

					planStage.OptionalChecks.Clear();
					planStage.OptionalChecks.AddRange(baseStage.OptionalChecks);
				}
				else
				{
					// A stage only in the base plan is cloned and inserted at its base position.
					newPlanData.Stages.Insert(baseIndex, (Stage)baseStage.Clone());
				}
			}

			/* Remove stages/tasks that do not exist in the new version of plan */
			for (int stageIndex = newPlanData.StageCount - 1; stageIndex >= 0; stageIndex--)
			{
				var planStage = newPlanData.Stages[stageIndex];
				var baseStage = basePlan.Stages.Find(s => s.Id == planStage.Id);

				if (baseStage == null)
				{
					// Loops run backwards so that RemoveAt does not shift indices still to be
					// visited.
					for (int taskIndex = planStage.Tasks.Count - 1; taskIndex >= 0; taskIndex--)
					{
						var task = planStage.Tasks[taskIndex];
						if (!keepTaskIds.Contains(task.Id))
							planStage.Tasks.RemoveAt(taskIndex);
					}
					// A stage missing from the base plan is dropped only when none of its tasks
					// were kept.
					if (planStage.Tasks.Count == 0)
						newPlanData.Stages.RemoveAt(stageIndex);
				}
				else
				{
					for (int taskIndex = planStage.Tasks.Count - 1; taskIndex >= 0; taskIndex--)
					{
						var planTask = planStage.Tasks[taskIndex];
						var baseTask = baseStage.Tasks.Find(t => t.Id == planTask.Id);

						// Tasks of a stage that exists in the base plan are removed when the base
						// stage lacks them, unless the user kept them.
						if (baseTask == null && !keepTaskIds.Contains(planTask.Id))
							planStage.Tasks.RemoveAt(taskIndex);
					}
				}
			}

			string scrTextName = scrText.Name;

			// Look for EditingRequiredItems that refer to the Scripture project by name and change the
			// name to the name of this project.
			var scriptureRequirements = newPlanData.Stages.SelectMany(s => s.Tasks).SelectMany(t => t.EditingRequiredList).
				Where(e => e.Type == EditingRequiredType.ScriptureText && e.Project != scrTextName);
			// Each Scripture-text requirement is pointed at this project's name, whatever name the
			// base plan used.
			foreach (var req in scriptureRequirements)
			{
				req.Project = scrTextName;
			}

			progress.Data = newPlanData;
		}

		/// <summary>
		/// Maps each project task Id to its stage Id. Any exception while filling the map, such as
		/// a repeated task Id, counts as a move. Otherwise a move means a base task whose stage Id
		/// differs from the project's; tasks found on only one side are ignored.
		/// </summary>
		private bool HasTaskMovedStages()
		{
			var taskToStage = new Dictionary<string, string>();

			foreach (var stage in progress.Stages)
			{
				try
				{
					taskToStage.AddRange(stage.Tasks.Select(t => new KeyValuePair<string, string>(t.Id, stage.Id)));
				}
				catch
				{
					return true;
				}
			}

			return basePlanData.Stages.Any(stage => stage.Tasks.Any(t => taskToStage.ContainsKey(t.Id) && taskToStage[t.Id] != stage.Id));
		}

		/// <summary>
		/// True when a project stage is missing from the base plan or a project task is missing
		/// from its matching base stage; extra tasks in the base plan do not count.
		/// </summary>
		private bool AnyTasksDeleted()
		{
			foreach (var planStage in progress.Stages)
			{
				var baseStage = basePlanData.Stages.Find(s => s.Id == planStage.Id);
				if (baseStage == null)
					return true;

				if (planStage.Tasks.Any(planTask => baseStage.Tasks.Find(baseTask => baseTask.Id == planTask.Id) == null))
					return true;
			}

			return false;
		}
	}
}

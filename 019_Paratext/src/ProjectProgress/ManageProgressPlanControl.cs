using System.Windows.Forms;
using Paratext.Base;
using Paratext.Data.ProjectProgress;

namespace Paratext.ProjectProgress
{
	/// <summary>
	/// One side of the plan management window: a plan's stages and tasks (the project's current plan, or a plan to
	/// copy from) under the name of the project the plan is for.
	/// </summary>
	public class ManageProgressPlanControl : UserControl
	{
		private readonly Label lblProjectName = new Label { Dock = DockStyle.Top, AutoSize = true };

		public event PlanListControl.PlanUpdatedHandler PlanUpdated;
		public event PlanListControl.CopyTaskHandler CopyTask;

		public ManageProgressPlanControl()
		{
			CurrentPlanList = new PlanListControl { Dock = DockStyle.Fill };
			CurrentPlanList.PlanUpdated += action => PlanUpdated?.Invoke(action);
			CurrentPlanList.CopyTask += args => CopyTask?.Invoke(args);
			Controls.Add(CurrentPlanList);
			Controls.Add(lblProjectName);
		}

		/// <summary>The list of the plan's stages and tasks.</summary>
		public PlanListControl CurrentPlanList { get; }

		internal ListItemInfo CurrentItem => CurrentPlanList.CurrentItem;

		/// <summary>Shows the plan: sourcePlan when given (a plan to copy from), else the progress' own plan (none
		/// when both are null).</summary>
		public void Setup(bool isAdministrator, string baseProjectName, ProgressInfo progress, ProjectProgressData sourcePlan,
			RibbonWarningMessage ribbon)
		{
			lblProjectName.Text = baseProjectName ?? "";
			CurrentPlanList.Setup(isAdministrator, progress, sourcePlan, ribbon, true);
		}

		public void RefreshDisplay(int stageIndex, int taskIndex)
		{
			CurrentPlanList.LoadStagesAndTasks(stageIndex, taskIndex);
		}

		public void SelectedStageAndTask(out int stageIndex, out int taskIndex)
		{
			CurrentPlanList.SelectedStageAndTask(out stageIndex, out taskIndex);
		}
	}
}

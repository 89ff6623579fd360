using Paratext.Data.ProjectProgress;
using SIL.Scripture;

namespace Paratext.ProjectProgress
{
	/// <summary>
	/// Base of the data the progress charts draw: the plan and progress, and the days of work each task takes.
	/// </summary>
	public abstract class GraphDataSetBase
	{
		protected readonly ReadOnlyProjectProgressInfo progress;
		protected readonly ScrVers versification;

		protected GraphDataSetBase(ReadOnlyProjectProgressInfo progress)
		{
			this.progress = progress;
			versification = progress.ScrText.Settings.Versification;
		}

		/// <summary>Days of work the task takes for the chapter (the whole book when chapterNum is 0).</summary>
		protected float GetEffortRequiredForTask(Task task, int bookNum, int chapterNum = 0)
		{
			return progress.GetEffortRequiredForTask(task, bookNum, chapterNum);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data.ProjectProgress;
using SIL.Scripture;

namespace Paratext.ProjectProgress
{
	/// <summary>
	/// The days of work of each book at each stage for the bar charts: in all, done before a date, and done since it.
	/// Stage id "0" stands for all stages.
	/// </summary>
	public sealed class BarGraphDataSet : GraphDataSetBase
	{
		public const string AllStagesId = "0";

		private readonly DateTime sinceDate;

		public BarGraphDataSet(ReadOnlyProjectProgressInfo progress, DateTime sinceDate) : base(progress)
		{
			this.sinceDate = sinceDate;
		}

		private IEnumerable<Stage> StagesFor(string stageId)
		{
			return stageId == AllStagesId ? progress.Stages : progress.Stages.Where(s => s.Id == stageId);
		}

		/// <summary>Each task's chapters of the book (0 for the whole book for tasks done by book) with their effort.</summary>
		private IEnumerable<(Task task, int chapter, float effort)> Work(string bookId, string stageId)
		{
			int bookNum = Canon.BookIdToNumber(bookId);
			foreach (Task task in StagesFor(stageId).SelectMany(s => s.Tasks).Where(t => !t.IsUnrecognized))
			{
				if (task.Type == TaskType.ManualByChapter)
				{
					for (int chapter = 1; chapter <= versification.GetLastChapter(bookNum); chapter++)
						yield return (task, chapter, GetEffortRequiredForTask(task, bookNum, chapter));
				}
				else
					yield return (task, 0, GetEffortRequiredForTask(task, bookNum));
			}
		}

		public float GetTotalEffort(string bookId, string stageId)
		{
			return Work(bookId, stageId).Sum(w => w.effort);
		}

		/// <summary>Effort of the work complete before the date (or, forSince, complete on or after it).</summary>
		public float GetCompletedEffort(string bookId, string stageId, bool forSince)
		{
			int bookNum = Canon.BookIdToNumber(bookId);
			float done = 0;
			foreach ((Task task, int chapter, float effort) in Work(bookId, stageId))
			{
				task.GetStatus(bookNum, chapter, out string _, out DateTimeOffset date, out bool complete);
				if (chapter == 0)
					task.GetStatus(bookNum, out string _, out date, out complete);
				if (complete && (date.DateTime >= sinceDate) == forSince)
					done += effort;
			}
			return done;
		}
	}
}

/*
 * Builds the data behind a progress line graph for the selected books and stages: completed effort
 * per day, effort totals and two completion estimates. The constructor does all of this work once.
 * It dates the start of history from the revisions, then walks every stage, selected book and
 * recognized task, adding up effort through UpdateEffortDataForTask. It then projects a plan date
 * from the latest stage target date. Each early return sets NotEnoughData and leaves the totals,
 * and possibly todayDate, at their defaults. EstimateCompletionDate later reuses the filled map
 * and totals to project a date from recent progress alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data.ProjectProgress;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Repository;
using SIL.Scripture;

namespace Paratext.ProjectProgress
{
	/// <summary>
	/// Holds the date, book and stage of the latest stage target date found, which the plan
	/// estimate projects from.
	/// </summary>
	public sealed class ScheduledStageInfo
	{
		public readonly DateTime Date;
		public readonly int BookNum;
		public readonly Stage Stage;

		public ScheduledStageInfo(DateTime date, int bookNum, Stage stage)
		{
			Date = date;
			BookNum = bookNum;
			Stage = stage;
		}
	}

	public sealed class LineGraphDataSet : GraphDataSetBase
	{
		private readonly List<Stage> stages;
		private readonly SelectedBooks selectedPassages;
		private readonly ScheduledStageInfo lastScheduledItem;

		/// <summary>
		/// Completed effort keyed by approval day with the time removed. It is sorted so it
		/// enumerates in date order, and it is seeded with zero at the book start date and at
		/// today.
		/// </summary>
		private readonly SortedDictionary<DateTime, float> dayToCompletedEffortMap = new SortedDictionary<DateTime, float>();
		private readonly DateTime? estimatedPlanDate;
		private readonly DateTime? registryCompletionDate;
		private readonly DateTime historyStartDate;
		private readonly DateTime bookHistoryStartDate; // If creation date of a book/books is found
		private readonly bool notEnoughData;
		private DateTime todayDate;
		private float totalEffortForProject;
		private float totalCompletedEffort;
		/// <summary>
		/// Effort of tasks that are not approved but whose stage has a target date for that book.
		/// </summary>
		private float scheduledButNotCompleteEffort;

		public LineGraphDataSet(ReadOnlyProjectProgressInfo progress, HgRevisionCollection revisions, ProgressMetadata metaData,
			IEnumerable<Stage> stagesToUse, SelectedBooks selectedPassages)
			: base(progress)
		{
			notEnoughData = false;
			this.selectedPassages = selectedPassages;
			stages = stagesToUse.ToList();
			registryCompletionDate = metaData?.DateExpectedCompletion;

			if (revisions.Count == 0)
			{
				notEnoughData = true;
				return;
			}

			// The revision at the last index sets the history start, truncated to the day.
			historyStartDate = revisions[revisions.Count - 1].CommitTimeStamp.DateTime.OnlyToDay();

			// The start is midnight but Now keeps its time. For example, history on day D checked
			// at 15:00 on D+1 gives about 1.6 days, which is not enough; any time on D+2 passes.
			if ((DateTime.Now - historyStartDate).TotalDays < 2)
			{
				// User has used Paratext for less than 2 days. Insufficient data to estimate completion date.
				notEnoughData = true;
				return;
			}

			// todayDate is set only from here on, so an early return above leaves it at
			// DateTime.MinValue and TodayDate falls back to the current time.
			todayDate = DateTime.Now.OnlyToDay();

			dayToCompletedEffortMap.Clear();
			bookHistoryStartDate = FindBookEarliestCreationDate(revisions) ?? historyStartDate;
			// A zero point makes the line start at the earliest book date even when nothing was
			// approved that day.
			dayToCompletedEffortMap[bookHistoryStartDate] = 0;

			// When this is null, by-chapter tasks count every chapter from 1 to the last chapter
			// any user may edit; otherwise only the listed chapters of each book count.
			var chaptersForBook = selectedPassages.GetChaptersForBook(versification);

			foreach (var stage in stages)
			{
				foreach (int bookNum in selectedPassages.SelectedBookNumbers)
				{
					var taskDateTime = stage.GetTargetDate(bookNum);
					if (taskDateTime != null)
					{
						// Keeps only the latest target across all stages and books; on a tie the
						// first one found stays.
						if (lastScheduledItem == null || taskDateTime.Value > lastScheduledItem.Date)
							lastScheduledItem = new ScheduledStageInfo(taskDateTime.Value.DateTime, bookNum, stage);
					}
					var isStageScheduledForBook = taskDateTime.HasValue;
					// Only ManualByBook and ManualByChapter tasks add effort; tasks of any other
					// type are passed over.
					foreach (var task in stage.Tasks.Where(t => !t.IsUnrecognized))
					{
						if (task.Type == TaskType.ManualByBook)
						{
							// By-book tasks are counted once, with chapter 0.
							UpdateEffortDataForTask(task, isStageScheduledForBook, bookNum);
						}
						else if (task.Type == TaskType.ManualByChapter)
						{
							var lastChapter = progress.ScrText.GetLastChapterEditableByAnyUser(bookNum);
							var chapterList = chaptersForBook == null ? Enumerable.Range(1, lastChapter).ToList() : chaptersForBook[bookNum];

							foreach (var chapter in chapterList)
							{
								UpdateEffortDataForTask(task, isStageScheduledForBook, bookNum, chapter);
							}
						}
					}
				}
			}

			// Ensures the series ends on today even if nothing was approved today.
			if (!dayToCompletedEffortMap.ContainsKey(todayDate))
				dayToCompletedEffortMap[todayDate] = 0;

			// The map has a single key only when the book start date is today and every approval
			// is dated today.
			if ((totalEffortForProject == 0) || (dayToCompletedEffortMap.Count < 2))
			{
				// No tasks have been done yet
				notEnoughData = true;
				return;
			}

			// With no scheduled remaining work or no target date there is no rate to project from,
			// so only the plan date stays null and NotEnoughData stays false.
			if (scheduledButNotCompleteEffort == 0 || lastScheduledItem == null)
			{
				estimatedPlanDate = null;
				return;
			}

			// Example: 50 unapproved scheduled units with the last target 10 days away give 5 per
			// day; with 200 in total and 100 done, the 50 unscheduled units need 10 more days, so
			// the estimate is the last target date plus 10 days.
			var numberOfDaysLeft = lastScheduledItem.Date - todayDate;
			float scheduledCompletionRatePerDay = scheduledButNotCompleteEffort / (float) numberOfDaysLeft.TotalDays;
			float noScheduleRemainingEffort = totalEffortForProject - totalCompletedEffort -
				scheduledButNotCompleteEffort;
			float daysToCompleteNoSchedule = noScheduleRemainingEffort / scheduledCompletionRatePerDay;


			// A last target date before today makes the days left and so the rate negative, which
			// yields no date; projections of 100 years or more either way are also dropped.
			if (scheduledCompletionRatePerDay <= 0 || Math.Abs(daysToCompleteNoSchedule) >= 36500 /*100 years*/)
				estimatedPlanDate = null;
			else
				estimatedPlanDate = lastScheduledItem.Date.AddDays(daysToCompleteNoSchedule).OnlyToDay();
		}

		public SelectedBooks SelectedPassages => this.selectedPassages;

		public IEnumerable<Stage> Stages => this.stages;

		public bool NotEnoughData => this.notEnoughData;

		public IEnumerable<KeyValuePair<DateTime, float>> CompletedEffortPerDay => this.dayToCompletedEffortMap;

		public float TotalEffortForProject => totalEffortForProject;

		public float TotalCompletedEffort => totalCompletedEffort;

		public float ScheduledButNotCompleteEffort => this.scheduledButNotCompleteEffort;

		public DateTime HistoryStartDate => this.historyStartDate;

		public DateTime TodayDate
		{
			get
			{
				if (todayDate == DateTime.MinValue)
					todayDate = DateTime.Now;

				return todayDate;
			}
		}

		public DateTime? EstimatedPlanCompletionDate => this.estimatedPlanDate;

		public DateTime? RegistryCompletionDate => this.registryCompletionDate;

		public ScheduledStageInfo LastScheduledItem => this.lastScheduledItem;

		/// <summary>
		/// Projects completion from the average effort per day over the last
		/// monthsOfProgressToBaseOn months, with the window starting no earlier than
		/// bookHistoryStartDate. For example, a 100-day window holding 50 units gives 0.5 per day,
		/// so 20 remaining units take 40 days and the result is today plus 40 days.
		/// </summary>
		public DateTime? EstimateCompletionDate(int monthsOfProgressToBaseOn)
		{
			// This also covers a constructor that returned early, because completed effort is only
			// added after todayDate is set.
			if (this.totalCompletedEffort == 0)
			{
				return null;
			}

			var startingDate = todayDate.AddMonths(-monthsOfProgressToBaseOn);
			if (bookHistoryStartDate > startingDate)
				startingDate = bookHistoryStartDate;
			// Only days strictly after startingDate count toward the window.
			var progressInWindow = dayToCompletedEffortMap.Where(pair => pair.Key > startingDate).Sum(pair => pair.Value);
			var effortPerDayInWindow = progressInWindow / (float)(todayDate - startingDate).TotalDays;
			var daysToCompleteProject = (totalEffortForProject - totalCompletedEffort) / effortPerDayInWindow;
			// Results outside the DateTime range make AddDays throw, and they are turned into
			// null.
			try
			{
				return todayDate.AddDays(daysToCompleteProject).OnlyToDay();
			}
			catch (ArgumentOutOfRangeException)
			{
				return null; // Not a valid date so don't return one!
			}
		}

		/// <summary>
		/// Finds the earliest day on which any selected book appears among a revision's affected
		/// files. It scans from the last index toward 0 and stops once as many books have been seen
		/// as are selected. Each book's first sighting is dated, and the minimum over all books is
		/// kept. Returns null when no selected book is touched.
		/// </summary>
		private DateTime? FindBookEarliestCreationDate(HgRevisionCollection revisions)
		{
			DateTime? bookHistoryStartDate = null;
			var booksWithCreationDate = new HashSet<int>();
			var booksSelected = new HashSet<int>(selectedPassages.SelectedBookNumbers);
			int numBooks = selectedPassages.SelectedBookNumbers.Count();
			for (var revNum = revisions.Count - 1; revNum >= 0 && booksWithCreationDate.Count < numBooks; revNum--)
			{
				foreach (var fileName in revisions[revNum].AffectedFileNames)
				{
					var bookNum = progress.ScrText.Settings.GetBookNumberFromFilename(fileName);
					// File names that map to no book (0 or less) or to an unselected book are
					// ignored.
					if (bookNum <= 0 || !booksSelected.Contains(bookNum))
						continue;
					void ReviseBookHistoryStartDate(DateTime dateTime)
					{
						if (bookHistoryStartDate == null || dateTime < bookHistoryStartDate)
							bookHistoryStartDate = dateTime;
					}

					// Add returns false for a book already seen, so only its first revision in
					// scan order is dated.
					if (booksWithCreationDate.Add(bookNum))
					{
						var commitDateTime = revisions[revNum].CommitTimeStamp.DateTime.OnlyToDay();
						ReviseBookHistoryStartDate(commitDateTime);
					}
				}
			}

			return bookHistoryStartDate;
		}

		/// <summary>
		/// Sorts one task's effort for one book, with chapterNum 0 for by-book tasks. Approved
		/// effort goes to the completed total and to the approval day. Unapproved effort goes to
		/// the scheduled total only if the stage has a target date for the book. Every call adds to
		/// the project total, so that total is never less than completed plus
		/// scheduled-but-incomplete effort.
		/// </summary>
		private void UpdateEffortDataForTask(Task task, bool isStageScheduledForBook, int bookNum, int chapterNum = 0)
		{
			string reviewer;
			DateTimeOffset dateTime;
			bool isApproved;
			task.GetStatus(bookNum, chapterNum, out reviewer, out dateTime, out isApproved);

			var effortRequired = GetEffortRequiredForTask(task, bookNum, chapterNum);
			if (isApproved)
			{
				var date = dateTime.DateTime.OnlyToDay();
				totalCompletedEffort += effortRequired;
				// TryGetValue leaves dayEffort at 0 for a new day, so the first approval on that
				// day creates the entry.
				dayToCompletedEffortMap.TryGetValue(date, out var dayEffort);
				dayToCompletedEffortMap[date] = dayEffort + effortRequired;
			}
			else if (isStageScheduledForBook)
				scheduledButNotCompleteEffort += effortRequired;

			totalEffortForProject += effortRequired;
		}
	}
}

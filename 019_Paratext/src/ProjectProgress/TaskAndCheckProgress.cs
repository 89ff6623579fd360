using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Checks;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.ProjectProgress
{
	/// <summary>
	/// The progress views' record of one project's books: one TaskAndCheckProgress per book, made when first asked for.
	/// </summary>
	public class TaskAndCheckProgressManager
	{
		private static readonly Dictionary<HexId, TaskAndCheckProgressManager> managers = new Dictionary<HexId, TaskAndCheckProgressManager>();

		private readonly ScrText scrText;
		private readonly Dictionary<int, TaskAndCheckProgress> books = new Dictionary<int, TaskAndCheckProgress>();

		private TaskAndCheckProgressManager(ScrText scrText)
		{
			this.scrText = scrText;
		}

		/// <summary>The project's manager (one for each project).</summary>
		public static TaskAndCheckProgressManager Get(ScrText scrText)
		{
			lock (managers)
			{
				if (!managers.TryGetValue(scrText.Guid, out TaskAndCheckProgressManager manager))
					managers[scrText.Guid] = manager = new TaskAndCheckProgressManager(scrText);
				return manager;
			}
		}

		/// <summary>True while progress is marked in bulk: the checks are not run then.</summary>
		public bool BulkProgressMode { get; set; }

		public static bool ShouldRunChecksForBook(ScrText scrText, int bookNum)
		{
			return Get(scrText).ShouldRunChecksForBook(bookNum);
		}

		/// <summary>True when the checks of the plan are run for the book: it has text and progress is not marked in
		/// bulk.</summary>
		public bool ShouldRunChecksForBook(int bookNum)
		{
			return !BulkProgressMode && scrText.BookPresent(bookNum);
		}

		public TaskAndCheckProgress GetOrCreate(int bookNum)
		{
			lock (books)
			{
				if (!books.TryGetValue(bookNum, out TaskAndCheckProgress progress))
					books[bookNum] = progress = new TaskAndCheckProgress(scrText, this, bookNum);
				return progress;
			}
		}

		/// <summary>Forgets what was worked out for all books (made again when next asked for).</summary>
		public void ClearCache()
		{
			lock (books)
				books.Clear();
		}

		public void ClearCache(int bookNum)
		{
			lock (books)
				books.Remove(bookNum);
		}

		public void RecordCompletedChaptersForAllBooks()
		{
			foreach (int bookNum in scrText.Progress.PlannedBooks.SelectedBookNumbers)
				GetOrCreate(bookNum).RecordCompletedChapters();
		}

		/// <summary>True when the user has a task or check to do in the priority's books.</summary>
		public bool PriorityHasWork(TranslationPriority priority, string userName)
		{
			return priority.BookPriorities.Any(portion => GetOrCreate(portion.BookNum).GetAssignedTasksForPortion(userName, portion).Any());
		}

		/// <summary>The first priority in which the user has work (null when there is none).</summary>
		public TranslationPriority FindCurrentPriority(string userName)
		{
			return TranslationPriorities.Get(scrText).DefinedPriorities.FirstOrDefault(p => PriorityHasWork(p, userName));
		}
	}

	/// <summary>
	/// What is done and what is left of the project plan's tasks and checks in one book: the results of the checks
	/// (run when first asked for), which chapters each task can be done in, and which stages are complete.
	/// </summary>
	public class TaskAndCheckProgress
	{
		private readonly ScrText scrText;
		private readonly TaskAndCheckProgressManager manager;
		private readonly int bookNum;
		private readonly Dictionary<string, CheckResultBase> checkResults = new Dictionary<string, CheckResultBase>();
		private List<int> activeStages = new List<int>();

		public TaskAndCheckProgress(ScrText scrText, TaskAndCheckProgressManager manager, int bookNum)
		{
			this.scrText = scrText;
			this.manager = manager;
			this.bookNum = bookNum;
			TotalTasks = Progress.TotalRecognizedTasksAndChecks;
			UpdateActiveStages();
		}

		private ProjectProgressInfo Progress => scrText.Progress;

		private int NumChapters => scrText.Settings.Versification.GetLastChapter(bookNum);

		/// <summary>Tasks and checks of the plan when this was made (the plan changed when it differs now).</summary>
		public int TotalTasks { get; }

		/// <summary>Indexes of the stages being worked on in the book: not complete, with the stage before complete
		/// for some chapter.</summary>
		public IEnumerable<int> ActiveStages => activeStages;

		public void UpdateActiveStages()
		{
			var chapters = Enumerable.Range(1, NumChapters).ToList();
			activeStages = Enumerable.Range(0, Progress.StageCount).Where(i =>
				!chapters.All(c => Progress.Stages[i].IsComplete(bookNum, c)) &&
				(i == 0 || chapters.Any(c => Progress.IsCompleteAtStage(i - 1, bookNum, c)))).ToList();
		}

		#region Checks
		/// <summary>The checks done at each stage in this book (by stage id): the stage's checks, less those put off to
		/// a later stage for the book, plus those put off to it; with the optional checks taken up when asked.</summary>
		public Dictionary<string, List<Check>> FindStageLocationForChecks(bool includeOptionalChecks = true)
		{
			var locations = Progress.Stages.ToDictionary(s => s.Id, s => new List<Check>());
			for (int i = 0; i < Progress.StageCount; i++)
			{
				Stage stage = Progress.Stages[i];
				IEnumerable<Check> checks = includeOptionalChecks ? stage.Checks.Concat(Progress.GetActiveOptionalChecksForStage(i).Select(o => o.OptionalCheck)) : stage.Checks;
				foreach (Check check in checks)
				{
					string stageId = check.PostponedBooks.TryGetValue(bookNum, out PostponedBook postponed) &&
						locations.ContainsKey(postponed.StageId ?? "") ? postponed.StageId : stage.Id;
					locations[stageId].Add(check);
				}
			}
			return locations;
		}

		/// <summary>The results of running the check on the book (null when checks are not run for it).</summary>
		public CheckResultBase GetCheckResult(Check check)
		{
			if (!manager.ShouldRunChecksForBook(bookNum))
				return null;
			lock (checkResults)
			{
				if (!checkResults.TryGetValue(check.Id, out CheckResultBase result))
				{
					var cds = new ChecksDataSource(scrText);
					// in every form a basic check reads (the capitalization and inventory checks read its text tokens)
					cds.GetText(bookNum, 0, Paratext.Data.Checking.CheckDataFormat.Usfm | Paratext.Data.Checking.CheckDataFormat.UsfmTokens |
						Paratext.Data.Checking.CheckDataFormat.TextTokens);
					checkResults[check.Id] = result = check.GetResults(cds);
				}
				return result;
			}
		}

		private Check FindCheck(string checkId)
		{
			return Progress.GetTask(checkId) as Check ?? Progress.Stages.SelectMany(s => s.OptionalChecks).FirstOrDefault(c => c.Id == checkId);
		}

		public bool CheckNeedsSetup(string checkId)
		{
			Check check = FindCheck(checkId);
			return check != null && GetCheckResult(check)?.SetupNeeded == true;
		}

		public string CheckSetupMessage(string checkId)
		{
			Check check = FindCheck(checkId);
			return check == null ? null : GetCheckResult(check)?.SetupMessage;
		}

		/// <summary>Issues of the check in the book (in the chapter when chapterNum is not 0); for a task, the chapters
		/// not yet complete.</summary>
		public int GetNumberOfIssuesForTask(string taskId, int chapterNum = 0)
		{
			TaskBase task = FindCheck(taskId) ?? Progress.GetTask(taskId);
			return task == null ? 0 : GetNumberOfIssuesForTask(task, null, chapterNum == 0 ? null : new BookPriority(bookNum, chapterNum.ToString()));
		}

		/// <summary>Issues of the check in the portion (of the user's when a user is given and the check counts issues by
		/// user); for a task, the chapters of the portion (assigned the user) not yet complete.</summary>
		public int GetNumberOfIssuesForTask(TaskBase task, string userName = null, BookPriority portion = null)
		{
			portion = portion ?? new BookPriority(bookNum);
			if (task is Task manualTask)
			{
				ChapterAssignment assignment = userName == null ? null : manualTask.GetChapterAssignment(portion, userName, NumChapters);
				return portion.GetChapterList(NumChapters).Count(c => (assignment == null || assignment.Chapters.Contains(c)) &&
					!manualTask.IsComplete(bookNum, c));
			}
			CheckResultBase result = GetCheckResult((Check)task);
			if (result == null)
				return 0;
			if (userName != null && task.Type.UsersAssignedInData())
				return result.GetUserIssues(userName, portion).Sum(u => u.NumberIssues);
			var chapters = new HashSet<int>(portion.GetChapterList(NumChapters));
			return result.IssueRefs.Count(r => r.BookNum == bookNum && chapters.Contains(r.ChapterNum));
		}

		/// <summary>Issues of the check that are the user's.</summary>
		public int GetNumberOfIssuesForUser(string checkId, string userName)
		{
			Check check = FindCheck(checkId);
			CheckResultBase result = check == null ? null : GetCheckResult(check);
			return result?.GetUserIssues(userName, null, true).Sum(u => u.NumberIssues) ?? 0;
		}

		/// <summary>Issues of all the checks done at the stage in the book.</summary>
		public int GetNumberOfIssuesInStage(string stageId)
		{
			return FindStageLocationForChecks().TryGetValue(stageId, out List<Check> checks) ? checks.Sum(c => GetNumberOfIssuesForTask(c)) : 0;
		}

		public string GetStatusMessage(TaskBase task, int numIssues)
		{
			if (task is Task)
			{
				return numIssues == 0 ? Localizer.Str("TaskAndCheckProgress_1", "Complete")
					: string.Format(Localizer.Str("TaskAndCheckProgress_2", "{0} chapter(s) to do"), numIssues);
			}
			return numIssues == 0 ? Localizer.Str("TaskAndCheckProgress_3", "No issues")
				: string.Format(Localizer.Str("TaskAndCheckProgress_4", "{0} issue(s)"), numIssues);
		}

		/// <summary>Shows where the check's issues are in the portion (the user's when one is given).</summary>
		public void ShowTaskRemainingWork(string checkId, BookPriority portion, string userName = null)
		{
			Check check = FindCheck(checkId);
			if (check != null)
				GetCheckResult(check)?.ShowRemainingWork(portion, userName);
		}

		/// <summary>True when the check is put off for the book (and may be taken back).</summary>
		public bool CanUndoPostpone(Check check)
		{
			return !Progress.IsReadOnly && check.PostponedBooks.ContainsKey(bookNum);
		}

		/// <summary>Does the check for the book at its own stage again.</summary>
		public void UndoPostpone(Check check)
		{
			using (Progress.UpdateLock())
				check.PostponedBooks.Remove(bookNum);
			UpdateStageMovedCheck(check);
		}

		/// <summary>After the check was put off (or taken back) for the book: its results and the stages being worked
		/// on are worked out again.</summary>
		public void UpdateStageMovedCheck(Check check)
		{
			lock (checkResults)
				checkResults.Remove(check.Id);
			UpdateActiveStages();
		}

		/// <summary>After the task was marked complete (or not) for chapters: the results of the checks of its stage are
		/// worked out again (they may be done only where the stage's tasks are).</summary>
		public void UpdateResults(Task task, string stageId)
		{
			if (FindStageLocationForChecks().TryGetValue(stageId, out List<Check> checks))
			{
				lock (checkResults)
				{
					foreach (Check check in checks)
						checkResults.Remove(check.Id);
				}
			}
			UpdateActiveStages();
		}
		#endregion

		#region Assignments
		/// <summary>The incomplete tasks and the checks with issues that the user is assigned in the portion.</summary>
		public IEnumerable<TaskBase> GetAssignedTasksForPortion(string userName, BookPriority portion)
		{
			var checkLocations = FindStageLocationForChecks();
			foreach (Stage stage in Progress.Stages)
			{
				foreach (Task task in stage.Tasks)
				{
					ChapterAssignment assignment = task.GetChapterAssignment(portion, userName, NumChapters);
					if (assignment != null && assignment.Chapters.Any(c => !task.IsComplete(bookNum, c)))
						yield return task;
				}
				foreach (Check check in checkLocations[stage.Id])
				{
					if (check.Type.UsersAssignedByPermission() ? check.UserHasPermission(scrText, userName) && GetNumberOfIssuesForTask(check, null, portion) > 0
						: check.GetChapterAssignment(portion, userName, NumChapters) != null && GetNumberOfIssuesForTask(check, userName, portion) > 0)
						yield return check;
				}
			}
		}

		public ChapterAssignment GetAvailableAssignment(Stage stage, TaskBase task, string userName)
		{
			return GetAvailableAssignmentForPortion(stage, task, userName, new BookPriority(bookNum), false);
		}

		/// <summary>
		/// The chapters of the portion the user ("" for anyone) is assigned in which the task can be done now: those
		/// where what it waits for (the task before it, or a stage) is complete. Null when the user has no chapters of
		/// the portion.
		/// </summary>
		/// <param name="forDisplay">true when shown to the user: a portion nobody is assigned counts as the user's</param>
		public ChapterAssignment GetAvailableAssignmentForPortion(Stage stage, TaskBase task, string userName, BookPriority portion,
			bool forDisplay = false)
		{
			ChapterAssignment assignment = string.IsNullOrEmpty(userName)
				? new ChapterAssignment(userName, portion.GetChapterList(NumChapters))
				: task.GetChapterAssignment(portion, userName, NumChapters, forDisplay);
			if (assignment == null)
				return null;
			return new ChapterAssignment(assignment.ParatextUser, assignment.Chapters.Where(c => IsAvailable(stage, task, c)));
		}

		/// <summary>True when what the task waits for is complete for the chapter.</summary>
		private bool IsAvailable(Stage stage, TaskBase taskBase, int chapterNum)
		{
			int stageIndex = Progress.GetStageIndex(stage);
			if (!(taskBase is Task task))
				return stage.IsComplete(bookNum, chapterNum); // a check is done once the stage's tasks are
			Task previous = Progress.GetPreviousTask(stage, stage.Tasks.IndexOf(task));
			if (task.Availability == AvailabilityType.AfterPreviousTaskForChapter)
				return previous == null || previous.IsComplete(bookNum, chapterNum);
			if (task.Availability == AvailabilityType.AfterPreviousTaskForBook)
				return previous == null || Enumerable.Range(1, NumChapters).All(c => previous.IsComplete(bookNum, c));
			if (task.Availability.DependsOnStage())
			{
				int prerequisite = task.PrerequisiteStageId == null ? stageIndex - 1 : Progress.GetStageIndex(task.PrerequisiteStageId);
				if (prerequisite < 0)
					return true;
				return task.Availability == AvailabilityType.WhenStageIsCompleteByChapter
					? Progress.IsCompleteAtStage(prerequisite, bookNum, chapterNum)
					: Progress.IsCompleteAtStage(prerequisite, bookNum);
			}
			return true; // can start when the project or book starts
		}

		/// <summary>Why the chapter can't be done yet for the task ("" when it can).</summary>
		public string GetDisabledChapterTooltip(Stage stage, Task task, string userName, int chapterNum)
		{
			if (IsAvailable(stage, task, chapterNum))
				return "";
			Task previous = Progress.GetPreviousTask(stage, stage.Tasks.IndexOf(task));
			if (!task.Availability.DependsOnStage() && previous != null)
				return string.Format(Localizer.Str("TaskAndCheckProgress_5", "Waiting for task '{0}'"), previous.BestName);
			Stage prerequisite = task.PrerequisiteStageId == null ? Progress.GetStage(Progress.GetStageIndex(stage) - 1) : Progress.GetStage(task.PrerequisiteStageId);
			return string.Format(Localizer.Str("TaskAndCheckProgress_6", "Waiting for stage '{0}'"), prerequisite?.BestName);
		}

		/// <summary>
		/// Lets the users assigned tasks that need to edit the text edit the chapters where those tasks can be done
		/// (and no others by assignment).
		/// </summary>
		public void UpdatePermissionsForUsers()
		{
			if (Progress.IsReadOnly || !scrText.Permissions.AmAdministrator)
				return;
			var editable = new Dictionary<string, HashSet<int>>();
			foreach (Stage stage in Progress.Stages)
			{
				foreach (Task task in stage.Tasks.Where(t => t.EditingRequiredList.Any(e => e.Type == EditingRequiredType.ScriptureText)))
				{
					foreach (ChapterAssignment assignment in task.GetBookAssignments(bookNum)?.ChapterAssignments ?? new List<ChapterAssignment>())
					{
						ChapterAssignment available = GetAvailableAssignmentForPortion(stage, task, assignment.ParatextUser, new BookPriority(bookNum), false);
						if (!editable.TryGetValue(assignment.ParatextUser, out HashSet<int> chapters))
							editable[assignment.ParatextUser] = chapters = new HashSet<int>();
						chapters.UnionWith(available?.Chapters.Where(c => !task.IsComplete(bookNum, c)) ?? Enumerable.Empty<int>());
					}
				}
			}
			foreach (KeyValuePair<string, HashSet<int>> user in editable)
			{
				for (int c = 1; c <= NumChapters; c++)
					scrText.Permissions.SetPermission(user.Key, bookNum, c, scrText.Settings.Versification, PermissionSet.Automatic, user.Value.Contains(c));
			}
		}
		#endregion

		/// <summary>
		/// Records at which revision each stage became complete for each chapter of the book (its tasks done and its
		/// checks without issues in the chapter): the current revision for newly complete chapters, "" for chapters no
		/// longer complete.
		/// </summary>
		/// <returns>true when a chapter's record changed</returns>
		public bool RecordCompletedChapters()
		{
			if (Progress.IsReadOnly)
				return false;
			string currentRevision = null;
			bool changed = false;
			var checkLocations = FindStageLocationForChecks();
			for (int i = 0; i < Progress.StageCount; i++)
			{
				Stage stage = Progress.Stages[i];
				StageBookStatus status = stage.StageBookStatus.FirstOrDefault(b => b.BookNum == bookNum);
				for (int c = 1; c <= NumChapters; c++)
				{
					bool complete = Progress.IsCompleteAtStage(i, bookNum, c) &&
						checkLocations[stage.Id].All(check => GetNumberOfIssuesForTask(check.Id, c) == 0);
					string recorded = status != null && status.ChapterStatus.Count >= c ? status.ChapterStatus[c - 1] : "";
					if (complete == !string.IsNullOrEmpty(recorded))
						continue;
					if (status == null)
						stage.StageBookStatus.Add(status = new StageBookStatus(bookNum));
					while (status.ChapterStatus.Count < c)
						status.ChapterStatus.Add("");
					if (complete)
					{
						HgRevisionCollection revisions = currentRevision == null ? HgRevisionCollection.Get(scrText) : null;
						currentRevision = currentRevision ?? (revisions != null && revisions.Count > 0 ? revisions[0].Id : "0");
					}
					status.ChapterStatus[c - 1] = complete ? currentRevision : "";
					changed = true;
				}
			}
			if (changed)
				Progress.Save();
			return changed;
		}
	}
}

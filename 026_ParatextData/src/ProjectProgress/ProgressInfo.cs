using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Data.ProjectProgress
{
	/// <summary>A plan file: a standard plan shipped with the program, or a custom plan of the user.</summary>
	public class StandardPlanInfo
	{
		public StandardPlanInfo(string path)
		{
			Path = path;
		}

		public string Path { get; }
		/// <summary>Name of the file without its extension.</summary>
		public string PlanFileName => System.IO.Path.GetFileNameWithoutExtension(Path);
		public string PlanName => PlanFileName;
		public string PlanId => Data.PlanId;

		public ProjectProgressData Data => ProjectProgressData.GetXml(Path);
	}

	/// <summary>A progress plan and the progress on it: its stages, tasks and checks.</summary>
	public class ProgressInfo
	{
		private const string plansFolderName = "ProgressPlans";

		public ProgressInfo(ProjectProgressData data)
		{
			Data = data;
		}

		private ProjectProgressData data;
		private System.Xml.Linq.XElement savedState;

		public ProjectProgressData Data
		{
			get { return data; }
			set
			{
				data = value;
				MarkUnmodified();
			}
		}

		/// <summary>True when the plan or progress changed since it was read or written.</summary>
		public bool IsModified => !System.Xml.Linq.XNode.DeepEquals(savedState, data.ToXml());

		protected void MarkUnmodified()
		{
			savedState = data.ToXml();
		}

		/// <summary>A full copy of the plan and progress (assignments and completions included).</summary>
		public ProjectProgressData CloneData()
		{
			return ProjectProgressData.CloneAllData(Data);
		}

		/// <summary>True when tasks may wait for a stage chapter by chapter (the project's data version allows it).</summary>
		public virtual bool SupportsStageByChapter => true;

		/// <summary>Index of the stage the task or check is in (-1 when none).</summary>
		public int GetStageIndexForTask(string taskId)
		{
			return Stages.FindIndex(s => s.TasksAndChecks.Any(t => t.Id == taskId));
		}

		/// <summary>Puts the books at the difficulty (taking them from any other difficulty).</summary>
		public void SetBooksAtDifficulty(BookDifficultyLevel level, BookSet books)
		{
			foreach (BookSet other in Data.BooksAtDifficulty.Values)
				other.Remove(books);
			Data.BooksAtDifficulty[level] = new BookSet(books);
		}

		/// <summary>Moves the tasks and checks of a stage to the end of another stage.</summary>
		public void MoveTaskAndChecks(Stage from, Stage to)
		{
			using (UpdateLock(true))
			{
				foreach (TaskBase task in from.TasksAndChecks.ToList())
				{
					from.RemoveTask(task);
					to.AddTask(task);
				}
			}
		}

		/// <summary>Clears the projects named by what a task copied from another plan needs to edit that are not here.</summary>
		public void CheckEditabilitySetting(Task task)
		{
			foreach (EditingRequiredItem item in task.EditingRequiredList.Where(e => e.Project != null && ScrTextCollection.Find(e.Project) == null))
				item.Project = null;
		}

		/// <summary>Makes the plan a copy of another plan's stages and book difficulties (the checks of back
		/// translations pointed at the project's when one is given).</summary>
		public void CopyPlan(ProjectProgressData source, ScrText scrText)
		{
			ProjectProgressData copy = source.Clone();
			Stages.Clear();
			Stages.AddRange(copy.Stages);
			Data.BooksAtDifficulty.Clear();
			foreach (KeyValuePair<BookDifficultyLevel, BookSet> level in copy.BooksAtDifficulty)
				Data.BooksAtDifficulty[level.Key] = level.Value;
			if (scrText != null)
				Data.CheckBackTranslationChecks(scrText);
		}

		/// <summary>Adds the tasks of another plan, each to the stage (with the same id) it is in there, with the
		/// stage it waits for; stages missing here are made, in the other plan's order.</summary>
		public void AddTasksToPlan(ProjectProgressData source, List<Task> tasks)
		{
			foreach (Task task in tasks)
			{
				Stage sourceStage = source.Stages.First(s => s.Tasks.Any(t => t.Id == task.Id));
				if (task.PrerequisiteStageId != null)
					GetOrAddStage(source, source.Stages.FirstOrDefault(s => s.Id == task.PrerequisiteStageId));
				GetOrAddStage(source, sourceStage).AddTask(task);
			}
		}

		private Stage GetOrAddStage(ProjectProgressData source, Stage sourceStage)
		{
			if (sourceStage == null)
				return null;
			Stage stage = GetStage(sourceStage.Id);
			if (stage != null)
				return stage;
			stage = new Stage(sourceStage.Id);
			foreach (KeyValuePair<string, string> name in sourceStage.Names)
				stage.Names[name.Key] = name.Value;
			foreach (KeyValuePair<string, string> description in sourceStage.Descriptions)
				stage.Descriptions[description.Key] = description.Value;
			int sourceIndex = source.Stages.IndexOf(sourceStage);
			int index = Stages.Count(s => source.Stages.FindIndex(o => o.Id == s.Id) is int i && i >= 0 && i < sourceIndex);
			Stages.Insert(index, stage);
			return stage;
		}

		/// <summary>True when the plan and progress can't be changed here.</summary>
		public virtual bool IsReadOnly => true;

		public List<Stage> Stages => Data.Stages;
		public int StageCount => Data.Stages.Count;
		public BookSet PlannedBooks => Data.PlannedBooks;

		public Enum<BasePlanType> BasePlanType
		{
			get { return Data.BasePlanType; }
			set { Data.BasePlanType = value; }
		}

		public string BasePlanId
		{
			get { return Data.BasePlanId; }
			set { Data.BasePlanId = value; }
		}

		public string BasePlanName
		{
			get { return Data.BasePlanName; }
			set { Data.BasePlanName = value; }
		}

		public bool BasePlanModified
		{
			get { return Data.BasePlanModified; }
			set { Data.BasePlanModified = value; }
		}

		public Stage GetStage(int index)
		{
			return index >= 0 && index < Stages.Count ? Stages[index] : null;
		}

		public Stage GetStage(string id)
		{
			return Stages.FirstOrDefault(s => s.Id == id);
		}

		public int GetStageIndex(string id)
		{
			return Stages.FindIndex(s => s.Id == id);
		}

		public int GetStageIndex(Stage stage)
		{
			return Stages.IndexOf(stage);
		}

		public Stage GetStageFromTaskId(string taskId)
		{
			return Stages.FirstOrDefault(s => s.TasksAndChecks.Any(t => t.Id == taskId));
		}

		public TaskBase GetTask(string taskId)
		{
			return Stages.SelectMany(s => s.TasksAndChecks).FirstOrDefault(t => t.Id == taskId);
		}

		/// <summary>The task before the stage's task of the index: the one before it in the stage, or the last task of
		/// an earlier stage; null for the first task of the plan.</summary>
		public Task GetPreviousTask(Stage stage, int taskIndex)
		{
			if (taskIndex > 0 && taskIndex <= stage.Tasks.Count)
				return stage.Tasks[taskIndex - 1];
			return Stages.Take(GetStageIndex(stage)).SelectMany(s => s.Tasks).LastOrDefault();
		}

		/// <summary>True when every task of the stage and the stages before it is complete for the chapter.</summary>
		public bool IsCompleteAtStage(int stageIndex, int bookNum, int chapterNum)
		{
			return Stages.Take(stageIndex + 1).All(s => s.IsComplete(bookNum, chapterNum));
		}

		/// <summary>True when the plan may be changed here (tasks and stages added, moved or edited).</summary>
		public bool AllowPlanToBeModified => !IsReadOnly;

		/// <summary>The name to show for the plan: the name of the standard plan it is based on, or the plan of the
		/// project it was copied from, else a plan of the named project.</summary>
		/// <param name="projectName">project whose own plan this is (null or "" for none)</param>
		/// <param name="showModified">true to tell a changed copy of a base plan from the base plan</param>
		public string GetProjectPlanName(string projectName = null, bool showModified = false)
		{
			string name = null;
			if (BasePlanType == ProjectProgress.BasePlanType.StandardPlan)
			{
				StandardPlanInfo plan = GetStandardPlans().Concat(GetCustomPlans()).FirstOrDefault(p => p.PlanId == BasePlanId);
				name = plan == null ? BasePlanName : ProjectProgressUtils.RemoveVersionWordAndNumbersFromFileName(plan.PlanName);
			}
			else if (BasePlanType == ProjectProgress.BasePlanType.ProjectPlan)
				name = ScrTextCollection.FindById(HexId.FromStrSafe(BasePlanId))?.Name ?? BasePlanName;

			if (string.IsNullOrEmpty(projectName))
				return name ?? NetLoc.Localizer.Str("ProgressInfo_1", "Custom plan");
			string projectPlan = string.Format(NetLoc.Localizer.Str("ProgressInfo_2", "{0} plan"), projectName);
			if (name == null || showModified && BasePlanModified)
				return name == null ? projectPlan : string.Format(NetLoc.Localizer.Str("ProgressInfo_3", "{0} (modified {1})"), projectPlan, name);
			return name;
		}

		/// <summary>Mends the start settings of tasks that can't hold: the first task of the plan can't wait for an
		/// earlier task or stage, and a task can't wait for a stage that is missing or not before its own.</summary>
		/// <param name="isError">true when a setting the plan's author chose was changed (the user should check it)</param>
		/// <returns>true when a setting was changed</returns>
		public bool FixTaskAvailability(out bool isError)
		{
			bool changed = false;
			isError = false;
			for (int stageIndex = 0; stageIndex < Stages.Count; stageIndex++)
			{
				Stage stage = Stages[stageIndex];
				for (int taskIndex = 0; taskIndex < stage.Tasks.Count; taskIndex++)
				{
					Task task = stage.Tasks[taskIndex];
					if (GetPreviousTask(stage, taskIndex) == null && task.Availability != AvailabilityType.WhenProjectStarts &&
						task.Availability != AvailabilityType.WhenBookStarts)
					{
						task.Availability = AvailabilityType.WhenBookStarts;
						changed = true;
						isError |= task.FirstTaskManuallySet;
						continue;
					}
					if (task.Availability != AvailabilityType.WhenStageIsComplete && task.Availability != AvailabilityType.WhenStageIsCompleteByChapter)
						continue;
					int prerequisite = task.PrerequisiteStageId == null ? stageIndex - 1 : GetStageIndex(task.PrerequisiteStageId);
					if (prerequisite < 0 || prerequisite >= stageIndex)
					{
						if (stageIndex == 0)
							task.Availability = AvailabilityType.AfterPreviousTaskForBook;
						else
							task.PrerequisiteStageId = Stages[stageIndex - 1].Id;
						changed = true;
						isError = true;
					}
				}
			}
			return changed;
		}

		/// <summary>Marks the plan as changed from the plan it is based on.</summary>
		public void SetBasePlanModified()
		{
			if (BasePlanType != ProjectProgress.BasePlanType.None)
				BasePlanModified = true;
		}

		/// <summary>Books of the plan at the difficulty (none when not set).</summary>
		public BookSet GetBooksAtDifficulty(BookDifficultyLevel level)
		{
			BookSet books;
			return Data.BooksAtDifficulty.TryGetValue(level, out books) ? books : new BookSet();
		}

		public void MoveStage(int fromIndex, int toIndex)
		{
			Stage stage = Stages[fromIndex];
			Stages.RemoveAt(fromIndex);
			Stages.Insert(toIndex, stage);
		}

		/// <summary>Moves the task of the stage one place up or down; past the first or last task of its stage it goes to
		/// the end or start of the stage before or after.</summary>
		/// <param name="newStageIndex">index of the stage the task is in afterwards</param>
		/// <param name="newTaskIndex">index of the task in that stage afterwards</param>
		public void MoveTask(int stageIndex, int taskIndex, bool up, out int newStageIndex, out int newTaskIndex)
		{
			Stage stage = Stages[stageIndex];
			Task task = stage.Tasks[taskIndex];
			newStageIndex = stageIndex;
			newTaskIndex = taskIndex + (up ? -1 : 1);
			if (newTaskIndex >= 0 && newTaskIndex < stage.Tasks.Count)
			{
				stage.Tasks.RemoveAt(taskIndex);
				stage.Tasks.Insert(newTaskIndex, task);
				return;
			}
			newStageIndex = stageIndex + (up ? -1 : 1);
			if (newStageIndex < 0 || newStageIndex >= Stages.Count)
			{
				newStageIndex = stageIndex;
				newTaskIndex = taskIndex;
				return;
			}
			stage.RemoveTask(task);
			Stage newStage = Stages[newStageIndex];
			newTaskIndex = up ? newStage.Tasks.Count : 0;
			newStage.AddTask(task, newTaskIndex);
		}

		public Stage AddStage(int index = -1)
		{
			var stage = new Stage();
			Stages.Insert(index < 0 ? Stages.Count : index, stage);
			return stage;
		}

		/// <summary>Adds a stage named (in the language of the program) at the index.</summary>
		public Stage AddStage(string name, int index)
		{
			Stage stage = AddStage(index);
			stage.Names[NetLoc.Localizer.Default.LanguageId] = name;
			return stage;
		}

		public void InsertStage(Stage stage, int index)
		{
			Stages.Insert(index, stage);
		}

		public void RemoveStage(Stage stage)
		{
			Stages.Remove(stage);
		}

		public void RemoveStage(int index)
		{
			Stages.RemoveAt(index);
		}

		/// <summary>True when a task of the plan assigns chapters of the book to the user.</summary>
		public bool HasAssignmentInBook(int bookNum, string userName, bool includeCompleted)
		{
			return Stages.SelectMany(s => s.TasksAndChecks).Any(t => t.GetBookAssignments(bookNum)?.ChapterAssignments
				.Any(a => a.ParatextUser == userName && (includeCompleted || !(t is Task) ||
					a.Chapters.Any(c => !((Task)t).IsComplete(bookNum, c)))) ?? false);
		}

		#region Changes
		/// <summary>Starts a change of the plan or progress; changes are written when the returned object is disposed.
		/// Updates may nest.</summary>
		/// <param name="bulkMode">true when many changes are made at once: a nested update then leaves the writing to the
		/// outermost one (otherwise each update writes when it ends)</param>
		/// <param name="delayStagesRecalculation">true when the caller records the stages' completion itself afterwards;
		/// the update itself never works it out (the progress views record it), so it only writes</param>
		public IDisposable UpdateLock(bool bulkMode = false, bool delayStagesRecalculation = false)
		{
			WriteLock writeLock = updateDepth == 0 ? ObtainLock() : null;
			updateDepth++;
			return new Update(this, writeLock, bulkMode);
		}

		private int updateDepth;

		/// <summary>The lock of the file the plan is kept in (null for a plan not kept in a file).</summary>
		protected virtual WriteLock ObtainLock()
		{
			return null;
		}

		/// <summary>Writes the plan and progress (where they are kept).</summary>
		public virtual void Save()
		{
		}

		/// <summary>Writes the plan and progress as Save(), after tasks were added to the plan (their ids in
		/// newTaskIds; null when none were).</summary>
		public void Save(ICollection<string> newTaskIds)
		{
			Save();
		}

		/// <summary>Throws away changes not yet written.</summary>
		public virtual void CancelChanges()
		{
		}

		private sealed class Update : IDisposable
		{
			private readonly ProgressInfo owner;
			private readonly WriteLock writeLock;
			private readonly bool bulkMode;
			private bool disposed;

			public Update(ProgressInfo owner, WriteLock writeLock, bool bulkMode)
			{
				this.owner = owner;
				this.writeLock = writeLock;
				this.bulkMode = bulkMode;
			}

			public void Dispose()
			{
				if (disposed)
					return;
				disposed = true;
				owner.updateDepth--;
				if (owner.updateDepth > 0 && bulkMode)
					return;
				owner.Save();
				writeLock?.ReleaseAndNotify();
			}
		}
		#endregion

		#region Plan files
		/// <summary>Folder of the standard plans (beside the program).</summary>
		public static string StandardPlanFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, plansFolderName);

		/// <summary>Folder of the user's own plans (in the projects folder).</summary>
		public static string CustomPlanFolder => Path.Combine(ScrTextCollection.SettingsDirectory ?? "", "_" + plansFolderName);

		public static IEnumerable<StandardPlanInfo> GetStandardPlans()
		{
			return PlansIn(StandardPlanFolder);
		}

		public static IEnumerable<StandardPlanInfo> GetCustomPlans()
		{
			return PlansIn(CustomPlanFolder);
		}

		private static IEnumerable<StandardPlanInfo> PlansIn(string folder)
		{
			return Directory.Exists(folder)
				? Directory.GetFiles(folder, "*.xml").OrderBy(f => f, StringComparer.OrdinalIgnoreCase).Select(f => new StandardPlanInfo(f)).ToList()
				: new List<StandardPlanInfo>();
		}
		#endregion
	}

	/// <summary>The plan and progress of a project, for looking at.</summary>
	public class ReadOnlyProjectProgressInfo : ProgressInfo
	{
		public ReadOnlyProjectProgressInfo(ScrText scrText, ProjectProgressData data) : base(data)
		{
			ScrText = scrText;
		}

		public ScrText ScrText { get; }

		public override bool SupportsStageByChapter =>
			ScrText.Settings.MinParatextDataVersion >= ParatextInfo.MinParatextVersionSupportingStageByChapter;

		/// <summary>Tasks and checks of the plan of kinds this version of the program knows.</summary>
		public int TotalRecognizedTasksAndChecks => Stages.SelectMany(s => s.TasksAndChecks).Count(t => !t.IsUnrecognized);

		/// <summary>The optional checks of the stage (of kinds this program knows), each with the check of the same kind
		/// a stage requires, if any.</summary>
		public List<OptionalCheckInfo> GetActiveOptionalChecksForStage(int stageIndex)
		{
			var infos = new List<OptionalCheckInfo>();
			foreach (Check check in Stages[stageIndex].OptionalChecks.Where(c => !c.IsUnrecognized))
			{
				int requiredStage = Stages.FindIndex(s => s.Checks.Any(c => c.IsMatch(check.Type.InternalValue,
					check.Type == TaskType.BasicCheck ? check.BasicCheckType.InternalValue : check.Details)));
				Check required = requiredStage < 0 ? null : Stages[requiredStage].Checks.First(c => c.IsMatch(check.Type.InternalValue,
					check.Type == TaskType.BasicCheck ? check.BasicCheckType.InternalValue : check.Details));
				infos.Add(new OptionalCheckInfo(check, required, requiredStage));
			}
			return infos;
		}

		/// <summary>True when the stage (and those before it) is complete for every chapter of the book.</summary>
		public bool IsCompleteAtStage(string stageId, int bookNum)
		{
			return IsCompleteAtStage(GetStageIndex(stageId), bookNum);
		}

		/// <summary>True when the stage (and those before it) is complete for every chapter of the portion.</summary>
		public bool IsCompleteAtStage(string stageId, BookPriority portion)
		{
			int stageIndex = GetStageIndex(stageId);
			return portion.GetChapterList(ChaptersInBook(portion.BookNum)).All(c => IsCompleteAtStage(stageIndex, portion.BookNum, c));
		}

		/// <summary>True when a task of the stage is not complete for a chapter of the assignment (of the book when none).</summary>
		public bool AnyIncompleteTasks(Stage stage, int bookNum, ChapterAssignment assignment)
		{
			IEnumerable<int> chapters = assignment == null || assignment.Chapters.Count == 0
				? Enumerable.Range(1, ChaptersInBook(bookNum)) : assignment.Chapters;
			return stage.Tasks.Any(t => chapters.Any(c => !t.IsComplete(bookNum, c)));
		}

		/// <summary>Writes a copy of the plan and progress to "ProjectProgress.yyyy-MM-dd-HHmm.xml" in the project folder
		/// (read back with ProjectProgressData.ReadBackupFile; ProjectProgressUtils.GetDateFromFileName gives its time).</summary>
		public void CreateBackup()
		{
			CloneData().SetXml(Path.Combine(ScrText.Directory,
				"ProjectProgress." + DateTime.Now.ToString("yyyy-MM-dd-HHmm", System.Globalization.CultureInfo.InvariantCulture) + ".xml"));
		}

		private int ChaptersInBook(int bookNum)
		{
			return ScrText.Settings.Versification.GetLastChapter(bookNum);
		}

		/// <summary>True when every task of the stage and the stages before it is complete for every chapter of the book.</summary>
		public bool IsCompleteAtStage(int stageIndex, int bookNum)
		{
			return Enumerable.Range(1, ChaptersInBook(bookNum)).All(c => IsCompleteAtStage(stageIndex, bookNum, c));
		}

		/// <summary>True when every task of every stage is complete for the chapter (for every chapter of the book when
		/// chapterNum is 0); false when there is no plan.</summary>
		public bool IsCompleteAtAllStages(int bookNum, int chapterNum = 0)
		{
			return StageCount > 0 && (chapterNum > 0 ? IsCompleteAtStage(StageCount - 1, bookNum, chapterNum) : IsCompleteAtStage(StageCount - 1, bookNum));
		}

		/// <summary>How many stages, from the first, are complete for every chapter of the book.</summary>
		public int NumberOfStagesCompleted(int bookNum)
		{
			int chapters = ChaptersInBook(bookNum);
			int count = 0;
			while (count < StageCount && Enumerable.Range(1, chapters).All(c => Stages[count].IsComplete(bookNum, c)))
				count++;
			return count;
		}

		/// <summary>Index of the first stage not complete for the book (-1 when all are).</summary>
		public int GetFirstIncompleteStageIndex(int bookNum)
		{
			int completed = NumberOfStagesCompleted(bookNum);
			return completed < StageCount ? completed : -1;
		}

		/// <summary>Books of the plan with at least the number of stages complete.</summary>
		public BookSet GetBooksCompletedAtStage(int stagesCompleted)
		{
			return new BookSet(PlannedBooks.SelectedBookNumbers.Where(b => NumberOfStagesCompleted(b) >= stagesCompleted));
		}

		/// <summary>Tasks of the stage not complete for any chapter of the book.</summary>
		public IEnumerable<Task> GetIncompleteTasks(Stage stage, int bookNum)
		{
			return stage.Tasks.Where(t => t.GetCompleteStatus(bookNum, ChaptersInBook(bookNum)) == TaskCompleteStatus.Incomplete);
		}

		/// <summary>Tasks of the stage complete for some but not all chapters of the book.</summary>
		public IEnumerable<Task> GetInProgressTasks(Stage stage, int bookNum)
		{
			return stage.Tasks.Where(t => t.GetCompleteStatus(bookNum, ChaptersInBook(bookNum)) == TaskCompleteStatus.Partial);
		}

		#region Effort
		/// <summary>Verses of the book (of every chapter) in the project's versification.</summary>
		private int VersesInBook(int bookNum)
		{
			return Enumerable.Range(1, ChaptersInBook(bookNum)).Sum(c => ScrText.Settings.Versification.GetLastVerse(bookNum, c));
		}

		/// <summary>Verses of all the books of the plan.</summary>
		public int TotalVersesInPlan => PlannedBooks.SelectedBookNumbers.Sum(VersesInBook);

		/// <summary>How hard the plan says the book is (Moderate when the plan puts it at no level).</summary>
		public BookDifficultyLevel GetBookDifficulty(int bookNum)
		{
			foreach (KeyValuePair<BookDifficultyLevel, BookSet> level in Data.BooksAtDifficulty)
			{
				if (level.Value.IsSelected(bookNum))
					return level.Key;
			}
			return BookDifficultyLevel.Moderate;
		}

		/// <summary>Verses a day the whole stage goes at in the book: its tasks are done one after another, so the days
		/// of the tasks (verses / their verses a day) add up. Tasks with no verses a day set take no time (a stage with
		/// none of them gives infinity: no days).</summary>
		public double GetCalculatedDifficultyForStage(int bookNum, int stageIndex)
		{
			BookDifficultyLevel level = GetBookDifficulty(bookNum);
			return 1 / Stages[stageIndex].Tasks.Select(t => t.GetVersesPerDay(level)).Where(vpd => vpd > 0).Sum(vpd => 1 / vpd);
		}

		/// <summary>Days of work the task takes for the chapter (for the whole book when chapterNum is 0).</summary>
		public float GetEffortRequiredForTask(Task task, int bookNum, int chapterNum = 0)
		{
			double vpd = task.GetVersesPerDay(GetBookDifficulty(bookNum));
			if (vpd <= 0)
				return 0;
			int verses = chapterNum > 0 ? ScrText.Settings.Versification.GetLastVerse(bookNum, chapterNum) : VersesInBook(bookNum);
			return (float)(verses / vpd);
		}

		/// <summary>Days of work the whole plan takes: every stage for every book of the plan.</summary>
		public double TotalDays => Enumerable.Range(0, StageCount).Sum(stage =>
			PlannedBooks.SelectedBookNumbers.Sum(book => VersesInBook(book) / GetCalculatedDifficultyForStage(book, stage)));

		/// <summary>The revisions at which the stage was done for each chapter of the book (none when it has no status).</summary>
		public StageBookStatus GetBookProgress(int stageIndex, int bookNum)
		{
			return Stages[stageIndex].StageBookStatus.FirstOrDefault(b => b.BookNum == bookNum) ?? new StageBookStatus(bookNum);
		}

		/// <summary>Verses of the plan's books whose chapters are complete at the stage (it and the stages before it),
		/// and all verses of the plan.</summary>
		public CompletedCounts GetCompletedCountsForStage(int stageIndex)
		{
			int completed = PlannedBooks.SelectedBookNumbers.Sum(book => Enumerable.Range(1, ChaptersInBook(book))
				.Where(c => IsCompleteAtStage(stageIndex, book, c)).Sum(c => ScrText.Settings.Versification.GetLastVerse(book, c)));
			return new CompletedCounts(completed, TotalVersesInPlan);
		}
		#endregion

		/// <summary>The plan a project's plan is based on (null when there is none or it can't be found).</summary>
		public static ProjectProgressData GetBasePlanData(Enum<BasePlanType> basePlanType, string basePlanId)
		{
			if (basePlanType == ProjectProgress.BasePlanType.StandardPlan)
				return GetStandardPlans().Concat(GetCustomPlans()).FirstOrDefault(p => p.PlanId == basePlanId)?.Data;
			if (basePlanType == ProjectProgress.BasePlanType.ProjectPlan)
			{
				ScrText project = ScrTextCollection.FindById(HexId.FromStrSafe(basePlanId));
				return project == null ? null : ProjectProgressInfo.Load(project);
			}
			return null;
		}
	}

	/// <summary>An optional check of a stage, with the check of the same kind a stage requires (null and -1 when none
	/// does).</summary>
	public class OptionalCheckInfo
	{
		public OptionalCheckInfo(Check optionalCheck, Check requiredCheck, int requiredStageIndex)
		{
			OptionalCheck = optionalCheck;
			RequiredCheck = requiredCheck;
			RequiredStageIndex = requiredStageIndex;
		}

		public Check OptionalCheck { get; }
		public Check RequiredCheck { get; }
		public int RequiredStageIndex { get; }
	}

	/// <summary>Verses complete at a stage, of all verses of a plan.</summary>
	public class CompletedCounts
	{
		public CompletedCounts(int versesCompleted, int versesTotal)
		{
			VersesCompleted = versesCompleted;
			VersesTotal = versesTotal;
		}

		public int VersesCompleted { get; }
		public int VersesTotal { get; }
	}

	/// <summary>
	/// The plan and progress of a project, to change: kept in the project's "ProjectProgress.xml", written when an
	/// update (see UpdateLock) ends.
	/// </summary>
	public class ProjectProgressInfo : ReadOnlyProjectProgressInfo
	{
		public const string FileName = "ProjectProgress.xml";

		public ProjectProgressInfo(ScrText scrText) : base(scrText, Load(scrText))
		{
		}

		public override bool IsReadOnly => false;

		/// <summary>The progress data of the project (empty when it has none).</summary>
		public static ProjectProgressData Load(ScrText scrText)
		{
			return scrText.FileManager.Exists(FileName)
				? ProjectProgressData.GetXml(Path.Combine(scrText.Directory, FileName))
				: new ProjectProgressData();
		}

		protected override WriteLock ObtainLock()
		{
			return WriteLockManager.Default.ObtainLock(WriteScope.ProjectFile(ScrText, FileName), "Progress", null, false);
		}

		/// <summary>Writes the project's progress file.</summary>
		public override void Save()
		{
			Data.IncludeExtendedData = true;
			Data.SetXml(Path.Combine(ScrText.Directory, FileName));
			MarkUnmodified();
		}

		/// <summary>Throws away changes not yet written (reads the file again).</summary>
		public override void CancelChanges()
		{
			Data = Load(ScrText);
		}
	}
}

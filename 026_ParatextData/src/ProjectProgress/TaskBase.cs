using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using PtxUtils;

namespace Paratext.Data.ProjectProgress
{
	/// <summary>A task or check of a stage of a progress plan: its names in several languages and who it is assigned to
	/// in each book.</summary>
	public abstract class TaskBase
	{
		protected TaskBase(Enum<TaskType> type, string id, string name, string languageId)
		{
			Type = type;
			Id = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString("N") : id;
			if (!string.IsNullOrEmpty(name))
				Names[languageId ?? "en"] = name;
		}

		public string Id { get; set; }
		public Enum<TaskType> Type { get; set; }
		/// <summary>Names by language id.</summary>
		public SerializableStringDictionary Names { get; set; } = new SerializableStringDictionary();
		public SerializableStringDictionary Descriptions { get; set; } = new SerializableStringDictionary();
		public string BestName => ProjectProgressUtils.GetBestString(Names);
		public string BestDescription => ProjectProgressUtils.GetBestString(Descriptions);
		/// <summary>True for a kind of task this version of the program does not know.</summary>
		public bool IsUnrecognized => !Enum<TaskType>.IsKnownValue(Type);
		/// <summary>The stage the task is in.</summary>
		public Stage Stage { get; internal set; }

		/// <summary>Assignments of the task, by book.</summary>
		public List<BookAssignments> BookAssignments { get; } = new List<BookAssignments>();

		/// <summary>True when someone is assigned to the task in some book.</summary>
		public bool HasAssignments => BookAssignments.Any(b => b.ChapterAssignments.Count > 0);

		public BookAssignments GetBookAssignments(int bookNum)
		{
			return BookAssignments.FirstOrDefault(a => a.BookNum == bookNum);
		}

		public BookAssignments GetBookAssignments(BookPriority portion)
		{
			return GetBookAssignments(portion.BookNum);
		}

		public BookAssignments GetOrCreateBookAssignments(int bookNum)
		{
			BookAssignments assignments = GetBookAssignments(bookNum);
			if (assignments == null)
				BookAssignments.Add(assignments = new BookAssignments(bookNum));
			return assignments;
		}

		/// <summary>The chapters of the portion the user is assigned (null when the user has none of them).</summary>
		/// <param name="createIfMissing">true to give the user the whole portion when nobody is assigned to it</param>
		public ChapterAssignment GetChapterAssignment(BookPriority portion, string userName, int numChapters, bool createIfMissing = false)
		{
			BookAssignments book = GetBookAssignments(portion.BookNum);
			var portionChapters = portion.GetChapterList(numChapters);
			var chapters = book?.ChapterAssignments.Where(a => a.ParatextUser == userName)
				.SelectMany(a => a.Chapters.Count == 0 ? portionChapters : a.Chapters.Intersect(portionChapters)).ToList();
			if (chapters != null && chapters.Count > 0)
				return new ChapterAssignment(userName, chapters);
			if (createIfMissing && (book == null || book.ChapterAssignments.Count == 0))
				return new ChapterAssignment(userName, portionChapters);
			return null;
		}

		public ChapterAssignment GetChapterAssignment(int bookNum, string userName, int numChapters, bool createIfMissing = false)
		{
			return GetChapterAssignment(new BookPriority(bookNum), userName, numChapters, createIfMissing);
		}

		public void RemoveChapterAssignment(int bookNum, string userName)
		{
			GetBookAssignments(bookNum)?.ChapterAssignments.RemoveAll(a => a.ParatextUser == userName);
		}

		/// <summary>Takes the chapters of the portion from the user's assignment.</summary>
		public void RemoveChapterAssignment(BookPriority portion, string userName)
		{
			UpdateChaptersInPortion(portion, userName, new List<int>());
		}

		/// <summary>Makes the user's chapters within the portion these (keeping those outside it).</summary>
		public void UpdateChaptersInPortion(BookPriority portion, string userName, List<int> chapters)
		{
			BookAssignments book = GetOrCreateBookAssignments(portion.BookNum);
			ChapterAssignment assignment = book.ChapterAssignments.FirstOrDefault(a => a.ParatextUser == userName);
			var kept = assignment == null || portion.IsWholeBook ? new List<int>()
				: assignment.Chapters.Where(c => !portion.IsChapterSelected(c)).ToList();
			book.ChapterAssignments.RemoveAll(a => a.ParatextUser == userName);
			if (kept.Count > 0 || chapters.Count > 0)
				book.ChapterAssignments.Add(new ChapterAssignment(userName, kept.Concat(chapters)));
		}

		/// <summary>
		/// Gives the book the assignments of another book: each user gets the chapters of the destination they have in
		/// the source (all destChapters when the source assigns the whole book). When isEmpty the destination's
		/// assignments are replaced, otherwise the chapters are added to them.
		/// </summary>
		public void CopyAssignments(int sourceBookNum, int destBookNum, SIL.Scripture.ScrVers versification, bool isEmpty, List<int> destChapters)
		{
			BookAssignments source = GetBookAssignments(sourceBookNum);
			if (source == null)
				return;
			BookAssignments dest = GetOrCreateBookAssignments(destBookNum);
			if (isEmpty)
				dest.ChapterAssignments.Clear();
			int lastChapter = versification.GetLastChapter(destBookNum);
			foreach (ChapterAssignment assignment in source.ChapterAssignments.ToList())
			{
				IEnumerable<int> chapters = (assignment.Chapters.Count == 0 ? destChapters : assignment.Chapters.Intersect(destChapters))
					.Where(c => c <= lastChapter);
				dest.UpdateOrCreateAssignment(assignment.ParatextUser, chapters);
			}
		}

		public override string ToString()
		{
			return BestName;
		}
	}

	/// <summary>A task the team marks complete: for the whole project, by book or by chapter.</summary>
	public class Task : TaskBase
	{
		/// <summary>Key of the completion of the whole project.</summary>
		private const string projectKey = "";

		private readonly Dictionary<string, TaskCompletion> completions = new Dictionary<string, TaskCompletion>();

		public Task(Enum<TaskType> type, string id, string name, string languageId) : base(type, id, name, languageId)
		{
			Availability = AvailabilityType.WhenStageIsComplete;
		}

		public Enum<AvailabilityType> Availability { get; set; }
		/// <summary>Stage that must be complete first (for tasks available when a stage is complete).</summary>
		public string PrerequisiteStageId { get; set; }
		/// <summary>Whether the first task of the stage waits for the previous stage (set by the plan's author).</summary>
		public bool DependsOnPreviousStage { get; set; }
		public bool FirstTaskManuallySet { get; set; }
		/// <summary>Verses a day the task is planned to take, by difficulty of the book.</summary>
		public double EasiestBooksVPD { get; set; }
		public double EasyBooksVPD { get; set; }
		public double ModerateBooksVPD { get; set; }
		public double DifficultBooksVPD { get; set; }
		/// <summary>Verses a day the task is planned to take in a book of the difficulty.</summary>
		public double GetVersesPerDay(BookDifficultyLevel level)
		{
			switch (level)
			{
				case BookDifficultyLevel.Easiest: return EasiestBooksVPD;
				case BookDifficultyLevel.Easy: return EasyBooksVPD;
				case BookDifficultyLevel.Difficult: return DifficultBooksVPD;
				default: return ModerateBooksVPD;
			}
		}

		/// <summary>What the task needs to edit.</summary>
		public List<EditingRequiredItem> EditingRequiredList { get; } = new List<EditingRequiredItem>();

		/// <summary>True when the task is complete for every chapter of the book.</summary>
		public bool IsCompleteForAllChapters(int bookNum, int numChapters)
		{
			return GetCompleteStatus(bookNum, numChapters) == TaskCompleteStatus.Complete;
		}

		/// <summary>Completions recorded (key "" for the project, "BBB" for a book, "BBB:C" for a chapter).</summary>
		public IDictionary<string, TaskCompletion> TaskStatus => completions;

		private static string Key(int bookNum, int chapterNum = 0)
		{
			return chapterNum > 0 ? bookNum + ":" + chapterNum : bookNum.ToString();
		}

		private string KeyFor(int bookNum, int chapterNum)
		{
			if (Type == TaskType.ManualByProject)
				return projectKey;
			return Type == TaskType.ManualByBook ? Key(bookNum) : Key(bookNum, chapterNum);
		}

		#region Completion
		public void SetCompleteStatus(bool complete, string userName = null)
		{
			SetCompletion(projectKey, complete, userName, default(DateTimeOffset));
		}

		public void SetCompleteStatus(int bookNum, bool complete, string userName = null)
		{
			SetCompletion(Key(bookNum), complete, userName, default(DateTimeOffset));
		}

		public void SetCompleteStatus(int bookNum, int chapterNum, bool complete, string userName = null, DateTimeOffset date = default(DateTimeOffset))
		{
			SetCompletion(KeyFor(bookNum, chapterNum), complete, userName, date);
		}

		private void SetCompletion(string key, bool complete, string userName, DateTimeOffset date)
		{
			if (complete)
				completions[key] = new TaskCompletion(userName ?? "", date == default(DateTimeOffset) ? DateTimeOffset.Now : date);
			else
				completions.Remove(key);
		}

		public bool IsComplete(int bookNum, int chapterNum)
		{
			return completions.ContainsKey(KeyFor(bookNum, chapterNum));
		}

		public bool IsComplete(int bookNum)
		{
			return completions.ContainsKey(Type == TaskType.ManualByProject ? projectKey : Key(bookNum));
		}

		/// <summary>Who marked the book (or the project) complete and when.</summary>
		public void GetStatus(int bookNum, out string userName, out DateTimeOffset date, out bool complete)
		{
			GetStatus(Type == TaskType.ManualByProject ? projectKey : Key(bookNum), out userName, out date, out complete);
		}

		/// <summary>Who marked the chapter complete and when.</summary>
		public void GetStatus(int bookNum, int chapterNum, out string userName, out DateTimeOffset date, out bool complete)
		{
			GetStatus(KeyFor(bookNum, chapterNum), out userName, out date, out complete);
		}

		private void GetStatus(string key, out string userName, out DateTimeOffset date, out bool complete)
		{
			TaskCompletion completion;
			complete = completions.TryGetValue(key, out completion);
			userName = completion?.UserName;
			date = completion?.Date ?? default(DateTimeOffset);
		}

		/// <summary>How much of the book's chapters is complete.</summary>
		public TaskCompleteStatus GetCompleteStatus(int bookNum, int numChapters)
		{
			int done = GetCompletedChapters(bookNum, numChapters).Count();
			return done == 0 ? TaskCompleteStatus.Incomplete : done == numChapters ? TaskCompleteStatus.Complete : TaskCompleteStatus.Partial;
		}

		/// <summary>Complete chapters of the book (of the assignment's chapters when one is given).</summary>
		public IEnumerable<int> GetCompletedChapters(int bookNum, int numChapters, ChapterAssignment assignment = null)
		{
			return GetCompletedChapters(new BookPriority(bookNum), numChapters, assignment);
		}

		public IEnumerable<int> GetCompletedChapters(BookPriority portion, int numChapters, ChapterAssignment assignment = null)
		{
			return portion.GetChapterList(numChapters)
				.Where(c => assignment == null || assignment.Chapters.Count == 0 || assignment.Chapters.Contains(c))
				.Where(c => IsComplete(portion.BookNum, c)).ToList();
		}

		/// <summary>First chapter of the portion, within the assignment and the chapters available, not yet complete
		/// (-1 when there is none).</summary>
		public int FindNextChapterToComplete(BookPriority portion, int numChapters, ChapterAssignment assignment,
			ChapterAssignment available = null)
		{
			foreach (int chapter in portion.GetChapterList(numChapters))
			{
				if (assignment != null && assignment.Chapters.Count > 0 && !assignment.Chapters.Contains(chapter))
					continue;
				if (available != null && available.Chapters.Count > 0 && !available.Chapters.Contains(chapter))
					continue;
				if (!IsComplete(portion.BookNum, chapter))
					return chapter;
			}
			return -1;
		}

		/// <summary>Marks complete the next chapter FindNextChapterToComplete gives.</summary>
		/// <returns>the chapter marked complete, -1 when there is none</returns>
		public int SetNextChapterComplete(int bookNum, int numChapters, ChapterAssignment assignment, ChapterAssignment available = null)
		{
			int chapter = FindNextChapterToComplete(new BookPriority(bookNum), numChapters, assignment, available);
			if (chapter > 0)
				SetCompleteStatus(bookNum, chapter, true);
			return chapter;
		}

		/// <summary>Clears the completion of the last complete chapter of the book (within the assignment).</summary>
		/// <returns>the chapter cleared, 0 when none was complete</returns>
		public int ClearLastCompletedChapter(int bookNum, int numChapters, ChapterAssignment assignment = null)
		{
			return ClearLastCompletedChapter(new BookPriority(bookNum), numChapters, assignment);
		}

		public int ClearLastCompletedChapter(BookPriority portion, int numChapters, ChapterAssignment assignment = null)
		{
			int last = GetCompletedChapters(portion, numChapters, assignment).DefaultIfEmpty(0).Max();
			if (last > 0)
				SetCompleteStatus(portion.BookNum, last, false);
			return last;
		}
		#endregion
	}

	/// <summary>Who marked (part of) a task complete, and when.</summary>
	public class TaskCompletion
	{
		public TaskCompletion(string userName, DateTimeOffset date)
		{
			UserName = userName;
			Date = date;
		}

		public string UserName { get; }
		public DateTimeOffset Date { get; }
	}

	/// <summary>A check the program runs for a stage (e.g. basic checks, notes assigned to the user).</summary>
	public class Check : TaskBase
	{
		public Check(Enum<TaskType> type, string id, string name, string languageId) : base(type, id, name, languageId)
		{
		}

		/// <summary>What the check looks at: for note checks the tag, for notes of another project "project|tag".</summary>
		public string Details { get; set; }
		/// <summary>For basic checks, which check.</summary>
		public Enum<Checking.CheckType> BasicCheckType { get; set; }
		/// <summary>Books the check is put off for, by book number.</summary>
		public Dictionary<int, PostponedBook> PostponedBooks { get; } = new Dictionary<int, PostponedBook>();

		/// <summary>Key of the check in the project's check settings.</summary>
		public string CheckMarkSettingsKey => Type.InternalValue + (string.IsNullOrEmpty(BasicCheckType.InternalValue) ? "" : "." + BasicCheckType.InternalValue);

		/// <summary>True when the check is of the kind (a task type name) and looks at details (for basic checks, the
		/// check's name).</summary>
		public bool IsMatch(string selector, string details)
		{
			if (Type.InternalValue != selector)
				return false;
			return Type == TaskType.BasicCheck ? BasicCheckType.InternalValue == details : (Details ?? "") == (details ?? "");
		}

		/// <summary>The permission the users who resolve the check's issues hold (null when issues are not
		/// assigned by permission).</summary>
		private Enum<Users.PermissionType>? Permission
		{
			get
			{
				if (Type == TaskType.SpellCheckUnknown || Type == TaskType.SpellCheckIncorrect)
					return Users.PermissionType.Spellings;
				if (Type == TaskType.BiblicalTermRenderings)
					return Users.PermissionType.Renderings;
				if (Type == TaskType.PassageCheck)
					return Users.PermissionType.Passages;
				return null;
			}
		}

		/// <summary>The project's users who may resolve the check's issues.</summary>
		public IEnumerable<string> GetUsersWithPermission(ScrText scrText)
		{
			Enum<Users.PermissionType>? permission = Permission;
			return permission == null ? Enumerable.Empty<string>()
				: scrText.Permissions.Users.Select(u => u.UserName).Where(u => scrText.Permissions.CanEdit(permission.Value, u)).ToList();
		}

		public bool UserHasPermission(ScrText scrText, string userName)
		{
			return GetUsersWithPermission(scrText).Contains(userName);
		}

		/// <summary>The description of a kind of check (with its details) where the plan gives none.</summary>
		public static string GetDescriptionForType(Enum<TaskType> type, string details, ScrText scrText)
		{
			var check = new Check(type, null, null, null) { Details = details };
			return check.GetDescription(scrText);
		}

		/// <summary>The description of the interlinear glosses check; linkFormat ("...{0}...") shows the project whose
		/// glosses are checked (details names it).</summary>
		public string GetInterlinearGlossesCheckDescription(string details, string linkFormat)
		{
			string project = string.IsNullOrEmpty(details) ? Localizer.Str("Check_1", "(choose project)") : details;
			return string.Format(Localizer.Str("Check_2", "Interlinear glosses approved in {0}"), string.Format(linkFormat, project));
		}

		public string GetDescription(ScrText scrText = null)
		{
			string description = BestDescription;
			return string.IsNullOrEmpty(description) ? Localizer.Str(Type.InternalValue) : description;
		}
	}
}

using PtxUtils;

namespace Paratext.Data.ProjectProgress
{
	/// <summary>Kinds of tasks and checks of a progress plan (held by name in the plan files).</summary>
	public sealed class TaskType : EnumType
	{
		public static readonly Enum<TaskType> ManualByProject = new Enum<TaskType>("ManualByProject");
		public static readonly Enum<TaskType> ManualByBook = new Enum<TaskType>("ManualByBook");
		public static readonly Enum<TaskType> ManualByChapter = new Enum<TaskType>("ManualByChapter");
		public static readonly Enum<TaskType> BasicCheck = new Enum<TaskType>("BasicCheck");
		public static readonly Enum<TaskType> NoteCheck = new Enum<TaskType>("NoteCheck");
		public static readonly Enum<TaskType> NotesAssignedToMeCheck = new Enum<TaskType>("NotesAssignedToMeCheck");
		public static readonly Enum<TaskType> SpellingNoteCheck = new Enum<TaskType>("SpellingNoteCheck");
		public static readonly Enum<TaskType> RenderingNoteCheck = new Enum<TaskType>("RenderingNoteCheck");
		public static readonly Enum<TaskType> DerivedProjectNoteCheck = new Enum<TaskType>("DerivedProjectNoteCheck");
		public static readonly Enum<TaskType> SpellCheckUnknown = new Enum<TaskType>("SpellCheckUnknown");
		public static readonly Enum<TaskType> SpellCheckIncorrect = new Enum<TaskType>("SpellCheckIncorrect");
		public static readonly Enum<TaskType> BiblicalTermRenderings = new Enum<TaskType>("BiblicalTermRenderings");
		public static readonly Enum<TaskType> InterlinearGlosses = new Enum<TaskType>("InterlinearGlosses");
		public static readonly Enum<TaskType> PassageCheck = new Enum<TaskType>("PassageCheck");
		public static readonly Enum<TaskType> BackTranslationStatus = new Enum<TaskType>("BackTranslationStatus");
		public static readonly Enum<TaskType> BackTranslationChapterVerse = new Enum<TaskType>("BackTranslationChapterVerse");
		public static readonly Enum<TaskType> DerivedStatus = new Enum<TaskType>("DerivedStatus");
	}

	/// <summary>What the kinds of tasks imply.</summary>
	public static class TaskTypeExtensions
	{
		/// <summary>True for tasks and checks assigned (and done) chapter by chapter; false for those done for a whole
		/// book or the whole project.</summary>
		public static bool AssignedByChapters(this Enum<TaskType> type)
		{
			return type != TaskType.ManualByProject && type != TaskType.ManualByBook;
		}

		/// <summary>True for kinds of tasks and checks that are assigned to users in the plan: all but the check of the
		/// notes assigned to the user, which the notes themselves assign.</summary>
		public static bool CanBeAssigned(this Enum<TaskType> type)
		{
			return type != TaskType.NotesAssignedToMeCheck;
		}

		/// <summary>True for tasks the team marks complete (not checks the program runs).</summary>
		public static bool IsManual(this Enum<TaskType> type)
		{
			return type == TaskType.ManualByProject || type == TaskType.ManualByBook || type == TaskType.ManualByChapter;
		}

		/// <summary>True for checks whose issues are resolved by the users holding a permission (spelling, renderings,
		/// parallel passages).</summary>
		public static bool UsersAssignedByPermission(this Enum<TaskType> type)
		{
			return type == TaskType.SpellCheckUnknown || type == TaskType.SpellCheckIncorrect ||
				type == TaskType.BiblicalTermRenderings || type == TaskType.PassageCheck;
		}

		/// <summary>True for checks whose issues name the user they are assigned to (notes).</summary>
		public static bool UsersAssignedInData(this Enum<TaskType> type)
		{
			return type == TaskType.NoteCheck || type == TaskType.NotesAssignedToMeCheck || type == TaskType.SpellingNoteCheck ||
				type == TaskType.RenderingNoteCheck || type == TaskType.DerivedProjectNoteCheck;
		}

		/// <summary>True when a task can be started as soon as the project or book is.</summary>
		public static bool CanStartImmediately(this Enum<AvailabilityType> availability)
		{
			return availability == AvailabilityType.WhenProjectStarts || availability == AvailabilityType.WhenBookStarts;
		}

		/// <summary>True when a task waits for a stage to be complete.</summary>
		public static bool DependsOnStage(this Enum<AvailabilityType> availability)
		{
			return availability == AvailabilityType.WhenStageIsComplete || availability == AvailabilityType.WhenStageIsCompleteByChapter;
		}
	}

	/// <summary>When a task can be started.</summary>
	public sealed class AvailabilityType : EnumType
	{
		public static readonly Enum<AvailabilityType> WhenProjectStarts = new Enum<AvailabilityType>("WhenProjectStarts");
		public static readonly Enum<AvailabilityType> WhenBookStarts = new Enum<AvailabilityType>("WhenBookStarts");
		public static readonly Enum<AvailabilityType> WhenStageIsComplete = new Enum<AvailabilityType>("WhenStageIsComplete");
		public static readonly Enum<AvailabilityType> WhenStageIsCompleteByChapter = new Enum<AvailabilityType>("WhenStageIsCompleteByChapter");
		public static readonly Enum<AvailabilityType> AfterPreviousTaskForBook = new Enum<AvailabilityType>("AfterPreviousTaskForBook");
		public static readonly Enum<AvailabilityType> AfterPreviousTaskForChapter = new Enum<AvailabilityType>("AfterPreviousTaskForChapter");
	}

	/// <summary>What a project's plan is based on.</summary>
	public sealed class BasePlanType : EnumType
	{
		public static readonly Enum<BasePlanType> None = new Enum<BasePlanType>("None");
		public static readonly Enum<BasePlanType> StandardPlan = new Enum<BasePlanType>("StandardPlan");
		public static readonly Enum<BasePlanType> ProjectPlan = new Enum<BasePlanType>("ProjectPlan");
	}

	/// <summary>How much of a task is done.</summary>
	public enum TaskCompleteStatus
	{
		Incomplete,
		Partial,
		Complete
	}

	/// <summary>How hard a book is to translate (the plan's verses per day differ by it).</summary>
	public enum BookDifficultyLevel
	{
		Easiest,
		Easy,
		Moderate,
		Difficult
	}

	/// <summary>What a task needs to be able to edit (held by name in the plan files).</summary>
	public sealed class EditingRequiredType : EnumType
	{
		public static readonly Enum<EditingRequiredType> None = new Enum<EditingRequiredType>("None");
		public static readonly Enum<EditingRequiredType> ScriptureText = new Enum<EditingRequiredType>("ScriptureText");
		public static readonly Enum<EditingRequiredType> BackTranslation = new Enum<EditingRequiredType>("BackTranslation");
	}

	/// <summary>What a task needs to edit, and in which project (by name).</summary>
	public class EditingRequiredItem
	{
		public EditingRequiredItem(Enum<EditingRequiredType> type, string project)
		{
			Type = type;
			Project = project;
		}

		public Enum<EditingRequiredType> Type { get; }
		public string Project { get; set; }
	}

	/// <summary>A check put off for a book until a later stage, and why.</summary>
	public class PostponedBook
	{
		public PostponedBook(int bookNum, string stageId, string reason)
		{
			BookNum = bookNum;
			StageId = stageId;
			Reason = reason;
		}

		public int BookNum { get; }
		/// <summary>The stage the check is done at for the book instead.</summary>
		public string StageId { get; }
		public string Reason { get; }
	}
}

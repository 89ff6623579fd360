/*
 * Holds a project progress plan in memory and converts it to and from one XML tree. ToXml writes a
 * ProgressPlan element holding Difficulty and Stage elements, FromXml rebuilds the object, and the
 * private Read and ToXml helpers handle stages, tasks and checks. File access, both clone methods
 * and StageXml all go through that same pair, so a field added to one side must be added to the
 * other or it is lost on save and on copy. IncludeExtendedData is read only while writing: when
 * false, target dates, assignments and completions are left out, while reading takes whatever
 * elements are present.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Data.ProjectProgress
{
	/// <summary>
	/// A progress plan with the progress of a project on it: the stages and their tasks and checks, who is assigned to
	/// what, and what is complete. Kept as XML (a ProgressPlan element of Stage elements) in the project's
	/// "ProjectProgress.xml", or in a plan file.
	/// </summary>
	public class ProjectProgressData
	{
		public string PlanId { get; set; }
		/// <summary>
		/// This is also the value FromXml falls back to when PlanVersion is missing or is not a
		/// valid version string.
		/// </summary>
		public Version PlanVersion { get; set; } = new Version(1, 0);
		/// <summary>Version of the program's plan format the data was written by.</summary>
		public int VersionId { get; set; }
		public Enum<BasePlanType> BasePlanType { get; set; } = ProjectProgress.BasePlanType.None;
		public string BasePlanId { get; set; }
		public string BasePlanName { get; set; }
		public bool BasePlanModified { get; set; }
		public bool BasePlanTaskMovedStage { get; set; }
		/// <summary>True to write the assignments and completions too (a plan file for others has only the plan).</summary>
		public bool IncludeExtendedData { get; set; } = true;
		public BookSet PlannedBooks { get; set; } = new BookSet();
		public List<Stage> Stages { get; } = new List<Stage>();
		public int StageCount => Stages.Count;
		/// <summary>Books of the plan by how hard they are to translate.</summary>
		public Dictionary<BookDifficultyLevel, BookSet> BooksAtDifficulty { get; } = new Dictionary<BookDifficultyLevel, BookSet>();

		/// <summary>The data version a project needs to use the plan: tasks waiting for a stage chapter by chapter, or
		/// first tasks waiting for the previous stage, need newer versions.</summary>
		public int GetMinimumRequiredVersion()
		{
			// The DependsOnPreviousStage test comes first, so a plan with both kinds of task gets
			// that version. A plan with neither needs no particular version and yields 0.
			List<Task> tasks = Stages.SelectMany(s => s.Tasks).ToList();
			if (tasks.Any(t => t.DependsOnPreviousStage))
				return ParatextInfo.MinParatextVersionSupportingFirstTaskDependingOnPreviousStage;
			if (tasks.Any(t => t.Availability == AvailabilityType.WhenStageIsCompleteByChapter))
				return ParatextInfo.MinParatextVersionSupportingStageByChapter;
			return 0;
		}

		#region Files
		/// <summary>Writes the data to the file.</summary>
		public void SetXml(string path)
		{
			// GetFullPath makes a bare file name resolve to the current directory instead of an
			// empty directory name, so the folder can be created before saving.
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			ToXml().Save(path);
		}

		/// <summary>Reads data written by SetXml.</summary>
		public static ProjectProgressData GetXml(string path)
		{
			return FromXml(XElement.Load(path));
		}

		/// <summary>Reads a backup copy of a project's progress file.</summary>
		public static ProjectProgressData ReadBackupFile(string path)
		{
			return GetXml(path);
		}

		/// <summary>
		/// Points the back translation checks (which a base plan brings without knowing the project) at a back
		/// translation of the project: a check whose Details ("name|id") name none of them gets the first there is.
		/// </summary>
		public void CheckBackTranslationChecks(ScrText scrText)
		{
			// Every project of any kind that says it is a back translation of this one counts, and
			// the collection's order decides which one is first.
			List<ScrText> backTranslations = ScrTextCollection.ScrTexts(IncludeProjects.Everything)
				.Where(scr => scr.Settings.TranslationInfo.IsBackTranslationFor(scrText)).ToList();
			// With no back translation, every check keeps its Details unchanged.
			if (backTranslations.Count == 0)
				return;
			foreach (Check check in Stages.SelectMany(st => st.Checks.Concat(st.OptionalChecks))
				.Where(c => c.Type == TaskType.BackTranslationChapterVerse || c.Type == TaskType.BackTranslationStatus))
			{
				// A check already naming one of them is left alone. Otherwise, with a first back
				// translation named XYZ, Details becomes "XYZ|" followed by its Guid.
				if (!backTranslations.Any(bt => check.Details == bt.Name + "|" + bt.Guid))
					check.Details = backTranslations[0].Name + "|" + backTranslations[0].Guid;
			}
		}

		/// <summary>A full copy of the data (assignments and completions included).</summary>
		public static ProjectProgressData CloneAllData(ProjectProgressData data)
		{
			// The flag is switched on only for the one ToXml call and then put back, so the source
			// object looks unchanged afterwards.
			bool include = data.IncludeExtendedData;
			data.IncludeExtendedData = true;
			ProjectProgressData clone = FromXml(data.ToXml());
			data.IncludeExtendedData = include;
			return clone;
		}

		/// <summary>A copy of the plan (with the assignments and completions only if IncludeExtendedData).</summary>
		public ProjectProgressData Clone()
		{
			// The copy is made by writing and reading XML, so it shares no lists with this object.
			// The copy's own IncludeExtendedData is true, because FromXml builds a new object with
			// the default.
			return FromXml(ToXml());
		}

		public XElement ToXml()
		{
			// Attr gives null for a null value and XElement skips null content, so missing strings
			// leave no attribute. VersionId and the two flags are always written, and book sets
			// are written as ids joined by single spaces.
			return new XElement("ProgressPlan",
				Attr("PlanId", PlanId), Attr("PlanVersion", PlanVersion?.ToString()), new XAttribute("VersionId", VersionId),
				Attr("BasePlanType", BasePlanType.InternalValue), Attr("BasePlanId", BasePlanId), Attr("BasePlanName", BasePlanName),
				new XAttribute("BasePlanModified", BasePlanModified), new XAttribute("BasePlanTaskMovedStage", BasePlanTaskMovedStage),
				new XAttribute("PlannedBooks", string.Join(" ", PlannedBooks.SelectedBookIds)),
				BooksAtDifficulty.Select(d => new XElement("Difficulty", new XAttribute("Level", d.Key),
					new XAttribute("Books", string.Join(" ", d.Value.SelectedBookIds)))),
				Stages.Select(StageToXml));
		}

		public static ProjectProgressData FromXml(XElement root)
		{
			// Each attribute has a fallback: an invalid or missing PlanVersion gives 1.0,
			// VersionId gives 0, BasePlanType gives None and the flags give false. Books are split
			// on spaces with empty entries dropped, so a missing or empty attribute gives an empty
			// set.
			var data = new ProjectProgressData
			{
				PlanId = (string)root.Attribute("PlanId"),
				PlanVersion = Version.TryParse((string)root.Attribute("PlanVersion"), out Version version) ? version : new Version(1, 0),
				VersionId = int.TryParse((string)root.Attribute("VersionId"), out int versionId) ? versionId : 0,
				BasePlanType = new Enum<BasePlanType>((string)root.Attribute("BasePlanType") ?? ProjectProgress.BasePlanType.None.InternalValue),
				BasePlanId = (string)root.Attribute("BasePlanId"),
				BasePlanName = (string)root.Attribute("BasePlanName"),
				BasePlanModified = (bool?)root.Attribute("BasePlanModified") ?? false,
				BasePlanTaskMovedStage = (bool?)root.Attribute("BasePlanTaskMovedStage") ?? false,
				PlannedBooks = new BookSet(((string)root.Attribute("PlannedBooks") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
			};
			BookDifficultyLevel level;
			foreach (XElement difficulty in root.Elements("Difficulty"))
			{
				// A Level that does not parse as a BookDifficultyLevel is skipped, and a level
				// that occurs twice keeps the last list.
				if (Enum.TryParse((string)difficulty.Attribute("Level"), out level))
					data.BooksAtDifficulty[level] = new BookSet(((string)difficulty.Attribute("Books") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
			}
			foreach (XElement stageElem in root.Elements("Stage"))
				data.Stages.Add(ReadStage(stageElem));
			return data;
		}

		internal static Stage ReadStage(XElement stageElem)
		{
			// Tasks are read before checks, and optional checks go straight into OptionalChecks
			// rather than through AddTask.
			var stage = new Stage((string)stageElem.Attribute("Id"));
			ReadStrings(stageElem, "Name", stage.Names);
			ReadStrings(stageElem, "Description", stage.Descriptions);
			foreach (XElement taskElem in stageElem.Elements("Task"))
				stage.AddTask(ReadTask(taskElem));
			foreach (XElement checkElem in stageElem.Elements("Check"))
				stage.AddTask(ReadCheck(checkElem));
			foreach (XElement checkElem in stageElem.Elements("OptionalCheck"))
				stage.OptionalChecks.Add(ReadCheck(checkElem));
			// Book is required, because the int conversion of a missing attribute throws. Dates
			// are written in the round-trip "o" format with the invariant culture and are parsed
			// back the same way.
			foreach (XElement target in stageElem.Elements("TargetDate"))
				stage.SetTargetDate((int)target.Attribute("Book"), DateTimeOffset.Parse(target.Value, CultureInfo.InvariantCulture));
			foreach (XElement bookElem in stageElem.Elements("BookStatus"))
			{
				// Chapter status strings are kept in document order.
				var status = new StageBookStatus((int)bookElem.Attribute("Book"));
				status.ChapterStatus.AddRange(bookElem.Elements("Chapter").Select(c => c.Value));
				stage.StageBookStatus.Add(status);
			}
			return stage;
		}

		/// <summary>The stage as it is written in a progress file (with all its data).</summary>
		internal static XElement StageXml(Stage stage)
		{
			// A fresh object has IncludeExtendedData true, so the stage comes out with its target
			// dates, assignments and completions.
			return new ProjectProgressData().StageToXml(stage);
		}

		private XElement StageToXml(Stage stage)
		{
			// Optional checks are written by CheckToXml and then renamed so ReadStage can tell
			// them apart. Target dates are the only stage-level data that IncludeExtendedData
			// controls (the null content item is skipped); book status is always written.
			return new XElement("Stage", new XAttribute("Id", stage.Id), Strings("Name", stage.Names), Strings("Description", stage.Descriptions),
				stage.Tasks.Select(TaskToXml), stage.Checks.Select(CheckToXml),
				stage.OptionalChecks.Select(c => { XElement e = CheckToXml(c); e.Name = "OptionalCheck"; return e; }),
				IncludeExtendedData ? stage.TargetDates.Select(d => new XElement("TargetDate", new XAttribute("Book", d.Key),
					d.Value.ToString("o", CultureInfo.InvariantCulture))) : null,
				stage.StageBookStatus.Select(b => new XElement("BookStatus", new XAttribute("Book", b.BookNum),
					b.ChapterStatus.Select(c => new XElement("Chapter", c)))));
		}

		private XElement TaskToXml(Task task)
		{
			// Availability is written as an empty string rather than left out when its value is
			// null. Verses per day go through Number, so they are written with a period whatever
			// the culture, e.g. 2.5 not 2,5.
			var elem = new XElement("Task", TaskBaseContents(task),
				new XAttribute("Availability", task.Availability.InternalValue ?? ""), Attr("PrerequisiteStageId", task.PrerequisiteStageId),
				new XAttribute("DependsOnPreviousStage", task.DependsOnPreviousStage),
				new XAttribute("FirstTaskManuallySet", task.FirstTaskManuallySet),
				new XElement("VersesPerDay", Number("Easiest", task.EasiestBooksVPD), Number("Easy", task.EasyBooksVPD),
					Number("Moderate", task.ModerateBooksVPD), Number("Difficult", task.DifficultBooksVPD)),
				task.EditingRequiredList.Select(e => new XElement("EditingRequired", Attr("Project", e.Project), e.Type.InternalValue)));
			if (IncludeExtendedData)
			{
				// Each completion becomes one Completed element with its key, user and date. The
				// "o" format keeps the offset so the date parses back exactly.
				elem.Add(task.TaskStatus.Select(c => new XElement("Completed", new XAttribute("Key", c.Key),
					new XAttribute("User", c.Value.UserName), new XAttribute("Date", c.Value.Date.ToString("o", CultureInfo.InvariantCulture)))));
			}
			return elem;
		}

		private XElement CheckToXml(Check check)
		{
			// Postponed books are always written, whatever IncludeExtendedData says.
			return new XElement("Check", TaskBaseContents(check), Attr("BasicCheckType", check.BasicCheckType.InternalValue), Attr("Details", check.Details),
				check.PostponedBooks.Values.Select(p => new XElement("Postponed", new XAttribute("Book", p.BookNum),
					Attr("StageId", p.StageId), Attr("Reason", p.Reason))));
		}

		private object[] TaskBaseContents(TaskBase task)
		{
			var contents = new List<object>
			{
				new XAttribute("Id", task.Id), new XAttribute("Type", task.Type.InternalValue ?? ""),
				Strings("Name", task.Names), Strings("Description", task.Descriptions)
			};
			if (IncludeExtendedData)
			{
				// Assignments are held grouped by book but written flat: one Assignment element
				// per chapter assignment, each repeating its book number.
				contents.AddRange(task.BookAssignments.SelectMany(book => book.ChapterAssignments.Select(a => new XElement("Assignment",
					new XAttribute("Book", book.BookNum), new XAttribute("User", a.ParatextUser), new XAttribute("Chapters", a.ChaptersStr)))));
			}
			return contents.ToArray();
		}

		private static Task ReadTask(XElement elem)
		{
			var task = new Task(new Enum<TaskType>((string)elem.Attribute("Type")), (string)elem.Attribute("Id"), null, null)
			{
				Availability = new Enum<AvailabilityType>((string)elem.Attribute("Availability")),
				PrerequisiteStageId = (string)elem.Attribute("PrerequisiteStageId"),
				DependsOnPreviousStage = (bool?)elem.Attribute("DependsOnPreviousStage") ?? false,
				FirstTaskManuallySet = (bool?)elem.Attribute("FirstTaskManuallySet") ?? false
			};
			// Names, descriptions and assignments are filled in from the element after the task is
			// built.
			ReadTaskBase(elem, task);
			XElement vpd = elem.Element("VersesPerDay");
			// Without a VersesPerDay element the task keeps the rates it was created with. With
			// one, each missing rate becomes 0.
			if (vpd != null)
			{
				task.EasiestBooksVPD = (double?)vpd.Attribute("Easiest") ?? 0;
				task.EasyBooksVPD = (double?)vpd.Attribute("Easy") ?? 0;
				task.ModerateBooksVPD = (double?)vpd.Attribute("Moderate") ?? 0;
				task.DifficultBooksVPD = (double?)vpd.Attribute("Difficult") ?? 0;
			}
			foreach (XElement e in elem.Elements("EditingRequired"))
				task.EditingRequiredList.Add(new EditingRequiredItem(new Enum<EditingRequiredType>(e.Value), (string)e.Attribute("Project")));
			// Completions are read whenever present, even from a file written without extended
			// data. A repeated Key keeps the last entry, and a missing Date makes the parse throw.
			foreach (XElement completed in elem.Elements("Completed"))
			{
				task.TaskStatus[(string)completed.Attribute("Key") ?? ""] = new TaskCompletion((string)completed.Attribute("User") ?? "",
					DateTimeOffset.Parse((string)completed.Attribute("Date"), CultureInfo.InvariantCulture));
			}
			return task;
		}

		private static Check ReadCheck(XElement elem)
		{
			var check = new Check(new Enum<TaskType>((string)elem.Attribute("Type")), (string)elem.Attribute("Id"), null, null)
			{
				// A missing BasicCheckType gives the default Enum value rather than one built from
				// null.
				BasicCheckType = (string)elem.Attribute("BasicCheckType") == null ? default(Enum<Checking.CheckType>) : new Enum<Checking.CheckType>((string)elem.Attribute("BasicCheckType")),
				Details = (string)elem.Attribute("Details")
			};
			ReadTaskBase(elem, check);
			foreach (XElement postponed in elem.Elements("Postponed"))
			{
				int book = (int)postponed.Attribute("Book");
				// Entries are keyed by book number, so a book postponed twice keeps the last
				// entry.
				check.PostponedBooks[book] = new PostponedBook(book, (string)postponed.Attribute("StageId"), (string)postponed.Attribute("Reason"));
			}
			return check;
		}

		private static void ReadTaskBase(XElement elem, TaskBase task)
		{
			ReadStrings(elem, "Name", task.Names);
			ReadStrings(elem, "Description", task.Descriptions);
			foreach (XElement assignment in elem.Elements("Assignment"))
			{
				// GetOrCreateBookAssignments merges assignments for the same book that come from
				// separate elements.
				task.GetOrCreateBookAssignments((int)assignment.Attribute("Book")).ChapterAssignments.Add(
					new ChapterAssignment((string)assignment.Attribute("User"), (string)assignment.Attribute("Chapters")));
			}
		}

		private static IEnumerable<XElement> Strings(string name, Dictionary<string, string> strings)
		{
			return strings.Select(s => new XElement(name, new XAttribute("lang", s.Key), s.Value));
		}

		private static void ReadStrings(XElement parent, string name, Dictionary<string, string> strings)
		{
			foreach (XElement elem in parent.Elements(name))
				strings[(string)elem.Attribute("lang") ?? "en"] = elem.Value;
		}

		private static XAttribute Attr(string name, string value)
		{
			// Returning null lets callers pass optional values straight into XElement
			// constructors, which skip null content.
			return value == null ? null : new XAttribute(name, value);
		}

		private static XAttribute Number(string name, double value)
		{
			// Invariant culture keeps the XML independent of the user's number format.
			return new XAttribute(name, value.ToString(CultureInfo.InvariantCulture));
		}
		#endregion
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PtxUtils;
using PtxUtils.UndoRedo;

namespace Paratext.Data.ProjectProgress
{
	/// <summary>A stage of a progress plan: its tasks and the checks that must pass before it is complete.</summary>
	public class Stage : ICloneable, IDeepEquatable<Stage>
	{
		public Stage(string id = null)
		{
			Id = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString("N") : id;
		}

		public string Id { get; set; }
		public SerializableStringDictionary Names { get; set; } = new SerializableStringDictionary();
		public SerializableStringDictionary Descriptions { get; set; } = new SerializableStringDictionary();
		public string BestName => ProjectProgressUtils.GetBestString(Names);
		public string BestDescription => ProjectProgressUtils.GetBestString(Descriptions);

		public List<Task> Tasks { get; } = new List<Task>();
		public List<Check> Checks { get; } = new List<Check>();
		/// <summary>Checks the team may choose to do at this stage.</summary>
		public List<Check> OptionalChecks { get; } = new List<Check>();
		/// <summary>Dates by which the stage is to be complete, by book number.</summary>
		public Dictionary<int, DateTimeOffset> TargetDates { get; } = new Dictionary<int, DateTimeOffset>();

		/// <summary>The date by which the stage is to be complete for the book (null when none is set).</summary>
		public DateTimeOffset? GetTargetDate(int bookNum)
		{
			DateTimeOffset date;
			return TargetDates.TryGetValue(bookNum, out date) ? date : (DateTimeOffset?)null;
		}

		/// <summary>Sets (or with null clears) the date by which the stage is to be complete for the book.</summary>
		public void SetTargetDate(int bookNum, DateTimeOffset? date)
		{
			if (date.HasValue)
				TargetDates[bookNum] = date.Value;
			else
				TargetDates.Remove(bookNum);
		}

		/// <summary>Chapter revision ids of the books at this stage.</summary>
		public List<StageBookStatus> StageBookStatus { get; } = new List<StageBookStatus>();

		/// <summary>Tasks, then checks.</summary>
		public IEnumerable<TaskBase> TasksAndChecks => Tasks.Cast<TaskBase>().Concat(Checks);

		public void AddTask(TaskBase task, int index = -1)
		{
			task.Stage = this;
			var check = task as Check;
			if (check != null)
				Checks.Insert(index < 0 ? Checks.Count : index, check);
			else
				Tasks.Insert(index < 0 ? Tasks.Count : index, (Task)task);
		}

		/// <summary>Adds a task of the kind, named in the language, at the index among the stage's tasks.</summary>
		public Task AddTask(Enum<TaskType> type, string name, string languageId, int index)
		{
			var task = new Task(type, null, name, languageId);
			AddTask(task, index);
			return task;
		}

		/// <summary>Adds a check of the kind (for basic checks details names the check; otherwise it is its
		/// Details), to the optional checks when optional.</summary>
		public Check AddCheck(Enum<TaskType> type, string details, bool optional)
		{
			var check = new Check(type, null, null, null);
			if (type == TaskType.BasicCheck)
				check.BasicCheckType = new Enum<Checking.CheckType>(details);
			else
				check.Details = details;
			check.Stage = this;
			if (optional)
				OptionalChecks.Add(check);
			else
				Checks.Add(check);
			return check;
		}

		/// <summary>How much of the book the stage's tasks done by hand have complete.</summary>
		public TaskCompleteStatus GetManualTasksStatus(int bookNum, int lastChapter)
		{
			List<TaskCompleteStatus> statuses = Tasks.Select(t => t.GetCompleteStatus(bookNum, lastChapter)).ToList();
			if (statuses.All(s => s == TaskCompleteStatus.Complete))
				return TaskCompleteStatus.Complete;
			return statuses.All(s => s == TaskCompleteStatus.Incomplete) ? TaskCompleteStatus.Incomplete : TaskCompleteStatus.Partial;
		}

		/// <summary>The stages the stage's tasks wait for (the stage before it when a task waits for the previous
		/// stage without naming one).</summary>
		public IEnumerable<Stage> GetPrerequisiteStages(ProgressInfo progress)
		{
			int index = progress.GetStageIndex(this);
			return Tasks.Where(t => t.Availability.DependsOnStage())
				.Select(t => t.PrerequisiteStageId == null ? progress.GetStage(index - 1) : progress.GetStage(t.PrerequisiteStageId))
				.Where(s => s != null).Distinct().ToList();
		}

		/// <summary>The first stage a task of this stage waits for that is not complete for the book (null when there
		/// is none).</summary>
		public Stage GetIncompletePrerequisiteStage(int bookNum, ReadOnlyProjectProgressInfo progress)
		{
			return GetPrerequisiteStages(progress).FirstOrDefault(s => !progress.IsCompleteAtStage(progress.GetStageIndex(s), bookNum));
		}

		/// <summary>Index of the task among the stage's tasks (or checks); -1 when it is not in the stage.</summary>
		public int GetTaskIndex(string taskId)
		{
			int index = Tasks.FindIndex(t => t.Id == taskId);
			return index >= 0 ? index : Checks.FindIndex(c => c.Id == taskId);
		}

		public void RemoveTask(TaskBase task)
		{
			if (task is Check)
				Checks.Remove((Check)task);
			else
				Tasks.Remove((Task)task);
		}

		/// <summary>True when every task of the stage is complete for the chapter.</summary>
		public bool IsComplete(int bookNum, int chapterNum)
		{
			return Tasks.All(t => t.IsComplete(bookNum, chapterNum));
		}

		/// <summary>A copy of the stage with copies of its tasks and checks.</summary>
		public object Clone()
		{
			return ProjectProgressData.ReadStage(ProjectProgressData.StageXml(this));
		}

		/// <summary>True when the other stage has the same id, names, tasks, checks, completions and dates.</summary>
		public bool DeepEquals(Stage other)
		{
			return other != null && XNode.DeepEquals(ProjectProgressData.StageXml(this), ProjectProgressData.StageXml(other));
		}

		public override string ToString()
		{
			return BestName;
		}
	}
}

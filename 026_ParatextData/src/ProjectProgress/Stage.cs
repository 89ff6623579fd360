using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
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
		public Dictionary<string, string> Names { get; } = new Dictionary<string, string>();
		public Dictionary<string, string> Descriptions { get; } = new Dictionary<string, string>();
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

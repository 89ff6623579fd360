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

		public ProjectProgressData Data { get; protected set; }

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

		public Stage GetStageFromTaskId(string taskId)
		{
			return Stages.FirstOrDefault(s => s.TasksAndChecks.Any(t => t.Id == taskId));
		}

		public TaskBase GetTask(string taskId)
		{
			return Stages.SelectMany(s => s.TasksAndChecks).FirstOrDefault(t => t.Id == taskId);
		}

		/// <summary>The task before this one in the plan (in its stage or the stages before); null for the first.</summary>
		public Task GetPreviousTask(Task task)
		{
			List<Task> all = Stages.SelectMany(s => s.Tasks).ToList();
			int index = all.IndexOf(task);
			return index > 0 ? all[index - 1] : null;
		}

		/// <summary>True when every task of the stage and the stages before it is complete for the chapter.</summary>
		public bool IsCompleteAtStage(int stageIndex, int bookNum, int chapterNum)
		{
			return Stages.Take(stageIndex + 1).All(s => s.IsComplete(bookNum, chapterNum));
		}

		public Stage AddStage(int index = -1)
		{
			var stage = new Stage();
			Stages.Insert(index < 0 ? Stages.Count : index, stage);
			return stage;
		}

		public void RemoveStage(Stage stage)
		{
			Stages.Remove(stage);
		}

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

	/// <summary>
	/// The plan and progress of a project, to change: kept in the project's "ProjectProgress.xml", written when an
	/// update (see UpdateLock) ends.
	/// </summary>
	public class ProjectProgressInfo : ReadOnlyProjectProgressInfo
	{
		public const string FileName = "ProjectProgress.xml";

		private int updateDepth;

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

		/// <summary>Starts a change of the plan or progress: the project's progress file is locked until the returned
		/// object is disposed, and then written. Updates may nest (the outermost writes).</summary>
		/// <param name="bulkMode">true when many changes are made at once: a nested update then leaves the writing to the
		/// outermost one (otherwise each update writes the file when it ends)</param>
		public IDisposable UpdateLock(bool bulkMode = false)
		{
			WriteLock writeLock = updateDepth == 0
				? WriteLockManager.Default.ObtainLock(WriteScope.ProjectFile(ScrText, FileName), "Progress", null, false)
				: null;
			updateDepth++;
			return new Update(this, writeLock, bulkMode);
		}

		private sealed class Update : IDisposable
		{
			private readonly ProjectProgressInfo owner;
			private readonly WriteLock writeLock;
			private readonly bool bulkMode;
			private bool disposed;

			public Update(ProjectProgressInfo owner, WriteLock writeLock, bool bulkMode)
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
				if (writeLock == null && bulkMode)
					return;
				owner.Save();
				writeLock?.ReleaseAndNotify();
			}
		}

		/// <summary>Writes the project's progress file.</summary>
		public void Save()
		{
			Data.IncludeExtendedData = true;
			Data.SetXml(Path.Combine(ScrText.Directory, FileName));
		}

		/// <summary>Throws away changes not yet written (reads the file again).</summary>
		public void CancelChanges()
		{
			Data = Load(ScrText);
		}
	}
}

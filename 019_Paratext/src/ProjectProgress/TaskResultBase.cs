using System.Collections.Generic;
using Paratext.Data.ProjectProgress;
using SIL.Scripture;

namespace Paratext.ProjectProgress
{
	/// <summary>
	/// What is left to do for a task or check of a progress plan: its description and the references still needing work.
	/// </summary>
	public abstract class TaskResultBase
	{
		// ReSharper disable once InconsistentNaming
		protected readonly List<VerseRef> issueRefs = new List<VerseRef>();

		protected TaskResultBase(TaskBase task)
		{
			Task = task;
		}

		public TaskBase Task { get; }

		/// <summary>The references still needing work.</summary>
		public IReadOnlyList<VerseRef> IssueRefs => issueRefs;

		public abstract string Description { get; }
	}
}

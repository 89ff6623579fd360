// Stand-in for the Windows Background Intelligent Transfer Service (BITS) as the updater uses it:
// the service is not available here, so the manager keeps this process's jobs in memory.
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Net.BITS
{
	/// <summary>
	/// Holds the transfer jobs and tells of every change of their state.
	/// </summary>
	public class Manager
	{
		public Manager()
		{
			Jobs = new JobCollection(this);
		}

		public event EventHandler<JobModificationEventArgs> OnModification;

		public JobCollection Jobs { get; }

		internal void NotifyModification(Job job)
		{
			OnModification?.Invoke(this, new JobModificationEventArgs(job, job.Error));
		}
	}

	public class JobCollection : IEnumerable
	{
		private readonly Manager manager;
		private readonly List<Job> jobs = new List<Job>();

		internal JobCollection(Manager manager)
		{
			this.manager = manager;
		}

		public void Add(Job job)
		{
			lock (jobs)
				jobs.Add(job);
			job.Manager = manager;
		}

		public void Remove(Job job)
		{
			lock (jobs)
				jobs.Remove(job);
		}

		/// <summary>
		/// Rereads the jobs from the service; the jobs here are always the current ones.
		/// </summary>
		public void Update()
		{
		}

		public IEnumerator GetEnumerator()
		{
			lock (jobs)
				return jobs.ToArray().GetEnumerator();
		}
	}

	public class JobModificationEventArgs : EventArgs
	{
		public JobModificationEventArgs(Job job, JobError error)
		{
			Job = job;
			Error = error;
		}

		public Job Job { get; }
		public JobError Error { get; }
	}
}

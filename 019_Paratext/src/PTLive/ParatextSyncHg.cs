using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.Data.Repository.Mergers;
using SIL.IO;

namespace Paratext.PTLive
{
	/// <summary>
	/// ParatextSyncHg calls HG functions.
	/// The SyncWorkingDir class handles working repositories (reading and writing files).
	/// The abstract base class SyncHg and WorkingHG classes provide platform independence at the lower levels
	/// of the architecture.
	/// </summary>
	internal class ParatextSyncHg : SyncHg
	{
		private readonly ScrText scrText;
		private readonly VersionedText vt;

		private string observerName;
		private bool amObserver;

		private readonly SyncLocks syncLocks;
		private WriteLock repositoryLock;
		/// <summary>
		/// Volatile because lock requests from other holders can read this flag from another thread
		/// while it is being set.
		/// </summary>
		private volatile bool allowStealingRepositoryLock;


		private List<string> revisionHistory;

		public ParatextSyncHg(ScrText scrText, SyncLocks syncLocks)
		{
			this.scrText = scrText;
			this.syncLocks = syncLocks;
			// This doesn't get hit in unit testing for PTLive on the Server.
			if (scrText != null)
				vt = VersioningManager.Get(scrText);
		}

		/// <summary>
		/// ParentRev, TipRev and SharedTipRev are cached values and are only refreshed while the
		/// repository lock is held.
		/// </summary>
		public string ParentRev { get; private set; }
		public string TipRev { get; private set; }
		public string SharedTipRev { get; private set; }

		public string InstantaneousTipRev
		{
			get
			{
				using (new EnableHgPipeMode())
					return Hg.Default.GetRevision(vt.Repository, "tip").Id;
			}
		}
		public void Init()
		{
			// An observer's own revisions are left out of the revision history by user name; for
			// non-observers the name is null and nothing is filtered.
			amObserver = !scrText.Permissions.HaveRoleNotObserver;
			observerName = amObserver ? scrText.User.Name : null;

			try
			{
				// Taking the lock as unstealable keeps it from being handed away while the history
				// is built; the finally block then lets go of that even on failure.
				LockRepository(true);
				UpdateRevisionHistory();
			}
			finally
			{
				// Don't keep this lock sticky if we take it here:
				MakeRepositoryLockStealable();
			}
		}

		public void PersistCommitMerge(string message, bool forceCommit)
		{
			AssertRepositoryLocked();
			syncLocks.AssertProjectDataLocked();
			Trace.Assert(scrText.Permissions.HaveRoleNotObserver, "Observers can't commit.");

			using (new EnableHgPipeMode())
			{
				// The old values are saved so lock holders are notified only when a commit or
				// merge actually moved the tip or the parent.
				string oldTipRev = TipRev;
				string oldParentRev = ParentRev;
				try
				{
					if (forceCommit)
						vt.ForceChangesForCommit();
					vt.AddRemoveFiles();
					vt.QuickCommit(message, null, null, false);
					vt.PerformMergesAbridged(null);
				}
				finally
				{
					// Run in finally so listeners and cached revisions are updated even when a
					// commit or merge throws partway through.
					syncLocks.NeedNotify(WriteScope.ProjectData(scrText));
					UpdateCachedRevisions();

					if (oldTipRev != TipRev || oldParentRev != ParentRev)
						repositoryLock.NotifyChange();
				}
			}
		}

		private void UpdateCachedRevisions()
		{
			var oldTipRev = TipRev;
			UpdateTipRev();

			// The parent is re-read only when the tip moved or the parent is not already at the
			// tip, which avoids an extra Mercurial call in the common case.
			if (oldTipRev != TipRev || ParentRev != TipRev)
				UpdateParentRev();
		}

		public byte[] CreateBundle(string baseRev)
		{
			return CreateBundle(baseRev, SharedTipRev);
		}

		public byte[] CreateBundle(string baseRev, string targetRev)
		{
			using (new EnableHgPipeMode())
				return Hg.Default.DestinationBundle(vt.Repository, baseRev, targetRev);
		}

		public void ApplyBundle(byte[] bundle)
		{
			AssertRepositoryLocked();
			syncLocks.AssertProjectDataLocked();
			using (new EnableHgPipeMode())
			{
				// Order matters: pull the bundle, merge any new heads, then update the working
				// copy to the new tip.
				Hg.Default.Pull(vt.Repository, bundle, false);
				vt.PerformMerges(null);
				Hg.Default.Update(vt.Repository, "tip");
			}
			repositoryLock.NotifyChange();
			syncLocks.NeedNotify(WriteScope.ProjectData(scrText));
			UpdateCachedRevisions();
		}

		/// <summary>
		/// Return true if the repository is locked.
		/// This is used when syncing data (and WCF) or starting a session (LAN).
		/// </summary>
		public bool IsRepositoryLocked()
		{
			return repositoryLock?.Active == true;
		}

		/// <summary>
		/// Assert that the repository is locked.
		/// </summary>
		public void AssertRepositoryLocked()
		{
			Trace.Assert(IsRepositoryLocked(),
				"The project repository is not locked (but it should be!).");
		}

		/// <summary>
		/// Obtain the repository lock and update the cached repository revision variables.
		/// It's safe to call this even if the lock is already held.
		/// </summary>
		/// <exception cref="CouldNotLockRepositoryException">If the lock can't be obtained.</exception>
		public void LockRepository(bool unstealable)
		{
			// This may be called by different threads e.g. when syncing
			// KVPs and then files. The last thread to do this wins.
			if (unstealable)
				allowStealingRepositoryLock = false;

			// Already holding the lock returns early, so cached revisions are not refreshed on
			// this path.
			if (IsRepositoryLocked())
				return;

			repositoryLock = WriteLockManager.Default.ObtainLock(
				WriteScope.ProjectRepository(scrText), "PTLive(H)",
				repositoryLock_LockRequested, false);

			if (repositoryLock == null)
				throw new CouldNotLockRepositoryException();

			UpdateCachedRevisions();
		}

		public void MakeRepositoryLockStealable()
		{
			allowStealingRepositoryLock = true;
		}

		public void AbandonRepositoryLock()
		{
			repositoryLock?.Release();
			repositoryLock = null;
		}

		private void UpdateTipRev()
		{
			AssertRepositoryLocked();
			using (new EnableHgPipeMode())
			{
				var tipRevision = Hg.Default.GetRevision(vt.Repository, "tip");
				TipRev = tipRevision.Id;
				// SharedTipRev is found through FindSharedRevision, which passes over an
				// observer's own commits.
				SharedTipRev = FindSharedRevision(tipRevision).Id;
			}
		}

		private void UpdateParentRev()
		{
			AssertRepositoryLocked();
			using (new EnableHgPipeMode())
			{
				var parRevision = Hg.Default.GetParents(vt.Repository)[0];
				ParentRev = parRevision.Id;
			}
		}

		public void NotifyRepository()
		{
			repositoryLock.NotifyChange();
		}

		public List<string> GetHistoricalRevisionsIds()
		{
			AssertRepositoryLocked();
			UpdateRevisionHistory();
            // Only the newest 250 entries are used. Above 51, the list becomes the first 25, plus
            // 25 evenly spaced samples, plus the oldest revision overall. Example: for 250
            // entries, i=25 gives index round(24 + 225) = 249, the last trimmed entry.
            List<string> trimmedRevisionsHistory = revisionHistory.Take(250).ToList();
			// Avoid choking on HTTPS file transfers when there's a lot of
			// revision history.
			if (trimmedRevisionsHistory.Count > 51)
			{
				// hg log #interval # interval ...
				var retval = trimmedRevisionsHistory.Take(25).ToList();
				for (int i = 1; i <= 25; i++)
				{
					retval.Add(trimmedRevisionsHistory.ElementAt((int)Math.Round(24 + (trimmedRevisionsHistory.Count - 25) * (i / 25.0))));
				}
				retval.Add(revisionHistory.Last());
				return retval;
			}
			return trimmedRevisionsHistory;
		}

		public bool RevisionExists(string revision)
		{
			UpdateRevisionHistory();
			return revisionHistory.Contains(revision);
		}

		private void UpdateRevisionHistory()
		{
			AssertRepositoryLocked();
			// The full log is read once; after that only newly added head entries are prepended.
			if (revisionHistory == null)
			{
				using (new EnableHgPipeMode())
					revisionHistory = Hg.Default.GetLog(vt.Repository, null, null).Where(r => r.User != observerName).Select(r => r.Id).ToList();
			}
			else if (revisionHistory[0] != SharedTipRev)
			{
				string oldTip = revisionHistory[0];
				List<string> logHead;
				var numberToGet = 1;
				// Fetches 10, 100, 1000… newest entries until the old tip appears. If the old tip
				// is gone from the filtered log, this never ends.
				do
				{
					numberToGet *= 10;
					using (new EnableHgPipeMode())
					{
						logHead = Hg.Default.GetLogWithLimit(vt.Repository, numberToGet).Where(r => r.User != observerName).Select(r => r.Id).ToList();
					}
				} while (!logHead.Contains(oldTip));
				// Entries newer than the old tip are inserted at the front, keeping the
				// newest-first order.
				revisionHistory.InsertRange(0, logHead.TakeWhile(s => s != oldTip));
			}
		}

		public void ForceCommit(string message)
		{
			AssertRepositoryLocked();

			using (new EnableHgPipeMode())
				PersistCommitMerge(message, true);
		}

		private void InnerDirtyFiles(out List<string> otherDirtyFiles, out List<string> bookDirtyFiles)
		{
			otherDirtyFiles = new List<string>();
			bookDirtyFiles = new List<string>();

			foreach (ProjectFileClassifier pf in EnumerateDirtyFiles(false))
			{
				if (pf.FileType == ProjectFileType.Book)
					bookDirtyFiles.Add(pf.FileTitle);
				else if (!pf.FilePath.EndsWith("unique.id", StringComparison.OrdinalIgnoreCase))
					otherDirtyFiles.Add(pf.FileTitle);
			}
		}

		public List<string> DirtyFiles()
		{
			List<string> dirty;
			List<string> dirty2;
			// The first out list holds other files and the second holds book text files, so
			// DirtyFiles returns other files followed by book files.
			InnerDirtyFiles(out dirty, out dirty2);
			dirty.AddRange(dirty2);
			return dirty;
		}

		public List<string> BookProjectDirtyFiles()
		{
			List<string> dirty;
			List<string> dirty2;
			InnerDirtyFiles(out dirty, out dirty2);
			return dirty2;
		}

		private HgRevision SharedTipRevision()
		{
			return FindSharedRevision(Hg.Default.GetRevision(vt.Repository, "tip"));
		}

		private HgRevision FindSharedRevision(HgRevision leaf)
		{
			AssertRepositoryLocked();

			using (new EnableHgPipeMode())
			{
				var rev = leaf;
				if (scrText.Permissions.HaveRoleNotObserver)
					return rev;		// Non-observers use the tip as it is
				// Only observers reach this point; their own unshared commits are skipped by
				// walking the parents breadth-first.
				if (rev.User != scrText.User.Name)
					return rev;		// Tip is shared

				// Tip is unshared
				var queue = new Queue<HgRevision>();
				for (;;)
				{
					// 99% of the time there is only one parent
					var parents = Hg.Default.GetParents(vt.Repository, rev.Id, "");

					foreach (var p in parents)
					{
						if (p.User != scrText.User.Name)
							return p;	// Shared version

						queue.Enqueue(p);
					}
					// Throws if the queue runs empty before a shared parent is found, for example
					// when every ancestor belongs to this user.
					rev = queue.Dequeue();
				}
			}
		}

		public void RevertDirtyFiles()
		{
			var sharedRev = SharedTipRevision();

			using (new EnableHgPipeMode())
			{
				foreach (ProjectFileClassifier pfile in EnumerateDirtyFiles(true))
				{
					var result = Hg.Default.Revert(vt.Repository, sharedRev.Id, pfile.FilePath);
					// Files that Mercurial does not track are deleted instead, so the working
					// folder matches the shared revision.
					if (result.StdErr.StartsWith("file not managed", StringComparison.Ordinal))
						// Ignore it if it's not part of the repository.
						RobustFile.Delete(System.IO.Path.Combine(vt.Repository, pfile.FilePath));
				}
			}
		}

		private IEnumerable<ProjectFileClassifier> EnumerateDirtyFiles(bool allowFalsePositives)
		{
			AssertRepositoryLocked();
			var externalRevision = SharedTipRevision();
			using (new EnableHgPipeMode())
			{
				foreach (var pair in Hg.Default.GetStatuses(vt.Repository, externalRevision.Id, null, null, null))
				{
					if (pair.Value == Hg.FileStatus.Ignored) continue;

					// Ensure we ignore the local directory. This can be significant because light
					// weight syncs are sometimes performed when licensing is already in place.
					// This might also be relevant for InDesign integration or Paratext7.
					if (pair.Key.ToLowerInvariant().StartsWith("local\\", StringComparison.Ordinal) || pair.Key.ToLowerInvariant().StartsWith("indesign\\", StringComparison.Ordinal) || pair.Key.ToLowerInvariant().StartsWith("pa7\\", StringComparison.Ordinal)) continue;

					var pf = ProjectFileClassifier.Get(pair.Key, scrText, false);

					// Ignore the user stats file:
					if (pf.FileType == ProjectFileType.UserStats && pair.Key.Contains(scrText.User.Name)) continue;

					// Changes to unknown files are never sent to the server so shouldn't be considered "dirty".
					// This takes care of the .bak files that get renamed for merges.
					if (!pf.IsProjectFile && pair.Key.ToLowerInvariant().EndsWith(".bak", StringComparison.Ordinal)) continue;

					// Scripture text files are always dirty by definition because they contain a changed attribute.
					if (pair.Value == Hg.FileStatus.Clean && !pf.IsProjectFile) continue;

					// If 'strict=false' then .sfx files sometimes get reported 'modified' by HG even though there really
					// isn't a meaningful difference with HG's prior version of the file. So to get around this when
					// allowFalsePositives is false we compare the version in the working directory with HG's prior one.
					if (!allowFalsePositives && pair.Value == Hg.FileStatus.Modified)
					{
						var externalData = RobustFile.ReadAllBytes(System.IO.Path.Combine(vt.Repository, pair.Key));
						var internalData = Hg.Default.GetFileRevision(vt.Repository, externalRevision.Id, pair.Key);

						// Byte-equal contents mean the change reported as modified is a false
						// positive, so the file is skipped.
						if (externalData.SequenceEqual(internalData))
							continue;
					}

					yield return pf;
				}
			}
		}

		private void repositoryLock_LockRequested(object sender, LockRequestArgs e)
		{
			// We only grant the lock if allowStealingRepositoryLock is true.
			if (!allowStealingRepositoryLock)
			{
				// While the lock is marked unstealable, requests are answered without calling the
				// subscribers.
				e.LockResult = LockRequestResult.RequestForeLockHolders;
				return;
			}

			RepositoryLockRequested?.Invoke(this, e);
		}

		public event LockRequestHandler RepositoryLockRequested;

		/// <summary>
		/// Helper function to wait until we can obtain all the necessary locks.
		/// </summary>
		/// <exception cref="CouldNotLockFilesException">Too many retries.</exception>
		/// <exception cref="CouldNotLockRepositoryException">Too many retries?</exception>
		public bool ObtainAllLocksWithRetries(int retries)
		{
			var haveDataLocks = false;

			for (;;)
			{
				try
				{
					// Project data is locked before the repository. If the repository lock fails,
					// the data locks are released so a retry starts from nothing.
					haveDataLocks = syncLocks.LockProjectData();
					LockRepository(true);
					return haveDataLocks;
				}
				catch (CouldNotLockFilesException)
				{
					// Each failure uses up one retry, so a retries value of 0 still gives one
					// attempt before the exception is rethrown.
					if (retries-- <= 0) throw;
				}
				catch (CouldNotLockRepositoryException)
				{
					syncLocks.Release(haveDataLocks);
					if (retries-- <= 0) throw;
				}

				// Delay before retrying
				System.Threading.Thread.Sleep(1000);
			}
		}
	}

	/// <summary>
	/// The exception that is thrown when a function expects that the repository is locked, but it is not.
	/// </summary>
	[Serializable]
	public class RepositoryNotLockedException : Exception
	{
		[SuppressMessage("Microsoft.Usage", "CA2238:ImplementSerializationMethodsCorrectly")]
		public RepositoryNotLockedException()
		{
		}
	}
}

/*
 * Keeps one write lock for a project's sync and the scope to announce when it is released. Lock
 * methods return true only when they take a new lock, Release acts only for the outermost caller,
 * and NeedNotify widens the pending notification scope until release.
 */
using Paratext.Data;
using System.Diagnostics;
using PtxUtils;

namespace Paratext.PTLive
{
	internal class ParatextSyncLocks : SyncLocks
	{
		private WriteLock dataLock;
		private readonly ScrText scrText;
		private WriteScope notifyScope;

		public ParatextSyncLocks(ScrText scrText)
		{
			this.scrText = scrText;
		}

		public bool LockProjectData()
		{
			if (IsProjectDataLocked())
				return false;
			// A narrower lock that is already held is widened to all project data and false is
			// returned, because no new lock was taken; a failed widening throws.
			if (IsLockHeld())
			{
				if (WriteLockManager.Default.ChangeScope(dataLock, WriteScope.ProjectData(scrText), "PTLive(L)"))
					return false;
				throw new CouldNotLockFilesException();
			}
			dataLock = (WriteLockManager.Default.ObtainLock(WriteScope.ProjectData(scrText), "PTLive(L)", null, false));
			if (dataLock == null)
				throw new CouldNotLockFilesException();
			notifyScope = null;
			return true;
		}

		public void AssertSharedFilesLocked()
		{
			Trace.Assert(AreSharedFilesLocked(), "The shared files are not locked (but they should be!).");
		}

		public void NeedNotify(WriteScope scope)
		{
			Trace.Assert(IsLockHeld(), "Lock must be held.");
			if (notifyScope == null)
				notifyScope = scope;
			else
			{
				if (notifyScope.Contains(scope))
					return;
				// Two scopes that are not nested are merged into their smallest common container,
				// so a single notification covers both.
				notifyScope = WriteScope.SmallestCommonContainer(notifyScope, scope);
			}
		}

		public void ReleaseAndNotify(bool outermost)
		{
			if (!IsLockHeld())
			{
				ErrorUtils.LogStackTrace("ParatextSyncLocks: ReleaseAndNotify, lock not held");
				return;
			}
			NeedNotify(dataLock.Scope);
			Release(outermost);
		}

		public void Release(bool outermost)
		{
			// Nested callers pass false and leave the lock in place.
			if (outermost == false)
				return;
			
			ErrorUtils.LogStackTrace("ParatextSyncLocks: Release");
			if (IsLockHeld())
			{
				// With no pending scope the lock is released without a notification.
				if (notifyScope != null)
				{
					dataLock.ReleaseAndNotify(notifyScope);
				}
				else
				{
					dataLock.Release();
				}
				dataLock = null;
			}
		}

		public bool IsProjectDataLocked()
		{
			return IsLockHeld() && dataLock.Scope.Contains(WriteScope.ProjectData(scrText));
		}

		public void AssertProjectDataLocked()
		{
			Trace.Assert(IsProjectDataLocked(), "The project data is not locked (but it should be!).");
		}

		public bool LockSharedFiles()
		{
			if (AreSharedFilesLocked())
				return false;
			dataLock = (WriteLockManager.Default.ObtainLock(WriteScope.ProjectText(scrText, 0, 0), "PTLive(L)", null, false));
			if (dataLock == null)
				throw new CouldNotLockFilesException();
			notifyScope = null;
			return true;
		}

		public bool AreSharedFilesLocked()
		{
			// Any held lock counts, a project-data lock included.
			return IsLockHeld();
		}

		private bool IsLockHeld()
		{
			return dataLock != null && dataLock.Active;
		}
	}
}

/*
 * Declares locking for project data and for shared files, each with lock, query and assert calls,
 * plus notification by write scope and two release calls.
 */
using Paratext.Data;

namespace Paratext.PTLive
{
    #region SyncLocks

    public interface SyncLocks
    {
        bool LockProjectData();

        bool IsProjectDataLocked();

        void AssertProjectDataLocked();

        bool LockSharedFiles();

        bool AreSharedFilesLocked();

        void AssertSharedFilesLocked();

        void NeedNotify(WriteScope scope);

        void ReleaseAndNotify(bool outermost);

        void Release(bool outermost);
    }
    #endregion
}

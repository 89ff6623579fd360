using Paratext.Data;
using Paratext.Data.Repository;

namespace Paratext.PTLive
{
    #region SyncHg

    public interface SyncHg
    {
        #region Properties

        /// <summary>Parent revision for tip</summary>
        string ParentRev { get; }

        /// <summary>Visible repository tip revision ID</summary>
        string TipRev { get; }

        /// <summary>Repository tip revision that is read from the shared files (directly from disk as opposed to TipRev which includes local).</summary>
        string SharedTipRev { get; }

        /// <summary>Includes current "shared files" state as well as the POV revision.</summary>
        string InstantaneousTipRev { get; }

        #endregion

        #region Publics

        void PersistCommitMerge(string message, bool forceCommit);

        /// <summary>
        /// Bundles travel as byte arrays, and ApplyBundle takes the same type that CreateBundle
        /// returns. This overload names both the base and the target revision.
        /// </summary>
        byte[] CreateBundle(string baseRev, string targetRev);

        byte[] CreateBundle(string baseRev);

        void ApplyBundle(byte[] bundle);

        #endregion

        #region Locking

        /// <summary>
        /// The unstealable flag is fixed when the lock is taken.
        /// </summary>
        void LockRepository(bool unstealable);

        void AbandonRepositoryLock();

        bool IsRepositoryLocked();

        /// <summary>
        /// IsRepositoryLocked only queries the state, while AssertRepositoryLocked is for code
        /// paths that require the lock.
        /// </summary>
        void AssertRepositoryLocked();

        event LockRequestHandler RepositoryLockRequested;

        #endregion

        #region Notification

        void NotifyRepository();

        #endregion

        #region Oddments
        /// <summary>
        /// Returns a List of file names rather than a lazy sequence.
        /// </summary>
        System.Collections.Generic.List<string> BookProjectDirtyFiles();
        #endregion
    }
    #endregion
}

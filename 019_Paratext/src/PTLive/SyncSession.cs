using System;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.PTLive;
using PTLiveBase;
using SIL.Scripture;

namespace Paratext.PTLive
{
    #region SyncServer base

    public interface SyncServer
    {
        #region Publics

        /// <summary>
        /// A session is joined at an hg revision and closed with a bundle plus the revision it
        /// updates to.
        /// </summary>
        void JoinSession(string hgRev);

        ServerSyncResponse Sync(ServerSyncRequest request);

        void CloseSession(byte[] bundle, string updateHgRev);

        void LeaveSession(bool userLeaving);

        void ReleaseLock();

        void AbortSession();


        /// <summary>See whether the current server instance has the session lock or not.</summary>
        bool HaveSessionLock { get; }

        /// <summary>
        /// HaveSessionLock is the query, and AssertSessionLock is for code that must already hold
        /// the session lock.
        /// </summary>
        void AssertSessionLock();

        bool SessionActive { get; }

        #endregion


        SyncServer CloneWithSpoofedUsername(string targetRevision);

        string ServerDisplayName { get; }
        string ServerAddress { get; }
        bool Ping();

        int Version { get; } // Used to communicate server version for compatibility checks.

        /// <summary>
        /// Status returns a response object, while Ping reports only whether the server answered.
        /// </summary>
        ServerStatusResponse Status();

        // We have to do things a little differently before messages went this type was supported
        // Maintains backwards compatibility
        bool SupportsKvpOnlySync { get; }
    }

    #endregion

    #region SyncWorkingDir

    public interface SyncWorkingDir
    {
        /// <summary>
        /// CreateRevision starts from the local revision, and ApplyRevision applies a given
        /// revision to the working directory.
        /// </summary>
        Revision CreateRevision(Revision localRev);

        void ApplyRevision(Revision applyRev);

        /// <summary>
        /// called to verify that the fileName belongs to the revision and is allowed to be modified.
        /// </summary>
        bool OTAllowed(string fileName);

        /// <summary>
        /// This is a three-way merge: the base file is compared against the local and the remote
        /// version.
        /// </summary>
        RevisionFile MergeRevisionFile(RevisionFile baseRevFile, RevisionFile localRevFile, RevisionFile remoteRevFile);
    }
    #endregion
}

/*
 * Hosts the live editing state of one project. Every client request reaches ProcessRequest, which
 * answers pings directly, checks the sender's client id and sequence number, passes the request to
 * a handler that changes shared state, and then calls BroadcastChanges to push the resulting
 * deltas to all clients. The shared state has three parts: revision sessions (one per HgRev, each
 * holding ordered change sets, the lock holder and close data), the list of joined users, and one
 * key/value table used by all revisions. Change sets are numbered by per-session ordinals and
 * key/value entries by a global id counter. Each broadcast records how far it got, so the next one
 * sends only newer items.
 */
using PTLiveBase;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Paratext.PTLive
{
    public class HostMessageProcessor : RequestListener, IDisposable
    {
        readonly HostAccess hostAccess;
        string projectId;

        /// <summary>
        /// The constructor dereferences MessageServerAccess.Default, so a concrete access object
        /// must be assigned to it before any processor is created.
        /// </summary>
        public HostMessageProcessor(string connectionString, string projectId)
        {
            this.projectId = projectId;
            hostAccess = MessageServerAccess.Default.GetHostAccess(connectionString, projectId);
            hostAccess.RegisterRequestListener(this);
        }

        public int NbrActiveUsers
        {
            get
            {
                // Counts every entry in activeUsers whose name does not start with "Spoof ". The
                // Active flag is not checked, so users who sent a plain LeaveSession and were not
                // removed are still counted.
                return activeUsers.Count(u => !u.IsSpoofUser);
            }
        }

        #region RequestListener

        public override string ProcessRequest(AMQPSessionMessage request)
        {
            Trace.TraceInformation(string.Format("Received request for {0}: {1}", projectId, request));

            // Pings skip client validation and get a direct reply, so a client without a valid
            // client id still gets an answer.
            if (request.Type == AMQPSessionMessageType.Ping)
            {
                SendPingResponse(request);
                return null;
            }

            // For JoinSession the returned user is null; the join case below assigns it before
            // BroadcastChanges reads it.
            var response = VerifyUserPacket(request, out var error, out var user);

            if (response == false)
            {
                // Leave requests from a client id that is no longer known are ignored rather than
                // answered with an error.
                if (request.Type == AMQPSessionMessageType.LeaveSession || request.Type == AMQPSessionMessageType.LeaveSessionAndRemove)
                {
                    if (error == "Error 403 client not found")
                        return null;    // we still have messages stuck in the queue after we restarted completely
                }
                // Any other rejection returns the error text and skips BroadcastChanges, so
                // nothing is sent to the session.
                return error;
            }

            string responseMessage = null;
            // Message types not listed here leave the response null but still reach
            // BroadcastChanges, which sends only if something is pending or a response is
            // required.
            switch (request.Type)
            {
                case AMQPSessionMessageType.JoinSession:
                    user = JoinSession(request);
                    SendJoinResponse(user);
                    break;
                case AMQPSessionMessageType.Sync:
                    responseMessage = ProcessSyncMessage(request, user);
                    break;
                case AMQPSessionMessageType.CloseSession:
                    responseMessage = ProcessCloseMessage(request, user);
                    break;
                case AMQPSessionMessageType.LeaveSession:
                case AMQPSessionMessageType.LeaveSessionAndRemove:
                    ProcessLeaveMessage(request, user);
                    break;
                case AMQPSessionMessageType.ReleaseLock:
                    responseMessage = ProcessReleaseLockMessage(request, user);
                    break;
            }

            // Runs after every accepted request, including syncs that failed, so the requesting
            // client also gets the outcome in the broadcast's RequestResponse.
            BroadcastChanges(user, request, responseMessage);
            return responseMessage;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            hostAccess.Dispose();
        }

        #endregion

        #region Request handlers

        /// <summary>
        /// Clients that name the same HgRev share one RevisionSession; the first such join creates
        /// it.
        /// </summary>
        UserSession JoinSession(AMQPSessionMessage message)
        {
            var revSession = activeSessions.FirstOrDefault(s => s.HgRev == message.HgRev);
            if (revSession == null)
            {
                // start a new session
                revSession = new RevisionSession { HgRev = message.HgRev };
                activeSessions.Add(revSession);
            }

            // A user who rejoins under the same name replaces the old entry, so the old client id
            // no longer validates and its requests get 403.
            activeUsers.RemoveAll(u => u.UserName == message.UserName); // clean up existing session
            // Client ids start at 1 because nextClientId begins at 0, which keeps 0 free to mean
            // "unlocked" in GetLockedStatus.
            var user = new UserSession
            {
                ClientId = ++nextClientId,
                UserName = message.UserName,
                Sequence = message.SequenceNbr,
                Computer = message.ComputerName,
                ParatextVersion = message.ParatextVersion,
                Session = revSession
            };
            activeUsers.Add(user);
            UpdateActiveUsers(user);

            return user;
        }

        /// <summary>
        /// Returns null on success or a failure text; BroadcastChanges also carries that text to
        /// the requester.
        /// </summary>
        string ProcessSyncMessage(AMQPSessionMessage message, UserSession user)
        {
            user.LastActiveOn = DateTime.Now;
            UpdateActiveUsers(user);

            // Applies only while the revision is open; once it is closed, the lock holder stays
            // recorded.
            if (user.Session.LockedBy != null && user.Session.CloseHgRev == null && !user.Session.LockedBy.Active)
            {
                // doing an auto-release if the currently locked user was declared inactive
                user.Session.LockedBy = null;
            }

            string failureMsg = null;
            if (user.Session.CloseHgRev == null)
            {
                // The lock is taken before the change check, so a sync can obtain the lock even
                // when its changes are refused as out of date.
                if (message.ObtainLock && user.Session.LockedBy == null)
                    user.Session.LockedBy = user;

                // The client's BaseOrdinal is the highest ordinal it has seen. Any stored change
                // above it means the client edited stale text, so all its change sets are refused.
                if (user.Session.Changes.Any(cs => cs.Ordinal > message.BaseOrdinal))
                {
                    // received sync for old message
                    failureMsg = "Other changes received for revision";
                }
                else if (message.ChangeSets != null)
                {
                    if (user.Session.LockedBy == null || ReferenceEquals(user.Session.LockedBy, user))
                    {
                        // accept changes
                        var ordinal = user.Session.BaseOrdinal;
                        // Ordinals continue from the session's BaseOrdinal. With BaseOrdinal 5 and
                        // two incoming change sets, they get 6 and 7, and BaseOrdinal becomes 7.
                        var sessionChanges = message.ChangeSets.Select(cs => new SessionChangeSet {Ordinal = ++ordinal, ChangeSet = cs}).ToArray();
                        user.Session.Changes.AddRange(sessionChanges);
                        user.Session.BaseOrdinal = ordinal;
                        LogSessionChanges(sessionChanges);
                    }
                    else
                    {
                        failureMsg = "Revision locked by other user";
                    }
                }
            }
            else
            {
                // Returns before the key/value handling, so a sync against a closed revision does
                // not store its NewKVPs.
                return "Revision closed";
            }

            // delta for KVP sessions
            var newKvps = sessionKvps.Values.Where(k => k.LastChangedUserState > message.LastKVPState).ToList();
            if (message.NewKVPs != null)
            {
                // An existing key is overwritten only when its stored user state is not above the
                // client's LastKVPState (the client had seen its latest change) and the value
                // differs. Otherwise the stored value is kept.
                foreach (var kvp in message.NewKVPs)
                {
                    // A new key stores the client's LastKVPState as its user state. The SessionKVP
                    // constructor gives it a fresh global id, so the next broadcast includes it.
                    if (!sessionKvps.TryGetValue(kvp.Key, out var sessionKvp))
                    {
                        sessionKvps[kvp.Key] = new SessionKVP(message.LastKVPState) { Key = kvp.Key, Value = kvp.Value };
                        Trace.TraceInformation("Received new KVP for " + projectId + ": Key: " + kvp.Key + " Value: " + kvp.Value);
                    }
                    else if (sessionKvp.LastChangedUserState <= message.LastKVPState && sessionKvp.UpdateValue(kvp.Value, message.LastKVPState))
                    {
                        Trace.TraceInformation("Received updated KVP for " + projectId + ": Key: " + kvp.Key + " Value: " + kvp.Value);
                    }

                    var clientKvp = newKvps.Find(k => k.Key == kvp.Key);
                    if (clientKvp != null && clientKvp.Value == kvp.Value)
                    {
                        // don't echo messages back to sender
                        newKvps.Remove(clientKvp);
                    }
                }
            }

            return failureMsg;
        }

        /// <summary>
        /// A change set touching one file is logged as simple. One touching several files gets one
        /// log line per file, all with the same ordinal.
        /// </summary>
        void LogSessionChanges(SessionChangeSet[] sessionChanges)
        {
            foreach (var sessionChange in sessionChanges)
            {
                if (sessionChange.ChangeSet.Files.Length == 1)
                    Trace.TraceInformation($"Received change (simple) for {projectId}: Ordinal: {sessionChange.Ordinal} {ChangeSetLogMsg(sessionChange.ChangeSet.Files[0])}");
                else
                    foreach (var changeSetFile in sessionChange.ChangeSet.Files)
                        Trace.TraceInformation($"Received change (compound) for {projectId}: Ordinal: {sessionChange.Ordinal} {ChangeSetLogMsg(changeSetFile)}");
            }
        }

        string ChangeSetLogMsg(AMQPChangeSetFile fileChange)
        {
            // A null or empty Inserted is logged as a deletion.
            var change = string.IsNullOrEmpty(fileChange.Inserted) ? $"Deleted: {fileChange.Deleted}" : "Inserted: " + fileChange.Inserted;
            return $"File: {fileChange.Name} Position: {fileChange.Position} {change}";
        }

        /// <summary>
        /// Only the lock holder may close. The stored CloseHgRev then makes GetLockedStatus report
        /// -1 and makes later syncs return "Revision closed".
        /// </summary>
        string ProcessCloseMessage(AMQPSessionMessage message, UserSession user)
        {
            if (!ReferenceEquals(user.Session.LockedBy, user))
            {
                return "Error 409 not locked by you";
            }

            user.Session.CloseHgRev = message.CloseHgRev;
            user.Session.CloseBundle = message.CloseBundle;
            return null;
        }

        /// <summary>
        /// Releases the lock if this user holds it and flags the user to leave. UpdateActiveUsers
        /// turns that flag into an "active:" entry with value "false", which the next broadcast
        /// carries.
        /// </summary>
        void ProcessLeaveMessage(AMQPSessionMessage message, UserSession user)
        {
            if (ReferenceEquals(user.Session.LockedBy, user))
                user.Session.LockedBy = null;
            user.ForceLeave = true;
            UpdateActiveUsers();
            
            // A plain leave keeps the user in activeUsers, so its client id still validates.
            if (message.Type != AMQPSessionMessageType.LeaveSessionAndRemove)
                return;

            // remove user and remove session if it is the last client in the session
            activeUsers.Remove(user);
            // The RevisionSession is still referenced by user, so the BroadcastChanges call that
            // follows can read it after it leaves activeSessions.
            if (activeUsers.Count(u => ReferenceEquals(u.Session, user.Session)) == 0)
                activeSessions.Remove(user.Session);
        }

        /// <summary>
        /// Releasing succeeds when the revision is unlocked or locked by this user; any other
        /// holder yields the 409 text.
        /// </summary>
        string ProcessReleaseLockMessage(AMQPSessionMessage message, UserSession user)
        {
            if (user.Session.LockedBy != null && !ReferenceEquals(user.Session.LockedBy, user))
            {
                return "Error 409 not locked by you";
            }
            user.Session.LockedBy = null;
            return null;
        }

        #endregion

        #region Broadcast messages

        /// <summary>Broadcast changes to all clients in the session</summary>
        /// <remarks>If there are no changes and the client did not require a response, we do not broadcast any changes</remarks>
        void BroadcastChanges(UserSession user, AMQPSessionMessage request, string response)
        {
            var responseRequired = request.ResponseRequired();

            var revSession = user.Session;
            // LastBroadcastOrdinal is a per-session watermark; lastBroadcastKvpState is shared by
            // all sessions of this processor.
            var sessionChanges = revSession.Changes.Where(c => c.Ordinal > revSession.LastBroadcastOrdinal).Select(c => c.ChangeSet).ToArray();
            // An entry is pending when its LastChangedId, taken from the global counter, is above
            // the id recorded at the last broadcast.
            var kvps = sessionKvps.Values.Where(k => k.LastChangedId > lastBroadcastKvpState).Select(k => new AMQPKVP { Key = k.Key, Value = k.Value }).ToArray();
            // The lock status is compared with the last broadcast value, so a lock taken, released
            // or closed with nothing else pending still triggers a broadcast.
            var lockedStatus = revSession.GetLockedStatus();
            if (responseRequired == false
                && sessionChanges.Length == 0 && kvps.Length == 0
                && lockedStatus == revSession.LastBroadcastLockedByClientId)
                return;

            // The initializer also advances the watermarks by storing the lock status and the
            // latest assigned key/value id as sent. ClientId is -1 here, while the join response
            // carries the joining client's id.
            var message = new AMQPUpdateBroadcastMessage
            {
                ClientId = -1,
                BroadcastRev = revSession.HgRev,
                LockedByClientId = revSession.LastBroadcastLockedByClientId = lockedStatus,
                NewKVPState = lastBroadcastKvpState = SessionKVP.LastAssignedId,
                NewKVPs = kvps.Length == 0 ? null : kvps,
                CloseHgRev = revSession.CloseHgRev,
                CloseBundle = revSession.CloseBundle,
                RequestClientId = user.ClientId,
                RequestSequenceNbr = request.SequenceNbr,
                RequestResponse = response
            };
            // Example: with LastBroadcastOrdinal 5 and BaseOrdinal 7, ordinals 6 and 7 are sent
            // and the watermark becomes 7. Without new changes, NewBaseOrdinal and ChangeSets are
            // left unset.
            if (sessionChanges.Length != 0)
            {
                message.NewBaseOrdinal = revSession.LastBroadcastOrdinal = revSession.BaseOrdinal;
                message.ChangeSets = sessionChanges;
            }

            hostAccess.SendBroadcast(message);
            Trace.TraceInformation($"Sending broadcast for {projectId}: {message}");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Sends the joining client the full state rather than a delta: every change set of its
        /// revision, every key/value pair, the lock and close status, and its new ClientId.
        /// </summary>
        void SendJoinResponse(UserSession user)
        {
            var sessionChanges = user.Session.Changes.Select(c => c.ChangeSet).ToArray();
            var kvps = sessionKvps.Values.Select(k => new AMQPKVP { Key = k.Key, Value = k.Value }).ToArray();
            var message = new AMQPUpdateBroadcastMessage
            {
                ClientId = user.ClientId,
                UserName = user.UserName,
                BroadcastRev = user.Session.HgRev,
                CloseHgRev = user.Session.CloseHgRev,
                CloseBundle = user.Session.CloseBundle,
                LockedByClientId = user.Session.GetLockedStatus(),
                NewKVPState = SessionKVP.LastAssignedId,
                NewKVPs = kvps.Length == 0 ? null : kvps,
            };
            if (sessionChanges.Length != 0)
            {
                message.NewBaseOrdinal = user.Session.BaseOrdinal;
                message.ChangeSets = sessionChanges;
                message.BroadcastRev = user.Session.HgRev;
            }

            hostAccess.SendBroadcast(message);
            Trace.TraceInformation($"Send join response for {projectId}: User: {user.UserName} ClientId: {user.ClientId}");
        }

        /// <summary>
        /// The ping reply goes out on the broadcast channel, tagged with the requester's user name.
        /// </summary>
        void SendPingResponse(AMQPSessionMessage request)
        {
            var message = new AMQPUpdateBroadcastMessage
            {
                PingRequester = request.UserName,
                RequestResponse = "1",
            };

            hostAccess.SendBroadcast(message);
            Trace.TraceInformation($"Send ping response for {projectId}: User: {request.UserName}");
        }
        #endregion

        #region Client status

        /// <summary>
        /// Used on join and sync. After processing pending leaves, it marks the given user active
        /// and stores an "active:" entry with value "true" whenever the user was not already
        /// active.
        /// </summary>
        void UpdateActiveUsers(UserSession user)
        {
            UpdateActiveUsers();

            if (!user.Active)
            {
                user.Active = true;
                // Passing -999 makes the constructor use the entry's own id as its user state.
                // Replacing the dictionary entry gives it a fresh LastChangedId, so the next
                // broadcast includes it.
                const int activeStateChange = -999;
                var kvp = new SessionKVP(activeStateChange) {Key = "active:" + user.UserName, Value = "true"};
                sessionKvps[kvp.Key] = kvp;
            }
        }

        void UpdateActiveUsers()
        {
            // Only users still marked Active are switched off, so each leave produces one "false"
            // entry.
            var deactivatedUsers = activeUsers.Where(u => u.Active && u.ForceLeave);
            foreach (var user in deactivatedUsers)
            {
                user.Active = false;
                const int activeStateChange = -999;
                var kvp = new SessionKVP(activeStateChange) { Key = "active:" + user.UserName, Value = "false" };
                sessionKvps[kvp.Key] = kvp;
            }
        }

        #endregion

        #region Basic validation

        /// <summary>
        /// Returns true only for a join, or for a known client whose sequence number is strictly
        /// above the stored one. An older number gives 410, and an equal one is refused with no
        /// specific error text.
        /// </summary>
        bool VerifyUserPacket(AMQPSessionMessage request, out string error, out UserSession user)
        {
            error = "";
            if (request.Type == AMQPSessionMessageType.JoinSession)
            {
                user = null;
                return true;
            }

            user = activeUsers.FirstOrDefault(u => u.ClientId == request.ClientId);
            if (user == null)
            {
                error = "Error 403 client not found";
                return false;
            }

            if (user.Sequence > request.SequenceNbr)
            {
                error = "Error 410 old packet";
                return false;
            }

            return user.Sequence < request.SequenceNbr;
        }

        #endregion

        #region Internal classes

        /// <summary>
        /// activeSessions holds one RevisionSession per HgRev; activeUsers holds every joined
        /// client, including ones that left without removal.
        /// </summary>
        readonly List<RevisionSession> activeSessions = new List<RevisionSession>();
        readonly List<UserSession> activeUsers = new List<UserSession>();
        /// <summary>
        /// Keyed by Key and shared by all revision sessions of the project.
        /// </summary>
        readonly Dictionary<string, SessionKVP> sessionKvps = new Dictionary<string, SessionKVP>();
        /// <summary>
        /// Highest SessionKVP id included in the last broadcast.
        /// </summary>
        int lastBroadcastKvpState;
        int nextClientId;

        /// <summary>
        /// Per-revision state: the ordered change log and its highest ordinal (BaseOrdinal), what
        /// was last broadcast, the lock holder, and the close data set by the holder.
        /// </summary>
        class RevisionSession
        {
            public string HgRev;
            public UserSession LockedBy;
            public byte[] CloseBundle;
            public string CloseHgRev;
            public int BaseOrdinal;
            public int LastBroadcastOrdinal;
            public readonly List<SessionChangeSet> Changes = new List<SessionChangeSet>();
            public int LastBroadcastLockedByClientId;

            /// <summary>
            /// Encodes the lock state as a number: -1 once closed, the holder's ClientId while
            /// locked, and 0 when unlocked.
            /// </summary>
            public int GetLockedStatus()
            {
                if (CloseHgRev != null)
                    return -1;

                return LockedBy?.ClientId ?? 0;
            }

        }
        class SessionChangeSet
        {
            public int Ordinal;
            public AMQPChangeSet ChangeSet;
        }

        /// <summary>
        /// Sequence is the SequenceNbr from the join, and VerifyUserPacket compares each later
        /// request against it.
        /// </summary>
        class UserSession
        {
            public int ClientId;
            public string UserName;
            public RevisionSession Session;
            public int Sequence;
            public DateTime LastActiveOn = DateTime.Now;
            public string Computer;
            public string ParatextVersion;
            public bool Active;
            public bool ForceLeave;

            public bool IsSpoofUser => UserName.StartsWith("Spoof ", StringComparison.Ordinal);
        }

        /// <summary>
        /// Ids come from one static counter shared by every processor in the process. Each creation
        /// or value change takes a new id, so LastChangedId orders all changes and LastAssignedId
        /// is the newest.
        /// </summary>
        class SessionKVP
        {
            static int nextId;
            const int defaultState = -999;
            public readonly int Id = ++nextId;
            public int LastChangedId;
            public string Key;
            public string Value;
            /// <summary>
            /// Holds the client state the last writer had seen; ProcessSyncMessage uses it to
            /// refuse writes from clients that missed a later change.
            /// </summary>
            public int LastChangedUserState;

            public SessionKVP(int userKvpState = defaultState)
            {
                LastChangedId = Id;
                // Constructed with state 12, the entry keeps 12; with the default -999, it uses
                // its own Id.
                LastChangedUserState = userKvpState > defaultState ? userKvpState : Id; // override only happens for sys use
            }
            public static int LastAssignedId => nextId;
            /// <summary>
            /// Returns false and changes nothing when the value is unchanged, so resending the same
            /// value creates nothing new to broadcast.
            /// </summary>
            public bool UpdateValue(string value, int userKvpState)
            {
                if (value == Value)
                    return false;

                Value = value;
                LastChangedId = ++nextId;
                LastChangedUserState = userKvpState;
                return true;
            }
        }

        #endregion
    }
}

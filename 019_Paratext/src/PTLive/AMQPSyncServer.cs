using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Paratext.Data;
using PTLiveBase;
using PtxUtils;

namespace Paratext.PTLive
{
    /// <summary>
    /// Provides synchronization services with the Paratext Live Server using AMQP messages.
    /// The client (this code in Paratext) connects to the server using two AMQP queues and message formats.
    /// <para>
    /// One AMQP queue is a queue serving all client to the Paratext Live Server. Messages are sent by all Paratext clients
    /// to begin, update or end sync sessions with the AMPQ server. All messages require a response.
    /// </para>
    /// <para>
    /// The second AMQP queue is a broadcast queue for the client to receive updates to the sessions this client has participated in.
    /// </para>
    /// <para>
    /// Sync session messages are likely to be started with a join session message. Join messages provide the username, project, and revision
    /// to the server. The server and related clients other than the current client are notified of the join,
    /// the response to a join is the response is the clientId for the new session, all remaining messages use the clientId.
    /// </para>
    /// <para>
    /// Regular sync messages include a base revision ordinal and changeset array. The server reconciles these changesets and sends
    /// out any new changesets it can't apply before responding with the clientId once the messages have been committed to the Paratext Live 
    /// database. Other clients will receive the broadcast messages in the order the server processes them.
    /// </para>
    /// <para>
    /// Clients are responsible for keeping their revisions in sync with the server. If a client receives a broadcast message for a new
    /// revision and has not received the messages for the previous revision, the client is free to recover by restarting PT.
    /// </para>
    /// <para>
    /// Clients are also free to accept broadcast messages and update their views prior to getting a response from their send messages.
    /// </para>
    /// <para>
    /// Leaving a session sends a leave session message, this lets the server and the other sessions know that that this
    /// client is no longer participating.
    /// </para>
    /// <para>
    /// Final update is one style of Leave Session. Closing a session with a final update send any changes with the final update message
    /// and instructs the server to save them to the main database. Also the session locks are removed.
    /// </para>
    /// </summary>
    /// <remarks>Version 1 of the AMQPSyncServer release for Paratext 9.5. </remarks>
    public class AMQPSyncServer : SessionUpdateListener, SyncServer, IDisposable
    {
        public const string amqpServerVersion = "1";

        private const int responseWaitTime = 10000;

        private string connectionString;
        private string projectId;

        /// <summary>
        /// Each request takes the next number. GetRequestResponse matches the broadcast's
        /// RequestSequenceNbr against it to find the reply to a given request.
        /// </summary>
        private int sequenceNumber = 1;
        /// <summary>
        /// -1 means no client id has been assigned yet. ProcessUpdate ignores other users'
        /// broadcasts until our own join broadcast sets it.
        /// </summary>
        private int clientId = -1;

        private string currentHgRev;

        private string userName;

        private UserSessionAccess sessionAccess;

        /// <summary>
        /// -1 means nothing has been processed yet.
        /// </summary>
        private int lastProcessedKvpState = -1;
        private int lastProcessedBaseOrdinal = -1;

        /// <summary>
        /// The pending fields collect other users' broadcast changes between syncs. -1 means none
        /// are pending.
        /// </summary>
        private int pendingKvpState = -1;
        private Dictionary<string, AMQPKVP> pendingKvps = new Dictionary<string, AMQPKVP>();
        private int pendingBaseOrdinal = -1;
        private List<AMQPChangeSet> pendingChangeSets = new List<AMQPChangeSet>();

        /// <summary>
        /// 0 means no lock, -1 means the session is closed, and any other value is the client id of
        /// the holder. ConvertIdToLockStatus relies on this mapping.
        /// </summary>
        private int sessionLockHolder;
        private object broadcastLock = new object();

        private ManualResetEventSlim waitingForResponseEvent = new ManualResetEventSlim();
        private bool pingReplied;
        private int lastRequestMessageNbr;
        private string requestResult;

        private string closeHgRev;
        private byte[] closeBundle;

        public AMQPSyncServer(string connectionString, string baseQueueName, string userName)
        {
            // Registering starts the broadcast thread and throws if the broadcast queue cannot be
            // opened within about five seconds.
            sessionAccess = MessageServerAccess.Default.GetUserSessionAccess(connectionString, baseQueueName);

            sessionAccess.RegisterSessionUpdateListener(this);

            this.connectionString = connectionString;
            this.projectId = baseQueueName;
            this.userName = userName;
        }

        public void JoinSession(string hgRev)
        {
            AMQPSessionMessage message = new AMQPSessionMessage
            {
                Type = AMQPSessionMessageType.JoinSession,
                ProjectId = projectId,
                UserName = userName,
                HgRev = hgRev,
                SequenceNbr = sequenceNumber++,
                ServerVersion = amqpServerVersion,
                ComputerName = Platform.ComputerName,
                ParatextVersion = System.Windows.Forms.Application.ProductVersion,
            };

            // The session state is reset before sending, so the join's own broadcast is not lost
            // and the wait below sees a fresh client id.
            ResetSession();
            Trace.TraceInformation("AMQPSyncServer - Join Session pid={0}, un={1}, hgrev={2}",
                projectId, userName, hgRev);
            SendRequest(message);

            currentHgRev = hgRev;

            // The event is set by our own join broadcast or by any response addressed to this
            // client. If nothing arrives within 10 s, the join fails.
            if (!WaitForClientId())
            {
                SessionActive = false;
                Trace.TraceInformation("AMQPSyncServer - Join failed for un={0} ", userName);
                throw new ServerConnectionLost();
            }

            SessionActive = true;
            Trace.TraceInformation("AMQPSyncServer - Join Session un={0}, clientid={1}", userName, clientId);
        }

        public virtual ServerSyncResponse Sync(ServerSyncRequest request)
        {
            ServerSyncResponse response = new ServerSyncResponse();
            var message = new AMQPSessionMessage();

            // The lock keeps ProcessUpdate from changing the pending state while this request is
            // checked and built.
            lock (broadcastLock) // see if we can handle without querying the server - if so have to lock this whole spot
            {
                if (CanHandleLocally(request))
                {
                    // Pending broadcast changes are returned as the result, and the base ordinal
                    // moves up to what they cover.
                    if (pendingBaseOrdinal != -1)
                    {
                        response.ChangeSets = AMQPChangeSet.FromAMQP(pendingChangeSets.ToArray());
                        lastProcessedBaseOrdinal = pendingBaseOrdinal;
                        Trace.TraceInformation(
                            $"Handling pending changes locally for {projectId}: Pending base: {pendingBaseOrdinal} Pending changes: {pendingChangeSets.Count}");
                    }
                    if (pendingKvpState != -1)
                    {
                        response.NewKVPs = AMQPKVP.FromAMQP(pendingKvps.Values.ToArray());
                        response.NewKVPState = pendingKvpState;
                        lastProcessedKvpState = pendingKvpState;
                    }

                    response.LockStatus = ConvertIdToLockStatus(sessionLockHolder);
                    HaveSessionLock = response.LockStatus == ServerLockStatus.Yours;
                    response.CloseHgRev = closeHgRev;
                    response.CloseBundle = closeBundle;
                    ClearPendingUpdates();

                    return response;
                }

                message.Type = AMQPSessionMessageType.Sync;
                message.BaseOrdinal = request.BaseOrdinal;
                message.LastKVPState = request.LastKVPState;
                message.ClientId = clientId;
                message.SequenceNbr = sequenceNumber++;

                // Local change sets are left out when other users' changes are pending. The server
                // would reject them against an older base, and the client receives the pending
                // changes instead.
                if (pendingBaseOrdinal == -1)
                {
                    message.ChangeSets = AMQPChangeSet.ToAMQP(request.ChangeSets);
                }

                message.NewKVPs = AMQPKVP.ToAMQP(request.NewKVPs);
                // A lock is asked for only if this client does not already hold it.
                message.ObtainLock = request.ObtainLock && !HaveSessionLock;
            }

            SendRequest(message);

            // This blocks until the matching response broadcast arrives, or throws
            // ServerRequestTimeoutException after 10 s with nothing received.
            string requestResponse = GetRequestResponse(message);

            lock (broadcastLock)
            {
                if (pendingBaseOrdinal != -1)
                {
                    response.ChangeSets = AMQPChangeSet.FromAMQP(pendingChangeSets.ToArray());
                    lastProcessedBaseOrdinal = pendingBaseOrdinal;
                    Trace.TraceInformation(
                        $"Returning pending changes for {projectId}: Pending base: {pendingBaseOrdinal} Pending changes: {pendingChangeSets.Count}");
                }
                else if (requestResponse == "Other changes received for revision")
                {
                    // This is a little confusing, but returning no changes to the client signals
                    // that they are up to date with the server; thus this error is signaling that
                    // the client is behind.
                    response.ChangeSets = new ChangeSet[0];
                }
                else if (requestResponse == null)
                {
                    // A null response means the server accepted the changes. For example, base 10
                    // with 3 change sets moves the processed base to 13.
                    lastProcessedBaseOrdinal = request.BaseOrdinal + (request.ChangeSets?.Length ?? 0);
                }

                if (pendingKvpState != -1)
                {
                    response.NewKVPs = AMQPKVP.FromAMQP(pendingKvps.Values.ToArray());
                    // Max keeps the state from going backwards when the response broadcast has
                    // already set a newer state.
                    lastProcessedKvpState = Math.Max(pendingKvpState, lastProcessedKvpState);
                }
                // Regardless of whether we experienced pending changes, or found
                // pending changes in SendRequest(), we need to update the client
                // so this value is up-to-date rather than -1. Without this, we get
                // all manner of KVP issues and sometimes even crashes.
                response.NewKVPState = lastProcessedKvpState;

                // A lock request that succeeded is recorded here in case no broadcast carrying the
                // new holder has arrived yet.
                if (sessionLockHolder == 0 && request.ObtainLock)
                {
                    if (requestResponse == null || requestResponse == "Other changes received for revision")
                    {
                        sessionLockHolder = clientId;
                    }
                }

                response.LockStatus = ConvertIdToLockStatus(sessionLockHolder);
                HaveSessionLock = response.LockStatus == ServerLockStatus.Yours;
                response.CloseHgRev = closeHgRev;
                response.CloseBundle = closeBundle;
                ClearPendingUpdates();
            }

            return response;
        }

        public void CloseSession(byte[] bundle, string updateHgRev)
        {
            AMQPSessionMessage message = new AMQPSessionMessage();
            message.ClientId = clientId;
            message.SequenceNbr = sequenceNumber++;
            message.Type = AMQPSessionMessageType.CloseSession;
            message.CloseHgRev = updateHgRev;
            message.CloseBundle = bundle;

            SendRequest(message);

            string requestResponse = GetRequestResponse(message);

            LANSyncServer.ThrowErrors(requestResponse);

            // -1 marks the session as closed for ConvertIdToLockStatus.
            sessionLockHolder = -1;
        }

        public void LeaveSession(bool userLeaving)
        {
            // A null current revision means this client never joined or has already left, so
            // nothing is sent.
            if (currentHgRev == null)
            {
                return;
            }

            AMQPSessionMessage message = new AMQPSessionMessage();
            message.ClientId = clientId;
            message.SequenceNbr = sequenceNumber++;
            message.Type = userLeaving ? AMQPSessionMessageType.LeaveSessionAndRemove : AMQPSessionMessageType.LeaveSession;
            // No response is waited for here, and the local state is cleared right away.
            SendRequest(message);
            currentHgRev = null;
            HaveSessionLock = false;
            SessionActive = false;
        }

        public void ReleaseLock()
        {
            AMQPSessionMessage message = new AMQPSessionMessage();
            message.ClientId = clientId;
            message.SequenceNbr = sequenceNumber++;
            message.Type = AMQPSessionMessageType.ReleaseLock;
            SendRequest(message);
            HaveSessionLock = false;
        }

        public void AbortSession()
        {
            SessionActive = false;
        }

        public bool HaveSessionLock { get; private set; }

        public void AssertSessionLock()
        {
            System.Diagnostics.Trace.Assert(HaveSessionLock,
                "This client does not have the server lock (but it should have!).");
        }

        public bool SessionActive { get; protected set; }

        public SyncServer CloneWithSpoofedUsername(string targetRevision)
        {
            // The spoofed username differs from ours, so the clone counts as a different user in
            // ProcessUpdate.
            return new AMQPSyncServer(connectionString, projectId, "Spoof " + userName + " " + targetRevision);
        }

        public string ServerDisplayName
        {
            get { return "Internet server (primary)"; }
        }

        public string ServerAddress
        {
            get { return ""; }
        }

        public string ProjectId
        {
            get { return projectId; }
        }

        public bool SupportsKvpOnlySync
        {
            get { return false; }
        }

        public bool Ping()
        {
            Trace.TraceInformation("AMQPSyncServer - sending Ping request");
            lock (broadcastLock)
            {
                pingReplied = false;
            }
            SendRequest(new AMQPSessionMessage
            {
                Type = AMQPSessionMessageType.Ping,
                UserName = userName
            });

            string result;
            // The reply comes through ProcessUpdate when the broadcast's PingRequester is our user
            // name, and must parse as an int version.
            if (!WaitForPingResponse(out result))
            {
                Trace.TraceInformation("AMQPSyncServer - Ping failed");
                return false;
            }

            int version;
            if (!int.TryParse(result, out version))
            {
                Trace.TraceWarning("AMQPSyncServer - Ping had unexpected result: " + result);
                return false;
            }

            Version = version;
            Trace.TraceInformation("AMQPSyncServer - Ping successful");
            return true;
        }

        public int Version { get; private set; }

        /// <summary>
        /// The AMQP messages carry no status request, so no client list is known (callers read a
        /// null Clients as "status not available").
        /// </summary>
        public ServerStatusResponse Status()
        {
            return new ServerStatusResponse();
        }

        public void Dispose()
        {
            sessionAccess?.Dispose();
            sessionAccess = null;
        }

        protected bool CanHandleLocally(ServerSyncRequest request)
        {
            // New local changes with nothing pending must go to the server to get a new base
            // ordinal.
            if (request.ChangeSets?.Length > 0 && pendingBaseOrdinal == -1)
            {
                return false; // have to query for changes
            }

            // A null array also fails this test, since null is not equal to 0, so a request with
            // no KVP array is never handled locally.
            if (request.NewKVPs?.Length != 0)
            {
                return false; // send these to the server and receive them back in fix order
            }

            if (request.ObtainLock && !HaveSessionLock)
            {
                return false; // get status from server
            }

            return true;
        }

        private void SendRequest(AMQPSessionMessage message)
        {
            Trace.TraceInformation($"Sending request for {projectId}: {message}");
            sessionAccess.SendRequest(message);
        }

        private Amqp.Types.List ToList(ChangeSet[] changes)
        {
            if (changes == null || changes.Length == 0) return null;

            Amqp.Types.List list = new Amqp.Types.List(changes.Length);
            foreach (var change in changes)
            {
                list.Add(change);
            }
            return list;
        }

        private Amqp.Types.List ToList(KVP[] kvps)
        {
            if (kvps == null || kvps.Length == 0) return null;

            Amqp.Types.List list = new Amqp.Types.List(kvps.Length);
            foreach (var changeset in kvps)
            {
                list.Add(changeset);
            }
            return list;
        }

        /// <summary>
        /// Process a broadcast update message received from the Paratext Live server.
        /// This message is received for all sessions, but the data is only relevant
        /// for other sessions doing sync on the current revision.
        /// </summary>
        public override void ProcessUpdate(AMQPUpdateBroadcastMessage broadcastMessage)
        {
            lock (broadcastLock)
            {
                Trace.TraceInformation($"Received broadcast for {projectId}: {broadcastMessage}");
                // A broadcast from our own user name gives this client its id. Every other
                // broadcast passes only if it is a ping reply for us, or we have joined and it
                // carries a client id of -1.
                if (broadcastMessage.UserName == userName)
                {
                    clientId = broadcastMessage.ClientId;
                }
                else
                {
                    if (broadcastMessage.PingRequester == userName)
                    {
                        requestResult = broadcastMessage.RequestResponse;
                        pingReplied = true;
                        waitingForResponseEvent.Set();
                        return;
                    }

                    if (clientId == -1 || broadcastMessage.ClientId != -1)
                    {
                        return;
                    }
                }

                bool responseReceived = false;
                // A response to our own request sets the event and is not queued as pending, since
                // the sync result already covers it.
                if (broadcastMessage.RequestClientId == clientId)
                {
                    responseReceived = true;
                    lastRequestMessageNbr = broadcastMessage.RequestSequenceNbr;
                    lastProcessedKvpState = broadcastMessage.NewKVPState;
                    requestResult = broadcastMessage.RequestResponse;
                    waitingForResponseEvent.Set();
                }

                // Only KVP states newer than the one processed are kept. Later values for the same
                // key replace earlier ones.
                if (!responseReceived && lastProcessedKvpState < broadcastMessage.NewKVPState
                                      && broadcastMessage.NewKVPs != null)
                {
                    pendingKvpState = broadcastMessage.NewKVPState;
                    foreach (var kvp in broadcastMessage.NewKVPs)
                    {
                        pendingKvps[kvp.Key] = kvp; // overwrite is on purpose, we need the final value
                    }
                }

                // Changes made against another revision do not apply to this client's text.
                if (broadcastMessage.BroadcastRev != currentHgRev)
                {
                    return;
                }

                if (!responseReceived
                    && lastProcessedBaseOrdinal < broadcastMessage.NewBaseOrdinal
                    && broadcastMessage.ChangeSets != null)
                {
                    // new changes to report on the next sync or KVP sync only

                    pendingBaseOrdinal = broadcastMessage.NewBaseOrdinal;
                    pendingChangeSets.AddRange(broadcastMessage.ChangeSets);
                    Trace.TraceInformation(
                        $"Pending messages updated for {projectId}: Last processed base: {lastProcessedBaseOrdinal} Pending base: {pendingBaseOrdinal} Pending changes: {pendingChangeSets.Count}");
                }

                // Lock and close data are taken from every broadcast on the current revision,
                // including responses to our own requests.
                sessionLockHolder = broadcastMessage.LockedByClientId;
                closeHgRev = broadcastMessage.CloseHgRev;
                closeBundle = broadcastMessage.CloseBundle;
            }
        }

        private ServerLockStatus ConvertIdToLockStatus(int lockedById)
        {
            if (lockedById == 0)
            {
                return ServerLockStatus.None;
            }
            else if (lockedById == -1)
            {
                return ServerLockStatus.Closed;
            }
            else if (lockedById == clientId)
            {
                return ServerLockStatus.Yours;
            }
            else
            {
                return ServerLockStatus.Other;
            }
        }

        private void ClearPendingUpdates()
        {
            pendingChangeSets.Clear();
            pendingBaseOrdinal = -1;
            pendingKvps.Clear();
            pendingKvpState = -1;
        }

        private bool WaitForClientId()
        {
            lock (broadcastLock)
            {
                if (clientId != -1)
                {
                    return true;
                }
                waitingForResponseEvent.Reset();
            }

            // The reset is done under the lock so it cannot undo a Set made by ProcessUpdate
            // between the reset and the wait.
            return waitingForResponseEvent.Wait(responseWaitTime);
        }

        private bool WaitForPingResponse(out string response)
        {
            lock (broadcastLock)
            {
                if (pingReplied)
                {
                    response = requestResult;
                    return true;
                }
                waitingForResponseEvent.Reset();
            }

            if (waitingForResponseEvent.Wait(responseWaitTime))
            {
                response = requestResult;
                return true;
            }

            response = null;
            return false;
        }

        private string GetRequestResponse(AMQPSessionMessage message)
        {
            if (!message.ResponseRequired()) return null;

            // Each wake-up is checked against our sequence number. Other responses also set the
            // event, so the loop waits again until the matching one arrives or 10 s pass with no
            // broadcast.
            do
            {
                lock (broadcastLock)
                {
                    if (lastRequestMessageNbr == message.SequenceNbr)
                    {
                        Trace.TraceInformation($"Received request response: {clientId} {message.SequenceNbr} {requestResult ?? "success"}");
                        return requestResult;
                    }

                    waitingForResponseEvent.Reset();
                }
            }
            while (waitingForResponseEvent.Wait(responseWaitTime));

            throw new ServerRequestTimeoutException();
        }

        private void ResetSession()
        {
            lock (broadcastLock)
            {
                clientId = -1;
                lastProcessedBaseOrdinal = -1;
                pendingBaseOrdinal = -1;
                pendingChangeSets.Clear();
                // A lock holder of 0 means no lock is held after a fresh join.
                sessionLockHolder = 0;
                closeHgRev = null;
                closeBundle = null;
            }
        }
    }
}

using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using Amqp;
using Amqp.Framing;
using Trace = System.Diagnostics.Trace;
using Paratext.Data;
using PTLiveBase;
using PtxUtils;

namespace Paratext.PTLive
{
    /// <summary>
    /// Provides access to Session Update broadcasts and Session Sync Requests
    /// on the Paratext Live Server. Opens both a AMQP queue up to receive the 
    /// Session Update Broadcasts and an AMQP link to send Session Sync Requests.
    /// <para>
    /// Sync requests are sent to an AMQP exclusive queue shared by all sessions for the
    /// same project, the broadcasts are sent on multicast topic that provides a feed of
    /// messages for each session.
    /// </para>
    /// </summary>
    internal class AMQPUserSessionAccess : UserSessionAccess
    {
        private readonly string url;
        private readonly string projectId;

        private SessionUpdateListener broadcastListener;
        private Thread receiveThread;
        private Amqp.Connection requestConnection;
        private Amqp.Session requestSession;
        private SenderLink requestLink;
        private bool broadcastQueueOpen;
        private readonly CancellationTokenSource cancelTokenSource = new CancellationTokenSource();

        internal AMQPUserSessionAccess(string url, string projectId)
        {
            this.url = url;
            this.projectId = projectId;
        }

        /// <summary>
        /// Register the session with the Paratext Live Server. After registering
        /// the session is available to receive updates and to submit requests.
        /// <para>
        /// There should only be one session per project/user combination registered.</para>
        /// <para>
        /// Register throws a connection exception if the server is unavailable.
        /// </para>
        /// </summary>
        public override void RegisterSessionUpdateListener(SessionUpdateListener listener)
        {
            broadcastListener = listener;

            // open the session broadcast queue and start processing messages
            receiveThread = new Thread(ProcessBroadcasts)
            { IsBackground = true, Name = "Host Access Broadcasts: " + projectId };
            receiveThread.Start();

            // allow the listener to open before sending requests
            for (int i = 0; !broadcastQueueOpen && i < 5000; i += 50)
            {
                Thread.Sleep(50);
            }
            if (!broadcastQueueOpen)
            {
                throw new CannotConnectException("Failed to connect to broadcast queue", HttpStatusCode.BadRequest);
            }
        }

        /// <summary>
        /// Send a sync/session message to the Paratext Live server. The result is
        /// a message send to the server's session queue. As long as the message can 
        /// be written to the broadcast queue the sendRequest will return.
        /// <para>
        /// Responses are returned on the broadcast queue. This session will be able to receive
        /// responses that originated with this session.</para>
        /// <para>
        /// If the connection to the server was lost and becomes available later resending may succeed.
        /// </para>
        /// </summary>
        public override void SendRequest(AMQPSessionMessage messageBody)
        {
            // Responses only arrive on the broadcast queue, so a request sent while it is down
            // could never be answered.
            if (!broadcastQueueOpen)
            {
                Trace.TraceWarning("Connection to the broadcast queue has been lost, not accepting requests");
                throw new ServerConnectionLost();
            }

            if (requestLink == null || requestLink.IsClosed)
            {
                OpenRequestLink();
            }

            // OpenRequestLink swallows its own errors and leaves requestLink null, so a failed
            // open sends nothing and returns without an exception.
            if (requestLink == null) return;

            Message message = new Message
            {
                BodySection = new AmqpValue<AMQPSessionMessage>(messageBody)
            };

            try
            {
                requestLink.Send(message, null, null);
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Error sending request, reconnecting: {0}", e.Message);
                CloseRequestLink();
                try
                {
                    OpenRequestLink();
                    requestLink?.Send(message, null, null);
                }
                catch (Exception retryError)
                {
                    Trace.TraceWarning("Error sending request after reconnect: {0}", retryError.Message);
                    CloseRequestLink();
                }
            }
        }

        private void OpenRequestLink()
        {
            // Closing first means a half-open link from an earlier failure is never leaked.
            CloseRequestLink();
            try
            {
                Address address = new Address(url);
                requestConnection = new Amqp.Connection(address);
                requestSession = new Amqp.Session(requestConnection);

                // All sessions of a project write to one queue named for the project.
                string destination = "exclusive.sessionQueue." + projectId;
                Target target = new Target
                {
                    Address = destination,
                    Capabilities = AMQPServerAccess.anycastQueue
                };
                requestLink = new SenderLink(requestSession, "session-link", target, null);
            }
            catch (Exception exception)
            {
                Trace.TraceWarning("Failed to open request link: {0}", exception.Message);
                CloseRequestLink();
            }
        }

        private void CloseRequestLink()
        {
            ErrorUtils.IgnoreErrors(
                "Cleanup of request connection errors can fail",
                () =>
                {
                    requestLink?.Close();
                    requestSession?.Close();
                    requestConnection?.Close();
                });
            requestConnection = null;
            requestSession = null;
            requestLink = null;
        }

        /// <summary>
        /// Closes the session, disconnecting it from the server.
        /// </summary>
        public override void Dispose()
        {
            // Cancelling wakes both the pending receive wait and any backoff sleep, so the Join
            // below does not wait a full backoff period.
            cancelTokenSource.Cancel();
            // receive thread should exit shortly after the cancellation token is cancelled
            ErrorUtils.IgnoreErrors(
                "Ignore errors when closing user session connection",
                () => receiveThread?.Join());
            CloseRequestLink();
        }

        /// <summary>
        /// Processes broadcasts messages received from the Paratext Live broadcast queue.
        /// Does not return even after receiving a session end message for the current session.
        /// </summary>
        private void ProcessBroadcasts()
        {
            ReceiverLink broadcastQueue = null;
            Amqp.Connection connection = null;
            Amqp.Session session = null;
            int errorCount = 0;
            while (!cancelTokenSource.IsCancellationRequested)
            {
                try
                {
                    // A null link means this is the first pass or an error path discarded the old
                    // connection, so a fresh connection, session and link are built.
                    if (broadcastQueue == null)
                    {
                        Address address = new Address(url);
                        connection = new Amqp.Connection(address);
                        session = new Amqp.Session(connection);

                        string destination = "broadcast." + projectId;
                        Source source = new Source
                            { Address = destination, Capabilities = AMQPServerAccess.multicastTopic };
                        broadcastQueue = new ReceiverLink(session, destination, source, null);
                        Trace.TraceInformation("Broadcast queue opened successfully.");
                        errorCount = 0;
                    }
                    var receiveTask = broadcastQueue.ReceiveAsync();
                    // The flag is set only after a receive is actually pending, which is what
                    // RegisterSessionUpdateListener waits for.
                    broadcastQueueOpen = true;
                    receiveTask.Wait(cancelTokenSource.Token);

                    var message = receiveTask.Result;
                    // A null result means the receive ended with no message, so it loops back and
                    // receives again.
                    if (message == null) continue;

                    var updateMessage = message.GetBody<AMQPUpdateBroadcastMessage>();
                    broadcastListener.ProcessUpdate(updateMessage);

                    // The message is accepted only after the listener has processed it. If
                    // processing throws, the message is not accepted and the connection is
                    // rebuilt.
                    broadcastQueue.Accept(message);
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (Exception e)
                {
                    Trace.TraceWarning("Error reading broadcast queue: {0}", e.Message);
                    ErrorUtils.IgnoreErrors(
                        "Ignore errors closing broadcast queue during recovery",
                        () =>
                        {
                            broadcastQueue?.Close();
                            session?.Close();
                            connection?.Close();
                        });
                    broadcastQueueOpen = false;
                    broadcastQueue = null;
                    session = null;
                    connection = null;
                    // The first through fifth errors back off and retry. The sixth error in a row
                    // stops the thread and leaves broadcastQueueOpen false, so later SendRequest
                    // calls throw ServerConnectionLost.
                    if (++errorCount > 5)
                    {
                        Trace.TraceError("Broadcast queue error limit reached. Stopping.");
                        break;
                    }
                    SleepWithBackoff(errorCount);
                }
            }
            ErrorUtils.IgnoreErrors(
                "Ignore errors closing broadcast queue, session is ending",
                () =>
                {
                    broadcastQueue?.Close();
                    session?.Close();
                    connection?.Close();
                });
            // Cleared on every exit, so no requests are accepted once the thread has stopped.
            broadcastQueueOpen = false;
        }

        private void SleepWithBackoff(int errorCount)
        {
            // The wait doubles with each error and is capped at 5000 ms. An error count of 1 waits
            // 500 ms, 2 waits 1000 ms, 3 waits 2000 ms, 4 waits 4000 ms, and 5 would be 8000 ms,
            // so it is capped at 5000 ms.
            int backoff = Math.Min((1 << errorCount) * 250, 5000);
            // Waiting on the token's handle rather than sleeping lets Dispose end the backoff at
            // once.
            cancelTokenSource.Token.WaitHandle.WaitOne(backoff);
        }
    }
}

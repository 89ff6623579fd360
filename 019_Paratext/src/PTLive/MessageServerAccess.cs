/*
 * Defines the transport between a project's host and its session clients.
 * MessageServerAccess.Default is the factory both sides use to get a HostAccess or a
 * UserSessionAccess for a connection string and project id. Requests a client sends go to the
 * host's registered RequestListener. The host's AMQPUpdateBroadcastMessage replies go to each
 * client's SessionUpdateListener.
 */
using PTLiveBase;
using System;

namespace Paratext.PTLive
{
    /// <summary>Allows the host and session clients to communicate with the appropriate host</summary>
    public abstract class MessageServerAccess
    {
        public static MessageServerAccess Default;

        public abstract HostAccess GetHostAccess(string connectionString, string projectId);

        public abstract UserSessionAccess GetUserSessionAccess(string connectionString, string projectId);
    }

    /// <summary>Allows the host to communicate with a remote pt-server instance</summary>
    public abstract class HostAccess : IDisposable
    {
        public abstract void RegisterRequestListener(RequestListener listener);

        public abstract void SendBroadcast(AMQPUpdateBroadcastMessage message);

        public abstract void Dispose();
    }

    /// <summary>Allows the session client to communicate with a remote pt-server instance</summary>
    public abstract class UserSessionAccess : IDisposable
    {
        public abstract void RegisterSessionUpdateListener(SessionUpdateListener listener);

        public abstract void SendRequest(AMQPSessionMessage message);

        /// <summary>
        /// Reports the host as unavailable unless a subclass overrides it.
        /// </summary>
        public virtual bool HostAvailable => false;
        public abstract void Dispose();
    }

    public abstract class RequestListener
    {
        public abstract string ProcessRequest(AMQPSessionMessage request);
    }

    public abstract class SessionUpdateListener
    {
        public abstract void ProcessUpdate(AMQPUpdateBroadcastMessage broadcastMsg);
    }
}

/*
 * Declares a set of serializable exception types with no members of their own. Each one signals,
 * by its type alone, a single server, client, peer or role condition. Callers tell the cases apart
 * by which type they catch, since none of them carries a custom message or extra data.
 */
using System;

namespace Paratext.PTLive {
	[Serializable]
	public class DontHaveServerLockException : Exception {}
	[Serializable]
	public class ClientNotFoundException : Exception {}
	[Serializable]
	public class ServerRequestTimeoutException : Exception {}
	[Serializable]
	public class RequestTooLargeException : Exception {}
	[Serializable]
	public class ServerOfflineException : Exception {}
	[Serializable]
	public class ServerUnpingableException : Exception {}
	[Serializable]
	public class ServerFullException : Exception {}
	[Serializable]
	public class ServerDidntStartException : Exception {}
	[Serializable]
	public class ClientTooOldException : Exception {}
	[Serializable]
	public class ServerTooOldException : Exception {}
	[Serializable]
	public class OutdatedPeerException : Exception {}
	[Serializable]
	public class RoleBecameObserverException : Exception {}
}

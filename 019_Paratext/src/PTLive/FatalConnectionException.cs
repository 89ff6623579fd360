/*
 * Serializable exception with no members of its own, signalling by type alone a fatal connection
 * failure.
 */
using System;

namespace Paratext.PTLive {
	[Serializable]
	public class FatalConnectionException : Exception {}
}

/*
 * Serializable exception with no members of its own, signalling by type alone that the repository
 * could not be locked.
 */
using System;

namespace Paratext.PTLive {
	[Serializable]
	public class CouldNotLockRepositoryException : Exception {}
}

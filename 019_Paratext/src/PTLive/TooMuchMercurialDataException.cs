/*
 * Serializable exception with no members of its own, signalling by type alone an excess of
 * Mercurial data.
 */
using System;

namespace Paratext.PTLive {
	[Serializable]
	public class TooMuchMercurialDataException : Exception {}
}

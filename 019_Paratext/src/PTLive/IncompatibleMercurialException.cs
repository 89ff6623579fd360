/*
 * Serializable exception whose only constructor passes the given user name to the base as its
 * message.
 */
using System;

namespace Paratext.PTLive {
	[Serializable]
	public class IncompatibleMercurialException : Exception
	{
		public IncompatibleMercurialException(string userName) : base(userName)
		{
		}
	}
}

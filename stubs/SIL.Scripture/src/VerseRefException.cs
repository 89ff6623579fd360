// Stand-in for the outside scripture-reference library: the error of a reference that can't be read or set.
using System;

namespace SIL.Scripture
{
	/// <summary>
	/// Thrown when a reference can't be parsed or a part of it can't be set.
	/// </summary>
	[Serializable]
	public class VerseRefException : Exception
	{
		public VerseRefException(string message) : base(message)
		{
		}
	}
}

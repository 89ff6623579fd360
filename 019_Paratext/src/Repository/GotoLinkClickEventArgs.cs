using System;
using SIL.Scripture;

namespace Paratext.Repository
{
	/// <summary>The user clicked the link of a book in a revision: the revision and where to show its differences.</summary>
	public class GotoLinkClickEventArgs : EventArgs
	{
		public GotoLinkClickEventArgs(string revisionId, VerseRef verseRef)
		{
			RevisionId = revisionId;
			VerseRef = verseRef;
		}

		public string RevisionId { get; }
		public VerseRef VerseRef { get; }
	}
}

using System.Collections.Generic;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Checklists
{
	/// <summary>
	/// The USFM tokens of one paragraph (or note, reference group ...) a data source gathers, with the reference
	/// where it starts and its marker. A cell of the checklist is built from them.
	/// </summary>
	internal class CLParagraphTokens
	{
		public VerseRef VerseRefStart;
		public readonly string Marker;
		public readonly List<UsfmToken> Tokens = new List<UsfmToken>();

		public CLParagraphTokens(VerseRef verseRefStart, string marker)
		{
			VerseRefStart = verseRefStart;
			Marker = marker;
		}

		/// <summary>The reference the cell made from these tokens shows</summary>
		public virtual VerseRef DisplayedReference => VerseRefStart;

		/// <summary>True when the paragraph starts within the range (book, chapter and verse compared)</summary>
		public virtual bool ReferenceInRange(VerseRef startRef, VerseRef endRef)
		{
			if (VerseRefStart.IsDefault)
				return false;
			int start = VerseRefStart.BBBCCCVVV;
			return start >= startRef.BBBCCCVVV && start <= endRef.BBBCCCVVV;
		}
	}
}

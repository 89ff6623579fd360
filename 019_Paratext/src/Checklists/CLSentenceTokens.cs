using System.Linq;
using SIL.Scripture;
namespace Paratext.Checklists
{
	/// <summary>
	/// Tokens of a sentence, which may span from one verse to another.
	/// </summary>
	internal class CLSentenceTokens : CLParagraphTokens
	{
		public readonly VerseRef VerseRefEnd;

		public CLSentenceTokens(VerseRef verseRefStart, VerseRef verseRefEnd, string marker)
			: base(verseRefStart, marker)
		{
			VerseRefEnd = verseRefEnd;
		}

		/// <summary>
		/// It is really confusing if we show two columns that span a verse start to a verse end, so if we have starts/ends in the same
		/// chapter, we display a single reference with a verse range, e.g. 41:1-2.
		/// </summary>
		public override VerseRef DisplayedReference
		{
			get
			{
				// A start of 2:1 with an end of 2:2 shows as 2:1-2, and a bridged start 2:3-4 with
				// an end of 2:6 shows as 2:3-6. Across chapters only the start is shown.
				var result = VerseRefStart;
				if (VerseRefStart.Verse != VerseRefEnd.Verse && VerseRefStart.ChapterNum == VerseRefEnd.ChapterNum)
				{
					result = new VerseRef(VerseRefStart.Book, VerseRefStart.Chapter, $"{VerseRefStart.AllVerses().First().Verse}-{VerseRefEnd.AllVerses().Last().Verse}", VerseRefStart.Versification);
				}
				return result;
			}
		}

		public override bool ReferenceInRange(VerseRef startRef, VerseRef endRef)
		{
			// The second and third tests cover any partial overlap: a sentence from 5:3 to 5:6
			// matches the range 5:4 to 5:10 by the third test. Otherwise the base check decides.
			var result = (startRef >= VerseRefStart && endRef <= VerseRefEnd)        // start and end both between start and end
				|| (startRef <= VerseRefStart && endRef >= VerseRefStart)            // start before start, end between start and end
				|| (startRef <= VerseRefEnd && endRef >= VerseRefEnd)                // start before end, end after end (end between start and end)
				|| ((startRef <= VerseRefStart && endRef >= VerseRefEnd));           // start before start, end after end
			if (result)
			{
				return true;
			}

			return base.ReferenceInRange(startRef, endRef);
		}
	}
}

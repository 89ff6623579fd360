using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>A span of scripture from one reference to another, as the user interface shows it</summary>
	public sealed class ReferenceRange
	{
		public ReferenceRange(VerseRef start, VerseRef end)
		{
			Start = start;
			End = end;
		}

		public VerseRef Start { get; }
		public VerseRef End { get; }

		/// <summary>
		/// The range without what the end repeats of the start: "GEN 1:1", "GEN 1:1-5", "GEN 1:1-2:3", "GEN 50:26-EXO 1:2"
		/// (with the localized book names when useLocalizedBookName)
		/// </summary>
		public string SimplifiedLocalizedString(bool useLocalizedBookName)
		{
			string Book(VerseRef verseRef) => useLocalizedBookName ? VerseRefX.LocalizedBook(verseRef) : verseRef.Book;
			string start = Book(Start) + " " + Start.Chapter + ":" + Start.Verse;
			if (End.BookNum != Start.BookNum)
				return start + "-" + Book(End) + " " + End.Chapter + ":" + End.Verse;
			if (End.ChapterNum != Start.ChapterNum)
				return start + "-" + End.Chapter + ":" + End.Verse;
			return End.Verse == Start.Verse ? start : start + "-" + End.Verse;
		}
	}
}

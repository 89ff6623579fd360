using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// A span of scripture from one reference to another (the same reference when it is one verse).
	/// </summary>
	public sealed class VerseRange
	{
		public VerseRange(VerseRef start, VerseRef end)
		{
			Start = start;
			End = end;
		}

		/// <summary>A range from the first to the last of the parsed references (one reference: that one alone).</summary>
		public VerseRange(params VerseRef[] refs) : this(refs[0], refs[refs.Length - 1])
		{
		}

		public VerseRef Start { get; }
		public VerseRef End { get; }

		public bool SpansBooks => Start.BookNum != End.BookNum;
		public bool SpansChapters => SpansBooks || Start.ChapterNum != End.ChapterNum;
	}
}

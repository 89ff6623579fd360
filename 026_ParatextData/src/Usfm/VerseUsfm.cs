using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// The USFM of one verse
	/// </summary>
	public class VerseUsfm
	{
		public VerseUsfm(VerseRef verseRef, string usfm)
		{
			VerseRef = verseRef;
			Usfm = usfm;
		}

		public VerseRef VerseRef { get; }

		public string Usfm { get; }

		public override string ToString()
		{
			return VerseRef + ": " + Usfm;
		}
	}

	/// <summary>
	/// The plain text (no markers) of one verse
	/// </summary>
	public class VerseText
	{
		public VerseText(VerseRef verseRef, string text)
		{
			VerseRef = verseRef;
			Text = text;
		}

		public VerseRef VerseRef { get; }

		public string Text { get; }

		public override string ToString()
		{
			return VerseRef + ": " + Text;
		}
	}
}

using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>A reference as the user interface shows it: with the book name <see cref="CanonX"/> gives</summary>
	public static class VerseRefX
	{
		public static string LocalizedBook(VerseRef verseRef) => CanonX.BookIdToName(verseRef.Book);

		/// <summary>E.g. "GEN 1:1" with the localized book name in place of "GEN"</summary>
		public static string ToLocalizedString(VerseRef verseRef) =>
			LocalizedBook(verseRef) + " " + verseRef.Chapter + ":" + verseRef.Verse;
	}
}

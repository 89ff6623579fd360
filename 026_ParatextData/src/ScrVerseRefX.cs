using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>Helpers of references as the user picks them.</summary>
	public static class ScrVerseRefX
	{
		/// <summary>The reference as a BBBCCCVVV number (for ordering and keeping).</summary>
		public static int ToBCV(VerseRef verseRef)
		{
			return verseRef.BBBCCCVVV;
		}

		/// <summary>True when the reference is in the versification (its book, chapter and verse exist there).</summary>
		public static bool IsValid(VerseRef verseRef, ScrVers versification)
		{
			var copy = verseRef.Clone();
			copy.Versification = versification;
			return copy.BookNum > 0 && copy.Valid;
		}
	}
}

// Stand-in for GlyssenCharacters.CharacterVerse (Glyssen character data library): one entry of the
// character control data, a character speaking in a given verse.
namespace GlyssenCharacters
{
	public class CharacterVerse : CharacterSpeakingMode
	{
		public CharacterVerse(int book, int chapter, int verse, string character, QuoteType quoteType,
			QuotePosition expectedPosition) : base(character, quoteType, expectedPosition)
		{
			Book = book;
			Chapter = chapter;
			Verse = verse;
		}

		/// <summary>Book number (1 = Genesis).</summary>
		public int Book { get; }

		public int Chapter { get; }

		public int Verse { get; }
	}
}

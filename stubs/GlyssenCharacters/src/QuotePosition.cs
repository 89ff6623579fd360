// Stand-in for GlyssenCharacters.QuotePosition (Glyssen character data library): where in a verse
// a character's quote is expected to stand.
namespace GlyssenCharacters
{
	public enum QuotePosition
	{
		Unspecified,
		/// <summary>The quote is expected to start in this verse.</summary>
		ExplicitlyStartsQuote,
		/// <summary>The verse is expected to begin inside the character's quote.</summary>
		InitiallyQuoted,
	}
}

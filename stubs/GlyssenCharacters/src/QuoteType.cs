// Stand-in for GlyssenCharacters.QuoteType (Glyssen character data library): how a character's
// speech in a verse is expected to be marked. Settings store these by name.
namespace GlyssenCharacters
{
	public enum QuoteType
	{
		Unknown,
		Normal,
		NormalOrDialogue,
		Interruption,
		Continuation,
		SelfQuote,
		Quotation,
		Indirect,
		Potential,
		Hypothetical,
		Implicit,
		ImplicitWithPotentialSelfQuote,
		OtherSource,
		Alternate,
		SupportedUnscoped,
		Formatting,
		Generic,
		Primary,
	}
}

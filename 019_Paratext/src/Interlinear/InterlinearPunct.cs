using PtxUtils;

namespace Paratext.Interlinear
{
	/// <summary>
	/// Used for anything in the text range that is not considered a "word" that can be paired with a gloss, that is,
	/// anything not containing a word forming character. Could be some quoted text.
	/// </summary>
	public class InterlinearPunct : InterlinearItem
	{
		/// <summary>
		/// Marks text between words that carries no gloss; AfterText may replace BeforeText when
		/// displayed.
		/// </summary>
		public StringRange TextRange { get; set; }
		public string BeforeText;
		public string AfterText;
		/// <summary>
		/// True when every character is a phrase-gap character, which splits a clump.
		/// </summary>
		public bool PhraseGap;
	}
}

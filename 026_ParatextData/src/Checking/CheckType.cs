/*
 * Declares the fixed set of basic-check kinds as static Enum<CheckType> values, each made from a
 * name string, so code can name a check kind through a typed constant while the name string is
 * what the summary says is held in the checking status file, denials and results. Each string
 * matches its field name exactly. Adding a kind takes only one more field of the same form.
 * Changing an existing string changes the name that kind carries, so it would no longer match
 * names already held in those places.
 */
using PtxUtils;

namespace Paratext.Data.Checking
{
	/// <summary>
	/// Kind of basic check, held by name (in the checking status file, denials and results).
	/// </summary>
	public sealed class CheckType : EnumType
	{
		public static readonly Enum<CheckType> Capitalization = new Enum<CheckType>("Capitalization");
		public static readonly Enum<CheckType> ChapterVerse = new Enum<CheckType>("ChapterVerse");
		public static readonly Enum<CheckType> Character = new Enum<CheckType>("Character");
		public static readonly Enum<CheckType> Marker = new Enum<CheckType>("Marker");
		public static readonly Enum<CheckType> MatchedPairs = new Enum<CheckType>("MatchedPairs");
		public static readonly Enum<CheckType> Numbers = new Enum<CheckType>("Numbers");
		public static readonly Enum<CheckType> ParagraphFinalPunctuation = new Enum<CheckType>("ParagraphFinalPunctuation");
		public static readonly Enum<CheckType> Punctuation = new Enum<CheckType>("Punctuation");
		public static readonly Enum<CheckType> Quotation = new Enum<CheckType>("Quotation");
		public static readonly Enum<CheckType> QuotationTypes = new Enum<CheckType>("QuotationTypes");
		public static readonly Enum<CheckType> QuotedText = new Enum<CheckType>("QuotedText");
		public static readonly Enum<CheckType> Reference = new Enum<CheckType>("Reference");
		public static readonly Enum<CheckType> RepeatedWord = new Enum<CheckType>("RepeatedWord");
		public static readonly Enum<CheckType> Schema = new Enum<CheckType>("Schema");
		public static readonly Enum<CheckType> SentenceFinalCapitalization = new Enum<CheckType>("SentenceFinalCapitalization");
		public static readonly Enum<CheckType> StylesCapitalization = new Enum<CheckType>("StylesCapitalization");
	}
}

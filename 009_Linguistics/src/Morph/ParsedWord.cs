/*
 * Holds one analysis of a word as its root and inflection set, plus three mutable fields that the
 * constructor leaves unset.
 */
namespace Linguistics.Morph
{
	public sealed class ParsedWord
	{
		public readonly string Word;
		public readonly Root Root;
		public readonly InflSet InflSet;

		public Item GlossItem;
		public int MatchCount;
		public int SrcCount;

		public ParsedWord(string word, Root root, InflSet inflSet)
		{
			Word = word;
			Root = root;
			InflSet = inflSet;
		}
	}
}

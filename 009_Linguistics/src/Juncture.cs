/*
 * Holds the counts JunctureFinder gathers for a source and a target item: verses in the corpus,
 * verses with each item, verses with both, and their catalogs.
 */
namespace Linguistics
{
	public class Juncture
	{
		public Catalog SrcCatalog;
		public Catalog TrgtCatalog;

		public Item SrcItem;
		public Item TrgtItem;

		public int SrcCount;
		public int TrgtCount;
		public int MatchCount;

		public int VerseCount;

		public Juncture(Catalog srcCatalog, Catalog trgtCatalog, Item srcItem, Item trgtItem,
			int verseCount, int srcCount, int trgtCount, int matchCount)
		{
			SrcCatalog = srcCatalog;
			TrgtCatalog = trgtCatalog;

			SrcItem = srcItem;
			TrgtItem = trgtItem;

			VerseCount = verseCount;
			SrcCount = srcCount;
			TrgtCount = trgtCount;
			MatchCount = matchCount;
		}
	}
}

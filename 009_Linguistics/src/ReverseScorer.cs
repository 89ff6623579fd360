namespace Linguistics
{
	/// <summary>
	/// Decorator for the <see cref="Scorer"/> class that bypasses the source-target
	/// expectation by reversing the source and target thereby giving-back the
	/// expected meaning of source and target.
	/// </summary>
	public class ReverseScorer : Scorer
	{
		readonly Scorer scorer;

		/// <summary>
		/// Initializes a new instance of the <see cref="ReverseScorer"/> class.
		/// </summary>
		/// <param name="scorer">The scorer.</param>
		public ReverseScorer(Scorer scorer)
		{
			this.scorer = scorer;
		}

		public double Score(Juncture juncture)
		{
			return scorer.Score(ReverseJuncture(juncture));
		}

		public double Score(Item srcItem, Item trgtItem, int verseCount,
			int srcCount, int trgtCount, int matchCount)
		{
			// The counts are swapped along with the items, so the wrapped scorer sees a consistent
			// reversed pair.
			return scorer.Score(trgtItem, srcItem, verseCount, trgtCount,
				srcCount, matchCount);
		}

		public bool IsViable(Juncture juncture)
		{
			return scorer.IsViable(ReverseJuncture(juncture));
		}

		public bool IsViable(int srcCount, int trgtCount)
		{
			return scorer.IsViable(trgtCount, srcCount);
		}

		static Juncture ReverseJuncture(Juncture junc)
		{
			// The catalogs, the items and their counts are all swapped.
			return new Juncture(junc.TrgtCatalog, junc.SrcCatalog, junc.TrgtItem, junc.SrcItem,
				junc.VerseCount, junc.TrgtCount, junc.SrcCount, junc.MatchCount);
		}
	}
}

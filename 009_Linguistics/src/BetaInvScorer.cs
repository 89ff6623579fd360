using System;

using PtxUtils;

namespace Linguistics
{
	//---------------------------------------------------------------------------------
	//
	// Beta-inv scoring: the main idea here is to try to calibrate, in a sense,
	// match counts with respect to the rest of the corpus. When looking at a
	// particular isolated juncture (src item, trgt item, src count, trgt count,
	// progressive count, and verse count), if we see a high number of matches
	// for the things, is that -- in the larger context -- a lot? Is it typical?
	// Is it probable? Those are the sorts of questions that this scorer seeks
	// to answer.
	//
	// It does this by using the beta-inverse statistical function. Most
	// straightforwardly, we can use beta-inverse(prog, srccount) to see where
	// the progressive count is on a range [0..1] compared to the probability
	// that we should have seen this particular progressive count. This gives
	// us a sense of the significance of the progressive count.
	//
	// The second half of the metric compares the probability inverses to
	// themselves. We use beta-inverse to compare the source count and trgt count,
	// which is in essence a measure of randomness -- it gives us a sense of how
	// different the src and trgt counts are. The closer the values are to being
	// the same, the less randomness, and hence the more likely that the junction
	// is correct. We then combine the two values (a probability of significance
	// and a probability of rankedness/randomness/whatever you want to call it)
	// to get a single figure of how likely/corect this junctures is compared
	// to the rest of the corpus.
	//
	// In particular, given our four values Src, Trgt, Prog, and Verse,
	// we will compute for the paper:
	//
	//      A = beta-inverse(prog, src)
	//		B = beta-inverse(prog, trgt)
	//      C = beta-inverse(trgt, verse)
	//      D = beta-inverse(src, verse)
	//    score = (A - C) / (1 - C) * ((B - D) / (1 - D)) ^ (1 / gamma)
	//
	// Gamma is used to find the root of the progressive counts as compared
	// to the src & trgt counts. Gamma is initialized to 3.
	//
	// There are two methods available: Score(Juncture) and IsViable(Juncture).
	//
	// The main method to use is Score(Juncture). This returns a double,
	// higher is better.
	// The scorer arguably may sometimes give scores to incorrect junctures
	// that are higher than for correct ones. When this happens, it is a
	// failure on the part of the correspondence algorithm.
	//
	// There is a slower but possibly more accurate method, in the Bayesian
	// Engine. The idea here is to actually add or take away junctures and
	// get better statistical measures to improve the score.
	//
	//			ScoreBayes()
	//
	// The other method is IsViable(Juncture). It is a quick method to
	// determine if a juncture is or isn't likely to be correct.
	//
	//---------------------------------------------------------------------------------
	/// <summary>
	/// This is an initial attempt to assign a score to junctures. It is
	/// based on Beta-inverse.
	/// </summary>
	public class BetaInvScorer : Scorer
	{
		private double gamma = 3;

		public double PhrasePenalty = 0.8;

		/// ------------------------------------------------------------------------------------
		public double Gamma
		{
			set { gamma = value; }
		}

		public double Score(Juncture junc)
		{
			return Score(junc.SrcItem, junc.TrgtItem,
				junc.VerseCount, junc.SrcCount, junc.TrgtCount, junc.MatchCount);
		}

		public bool IsViable(Juncture junc)
		{
			int matchCount = junc.MatchCount;
			int srcCount = junc.SrcCount;
			int trgtCount = junc.TrgtCount;
			int verseCount = junc.VerseCount;

			// We assume a min of 2 matches, because the
			// overwhelming way to overfit here is
			// with one-to-one junctures that happen
			// once. That would score just great, but
			// obviously it's wrong.
			// If multiple one-to-ones are actually
			// correct, they won't get removed (more than
			// once!) by this filter and will get incorporated
			// into higher junctures.
			if (matchCount < 2)
				return false;

			double srcScore = BetaInvFunction.BetaInv(matchCount, srcCount);
			double trgtScore = BetaInvFunction.BetaInv(matchCount, trgtCount);

			double t1gt2 = BetaInvFunction.BetaInv(trgtCount, verseCount);
			double s1gt2 = BetaInvFunction.BetaInv(srcCount, verseCount);

			// The source term uses the target-versus-verse baseline, as in Score. Each term is
			// rescaled so that 0 is the baseline and 1 is certainty.
			srcScore = (srcScore - t1gt2) / (1 - t1gt2);

			// These thresholds are stricter than Score's, which only rejects terms below or at
			// zero.
			if (srcScore < 0.05)
				return false;

			trgtScore = (trgtScore - s1gt2) / (1 - s1gt2);

			if (trgtScore < 0.01)
				return false;

			return true;
		}

		/// <summary>
		/// An easier to use finder if you don't care about srcCount (for example in Bayesian which can mix it up)
		/// </summary>
		public bool IsViable(int srcCount, int trgtCount)
		{
			// Integer counts are cast to double so the ratio is not truncated; e.g. 3 of 40 gives
			// 0.075 and is viable.
			return (((double)trgtCount) / ((double)srcCount) > 0.05);
		}

		public double Score(Item srcItem, Item trgtItem, int verseCount, int srcCount, int trgtCount, int matchCount)
		{
			// We assume a min of 2 matches, because the
			// overwhelming way to overfit here is
			// with one-to-one junctures that happen
			// once. That would score just great, but
			// obviously it's wrong.
			// If multiple one-to-ones are actually
			// correct, they won't get removed (more than
			// once!) by this filter and will get incorporated
			// into higher junctures.
			if (matchCount < 2)
				return 0;

			double srcScore = BetaInvFunction.BetaInv(matchCount, srcCount);
			double trgtScore = BetaInvFunction.BetaInv(matchCount, trgtCount);

			double t1gt2 = BetaInvFunction.BetaInv(trgtCount, verseCount);
			double s1gt2 = BetaInvFunction.BetaInv(srcCount, verseCount);

			// Matches no more likely than the baseline give a negative term and a zero score.
			srcScore = (srcScore - t1gt2) / (1 - t1gt2);

			if (srcScore < 0)
				return 0;

			trgtScore = (trgtScore - s1gt2) / (1 - s1gt2);

			if (trgtScore <= 0)
				return 0;

			// Example with gamma 3: a trgtScore of 0.125 becomes 0.5, which softens the target
			// term.
			var gammaRoot = Math.Pow(trgtScore, 1 / gamma);
			var result = srcScore * gammaRoot;
			// Two-sided lemma matches are much more likely to be correct than one-sided ones
			bool isSrcLemmaOrStemOrMorph = srcItem is LemmaItem || srcItem is StemItem || srcItem is Linguistics.Morph.MorphGroup;
			bool isTrgtLemmaOrStemOrMorph = trgtItem is LemmaItem || trgtItem is StemItem || trgtItem is Linguistics.Morph.MorphGroup;
			// Both sides lemma, stem or morph group gives a factor of 0.8; one side only gives 0.7.
			if (isSrcLemmaOrStemOrMorph && isTrgtLemmaOrStemOrMorph)
				result *= 0.8;
			else if (isSrcLemmaOrStemOrMorph || isTrgtLemmaOrStemOrMorph)
				result *= 0.7;

			// Phrase matches are much more likely to be incorrect than other matches
			if (trgtItem is PhraseItem || srcItem is PhraseItem)
				result *= PhrasePenalty;

			return result;
		}
	}
}

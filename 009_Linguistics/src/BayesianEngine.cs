using System;
using System.Collections.Generic;
using System.Linq;

namespace Linguistics
{
	/// <summary>
	/// This is an engine that uses a Bayesian algorithm to score the junctures, and then pick those
	/// with the highest score. Its algorithm is: pick highest scoring juncture according to
	/// junction scorer (we take the top 5). Run correspondence algo on source verses minus
	/// verses found in highest scoring juncture(s), and then run (separately) with target
	/// verses -- then see which score is higher.
	/// </summary>
	public sealed class BayesianEngine
	{
		private readonly CatalogSet srcCatalogSet;
		private readonly CatalogSet trgtCatalogSet;
		private readonly BetaInvScorer scorer;

		private readonly Dictionary<Item, ScoredJuncture> sjuncCache;

		/// ------------------------------------------------------------------------------------
		public BayesianEngine(CatalogSet srcCatalogSet, CatalogSet trgtCatalogSet)
		{
			this.srcCatalogSet = srcCatalogSet;
			this.trgtCatalogSet = trgtCatalogSet;
			scorer = new BetaInvScorer();
			this.sjuncCache = new Dictionary<Item, ScoredJuncture>();
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// This is the primary method to use -- it scores using the prescorer, and then does
		/// the extra Bayesian scoring down to the top 5.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public List<ScoredJuncture> ScoreBayes(Item srcItem, List<Juncture> junctures, bool debug)
		{
			var bayesJuncs = new List<BayesJunc>(junctures.Count);
			foreach (Juncture junc in junctures)
				bayesJuncs.Add(new BayesJunc(junc, scorer.Score(junc)));
			// Descending prescore order, so the loop in ScoreFullBayesian re-scores the five best
			// prescored junctures.
			bayesJuncs.Sort(new BayesJuncPrescoreComparer());

			ScoreFullBayesian(srcItem, bayesJuncs, debug);

			// Assemble the scored junctures to hand back to the caller.
			var scoredJuncs = new List<ScoredJuncture>(bayesJuncs.Count);
			foreach (var bjunc in bayesJuncs)
			{
				// Junctures outside the top five, or skipped for conflicts, keep their prescore
				// divided by 1000; a prescore of 0.6 is reported as 0.0006.
				if (bjunc.Scored)
					scoredJuncs.Add(new ScoredJuncture(bjunc.Juncture, bjunc.Score));
				else
					scoredJuncs.Add(new ScoredJuncture(bjunc.Juncture, bjunc.Prescore / 1000));
			}

			return scoredJuncs;
		}

		/// ------------------------------------------------------------------------------------
		private void ScoreFullBayesian(Item srcItem, List<BayesJunc> bayesJuncs, bool debug)
		{
			// Gamma 10 takes a tenth root of the target term, so it pulls competitor scores toward
			// the source term more than the default gamma of 3 does.
			var srcCatalog = srcCatalogSet[srcItem.GetType()];
			var bayesScorer = new BetaInvScorer();
			bayesScorer.Gamma = 10;
			var srcJF = new JunctureFinder(srcCatalogSet, srcCatalogSet, bayesScorer);
			var trgtJF = new JunctureFinder(trgtCatalogSet, trgtCatalogSet, bayesScorer);

			// Only the first five entries are considered, and entries already marked Scored are
			// skipped.
			for (int juncIdx = 0; juncIdx < bayesJuncs.Count && juncIdx < 5; juncIdx++)
			{
				var juncOurs = bayesJuncs[juncIdx];
				if (juncOurs.Scored)
					continue; // already done

				var srcVerseSeqIds = srcCatalog.Reverse.LookupItemVerseSeqIds(srcItem);
				var trgtVerseSeqIds = juncOurs.Juncture.TrgtCatalog.Reverse.LookupItemVerseSeqIds(juncOurs.Juncture.TrgtItem);
				// Competitors are searched for only in verses where both the source item and this
				// target item occur.
				var verseSeqIds = ReverseCatalog.Intersection(srcVerseSeqIds, trgtVerseSeqIds);

				// For the src and taget, iterate through a list of junctures excluding the
				// winning verses. We are looking for competitors for the winner.
				var allExclusions = new List<Exclusion>();
				var src_JOs = srcJF.FindJunctures(null, null, verseSeqIds);
				foreach (var juncSrc in src_JOs)
					allExclusions.Add(new Exclusion(juncSrc.TrgtCatalog.Reverse.LookupItemVerseSeqIds(juncSrc.TrgtItem),
													juncSrc.TrgtCatalog, juncSrc.TrgtItem, bayesScorer.Score(juncSrc), true));
				var trgt_JOs = trgtJF.FindJunctures(null, null, verseSeqIds);
				foreach (var juncTrgt in trgt_JOs)
					allExclusions.Add(new Exclusion(juncTrgt.TrgtCatalog.Reverse.LookupItemVerseSeqIds(juncTrgt.TrgtItem),
													juncTrgt.TrgtCatalog, juncTrgt.TrgtItem, bayesScorer.Score(juncTrgt), false));
				// Exclusion sorts by descending score, so the strongest competitors are tried
				// first.
				allExclusions.Sort();

				// Remove vers found in highest scoring junctures, from src and trgt, and then calculate another src<=>trgt correspondence.
				int[] exclVerseSeqIds = new int[] { };
				int numExcluded = 0;
				bool conflictsFound = false;
				foreach (var excl in allExclusions)
				{
					// Make sure that the exclusion doesn't include either of the the items from the original job
					if (excl.IsSrcItem && Overlaps(excl.Catalog, srcCatalog, excl.Item, srcItem))
						continue;
					if (!excl.IsSrcItem && Overlaps(excl.Catalog, juncOurs.Juncture.TrgtCatalog, excl.Item, juncOurs.Juncture.TrgtItem))
						continue;

					// Set even when the exclusion is later rejected, which tells apart "no
					// competitors" from "all competitors rejected".
					conflictsFound = true;

					// Kept so a rejected exclusion can be rolled back on both sides.
					var oldSrcVerseSeqIds = srcVerseSeqIds;
					var oldTrgtVerseSeqIds = trgtVerseSeqIds;
					srcVerseSeqIds = ReverseCatalog.Difference(srcVerseSeqIds, excl.VerseSeqIds);

					// Don't allow exclusions that will remove the vast majority of source
					// texts leaving none to process. But do allow them if this is the
					// first exclusion so that we can score something. Since the excluded
					// items are sorted so that the best get excluded first, we'll always
					// have allowed exclusions to be the first ones.
					if (srcVerseSeqIds.Length < 4 ||
						(srcVerseSeqIds.Length < juncOurs.Juncture.SrcCount / 4 && numExcluded > 0))
					{
						srcVerseSeqIds = oldSrcVerseSeqIds;
						trgtVerseSeqIds = oldTrgtVerseSeqIds;
						break;
					}
					// The target side is narrowed only after the source check passes, so the
					// rollback restores a consistent pair.
					trgtVerseSeqIds = ReverseCatalog.Difference(trgtVerseSeqIds, excl.VerseSeqIds);

					exclVerseSeqIds = ReverseCatalog.Union(exclVerseSeqIds, excl.VerseSeqIds);

					if (debug) Console.WriteLine("   x,{0},{1}", excl.Item, excl.Score);

					// Cap out at 3 exclusion sets for efficiency sake
					numExcluded++;
					// At most three exclusions are applied to each juncture.
					if (numExcluded >= 3)
						break;
				}

				// Every competitor was rejected, so no re-score is possible; the juncture stays
				// unscored and keeps its scaled prescore.
				if (numExcluded == 0 && conflictsFound)
				{
					if (debug) Console.WriteLine("{0},{1},-,{2},{3},{4},{5}",
						srcItem, juncOurs.Juncture.TrgtItem, srcVerseSeqIds.Length, trgtVerseSeqIds.Length,
						juncOurs.Juncture.MatchCount, juncOurs.Prescore);
					continue;
				}
				var numMatches = ReverseCatalog.CountIntersections(srcVerseSeqIds, trgtVerseSeqIds);
				// The verse count shrinks by the size of the union of excluded verses, so verses
				// shared by two exclusions are counted once.
				var score = scorer.Score(srcItem, juncOurs.Juncture.TrgtItem,
					juncOurs.Juncture.VerseCount - exclVerseSeqIds.Length,
					srcVerseSeqIds.Length, trgtVerseSeqIds.Length, numMatches);
				if (debug) Console.WriteLine("{0},{1},{2},{3},{4},{5},{6}",
					srcItem, juncOurs.Juncture.TrgtItem, juncOurs.Juncture.VerseCount - exclVerseSeqIds.Length,
					srcVerseSeqIds.Length, trgtVerseSeqIds.Length, numMatches, score);
				juncOurs.Score = score;
				juncOurs.Scored = true;
			}
		}

		/// <summary>
		/// Two items overlap when they share words, share an origin entry, or occupy the same text
		/// span in a shared verse. The word and phrase cases are settled by item equality alone,
		/// before any catalog lookup.
		/// </summary>
		private static bool Overlaps(Catalog catA, Catalog catB, Item ia, Item ib)
		{
			var iaword = ia is WordItem;
			var ibword = ib is WordItem;
			if (iaword && ibword)
				return ia.Equals(ib);

			var iaphrase = ia as PhraseItem;
			var ibphrase = ib as PhraseItem;
			if (iaphrase != null && ibphrase != null)
			{
				for (int i = 0; i < iaphrase.Items.Length; i++)
				{
					if (Array.IndexOf(ibphrase.Items, iaphrase.Items[i]) != -1)
						return true;
				}
				return false;
			}

			if (iaword && ibphrase != null)
			{
				var words = ibphrase.Items;
				return (Array.IndexOf(words, ia) != -1);
			}

			if (ibword && iaphrase != null)
			{
				var words = iaphrase.Items;
				return (Array.IndexOf(words, ib) != -1);
			}

			// These lookups return null for items that are missing from the catalog.
			var enta = catA[ia];
			var entb = catB[ib];	// points to the entry numbers

			// Explicit cases: 1)
			if (catA.Origin == catB && ibword)
			{
				var results = catA.Reverse.LookupItemOriginEntries(enta);
				return results.Contains(entb);
			}
			// 2)
			if (catB.Origin == catA && iaword)
			{
				var results = catB.Reverse.LookupItemOriginEntries(entb);
				return results.Contains(enta);
			}

			// Explicit 3: src lemma/stem, trgt phrase
			if (iaphrase != null && catB.Origin != null && catB.Origin.ItemType == typeof(WordItem))
			{
				var result = catB.Reverse.LookupItemOriginEntries(entb);
				for (int i = 0; i < result.Count; i++)
				{
					var words = iaphrase.Items;
					if (Array.IndexOf(words, result[i].Item) != -1)
						return true;
				}
				return false;
			}

			// Explicit 4: trgt lemma/stem, src phrase
			if (ibphrase != null && catA.Origin != null && catA.Origin.ItemType == typeof(WordItem))
			{
				var result = catA.Reverse.LookupItemOriginEntries(enta);
				for (int i = 0; i < result.Count; i++)
				{
					var words = ibphrase.Items;
					if (Array.IndexOf(words, result[i].Item) != -1)
						return true;
				}
				return false;
			}

			// Explicit 5: both src and trgt have different parents that are words, which means this is a lemma and a corresponding stem
			if (catA.Origin != null && catA.Origin == catB.Origin && catA.Origin.ItemType == typeof(WordItem))
			{
				var aparent = catA.Reverse.LookupItemOriginEntries(enta);
				var bparent = catB.Reverse.LookupItemOriginEntries(entb);
				for (int i = 0; i < aparent.Count; i++)
				{
					if (bparent.Contains(aparent[i]))
						return true;
				}
				return false;
			}

			// Both the given entries point to verses instances; look for common verses; if
			// there are any we examine to see if the given item occur at the same place
			// in the verse. If so, we declare that they overlap. This algorithm is
			// approximate, but I don't believe it can ever say that two things overlap
			// when they don't. Any error will be in the other direction.
			var verses = ReverseCatalog.Intersection(catA.Reverse.LookupItemVerseSeqIds(ia), catB.Reverse.LookupItemVerseSeqIds(ib));
			// Overlap is true only when an instance of each entry covers intersecting character
			// spans in the same verse.
			foreach (int vseq in verses)
			{
				var instancesA = catA.GetVerseInstances(vseq);
				var instancesB = catB.GetVerseInstances(vseq);
				var selectedA = instancesA.Where(inst => inst.Entry == enta).ToList();
				var selectedB = instancesB.Where(inst => inst.Entry == entb).ToList();
				foreach (var instA in selectedA)
				{
					if (selectedB.Any(instB => Instance.Overlaps(instA, instB)))
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A prescored juncture that is optionally re-scored; Score is meaningful only when Scored
		/// is true.
		/// </summary>
		private sealed class BayesJunc
		{
			public readonly Juncture Juncture;
			public readonly double Prescore;
			public double Score;
			public bool Scored;

			public BayesJunc(Juncture junc, double prescore)
			{
				Juncture = junc;
				Prescore = prescore;
				this.Scored = false;
			}
		}

		private class BayesJuncPrescoreComparer : IComparer<BayesJunc>
		{
			public int Compare(BayesJunc x, BayesJunc y)
			{
				// Arguments are swapped to give a descending order.
				return y.Prescore.CompareTo(x.Prescore);
			}
		}

		private sealed class Exclusion : IComparable
		{
			public readonly int[] VerseSeqIds;
			public readonly Catalog Catalog;
			public readonly Item Item;
			public readonly double Score;
			public readonly bool IsSrcItem;	// Used when intersecting exclusions

			public Exclusion(int[] verseSeqIds, Catalog catalog, Item item, double score, bool isSrcItem)
			{
				VerseSeqIds = verseSeqIds;
				Catalog = catalog;
				Item = item;
				Score = score;
				IsSrcItem = isSrcItem;
			}

			public int CompareTo(object obj)
			{
				var other = (Exclusion)obj;
				// Reversed comparison, so List.Sort puts the highest score first.
				return other.Score.CompareTo(Score); // inverted order
			}
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using SIL.Scripture;

namespace Linguistics
{
	public class GlossingEngine
	{
		public enum Algorithms
		{
			Simple,
			Bayes,
			/// <summary>Like Simple, but each score is weighed by the share of the source item's
			/// verses that the target item fills, so a gloss that covers its quota of verses wins
			/// over one that matches well in a few.</summary>
			Quota
		}

		private readonly CatalogSet trgtCatalogSet;
		private readonly Scorer scorer;
		public Algorithms Algorithm;

		public GlossingEngine(CatalogSet trgtCatalogSet, Scorer scorer)
		{
			this.trgtCatalogSet = trgtCatalogSet;
			this.scorer = scorer;
		}

		public List<VerseResult> GlossVerses(List<VerseRef> verseRefs)
		{
			List<object> verseSeqIds = VerseRefsToVerseCollection(verseRefs);
			return GlossVerses(verseSeqIds);
		}

		public static List<object> VerseRefsToVerseCollection(List<VerseRef> verseRefs)
		{
			// prerequisite: source corpus is loaded and contains references to all verses in list
			Dictionary<object, object> verses = new Dictionary<object, object>(verseRefs.Count);
			foreach (VerseRef vr in verseRefs)
			{
				// Keys are English-versification strings, and the dictionary drops duplicate
				// references while keeping them unique.
				VerseRef vrClone = vr.Clone();  // don't destroy caller's original reference.
				// For glossing purpose, convert to English versification.
				if (vrClone.Versification != ScrVers.English)
				{
					vrClone.ChangeVersification(ScrVers.English);
				}
				verses[vrClone.ToString()] = "";
			}
			return verses.Keys.ToList();
		}

		/// <summary>
		/// Builds a one-entry source catalog whose single pseudo-word occurs in every requested
		/// verse, so its junctures score every target item across exactly those verses.
		/// </summary>
		public static CatalogSet CreateVersesCatalogSet(CatalogSet trgtCatalogSet, IEnumerable<object> verseRefs)
		{
			var versesCat = new Catalog(trgtCatalogSet.Corpus, typeof(GlossWordsItem));
			Entry wordsCatEntry = versesCat.GenerateEntry(GlossWordsItem.Item);
			foreach (object verseRef in verseRefs)
			{
				var instances = new List<Instance>(1);
				instances.Add(new Instance(wordsCatEntry, 0, 0));	// make the word appear in the verse
				int verseSeqId = trgtCatalogSet.Corpus.LookupVerseSeqId(verseRef);
				versesCat.AddVerseInstances(verseSeqId, instances);
			}

			versesCat.Seal();
			var srcCatalogSet = new CatalogSet(versesCat.Corpus);
			srcCatalogSet.AddCatalog(versesCat);
			return srcCatalogSet;
		}

		/// <summary>
		/// Go through verses one by one, glossing a highest relevent item in some catalog (the entry) in
		/// the catalog set with that verse.
		/// </summary>
		public List<VerseResult> GlossVerses(IEnumerable<object> verseRefs)
		{
			CatalogSet srcCatalogSet = CreateVersesCatalogSet(trgtCatalogSet, verseRefs);
			var junctureFinder = new JunctureFinder(srcCatalogSet, trgtCatalogSet, scorer);

			// Find junctures for GlossForm items
			List<Juncture> glossJunctures = junctureFinder.FindJunctures(GlossWordsItem.Item);

			// Do the actual gloss
			return GlossItem(srcCatalogSet, GlossWordsItem.Item, glossJunctures);
		}

		/// <summary>
		/// Describes how verses in a catalog is glossed with another item in a target catalog set
		/// using junctures between the catalog and catalog set.
		/// </summary>
		private List<VerseResult> GlossItem(CatalogSet srcCatalogSet, Item srcItem,
			List<Juncture> junctures)
		{
			// FindJunctures can return null when the item is absent; the loop below would then
			// throw.
			Catalog srcCat = srcCatalogSet[srcItem.GetType()];

			// Highest scores for juncture per target item, i.e. the strongest target items.
			var scoredJunctures =
				new Dictionary<Item, ScoredJuncture>(junctures.Count);

			// Simple algorithm: score each juncture according to Scorer criteria.
			// Bayes algorithm: score the junctures with the Bayesian engine.
			// Quota algorithm: the Simple score times the share of source verses matched.
			switch (Algorithm)
			{
			case Algorithms.Quota:
				foreach (Juncture juncture in junctures)
				{
					double share = juncture.SrcCount == 0 ? 0 : juncture.MatchCount / (double)juncture.SrcCount;
					scoredJunctures.Add(juncture.TrgtItem, new ScoredJuncture(juncture, scorer.Score(juncture) * share));
				}
				break;
			case Algorithms.Simple:
				foreach (Juncture juncture in junctures)
				{
					double score = scorer.Score(juncture);
					// Add throws if two junctures share a target item, which works only because
					// each target item yields one juncture per source item.
					scoredJunctures.Add(juncture.TrgtItem, new ScoredJuncture(juncture, score));
				}
				break;
			case Algorithms.Bayes:
				var bayesianEngine = new BayesianEngine(srcCatalogSet, trgtCatalogSet);
				List<ScoredJuncture> scoredJunctureList = bayesianEngine.ScoreBayes(srcItem,
					junctures, false);
				foreach (ScoredJuncture sj in scoredJunctureList)
				{
					scoredJunctures.Add(sj.Juncture.TrgtItem, sj);
				}
				break;
			}

			// Now go through the verses results for the source catalog, and for each verse, we look
			// if there is a target catalog item available for that verse.
			var result = new List<VerseResult>();
			foreach (int srcVerseSeqId in srcCat.Reverse.LookupItemVerseSeqIds(srcItem))
			{
				double highestScore = 0;
				Instance highestInstance = null;

				// Pick the strongest item out of the target catalog set that we have within this verse.
				foreach (Catalog trgtCat in trgtCatalogSet.Catalogs)
				{
					foreach (Instance trgtInstance in trgtCat.GetVerseInstances(srcVerseSeqId))
					{
						if (scoredJunctures.TryGetValue(trgtInstance.Entry.Item, out ScoredJuncture sj))
						{
							// The first scored instance is always taken even with a score of 0;
							// ties keep the earlier one. A verse with no match gets a null
							// instance and a score of 0.
							if ((highestInstance == null) || (sj.Score > highestScore))
							{
								highestScore = sj.Score;
								highestInstance = trgtInstance;
							}
						}
					}
				}

				result.Add(new VerseResult(
					trgtCatalogSet.Corpus.Verses[srcVerseSeqId], highestInstance, highestScore));
			}

			// Collect the items of selected results that are derived instances, then set each
			// result to the derived instance whose origin instance matches the selected instance.
			var dontDisturb = new HashSet<Item>();
			// Derived instances such as lemmas chosen directly are recorded here, so only those
			// items may replace their origin word below.
			foreach (VerseResult vr in result)
			{
				if (vr.Instance is DerivedInstance)
				{
					dontDisturb.Add(vr.Instance.Entry.Item);
				}
			}
			// Fix up stemmed words
			foreach (VerseResult vr in result)
			{
				foreach (Catalog trgtCat in trgtCatalogSet.Catalogs)
				{
					if (trgtCat.Origin != null)
					{
						foreach (Instance instance in trgtCat.GetVerseInstances(vr.Verse))
						{
							// Only derived instances built from the exact chosen instance object
							// qualify, so reference identity is required here.
							if (instance is DerivedInstance di
								&& ReferenceEquals(di.OriginInstance, vr.Instance)
								&& dontDisturb.Contains(instance.Entry.Item))
							{
								vr.Instance = instance;
							}
						}
					}
				}
			}
			return result;
		}

		sealed class GlossWordsItem : Item
		{
			/// <summary>
			/// Singleton used only as the catalog key; it never has to equal any real word.
			/// </summary>
			public static readonly GlossWordsItem Item = new GlossWordsItem();

			private GlossWordsItem()
			{
			}

			public override string ToString()
			{
				return "Gloss Words";
			}
		}
	}
}

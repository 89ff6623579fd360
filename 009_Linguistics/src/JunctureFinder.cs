using System.Collections.Generic;

namespace Linguistics
{
	/// <summary>
	/// The juncture finder is responsible for finding junctures between items in a source catalog
	/// and all items in a target catalog set.
	/// </summary>
	public sealed class JunctureFinder
	{
		/// <summary>
		/// Statistics kept for an entry of the target catalog while looking for junctures:
		/// the number of verses in which the entry occurs together with the source item.
		/// </summary>
		private sealed class EntryStat
		{
			/// <summary>
			/// The entry in the target catalog.
			/// </summary>
			public readonly Entry Entry;

			/// <summary>
			/// Count of verses with a match.
			/// </summary>
			public int MatchCount;

			/// <summary>
			/// Last verse considered to extend the match count.
			/// </summary>
			public int LastVerseSeqId;

			/// <summary>
			/// Reference to the next in a linked list of entry stats.
			/// </summary>
			public EntryStat Next;

			/// <summary>
			/// Construct the object.
			/// </summary>
			public EntryStat(Entry entry)
			{
				this.Entry = entry;
				this.MatchCount = 0;
				// -1 never matches a real verse id, so the first verse seen always counts.
				this.LastVerseSeqId = -1;
			}
		}

		/// <summary>
		/// The source catalog set.
		/// </summary>
		private readonly CatalogSet srcCatalogSet;

		/// <summary>
		/// The target catalog set.
		/// </summary>
		private readonly CatalogSet trgtCatalogSet;
		private readonly Scorer scorer;

		/// <summary>
		/// Construct a juncture finder for specific source and target catalog sets.
		/// </summary>
		public JunctureFinder(CatalogSet srcCatalogSet, CatalogSet trgtCatalogSet, Scorer scorer)
		{
			this.srcCatalogSet = srcCatalogSet;
			this.trgtCatalogSet = trgtCatalogSet;
			this.scorer = scorer;
		}

		/// <summary>
		/// Return the list of junctures for all items in the target catalog set for an item in
		/// the source catalog.
		/// </summary>
		/// <param name="item">An item from the source catalog to match against in the
		/// target catalog set.</param>
		public List<Juncture> FindJunctures(Item item)
		{
			Catalog srcCat = srcCatalogSet[item.GetType()];
			if (srcCat == null)
			{
				return null;
			}
			Entry srcEntry = srcCat[item];
			return (srcEntry != null ? FindJunctures(srcEntry) : null);
		}

		/// <summary>
		/// Return the list of junctures for all items in the target catalog set for an entry in
		/// the source catalog.
		/// </summary>
		public List<Juncture> FindJunctures(Entry entry)
		{
			Catalog srcCat = srcCatalogSet[entry.Item.GetType()];
			if (srcCat == null)
			{
				return null;
			}

			int[] verseSeqIds = srcCat.Reverse.LookupItemVerseSeqIds(entry.Item);
			return FindJunctures(srcCat, entry.Item, verseSeqIds);
		}

		/// <summary>
		/// Return the list of junctures for all items in the target catalog set for an item
		/// which is found in the specified verses.
		/// </summary>
		public List<Juncture> FindJunctures(Catalog srcCat, Item srcItem, int[] verseSeqIds)
		{
			var junctures = new List<Juncture>();

			foreach (Catalog trgtCat in trgtCatalogSet.Catalogs)
			{
				// Set up keeping track of entries in the catalog, which includes the match count
				// as well as a linked stack of the entries seen.
				var entries = new EntryStat[trgtCat.Entries.Count];
				EntryStat firstEntryStat = null;

				// First identify the verses where item occurs in the source catalog.
				// We look for instances in the target catalog for each of the verses
				for (int verseIndex = 0; verseIndex < verseSeqIds.Length; ++verseIndex)
				{
					int verseSeqId = verseSeqIds[verseIndex];

					// For each instance, find entries that match and add to entries list.
					foreach (Instance trgtInstance in trgtCat.GetVerseInstances(verseSeqId))
					{
						// Pre-filters by the source verse count and the target's total count
						// before any juncture is built.
						if (!scorer.IsViable(verseSeqIds.Length, trgtInstance.Entry.Count))
						{
							continue;
						}
						EntryStat es = entries[trgtInstance.Entry.SeqId];
						if (es == null)
						{
							es = new EntryStat(trgtInstance.Entry);
							entries[trgtInstance.Entry.SeqId] = es;
							// Push entry on top of entry stat stack.
							es.Next = firstEntryStat;
							firstEntryStat = es;
						}
						// Count each verse only once per entry.
						if (es.LastVerseSeqId != verseSeqId)
						{
							++es.MatchCount;
							es.LastVerseSeqId = verseSeqId;
						}
					}
				}

				// Go through all entries found and return a list of the viable junctures.
				for (EntryStat stat = firstEntryStat; stat != null; stat = stat.Next)
				{
					// The verse count is the whole corpus, not the source verse set.
					var juncture = new Juncture(srcCat, trgtCat, srcItem, stat.Entry.Item,
						trgtCat.Corpus.Verses.Count, verseSeqIds.Length,
						stat.Entry.Count, stat.MatchCount);
					if (scorer.IsViable(juncture))
					{
						junctures.Add(juncture);
					}
				}
			}
			return junctures;
		}
	}
}

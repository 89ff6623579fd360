/*
 * Indexes where each item of one type occurs across a sealed corpus. Each distinct item gets an
 * Entry numbered in creation order, and each verse slot holds the Instances found in that verse.
 * Callers first create entries with GenerateEntry and fill verses with AddVerseInstances, then
 * call Seal. Seal counts, for each entry, the verses it appears in, and can prune entries and
 * their instances with a filter. After sealing, both building methods throw, and lookups go by
 * item, by verse or through the lazily built Reverse.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Linguistics
{
	public sealed class Catalog
	{
		public delegate bool PruneFilterDelegate(Entry entry);

		public readonly Corpus Corpus;
		public readonly Type ItemType;
		public readonly Catalog Origin;
		/// <summary>
		/// There is one slot per corpus verse, indexed by verse sequence id; a null slot means
		/// nothing was added for that verse.
		/// </summary>
		readonly List<Instance>[] verseInstances;
		Dictionary<Item, Entry> itemToEntry;
		bool isSealed;
		List<Entry> entries;
		ReverseCatalog reverse;

		/// ------------------------------------------------------------------------------------
		public Catalog(Corpus corpus, Type itemType)
			: this(corpus, itemType, null)
		{
		}

		/// ------------------------------------------------------------------------------------
		public Catalog(Corpus corpus, Type itemType, Catalog origin)
		{
			// The verse count must be final, because the instance array is sized from it once,
			// here.
			if (!corpus.Sealed)
				throw new ArgumentException("Corpus is not sealed");
			Corpus = corpus;
			ItemType = itemType;
			Origin = origin;
			entries = new List<Entry>();
			itemToEntry = new Dictionary<Item, Entry>();
			verseInstances = new List<Instance>[corpus.Verses.Count];
			isSealed = false;
		}

		/// ------------------------------------------------------------------------------------
		public void Seal()
		{
			Seal(1);
		}

		/// ------------------------------------------------------------------------------------
		public void Seal(int minCount)
		{
			// A minCount of 1 or less skips pruning altogether, so entries that never appeared in
			// any verse keep a count of 0 and stay.
			if (minCount > 1)
				Seal(delegate (Entry e) { return e.Count >= minCount; });
			else
				Seal(null);
		}

		/// ------------------------------------------------------------------------------------
		public void Seal(PruneFilterDelegate filter)
		{
			// seen[i] holds the last verse that counted entry i, so Count is the number of
			// distinct verses that contain the entry, not the number of occurrences: an entry
			// found twice in verse 3 and once in verse 7 ends with 2. Indexing by SeqId relies on
			// entries being numbered 0..n-1, as GenerateEntry assigns them.
			var seen = new int[entries.Count];
			for (int i = 0; i < entries.Count; i++)
				seen[i] = -1;

			for (int verseSeqId = 0; verseSeqId < verseInstances.Length; verseSeqId++)
			{
				if (verseInstances[verseSeqId] == null)
					continue;
				foreach (Instance instance in verseInstances[verseSeqId])
				{
					if (seen[instance.Entry.SeqId] != verseSeqId)
					{
						instance.Entry.count++;
						seen[instance.Entry.SeqId] = verseSeqId;
					}
				}
			}

			// Counting must come before pruning, because a filter such as the minCount one reads
			// Entry.Count.
			if (filter != null)
				Prune(filter);
			isSealed = true;
		}

		/// ------------------------------------------------------------------------------------
		private void Prune(PruneFilterDelegate filter)
		{
			// Prune the verse instances
			for (int verseSeqId = 0; verseSeqId < verseInstances.Length; verseSeqId++)
			{
				if (verseInstances[verseSeqId] == null)
					continue;
				var keep = new List<Instance>(verseInstances[verseSeqId].Count);
				foreach (Instance instance in verseInstances[verseSeqId])
				{
					if (filter(instance.Entry))
						keep.Add(instance);
				}
				keep.TrimExcess();
				verseInstances[verseSeqId] = keep;
			}

			// Prune the entries
			var entryKeep = new List<Entry>(entries.Count);
			foreach (Entry entry in entries)
			{
				if (filter(entry))
				{
					// Kept entries are renumbered densely in their original order, so SeqIds
					// change after a prune: with counts 1,5,1,4 and minCount 2, the second and
					// fourth entries become SeqIds 0 and 1.
					entry.seqId = entryKeep.Count;
					entryKeep.Add(entry);
				}
			}
			entryKeep.TrimExcess();
			entries = entryKeep;

			// Correct the unisequence
			itemToEntry = new Dictionary<Item, Entry>(entries.Count);
			foreach (var entry in entries)
				itemToEntry.Add(entry.Item, entry);
		}

		[SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations",
			Justification="It's not that unexpected, actually")]
		public ReverseCatalog Reverse
		{
			get
			{
				// The reverse catalog is built on first access and cached, so later calls return
				// the same instance.
				if (reverse == null)
					GenerateReverse();
				return reverse;
			}
		}

		/// ------------------------------------------------------------------------------------
		public void GenerateReverse()
		{
			if (reverse == null)
				reverse = new ReverseCatalog(this);
		}

		public List<Entry> Entries
		{
			get { return entries; }
		}

		/// ------------------------------------------------------------------------------------
		public Entry GetEntryByItem(Item item)
		{
			Entry entry;
			// TryGetValue leaves entry null when the item is unknown, so callers get null rather
			// than an exception.
			itemToEntry.TryGetValue(item, out entry);
			return entry;
		}

		public Entry this[Item item]
		{
			get { return GetEntryByItem(item); }
		}

		/// ------------------------------------------------------------------------------------
		public List<Instance> GetVerseInstances(int verseSeqId)
		{
			if (verseSeqId < 0 || verseSeqId >= verseInstances.Length ||
				verseInstances[verseSeqId] == null)
			{
				// Out-of-range ids and verses with nothing added both yield a fresh empty list;
				// otherwise the stored list itself is returned, not a copy.
				return new List<Instance>(0);
			}
			return verseInstances[verseSeqId];
		}

		/// ------------------------------------------------------------------------------------
		public List<Instance> GetVerseInstances(Verse verse)
		{
			return GetVerseInstances(verse.SeqId);
		}

		/// ------------------------------------------------------------------------------------
		public void AddVerseInstances(int verseSeqId, List<Instance> instances)
		{
			if (isSealed)
				throw new InvalidOperationException("Catalog is sealed");
			// Each verse can be filled only once. The passed list is kept as it is, so later
			// changes to it by the caller show up in the catalog.
			if (verseInstances[verseSeqId] != null)
				throw new ArgumentException("Duplicate verse index added");
			instances.TrimExcess();
			verseInstances[verseSeqId] = instances;
		}

		/// ------------------------------------------------------------------------------------
		public Entry GenerateEntry(Item item)
		{
			if (isSealed)
				throw new InvalidOperationException("Catalog is sealed");
			// IsInstanceOfType also accepts subclasses of ItemType.
			if (!ItemType.IsInstanceOfType(item))
				throw new ArgumentException("Item is of incorrect type");
			Entry entry;
			if (!this.itemToEntry.TryGetValue(item, out entry))
			{
				// A new entry's SeqId is its index in entries. An item that is already present
				// returns its existing Entry, so repeated calls for one item return the same
				// object.
				entry = new Entry(item, entries.Count);
				this.itemToEntry[item] = entry;
				entries.Add(entry);
			}
			return entry;
		}
	}

	/// <summary>
	/// One occurrence of an entry in a verse, spanning from Index up to End, with End exclusive.
	/// </summary>
	public class Instance
	{
		public readonly Entry Entry;
		public readonly int Index;
		public readonly ushort Length;

		public Instance(Entry entry, int index, int length)
		{
			if (length > ushort.MaxValue)
				throw new ArgumentException("length (" + length + ") must fit inside an unsigned short");
			Entry = entry;
			Index = index;
			Length = (ushort)length;
		}

		public int End { get { return Index + Length; } }

		/// <summary>
		/// Spans are half-open, so touching spans do not overlap: [2,5) and [5,7) test 5 &lt; 5,
		/// which is false; [2,5) and [4,7) test 4 &lt; 5, which is true.
		/// </summary>
		public static bool Overlaps(Instance a, Instance b)
		{
			if (a.Index < b.Index)
				return b.Index < a.End;
			return a.Index < b.End;
		}
	}

	public sealed class Entry
	{
		public readonly Item Item;
		/// <summary>
		/// These are set only by Catalog: count by Seal, and seqId by GenerateEntry and Prune.
		/// </summary>
		internal ushort count;
		internal int seqId;

		internal Entry(Item item, int seqId)
		{
			Item = item;
			this.seqId = seqId;
			this.count = 0;
		}

		public int Count {
			get { return count; }
		}

		public int SeqId {
			get { return seqId; }
		}
	}
}

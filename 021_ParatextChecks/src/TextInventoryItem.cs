/*
 * Tallies where one text item occurs, verse by verse. AddReference counts each occurrence and
 * keeps one DetailedCount per verse in a list sorted by BBBCCCVVV, so the earliest verse comes
 * first. GetFilteredCount sums those per-verse counts over the verses a location filter accepts,
 * reusing the last sum until a different filter is passed or ResetFilter clears it. CombineItems
 * merges two items' sorted lists, and the class is its own comparer for the binary search.
 */
using System.Collections.Generic;
using System.Linq;
using Paratext.Data.Filters;
using SIL.Scripture;

namespace Paratext.Checks
{
	public class TextInventoryItem : IComparer<DetailedCount>
	{
		public string Text;
		private int count;
		private int filteredCount = 0;
		List<DetailedCount> references = new List<DetailedCount>();

		/// <summary>
		/// Index of the verse entry inserted most recently; further references to that same verse
		/// are counted without a binary search.
		/// </summary>
		int lastAddedIndex = -1;

		public void AddReference(VerseRef vref)
		{
			count++;
			if (lastAddedIndex == -1 || references[lastAddedIndex].VerseBCV != vref.BBBCCCVVV)
			{
				var newItem = new DetailedCount { VerseBCV = vref.BBBCCCVVV, Count = 1 };
				// A hit means the verse is already listed: its count goes up and the cached index
				// is left on the last inserted entry.
				int bestMatch = references.BinarySearch(newItem, this);
				if (bestMatch >= 0)
				{
					references[bestMatch].Count++;
					return;
				}

				// If BBBCCCVVV was not already in the list, the bitwise complement operator gives the
				// index of the first item in the list that's greater than it -- i.e. the position
				// where this item needs to be inserted into the list.
				lastAddedIndex = ~bestMatch; // set to be used as a guess next time for speed
				references.Insert(lastAddedIndex, newItem); // keep collection sorted so we get earliest reference first (useful for contextual spell checking)
				return;
			}
			references[lastAddedIndex].Count++;
		}

		public int Count => count;

		LocationFilter<TextInventoryItem> lastFilter;

		public int GetFilteredCount(LocationFilter<TextInventoryItem> locationFilter, ScrVers versification)
		{
			// A whole-book filter accepts every reference, so the total is returned without
			// scanning.
			if (locationFilter.FactoryFilterType == FactoryLocationFilterType.WholeBook)
				return Count;
			// Same filter as last time: the sum from then is reused, as references added since are
			// not reflected.
			if (lastFilter != null && lastFilter.Equals(locationFilter))
				return filteredCount;
			filteredCount = 0;
			foreach (var reference in references)
			{
				VerseRef vref = new VerseRef(reference.VerseBCV, versification);
				if (locationFilter.AcceptReference(vref))
					filteredCount += reference.Count;
			}
			lastFilter = locationFilter;
			return filteredCount;
		}

		public void ResetFilter()
		{
			lastFilter = null;
		}

		public IEnumerable<DetailedCount> References => references;

		public bool ContainsChapter(SelectedChapter selectedChapter)
		{
			VerseRef startChapter = new VerseRef(selectedChapter.BookNum, selectedChapter.ChapterNum, 0);
			// Chapter 0 widens the end to chapter 998, spanning the book; book 40 chapter 5 spans
			// 40005000 to 40005998.
			VerseRef endChapter = new VerseRef(selectedChapter.BookNum, (selectedChapter.ChapterNum > 0) ? selectedChapter.ChapterNum : 998, 998);
			return references.Any((r) => r.VerseBCV >= startChapter.BBBCCCVVV && r.VerseBCV <= endChapter.BBBCCCVVV);
		}

		public static TextInventoryItem CombineItems(TextInventoryItem source1Item, TextInventoryItem source2Item)
		{
			var retVal = new TextInventoryItem();
			retVal.Text = source1Item.Text;
			retVal.count = source1Item.count + source2Item.count;
			int index1 = 0;
			int index2 = 0;

			// Two-way merge of lists already sorted by verse: a verse in both gets a new entry
			// with the summed count, others are added as they are, so the result stays sorted.
			while (index1 < source1Item.references.Count && index2 < source2Item.references.Count)
			{
				var ref1 = source1Item.references[index1];
				var ref2 = source2Item.references[index2];
				if (ref1.VerseBCV == ref2.VerseBCV)
				{
					var newRef = new DetailedCount();
					newRef.VerseBCV = ref1.VerseBCV;
					newRef.Count = ref1.Count + ref2.Count;
					retVal.references.Add(newRef);
					index1++;
					index2++;
				}
				else if (ref1.VerseBCV < ref2.VerseBCV)
				{
					retVal.references.Add(ref1);
					index1++;
				}
				else
				{
					retVal.references.Add(ref2);
					index2++;
				}
			}
			while (index1 < source1Item.references.Count)
				retVal.references.Add(source1Item.references[index1++]);
			while (index2 < source2Item.references.Count)
				retVal.references.Add(source2Item.references[index2++]);

			return retVal;
		}

		public int Compare(DetailedCount x, DetailedCount y)
		{
			// Null entries sort before any other.
			if (ReferenceEquals(x, y))
				return 0;
			if (y == null)
				return 1;
			if (x == null)
				return -1;
			return x.VerseBCV.CompareTo(y.VerseBCV);
		}
	}

	public class DetailedCount
	{
		public int VerseBCV;
		public int Count;
	}
}

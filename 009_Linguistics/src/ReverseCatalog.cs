/*
 * Builds inverted indexes over a Catalog. For each entry it records the ascending, duplicate-free
 * verse sequence ids where the entry occurs. When the catalog has an Origin, it also records the
 * distinct origin entries behind that entry's derived instances. Lookups index these arrays by
 * Entry.SeqId, so the entries passed in must belong to the same catalog. The static helpers merge
 * sorted, duplicate-free id arrays in one linear pass.
 */
using System.Collections.Generic;

namespace Linguistics
{
	public class ReverseCatalog
	{
		private readonly Catalog catalog;
		private readonly int[][] entryVerses;
		private readonly List<Entry>[] originEntries;

		public ReverseCatalog(Catalog catalog)
		{
			this.catalog = catalog;

			// Tracks the last verse recorded for each entry, starting at -1, so an entry occurring
			// several times in one verse is listed once for it. Verses are visited in ascending
			// order, so each list comes out sorted; for example, instances in verses 2, 2 and 5
			// give [2, 5].
			int[] lastEntryVerses = new int[catalog.Entries.Count];
			for (int i = 0; i < lastEntryVerses.Length; i++)
				lastEntryVerses[i] = -1;
			List<int>[] entryVersesList = new List<int>[catalog.Entries.Count];
			for (int i = 0; i < entryVersesList.Length; i++)
				entryVersesList[i] = new List<int>();
			for (int i = 0; i < catalog.Corpus.Verses.Count; i++)
			{
				foreach (Instance inst in catalog.GetVerseInstances(i))
				{
					if (i > lastEntryVerses[inst.Entry.SeqId])
					{
						entryVersesList[inst.Entry.SeqId].Add(i);
						lastEntryVerses[inst.Entry.SeqId] = i;
					}
				}
			}

			entryVerses = new int[catalog.Entries.Count][];
			for (int i = 0; i < entryVerses.Length; i++)
				entryVerses[i] = entryVersesList[i].ToArray();

			// Origin entries are collected only when the catalog has an Origin.
			if (catalog.Origin != null)
			{
				List<Entry>[] entryOrigins = new List<Entry>[catalog.Entries.Count];
				for (int i = 0; i < entryOrigins.Length; i++)
					entryOrigins[i] = new List<Entry>();
				for (int i = 0; i < catalog.Corpus.Verses.Count; i++)
				{
					foreach (Instance inst in catalog.GetVerseInstances(i))
					{
						DerivedInstance dinst = inst as DerivedInstance;
						// The Contains check keeps each origin entry once per entry, in order of
						// first appearance.
						if (dinst != null && !entryOrigins[inst.Entry.SeqId].Contains(dinst.OriginInstance.Entry))
							entryOrigins[inst.Entry.SeqId].Add(dinst.OriginInstance.Entry);
					}
				}
				originEntries = entryOrigins;
			}
		}

		public int[] LookupItemVerseSeqIds(Entry entry)
		{
			// Returns the stored array itself, so a caller that modifies it changes the index.
			return entryVerses[entry.SeqId];
		}

		public int[] LookupItemVerseSeqIds(Item item)
		{
			Entry entry = catalog.GetEntryByItem(item);
			if (entry != null)
				return LookupItemVerseSeqIds(entry);
			// An item not found in the catalog gives an empty array rather than null.
			return new int[0];
		}

		public List<Entry> LookupItemOriginEntries(Entry entry)
		{
			return originEntries[entry.SeqId];
		}

		/// <summary>
		/// Both inputs must be sorted ascending; indexB only moves forward and the loop stops once
		/// B is exhausted. For example, [1,3,5] and [3,4,5] give 2.
		/// </summary>
		public static int CountIntersections(int[] vsidsA, int[] vsidsB)
		{
			int count = 0;
			int indexB = 0;
			for (int indexA = 0; indexA < vsidsA.Length; indexA++)
			{
				while (indexB < vsidsB.Length && vsidsB[indexB] < vsidsA[indexA])
					indexB++;
				if (indexB >= vsidsB.Length)
					break;
				if (vsidsB[indexB] == vsidsA[indexA])
					count++;
			}
			return count;
		}

		public static int[] Intersection(int[] vsidsA, int[] vsidsB)
		{
			// Sized to A because the intersection cannot be larger than A. The array is trimmed to
			// indexC at the end.
			int[] intersect = new int[vsidsA.Length];
			int indexC = 0;
			int indexB = 0;
			for (int indexA = 0; indexA < vsidsA.Length; indexA++)
			{
				while (indexB < vsidsB.Length && vsidsB[indexB] < vsidsA[indexA])
					indexB++;
				if (indexB >= vsidsB.Length)
					break;
				if (vsidsB[indexB] == vsidsA[indexA])
					intersect[indexC++] = vsidsA[indexA];
			}
			int[] result = new int[indexC];
			System.Array.Copy(intersect, result, indexC);
			return result;
		}

		/// <summary>
		/// Union the specified vsids arrays
		/// </summary>
		/// <param name="vsidsA"></param>
		/// <param name="vsidsB"></param>
		/// <returns></returns>
		public static int[] Union(int[] vsidsA, int[] vsidsB)
		{
			// Equal values from both inputs are written once, so the output stays sorted and
			// duplicate-free. For example, [1,3] and [3,4] give [1,3,4].
			int[] union = new int[vsidsA.Length + vsidsB.Length];
			int indexC = 0;
			int indexA = 0;
			int indexB = 0;
			while (indexA < vsidsA.Length || indexB < vsidsB.Length)
			{
				if (indexA >= vsidsA.Length)
				{
					union[indexC++] = vsidsB[indexB];
					indexB++;
				}
				else if (indexB >= vsidsB.Length)
				{
					union[indexC++] = vsidsA[indexA];
					indexA++;
				}
				else if (vsidsA[indexA] > vsidsB[indexB])
				{
					union[indexC++] = vsidsB[indexB];
					indexB++;
				}
				else if (vsidsA[indexA] < vsidsB[indexB])
				{
					union[indexC++] = vsidsA[indexA];
					indexA++;
				}
				else
				{
					union[indexC++] = vsidsA[indexA];
					indexA++;
					indexB++;
				}
			}
			int[] result = new int[indexC];
			System.Array.Copy(union, result, indexC);
			return result;
		}

		/// <summary>
		/// Performs array subtraction, i.e., A - B = { a | a in A and a not in B }
		/// </summary>
		/// <param name="vsidsA"></param>
		/// <param name="vsidsB"></param>
		/// <returns></returns>
		public static int[] Difference(int[] vsidsA, int[] vsidsB)
		{
			// For example, [1,3,5] minus [3,4]: 1 < 3 is kept, the two 3s cancel, 5 > 4 advances
			// B, and B is then exhausted so 5 is kept, giving [1,5].
			int[] difference = new int[vsidsA.Length];
			int indexC = 0;
			int indexA = 0;
			int indexB = 0;
			while (indexA < vsidsA.Length)
			{
				if (indexB >= vsidsB.Length)
				{
					difference[indexC++] = vsidsA[indexA];
					indexA++;
				}
				else if (vsidsA[indexA] > vsidsB[indexB])
					indexB++;
				else if (vsidsA[indexA] < vsidsB[indexB])
				{
					difference[indexC++] = vsidsA[indexA];
					indexA++;
				}
				else
				{
					indexA++;
					indexB++;
				}
			}
			int[] result = new int[indexC];
			System.Array.Copy(difference, result, indexC);
			return result;
		}
	}
}

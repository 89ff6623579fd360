using System.Collections.Generic;

namespace PtxUtils
{
	/// <summary>
	/// Finds the differences between two sequences: the smallest set of deletions from the first and insertions
	/// from the second that turn one into the other (through their longest common subsequence).
	/// </summary>
	public static class DiffEngine
	{
		/// <summary>One difference: deletedA items of A from StartA are replaced by insertedB items of B from StartB.</summary>
		public struct Item
		{
			public int StartA;
			public int StartB;
			public int deletedA;
			public int insertedB;

			public Item(int startA, int startB, int deletedA, int insertedB)
			{
				StartA = startA;
				StartB = startB;
				this.deletedA = deletedA;
				this.insertedB = insertedB;
			}
		}

		/// <summary>The differences between a and b, in order.</summary>
		public static List<Item> Diff<T>(IList<T> a, IList<T> b)
		{
			var codes = new Dictionary<T, int>();
			var dataA = new DiffData(Encode(a, codes));
			var dataB = new DiffData(Encode(b, codes));
			MarkModified(dataA, dataB);
			return CreateDiffs(dataA, dataB);
		}

		private static int[] Encode<T>(IList<T> items, Dictionary<T, int> codes)
		{
			var result = new int[items.Count];
			for (int i = 0; i < items.Count; i++)
			{
				if (!codes.TryGetValue(items[i], out int code))
				{
					code = codes.Count;
					codes.Add(items[i], code);
				}
				result[i] = code;
			}
			return result;
		}

		/// <summary>Marks the items of each side that are not in a longest common subsequence.</summary>
		private static void MarkModified(DiffData a, DiffData b)
		{
			int start = 0, endA = a.Length, endB = b.Length;
			while (start < endA && start < endB && a.data[start] == b.data[start])
				start++;
			while (endA > start && endB > start && a.data[endA - 1] == b.data[endB - 1])
			{
				endA--;
				endB--;
			}
			int n = endA - start, m = endB - start;
			// lcs[i, j]: length of the longest common subsequence of the suffixes from i and j.
			var lcs = new int[n + 1, m + 1];
			for (int i = n - 1; i >= 0; i--)
			{
				for (int j = m - 1; j >= 0; j--)
				{
					lcs[i, j] = a.data[start + i] == b.data[start + j]
						? lcs[i + 1, j + 1] + 1
						: System.Math.Max(lcs[i + 1, j], lcs[i, j + 1]);
				}
			}
			int x = 0, y = 0;
			while (x < n && y < m)
			{
				if (a.data[start + x] == b.data[start + y])
				{
					x++;
					y++;
				}
				else if (lcs[x + 1, y] >= lcs[x, y + 1])
					a.modified[start + x++] = true;
				else
					b.modified[start + y++] = true;
			}
			while (x < n)
				a.modified[start + x++] = true;
			while (y < m)
				b.modified[start + y++] = true;
		}

		private static List<Item> CreateDiffs(DiffData a, DiffData b)
		{
			var result = new List<Item>();
			int lineA = 0, lineB = 0;
			while (lineA < a.Length || lineB < b.Length)
			{
				if (lineA < a.Length && !a.modified[lineA] && lineB < b.Length && !b.modified[lineB])
				{
					lineA++;
					lineB++;
					continue;
				}
				int startA = lineA, startB = lineB;
				while (lineA < a.Length && (lineB >= b.Length || a.modified[lineA]))
					lineA++;
				while (lineB < b.Length && (lineA >= a.Length || b.modified[lineB]))
					lineB++;
				if (startA < lineA || startB < lineB)
					result.Add(new Item(startA, startB, lineA - startA, lineB - startB));
			}
			return result;
		}
	}
}

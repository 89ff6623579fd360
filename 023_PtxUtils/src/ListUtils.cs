using System;
using System.Collections.Generic;
using System.Linq;

namespace PtxUtils
{
	public static class ListUtils
	{
		/// <summary>
		/// Writes numbers as ranges of consecutive numbers, e.g. 1, 2, 3, 5 as "1-3, 5" (each number formatted by
		/// format; the numbers are sorted and repeats dropped).
		/// </summary>
		public static string CreateRangeString(this IEnumerable<int> numbers, Func<int, string> format)
		{
			var ranges = new List<string>();
			int[] sorted = numbers.Distinct().OrderBy(n => n).ToArray();
			for (int i = 0; i < sorted.Length; i++)
			{
				int start = sorted[i];
				while (i + 1 < sorted.Length && sorted[i + 1] == sorted[i] + 1)
					i++;
				ranges.Add(start == sorted[i] ? format(start) : format(start) + "-" + format(sorted[i]));
			}
			return string.Join(", ", ranges);
		}

		/// <summary>The position of the first item equal to item (-1 when there is none)</summary>
		public static int IndexOf<T>(IEnumerable<T> items, T item)
		{
			int index = 0;
			foreach (T each in items)
			{
				if (EqualityComparer<T>.Default.Equals(each, item))
					return index;
				index++;
			}
			return -1;
		}

		/// <summary>Exchanges the items at the two positions of the list</summary>
		public static void Swap<T>(this IList<T> list, int index1, int index2)
		{
			T item = list[index1];
			list[index1] = list[index2];
			list[index2] = item;
		}
	}
}

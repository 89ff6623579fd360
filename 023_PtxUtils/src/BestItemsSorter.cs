using System;
using System.Collections.Generic;

namespace PtxUtils
{
	/// <summary>
	/// This class makes it easier to keep track of the 'n' best items for some criteria. Suppose
	/// you have a list of items, and you want to sort those items according to some metric (e.g.,
	/// edit distance) and then list the closest 5 items. Instead of sorting or partially sorting
	/// the list (which can be slow or use up a lot of memory), this class allows you to add items
	/// to a special container which always keeps track of the best items, and discards the other
	/// items at the moment of being inserted into it.
	/// </summary>
	/// <typeparam name="T">The type of items in this list. Items must implement IComparable</typeparam>
	public class BestItemsSorter<T> where T : IComparable<T>
	{
		public int MaxSize { get; private set; }
		public List<T> BestItems { get; private set; }

		public BestItemsSorter(int maxSize)
		{
			MaxSize = maxSize;
			BestItems = new List<T>(maxSize);
		}

		public void AddIfBetter(T item)
		{
			if (BestItems.Count < MaxSize)
				AddInOrder(item);
			else if (BetterThanWorst(item))
			{
				// When full, the worst item is always last, so dropping it makes room and the
				// recursive call inserts through AddInOrder.
				BestItems.RemoveAt(MaxSize - 1);
				AddIfBetter(item);
			}
		}

		private bool BetterThanWorst(T item)
		{
			// Larger items by CompareTo count as better, so an item equal to the worst is
			// discarded.
			return item.CompareTo(BestItems[MaxSize - 1]) > 0;
		}

		private void AddInOrder(T item)
		{
			if (BestItems.Count > 0)
			{
				for (int i = 0; i < BestItems.Count; i++)
				{
					// The list is kept in descending order; an item goes before the first smaller
					// one, so it lands after any equal items.
					if (item.CompareTo(BestItems[i]) > 0)
					{
						BestItems.Insert(i, item);
						return;
					}
				}
			}

			BestItems.Add(item);
		}
	}
}

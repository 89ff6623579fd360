// Stand-in for the collection extension methods of SIL.Extensions (SIL core library) that callers use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SIL.Extensions
{
	public static class CollectionExtensions
	{
		/// <summary>
		/// Adds each item to the collection in turn, as its own Add does (so a dictionary throws
		/// on a key it already holds).
		/// </summary>
		public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
		{
			foreach (T item in items)
				collection.Add(item);
		}

		/// <summary>
		/// Removes every item that matches; works for dictionaries too (items are key/value pairs).
		/// </summary>
		public static void RemoveAll<T>(this ICollection<T> collection, Func<T, bool> match)
		{
			foreach (T item in collection.Where(match).ToList())
				collection.Remove(item);
		}

		/// <summary>
		/// The items in order, leaving out each item whose key an earlier item already had.
		/// </summary>
		public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> items, Func<T, TKey> keySelector)
		{
			var seenKeys = new HashSet<TKey>();
			foreach (T item in items)
			{
				if (seenKeys.Add(keySelector(item)))
					yield return item;
			}
		}
	}
}

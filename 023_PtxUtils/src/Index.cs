using System;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PtxUtils
{
	// Allows the creation of a list of objects while maintaining a dictionary from the objects to
	// a unique number (i.e. its index in the list). This differs from some dictionary types in that
	// when an object is not present in the dictionary, it is added automatically.
	public class Index<T>
	{
		/// <summary>
		/// Never fails on an unknown key: it appends the object, for example the first new object
		/// gets 0 and the next gets 1. A null key throws.
		/// </summary>
		public int this[T obj]
		{
			get
			{
				// Returns the index for an object in the list. Creates the index it doesn't exist.
				if (lookup.TryGetValue(obj, out var value))
					return value;	// Found it. Done.

				// Add it to the list. Don't need to sort.
				lookup[obj] = list.Count;
				list.Add(obj);
				return list.Count - 1;
			}
		}

		/// <summary>
		/// Duplicates are ignored, so each object keeps its first index.
		/// </summary>
		public void Add(T obj)
		{
			if (lookup.ContainsKey(obj))
				return;

			// Add the entry.
			lookup[obj] = list.Count;
			list.Add(obj);
		}

		public T this[int index]
		{
			// Return the object at the given index
			get => list[index];
		}

		public int Count => list.Count;
		public IEnumerable<T> Values => list;

		readonly Dictionary<T, int> lookup = new Dictionary<T, int>();
		readonly List<T> list = new List<T>();
	}
}

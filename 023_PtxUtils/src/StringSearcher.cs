using System;
using System.Collections.Generic;
using System.Linq;

namespace PtxUtils
{
	/// ---------------------------------------------------------------------------------
	/// <summary>
	/// Indexes items by text so that they can be searched for.
	/// </summary>
	/// <typeparam name="T">The type of items to index.</typeparam>
	/// ---------------------------------------------------------------------------------
	public class StringSearcher<T>
	{
		/// <summary>
		/// Each key holds either a single T or, once a duplicate text is added, a HashSet&lt;T&gt;
		/// of them.
		/// </summary>
		readonly TreeDictionary<string, object> index;
		private readonly SearchType type;

		/// ---------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="StringSearcher&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="type">The type of indexing to do.</param>
		/// ---------------------------------------------------------------------------------
		public StringSearcher(SearchType type, IComparer<string> collator)
		{
			if (collator == null)
				throw new ArgumentNullException("collator");
			this.type = type;
			// Keys are ordered and matched by the collator, so texts the collator rates equal
			// share a key.
			index = new TreeDictionary<string, object>(collator);
		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		/// Adds the object to the index, using the text provided
		/// </summary>
		/// <param name="item">The item.</param>
		/// <param name="text">The text used to index the object.</param>
		/// ---------------------------------------------------------------------------------
		public void Add(T item, string text)
		{
			object cur;

			// if there is already an object, we're going to keep multiple
			if (index.TryGetValue(text, out cur))
			{
				HashSet<T> list = cur as HashSet<T>;
				if (list == null)
				{
					// currently there's a singleton object. Promote it
					// to a list, make a new one, add both to the list,
					// and put that in the collection.
					list = new HashSet<T>();
					// The set replaces the single item before both are added, so the key never
					// holds the lone item again.
					index[text] = list;
					list.Add((T)cur);
				}
				list.Add(item);
			}
			else
			{
				// no entry for this key. Create one
				index.Add(text, item);
			}
		}

		/// ---------------------------------------------------------------------------------
		/// <summary>
		/// Searches the specified string.
		/// </summary>
		/// <param name="text">The text to search for.</param>
		/// <returns>a collection of matching items</returns>
		/// ---------------------------------------------------------------------------------
		public IEnumerable<T> Search(string text)
		{
			if (string.IsNullOrEmpty(text))
				return Enumerable.Empty<T>();

			string start = text;
			string end = text + "\uFFFF0";
			// get the range. Add char.MaxValue at the end to allow strings
			// that start with the end to be searchable.

			// build a collection of matching objects. This will handle the case
			// where more than one node is indexed under the exact same string.
			var items = new HashSet<T>();
			// Range bounds are compared with the collator, not ordinal order.
			foreach (KeyValuePair<string, object> kvp in index.GetRange(start, end))
			{
				// if the object is actually a hashset, we have a bunch of
				// entries hiding under the same key. Merge them back into the
				// result.
				HashSet<T> hs = kvp.Value as HashSet<T>;
				// Items under several keys are merged into one set, so each appears once.
				if (hs != null)
					items.UnionWith(hs);
				else
					items.Add((T)kvp.Value);
			}

			return items;
		}

		public void Clear()
		{
			index.Clear();
		}
	}
}

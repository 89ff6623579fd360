/*
 * Holds objects through weak references, so membership does not keep them alive. Entries whose
 * targets were collected stay until CleanUpReferences removes them; enumeration and CopyTo skip
 * them, but Count includes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PtxUtils
{
	public sealed class WeakSet<T> : ICollection<T>
		where T : class
	{
		public void CleanUpReferences()
		{
			var keysToRemove = items.Where(weak => !weak.IsAlive).ToList();
			foreach (var key in keysToRemove)
				items.Remove(key);
		}

		public void Add(T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			// Each call makes a new WeakReference, which compares by reference, so adding one
			// object twice stores two entries.
			items.Add(new WeakReference(item));
		}

		public void Clear()
		{
			items.Clear();
		}

		public bool Contains(T item)
		{
			if (item == null)
				throw new ArgumentNullException("item");
			return items.Select(weak => (T) weak.Target).Any(strong => ReferenceEquals(strong, item) || item.Equals(strong));
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			foreach (var item in this)
				array[arrayIndex++] = item;
		}

		/// <summary>
		/// Scans every entry without stopping, so when several match, the last one visited is
		/// removed.
		/// </summary>
		public bool Remove(T item)
		{
			WeakReference found = null;
			foreach (var weak in items)
			{
				T strong = (T)weak.Target;
				if (ReferenceEquals(strong, item) || item.Equals(strong))
					found = weak;
			}
			if (found != null)
			{
				items.Remove(found);
				return true;
			}
			return false;
		}

		public int Count
		{
			get
			{
				return items.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			// return only live objects
			return items.Select(weak => (T)weak.Target)
				.Where(target => target != null)
				.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private readonly HashSet<WeakReference> items = new HashSet<WeakReference>();
	}
}

using System;
using System.Collections.Generic;

namespace PtxUtils
{
	/// <summary>
	/// A cache of values made on demand: the most recently used ones are kept, the others only as long as
	/// something else still uses them (weakly referenced).
	/// </summary>
	public class WeakMRUCache<TKey, TValue> where TValue : class
	{
		private readonly int mruSize;
		private readonly Dictionary<TKey, WeakReference> values = new Dictionary<TKey, WeakReference>();
		private readonly LinkedList<KeyValuePair<TKey, TValue>> recent = new LinkedList<KeyValuePair<TKey, TValue>>();
		private readonly object sync = new object();

		/// <param name="mruSize">How many of the most recently used values are kept alive by the cache.</param>
		public WeakMRUCache(int mruSize)
		{
			this.mruSize = mruSize;
		}

		/// <summary>The cached value for the key, made with create when there is none (or it has been collected).</summary>
		public TValue Get(TKey key, Func<TKey, TValue> create)
		{
			lock (sync)
			{
				TValue value = null;
				if (values.TryGetValue(key, out var reference))
					value = reference.Target as TValue;
				if (value == null)
				{
					value = create(key);
					values[key] = new WeakReference(value);
				}
				MarkUsed(key, value);
				return value;
			}
		}

		/// <summary>The keys and values still alive in the cache.</summary>
		public List<KeyValuePair<TKey, TValue>> Entries
		{
			get
			{
				lock (sync)
				{
					var entries = new List<KeyValuePair<TKey, TValue>>();
					foreach (var pair in values)
						if (pair.Value.Target is TValue value)
							entries.Add(new KeyValuePair<TKey, TValue>(pair.Key, value));
					return entries;
				}
			}
		}

		/// <summary>Forgets every value.</summary>
		public void Clear()
		{
			lock (sync)
			{
				values.Clear();
				recent.Clear();
			}
		}

		public void RemoveKey(TKey key)
		{
			lock (sync)
			{
				values.Remove(key);
				RemoveRecent(key);
			}
		}

		private void MarkUsed(TKey key, TValue value)
		{
			RemoveRecent(key);
			if (mruSize <= 0)
				return;
			recent.AddFirst(new KeyValuePair<TKey, TValue>(key, value));
			while (recent.Count > mruSize)
				recent.RemoveLast();
		}

		private void RemoveRecent(TKey key)
		{
			var comparer = EqualityComparer<TKey>.Default;
			for (var node = recent.First; node != null; node = node.Next)
			{
				if (comparer.Equals(node.Value.Key, key))
				{
					recent.Remove(node);
					return;
				}
			}
		}
	}
}

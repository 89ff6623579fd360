using System;
using System.Collections.Generic;

namespace PtxUtils
{
	/// <summary>Marks a class whose static <see cref="Enum{T}"/> fields make up a string enumeration.</summary>
	public interface EnumType
	{
	}

	/// <summary>How a help search ended, as reported to usage tracking.</summary>
	public enum HelpSearchResult
	{
		NoItemsFound,
		AbandonedSearch,
		ResultUsed,
		SearchSuccessfulHelp,
		SearchUnsuccessful,
		SearchNoResults,
	}

	/// <summary>Receives the usage events relayed by <see cref="UsageTrackingCallbacks"/>.</summary>
	public interface IUsageTrackingCallbackHandler
	{
		void TrackBeforeNavigate(object sender, string targetLink);

		void TrackContextMenu(object owner, object menu);

		void TrackButtonClick(object button);

		void TrackHelpItemSearch(string searchText, HelpSearchResult searchResult);

		void TrackHelpMenuSearch(string searchText);

		void TrackFeatureUse(string itemType, string itemName, string itemAction, string uiName);
	}

	/// <summary>Called with a weak handler whose subscriber is gone, so the event source can drop it.</summary>
	public delegate void UnregisterCallback<E>(EventHandler<E> eventHandler) where E : EventArgs;

	/// <summary>Called with a weak handler whose subscriber is gone, so the event source can drop it.</summary>
	public delegate void UnregisterCallback(EventHandler eventHandler);

	/// <summary>A weak event handler: its <see cref="Handler"/> is what the event source subscribes.</summary>
	public interface IWeakEventHandler<E> where E : EventArgs
	{
		EventHandler<E> Handler { get; }
	}

	/// <summary>A weak event handler: its <see cref="Handler"/> is what the event source subscribes.</summary>
	public interface IWeakEventHandler
	{
		EventHandler Handler { get; }
	}

	/// <summary>How <see cref="StringSearcher{T}"/> matches the searched text against the indexed texts.</summary>
	public enum SearchType
	{
		PrefixSearch,
		AnyPart,
	}

	/// <summary>
	/// A dictionary kept sorted by its comparer, which can list the entries whose keys lie in a range.
	/// </summary>
	public class TreeDictionary<TKey, TValue>
	{
		private readonly SortedList<TKey, TValue> items;
		private readonly IComparer<TKey> comparer;

		public TreeDictionary(IComparer<TKey> comparer)
		{
			this.comparer = comparer;
			items = new SortedList<TKey, TValue>(comparer);
		}

		public TValue this[TKey key]
		{
			get { return items[key]; }
			set { items[key] = value; }
		}

		public void Add(TKey key, TValue value)
		{
			items.Add(key, value);
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			return items.TryGetValue(key, out value);
		}

		public void Clear()
		{
			items.Clear();
		}

		/// <summary>Entries with start &lt;= key &lt;= end, in key order.</summary>
		public IEnumerable<KeyValuePair<TKey, TValue>> GetRange(TKey start, TKey end)
		{
			var keys = items.Keys;
			int lo = 0, hi = keys.Count;
			while (lo < hi)
			{
				int mid = (lo + hi) / 2;
				if (comparer.Compare(keys[mid], start) < 0)
					lo = mid + 1;
				else
					hi = mid;
			}
			for (int i = lo; i < keys.Count && comparer.Compare(keys[i], end) <= 0; i++)
				yield return new KeyValuePair<TKey, TValue>(keys[i], items.Values[i]);
		}
	}
}

namespace PtxUtils.Xml
{
	/// <summary>Builds objects of type T from XML.</summary>
	public interface IXmlParallelDeserializer<T> where T : class, new()
	{
		T FromFile(string filename);

		T FromXmlString(string xml);
	}
}

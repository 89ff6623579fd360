/*
 * Counts uses of named items, keyed by application, user, type, name, action and optionally the
 * day's date. Items are exposed as an array for XML serialization. Recording a use either
 * increments the matching item's count or adds a new item with count 1. Loading the array rebuilds
 * the map, with later items replacing earlier ones that share a key.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Paratext.Base
{
	public class UsageDataItem
	{
		public Guid Id;
		public string Application;
		public string Username;
		public string ItemType;
		public string ItemName;
		public string ItemUIName;
		public string ItemAction;
		public int Count;
		/// <summary>
		/// The date is fixed when the item is constructed, so a dated key groups uses by calendar
		/// day.
		/// </summary>
		public string ItemDate = DateTime.Today.ToString("yyyy-MM-dd");
		public bool IncludeDate;
		[DefaultValue(0)]
		public int CurrentCount;

		[XmlIgnore]
		public string Key {
			get {
				// With IncludeDate the date is a sixth bracketed part, so each day gets its own
				// counter.
				if (IncludeDate)
					return string.Format("[{0}][{1}][{2}][{3}][{4}][{5}]",
						Application, Username, ItemType, ItemName, ItemAction, ItemDate);
				return string.Format("[{0}][{1}][{2}][{3}][{4}]",
					Application, Username, ItemType, ItemName, ItemAction);
			}
		}
	}

	/// <summary>
	/// Saves and loads usage data
	/// </summary>
	public class UsageData
	{
		[XmlIgnore]
		public Dictionary<string, UsageDataItem> ItemMap = new Dictionary<string, UsageDataItem>();

		[XmlElement("Use")]
		public UsageDataItem[] Items
		{
			get
			{
				return ItemMap.Values.ToArray();
			}
			set
			{
				// Clearing first makes assignment replace, not merge, the current items.
				ItemMap.Clear();
				if (value != null)
				{
					foreach (var item in value)
						ItemMap[item.Key] = item;
				}
			}
		}

		public void RecordUse(string application, string username, string type, string name,
			string uiName, string action, bool includeDate)
		{
			UsageDataItem newItem = new UsageDataItem
			{
				Id = Guid.NewGuid(),
				Application = application,
				Username = username,
				ItemType = type,
				ItemName = name,
				ItemUIName = uiName,
				ItemAction = action,
				Count = 1,
				IncludeDate = includeDate};

			// On a match only Count changes; the stored item keeps its original Id and UI name.
			if (ItemMap.TryGetValue(newItem.Key, out var existingItem))
				existingItem.Count++;
			else
				ItemMap[newItem.Key] = newItem;
		}
	}
}

/*
 * Keeps a most-recent-first list of at most five window layouts and converts it to and from one
 * string, with entries joined by U+FFFC and fields by tabs. Entries parsed from that string carry
 * only type, name and, for shared layouts, project id. RefreshLayouts must then match them against
 * the live collections to attach mementos or shared collections, dropping any that no longer
 * exist. Equality of entries, which Update, Rename, Contains and the refresh lookup rely on,
 * depends on type, name and shared project id, not on the memento.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Paratext.Data;
using Paratext.WindowMenu;

namespace Paratext
{
	public class RecentlyUsedLayouts
	{
		public const int maxRecentLayouts = 5;

		private List<RecentLayout> recentlyUsedLayouts = new List<RecentLayout>();

		/// <summary>
		/// A null or empty string yields an empty list; otherwise each separated piece must parse
		/// as a RecentLayout.
		/// </summary>
		public RecentlyUsedLayouts(string recentLayouts)
		{
			if (string.IsNullOrEmpty(recentLayouts))
				return;

			foreach (var value in recentLayouts.Split('\uFFFC'))
				recentlyUsedLayouts.Add(new RecentLayout(value));
		}

		public int Count
		{
			get { return recentlyUsedLayouts.Count; }
		}

		public List<KeyValuePair<string, RecentLayout>> Layouts
		{
			get
			{
				return recentlyUsedLayouts.Select(l => new KeyValuePair<string, RecentLayout>(l.DisplayName, l)).ToList();
			}
		}

		public void Update(string layoutName, WindowCollectionMemento memento)
		{
			var layout = new RecentLayout(layoutName, memento);
			Update(layout);
		}

		public void Update(SharedWindowCollection sharedCollection)
		{
			var layout = new RecentLayout(sharedCollection);
			Update(layout);
		}

		/// <summary>
		/// Moves an equal entry to the front or inserts a new one, then trims from the end, so
		/// adding a new layout to a full list of five drops the oldest.
		/// </summary>
		public void Update(RecentLayout layout)
		{
			recentlyUsedLayouts.RemoveAll(l => l.Equals(layout));
			recentlyUsedLayouts.Insert(0, layout);
			while (recentlyUsedLayouts.Count > maxRecentLayouts)
				recentlyUsedLayouts.RemoveAt(recentlyUsedLayouts.Count - 1);
		}

		/// <summary>
		/// Remove drops only the first entry equal to the new name; the old entry is then replaced
		/// in place, keeping its position, and nothing changes if it is absent.
		/// </summary>
		public void Rename(string oldName, string newName, WindowCollectionMemento memento)
		{
			var newLayout = new RecentLayout(newName, memento);
			// Remove duplicate names that may have been saved using the old Paratext release
			recentlyUsedLayouts.Remove(newLayout);
			var index = recentlyUsedLayouts.IndexOf(new RecentLayout(oldName, memento));
			if (index >= 0)
				recentlyUsedLayouts[index] = newLayout;
		}

		public bool Contains(string layoutName, WindowCollectionMemento memento)
		{
			var layout = new RecentLayout(layoutName, memento);
			return recentlyUsedLayouts.Contains(layout);
		}

		public override string ToString()
		{
			return string.Join('\uFFFC'.ToString(), recentlyUsedLayouts.Select(r => r.ToString()));
		}

		public void RefreshLayouts(WindowCollectionManager manager, IEnumerable<SharedWindowCollection> sharedCollections)
		{
			if (Count == 0)
				return;

			var layoutDictionary = new HashSet<RecentLayout>();

			foreach (var c in manager.WindowCollections)
				layoutDictionary.Add(new RecentLayout(c.Key, c.Value));
			foreach (var c in manager.LegacyWindowCollections)
				layoutDictionary.Add(new RecentLayout(c.Key, c.Value));
			foreach (var sharedCollection in sharedCollections)
				layoutDictionary.Add(new RecentLayout(sharedCollection));

			// Walks backwards so RemoveAt never shifts entries not yet visited; a match copies the
			// live memento or shared collection into the stored entry, keeping list order.
			for (var i = recentlyUsedLayouts.Count - 1; i >= 0; i--)
			{
				var layout = recentlyUsedLayouts[i];
				if (layoutDictionary.TryGetValue(layout, out var updatedLayout))
				{
					layout.UpdateFrom(updatedLayout);
				}
				else
				{
					recentlyUsedLayouts.RemoveAt(i);
				}
			}
		}
	}

	public class RecentLayout
	{
		private LayoutType layoutType;
		private string layoutName;
		private HexId projectId;
		private WindowCollectionMemento memento;
		private SharedWindowCollection sharedCollection;

		/// <summary>
		/// Parses type, tab, name and optionally tab, project id; memento and shared collection
		/// stay null until UpdateFrom, so Memento and a shared DisplayName need a refresh first.
		/// </summary>
		internal RecentLayout(string value)
		{
			var a = value.Split('\t');
			layoutType = (LayoutType)int.Parse(a[0]);
			layoutName = a[1];
			if (a.Length == 3)
				projectId = HexId.FromStr(a[2]);
		}

		internal RecentLayout(string layoutName, WindowCollectionMemento memento)
		{
			layoutType = memento.IsLegacy ? LayoutType.Legacy : LayoutType.Standard;
			this.layoutName = layoutName;
			this.memento = memento;
		}

		internal RecentLayout(SharedWindowCollection sharedCollection)
		{
			layoutType = LayoutType.Shared;
			layoutName = sharedCollection.Name;
			projectId = sharedCollection.ScrTextGuid;
			this.sharedCollection = sharedCollection;
		}

		public string DisplayName =>
			layoutType == LayoutType.Shared ? sharedCollection.DisplayName : layoutName;

		public WindowCollectionMemento Memento =>
			layoutType == LayoutType.Shared ? sharedCollection.Memento : memento;

		public void UpdateFrom(RecentLayout otherLayout)
		{
			if (layoutType == LayoutType.Shared)
				sharedCollection = otherLayout.sharedCollection;
			else
				memento = otherLayout.memento;
		}

		public override string ToString()
		{
			if (layoutType == LayoutType.Shared)
				return $"{(int)layoutType}\t{layoutName}\t{projectId}";
			else
				return $"{(int)layoutType}\t{layoutName}";
		}

		public override bool Equals(object obj)
		{
			var other = obj as RecentLayout;
			if (other == null)
				return false;
			if (this.layoutType != other.layoutType)
				return false;
			if (!this.layoutName.Equals(other.layoutName, System.StringComparison.Ordinal))
				return false;
			if (this.layoutType == LayoutType.Shared && !this.projectId.Equals(other.projectId))
				return false;
			return true;
		}

		/// <summary>
		/// Hashes only what Equals compares, since ToString leaves out the project id for
		/// non-shared layouts, so equal entries hash alike in RefreshLayouts' HashSet.
		/// </summary>
		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}
	}
}

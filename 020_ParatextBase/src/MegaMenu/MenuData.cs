/*
 * Turns the provider's top-level menu items into columns for the mega menu, merging menus that
 * share a caption and placing items by their MergeAction and MergeIndex. It also builds a lookup
 * from an id (owner name and item name joined by a dot) to the menu items with that id. A second
 * table maps each id to the ids reached by each arrow key. Items flagged unsafe by safe mode are
 * left out unless Expanded is true, and setting Expanded rebuilds everything. Navigation is built
 * last, after empty columns are dropped, because it indexes into every column.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using PtxUtils.UI.Winforms;
using Paratext.Base.SafeMode;

namespace Paratext.Base.MegaMenu
{
	/// <summary>
	/// Ids of the neighbouring rows reached by the four arrow directions.
	/// </summary>
	public sealed class NavigateLocation
	{
		public readonly string Up;
		public readonly string Down;
		public readonly string Left;
		public readonly string Right;

		public NavigateLocation(string up, string down, string left, string right)
		{
			Up = up;
			Down = down;
			Left = left;
			Right = right;
		}
	}

	/// <summary>
	/// One column. Items keeps every merged item, separators included; NavigationalIds keeps only
	/// the ids of available menu items, in the same order.
	/// </summary>
	public sealed class TopMenu
	{
		public readonly string Text;

		public readonly List<ToolStripItem> Items = new List<ToolStripItem>();
		public readonly List<string> NavigationalIds = new List<string>();
		public readonly int MaxWidth;

		public TopMenu(ToolStripMenuItem toolStripMenuItem)
		{
			Text = toolStripMenuItem.Text;
			// Falls back to 0 when the menu is not a MaxWidthMenuItem, meaning no limit.
			MaxWidth = (toolStripMenuItem as MaxWidthMenuItem)?.MaxWidth ?? 0;
		}
	}

	/// <summary>
	/// Structure that decides what items to display and what menus appear next to each other
	/// </summary>
	public sealed class MenuData
	{
		#region Constructors

		public MenuData(IMenuItemsProvider menuItemsProvider, bool expanded)
		{
			this.menuItemsProvider = menuItemsProvider;
			this.expanded = expanded;
			InitializeData();
		}

		#endregion

		#region properties

		public bool Expanded
		{
			get => expanded;
			set
			{
				expanded = value;
				InitializeData();
			}
		}

		public bool ContainsExpandableItems { get; private set; }

		internal List<TopMenu> TopMenus => topMenus;

		/// <summary>
		/// Menus that are available and have at least one available drop-down item; recomputed on
		/// each access.
		/// </summary>
		private List<ToolStripMenuItem> NonEmptyMenus => menuItemsProvider.Items
			.Where(m => IsAvailable(m) && m.DropDownItems.OfType<ToolStripItem>().Any(IsAvailable)).ToList();

		#endregion

		#region public and internal methods

		/// <summary>
		/// Returns null for an unknown id; the array holds more than one item when several items
		/// share an id.
		/// </summary>
		public ToolStripMenuItem[] MenuItemsForId(string menuId)
		{
			idToMenuMapping.TryGetValue(menuId, out var menuItems);
			return menuItems;
		}

		public NavigateLocation NavigationForMenu(string menuId)
		{
			if (idToNavigation.TryGetValue(menuId, out var value))
				return value;

			Trace.TraceWarning("MenuItem not found: " + menuId);
			return null;
		}

		public bool IsAvailable(ToolStripItem item)
		{
			// Hidden items never count; unsafe ones count only when expanded.
			return item.Available && (expanded || !SafeModeManager.Default.IsControlUnsafe(item));
		}

		/// <summary>
		/// For example, item "verses" under "view" gives "view.verses"; with no owner the id is
		/// ".verses".
		/// </summary>
		public static string GetIdForMenuItem(ToolStripItem item) => item.OwnerItem?.Name + "." + item.Name;

		#endregion

		#region private methods

		private static bool IsPluginMenuItem(ToolStripItem item)
			=> item.Name?.StartsWith("pluginMenuItem", StringComparison.Ordinal) ?? false;

		public void InitializeData()
		{
			idToMenuMapping.Clear();
			topMenus.Clear();
			ContainsExpandableItems = false;

			foreach (var menu in NonEmptyMenus)
			{
				AddMenuMapping(menu);

				// Locate the `topMenu` matching `menu`. Reuse or create as needed.
				var topMenu = topMenus.Find(tm => tm.Text == menu.Text);
				if (topMenu == null)
				{
					topMenu = new TopMenu(menu);
					// An insert index beyond the current column count falls back to appending.
					if (menu.MergeAction == MergeAction.Insert && menu.MergeIndex != -1 &&
						menu.MergeIndex <= topMenus.Count)
					{
						topMenus.Insert(menu.MergeIndex, topMenu);
					}
					else
					{
						topMenus.Add(topMenu);
					}
				}

				foreach (var item in menu.DropDownItems.OfType<ToolStripItem>())
				{
					var tsMenuItem = item as ToolStripMenuItem;
					// MatchOnly menu items are not shown but are still mapped below.
					if (tsMenuItem == null || item.MergeAction != MergeAction.MatchOnly)
					{
						if (item.MergeAction == MergeAction.Insert && item.MergeIndex != -1 &&
							item.MergeIndex <= topMenu.Items.Count)
						{
							// MergeIndex counts positions while skipping plugin items from other
							// menus. With Items [a, p, b], p from another menu and MergeIndex 1: a
							// is position 0, p is skipped and b is position 1, so the item goes in
							// at index 2, before b. With no match it goes at the end.
							var index = 0;
							int menuInsertIndex;
							for (menuInsertIndex = 0; menuInsertIndex < topMenu.Items.Count; menuInsertIndex++)
							{
								var menuItem = topMenu.Items[menuInsertIndex];
								var isOtherPluginItem = IsPluginMenuItem(menuItem) && !menu.DropDownItems.Contains(menuItem);
								if (isOtherPluginItem)
									continue;
								if (index++ == item.MergeIndex)
									break;
							}

							topMenu.Items.Insert(menuInsertIndex, item);

							// For links, add the id to the navigationalids list
							if (tsMenuItem != null && IsAvailable(item))
							{
								// Need to add in correct place in the NavigationIds list too
								topMenu.NavigationalIds.Insert(FindNavInsertIndex(menuInsertIndex, topMenu), GetIdForMenuItem(item));
							}
						}
						else
						{
							topMenu.Items.Add(item);
							// For links, add the id to the navigationalids list
							if (tsMenuItem != null && IsAvailable(item))
							{
								topMenu.NavigationalIds.Add(GetIdForMenuItem(item));
							}
						}
						// Set when any added item is available but unsafe.
						ContainsExpandableItems |= SafeModeManager.Default.IsControlUnsafe(item) && item.Available;
					}

					if (tsMenuItem != null)
					{
						AddMenuMapping(tsMenuItem);
					}
				}
			}

			// Dropping columns with no navigable item leaves every column with at least one id,
			// which the navigation indexing needs.
			topMenus.RemoveAll(m => m.NavigationalIds.Count == 0);

			InitializeMenuNavigation();
		}

		/// <summary>
		/// Neighbours wrap in both directions. Sideways moves take the same row in the previous or
		/// next column, clamped to its last id. Vertical moves step through the column and continue
		/// at the end of the previous column or the start of the next. With columns of 3 and 2 ids,
		/// row 2 of column 0 gets row 1 of column 1 as its right neighbour.
		/// </summary>
		private void InitializeMenuNavigation()
		{
			idToNavigation.Clear();

			for (var i = 0; i < topMenus.Count; i++)
			{
				var navigatableItemNames = topMenus[i].NavigationalIds;
				for (var j = 0; j < navigatableItemNames.Count; j++)
				{
					var itemName = navigatableItemNames[j];
					var containerIndex = i > 0 ? i - 1 : topMenus.Count - 1;

					var topItemName =
						topMenus[containerIndex].NavigationalIds[Math.Min(j, topMenus[containerIndex].NavigationalIds.Count - 1)];

					containerIndex = i < topMenus.Count - 1 ? i + 1 : 0;
					var bottomItemName =
						topMenus[containerIndex].NavigationalIds[Math.Min(j, topMenus[containerIndex].NavigationalIds.Count - 1)];

					// containtment is easy in a horizontal menu - left/right between outer lists, up and down between past the end and start
					// of vertical lists
					containerIndex = i;
					int index;
					if (j > 0)
						index = j - 1;
					else
					{
						containerIndex = i > 0 ? i - 1 : topMenus.Count - 1;
						index = topMenus[containerIndex].NavigationalIds.Count - 1;
					}

					var leftItemName = topMenus[containerIndex].NavigationalIds[index];

					containerIndex = i;
					if (j < topMenus[i].NavigationalIds.Count - 1)
						index = j + 1;
					else
					{
						containerIndex = i < topMenus.Count - 1 ? i + 1 : 0;
						index = 0;
					}
					var rightItemName = topMenus[containerIndex].NavigationalIds[index];

					// The local names map onto the fields this way: the previous entry becomes Up,
					// the next becomes Down, the same row of the previous column becomes Left and
					// of the next column Right.
					idToNavigation[itemName] = new NavigateLocation(
						leftItemName, rightItemName, topItemName, bottomItemName);
				}
			}
		}

		/// <summary>
		/// Returns the NavigationalIds position just after the last navigable item at or before
		/// menuInsertIndex - 1, or 0 when there is none. With Items [x, sep, new] and
		/// NavigationalIds [x], inserting at 2 stops at sep after finding x at 0, and yields 1.
		/// </summary>
		private static int FindNavInsertIndex(int menuInsertIndex, TopMenu topMenu)
		{
			if (menuInsertIndex == 0)
				return 0;

			var prevItemId = GetIdForMenuItem(topMenu.Items[menuInsertIndex - 1]);
			var navInsertIndex = -1;

			for (var i = 0; i < topMenu.Items.Count; i++)
			{
				var item = GetIdForMenuItem(topMenu.Items[i]);
				var index = topMenu.NavigationalIds.IndexOf(item);
				if (index >= 0)
					navInsertIndex = index;
				if (item == prevItemId)
					break;
			}
			return navInsertIndex + 1;
		}

		/// <summary>
		/// When the id is already present, the item is appended to its array rather than replacing
		/// the earlier one.
		/// </summary>
		private void AddMenuMapping(ToolStripMenuItem menuItem)
		{
			var id = GetIdForMenuItem(menuItem);
			if (!idToMenuMapping.TryGetValue(id, out var menuItems))
				menuItems = new[] { menuItem };
			else
			{
				Array.Resize(ref menuItems, menuItems.Length + 1);
				menuItems[menuItems.Length - 1] = menuItem;
			}

			idToMenuMapping[id] = menuItems;
		}

		#endregion

		#region Data Members

		private readonly Dictionary<string, ToolStripMenuItem[]> idToMenuMapping = new Dictionary<string, ToolStripMenuItem[]>();
		private readonly Dictionary<string, NavigateLocation> idToNavigation = new Dictionary<string, NavigateLocation>();
		private readonly List<TopMenu> topMenus = new List<TopMenu>();
		private readonly IMenuItemsProvider menuItemsProvider;
		private bool expanded;

		#endregion
	}
}

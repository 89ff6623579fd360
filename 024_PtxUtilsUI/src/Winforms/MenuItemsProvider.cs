/*
 * Two IMenuItemsProvider implementations that expose ToolStripMenuItems, either from menu strips
 * or from a given array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	public sealed class MenuStripMenuItemsProvider : IMenuItemsProvider
	{
		private readonly MenuStrip[] menuStrips;

		public MenuStripMenuItemsProvider(IEnumerable<MenuStrip> menuStrips)
		{
			this.menuStrips = menuStrips.ToArray();
		}

		/// <summary>
		/// Re-evaluated on each enumeration, taking only top-level items that are
		/// ToolStripMenuItem, so separators and other item types are skipped.
		/// </summary>
		public IEnumerable<ToolStripMenuItem> Items { get { return this.menuStrips.SelectMany(m => m.Items.OfType<ToolStripMenuItem>()); } }
	}

	public sealed class MenuItemMenuItemsProvider : IMenuItemsProvider
	{
		private readonly ToolStripMenuItem[] menuItems;

		public MenuItemMenuItemsProvider(ToolStripMenuItem[] menuItems)
		{
			// Stores the array reference itself, so later changes to the array show through Items.
			this.menuItems = menuItems;
		}

		public IEnumerable<ToolStripMenuItem> Items { get { return this.menuItems; } }
	}
}

/*
 * Walks OwnerItem links from a menu item up to the item that has no owner, and returns it.
 */
using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	public static class ToolStripMenuItemExtensions
	{
		public static ToolStripItem GetTopLevelOwnerItem(this ToolStripMenuItem menuItem)
		{
			ToolStripItem parent = menuItem;
			while (parent.OwnerItem != null)
				parent = parent.OwnerItem;
			return parent;
		}
	}
}

using System.Windows.Forms;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using System.Drawing;
using System.Text;


namespace Paratext.Base.MegaMenu
{
	/// <summary>
	/// A context menu built on the MegaMenu, shown at a given screen location.
	/// </summary>
	public class ContextMegaMenu: MegaMenu
	{
		internal ContextMegaMenu(MegaMenu parentMenu, string owningMenuId, Control parent, IMenuItemsProvider menuItemsProvider, IZoomable zoomProvider, string acceleratorKey) :
			base(parentMenu, owningMenuId, parent, menuItemsProvider, zoomProvider, true, acceleratorKey)
		{ }
		
		/// <summary>
		/// Displays the context menu for the specified control, at the specified menu, with the specified title.
		/// </summary>
		/// <param name="parent">(For determination of the dpi and theme)</param>
		/// <param name="location">Where to show the upper left corner of the drop-down, in screen-coordinates</param>
		/// <param name="zoomProvider">What the fonts will be zoomed by</param>
		/// <param name="contextMenuTitle">The name of the menu to display to the user</param>
		/// <param name="menuItems">Items to display in the drop-down.</param>
		/// <returns>The PopupControl pre-attached to the MegaMenuHost Control</returns>
		public static PopupControl Show(Control parent, Point location, IZoomable zoomProvider, string contextMenuTitle,
			params ToolStripItem[] menuItems)
		{
			// The items are wrapped in one titled top-level item, because MegaMenu.Show takes a
			// list of top-level menus.
			var topLevelMenu = new ToolStripMenuItem(contextMenuTitle);
			topLevelMenu.Name = "contextMenu";
			topLevelMenu.DropDownItems.AddRange(menuItems);
			// The true argument and null are passed straight through to MegaMenu.Show. The Context
			// type marks this as a context menu.
			return MegaMenu.Show(parent, new[] { topLevelMenu }, zoomProvider, location,
				true,
				null,
				MegaMenuType.Context);
		}

		/// <summary>
		/// Overridden to append nothing, so context menus never show the footer that the base menu
		/// appends.
		/// </summary>
		protected override void AppendFooter(StringBuilder strBldr)
		{
			// No footer
		}
	}
}

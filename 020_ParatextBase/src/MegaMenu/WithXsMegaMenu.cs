using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI.Winforms;

namespace Paratext.Base.MegaMenu
{
	/// <summary>
	/// Special MegaMenu with a remove item x automatically appended and common styling
	/// </summary>
	internal class WithXsMegaMenu : MegaMenu
	{
		public event System.Action<ToolStripMenuItem> RemoveClicked;

		public WithXsMegaMenu(Control parent, IMenuItemsProvider menuItemsProvider,
			PtxUtils.UI.IZoomable zoomProvider, bool expanded, string acceleratorKey) :
			base(null, null, parent, menuItemsProvider, zoomProvider, expanded, acceleratorKey)
		{
		}

		/// <summary>
		/// Handles "remove.&lt;id&gt;" links, which remove a window entry from its list.
		/// </summary>
		protected override void HtmlMenu_BeforeNavigate(object s, quavitra.BeforeNavigateEventArgs e)
		{
			base.HtmlMenu_BeforeNavigate(s, e);
			var idParts = ParseTarget(e.Target);
			if (idParts[0] == "remove")
			{
				var strip = data.MenuItemsForId(idParts[1])?[0];
				if (strip == null)
					return;
				var parentStrip = (ToolStripMenuItem)strip.OwnerItem;
				StopCloseTimer();

				var removeStripPosition = parentStrip.DropDownItems.IndexOf(strip);
				var originalCount = parentStrip.DropDownItems.Count;

				// this is needed in case other window code closes this menu
				// because we are down to one icon. We still need to be open!
				forceStayOpen = (originalCount > 1);

				// Handlers run before the item is detached, so they still see its OwnerItem.
				RemoveClicked?.Invoke(strip);
				parentStrip.DropDownItems.Remove(strip);
				// A list that had only one entry is now empty, so the menu closes instead of
				// redrawing.
				if (originalCount <= 1)
				{
					// close, not refresh, we removed the last icon
					OnCloseRequested(this, false);
					return;
				}

				data.InitializeData();

				// The item now at the removed position becomes current, or the last item if the
				// removed entry was at the end.
				currentMenuItem = parentStrip
					.DropDownItems[removeStripPosition < parentStrip.DropDownItems.Count ? removeStripPosition : parentStrip.DropDownItems.Count - 1].Name;
				DrawMenu(null);

				// Both are deferred so they run after the redraw and the focus changes the
				// navigation causes.
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					StopFocusLostTimer();
				});
				ProgressUtils.InvokeLaterOnIdle(() =>
				{
					MakeMenuActive(this);
				});
			}
		}

		protected override void AppendItemLastColumn(StringBuilder strBldr, ToolStripMenuItem item, string menuId)
		{
			strBldr.Append($"<a href='remove.{menuId}' class='menuItem'><div class='remove'>&nbsp;</div></a>");
		}

		/// <summary>
		/// Find if this menu hosts the selected item
		/// Don't want to shade window menus
		/// </summary>
		protected override bool IsCurrentMenu(TopMenu topMenu)
		{
			return topMenu.Items.Any(i => i.Name == currentMenuItem);
		}

		protected override void AppendFooter(StringBuilder strBldr)
		{
		}
	}
}

using System.Collections.Generic;
using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	/// <summary>Supplies the top-level menu items that a menu (such as a mega menu or shortcut handler) shows.</summary>
	public interface IMenuItemsProvider
	{
		IEnumerable<ToolStripMenuItem> Items { get; }
	}
}

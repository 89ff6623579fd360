/*
 * Rewrites each top-level item's text with ReverseRTLSegmentsInString, skipping null or empty
 * texts; submenu items are not visited.
 */
using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	public static class ContextMenuStripExtensions
	{
		public static void ReverseRTLSegmentsInMenuLabels(this ContextMenuStrip menu)
		{
			foreach (ToolStripItem item in menu.Items)
			{
				if (!string.IsNullOrEmpty(item.Text))
					item.Text = item.Text.ReverseRTLSegmentsInString();
			}
		}
	}
}

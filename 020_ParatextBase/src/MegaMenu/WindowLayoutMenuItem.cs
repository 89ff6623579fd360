/*
 * Menu item carrying an orientation and a maximum element count; the count is hidden from designer
 * serialization and the property browser.
 */
using System.ComponentModel;
using System.Windows.Forms;
using PtxUtils;
using PtxUtils.UI.Winforms;

namespace Paratext.Base.MegaMenu
{
	public class WindowLayoutMenuItem : ToolStripMenuItem
	{
		public Orientation Orientation { get; set; }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.Browsable(false)]
		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public int MaxLayoutElements { get; set; }
	}
}

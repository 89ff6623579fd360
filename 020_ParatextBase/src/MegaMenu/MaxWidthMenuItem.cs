using System.Windows.Forms;
using quavitra;
using PtxUtils.UI.Winforms;

// ReSharper disable ArrangeThisQualifier

namespace Paratext.Base.MegaMenu
{
	/// <summary>
	/// Menu item that limits the width of the menu items shown under it
	/// </summary>
	public class MaxWidthMenuItem : ToolStripMenuItem
	{
		/// <summary>
		/// Width limit in pixels. Zero or less leaves the width unlimited.
		/// </summary>
		public int MaxWidth { get; set; }
	}
}

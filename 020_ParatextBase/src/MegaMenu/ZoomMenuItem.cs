using System.Windows.Forms;
using PtxUtils.UI;

namespace Paratext.Base.MegaMenu
{
	/// <summary>
	/// For adding back into the MenuStrips desired by the client, after new PT MenuStrip logic is invoked.
	/// </summary>
	public class ZoomMenuItem : ToolStripMenuItem
	{
	}
}

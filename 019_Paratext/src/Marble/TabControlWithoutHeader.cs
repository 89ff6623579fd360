/*
 * A tab control that turns on multiline tab rows whenever it is not in design mode.
 */
#region using

using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

#endregion

namespace Paratext.Marble
{
	public class TabControlWithoutHeader : TabControl
	{
		public TabControlWithoutHeader()
		{
			// Multiline lets the tabs wrap onto extra rows instead of scrolling.
			if (!DesignMode)
				Multiline = true;
		}
	}
}

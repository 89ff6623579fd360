/*
 * Status label that, when RightToLeft is Yes, draws its own text with a right-to-left StringFormat
 * over its whole bounds instead of using the base painting.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	public class RTLToolStripStatusLabel : ToolStripStatusLabel
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			if (RightToLeft == RightToLeft.Yes)
			{
				e.Graphics.DrawString(Text, Font, new SolidBrush(ForeColor), new RectangleF(0, 0, Width, Height),
					new StringFormat(StringFormatFlags.DirectionRightToLeft));
				return;
			}
			base.OnPaint(e);
		}
	}
}

using System;
using System.Drawing;
using System.Windows.Forms;

namespace Paratext.Base
{
	/// <summary>
	/// A form of the program that snaps to the edges of the screen's working area when it is moved close to them.
	/// </summary>
	public class ParatextSnappingForm : ParatextForm
	{
		/// <summary>Distance (in pixels) from an edge within which the form snaps to it</summary>
		public int SnapDistance { get; set; } = 10;

		protected override void OnResizeEnd(EventArgs e)
		{
			base.OnResizeEnd(e);
			if (WindowState == FormWindowState.Normal)
				Location = SnappedLocation(Bounds, Screen.FromControl(this).WorkingArea);
		}

		/// <summary>The location of the bounds moved onto each edge of the area they are within SnapDistance of</summary>
		internal Point SnappedLocation(Rectangle bounds, Rectangle area)
		{
			int x = bounds.X;
			int y = bounds.Y;
			if (Math.Abs(bounds.Left - area.Left) <= SnapDistance)
				x = area.Left;
			else if (Math.Abs(bounds.Right - area.Right) <= SnapDistance)
				x = area.Right - bounds.Width;
			if (Math.Abs(bounds.Top - area.Top) <= SnapDistance)
				y = area.Top;
			else if (Math.Abs(bounds.Bottom - area.Bottom) <= SnapDistance)
				y = area.Bottom - bounds.Height;
			return new Point(x, y);
		}
	}
}

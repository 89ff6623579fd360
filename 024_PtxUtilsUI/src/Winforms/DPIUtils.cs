/*
 * Caches the horizontal screen DPI as a multiple of 96, measured once through a temporary form's
 * Graphics.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	public static class DPIUtils
	{
		private static double dpiScaleFactor;

		public static double DPIScaleFactor
		{
			get
			{
				// Zero means not measured yet.
				if (dpiScaleFactor != 0)
					return dpiScaleFactor;

				using (var form = new Form())
				using (var g = form.CreateGraphics())
					dpiScaleFactor = g.DpiX / 96d;

				return dpiScaleFactor;
			}
		}
	}
}

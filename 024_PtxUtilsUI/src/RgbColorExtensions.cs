/*
 * Converts an RgbColor into a System.Drawing.Color by passing its ARGB value to Color.FromArgb.
 */
using System.Drawing;

namespace PtxUtils.UI
{
	public static class RgbColorExtensions
	{
		public static Color ToColor(this RgbColor color)
		{
			return Color.FromArgb(color.ARGB);
		}
	}
}

using System.Drawing;
using PtxUtils;
using PtxUtils.UI;

namespace Paratext.Base.Themes
{
	/// <summary>A theme's colours as the window code draws them.</summary>
	public static class RgbColorEx
	{
		public static Color GetColor(RgbColor color)
		{
			return color.ToColor();
		}
	}
}

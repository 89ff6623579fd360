using System.Drawing;
using Paratext.Data.Themes;

namespace Paratext.Base.Themes
{
	/// <summary>
	/// Colours and images of a theme as the window code draws them.
	/// </summary>
	public static class ThemeEx
	{
		public static Color GetColor(Theme theme, string colorName)
		{
			return theme.GetColor(colorName);
		}

		/// <summary>The image of the name; a shared copy when cached is set, else a new one the caller owns.</summary>
		public static Image GetImage(Theme theme, string imageName, bool cached = true)
		{
			return theme.GetImage(imageName, cached);
		}
	}
}

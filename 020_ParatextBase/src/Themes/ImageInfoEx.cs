using System.Drawing;
using Paratext.Data.Themes;

namespace Paratext.Base.Themes
{
	/// <summary>Images of a theme's image entries as the window code draws them.</summary>
	public static class ImageInfoEx
	{
		/// <summary>A new copy of the entry's image, which the caller owns</summary>
		public static Image GetImage(ImageInfo imageInfo)
		{
			return imageInfo.GetImage();
		}
	}
}

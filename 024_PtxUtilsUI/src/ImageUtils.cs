using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;

namespace PtxUtils.UI
{
	/// <summary>Image helpers for showing images in the HTML views.</summary>
	public static class ImageUtils
	{
		private static readonly ConditionalWeakTable<Image, string> base64Cache = new ConditionalWeakTable<Image, string>();

		/// <summary>
		/// The image scaled to fit width x height (keeping its proportions), centered on a background of the
		/// given color.
		/// </summary>
		public static Image MakeThumbnail(Image image, int width, int height, Color background)
		{
			var thumbnail = new Bitmap(width, height);
			using (var g = Graphics.FromImage(thumbnail))
			{
				g.Clear(background);
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				double scale = Math.Min((double)width / image.Width, (double)height / image.Height);
				int w = (int)Math.Round(image.Width * scale), h = (int)Math.Round(image.Height * scale);
				g.DrawImage(image, (width - w) / 2, (height - h) / 2, w, h);
			}
			return thumbnail;
		}

		/// <summary>The image as PNG in base 64, for a data: URL.</summary>
		public static string ConvertImageToPngBase64String(Image image)
		{
			using (var stream = new MemoryStream())
			{
				image.Save(stream, ImageFormat.Png);
				return Convert.ToBase64String(stream.ToArray());
			}
		}

		/// <summary>As <see cref="ConvertImageToPngBase64String"/>, remembering the result while the image lives.</summary>
		public static string ConvertImageToPngBase64StringCached(Image image)
		{
			return base64Cache.GetValue(image, ConvertImageToPngBase64String);
		}
	}
}

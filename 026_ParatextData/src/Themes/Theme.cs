using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using PtxUtils;

namespace Paratext.Data.Themes
{
	/// <summary>
	/// A colour of a theme, by name.
	/// </summary>
	public class ColorInfo
	{
		public ColorInfo(string name, RgbColor color)
		{
			Name = name;
			Color = color;
		}

		public string Name { get; }

		public RgbColor Color { get; }

		/// <summary>"#RRGGBB", or "#RRGGBBAA" with the alpha when withAlpha is set.</summary>
		public string GetHexAsStr(bool withAlpha = false)
		{
			string hex = string.Format("#{0:X2}{1:X2}{2:X2}", Color.R, Color.G, Color.B);
			return withAlpha ? hex + Color.A.ToString("X2") : hex;
		}

		/// <summary>"rgb(r, g, b)", or "rgba(r, g, b, a)" with the alpha when withAlpha is set.</summary>
		public string GetRgbAsStr(bool withAlpha = false)
		{
			return withAlpha
				? string.Format(CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3:0.###})", Color.R, Color.G, Color.B, Color.A / 255.0)
				: string.Format("rgb({0}, {1}, {2})", Color.R, Color.G, Color.B);
		}
	}

	/// <summary>
	/// An image of a theme, by name: a .png file in the theme images folder (a blank placeholder when the theme has none).
	/// </summary>
	public class ImageInfo
	{
		public ImageInfo(string name, string path)
		{
			Name = name;
			Path = path;
		}

		public string Name { get; }

		/// <summary>Full path of the image file.</summary>
		public string Path { get; }

		public Image GetImage()
		{
			using (var stream = new MemoryStream(File.ReadAllBytes(Path)))
				return new Bitmap(Image.FromStream(stream));
		}

		/// <summary>How HTML refers to the image: its path, or its file URI when asUri is set.</summary>
		public string GetRepStr(bool asUri = false)
		{
			return asUri ? new Uri(Path).AbsoluteUri : Path;
		}
	}

	/// <summary>
	/// The colours and images the windows are drawn with. A theme is read from "Themes/NAME.theme" beside the program
	/// (lines "name = #RRGGBB"); its images are the .png files in "Themes/images". HTML and CSS name them with the
	/// tokens "(color:name)" and "(image:name)".
	/// </summary>
	public class Theme
	{
		private const string standardThemeName = "Light";
		private const string placeholderImageName = "blank";
		private static readonly Regex tokenRegex = new Regex(@"\((color|image):([A-Za-z0-9_]+)\)", RegexOptions.Compiled);

		private static Theme current;
		private static Theme currentPrint;

		private readonly Dictionary<string, RgbColor> colors = new Dictionary<string, RgbColor>();
		private readonly Dictionary<string, Image> images = new Dictionary<string, Image>();

		public Theme(string name, IDictionary<string, RgbColor> colors)
		{
			Name = name;
			foreach (KeyValuePair<string, RgbColor> pair in colors)
				this.colors[pair.Key] = pair.Value;
		}

		public string Name { get; }

		/// <summary>The theme of the windows (the standard one until another is set).</summary>
		public static Theme Current
		{
			get { return current ?? (current = Load(standardThemeName)); }
			set { current = value; }
		}

		/// <summary>The theme of printed reports (the standard one, whatever the windows use).</summary>
		public static Theme CurrentPrint
		{
			get { return currentPrint ?? (currentPrint = Load(standardThemeName)); }
			set { currentPrint = value; }
		}

		public static string ThemesFolder
		{
			get { return Path.Combine(ParatextInfo.BaseFolder, "Themes"); }
		}

		private static string ImagesFolder
		{
			get { return Path.Combine(ThemesFolder, "images"); }
		}

		/// <summary>Reads the theme of the given name from the themes folder.</summary>
		public static Theme Load(string name)
		{
			var colors = new Dictionary<string, RgbColor>();
			foreach (string line in File.ReadAllLines(Path.Combine(ThemesFolder, name + ".theme")))
			{
				string trimmed = line.Trim();
				int equals = trimmed.IndexOf('=');
				if (trimmed.StartsWith("#") || equals < 0)
					continue;
				string hex = trimmed.Substring(equals + 1).Trim().TrimStart('#');
				int value = int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				colors[trimmed.Substring(0, equals).Trim()] = hex.Length <= 6 ? new RgbColor(value, 255) : new RgbColor(value);
			}
			return new Theme(name, colors);
		}

		public ColorInfo GetColorInfo(string name)
		{
			RgbColor color;
			if (!colors.TryGetValue(name, out color))
				throw new KeyNotFoundException(string.Format("Theme {0} has no colour {1}", Name, name));
			return new ColorInfo(name, color);
		}

		public Color GetColor(string name)
		{
			return GetColorInfo(name).Color.ToColor();
		}

		/// <summary>Path of the image file of the name (the placeholder's when the theme has no such image).</summary>
		public string GetImagePath(string name)
		{
			string path = Path.Combine(ImagesFolder, name + ".png");
			return File.Exists(path) ? path : Path.Combine(ImagesFolder, placeholderImageName + ".png");
		}

		public ImageInfo GetImageInfo(string name)
		{
			return new ImageInfo(name, GetImagePath(name));
		}

		/// <summary>The image of the name; a shared copy when cached is set, else a new one the caller owns.</summary>
		public Image GetImage(string name, bool cached = true)
		{
			if (!cached)
				return GetImageInfo(name).GetImage();
			lock (images)
			{
				Image image;
				if (!images.TryGetValue(name, out image))
					images[name] = image = GetImageInfo(name).GetImage();
				return image;
			}
		}

		/// <summary>True when the theme has a "_mouseover" image for the image of the name.</summary>
		public bool ImageHasMouseoverState(string name)
		{
			return File.Exists(Path.Combine(ImagesFolder, name + "_mouseover.png"));
		}

		/// <summary>
		/// Replaces the "(color:name)" tokens of HTML or CSS by the colours and the "(image:name)" tokens by the image
		/// paths (file URIs when isHtml is set: an HTML page takes its images by URI).
		/// </summary>
		public string ReplaceTokens(string text, bool isHtml = false)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			return tokenRegex.Replace(text, match => match.Groups[1].Value == "color"
				? GetColorInfo(match.Groups[2].Value).GetRgbAsStr(true)
				: GetImageInfo(match.Groups[2].Value).GetRepStr(isHtml));
		}
	}
}

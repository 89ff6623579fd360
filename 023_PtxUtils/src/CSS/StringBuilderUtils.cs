using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PtxUtils.CSS
{
	/// <summary>Writing CSS for the HTML views: fonts, font details and the marks shown for white space.</summary>
	public static class StringBuilderUtils
	{
		/// <summary>Class of the marks that stand for white space and invisible characters.</summary>
		public const string WhitespaceClass = "font_whitespace";

		/// <summary>
		/// A @font-face for the font: the installed font of that name, or (when it is not installed) the default
		/// language font.
		/// </summary>
		public static void AppendCssFontFace(this StringBuilder css, string fontName, IEnumerable<string> fontFamilies)
		{
			if (string.IsNullOrEmpty(fontName))
				return;
			bool installed = fontFamilies != null && fontFamilies.Contains(fontName, System.StringComparer.OrdinalIgnoreCase);
			string source = installed ? fontName : DefaultLanguageFont.FontName;
			css.Append("@font-face { font-family: ").Append(Quote(fontName)).Append("; src: local(").Append(Quote(source)).AppendLine("); }");
		}

		/// <summary>The declarations of a font: family, size in points (when given), OpenType/Graphite features ("name=value,...").</summary>
		public static void AppendCssFontDetails(this StringBuilder css, string fontName, int? fontSize, string fontFeatures = null,
			string language = null)
		{
			css.AppendFontFamily(fontName, "");
			if (fontSize.HasValue)
				css.AppendFormat(CultureInfo.InvariantCulture, "font-size: {0}pt;\n", fontSize.Value);
			string features = FeatureSettings(fontFeatures);
			if (features.Length > 0)
				css.Append("font-feature-settings: ").Append(features).Append(";\n");
		}

		/// <summary>A font-family declaration that falls back to the default language font.</summary>
		public static void AppendFontFamily(this StringBuilder css, string fontName, string indent)
		{
			css.Append(indent).Append("font-family: ").Append(Quote(fontName));
			if (DefaultLanguageFont.FontName != fontName)
				css.Append(", ").Append(Quote(DefaultLanguageFont.FontName));
			css.Append(";\n");
		}

		/// <summary>The style of the white space marks (see <c>AutoReplaceEntry.MarkWhiteSpaceInText</c>), prefixed by a selector.</summary>
		public static void AppendCssForWhitespace(this StringBuilder css, string selectorPrefix = "")
		{
			string selector = string.IsNullOrEmpty(selectorPrefix) ? "." + WhitespaceClass : selectorPrefix + " ." + WhitespaceClass;
			css.Append(selector).AppendLine(" { color: #6495ED; font-family: sans-serif; font-weight: normal; font-style: normal; }");
		}

		private static string FeatureSettings(string fontFeatures)
		{
			if (string.IsNullOrWhiteSpace(fontFeatures))
				return "";
			var settings = new List<string>();
			foreach (var feature in fontFeatures.Split(new[] { ',', ' ', ';' }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				var parts = feature.Split('=');
				settings.Add("\"" + parts[0].Trim() + "\"" + (parts.Length > 1 ? " " + parts[1].Trim() : ""));
			}
			return string.Join(", ", settings);
		}

		private static string Quote(string fontName)
		{
			return "\"" + fontName.Replace("\"", "") + "\"";
		}
	}

	/// <summary>The font used for text whose own font is not installed.</summary>
	public static class DefaultLanguageFont
	{
		private static readonly string[] preferred = { "Charis SIL", "Doulos SIL", "Gentium Plus", "DejaVu Serif", "Times New Roman", "Arial" };

		/// <summary>The first preferred font that is installed (the last one when none is known).</summary>
		public static string FontName { get; private set; } = "Arial";

		/// <summary>Tells which fonts are installed, choosing the default font among them.</summary>
		public static void SetKnownFonts(IEnumerable<string> fontFamilies)
		{
			var known = new HashSet<string>(fontFamilies, System.StringComparer.OrdinalIgnoreCase);
			FontName = preferred.FirstOrDefault(known.Contains) ?? preferred[preferred.Length - 1];
		}
	}
}

/*
 * Builds the CSS for the interlinear main display and popup menu. It reads a template from the
 * application's Interlinear folder and replaces quoted placeholders with the project and model
 * fonts, sizes and text directions, the style choices held in the public fields, and theme colors,
 * some of them faded toward white. Each call reads the fields at that moment, so set them first.
 * Theme token replacement runs last, on the filled-in template.
 */
using System;
using System.IO;
using Paratext.Base.Themes;
using PtxUtils;
using SIL.IO;
using System.Drawing;
using Paratext.Data.Themes;

namespace Paratext.Interlinear
{
	public class CssDisplaySettings
	{
		/// <summary>
		/// These are read from the current theme once, when the type is initialized, so they keep
		/// that theme's colors.
		/// </summary>
		public static readonly Color guessColor = Theme.Current.GetColor("text_guess");
		public static readonly Color defaultSingleGlossColor = Theme.Current.GetColor("text_link");
		public static readonly Color defaultMultipleGlossColor = Theme.Current.GetColor("text_link");
		public static readonly Color specificGlossColor = Theme.Current.GetColor("text_normal");

		public bool ParseBold;
		public bool ParseItalic;
		public bool ParseGlossBold;
		public bool ParseGlossItalic;
		public bool WordGlossBold;
		public bool WordGlossItalic;
		public bool PhraseGlossBold;
		public bool PhraseGlossItalic;
		/// <summary>
		/// Weight of the original color in FadeColor; 0.4 keeps 40% of the color and mixes in 60%
		/// white.
		/// </summary>
		public double ParseFade = 0.4;
		/// <summary>
		/// Fraction of normal size used for parse text; 0.75 is written into the CSS as "75%".
		/// </summary>
		public double ParseSize = 0.75;
		
		public string GetMainDisplayCss(string prjFont, int prjFontSize, bool prjRtl, string mdlFont, int mdlFontSize, bool mdlRtl)
		{
			return ModifyCss(
				RobustFile.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Interlinear/MainDisplay.css")),
				prjFont, prjFontSize, prjRtl, mdlFont, mdlFontSize, mdlRtl);
		}

		public string GetPopupMenuCss(string prjFont, int prjFontSize, bool prjRtl, string mdlFont, int mdlFontSize, bool mdlRtl)
		{
			return ModifyCss(
				RobustFile.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Interlinear/PopupMenu.css")),
				prjFont, prjFontSize, prjRtl, mdlFont, mdlFontSize, mdlRtl);
		}

		/// <summary>
		/// Placeholders include their single quotes, so a template token written without them is
		/// left untouched; font names are inserted exactly as given.
		/// </summary>
		string ModifyCss(string css,
			string prjFont, int prjFontSize, bool prjRtl,
			string mdlFont, int mdlFontSize, bool mdlRtl)
		{

			css = css
				.Replace("'PrjFontName'", prjFont)
				.Replace("'PrjFontSize'", prjFontSize.ToString())
				.Replace("'PrjDirection'", prjRtl ? "rtl" : "ltr")
				.Replace("'MdlFontName'", mdlFont)
				.Replace("'MdlFontSize'", mdlFontSize.ToString())
				.Replace("'MdlDirection'", mdlRtl ? "rtl" : "ltr");

			css = css.Replace("'ImagePath'", UriHelper.CreateUri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Interlinear")).ToString());
			// The cast truncates, so 0.755 gives "75%"; the parse gloss size below uses the same
			// value.
			css = css.Replace("'ParseSize'", String.Format("{0}%", (int)(ParseSize * 100)));
			css = css.Replace("'ParseColor'", ToCssColor(FadeColor(Theme.Current.GetColor("text_normal"), ParseFade)));
			css = css.Replace("'ParseWeight'", ParseBold ? "bold" : "normal");
			css = css.Replace("'ParseStyle'", ParseItalic ? "italic" : "normal");
			css = css.Replace("'ParseGlossSize'", String.Format("{0}%", (int)(ParseSize * 100)));
			css = css.Replace("'ParseGlossWeight'", ParseGlossBold ? "bold" : "normal");
			css = css.Replace("'ParseGlossStyle'", ParseGlossItalic ? "italic" : "normal");

			css = css.Replace("'GuessColor'", ToCssColor(CssDisplaySettings.guessColor));
			css = css.Replace("'DefaultSingleColor'", ToCssColor(CssDisplaySettings.defaultSingleGlossColor));
			css = css.Replace("'DefaultMultipleColor'", ToCssColor(CssDisplaySettings.defaultMultipleGlossColor));
			css = css.Replace("'SpecificColor'", ToCssColor(CssDisplaySettings.specificGlossColor));
			css = css.Replace("'ParseGuessColor'", ToCssColor(FadeColor(CssDisplaySettings.guessColor, ParseFade)));
			css = css.Replace("'ParseDefaultSingleColor'", ToCssColor(FadeColor(CssDisplaySettings.defaultSingleGlossColor, ParseFade)));
			css = css.Replace("'ParseDefaultMultipleColor'", ToCssColor(FadeColor(CssDisplaySettings.defaultMultipleGlossColor, ParseFade)));
			css = css.Replace("'ParseSpecificColor'", ToCssColor(FadeColor(CssDisplaySettings.specificGlossColor, ParseFade)));
			css = css.Replace("'WordGlossWeight'", WordGlossBold ? "bold" : "normal");
			css = css.Replace("'WordGlossStyle'", WordGlossItalic ? "italic" : "normal");
			css = css.Replace("'PhraseGlossWeight'", PhraseGlossBold ? "bold" : "normal");
			css = css.Replace("'PhraseGlossStyle'", PhraseGlossItalic ? "italic" : "normal");

			// Theme tokens still left in the template are resolved only after every placeholder
			// above has been filled.
			return Theme.Current.ReplaceTokens(css, true);
		}

		/// <summary>
		/// Blends each channel linearly with white: alpha 1 keeps the color and 0 gives white, so a
		/// red of 0 at 0.4 becomes 0*0.4+255*0.6 = 153. The result is opaque and its channels are
		/// truncated by the casts.
		/// </summary>
		private static Color FadeColor(Color color, double alpha)
		{
			return Color.FromArgb((int)(color.R * alpha + 255 * (1 - alpha)), (int)(color.G * alpha + 255 * (1 - alpha)),
				(int)(color.B * alpha + 255 * (1 - alpha)));
		}

		/// <summary>
		/// Writes uppercase hex "#RRGGBB" without alpha, so (153,153,153) becomes "#999999".
		/// </summary>
		static string ToCssColor(Color color)
		{
			return string.Format("#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
		}
	}
}

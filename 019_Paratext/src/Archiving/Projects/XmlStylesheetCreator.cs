/*
 * Builds an XML description of a project's stylesheet using CSS property names. A root
 * "stylesheet" element carries project-wide defaults (direction, writing mode, font and size),
 * followed by a "style" element for each tag. Each style holds id, publishable and versetext
 * attributes, a name and description, and a "property" child for each setting that differs from
 * its default. Layout properties are remapped for right-to-left and vertical text, so a left
 * margin becomes margin-right in right-to-left text and margin-top in vertical text. Integer
 * measurements are divided by 1000 and written in inches with three decimals.
 */
using Paratext.Checks.Archiving;
using Paratext.Data;
using System.Globalization;
using System.Xml;
using ScrTextProperty = Paratext.Data.ScrTextProperties;

namespace Paratext.Archiving.Projects
{
	/// <summary>
	/// This creates the CSS stylesheet from a ScrText's ScrStylesheet.
	/// </summary>
	public static class XmlStylesheetCreator
	{
		/// <summary>
		/// Takes the project's default stylesheet together with its language font, size, direction
		/// and vertical setting.
		/// </summary>
		public static XmlDocument CreateStylesheet(ScrText scrText)
		{
			return CreateStylesheet(
				scrText.DefaultStylesheet,
				scrText.Language.FontName,
				scrText.Language.FontSize,
				scrText.RightToLeft,
				scrText.Settings.Vertical
			);
		}

		private static XmlDocument CreateStylesheet(ScrStylesheet scrStylesheet,
			string defaultFont, int defaultFontSize, bool rtl, bool vertical)
		{
			XmlDocument xd = new XmlDocument();
			using (XmlWriter result = xd.CreateNavigator().AppendChild())
			{
				result.WriteStartElement("stylesheet");
				// Setup defaults
				if (rtl)
					WriteCssProperty(result, "direction", "rtl");
				if (vertical)
					WriteCssProperty(result, "writing-mode", rtl ? "tb-rl" : "tb-lr");
				WriteCssProperty(result, "font-family", defaultFont);
				WriteCssProperty(result, "font-size", defaultFontSize.ToString(CultureInfo.InvariantCulture), "pt");
				// Write the styles, the main part
				foreach (ScrTag scrTag in scrStylesheet.Tags)
				{
					// Chapter and hidden style tags produce no style element.
					if (scrTag.StyleType != Paratext.Data.ScrStyleType.CHAPTER &&
						scrTag.StyleType != Paratext.Data.ScrStyleType.HIDDEN)
					{
						result.WriteStartElement("style");
						// Following 'id' attribute could allow for duplicates - "style : marker" would be more certain
						result.WriteAttributeString("id", scrTag.XMLTag.Length > 0 ? scrTag.XMLTag : scrTag.Marker);
						// Chapter and verse markers count as publishable even without the
						// PUBLISHABLE flag.
						var publishable = (((scrTag.TextProperties & ScrTextProperty.PUBLISHABLE) > 0) ||
							(scrTag.Marker == "c") || (scrTag.Marker == "v"));
						result.WriteAttributeString("publishable", publishable ? "true" : "false");
						result.WriteAttributeString("versetext",
							scrTag.TextType == ScrTextType.verseText ? "true" : "false");
						result.WriteElementString("name", scrTag.Name);
						result.WriteElementString("description", scrTag.Description);
						if (scrTag.Bold)
						{
							WriteCssProperty(result, "font-weight", "bold");
						}
						// The colour is written as hex RGB. Black is skipped so the style inherits
						// the default colour.
						string strColor = string.Format("#{0:X2}{1:X2}{2:X2}", scrTag.Color.R, scrTag.Color.G, scrTag.Color.B);
						if (strColor != "#000000")
						{
							WriteCssProperty(result, "color", strColor);
						}
						if (scrTag.FirstLineIndent != 0)
						{
							WriteCssProperty(result, "text-indent", FormatScaledInt(scrTag.FirstLineIndent), "in");
						}
						if (scrTag.Fontname.Length > 0)
						{
							WriteCssProperty(result, "font-family", scrTag.Fontname);
						}
						// Size is written as a percentage of 12 pt, so 18 gives 150. Sizes of 0
						// and 12 write nothing.
						if (scrTag.FontSize != 12 && scrTag.FontSize != 0)
						{
							WriteCssProperty(result, "font-size",
								string.Format(CultureInfo.InvariantCulture, "{0}", scrTag.FontSize*100/12), "%");
						}
						if (scrTag.SmallCaps)
						{
							WriteCssProperty(result, "font-variant", "small-caps");
						}
						if (scrTag.Italic)
						{
							WriteCssProperty(result, "font-style", "italic");
						}
						// In right-to-left text left and right are swapped, so JUSTIFY_LEFT writes
						// "right".
						switch (scrTag.JustificationType)
						{
							case ScrJustificationType.JUSTIFY_LEFT:
								WriteCssProperty(result, "text-align", rtl ? "right" : "left");
								break;
							case ScrJustificationType.JUSTIFY_RIGHT:
								WriteCssProperty(result, "text-align", rtl ? "left" : "right");
								break;
							case ScrJustificationType.JUSTIFY_CENTER:
								WriteCssProperty(result, "text-align", "center");
								break;
							case ScrJustificationType.JUSTIFY_BLOCK:
								WriteCssProperty(result, "text-align", "justify");
								break;
						}
						if (scrTag.LeftMargin > 0)
						{
							if (vertical)
								WriteCssProperty(result, "margin-top", FormatScaledInt(scrTag.LeftMargin), "in");
							else if (!rtl)
								WriteCssProperty(result, "margin-left", FormatScaledInt(scrTag.LeftMargin), "in");
							else
								WriteCssProperty(result, "margin-right", FormatScaledInt(scrTag.LeftMargin), "in");
						}
						if (scrTag.RightMargin > 0)
						{
							if (vertical)
								WriteCssProperty(result, "margin-bottom", FormatScaledInt(scrTag.RightMargin), "in");
							else if (!rtl)
								WriteCssProperty(result, "margin-right", FormatScaledInt(scrTag.RightMargin), "in");
							else
								WriteCssProperty(result, "margin-left", FormatScaledInt(scrTag.RightMargin), "in");
						}
						// Line spacing values other than 1 and 2 write no line-height.
						switch (scrTag.LineSpacing)
						{
							case 1:
								WriteCssProperty(result, "line-height", "1.5");  // x 12 pt default = 18 pt line height
								break;
							case 2:
								WriteCssProperty(result, "line-height", "2");
								break;
						}
						if (scrTag.SpaceAfter > 0)
						{
							// Space after is in points. In vertical text it becomes a horizontal
							// margin on the side that follows the text direction.
							if (vertical)
								WriteCssProperty(result, rtl ? "margin-left" : "margin-right",
									scrTag.SpaceAfter.ToString(CultureInfo.InvariantCulture), "pt");
							else
								WriteCssProperty(result, "margin-bottom",
									scrTag.SpaceAfter.ToString(CultureInfo.InvariantCulture), "pt");
						}
						if (scrTag.SpaceBefore > 0)
						{
							if (vertical)
								WriteCssProperty(result, rtl ? "margin-right" : "margin-left",
									scrTag.SpaceBefore.ToString(CultureInfo.InvariantCulture), "pt");
							else
								WriteCssProperty(result, "margin-top",
									scrTag.SpaceBefore.ToString(CultureInfo.InvariantCulture), "pt");
						}
						if (scrTag.Subscript)
						{
							WriteCssProperty(result, "vertical-align", "text-bottom");
							// Subscript and superscript both add a 66% font size, which comes
							// after any size property written earlier in the same style.
							WriteCssProperty(result, "font-size", "66", "%");
						}
						if (scrTag.Superscript)
						{
							WriteCssProperty(result, "vertical-align", "text-top");
							WriteCssProperty(result, "font-size", "66", "%");
						}
						if (scrTag.Underline)
						{
							WriteCssProperty(result, "text-decoration", "underline");
						}
						if ((scrTag.TextProperties & ScrTextProperty.NO_BREAK) > 0)
						{
							WriteCssProperty(result, "white-space", "nowrap");
						}

						result.WriteEndElement();
					}
				}

				result.WriteEndElement();
			}
			return xd;
		}

		private static void WriteCssProperty(XmlWriter xw, string name, string value, string unit)
		{
			xw.WriteStartElement("property");
			xw.WriteAttributeString("name", name);
			// The unit attribute is left out when no unit is given.
			if (unit != null)
				xw.WriteAttributeString("unit", unit);
			xw.WriteString(value);
			xw.WriteEndElement();
		}

		private static void WriteCssProperty(XmlWriter xw, string name, string value)
		{
			WriteCssProperty(xw, name, value, null);
		}

		/// <summary>
		/// For example, 1250 gives "1.250". Zoom defaults to 1.0, and no caller here passes another
		/// value.
		/// </summary>
		private static string FormatScaledInt(int value, double zoom = 1.0)
		{
			return ((value / 1000.0) * zoom).ToString("0.000", CultureInfo.InvariantCulture);
		}
	}
}

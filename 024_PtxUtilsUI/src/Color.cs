using System;
using System.Linq;
using System.Diagnostics;
using System.Text.RegularExpressions;
using SystemGlobalization = System.Globalization;

namespace PtxUtils.UI
{
    public sealed class ColorSet
    {
        public System.Drawing.Color LightHighlight;
        public System.Drawing.Color BrightHighlight;
        public readonly string Label;
        
        public ColorSet(System.Drawing.Color light, System.Drawing.Color bright, string label)
        {
            LightHighlight = light;
            BrightHighlight = bright;
            Label = label;
        }
    }

    public static class Colors
    {
        /// <summary>
        /// When not null, it must hold at least one set, because an unmatched label falls back to
        /// the first.
        /// </summary>
        public static ColorSet[] ColorSets;

        #region Access to the highlight color sets
        // Returns the color by given name ('name' is either Light or Bright)
        // from the color set labelled 'type' (or the first color set)
        public static System.Drawing.Color HighlightColorNameToColor(this string name, string type)
        {
            if(ColorSets == null)
            {
                return System.Drawing.Color.Red;
            }
            // Labels are compared case-insensitively; type must not be null.
            ColorSet cs = ColorSets.FirstOrDefault(theCs => theCs.Label.ToLowerInvariant() == type.ToLowerInvariant()) ?? ColorSets[0];
            switch (name)
            {
                case "Light":   return cs.LightHighlight;
                case "Bright": return cs.BrightHighlight;
                // An unknown name is logged and gets the Light colour.
                default: Trace.TraceWarning("HighlightColorNameToColor unknown color : {0}", name); return cs.LightHighlight;
            }
        }
        #endregion


        // Convert this color to its RGB value in the form rgb(R,G,B), where R, G, and B are decimal numbers
        // in accordance with HTML 4 (see http://www.w3.org/TR/REC-CSS1#color-units). http://www.w3.org/TR/1999/WD-css3-color-20010305/#rgb-color
        public static string ConvertToRgbString(this System.Drawing.Color color)
        {
            // Alpha is dropped: Color.FromArgb(128, 255, 0, 0) gives "rgb(255,0,0)".
            return string.Format("rgb({0},{1},{2})", color.R, color.G, color.B);
        }
        
        // Converts 'colorString' to a color, by applying the given regex 'regexString'. 
        // Use parentheses in the regex string to specify grouping. The might be three groups delimited by parentheses (which
        // will be evaluated into a color using System.Int32.TryParse) with a string to match between them.
        private static System.Drawing.Color ConvertToColorUsingRegEx(string regexString, string colorString)
        {
            Regex reg = new Regex(regexString);
            Match match = reg.Match(colorString);

            // Groups.Count comes from the pattern's groups, so a failed match still gets here. Its
            // empty group values then fail to parse, giving the empty colour.
            if (match.Groups.Count != 4)
                return new System.Drawing.Color();

            int red;
            // Each component is tried as decimal, then as hex; if both fail, the empty colour is
            // returned.
            if (!System.Int32.TryParse(match.Groups[1].Value, out red) &&
                !System.Int32.TryParse(match.Groups[1].Value, SystemGlobalization.NumberStyles.HexNumber, null, out red))
                return new System.Drawing.Color();

            int green;
            if (!System.Int32.TryParse(match.Groups[2].Value, out green) &&
                !System.Int32.TryParse(match.Groups[2].Value, SystemGlobalization.NumberStyles.HexNumber, null, out green))
                return new System.Drawing.Color();

            int blue;
            if (!System.Int32.TryParse(match.Groups[3].Value, out blue) &&
                !System.Int32.TryParse(match.Groups[3].Value, SystemGlobalization.NumberStyles.HexNumber, null, out blue))
                return new System.Drawing.Color();

            // FromArgb throws ArgumentException for a component outside 0 to 255, as in
            // "rgb(300,0,0)".
            return System.Drawing.Color.FromArgb(red, green, blue);
        }

        // Converts the given RGB string to a color using HTML 4 standards (see http://www.w3.org/TR/REC-CSS1#color-units). 
        // Strings in the form rgb(R, G, B) where R, G, B, are decimal are supported. 
        // Components that are not decimal are also tried as hex values, see:
        // http://www.w3.org/TR/css-color-3/#numerical
        public static System.Drawing.Color ConvertFromRgbString(string rgb)
        {
            // Int32.TryParse allows surrounding whitespace, so "rgb(10, 20, 30)" gives 10, 20, 30.
            return ConvertToColorUsingRegEx("rgb\\((.*),(.*),(.*)\\)", rgb);
        }

		/// <summary>
		/// Converts the given Hex Color string to a color.
		/// <example>"#RRGGBB" is primary usage
		/// </example>
		/// </summary>
		/// <param name="hexColor"></param>
		/// <returns></returns>
		public static System.Drawing.Color ConvertFromHexColor(string hexColor)
		{
			// Each group takes exactly two characters. The match may start anywhere in the string,
			// and text after the six characters is ignored.
			Match match = new Regex("#(..)(..)(..)").Match(hexColor);
			int red, green, blue;
			if (!System.Int32.TryParse(match.Groups[1].Value, SystemGlobalization.NumberStyles.HexNumber, null, out red) ||
				!System.Int32.TryParse(match.Groups[2].Value, SystemGlobalization.NumberStyles.HexNumber, null, out green) ||
				!System.Int32.TryParse(match.Groups[3].Value, SystemGlobalization.NumberStyles.HexNumber, null, out blue))
				return new System.Drawing.Color();
			return System.Drawing.Color.FromArgb(red, green, blue);
		}

		/// <summary>
		/// Converts the given HTML Color string to a non-empty color.
		/// <example>
		/// "rgb(RR,GG,BB)" or "#RRGGBB" are primary usage
		/// </example>
		/// </summary>
		/// <param name="htmlColorString"></param>
		/// <returns></returns>
		public static System.Drawing.Color ConvertFromHtmlColorString(string htmlColorString)
		{
    		var parsedHexColor = ConvertFromHexColor(htmlColorString);
    		// A parsed colour always has alpha 255, so even black differs from the empty colour,
    		// whose ARGB is 0.
    		if (parsedHexColor.ToArgb() != new System.Drawing.Color().ToArgb())
				return parsedHexColor;

			// Tried only after the hex form fails.
			var parsedRgbColor = ConvertFromRgbString(htmlColorString);
			if (parsedRgbColor.ToArgb() != new System.Drawing.Color().ToArgb())
				return parsedRgbColor;

			// give it a try:
			return System.Drawing.Color.FromName(htmlColorString.TrimEnd(new [] { ';' }));
		}
    }
}

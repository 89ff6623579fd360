/*
 * Looks up a project's font override in the shared settings and parses its four colon-separated
 * fields into a FontOverrideSettings, returning null when no usable entry exists.
 */
using System;
using Paratext.Data;

namespace Paratext.Base
{
	public class FontOverider : IFontOverrider
	{
		public FontOverrideSettings GetProjectFontOverrides(string scrtextName)
		{
			if (SharedSettings.Settings.Default.ProjectFontOverrides == null)
				return null;

			string fontSettings;
			if (!SharedSettings.Settings.Default.ProjectFontOverrides.TryGetValue(scrtextName, out fontSettings))
				return null;

			// settings are stored as a colon separated string, e.g. SIL Ezra:16:smcp;lign:fr
			var fontFields = fontSettings.Split(':');
			// Any other field count, including a font name that contains a colon, yields null
			// rather than a partial result.
			if (fontFields.Length != 4)
				return null;

			return new FontOverrideSettings {
				FontName = fontFields[0],
				FontSize = int.Parse(fontFields[1]),
				FontFeatures = fontFields[2],
				HtmlLang = fontFields[3]
			};
		}
	}
}

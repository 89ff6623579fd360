/*
 * Checks how project font overrides are read from the saved string dictionary, whose values are
 * colon-separated name, size, features and language. An entry with fewer than four fields, or a
 * project with no entry, gives null. The setting is replaced for the test and restored in finally.
 */
using NUnit.Framework;
using Paratext.Base;
using Paratext.Base.SharedSettings;
using PtxUtils;

namespace ParatextBase.Tests
{
	[TestFixture]
	public class FontOverriderTests
	{
		[Test]
		public void ProjectFontIsReadFromTheSavedSetting_OnlyWhenItHasAllFourFields()
		{
			SerializableStringDictionary saved = Settings.Default.ProjectFontOverrides;
			Settings.Default.ProjectFontOverrides = new SerializableStringDictionary
			{
				["ABC"] = "SIL Ezra:16:smcp;lign:fr",
				["DEF"] = "SIL Ezra:16:smcp"
			};
			try
			{
				var font = new FontOverider().GetProjectFontOverrides("ABC");

				// The size field "16" is read as a number, and the features keep their semicolon.
				Assert.That(new object[] { font.FontName, font.FontSize, font.FontFeatures, font.HtmlLang },
					Is.EqualTo(new object[] { "SIL Ezra", 16, "smcp;lign", "fr" }));
				Assert.That(new FontOverider().GetProjectFontOverrides("DEF"), Is.Null);
				Assert.That(new FontOverider().GetProjectFontOverrides("XYZ"), Is.Null);
			}
			finally
			{
				Settings.Default.ProjectFontOverrides = saved;
			}
		}
	}
}

/*
 * Checks that the current theme turns CSS tokens such as "(color:…)" into rgba colours and
 * "(image:…)" into file URLs under Themes/images. It also checks that colour lookup throws
 * KeyNotFoundException for an unknown name.
 */
using System.Collections.Generic;
using NUnit.Framework;
using Paratext.Data.Themes;

namespace ParatextData.Tests
{
	[TestFixture]
	public class ThemeTests
	{
		[Test]
		public void TokensOfCssAreReplacedFromTheStandardTheme()
		{
			string css = Theme.Current.ReplaceTokens(".a {color: (color:text_warning); background: url('(image:expand)')}", true);

			Assert.That(css, Does.StartWith(".a {color: rgba(192, 0, 0, 1); background: url('file:///"));
			Assert.That(css, Does.EndWith("/Themes/images/blank.png')}"));
			Assert.That(Theme.Current.GetColorInfo("background_window").GetHexAsStr(), Is.EqualTo("#FFFFFF"));
			Assert.Throws<KeyNotFoundException>(() => Theme.Current.GetColor("no_such_colour"));
		}
	}
}

using NUnit.Framework;
using PtxUtils.UI;

namespace PtxUtilsUI.Tests
{
	[TestFixture]
	public class ColorTests
	{
		[Test]
		public void HtmlHexColor_IsReadAsHex()
		{
			// a grid cell styled "color: #102030" (as the HTML engine gives it back)
			System.Drawing.Color color = Colors.ConvertFromHtmlColorString("#102030");

			Assert.That(new[] { color.R, color.G, color.B }, Is.EqualTo(new byte[] { 0x10, 0x20, 0x30 }));
			Assert.That(Colors.ConvertFromHtmlColorString("#a0b0c0").ToArgb(), Is.EqualTo(System.Drawing.Color.FromArgb(0xa0, 0xb0, 0xc0).ToArgb()));
		}
	}
}

using System.Drawing;

namespace PtxUtils.UI
{
	/// <summary>Fonts the program measures and shows user-interface text in</summary>
	public static class MeasureText
	{
		/// <summary>The font family of the system's user-interface text</summary>
		public static FontFamily SystemFontFamily => SystemFonts.MessageBoxFont.FontFamily;
	}
}

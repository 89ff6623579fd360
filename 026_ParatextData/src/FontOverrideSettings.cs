namespace Paratext.Data
{
	/// <summary>Gives the font the user chose to show a project's text in, in place of the project's own</summary>
	public interface IFontOverrider
	{
		/// <summary>The font chosen for the project (null when none is)</summary>
		FontOverrideSettings GetProjectFontOverrides(string scrtextName);
	}

	/// <summary>A font chosen in place of a project's own: name, size, font features and HTML language</summary>
	public class FontOverrideSettings
	{
		public string FontName { get; set; }
		public int FontSize { get; set; }
		public string FontFeatures { get; set; }
		public string HtmlLang { get; set; }
	}
}

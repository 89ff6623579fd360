using Paratext.Data.Themes;

namespace Paratext.Base.Themes
{
	/// <summary>The theme of the program's windows, loaded once at start</summary>
	public static class WinformsTheme
	{
		/// <summary>True when differences and the current verse are marked in the bright colours</summary>
		public static bool BrightHighlight { get; private set; }

		/// <summary>Loads the standard theme for the windows (a missing theme file shows here, at start)</summary>
		public static void Initialize(bool brightHighlight)
		{
			BrightHighlight = brightHighlight;
			Theme.Current = Theme.Load(Theme.Current.Name);
		}
	}
}

using System.Windows.Forms;

namespace NetLoc
{
	/// <summary>Localizing English text written in the code.</summary>
	public static class LocalizeExtensions
	{
		/// <summary>The text in the current language, looked up under key (or, when no key is given, under the
		/// part before a '|' of "key|English", else under the text itself).</summary>
		public static string Localize(this string english, string key = null)
		{
			int bar = key == null ? english.IndexOf('|') : -1;
			if (bar > 0)
				return Localizer.Str(english.Substring(0, bar), english.Substring(bar + 1));
			return Localizer.Str(key ?? english, english);
		}

		/// <summary>The English text in the interface language, as Localize</summary>
		public static string Loc(this string english)
		{
			return Localize(english);
		}

		/// <summary>Localizes the control (and its children) with the installed localizer.</summary>
		public static void Ctrl(this Control ctrl)
		{
			Localizer.Ctrl(ctrl);
		}
	}
}

namespace NetLoc
{
	/// <summary>Localizing English text written in the code.</summary>
	public static class LocalizeExtensions
	{
		/// <summary>The text in the current language, looked up under key (or under the text itself when no key is given).</summary>
		public static string Localize(this string english, string key = null)
		{
			return Localizer.Str(key ?? english, english);
		}
	}
}

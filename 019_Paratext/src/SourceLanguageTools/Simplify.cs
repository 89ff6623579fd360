using PtxUtils;

namespace Paratext.SourceLanguageTools
{
	/// <summary>
	/// Source-language words in the form lemmas are matched in: vowel points, accents and
	/// cantillation marks removed, Greek also lower case.
	/// </summary>
	public static class Simplify
	{
		public static string Hebrew(string text) => text.RemoveDiacritics();

		public static string Greek(string text) => text.RemoveDiacritics().ToLowerInvariant();

		public static string Syriac(string text) => text.RemoveDiacritics();

		/// <summary>Simplifies by a dictionary's key language (hebrew, greek, syriac; others stay as they are)</summary>
		public static string SimplifyText(string language, string text)
		{
			switch ((language ?? "").ToLowerInvariant())
			{
				case "hebrew":
					return Hebrew(text);
				case "greek":
					return Greek(text);
				case "syriac":
					return Syriac(text);
				default:
					return text;
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Paratext.Data.Languages
{
	/// <summary>A language found by a search: its code, ISO 639-3 code and name (and the parts of a fuller tag).</summary>
	public class LanguageHelperInfo
	{
		public LanguageHelperInfo(string code, string iso6393Code, string name)
		{
			Code = code;
			Iso6393Code = iso6393Code;
			Name = name;
		}

		public string Code { get; }

		public string Iso6393Code { get; }

		public string Name { get; }

		public string Region { get; set; } = "";

		public string Script { get; set; } = "";

		public string Variant { get; set; } = "";
	}

	/// <summary>
	/// Names of languages, from the languages the .NET framework knows (its neutral cultures).
	/// </summary>
	public static class LanguageIdHelper
	{
		private static IEnumerable<CultureInfo> Languages
		{
			get { return CultureInfo.GetCultures(CultureTypes.NeutralCultures).Where(c => c.Name != ""); }
		}

		/// <summary>The culture of a language code (two- or three-letter); null when the framework does not know it.</summary>
		internal static CultureInfo FindLanguage(string code)
		{
			if (string.IsNullOrEmpty(code))
				return null;
			return Languages.FirstOrDefault(c => string.Equals(c.Name, code, StringComparison.OrdinalIgnoreCase) ||
				string.Equals(c.ThreeLetterISOLanguageName, code, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The languages whose name or code contains the text.</summary>
		public static IEnumerable<LanguageHelperInfo> FindAllLanguageMatches(string searchText)
		{
			return Languages
				.Where(c => c.EnglishName.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0 ||
					c.NativeName.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0 ||
					c.Name.Equals(searchText, StringComparison.OrdinalIgnoreCase) ||
					c.ThreeLetterISOLanguageName.Equals(searchText, StringComparison.OrdinalIgnoreCase))
				.OrderBy(c => c.EnglishName)
				.Select(c => new LanguageHelperInfo(c.Name, c.ThreeLetterISOLanguageName, c.EnglishName));
		}

		/// <summary>The language of the name (English or native); null when no language has it.</summary>
		public static LanguageId FromCommonLanguageName(string languageName)
		{
			CultureInfo culture = Languages.FirstOrDefault(c => string.Equals(c.EnglishName, languageName, StringComparison.OrdinalIgnoreCase) ||
				string.Equals(c.NativeName, languageName, StringComparison.OrdinalIgnoreCase));
			return culture == null ? null : LanguageId.FromEthnologueCode(culture.ThreeLetterISOLanguageName);
		}

		/// <summary>A language's name with its code: "name (code)".</summary>
		public static string GetDisplayLanguageName(string languageName, LanguageId languageId)
		{
			if (languageId == null)
				return languageName ?? "";
			return string.IsNullOrEmpty(languageName) ? languageId.Id : languageName + " (" + languageId.Id + ")";
		}

		/// <summary>The name of the language in the user interface's language (its ISO 639 name when that is not known).</summary>
		public static string GetUILanguageName(this LanguageId languageId)
		{
			if (languageId == null)
				return "";
			CultureInfo culture = FindLanguage(languageId.Code);
			return culture != null ? culture.DisplayName : languageId.Iso639Name;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Globalization;

namespace Paratext.Data
{
	/// <summary>
	/// The comparer that sorts the words of a project's language: the culture of its language tag where one is known,
	/// else the invariant culture.
	/// </summary>
	public static class ParatextStringCollator
	{
		public static IComparer<string> CreateStringCollator(ScrText scrText, bool ignoreCase = false)
		{
			return CreateStringCollator(scrText.Language, ignoreCase);
		}

		public static IComparer<string> CreateStringCollator(ScrLanguage language, bool ignoreCase)
		{
			CultureInfo culture = CultureInfo.InvariantCulture;
			try
			{
				if (!string.IsNullOrEmpty(language?.LanguageTag))
					culture = CultureInfo.GetCultureInfo(language.LanguageTag);
			}
			catch (CultureNotFoundException)
			{
			}
			return StringComparer.Create(culture, ignoreCase);
		}
	}
}

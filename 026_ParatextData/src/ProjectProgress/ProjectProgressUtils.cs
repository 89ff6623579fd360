using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Paratext.Data.ProjectProgress
{
	/// <summary>Helpers of the progress views.</summary>
	public static class ProjectProgressUtils
	{
		/// <summary>The language of the strings to show: the interface language, else English, else any.</summary>
		public static string GetBestLanguage(IEnumerable<string> languageIds)
		{
			var ids = languageIds.ToList();
			string uiLanguage = NetLoc.Localizer.Default?.LanguageId ?? "en";
			return ids.FirstOrDefault(id => id == uiLanguage) ?? ids.FirstOrDefault(id => id == "en") ?? ids.FirstOrDefault();
		}

		/// <summary>The string in the best language (see GetBestLanguage); "" when there is none.</summary>
		public static string GetBestString(Dictionary<string, string> strings)
		{
			string language = GetBestLanguage(strings.Keys);
			return language == null ? "" : strings[language];
		}

		/// <summary>The id made safe for use as an HTML id.</summary>
		public static string ToSafeId(string id)
		{
			return Regex.Replace(id ?? "", "[^A-Za-z0-9_-]", "_");
		}

		/// <summary>The date without its time of day.</summary>
		public static DateTime OnlyToDay(DateTime date)
		{
			return date.Date;
		}

		public static DateTime GetStartOfQuarterForDate(DateTime date)
		{
			return new DateTime(date.Year, (date.Month - 1) / 3 * 3 + 1, 1);
		}

		public static DateTime GetEndOfQuarterForDate(DateTime date)
		{
			return GetStartOfQuarterForDate(date).AddMonths(3).AddDays(-1);
		}

		/// <summary>The name of a plan file without its version ("Standard Plan v2.1" becomes "Standard Plan").</summary>
		public static string RemoveVersionWordAndNumbersFromFileName(string fileName)
		{
			return Regex.Replace(fileName ?? "", @"\s*\b(v|version)\s*[\d.]+\s*$", "", RegexOptions.IgnoreCase).Trim();
		}
	}
}

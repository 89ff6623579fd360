using System;
using System.Collections.Generic;
using System.IO;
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
		public static string GetBestString(this Dictionary<string, string> strings)
		{
			string language = GetBestLanguage(strings.Keys);
			return language == null ? "" : strings[language];
		}

		/// <summary>The id made safe for use in an HTML id or link: each character but letters and digits becomes "-"
		/// and its 4-digit hex code (so ToUnSafeId gives the id back, and "_" and ":" are free to separate ids).</summary>
		public static string ToSafeId(this string id)
		{
			return Regex.Replace(id ?? "", "[^A-Za-z0-9]", m => "-" + ((int)m.Value[0]).ToString("X4"));
		}

		/// <summary>The id ToSafeId was given (in text holding such ids).</summary>
		public static string ToUnSafeId(this string safeId)
		{
			return Regex.Replace(safeId ?? "", "-([0-9A-F]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
		}

		/// <summary>The date without its time of day.</summary>
		public static DateTime OnlyToDay(this DateTime date)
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
		public static string RemoveVersionWordAndNumbersFromFileName(this string fileName)
		{
			return Regex.Replace(fileName ?? "", @"\s*\b(v|version)\s*[\d.]+\s*$", "", RegexOptions.IgnoreCase).Trim();
		}

		/// <summary>The name of a plan file without its version (as RemoveVersionWordAndNumbersFromFileName).</summary>
		public static string RemoveVersionFromFileName(this string fileName)
		{
			return RemoveVersionWordAndNumbersFromFileName(fileName);
		}

		/// <summary>The version number at the end of the name of a plan file ("" when it has none).</summary>
		public static string GetVersionFromFileName(this string fileName)
		{
			return Regex.Match(fileName ?? "", @"(\d+(\.\d+)*)\s*$").Groups[1].Value;
		}

		/// <summary>The date and time (group 1, "yyyy-MM-dd-HHmm") in the name of a backup of a progress file
		/// ("ProjectProgress.2024-05-01-1230.xml").</summary>
		public static Match GetDateFromFileName(string fileName)
		{
			return Regex.Match(Path.GetFileName(fileName ?? ""), @"^ProjectProgress\.(\d{4}-\d{2}-\d{2}-\d{4})\.xml$");
		}
	}
}

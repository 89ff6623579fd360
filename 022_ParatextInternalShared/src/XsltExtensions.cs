/*
 * Static helpers for XSLT stylesheets. They cover date formatting, string replacement and
 * trimming, URI and XML escaping, and a reversible escape for comment text. They also localize
 * stylesheet strings, truncate text in a Unicode-aware way and look up the theme and UI direction.
 * Localize and FindXsltLocKeys build the same Xslt."text" key, so keys gathered from stylesheet
 * source match the ones looked up at run time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Paratext.Data.Themes;
using NetLoc;
using PtxUtils.XamarinUtils;
using UnicodeHelper;

namespace Paratext.InternalShared
{
	public class XsltExtensions
	{
		[Preserve]
		public static string FormatDate(string date, string format)
		{
			try
			{
				// Empty or unparsable dates give an empty string; RoundtripKind keeps the time
				// zone kind of the input.
				if (string.IsNullOrEmpty(date))
					return string.Empty;

				return XmlConvert.ToDateTime(date, XmlDateTimeSerializationMode.RoundtripKind)
					.ToString(format);
			}
			catch (FormatException)
			{
				return string.Empty;
			}
		}

		[Preserve]
		public static string Replace(string str, string oldValue, string newValue)
		{
			return str.Replace(oldValue, newValue);
		}

		[Preserve]
		public static string UriEscapeDataString(string data)
		{
			return Uri.EscapeDataString(data);
		}

		[Preserve]
		public static string EscapeXml(string xml)
		{
			return xml.
				Replace("&", "&amp;").
				Replace("<", "&lt;").
				Replace(">", "&gt;").
				Replace("\"", "&quot;").
				Replace("'", "&#39;");
		}

		[Preserve]
		public static string EscapeComment(string data)
		{
			StringBuilder escapedData = new StringBuilder();
			foreach (char letter in data)
			{
				// Only ASCII letters pass unchanged. Every other UTF-16 unit, digits and %
				// included, becomes % plus four hex digits, so "a b" becomes "a%0020b" and
				// UnescapeComment can reverse it.
				if ((letter >= 'a' && letter <= 'z') || (letter >= 'A' && letter <= 'Z'))
				{
					escapedData.Append(letter);
				}
				else
				{
					escapedData.AppendFormat("%{0:X4}", (int)letter);
				}
			}
			return escapedData.ToString();
		}

		[Preserve]
		public static string UnescapeComment(string data)
		{
			StringBuilder unescapedData = new StringBuilder();
			for (int i = 0; i < data.Length; ++i)
			{
				char ch = data[i];
				if (ch != '%')
				{
					unescapedData.Append(ch);
					continue;
				}
				// Reads the four hex digits after % and then skips past them.
				unescapedData.Append((char)(int.Parse(data.Substring(i + 1, 4), NumberStyles.AllowHexSpecifier)));
				i += 4;
			}
			return unescapedData.ToString();
		}

		[Preserve]
		public static string Trim(string str)
		{
			return str.Trim();
		}

		[Preserve]
		public static string Localize(string str)
		{
			return Localizer.Default[GetLocKey(str), null];
		}

		private static LocKey GetLocKey(string str)
		{
			string key = "Xslt.\"" + str + "\"";
			return new LocKey(key, str);
		}

		[Preserve]
		public static string GetPreview(string str, int maxLength)
		{
			// Strings shorter than maxLength in UTF-16 units are returned at once. Otherwise the
			// length is counted by UString, and the string is cut to maxLength of its units only
			// when it has at least that many.
			if (str.Length < maxLength)
			{
				// quick return in case the string is short
				return str;
			}

			// create a real unicode string object
			var uString = new UString(str);
			if (uString.Length >= maxLength)
			{
				return uString.ToString(0, maxLength);
			}

			return str;
		}

		[Preserve]
		public static List<LocKey> FindXsltLocKeys(params string[] xslts)
		{
			var keys = new List<LocKey>();
			const string pattern = @"extensions:Localize\('(.*)'\)";
			var regex = new Regex(pattern);
			foreach (var xslt in xslts)
			{
				foreach (Match match in regex.Matches(xslt))
				{
					keys.Add(GetLocKey(match.Groups[1].Value));
				}
			}
			return keys;
		}

		[Preserve]
		public static string GetUnicodePrefix(string text, int length)
		{
			var uString = new UString(text);
			// Clamped so that a length beyond the text returns the whole text.
			return uString.ToString(0, Math.Min(length, uString.Length));
		}

		[Preserve]
		public static string GetThemeImagePath(string themeImage)
		{
			return "file://" + Theme.Current.GetImagePath(themeImage);
		}

		[Preserve]
		public static string GetUILanguageDirection()
		{
			return Localizer.RightToLeft ? "rtl" : "ltr";
		}
	}
}

/*
 * Extracts the text of one verse from USFM-style chapter text and reduces it to plain words.
 * GetVerseST cuts from the verse marker to the next verse marker and can strip footnote and
 * cross-reference spans. It then passes the result to RemoveSFM, which drops the remaining markers
 * and normalizes whitespace.
 */
using System;
using System.Text.RegularExpressions;
using PtxUtils;

namespace Paratext.SourceLanguageTools
{
	internal static class modBible
	{
		public static string GetVerseST(string tText, string tV, bool tIncludeFootnotes = true)
		{
			var ls = string.Empty;
            // The space, CR or LF after the number keeps "\v 1" from matching "\v 10". The three
            // forms are tried in order, and if none matches the result is an empty string.
            var j = tText.IndexOf("\\v " + tV + " ");
            if (j == -1)
			{
				j = tText.IndexOf("\\v " + tV + "\r");
			}
			if (j == -1)
			{
				j = tText.IndexOf("\\v " + tV + "\n");
			}
			if (j > -1)
			{
				// Starting at j + 1 skips the marker just found; with no later marker the verse
				// runs to the end of the text.
				var j2 = tText.IndexOf("\\v ", j + 1);
				if (j2 == -1)
				{
					j2 = tText.Length;
				}
				if (j2 - j > 0)
				{
					var rs = tText.Substring(j, j2 - j);
					// Drops the "\v " marker; the verse number is then cut at the first space or line break.
					ls = rs.Substring(3);
					ls = ls.Trim();
					var j3 = ls.IndexOfAny(new[] { ' ', '\r', '\n' });
					if (j3 > -1)
						ls = ls.Substring(j3 + 1);
					while (ls.EndsWith("\r") || ls.EndsWith("\n"))
						ls = ls.Substring(0, ls.Length - 1);

					if (!tIncludeFootnotes)
					{
						ls = SearchModule.RemoveBrackets(ls, @"\f ", @"\f*");
						ls = SearchModule.RemoveBrackets(ls, @"\x ", @"\x*");
					}
					ls = RemoveSFM(ls);
					ls = ls.Trim();
				}
			}
			return ls;
		}

		public static string RemoveSFM(string tString)
		{
			var result = "";
			// Deletes anything from "\r" or "\s" through the next CRLF, so such heading lines
			// vanish whole.
			tString = Regex.Replace(tString, @"\\[rs].*?\r\n", "");
			tString = Regex.Replace(tString, @"\\zap ", "");
			tString = Regex.Replace(tString, @"\\zap\* ", "");
			tString = Regex.Replace(tString, @"\\zap\*", "");
			tString = tString.Trim();
            tString = tString.IndexOf(StringUtils.Crlf, StringComparison.InvariantCulture) >= 0
                ? tString.Replace(StringUtils.Crlf, " ")
                : tString.Replace(StringUtils.Lf, " ");
            string[] words = tString.Split(' ');
			for (var i = 0; i < words.Length; i++)
			{
				if (string.IsNullOrEmpty(words[i])) continue;
				// A word that starts with a backslash is dropped; otherwise the word is cut at its
				// first backslash, so "word\f*" becomes "word".
				var j = words[i].IndexOf('\\');
				if (j != -1)
				{
					if (j == 0) continue;
				}
				else
				{
					result = result + " " + words[i];
					continue;
				}
				words[i] = words[i].Substring(0, j);
				result = result + " " + words[i];
			}
			result = result.Trim();
			while (result.IndexOf("  ",StringComparison.Ordinal) != -1)
			{
				result = result.Replace("  ", " ");
			}
			return (result);
		}
	}
}

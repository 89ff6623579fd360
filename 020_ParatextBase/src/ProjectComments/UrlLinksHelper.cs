using System;
using System.Text.RegularExpressions;

namespace Paratext.Base.ProjectComments
{
	/// <summary>
	/// This class is to convert web addresses to links
	/// </summary>
	public static class UrlLinksHelper
	{
		// Regular Expression Validation for website links,
		// so all website links are transformed into hyperlinks.
		private static readonly Regex regex = new Regex(
			@"(((https?|ftp):\/\/|www\.)([a-zA-Z0-9\-.-:]{1,})\.[0-9a-zA-Z?;:%~&#~$=\-_\.\/]{2,}(?<!\.))" + // http[s]//[www.]site.extension
			@"|((libronixdls|logos[0-9]|logosres):([a-zA-Z0-9\-\.\?\,\'\/\\\+&|%\$#_:~;=@]*))" + // 3 types of logos links are supported
			"", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		private static string ShortenUrl(string url, int max)
		{
			// if 'http://' exists, then remove it
			int index = url.IndexOf("://", StringComparison.Ordinal);
			if (index > -1)
				url = url.Substring(index + 3);
			// if url could be shortened with this substring then return that
			if (url.Length <= max)
				return url;
			// replace the middle part of a url with '...' if it is too long.
			int start = url.IndexOf("/", StringComparison.Ordinal) + 1;
			int last = url.LastIndexOf("/", StringComparison.Ordinal);
			// Replace removes every occurrence of the middle part, not just the one between the
			// slashes.
			if (start < last)
				url = url.Replace(url.Substring(start, last - start), "...");
			return url;
		}

		public static string CreateScriptureLinks(string commentText)
		{
			if (String.IsNullOrEmpty(commentText))
				return commentText;

			MatchCollection matches = regex.Matches(commentText);

			// Replace text starting from the end so that the replacements
			// do not affect the position of the next replacement
			for (int i = matches.Count - 1; i >= 0; i--)
			{
				Match match = matches[i];
				// By default, 'http://' should be added, if strings do not begin with any of: www, http:// or https://.
				// logos links will open in default browser if logos are not installed. However we should not add
				// 'http://' to logos links because 'http://logos4' does not work.
				string linkPrefix = (!match.Value.Contains("://") ? "http://" : string.Empty);
				string cssClass = "link cancelselect browser";

				// Logos links show a fixed title instead of the address, and ref.ly links are
				// grouped with them.
				if (match.Value.StartsWith("https://ref.ly", StringComparison.OrdinalIgnoreCase) ||
					match.Value.StartsWith("logos", StringComparison.OrdinalIgnoreCase) ||
					match.Value.StartsWith("libronix", StringComparison.OrdinalIgnoreCase))
				{
					linkPrefix = String.Empty;
					cssClass += " logos-link";

					string title = "Open in Logos";
					if (match.Value.StartsWith("libronix", StringComparison.OrdinalIgnoreCase))
						title = "Open in Libronix";

					commentText = commentText.Substring(0, match.Index) + String.Format("<a href='openbrowser:{0}{1}' title='{0}{1}' class='{2}'>{3}</a>",
						linkPrefix, match.Value.Replace("'", "&#39;"), cssClass, title) + commentText.Substring(match.Index + match.Length);
				}
				else
				{
					// The full address stays in href and title; only the visible text is shortened
					// to about 20 characters.
					commentText = commentText.Substring(0, match.Index) + String.Format("<a href='openbrowser:{0}{1}' title='{0}{1}' class='{2}'>{3}</a>",
						linkPrefix, match.Value, cssClass, ShortenUrl(match.Value, 20)) + commentText.Substring(match.Index + match.Length);
				}
			}

			return commentText;
		}

		public static bool IsExternalLink(string url)
		{
			if (String.IsNullOrEmpty(url))
				return false;

			// Any match anywhere in the string counts, not only a whole-string match.
			MatchCollection matches = regex.Matches(url);
			return matches.Count > 0;
		}
	}
}

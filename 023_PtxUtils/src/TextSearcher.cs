/*
 * Checks many candidate strings against one search text that is prepared once in the constructor.
 * Whitespace normalization is applied to both the search text and each candidate. A "regex:"
 * prefix switches to a compiled regular expression; otherwise, diacritics are optionally stripped
 * from both sides and an ordinal substring test is made, with or without case. A null or empty
 * search text matches everything.
 */
using System;
using System.Text.RegularExpressions;

namespace PtxUtils
{
	/// <summary>
	/// A class that can be used to repeatedly check if different input strings match a particular
	/// pattern.
	/// </summary>
	public sealed class TextSearcher
	{
		private readonly bool isRegex;
		private readonly bool ignoreCase;
		private readonly bool ignoreDiacritics;
		private readonly bool normalizeWhitespace;
		private readonly Regex regex;
		private readonly string searchText;

		/// <summary>
		/// Initializes a new instance of the <see cref="TextSearcher"/> class.
		/// </summary>
		/// <param name="searchText">The text to search for. (May be null or empty). If the search
		/// text begins with "regex:", then the rest of the search text will be treated as a regular
		/// expression.</param>
		/// <param name="ignoreCase">if set to <c>true</c> then case will be ignored when searching
		/// through strings; otherwise, <c>false</c>.</param>
		/// <param name="ignoreDiacritics">if set to <c>true</c> then diacritics will be ignored when
		/// searching thorugh strings; otherwise, <c>false</c>.</param>
		/// <param name="normalizeWhitespace">if set to <c>true</c> then whitespace in both the
		/// search text and the strings that are checked will be normalized so that any consecutive
		/// sequence of whitespace characters will be treated as a single space.</param>
		public TextSearcher(string searchText, bool ignoreCase = false, bool ignoreDiacritics = false,
			bool normalizeWhitespace = false)
		{
			this.normalizeWhitespace = normalizeWhitespace;
			if (normalizeWhitespace)
				searchText = StringUtils.NormalizeWhitespace(searchText);

			// The prefix is tested after whitespace normalization. In regex mode, ignoreCase and
			// ignoreDiacritics stay false and do not apply.
			if (searchText != null && searchText.StartsWith("regex:", StringComparison.Ordinal))
			{
				this.searchText = searchText;
				isRegex = true;
				try
				{
					// Substring(6) drops the six-character prefix, and TrimStart removes any
					// leading spaces. For example, "regex:  \d+" gives the pattern "\d+".
					regex = new Regex(searchText.Substring(6).TrimStart(), RegexOptions.Compiled);
				}
				catch (ArgumentException)
				{
					// couldn't parse the regex
				}
			}
			else
			{
				this.ignoreCase = ignoreCase;
				this.ignoreDiacritics = ignoreDiacritics;
				this.searchText = PreprocessText(searchText);
			}
		}

		/// <summary>
		/// Determines whether the specified text is a match with the original search text.
		/// </summary>
		/// <param name="text">Text to check for a match.</param>
		/// <returns><c>true</c> if text matches; otherwise <c>false</c>.</returns>
		public bool IsMatch(string text)
		{
			// This is tested before the candidate text, so an empty search matches even a null or
			// empty candidate.
			if (string.IsNullOrEmpty(searchText))
				return true;

			if (string.IsNullOrEmpty(text))
				return false;

			if (normalizeWhitespace)
				text = StringUtils.NormalizeWhitespace(text);

			if (isRegex)
				return regex == null || regex.IsMatch(text);

			// The candidate goes through the same diacritic stripping as the search text, so both
			// are compared in the same form.
			text = PreprocessText(text);
			return ignoreCase ?
				text.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0 :
				text.Contains(searchText);
		}

		private string PreprocessText(string text)
		{
			if (!ignoreDiacritics)
				return text;

			return StringUtils.RemoveDiacritics(text);
		}
	}
}

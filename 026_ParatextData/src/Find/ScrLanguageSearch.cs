using System.Collections.Generic;
using System.Linq;
using Paratext.Data.Find;

namespace Paratext.Data
{
	/// <summary>
	/// Where a text was found: its start and length.
	/// </summary>
	public class MatchRange
	{
		public MatchRange(int start, int length)
		{
			Start = start;
			Length = length;
		}

		public int Start { get; }

		public int Length { get; }
	}

	/// <summary>
	/// Searching text written in a project's language.
	/// </summary>
	public static class ScrLanguageSearch
	{
		/// <summary>
		/// Where the find text occurs in the text from the given start on, matched as the options say (word boundaries
		/// by the language's letters)
		/// </summary>
		public static IEnumerable<MatchRange> SearchTextAll(this ScrLanguage language, string text, int startIndex, string findText,
			FindReplaceOptions options)
		{
			var matcher = new FindReplaceInFiles.Matcher(findText, options, false, language.CharacterCategorizer);
			return matcher.Matches(text).Where(m => m.Index >= startIndex).Select(m => new MatchRange(m.Index, m.Length)).ToList();
		}
	}
}

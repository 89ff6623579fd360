using System.Collections.Generic;
using System.Text.RegularExpressions;
using SIL.Scripture;

namespace Paratext.Data.Terms
{
	/// <summary>
	/// The glossary of a project: its book GLO, where each entry begins with its keyword marked
	/// \k ...\k* and runs (over one or more paragraphs) to the next keyword's paragraph.
	/// Renderings name their glossary entry by its keyword.
	/// </summary>
	public class GlossaryParser
	{
		private static readonly Regex keywordRegex = new Regex(@"\\k\s+(.+?)\\k\*", RegexOptions.Compiled);
		private static readonly Regex entryStartRegex = new Regex(@"\\[a-z]+\d*\s*$", RegexOptions.Compiled);
		private readonly Dictionary<string, string> definitions = new Dictionary<string, string>();

		public GlossaryParser(ScrText scrText)
		{
			string text = scrText.GetText(Canon.BookIdToNumber("GLO"));
			MatchCollection keywords = keywordRegex.Matches(text);
			for (int i = 0; i < keywords.Count; i++)
			{
				int start = keywords[i].Index + keywords[i].Length;
				int end = i + 1 < keywords.Count ? keywords[i + 1].Index : text.Length;
				// the paragraph marker that begins the next entry is not part of this one
				string definition = entryStartRegex.Replace(text.Substring(start, end - start).TrimEnd(), "").Trim();
				string keyword = keywords[i].Groups[1].Value.Trim();
				if (!definitions.ContainsKey(keyword))
					definitions[keyword] = definition;
			}
		}

		/// <summary>The definition of the keyword's entry ("" when the glossary has no such entry)</summary>
		public string GetDefinition(string keyword)
		{
			return definitions.TryGetValue(keyword.Trim(), out string definition) ? definition : "";
		}
	}
}

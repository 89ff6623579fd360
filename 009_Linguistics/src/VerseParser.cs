/*
 * Finds word spans in text with the word regex of a character categorizer, taken either from a
 * project or supplied directly.
 */
using System;
using System.Text.RegularExpressions;
using Paratext.Data;
using PtxUtils;

namespace Linguistics
{
	public class VerseParser
	{
		private readonly Regex wordRegex;

		public VerseParser(ScrText scrText)
			: this(scrText.CharacterCategorizer)
		{
		}

		public VerseParser(CharacterCategorizer cc)
		{
			wordRegex = new Regex(cc.WordRegex, RegexOptions.Compiled);
		}

		/// <summary>
		/// Returns the index and length of each match in text order; text with no matches gives an
		/// empty array.
		/// </summary>
		public StringRange[] ParseWords(string text)
		{
			var matches = wordRegex.Matches(text);
			var ranges = new StringRange[matches.Count];
			int i = 0;
			foreach (Match match in matches)
			{
				ranges[i++] = new StringRange(match.Index, match.Length);
			}
			return ranges;
		}
	}
}

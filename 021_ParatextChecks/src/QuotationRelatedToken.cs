/*
 * Wraps a substring of a text token for quotation processing. The mark subtype stores the quote
 * nesting levels, either taken from a categorizer or given directly, and can return the single
 * whitespace character just before or after the mark in the same token. A string extension parses
 * a comma list of quote type names.
 */
using PtxUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using GlyssenCharacters;

namespace Paratext.Checks
{
	public abstract class QuotationRelatedToken
	{
		public readonly TextTokenSubstring Tts;

		public QuotationRelatedToken(TextTokenSubstring tts)
		{
			Tts = tts;
		}

		public override string ToString()
		{
			return Tts.Text;
		}
	}

	class QuotationMarkToken : QuotationRelatedToken
	{
		readonly List<int> levels;
		public QuotationMarkToken(TextTokenSubstring tts, QuotationMarkInfo categorizer) : base(tts)
		{
			levels = categorizer.Level(Tts.Text);
		}

		public QuotationMarkToken(TextTokenSubstring tts, IReadOnlyList<int> levels) : base(tts)
		{
			// ToList makes a separate copy, so later changes to the caller's list do not reach
			// this token.
			this.levels = levels.ToList();
		}

		public bool EndedByParagraphIfNoContinuers { get; set; }

		public List<int> Level => levels;

		public QuotationRelatedToken GetWhitespaceTokenAfter()
		{
			// At the end of the token there is no following character, so null is returned. For
			// example, a mark at offset 3 with length 1 in a 4-character text gives 3 + 1 >= 4.
			if (Tts.Offset + Tts.Length >= Tts.Token.Text.Length)
				return null;

			var nextCharTts = new TextTokenSubstring(Tts.Token, Tts.Offset + Tts.Length, 1);
			return (char.IsWhiteSpace(nextCharTts.Text[0])) ? new ProcessQuotationRelatedTokens.TextToken(nextCharTts) : null;
		}

		public QuotationRelatedToken GetWhitespaceTokenBefore()
		{
			if (Tts.Offset == 0)
				return null;

			var prevCharTts = new TextTokenSubstring(Tts.Token, Tts.Offset - 1, 1);
			return (char.IsWhiteSpace(prevCharTts.Text[0])) ? new ProcessQuotationRelatedTokens.TextToken(prevCharTts) : null;
		}

		public override string ToString()
		{
			// A mark with levels 1 and 2 prints as the mark text followed by " 1 2".
			return Tts.Text + " " + String.Join(" ", levels);
		}
	}

	public static class QuoteTypeExtensions
	{
		public static List<QuoteType> GetQuoteTypes(this String settingsString)
		{
			// Empty entries are dropped, so "Normal,,SelfQuote" gives two values. A name that is
			// not a QuoteType member makes Enum.Parse throw.
			return settingsString.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => (QuoteType)Enum.Parse(typeof(QuoteType), s)).ToList();
		}
	}
}

// Stand-in for the UnicodeHelper library (not available as a package): code point and bidirectional text
// helpers on strings, written from the program's callers.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnicodeHelper
{
	/// <summary>Reading direction of a text.</summary>
	public enum TextDirection
	{
		Neutral,
		LTR,
		RTL,
	}

	public static class StringExtensions
	{
		/// <summary>The code points of the string; throws ArgumentException for an unpaired surrogate.</summary>
		public static IEnumerable<UCodepoint> Codepoints(this string str)
		{
			for (int i = 0; i < str.Length; i += char.IsSurrogatePair(str, i) ? 2 : 1)
				yield return UCodepoint.ReadFromStr(str, i);
		}

		/// <summary>Direction of the first code point that has a strong direction; Neutral when none has.</summary>
		public static TextDirection DetermineDirection(this string str)
		{
			foreach (var codepoint in str.Codepoints())
			{
				var direction = StrongDirection(codepoint.Value);
				if (direction != TextDirection.Neutral)
					return direction;
			}
			return TextDirection.Neutral;
		}

		/// <summary>Removes the bidirectional formatting characters (marks, embeddings, overrides and isolates).</summary>
		public static string RemoveBidiFormattingChars(this string str)
		{
			return new string(str.Where(c => !IsBidiFormatting(c)).ToArray());
		}

		private static bool IsBidiFormatting(char c)
		{
			return c == '\u200E' || c == '\u200F' || c == '\u061C' || (c >= '\u202A' && c <= '\u202E') || (c >= '\u2066' && c <= '\u2069');
		}

		private static TextDirection StrongDirection(int codepoint)
		{
			// Hebrew, Arabic, Syriac, Thaana, NKo, Samaritan, Mandaic and their presentation forms are right to left.
			if ((codepoint >= 0x0590 && codepoint <= 0x08FF) || (codepoint >= 0xFB1D && codepoint <= 0xFDFF) ||
				(codepoint >= 0xFE70 && codepoint <= 0xFEFF) || (codepoint >= 0x10800 && codepoint <= 0x10FFF) ||
				(codepoint >= 0x1E800 && codepoint <= 0x1EFFF) || codepoint == 0x200F)
			{
				var category = CharUnicodeInfo.GetUnicodeCategory(char.ConvertFromUtf32(codepoint), 0);
				return category == UnicodeCategory.NonSpacingMark || category == UnicodeCategory.DecimalDigitNumber ||
					category == UnicodeCategory.OtherPunctuation && codepoint != 0x05BE && codepoint != 0x05C0 && codepoint != 0x05C3 && codepoint != 0x05C6
					? TextDirection.Neutral : TextDirection.RTL;
			}
			if (codepoint == 0x200E)
				return TextDirection.LTR;
			string s = char.ConvertFromUtf32(codepoint);
			return char.IsLetter(s, 0) ? TextDirection.LTR : TextDirection.Neutral;
		}
	}
}

using System.Collections.Generic;
using System.Globalization;
using UnicodeHelper;

namespace PtxUtils.Text
{
	/// <summary>Kinds of characters that need special display: invisible, non-printing and right-to-left ones.</summary>
	public static class CharacterExtensions
	{
		/// <summary>Names of the characters that cannot be seen on screen.</summary>
		internal static readonly Dictionary<int, string> InvisibleCharacterNames = new Dictionary<int, string>
		{
			{ 0x0009, "Tab" },
			{ 0x0020, "Simple Space" },
			{ 0x00A0, "No-Break Space" },
			{ 0x00AD, "Soft Hyphen" },
			{ 0x034F, "Combining Grapheme Joiner" },
			{ 0x061C, "Arabic Letter Mark" },
			{ 0x180E, "Mongolian Vowel Separator" },
			{ 0x2000, "En Quad" },
			{ 0x2001, "Em Quad" },
			{ 0x2002, "En Space" },
			{ 0x2003, "Em Space" },
			{ 0x2004, "Three-Per-Em Space" },
			{ 0x2005, "Four-Per-Em Space" },
			{ 0x2006, "Six-Per-Em Space" },
			{ 0x2007, "Figure Space" },
			{ 0x2008, "Punctuation Space" },
			{ 0x2009, "Thin Space" },
			{ 0x200A, "Hair Space" },
			{ 0x200B, "Zero Width Space" },
			{ 0x200C, "Zero Width Non-Joiner" },
			{ 0x200D, "Zero Width Joiner" },
			{ 0x200E, "Left-To-Right Mark" },
			{ 0x200F, "Right-To-Left Mark" },
			{ 0x202A, "Left-To-Right Embedding" },
			{ 0x202B, "Right-To-Left Embedding" },
			{ 0x202C, "Pop Directional Formatting" },
			{ 0x202D, "Left-To-Right Override" },
			{ 0x202E, "Right-To-Left Override" },
			{ 0x202F, "Narrow No-Break Space" },
			{ 0x2060, "Word Joiner" },
			{ 0x2066, "Left-To-Right Isolate" },
			{ 0x2067, "Right-To-Left Isolate" },
			{ 0x2068, "First Strong Isolate" },
			{ 0x2069, "Pop Directional Isolate" },
			{ 0x3000, "Ideographic Space (CJK)" },
			{ 0xFEFF, "Zero Width No-Break Space" },
		};

		/// <summary>True for characters that take up no visible mark: formatting and control characters (not white space).</summary>
		public static bool IsNonPrintingCharacter(this UCodepoint codepoint)
		{
			if (codepoint.Value == 0x034F || codepoint.Value == 0x180E)
				return true;
			var category = UCodepoint.GetUnicodeCategory(codepoint);
			return category == UnicodeCategory.Format || (category == UnicodeCategory.Control && !UCodepoint.IsWhiteSpace(codepoint));
		}

		/// <summary>True for white space and the other characters that cannot be seen.</summary>
		public static bool IsInvisibleCharOrWhitespace(this UCodepoint codepoint)
		{
			return UCodepoint.IsWhiteSpace(codepoint) || codepoint.IsNonPrintingCharacter() ||
				InvisibleCharacterNames.ContainsKey(codepoint.Value);
		}

		/// <summary>
		/// True for a right-to-left letter (bidirectional class R or AL): Hebrew, Arabic, Syriac, Thaana, N'Ko and
		/// related scripts, but not their marks, digits or punctuation.
		/// </summary>
		public static bool IsRandALCat(this char c)
		{
			bool rtlBlock = (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFE') || c == '\u200F';
			if (!rtlBlock)
				return false;
			var category = CharUnicodeInfo.GetUnicodeCategory(c);
			return category == UnicodeCategory.OtherLetter || category == UnicodeCategory.ModifierLetter ||
				category == UnicodeCategory.Format || c == '\u05BE' || c == '\u05C0' || c == '\u05C3' || c == '\u05C6';
		}
	}
}

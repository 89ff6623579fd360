using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnicodeHelper;

namespace Paratext.Data
{
	/// <summary>
	/// A word of text with the punctuation and spaces that follow it
	/// </summary>
	public sealed class WordAndPunct
	{
		public WordAndPunct(string word, string punct, int offset)
		{
			Word = word;
			Punct = punct;
			Offset = offset;
		}

		public string Word { get; }

		/// <summary>Punctuation and spaces after the word (before the first word: what precedes it)</summary>
		public string Punct { get; }

		/// <summary>Offset of the word in the text</summary>
		public int Offset { get; }

		public override string ToString()
		{
			return Word + Punct;
		}
	}

	/// <summary>
	/// Tells which characters of a project's language form words, which are punctuation, and their case. Letters are those
	/// of Unicode plus the project's own letters; word-medial punctuation (e.g. an apostrophe) joins letters into one word.
	/// </summary>
	public class CharacterCategorizer
	{
		private readonly HashSet<char> letterChars;
		private readonly HashSet<char> medialChars;

		public CharacterCategorizer()
			: this("", "")
		{
		}

		/// <param name="letters">the project's letters (space separated) beyond those Unicode calls letters</param>
		/// <param name="wordMedialPunctuation">punctuation (space separated) that joins letters within a word</param>
		public CharacterCategorizer(string letters, string wordMedialPunctuation)
		{
			Letters = Split(letters);
			WordMedialPunctuation = Split(wordMedialPunctuation);
			letterChars = new HashSet<char>(Letters.Where(l => l.Length == 1).Select(l => l[0]));
			medialChars = new HashSet<char>(WordMedialPunctuation.Where(p => p.Length == 1).Select(p => p[0]));

			string letterClass = @"\p{L}\p{M}" + string.Concat(letterChars.Select(c => Regex.Escape(c.ToString())));
			string medial = WordMedialPunctuation.Length == 0 ? null : string.Join("|", WordMedialPunctuation.Select(Regex.Escape));
			WordMedialRegex = medial ?? "(?!)";
			WordRegex = medial == null ? $"[{letterClass}]+" : $"[{letterClass}]+(?:(?:{medial})[{letterClass}]+)*";
			WordBreakRegex = $"[^{letterClass}]+";
		}

		private static string[] Split(string list)
		{
			return (list ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToArray();
		}

		/// <summary>The project's letters</summary>
		public string[] Letters { get; }

		/// <summary>Punctuation that joins letters into one word</summary>
		public string[] WordMedialPunctuation { get; }

		/// <summary>Pattern that matches a word</summary>
		public string WordRegex { get; }

		/// <summary>Pattern that matches what separates words</summary>
		public string WordBreakRegex { get; }

		/// <summary>Pattern that matches one word-medial punctuation mark</summary>
		public string WordMedialRegex { get; }

		/// <summary>The diacritics, as the inside of a regular expression character class</summary>
		public string DiacriticCharacterRegex => @"\p{Mn}\p{Mc}\p{Me}";

		/// <summary>Whether combining marks are written after the letter they belong to</summary>
		public bool DiacriticsFollowBaseCharacters => true;

		/// <param name="c">the character</param>
		/// <param name="includeNumbers">digits count as word-forming</param>
		public bool IsWordFormingCharacter(char c, bool includeNumbers = false)
		{
			return char.IsLetter(c) || IsDiacritic(c) || letterChars.Contains(c) || includeNumbers && char.IsDigit(c);
		}

		public bool IsWordMedialPunctuation(char c)
		{
			return medialChars.Contains(c);
		}

		public bool IsPunctuation(char c)
		{
			return char.IsPunctuation(c) && !letterChars.Contains(c) || char.IsSymbol(c) && !letterChars.Contains(c);
		}

		public bool IsPunctuationOrSpace(char c)
		{
			return IsPunctuation(c) || char.IsWhiteSpace(c);
		}

		public bool IsDiacritic(char c)
		{
			UnicodeCategory cat = CharUnicodeInfo.GetUnicodeCategory(c);
			return cat == UnicodeCategory.NonSpacingMark || cat == UnicodeCategory.SpacingCombiningMark ||
				cat == UnicodeCategory.EnclosingMark;
		}

		/// <summary>A character that separates phrases in the middle of a sentence (space and non-final punctuation)</summary>
		public bool IsPhraseMedialGap(char c)
		{
			return char.IsWhiteSpace(c) || IsPunctuation(c) && !IsSentenceFinalPunctuation(c);
		}

		public bool IsUpper(char c) => char.IsUpper(c);

		public bool IsLower(char c) => char.IsLower(c);

		public bool ContainsUpper(string text) => text != null && text.Any(IsUpper);

		public static bool IsHighSurrogate(char c) => char.IsHighSurrogate(c);

		public bool IsTitle(char c) => CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.TitlecaseLetter;

		public string ToLower(string text) => text?.ToLowerInvariant();

		public string ToUpper(string text) => text?.ToUpperInvariant();

		public char ToUpper(char c) => char.ToUpperInvariant(c);

		public char ToLower(char c) => char.ToLowerInvariant(c);

		#region Code points (a character outside the basic plane is judged by its Unicode category)
		public bool IsWordFormingCharacter(UCodepoint c, bool includeNumbers = false) =>
			c.CharLength == 1 ? IsWordFormingCharacter((char)c.Value, includeNumbers) :
				UCodepoint.IsLetter(c) || IsMark(c) || includeNumbers && UCodepoint.IsDigit(c);

		public bool IsPunctuation(UCodepoint c)
		{
			if (c.CharLength == 1)
				return IsPunctuation((char)c.Value);
			UnicodeCategory cat = UCodepoint.GetUnicodeCategory(c);
			return cat >= UnicodeCategory.ConnectorPunctuation && cat <= UnicodeCategory.OtherSymbol;
		}

		public bool IsPunctuationOrSpace(UCodepoint c) => IsPunctuation(c) || UCodepoint.IsWhiteSpace(c);

		public bool IsUpper(UCodepoint c) => UCodepoint.GetUnicodeCategory(c) == UnicodeCategory.UppercaseLetter;

		public bool IsLower(UCodepoint c) => UCodepoint.GetUnicodeCategory(c) == UnicodeCategory.LowercaseLetter;

		public bool IsTitle(UCodepoint c) => UCodepoint.GetUnicodeCategory(c) == UnicodeCategory.TitlecaseLetter;

		public bool IsDiacritic(UCodepoint c) => IsMark(c);

		public bool IsWordMedialPunctuation(UCodepoint c) => c.CharLength == 1 && IsWordMedialPunctuation((char)c.Value);

		/// <summary>A character that is a word by itself (Chinese and Japanese script; the CJK extensions beyond the basic plane)</summary>
		public static bool IsSingleCharacterWord(UCodepoint c) =>
			c.CharLength == 1 ? IsSingleCharacterWord((char)c.Value) : c.Value >= 0x20000 && c.Value <= 0x3134F;

		public UString ToLower(UString text) => text == null ? null : new UString(ToLower(text.ToString()));

		private static bool IsMark(UCodepoint c)
		{
			UnicodeCategory cat = UCodepoint.GetUnicodeCategory(c);
			return cat == UnicodeCategory.NonSpacingMark || cat == UnicodeCategory.SpacingCombiningMark ||
				cat == UnicodeCategory.EnclosingMark;
		}
		#endregion

		/// <summary>Each word starts with a capital</summary>
		public string ToTitleCase(string text)
		{
			var sb = new StringBuilder(text.Length);
			bool inWord = false;
			foreach (char c in text)
			{
				bool wordForming = IsWordFormingCharacter(c) || inWord && IsWordMedialPunctuation(c);
				sb.Append(wordForming && !inWord ? char.ToUpperInvariant(c) : c);
				inWord = wordForming;
			}
			return sb.ToString();
		}

		/// <summary>The first letter is a capital</summary>
		public string ToSentenceCase(string text)
		{
			for (int i = 0; i < text.Length; i++)
			{
				if (IsWordFormingCharacter(text[i]))
					return text.Substring(0, i) + char.ToUpperInvariant(text[i]) + text.Substring(i + 1);
			}
			return text;
		}

		/// <summary>
		/// A pattern matching the text whatever the case of its letters
		/// </summary>
		public string CreateCaseInsensitiveRegex(string text)
		{
			var sb = new StringBuilder();
			foreach (char c in text)
			{
				char lower = char.ToLowerInvariant(c), upper = char.ToUpperInvariant(c);
				if (lower != upper)
					sb.Append('[').Append(Regex.Escape(lower.ToString())).Append(Regex.Escape(upper.ToString())).Append(']');
				else
					sb.Append(Regex.Escape(c.ToString()));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Split text into words, each with the punctuation and spaces that follow it
		/// </summary>
		/// <param name="text">the text</param>
		/// <param name="includeMedialPunctuation">word-medial punctuation between letters is part of the word</param>
		/// <param name="includeNumbers">digits form words</param>
		public IEnumerable<WordAndPunct> WordAndPuncts(string text, bool includeMedialPunctuation, bool includeNumbers)
		{
			int i = 0;
			int leadStart = 0;
			while (i < text.Length && !IsWordFormingCharacter(text[i], includeNumbers))
				i++;
			if (i > leadStart)
				yield return new WordAndPunct("", text.Substring(leadStart, i), 0);

			while (i < text.Length)
			{
				int start = i;
				while (i < text.Length && (IsWordFormingCharacter(text[i], includeNumbers) ||
					includeMedialPunctuation && IsWordMedialPunctuation(text[i]) && i + 1 < text.Length &&
					IsWordFormingCharacter(text[i + 1], includeNumbers) && i > start))
					i++;
				int wordEnd = i;
				while (i < text.Length && !IsWordFormingCharacter(text[i], includeNumbers))
					i++;
				yield return new WordAndPunct(text.Substring(start, wordEnd - start), text.Substring(wordEnd, i - wordEnd), start);
			}
		}

		/// <summary>
		/// The words of the text
		/// </summary>
		public IEnumerable<string> SplitWords(string text, bool includeNumbers = true)
		{
			return WordAndPuncts(text, true, includeNumbers).Where(w => w.Word.Length > 0).Select(w => w.Word);
		}

		/// <summary>
		/// A character that is a word by itself (the ideographs and syllables of scripts written without spaces)
		/// </summary>
		public static bool IsSingleCharacterWord(char c)
		{
			return c >= '\u4E00' && c <= '\u9FFF' || c >= '\u3400' && c <= '\u4DBF' || c >= '\u3040' && c <= '\u30FF' ||
				c >= '\uF900' && c <= '\uFAFF';
		}

		public static bool IsSingleCharacterWordStatic(char c) => IsSingleCharacterWord(c);

		/// <summary>
		/// Punctuation that ends a sentence
		/// </summary>
		public static bool IsSentenceFinalPunctuation(char c)
		{
			return "!.?\u037E\u0589\u061F\u06D4\u0964\u0965\u1362\u1367\u1368\u3002\uFF01\uFF0E\uFF1F\u203C\u203D\u2047\u2048\u2049".IndexOf(c) >= 0;
		}
	}
}

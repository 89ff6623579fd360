/*
 * Tracks the paragraph style and the character style in effect as tokens arrive in order, and adds
 * to the caller's list one substring per style marker, tagged with that style's name. Each
 * paragraph-start token, or other token carrying a style, arms a flag. The first later token that
 * is kept, which can be the same token, clears that flag and may emit the substring. Subclasses
 * can skip empty tokens or veto evaluation.
 */
using System.Collections.Generic;
using Paratext.Data;

namespace Paratext.Checks
{
	public class ProcessStyles
	{
		string paragraphStyle = "";
		string characterStyle = "";
		bool foundParagraphText = true;
		bool foundCharacterText = true;
		protected int numCharsToExtract = -1; // -1 means all
		bool evaluateToken;

		// Extracts substrings for testing from a single paragraph at a time for styles we are interested in.
		public void ProcessToken(ITextToken tok, string desiredKey, List<TextTokenSubstring> result)
		{
			if (tok.IsParagraphStart)
			{
				// Paragraph starts never touch the character style, so a character style carries
				// across paragraph breaks until another styled token replaces it.
				RecordParagraphStyle(tok);
			}
			else
			{
				RecordCharacterStyle(tok);
			}

			// Returning here leaves the style flags armed, so with this override the style is
			// credited to the next token that has text.
			if (IgnoreEmptyTokens && tok.Text.Length == 0)
			{
				return;
			}

			evaluateToken = ShouldTokenBeEvaluated(tok);

			// Both finalizers run on each kept token, but each one emits only once per recorded
			// style because it clears its own flag first.
			ParagraphStyleFinalize(tok, desiredKey, result);
			CharacterStyleFinalize(tok, desiredKey, result);
		}

		protected virtual bool IgnoreEmptyTokens => false;

		protected virtual bool ShouldTokenBeEvaluated(ITextToken tok)
		{
			return true;
		}

		void RecordParagraphStyle(ITextToken tok)
		{
			var newStyle = tok.StyleName;
			if (newStyle.Length == 0 && tok.TextType == TextType.Chapter)
				newStyle = "c";
			paragraphStyle = newStyle;
			foundParagraphText = false;
		}

		void RecordCharacterStyle(ITextToken tok)
		{
			var newStyle = tok.StyleName;
			if (newStyle.Length == 0)
			{
				if (tok.TextType == TextType.Chapter)
					newStyle = "c";
				else if (tok.TextType == TextType.VerseNumber)
					newStyle = "v";
			}
			// An unstyled ordinary token keeps the previous character style and arms nothing.
			if (newStyle == "")
				return;
			characterStyle = newStyle;
			foundCharacterText = false;
		}

		void ParagraphStyleFinalize(ITextToken tok, string desiredKey, List<TextTokenSubstring> result)
		{
			if (foundParagraphText)
				return;
			// Cleared before the evaluation check, so a vetoed token still uses up the style
			// without emitting anything.
			foundParagraphText = true;

			if (!evaluateToken)
				return;

			var ret = new TextTokenSubstring(tok, 0, tok.Text.Length);
			ret.InventoryText = paragraphStyle;
			if (paragraphStyle.Length > 0 &&
				(desiredKey == "" || desiredKey == ret.InventoryText))
			{
				result.Add(ret);
			}
		}

		void CharacterStyleFinalize(ITextToken tok, string desiredKey, List<TextTokenSubstring> result)
		{
			if (foundCharacterText)
				return;
			foundCharacterText = true;

			if (!evaluateToken)
				return;

			if (characterStyle == "")
				return;
			// For example, with numCharsToExtract 3 and token text "hello", the substring covers
			// offset 0 with length 3, which is "hel".
			var numChars = (numCharsToExtract == -1) ? tok.Text.Length : numCharsToExtract;
			var ret = new TextTokenSubstring(tok, 0, numChars);
			ret.InventoryText = characterStyle;
			if (characterStyle.Length > 0 &&
				(desiredKey == "" || desiredKey == ret.InventoryText))
			{
				result.Add(ret);
			}
		}
	}
}

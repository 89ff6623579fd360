using System.Collections.Generic;
using Paratext.Data;


namespace Paratext.Checking
{
	/// ----------------------------------------------------------------------------------------
	/// <summary>
	/// Base class for processing paragraph and character style tokens.
	/// </summary>
	/// ----------------------------------------------------------------------------------------
	public class ProcessStyles
	{
		private string paragraphStyle = "";
		private string characterStyle = "";
		private bool evaluateToken;
		/// <summary>
		/// Both start true so that no style is reported before the first style token is seen.
		/// </summary>
		private bool foundParagraphText = true;
		private bool foundCharacterText = true;

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// In some cases, we should ignore empty text tokens (e.g. SpellingCheck)...other
		/// cases, we need those tokens though (e.g. Key Terms checks for instance).
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected virtual bool IgnoreEmptyTokens
		{
			get { return false; }
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Subclasses can return another value to ignore a token.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected virtual bool ShouldTokenBeEvaluated(ITextToken tok)
		{
			return true;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// If this is set to -1 (which is the default), the inventory text for a character
		/// style will be the entire text in the token. If set to some other number greater
		/// than or equal to 0, it will be that number of characters from the start of the
		/// token.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		protected int numCharsToExtract = -1;

		/// ------------------------------------------------------------------------------------
		public void ProcessToken(ITextToken tok, string desiredKey, List<TextTokenSubstring> result)
		{
            // Watch out for new paragraph styles and character styles.
            if (tok.IsParagraphStart)
            {
                RecordParagraphStyle(tok);
            }
            else
            {
                RecordCharacterStyle(tok);
            }
            // The style is recorded before this return, so an empty token still changes the
            // current style; the inventory entry waits for the first text that follows.
            if (this.IgnoreEmptyTokens && tok.Text.Length == 0)
            {
                return;
            }
            this.evaluateToken = this.ShouldTokenBeEvaluated(tok);
            this.ParagraphStyleFinalize(tok, desiredKey, result);
            this.CharacterStyleFinalize(tok, desiredKey, result);
        }

		/// ------------------------------------------------------------------------------------
		private void RecordParagraphStyle(ITextToken tok)
		{
			string style = tok.StyleName;

			// A chapter number with no style name is recorded as "c".
			if (style.Length == 0 && tok.TextType == TextType.chapterNumber)
				style = "c";

			paragraphStyle = style;
			// Resetting the flag makes the next evaluated token the one that reports this style.
			foundParagraphText = false;
		}

		/// ------------------------------------------------------------------------------------
		private void RecordCharacterStyle(ITextToken tok)
		{
			string style = tok.StyleName;

			if (style.Length == 0)
			{
				if (tok.TextType == TextType.chapterNumber)
					style = "c";
				else if (tok.TextType == TextType.verseNumber)
					style = "v";
			}

			// A token with no style and no chapter or verse type leaves the current character
			// style unchanged.
			if (style != "")
			{
				characterStyle = style;
				foundCharacterText = false;
			}
		}

		/// ------------------------------------------------------------------------------------
		private void ParagraphStyleFinalize(ITextToken tok, string desiredKey, List<TextTokenSubstring> result)
		{
            if (foundParagraphText)
            {
                return;
            }
            // We found the first text in this paragraph.
            foundParagraphText = true;

            // The flag is already set here, so a token that is not evaluated uses up the style's
            // one report.
            if (!evaluateToken)
            {
                return;
            }
            TextTokenSubstring tts = new TextTokenSubstring(tok, 0, tok.Text.Length);
            tts.InventoryText = paragraphStyle;
            // Since we're doing inventory only, record the style we've found.
            if (paragraphStyle.Length > 0)
            {
                // An empty desiredKey accepts every style; otherwise only the matching style is
                // added.
                if (desiredKey == "" || desiredKey == tts.InventoryText)
                {
                    result.Add(tts);
                }
            }
        }

		/// ------------------------------------------------------------------------------------
		private void CharacterStyleFinalize(ITextToken tok, string desiredKey, List<TextTokenSubstring> result)
		{
			if (foundCharacterText)
				return;

			// We found the first text with this character style.
			foundCharacterText = true;

			if (!evaluateToken)
				return;

			if (characterStyle == "")
				return;

			// If the set flag isn't set to the default, use it for the length.
			int length = (numCharsToExtract == -1 ? tok.Text.Length : numCharsToExtract);

			TextTokenSubstring tts = new TextTokenSubstring(tok, 0, length);
			tts.InventoryText = characterStyle;

			// Since we're doing inventory only, record the style we've found.
			if (characterStyle.Length > 0)
			{
                if (desiredKey == "" || desiredKey ==  tts.InventoryText)
                    result.Add(tts);
            }
		}
	}
}

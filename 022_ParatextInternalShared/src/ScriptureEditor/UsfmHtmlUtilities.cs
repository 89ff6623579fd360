/*
 * Turns USFM recovered from the editor's HTML back into project USFM. Projects that disallow
 * invisible characters get a plain character substitution. Other projects are tokenized with the
 * stylesheet, cleaned token by token and normalized, and then have their leading and trailing
 * whitespace restored where normalization lost it. ExtractEncodedUsfmComment recovers USFM stored
 * in a comment with a "usfm:" prefix and flattens its newlines for HTML.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Paratext.Data;

namespace Paratext.InternalShared.ScriptureEditor
{
	public class UsfmHtmlUtilities
	{
		public static string LegacyPostprocessUsfm(string htmlUsfm)
		{
			// Replaces every U+00A0 no-break space with a plain space and removes every U+FEFF
			// character.
			return htmlUsfm.Replace(new string((char)160, 1), " ")
				.Replace(new string((char)65279, 1), "");
		}

		public static string PostprocessUsfm(string htmlUsfm, ScrText scrText, ScrStylesheet scrStylesheet, bool preserveWhitespace)
		{
			if (!scrText.Settings.AllowInvisibleChars)
			{
				return LegacyPostprocessUsfm(htmlUsfm);
			}
			return PostprocessUsfWithTokens(htmlUsfm, scrText, scrStylesheet, preserveWhitespace);
		}

		private static string PostprocessUsfWithTokens(string htmlUsfm, ScrText scrText, ScrStylesheet scrStylesheet, bool preserveWhitespace)
		{
			if (string.IsNullOrEmpty(htmlUsfm))
				return "";

			var sentTokens = UsfmToken.Tokenize(scrStylesheet, htmlUsfm, true);
			Regex stripBOM = new Regex(@"\ufeff");
			// Tokens are edited in place, so the normalization below sees the cleaned text.
			for (int i = 0; i < sentTokens.Count; i++)
			{
				UsfmToken token = sentTokens[i];
				if (token.Type == UsfmTokenType.Text)
				{
					// text probably shouldn't contain <U+FEFF>
					if (!string.IsNullOrEmpty(token.Text))
					{
						token.Text = stripBOM.Replace(token.Text, "");
						//only replace nbsp at beginning of token if it is not the first token and not at beginning of usfm
						if (i != 0 && token.Text.Length > 0 && token.Text[0] == (char)160)
						{
							// Only one leading no-break space per token is changed: for example,
							// text made of two no-break spaces and "a" becomes a space, a no-break
							// space and "a".
							token.Text = " " + token.Text.Substring(1, token.Text.Length - 1);
						}
					}
				}
			}

			// Trailing newlines are trimmed here, which the end-of-string check below relies on.
			string usfm = UsfmToken.NormalizeTokenUsfm(sentTokens, scrText, true).TrimEnd('\n', '\r');
			// preserve spaces at start of string - webKit strips them
			char toPreserveFirst = htmlUsfm.First();
			if (char.IsWhiteSpace(toPreserveFirst))
			{
				// For example, input " \p text" normalized to "\p text" gets its leading space
				// back, and the space is not doubled if it is already present.
				if (usfm.Length == 0 || usfm.First() != toPreserveFirst)
				{
					usfm = toPreserveFirst + usfm;
				}
			}
			// preserve spaces at end of usfm
			char toPreserveLast = htmlUsfm.Last();
			if (char.IsWhiteSpace(toPreserveLast))
			{
				if (usfm.Length == 0 || usfm.Last() != toPreserveLast)
				{
					// A trailing newline or carriage return is never restored, which keeps the
					// trim above in effect.
					if (toPreserveLast != '\n' && toPreserveLast != '\r')
						usfm = usfm + toPreserveLast;
				}
			}
			return usfm;
		}

		public static string ExtractEncodedUsfmComment(string commentString, bool replaceLeadingNewLineWithWhiteSpace, System.Func<string, string> postProcessUsfm)
		{
			if (!commentString.StartsWith("usfm:"))
			    return string.Empty;

			// The five-character prefix is stripped and the rest unescaped before the caller's
			// post-processor runs on it.
			var str = postProcessUsfm(commentString.Substring(5).UnescapeComment());
			if (str.StartsWith("\n"))
			{
			    if (replaceLeadingNewLineWithWhiteSpace)
			        str = " " + str.Substring(1);
			    else
			        str = str.Substring(1);
			}
			// do not put newlines into html as they will become spaces
			str = str.Replace(" \n", " ").Replace("\n", " ");
			return str;
		}

		/// <summary>
		/// Returns the tag instance for a given tag string (excluding the initial '\')
		/// </summary>
		/// <param name="marker">Marker to look up in the ScrStylesheet</param>
		/// <param name="scrStylesheet">Stylesheet that contains the marker</param>
		public static ScrTag MarkerToTag(string marker, ScrStylesheet scrStylesheet)
		{
			return scrStylesheet.GetTag(marker);
		}
	}
}

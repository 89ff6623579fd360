using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Linguistics
{
	/// <summary>
	/// Hyphenates the words of a project with the hyphenations approved for them. The approved hyphenations are
	/// kept in the project file hyphenatedWords.txt, a word a line with '=' where it may break. Only the words
	/// given to the engine are looked up (in any case); any other word is left whole.
	/// </summary>
	public class HyphenationEngine : IHyphenator
	{
		public const string FileName = "hyphenatedWords.txt";
		private const char breakMark = '=';

		private readonly ScrText scrText;
		private readonly Dictionary<string, string> approved = new Dictionary<string, string>();

		public HyphenationEngine(ScrText scrText, List<string> words)
		{
			this.scrText = scrText;
			if (scrText.FileManager == null || !scrText.FileManager.Exists(FileName))
				return;
			var wordSet = new HashSet<string>(words.Select(Lower));
			using (var reader = scrText.FileManager.OpenFileForRead(FileName))
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					line = line.Trim();
					string word = Lower(line.Replace(breakMark.ToString(), ""));
					if (word.Length > 0 && wordSet.Contains(word))
						approved[word] = line;
				}
			}
		}

		/// <summary>The soft hyphen</summary>
		public char SoftHyphenOut => '\u00AD';

		/// <summary>The approved hyphenation of a word ('=' at its breaks), or null when it has none</summary>
		public string ApprovedHyphenation(string word)
		{
			return approved.TryGetValue(Lower(word), out string hyphenated) ? hyphenated : null;
		}

		/// <summary>The word with the hyphen character at the breaks of its approved hyphenation</summary>
		public string HyphenateWord(string word, char hyphenChar)
		{
			string hyphenated = ApprovedHyphenation(word);
			if (hyphenated == null)
				return word;
			var sb = new StringBuilder();
			int i = 0;
			foreach (char c in hyphenated)
				sb.Append(c == breakMark ? hyphenChar : word[i++]);
			return sb.ToString();
		}

		private string Lower(string word) => scrText.CharacterCategorizer.ToLower(word);

		/// <summary>Hyphenates the words in the text of USFM of the book of the reference; markers stay as they are</summary>
		public string HyphenateUsfm(string usfm, VerseRef vref, char hyphenChar)
		{
			var wordRegex = new Regex(scrText.CharacterCategorizer.WordRegex);
			var tokens = UsfmToken.Tokenize(scrText, vref.BookNum, usfm, true);
			foreach (var token in tokens.Where(t => t.Type == UsfmTokenType.Text && t.Text != null))
				token.Text = wordRegex.Replace(token.Text, m => HyphenateWord(m.Value, hyphenChar));
			return UsfmToken.Join(tokens, false);
		}
	}
}

using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Paratext.Data.StudyBible
{
	/// <summary>
	/// Cuts USFM text into tokens that together give the whole text: markers (backslash and name, with a closing *),
	/// runs of white space and runs of other text, each with its offset.
	/// </summary>
	public class TextTokenizer
	{
		private static readonly Regex tokenRegex = new Regex(@"\\[^\s\\]*|\s+|[^\s\\]+");
		private readonly string text;

		public TextTokenizer(string text)
		{
			this.text = text ?? "";
		}

		public IEnumerable<TextToken> GetTokens()
		{
			foreach (Match match in tokenRegex.Matches(text))
				yield return new TextToken(match.Value, match.Index);
		}
	}

	public class TextToken
	{
		public TextToken(string text, int offset)
		{
			Text = text;
			Offset = offset;
		}

		public string Text { get; }
		public int Offset { get; }
	}
}

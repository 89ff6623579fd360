namespace HelpSystem.Internal
{
	/// <summary>Quoted phrases of help search text</summary>
	internal static class QuotedText
	{
		/// <summary>The text between the first and the last double quote (after the quote when there is only one)</summary>
		public static string ValueBetweenQuotes(this string text)
		{
			int start = text.IndexOf('"');
			int end = text.LastIndexOf('"');
			return end > start ? text.Substring(start + 1, end - start - 1) : text.Substring(start + 1);
		}
	}
}

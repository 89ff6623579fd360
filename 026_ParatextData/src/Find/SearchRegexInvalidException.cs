using System;

namespace Paratext.Data.Find
{
	/// <summary>
	/// A search text given as a regular expression ("regex:...") is not a valid regular expression.
	/// </summary>
	public class SearchRegexInvalidException : Exception
	{
		public SearchRegexInvalidException(string regexStr, Exception innerException)
			: base("Invalid regular expression: " + regexStr, innerException)
		{
			RegexStr = regexStr;
		}

		public string RegexStr { get; }
	}
}

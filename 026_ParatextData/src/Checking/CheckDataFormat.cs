using System;

namespace Paratext.Data.Checking
{
	/// <summary>
	/// Forms in which a check can get a book's text from its data source; a check asks for the OR of the forms it
	/// needs. Some forms go by more than one name.
	/// </summary>
	[Flags]
	public enum CheckDataFormat
	{
		None = 0,
		/// <summary>USFM text of the whole book</summary>
		BookUsfm = 1,
		Usfm = BookUsfm,
		/// <summary>USFM tokens of the book</summary>
		UsfmTokens = 2,
		/// <summary>Text tokens (text without markers)</summary>
		TextTokens = 4,
		Plain = TextTokens,
		/// <summary>Text tokens that hold verse numbers too</summary>
		IncludeVerseRef = 8,
		/// <summary>The OR of every form</summary>
		All = BookUsfm | UsfmTokens | TextTokens | IncludeVerseRef
	}
}

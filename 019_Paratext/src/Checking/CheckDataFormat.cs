using System;

namespace Paratext.Checking
{
	/// <summary>
	/// Enum for the formats that are available to validation checkers.
	/// If additional formats are added to the enum, update the All value.
	/// </summary>
	[Flags]
	public enum CheckDataFormat
	{
		///<summary>Data can be retrieved as Usfm string of entire book</summary>
		BookUsfm = 1,
		///<summary>Data can be retrieved as list of UsfmTokens for entire book</summary>
		UsfmTokens = 2,
		/// <summary>Data can be retrieved as list of simplified text tokens</summary>
		TextTokens = 4,
		/// <summary>
		/// Must equal the OR of every flag, here 1|2|4 = 7. Raise it whenever a format is added.
		/// </summary>
		All = 7
	}

}

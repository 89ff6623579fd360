using System;
using SIL.Extensions;
using SIL.WritingSystems;
using static System.String;

namespace PtxUtils.L10NSharp
{
	/// <summary>
	/// Main class for the localization manager.
	/// </summary>
	internal class LocalizationManager
	{
		/// <summary>
		/// As set by unit tests; when true, filter only uses approved strings.
		/// </summary>
		public static bool ReturnOnlyApprovedStrings;
	}
}

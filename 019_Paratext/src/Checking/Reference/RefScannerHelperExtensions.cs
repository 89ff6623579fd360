/*
 * Treats a regex capture as matched only when its captured text is non-empty.
 */
using System.Text.RegularExpressions;
using Paratext.Data;
using Paratext.Data.Checking;
using SIL.Scripture;

namespace Paratext.Checking.Reference
{
	public static class RefScannerHelperExtensions
	{
		public static bool Matched(this Capture capture)
		{
			return capture.Value.Length > 0;
		}
	}
}

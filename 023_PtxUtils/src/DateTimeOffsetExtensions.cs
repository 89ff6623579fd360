/*
 * Parses an ISO 8601 style "dateTtime±hh:mm" string by hand into a DateTimeOffset, splitting on
 * 'T', '-', ':' and the offset sign, and returns default(DateTimeOffset) if any step throws.
 */
using System;

namespace PtxUtils
{
	/// <summary>
	/// DateTimeOffset.Parse for iso8601 attributes parsing doesn't work in mono/linux, so our current approach is a fallback
	/// solution.
	/// </summary>
	public static class DateTimeOffsetExtensions
	{
		public static DateTimeOffset FallBackParse(string dateTime)
		{
			try
			{
				string[] wholeDateTimeSplit = dateTime.Split('T');
				string date = wholeDateTimeSplit[0];
				string time = wholeDateTimeSplit[1];

				string[] dateSplit = date.Split('-');
				// A '-' anywhere in the time part marks a negative offset. The split drops the
				// sign, so it is put back on the offset hours below.
				bool offsetIsNegative = time.Contains("-");
				string[] timeWithOffsetSplit = time.Split(new[] { '+', '-' }, StringSplitOptions.RemoveEmptyEntries);
				string[] actualTimeSplit = timeWithOffsetSplit[0].Split(':');
				// A time with no '+' or '-' offset has no second element here, which throws and
				// gives the default value.
				string[] offsetTimeSplit = timeWithOffsetSplit[1].Split(':');
				if (offsetIsNegative) offsetTimeSplit[0] = "-" + offsetTimeSplit[0];
				TimeSpan offset = new TimeSpan(int.Parse(offsetTimeSplit[0]), int.Parse(offsetTimeSplit[1]), 0);
				double seconds = double.Parse(actualTimeSplit[2], System.Globalization.CultureInfo.InvariantCulture);
				int intSeconds = (int)seconds;
				// Fractional seconds are truncated to whole milliseconds, e.g. "05.1234" gives 5 s
				// and 123 ms.
				int milliseconds = (int)((seconds - intSeconds) * 1000);
				return new DateTimeOffset(int.Parse(dateSplit[0]), int.Parse(dateSplit[1]), int.Parse(dateSplit[2]), 
					int.Parse(actualTimeSplit[0]), int.Parse(actualTimeSplit[1]), intSeconds, milliseconds, offset);
			}
			catch
			{
				return default(DateTimeOffset);
			}
		}
	}
}

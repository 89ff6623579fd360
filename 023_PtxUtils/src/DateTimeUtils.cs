using System;
using System.Runtime.CompilerServices;
using System.Text;
using NetLoc;

namespace PtxUtils
{
	public static class DateTimeUtils
	{
		public const string dateFormat = "yyyy-MM-dd HH:mm";

		/// <summary>
		/// This rounds down to the day and keeps the offset.
		/// </summary>
		public static DateTimeOffset Simplify(this DateTimeOffset dtOffset)
		{
			// Drops the time of day but keeps the offset, so 17:45 at +02:00 becomes midnight at
			// +02:00 on the same day, not midnight UTC.
			return new DateTimeOffset(dtOffset.Year, dtOffset.Month, dtOffset.Day, 0, 0, 0, dtOffset.Offset);
		}

		/// <summary>
		/// Converts a DateTime string into a DateTimeOffset string in local time.
		/// If the string doesn't have a timezone, then it is assumed to be universal time.
		/// </summary>
		public static string DateTimeToDateTimeOffset(string dateStr)
		{
			// AssumeUniversal applies only when the string carries no offset; unparsable input
			// throws FormatException. The result uses the round-trip "o" pattern.
			var dtOffset = DateTimeOffset.Parse(dateStr, null, System.Globalization.DateTimeStyles.AssumeUniversal);
			return dtOffset.ToLocalTime().ToString("o");
		}

		public static string GetHourMinAndOffset(this DateTimeOffset time)
		{
			var sb = new StringBuilder();
			// The TimeSpan pattern prints no sign, so it is added by hand: an offset of -05:30
			// gives "14:20 -05:30".
			sb.Append(time.ToString("HH:mm")).Append(' ')
				.Append(time.Offset < TimeSpan.Zero ? '-' : '+').Append(time.Offset.ToString("hh\\:mm"));
			return sb.ToString();
		}

		public static string InternationalDateFormat(int year, int month, int day)
		{
			return string.Format("{0}-{1:D2}-{2:D2}", year, month, day);
		}

		public static string InternationalDateFormat(DateTime date)
		{
			return InternationalDateFormat(date.Year, date.Month, date.Day);
		}

		public static string InternationalDateFormat(DateTimeOffset date)
		{
			return InternationalDateFormat(date.Year, date.Month, date.Day);
		}

		/// <summary>
		/// Creates a string describing the time span in words, rounding smartly.
		/// </summary>
		/// <returns>a string for the time span</returns>
		public static string FormatTimeSpan(TimeSpan since)
		{
			// Math.Round rounds halves to even, so 36 hours gives "2 days ago", while 12 hours
			// rounds to 0 days and falls through to hours. Negative spans and anything under 1.5
			// seconds end as "1 second ago".
			int days = (int)Math.Round(since.TotalDays);
			if (days >= 2)
			{
				return string.Format(Localizer.Str("DateTimeUtils_1", "{0} days ago"), days);
			}
			if (days == 1)
			{
				return Localizer.Str("DateTimeUtils_2", "1 day ago");
			}

			int hours = (int)Math.Round(since.TotalHours);
			if (hours >= 2)
			{
				return string.Format(Localizer.Str("DateTimeUtils_3", "{0} hours ago"), hours);
			}
			if (hours >= 1)
			{
				return Localizer.Str("DateTimeUtils_4", "1 hour ago");
			}

			int minutes = (int)Math.Round(since.TotalMinutes);
			if (minutes >= 2)
			{
				return string.Format(Localizer.Str("DateTimeUtils_5", "{0} minutes ago"), minutes);
			}
			if (minutes >= 1)
			{
				return Localizer.Str("DateTimeUtils_6", "1 minute ago");
			}

			int seconds = (int)Math.Round(since.TotalSeconds);
			if (seconds >= 2)
			{
				return string.Format(Localizer.Str("DateTimeUtils_7", "{0} seconds ago"), seconds);
			}
			return Localizer.Str("DateTimeUtils_8", "1 second ago");
		}
	}
}

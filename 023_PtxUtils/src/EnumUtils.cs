using System;
using System.Collections.Generic;
using System.Linq;

namespace PtxUtils
{
	public static class EnumUtils
	{
		public static IEnumerable<T> GetValues<T>()
		{
			return Enum.GetValues(typeof(T)).Cast<T>();
		}
		/// <summary>
		/// Converts a string into a value in an enumeration T.
		/// Returns the first enumeration value in T if for some reason str did not match any enumeration values in T.
		/// </summary>
		public static T ParseString<T>(string str) where T : struct, IConvertible
		{
			if (!typeof(T).IsEnum)
			{
				throw new ArgumentException("T must be an enumeration");
			}
			try
			{
				if (!String.IsNullOrEmpty(str))
				{
					// TryParse also accepts numbers and ignores case. IsDefined rejects numbers
					// with no named member, while comma lists such as "A, B" are kept as flag
					// combinations.
					if (Enum.TryParse(str, true, out T result)
						&& (Enum.IsDefined(typeof(T), result) || StringUtils.Contains(str, ',')))
					{
						return result;
					}
				}
			}
			catch (ArgumentException)
			{
			}
			// GetValues orders members by underlying value, not by declaration order.
			return GetValues<T>().First();      // Will throw if doesn't have at least one entry
		}

		/// <summary>
		/// Method that allows a combined enumerated value to be modified by setting
		/// or clearing one or more flags.
		/// </summary>
		public static T SetFlag<T>(this T existingValue, T flag, bool enabled)
			where T : struct, IConvertible
		{
			if (!typeof(T).IsEnum)
			{
				throw new ArgumentException("T must be an enumeration");
			}
			var inInt = existingValue.ToInt32(null);
			if (enabled)
				inInt |= flag.ToInt32(null);
			else
				inInt &= ~flag.ToInt32(null);
			return (T)Enum.ToObject(typeof(T), inInt);
		}
	}
}

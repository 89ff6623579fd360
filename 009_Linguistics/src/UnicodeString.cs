using System.Collections.Generic;

namespace Linguistics
{
	/// <summary>
	/// A string indexed by Unicode code points rather than UTF-16 chars, so that cutting a word
	/// never splits a surrogate pair.
	/// </summary>
	public sealed class UnicodeString
	{
		private readonly string str;
		// char index of each code point, plus the string length at the end
		private readonly int[] starts;

		private UnicodeString(string str)
		{
			this.str = str;
			var list = new List<int>(str.Length + 1);
			for (int i = 0; i < str.Length; i++)
			{
				list.Add(i);
				if (char.IsHighSurrogate(str[i]) && i + 1 < str.Length && char.IsLowSurrogate(str[i + 1]))
					i++;
			}
			list.Add(str.Length);
			starts = list.ToArray();
		}

		public static UnicodeString Create(string str)
		{
			return new UnicodeString(str ?? "");
		}

		/// <summary>Number of code points</summary>
		public int Length => starts.Length - 1;

		public UnicodeString Substring(int start)
		{
			return Substring(start, Length - start);
		}

		public UnicodeString Substring(int start, int length)
		{
			return new UnicodeString(str.Substring(starts[start], starts[start + length] - starts[start]));
		}

		public static explicit operator string(UnicodeString us)
		{
			return us.str;
		}

		public override string ToString()
		{
			return str;
		}
	}
}

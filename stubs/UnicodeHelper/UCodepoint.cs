// Stand-in for the UnicodeHelper library (not available as a package): a Unicode code point, written from
// the program's callers.
using System;
using System.Globalization;

namespace UnicodeHelper
{
	/// <summary>One Unicode code point (which may need two UTF-16 chars).</summary>
	public struct UCodepoint : IEquatable<UCodepoint>, IComparable<UCodepoint>
	{
		private readonly int value;

		public UCodepoint(int value)
		{
			this.value = value;
		}

		public int Value => value;

		/// <summary>Number of UTF-16 chars the code point takes.</summary>
		public int CharLength => value > 0xFFFF ? 2 : 1;

		public static implicit operator UCodepoint(char c) => new UCodepoint(c);

		public static explicit operator int(UCodepoint codepoint) => codepoint.value;

		/// <summary>The code point at index (a surrogate pair read as one); throws ArgumentException for an unpaired surrogate.</summary>
		public static UCodepoint ReadFromStr(string str, int index)
		{
			return new UCodepoint(char.ConvertToUtf32(str, index));
		}

		/// <summary>Parses a hex code ("0041", or "U+0041" when allowPrefix is set).</summary>
		public static UCodepoint FromHexStr(string hex, bool allowPrefix)
		{
			hex = hex.Trim();
			if (allowPrefix && hex.StartsWith("U+", StringComparison.OrdinalIgnoreCase))
				hex = hex.Substring(2);
			return new UCodepoint(int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
		}

		/// <summary>True for the surrogate range, which holds no characters of its own.</summary>
		public static bool IsSurrogate(UCodepoint codepoint) => codepoint.value >= 0xD800 && codepoint.value <= 0xDFFF;

		public static bool IsLetter(UCodepoint codepoint) => char.IsLetter(codepoint.ToString(), 0);

		public static bool IsDigit(UCodepoint codepoint) => char.IsDigit(codepoint.ToString(), 0);

		public static bool IsWhiteSpace(UCodepoint codepoint) => char.IsWhiteSpace(codepoint.ToString(), 0);

		public static UnicodeCategory GetUnicodeCategory(UCodepoint codepoint) => CharUnicodeInfo.GetUnicodeCategory(codepoint.ToString(), 0);

		public bool Equals(UCodepoint other) => value == other.value;

		public override bool Equals(object obj) => obj is UCodepoint other && other.value == value;

		public override int GetHashCode() => value;

		public int CompareTo(UCodepoint other) => value.CompareTo(other.value);

		public override string ToString() => IsSurrogate(this) ? ((char)value).ToString() : char.ConvertFromUtf32(value);
	}
}

// Stand-in for the UnicodeHelper library (not available as a package): a string indexed by code point,
// written from the program's callers.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnicodeHelper
{
	/// <summary>A string seen as a sequence of code points rather than UTF-16 chars.</summary>
	public sealed class UString : IEnumerable<UCodepoint>
	{
		private readonly UCodepoint[] codepoints;
		private readonly int[] charIndexes;

		public UString(string str)
			: this(str.Codepoints())
		{
		}

		public UString(IEnumerable<UCodepoint> codepoints)
		{
			this.codepoints = codepoints.ToArray();
			charIndexes = new int[this.codepoints.Length + 1];
			for (int i = 0; i < this.codepoints.Length; i++)
				charIndexes[i + 1] = charIndexes[i] + this.codepoints[i].CharLength;
		}

		/// <summary>Number of code points.</summary>
		public int Length => codepoints.Length;

		/// <summary>Number of UTF-16 chars.</summary>
		public int CharLength => charIndexes[codepoints.Length];

		public UCodepoint this[int index] => codepoints[index];

		/// <summary>Index in the UTF-16 string of the code point at index.</summary>
		public int GetDotNetStringIndex(int index) => charIndexes[index];

		public UString SubString(int start, int length) => new UString(codepoints.Skip(start).Take(length));

		public UString SubString(int start) => new UString(codepoints.Skip(start));

		public static bool IsNullOrEmpty(UString str) => str == null || str.Length == 0;

		public override string ToString() => ToString(0, codepoints.Length);

		/// <summary>The text from the code point at start on.</summary>
		public string ToString(int start) => ToString(start, codepoints.Length - start);

		/// <summary>The text of length code points from start.</summary>
		public string ToString(int start, int length)
		{
			var sb = new StringBuilder();
			for (int i = start; i < start + length; i++)
				sb.Append(codepoints[i].ToString());
			return sb.ToString();
		}

		public IEnumerator<UCodepoint> GetEnumerator() => ((IEnumerable<UCodepoint>)codepoints).GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}

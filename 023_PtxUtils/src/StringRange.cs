/*
 * Holds a start index and length within a string, serialized as XML attributes, with overlap tests
 * and extraction of the covered substring.
 */
using System.Xml.Serialization;

namespace PtxUtils
{
	/// ------------------------------------------------------------------------------------
	/// <summary>
	/// Encapsulates a range within a string.
	/// </summary>
	/// ------------------------------------------------------------------------------------
	public struct StringRange
	{
		[XmlAttribute]
		public int Index;
		[XmlAttribute]
		public int Length;

		public StringRange(int index, int length)
		{
			Index = index;
			Length = length;
		}

		public int End
		{
			get { return Index + Length; }
		}

		public bool Overlaps(StringRange range)
		{
			return Overlaps(range.Index, range.Length, Index, Length);
		}

		/// <summary>
		/// Ranges are half-open: touching ranges such as (0,3) and (3,2) don't overlap, and an
		/// empty range overlaps nothing, even one lying inside another.
		/// </summary>
		public static bool Overlaps(int s1, int l1, int s2, int l2)
		{
			if (s1 >= s2 + l2)
				return false;
			if (s2 >= s1 + l1)
				return false;

			if (l2 == 0 || l1 == 0)
				return false;

			return true;
		}

		public string Substring(string text)
		{
			return text.Substring(Index, Length);
		}

		public override bool Equals(object obj)
		{
			return obj is StringRange &&
				((StringRange)obj).Index == Index &&
				((StringRange)obj).Length == Length;
		}

		public override int GetHashCode()
		{
			// Equal ranges give equal sums, so the hash agrees with Equals; different ranges such
			// as (1,2) and (2,1) collide.
			return Index + Length;
		}

		public override string ToString()
		{
			return string.Format("StringRange({0},{1})", Index, Length);
		}
	}
}

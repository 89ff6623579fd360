// Stand-in for Glyssen.Shared.Verse (Glyssen shared library): a verse number or bridge as written
// in a reference, e.g. "5", "5a" or "5-7".
using System;

namespace Glyssen.Shared
{
	public class Verse
	{
		public Verse(string verse)
		{
			string[] parts = verse.Split(new[] { '-', '\u2013' }, 2);
			StartVerse = LeadingNumber(parts[0]);
			EndVerse = parts.Length > 1 ? Math.Max(StartVerse, LeadingNumber(parts[1])) : StartVerse;
		}

		public int StartVerse { get; }

		public int EndVerse { get; }

		private static int LeadingNumber(string text)
		{
			int number = 0;
			foreach (char c in text.Trim())
			{
				if (c < '0' || c > '9')
					break;
				number = number * 10 + (c - '0');
			}
			return number;
		}
	}
}

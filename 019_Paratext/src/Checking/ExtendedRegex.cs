using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Paratext.Checking
{
	/// <summary>
	/// A regular expression that also knows the Indic classes the text converter's rules use (TextConverterData):
	/// \p{IC} an Indic consonant, \p{IM} a dependent vowel sign (matra), \p{IH} a halant (virama), for the scripts
	/// from Devanagari to Sinhala (U+0900-U+0DFF).
	/// </summary>
	public class ExtendedRegex : Regex
	{
		private static readonly string consonants, matras, halants;

		static ExtendedRegex()
		{
			StringBuilder ic = new StringBuilder(), im = new StringBuilder(), ih = new StringBuilder();
			for (int c = 0x0900; c < 0x0D80; c++)
			{
				int offset = c & 0x7F;
				UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory((char)c);
				if (offset == 0x4D)
					ih.Append((char)c);
				else if (category == UnicodeCategory.OtherLetter && (offset >= 0x15 && offset <= 0x39 || offset >= 0x58 && offset <= 0x5F))
					ic.Append((char)c);
				else if ((category == UnicodeCategory.NonSpacingMark || category == UnicodeCategory.SpacingCombiningMark) &&
					(offset >= 0x3E && offset <= 0x4C || offset == 0x62 || offset == 0x63))
					im.Append((char)c);
			}
			// Sinhala's letters and signs lie elsewhere in its block
			ic.Append("\u0D9A-\u0DC6");
			im.Append("\u0DCF-\u0DDF\u0DF2\u0DF3");
			ih.Append('\u0DCA');
			consonants = "[" + ic + "]";
			matras = "[" + im + "]";
			halants = "[" + ih + "]";
		}

		public ExtendedRegex(string pattern) : base(Expand(pattern))
		{
		}

		private static string Expand(string pattern)
		{
			return pattern.Replace(@"\p{IC}", consonants).Replace(@"\p{IM}", matras).Replace(@"\p{IH}", halants);
		}
	}
}

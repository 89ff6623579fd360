using System.Collections.Generic;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// The USFM tokens of one verse
	/// </summary>
	public class VerseTokens
	{
		public VerseTokens(VerseRef verseRef)
			: this(verseRef, new List<UsfmToken>())
		{
		}

		public VerseTokens(VerseRef verseRef, List<UsfmToken> tokens)
		{
			VerseRef = verseRef;
			Tokens = tokens;
		}

		public VerseRef VerseRef { get; }

		public List<UsfmToken> Tokens { get; }

		/// <summary>USFM of the tokens</summary>
		public string Usfm => UsfmToken.Join(Tokens, true);

		public override string ToString()
		{
			return VerseRef + ": " + Usfm;
		}
	}
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Marble
{
	/// <summary>The tokens of an enhanced Bible's books (one MarbleBookTokens file per book, e.g. Tokens/GEN.xml)</summary>
	public partial class MarbleScrText
	{
		private const string tokensFolder = "Tokens";
		private readonly Dictionary<int, MarbleBookTokens> bookTokens = new Dictionary<int, MarbleBookTokens>();

		#region Tokens
		/// <summary>The tokens of a book (no tokens when the resource has none for it)</summary>
		public MarbleBookTokens GetBookTokens(int bookNum)
		{
			lock (bookTokens)
			{
				if (!bookTokens.TryGetValue(bookNum, out MarbleBookTokens tokens))
				{
					string path = Path.Combine(Directory, tokensFolder, Canon.BookNumberToId(bookNum) + ".xml");
					tokens = Memento.GetXml<MarbleBookTokens>(path) ?? new MarbleBookTokens();
					tokens.Tokens = tokens.Tokens ?? new List<MarbleToken>();
					bookTokens[bookNum] = tokens;
				}
				return tokens;
			}
		}

		/// <summary>The tokens of the verse (and of the verses it overlaps), from its verse marker to the next one</summary>
		public List<MarbleToken> GetVerseTokens(VerseRef verseRef)
		{
			var result = new List<MarbleToken>();
			var current = new VerseRef(verseRef.Versification) { BookNum = verseRef.BookNum };
			foreach (MarbleToken token in GetBookTokens(verseRef.BookNum).Tokens)
			{
				if (token.Type == MarbleTokenType.Chapter)
				{
					current.Chapter = token.Value;
					current.Verse = null;
				}
				else if (token.Type == MarbleTokenType.Verse)
					current.Verse = token.Value;
				else if (current.ChapterNum == verseRef.ChapterNum && !string.IsNullOrEmpty(current.Verse) &&
					VerseRef.AreOverlappingVersesRanges(current, verseRef))
				{
					result.Add(token);
				}
			}
			return result;
		}

		/// <summary>
		/// The token of the verse's book that renders the source word at the reference (BBBCCCVVVWWWWW), null when
		/// none does.
		/// </summary>
		public MarbleToken FindToken(VerseRef verseRef, string reference)
		{
			return GetBookTokens(verseRef.BookNum).Tokens.FirstOrDefault(t => t.RendersReference(reference));
		}

		/// <summary>The token that renders the source word at the reference (BBBCCCVVVWWWWW), null when none does.</summary>
		public MarbleToken FindToken(string reference)
		{
			return int.TryParse(reference.Substring(0, 3), out int bookNum) && bookNum > 0
				? GetBookTokens(bookNum).Tokens.FirstOrDefault(t => t.RendersReference(reference))
				: null;
		}

		/// <summary>The source word at the reference (BBBCCCVVVWWWWW), as an installed enhanced Bible renders it; null when none does.</summary>
		public static SourceWord FindSourceWord(string reference)
		{
			MarbleToken token = MarbleDataAccess.Default.AvailableBibles.OfType<MarbleScrText>()
				.Select(b => b.FindToken(reference)).FirstOrDefault(t => t?.SourceText != null);
			return token != null ? new SourceWord(token.SourceText, token.PartOfSpeech) : null;
		}
		#endregion
	}
}

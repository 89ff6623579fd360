using System.Collections.Generic;
using System.Linq;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// The USFM tokens of a project's books, chapters and verses (a project's Parser).
	/// </summary>
	public class ScrParser
	{
		private readonly ScrText scrText;
		private readonly Dictionary<int, List<UsfmToken>> bookTokens = new Dictionary<int, List<UsfmToken>>();
		private readonly Dictionary<int, string> bookUsfm = new Dictionary<int, string>();

		public ScrParser(ScrText scrText)
		{
			this.scrText = scrText;
		}

		/// <summary>
		/// Forget the tokens read so far (after the text changed)
		/// </summary>
		public void ClearCaches()
		{
			lock (bookTokens)
			{
				bookTokens.Clear();
				bookUsfm.Clear();
			}
		}

		/// <summary>The text of a book</summary>
		public string GetBookUsfm(int bookNum)
		{
			lock (bookTokens)
			{
				if (!bookUsfm.TryGetValue(bookNum, out string usfm))
					bookUsfm[bookNum] = usfm = scrText.GetText(bookNum);
				return usfm;
			}
		}

		/// <summary>The tokens of a book (a copy the caller may change)</summary>
		public List<UsfmToken> GetUsfmTokens(int bookNum)
		{
			List<UsfmToken> tokens;
			lock (bookTokens)
			{
				if (!bookTokens.TryGetValue(bookNum, out tokens))
					bookTokens[bookNum] = tokens = UsfmToken.Tokenize(scrText.ScrStylesheet(bookNum), GetBookUsfm(bookNum));
			}
			return tokens.Select(t => t.Clone()).ToList();
		}

		/// <summary>
		/// The tokens of the chapter of the reference (chapter 1 with what comes before it; chapter 0: the whole book)
		/// </summary>
		/// <param name="verseRef">the chapter</param>
		/// <param name="includeBookIntroduction">with chapter 1, include the \id line and introduction</param>
		/// <param name="includeChapterMarker">include the \c token itself</param>
		public List<UsfmToken> GetUsfmTokens(VerseRef verseRef, bool includeBookIntroduction = true, bool includeChapterMarker = true)
		{
			List<UsfmToken> tokens = GetUsfmTokens(verseRef.BookNum);
			if (verseRef.ChapterNum == 0)
				return tokens;
			int start = -1, end = tokens.Count;
			for (int i = 0; i < tokens.Count; i++)
			{
				if (tokens[i].Type != UsfmTokenType.Chapter)
					continue;
				if (start >= 0)
				{
					end = i;
					break;
				}
				if (ChapterNumber(tokens[i]) == verseRef.ChapterNum)
					start = includeChapterMarker ? i : i + 1;
			}
			if (start < 0)
				return new List<UsfmToken>();
			if (verseRef.ChapterNum == 1 && includeBookIntroduction)
				start = 0;
			return tokens.GetRange(start, end - start);
		}

		/// <summary>
		/// The tokens of a verse of the project's text, or null when the text has no such verse
		/// </summary>
		public VerseTokens GetVerseTokens(VerseRef verseRef, bool includeBookIntroduction, bool includeChapterMarker)
		{
			return GetVerseTokens(GetUsfmTokens(verseRef, includeBookIntroduction, includeChapterMarker), verseRef, false);
		}

		/// <summary>
		/// The tokens of a verse among tokens of its chapter or book: from its \v to the next verse or chapter (verse 0: what
		/// precedes the first verse). Null when the verse is not there.
		/// </summary>
		/// <param name="tokens">the tokens</param>
		/// <param name="verseRef">the verse</param>
		/// <param name="allowBridges">a verse inside a bridge (\v 3-4) is found in it</param>
		public VerseTokens GetVerseTokens(List<UsfmToken> tokens, VerseRef verseRef, bool allowBridges)
		{
			var state = new UsfmParserState(scrText.ScrStylesheet(verseRef.BookNum), new VerseRef(verseRef.BookNum, 1, 0, verseRef.Versification));
			var parser = new UsfmParser(state.ScrStylesheet, tokens, state);
			var result = new List<UsfmToken>();
			bool found = false;
			while (parser.ProcessToken())
			{
				UsfmToken token = parser.Token;
				if (token.Type == UsfmTokenType.Chapter && found && state.VerseRef.ChapterNum != verseRef.ChapterNum)
					break;
				if (token.Type == UsfmTokenType.Verse)
				{
					bool match = allowBridges ? state.VerseRef.AllVerses().Any(v => v.VerseNum == verseRef.VerseNum) :
						state.VerseRef.Verse == verseRef.Verse;
					if (found && !match)
						break;
					found = match && state.VerseRef.ChapterNum == verseRef.ChapterNum;
				}
				else if (!found && verseRef.VerseNum == 0 && state.VerseRef.ChapterNum == verseRef.ChapterNum &&
					state.VerseRef.VerseNum == 0)
					found = true;
				if (found)
					result.Add(token);
			}
			return found ? new VerseTokens(verseRef, result) : null;
		}

		/// <summary>
		/// The USFM of a verse (empty when it is not there)
		/// </summary>
		public string GetVerseText(VerseRef verseRef)
		{
			VerseTokens verseTokens = GetVerseTokens(verseRef, false, false);
			return verseTokens == null ? "" : UsfmToken.Join(verseTokens.Tokens, false).Trim();
		}

		/// <summary>
		/// The USFM of a verse; empty when the text can not be read
		/// </summary>
		public string GetVerseTextSafe(VerseRef verseRef)
		{
			try
			{
				return GetVerseText(verseRef);
			}
			catch (System.Exception)
			{
				return "";
			}
		}

		private static int ChapterNumber(UsfmToken token)
		{
			int.TryParse(new string((token.Data ?? "").TakeWhile(char.IsDigit).ToArray()), out int number);
			return number;
		}
	}
}

using System;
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
		private readonly Dictionary<int, DateTime> bookWriteTimes = new Dictionary<int, DateTime>();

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

		/// <summary>The text of a book (read again, with its tokens, when its file was written since, by any program)</summary>
		public string GetBookUsfm(int bookNum)
		{
			lock (bookTokens)
			{
				string fileName = scrText.Settings.BookFileName(bookNum);
				DateTime written = scrText.FileManager.Exists(fileName) ? scrText.FileManager.GetLastWriteTime(fileName) : DateTime.MinValue;
				if (!bookUsfm.TryGetValue(bookNum, out string usfm) || bookWriteTimes[bookNum] != written)
				{
					bookUsfm[bookNum] = usfm = scrText.GetText(bookNum);
					bookWriteTimes[bookNum] = written;
					bookTokens.Remove(bookNum);
				}
				return usfm;
			}
		}

		/// <summary>The tokens of a book (a copy the caller may change)</summary>
		public List<UsfmToken> GetUsfmTokens(int bookNum)
		{
			List<UsfmToken> tokens;
			lock (bookTokens)
			{
				string usfm = GetBookUsfm(bookNum);
				if (!bookTokens.TryGetValue(bookNum, out tokens))
					bookTokens[bookNum] = tokens = UsfmToken.Tokenize(scrText.ScrStylesheet(bookNum), usfm);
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
			{
				// a book without chapter 1 (front matter, a glossary): its tokens before any chapter
				return verseRef.ChapterNum == 1 && includeBookIntroduction ?
					tokens.TakeWhile(t => t.Type != UsfmTokenType.Chapter).ToList() : new List<UsfmToken>();
			}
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
			return Verses(tokens, verseRef).FirstOrDefault(v => v.VerseRef.ChapterNum == verseRef.ChapterNum &&
				(allowBridges ? v.VerseRef.AllVerses().Any(r => r.VerseNum == verseRef.VerseNum) : v.VerseRef.Verse == verseRef.Verse));
		}

		/// <summary>
		/// The verses among the tokens from one reference to another
		/// </summary>
		/// <param name="tokens">the tokens</param>
		/// <param name="startRef">the first verse</param>
		/// <param name="endRef">the last verse</param>
		/// <param name="allowBridges">a bridge is taken when any of its verses is in the range (otherwise all of them must be)</param>
		public IEnumerable<VerseTokens> GetVerseTokensList(List<UsfmToken> tokens, VerseRef startRef, VerseRef endRef, bool allowBridges)
		{
			foreach (VerseTokens verse in Verses(tokens, startRef))
			{
				IEnumerable<bool> inRange = verse.VerseRef.AllVerses().Select(v =>
					v.ChapterNum * 1000 + v.VerseNum >= startRef.ChapterNum * 1000 + startRef.VerseNum &&
					v.ChapterNum * 1000 + v.VerseNum <= endRef.ChapterNum * 1000 + endRef.VerseNum);
				if (allowBridges ? inRange.Any(b => b) : inRange.All(b => b))
					yield return verse;
			}
		}

		/// <summary>
		/// The USFM of a verse with all its segments (3a, 3b ...)
		/// </summary>
		public string GetVerseTextAllSegments(VerseRef verseRef)
		{
			return string.Join(" ", Verses(GetUsfmTokens(verseRef, false, false), verseRef)
				.Where(v => v.VerseRef.ChapterNum == verseRef.ChapterNum && v.VerseRef.VerseNum == verseRef.VerseNum)
				.Select(v => UsfmToken.Join(v.Tokens, false).Trim()));
		}

		/// <summary>
		/// The USFM of the verses of the chapter of the reference (or of its book)
		/// </summary>
		/// <param name="verseRef">the chapter</param>
		/// <param name="singleChapter">only the chapter (otherwise the whole book)</param>
		/// <param name="doMapIn">the reference is in its own versification; map it into the project's</param>
		/// <param name="preserveWhitespace">keep the line breaks and spaces of the text</param>
		public IEnumerable<VerseUsfm> VerseUsfm(VerseRef verseRef, bool singleChapter = true, bool doMapIn = false,
			bool preserveWhitespace = false)
		{
			if (doMapIn && verseRef.Versification != null && verseRef.Versification != scrText.Settings.Versification)
			{
				verseRef = verseRef.Clone();
				verseRef.ChangeVersification(scrText.Settings.Versification);
			}
			string usfm = scrText.GetText(verseRef, singleChapter);
			List<UsfmToken> tokens = UsfmToken.Tokenize(scrText.ScrStylesheet(verseRef.BookNum), usfm, preserveWhitespace);
			return Verses(tokens, singleChapter ? verseRef : new VerseRef(verseRef.BookNum, 1, 0, verseRef.Versification))
				.Select(v => new VerseUsfm(v.VerseRef, UsfmToken.Join(v.Tokens, true)));
		}

		/// <summary>
		/// The verses of the book after the reference, in order
		/// </summary>
		public IEnumerable<VerseUsfm> VerseUsfmAfter(VerseRef verseRef)
		{
			return BookVerses(verseRef).Where(v => v.VerseRef.VerseNum > 0 && Position(v.VerseRef, true) > Position(verseRef, true));
		}

		/// <summary>
		/// The verses of the book before the reference, nearest first
		/// </summary>
		public IEnumerable<VerseUsfm> VerseUsfmBefore(VerseRef verseRef)
		{
			return BookVerses(verseRef).Where(v => v.VerseRef.VerseNum > 0 && Position(v.VerseRef, false) < Position(verseRef, false))
				.Reverse();
		}

		/// <summary>
		/// The USFM of a verse, or null when the text has no such verse
		/// </summary>
		/// <param name="verseRef">the verse</param>
		/// <param name="valid">the verse must stand as given (otherwise a bridge or segment holding it is taken)</param>
		public VerseUsfm GetVerseUsfm(VerseRef verseRef, bool valid = true)
		{
			VerseTokens verse = GetVerseTokens(GetUsfmTokens(verseRef, false, false), verseRef, !valid);
			return verse == null ? null : new VerseUsfm(verse.VerseRef, UsfmToken.Join(verse.Tokens, true));
		}

		/// <summary>
		/// The USFM of a verse on one line (empty when it is not there)
		/// </summary>
		/// <param name="verseRef">the verse</param>
		/// <param name="includeFigures">keep the figures (\fig ...\fig*) of the verse</param>
		/// <param name="quoteAttributes">write each attribute as name="value" (otherwise a lone default attribute is
		/// written as its value alone: \w word|lemma\w*)</param>
		public string GetVerseUsfmText(VerseRef verseRef, bool includeFigures = true, bool quoteAttributes = true)
		{
			VerseTokens verseTokens = GetVerseTokens(verseRef, false, false);
			if (verseTokens == null)
				return "";
			ScrStylesheet scrStylesheet = scrText.ScrStylesheet(verseRef.BookNum);
			var tokens = new List<UsfmToken>();
			bool inFigure = false;
			foreach (UsfmToken token in verseTokens.Tokens)
			{
				if (!includeFigures && (inFigure || token.Marker == "fig"))
				{
					inFigure = token.Type != UsfmTokenType.End || token.Marker != "fig*";
					continue;
				}
				if (!quoteAttributes && token.Type == UsfmTokenType.Attribute && token.Attributes?.Length == 1 &&
					token.Attributes[0].Name.InternalValue == scrStylesheet.GetTag(token.Marker).DefaultAttribute)
				{
					tokens.Add(new UsfmToken(UsfmTokenType.Attribute, token.Marker, token.Attributes[0].Value));
					continue;
				}
				tokens.Add(token);
			}
			return UsfmToken.Join(tokens, false).Trim();
		}

		/// <summary>
		/// The plain text of each verse of a book or chapter
		/// </summary>
		/// <param name="bookNum">the book</param>
		/// <param name="chapterNum">the chapter (0: all)</param>
		/// <param name="verseTextOnly">only verse text (no headings, notes or other text)</param>
		public IEnumerable<VerseText> VerseText(int bookNum, int chapterNum = 0, bool verseTextOnly = true)
		{
			List<UsfmToken> tokens = GetUsfmTokens(new VerseRef(bookNum, chapterNum, 0, scrText.Settings.Versification));
			var state = new UsfmParserState(scrText.ScrStylesheet(bookNum),
				new VerseRef(bookNum, chapterNum > 0 ? chapterNum : 1, 0, scrText.Settings.Versification));
			var parser = new UsfmParser(state.ScrStylesheet, tokens, state);
			var text = new System.Text.StringBuilder();
			VerseRef current = state.VerseRef;
			while (parser.ProcessToken())
			{
				if (parser.Token.Type == UsfmTokenType.Verse || parser.Token.Type == UsfmTokenType.Chapter)
				{
					if (text.Length > 0)
						yield return new VerseText(current, text.ToString().Trim());
					text.Clear();
					current = state.VerseRef;
				}
				else if (parser.Token.Type == UsfmTokenType.Text && (verseTextOnly ? state.IsVerseText : state.IsPublishable))
					text.Append(parser.Token.Text);
				else if (parser.Token.Type == UsfmTokenType.Paragraph && text.Length > 0)
					text.Append(' '); // the line break that ends a paragraph (a line of poetry) separates its last word
			}
			if (text.Length > 0)
				yield return new VerseText(current, text.ToString().Trim());
		}

		/// <summary>
		/// The text tokens of a book or chapter
		/// </summary>
		/// <param name="bookNum">the book</param>
		/// <param name="chapterNum">the chapter (0: the whole book)</param>
		/// <param name="includeBookIntroduction">with chapter 1, include the \id line and introduction</param>
		/// <param name="includeChapterMarker">include the chapter number</param>
		/// <param name="markStudyBibleContent">mark the tokens of study bible content (sidebars, extended notes)</param>
		public List<ParatextTextToken> GetTextTokens(int bookNum, int chapterNum = 0, bool includeBookIntroduction = true,
			bool includeChapterMarker = true, bool markStudyBibleContent = false)
		{
			return GetTextTokens(new VerseRef(bookNum, chapterNum, 0, scrText.Settings.Versification), null,
				includeBookIntroduction, includeChapterMarker, markStudyBibleContent);
		}

		/// <summary>
		/// The text tokens of USFM tokens of a book or chapter
		/// </summary>
		/// <param name="verseRef">the book or chapter the tokens start at</param>
		/// <param name="tokens">the USFM tokens (null: the project's tokens of the book or chapter)</param>
		/// <param name="includeBookIntroduction">when the tokens are read here: with chapter 1, include the \id line and introduction</param>
		/// <param name="includeChapterMarker">when the tokens are read here: include the chapter number</param>
		/// <param name="markStudyBibleContent">mark the tokens of study bible content (sidebars, extended notes)</param>
		public List<ParatextTextToken> GetTextTokens(VerseRef verseRef, List<UsfmToken> tokens, bool includeBookIntroduction,
			bool includeChapterMarker, bool markStudyBibleContent = false)
		{
			if (tokens == null)
				tokens = GetUsfmTokens(verseRef, includeBookIntroduction, includeChapterMarker);
			List<ParatextTextToken> textTokens = ParatextTextToken.FromUsfmTokens(scrText.ScrStylesheet(verseRef.BookNum), tokens,
				new VerseRef(verseRef.BookNum, verseRef.ChapterNum > 0 ? verseRef.ChapterNum : 1, 0, verseRef.Versification));
			if (!markStudyBibleContent)
				textTokens.ForEach(t => t.IsStudyBibleContent = false);
			return textTokens;
		}

		/// <summary>
		/// The verses the text of a chapter (or book) has, as written (a bridge or segment as one reference), in order
		/// </summary>
		/// <param name="verseRef">the chapter</param>
		/// <param name="singleChapter">only the chapter (otherwise the whole book)</param>
		public List<VerseRef> GetVersesInText(VerseRef verseRef, bool singleChapter)
		{
			VerseRef start = singleChapter ? verseRef : new VerseRef(verseRef.BookNum, 1, 0, verseRef.Versification);
			List<UsfmToken> tokens = GetUsfmTokens(singleChapter ? verseRef : new VerseRef(verseRef.BookNum, 0, 0, verseRef.Versification));
			return Verses(tokens, start).Where(v => v.Tokens.Count > 0 && v.Tokens[0].Type == UsfmTokenType.Verse)
				.Select(v => v.VerseRef).ToList();
		}

		private IEnumerable<VerseUsfm> BookVerses(VerseRef verseRef)
		{
			return Verses(GetUsfmTokens(verseRef.BookNum), new VerseRef(verseRef.BookNum, 1, 0, verseRef.Versification))
				.Select(v => new VerseUsfm(v.VerseRef, UsfmToken.Join(v.Tokens, true)));
		}

		/// <summary>Where a verse (its first or last verse, for a bridge) stands in its book</summary>
		private static int Position(VerseRef verseRef, bool last)
		{
			IEnumerable<VerseRef> verses = verseRef.AllVerses();
			VerseRef v = last ? verses.Last() : verses.First();
			return v.ChapterNum * 1000 + v.VerseNum;
		}

		/// <summary>
		/// The tokens split into verses (what precedes the first verse of a chapter is its verse 0)
		/// </summary>
		private IEnumerable<VerseTokens> Verses(List<UsfmToken> tokens, VerseRef verseRef)
		{
			var state = new UsfmParserState(scrText.ScrStylesheet(verseRef.BookNum),
				new VerseRef(verseRef.BookNum, verseRef.ChapterNum > 0 ? verseRef.ChapterNum : 1, 0, verseRef.Versification));
			var parser = new UsfmParser(state.ScrStylesheet, tokens, state);
			VerseTokens current = null;
			int next = 0;
			while (parser.ProcessToken())
			{
				UsfmToken token = parser.Token;
				if (current == null || token.Type == UsfmTokenType.Verse || token.Type == UsfmTokenType.Chapter &&
					state.VerseRef.ChapterNum != current.VerseRef.ChapterNum)
				{
					if (current != null)
						yield return current;
					current = new VerseTokens(state.VerseRef);
				}
				// with the tokens the parser read along with it (\va ...\va* after \v)
				current.Tokens.AddRange(tokens.GetRange(next, state.Index + 1 - next));
				next = state.Index + 1;
			}
			if (current != null)
				yield return current;
		}

		/// <summary>
		/// The USFM of a verse after its \v marker (empty when it is not there)
		/// </summary>
		public string GetVerseText(VerseRef verseRef)
		{
			VerseTokens verseTokens = GetVerseTokens(verseRef, false, false);
			return verseTokens == null ? "" :
				UsfmToken.Join(verseTokens.Tokens.SkipWhile(t => t.Type == UsfmTokenType.Verse), false).Trim();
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

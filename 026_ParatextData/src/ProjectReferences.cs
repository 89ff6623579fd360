using System.Collections.Generic;
using System.Linq;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// The verses (and verse segments) that stand in a project's books.
	/// </summary>
	public sealed class ProjectReferences
	{
		private readonly HashSet<int> verses = new HashSet<int>();
		private readonly HashSet<string> segments = new HashSet<string>();

		/// <param name="scrText">the project</param>
		/// <param name="onlyWithText">count only verses that have text</param>
		/// <param name="bookNum">the one book to read (0: every book present)</param>
		public ProjectReferences(ScrText scrText, bool onlyWithText = false, int bookNum = 0)
		{
			IEnumerable<int> books = bookNum == 0 ? scrText.Settings.BooksPresentSet.SelectedBookNumbers : new[] { bookNum };
			foreach (int book in books)
			{
				var state = new UsfmParserState(scrText.ScrStylesheet(book), new VerseRef(book, 1, 0, scrText.Settings.Versification));
				var parser = new UsfmParser(state.ScrStylesheet, scrText.Parser.GetUsfmTokens(book), state);
				while (parser.ProcessToken())
				{
					if ((parser.Token.Type == UsfmTokenType.Verse && !onlyWithText) ||
						(parser.Token.Type == UsfmTokenType.Text && state.IsVerseText && state.VerseRef.VerseNum > 0 &&
							!string.IsNullOrWhiteSpace(parser.Token.Text)))
						Add(state.VerseRef);
				}
			}
		}

		private void Add(VerseRef verseRef)
		{
			foreach (VerseRef verse in verseRef.AllVerses(true))
			{
				verses.Add(verse.BBBCCCVVV);
				segments.Add(verse.BBBCCCVVVS);
			}
		}

		/// <summary>Whether the verse (with its segment, if it has one) is in the project</summary>
		public bool VerseExists(VerseRef verseRef) => segments.Contains(verseRef.BBBCCCVVVS);

		/// <summary>Whether the verse (book * 1000000 + chapter * 1000 + verse) is in the project</summary>
		public bool VerseExists(int bbbcccvvv) => verses.Contains(bbbcccvvv);

		/// <summary>Whether any verse of the range is in the project (a range to chapter 0: to the end of that book)</summary>
		public bool VerseExistsInRange(VerseRange range)
		{
			int first = range.Start.BBBCCCVVV;
			int last = range.End.ChapterNum == 0 ? range.End.BookNum * 1000000 + 999999 : range.End.BBBCCCVVV;
			return verses.Any(v => v >= first && v <= last);
		}
	}
}

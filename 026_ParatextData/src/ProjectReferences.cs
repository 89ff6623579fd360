using System.Collections.Generic;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// The verses (BBBCCCVVV numbers) a project holds: every verse of its books, or only the verses with text.
	/// </summary>
	public class ProjectReferences
	{
		private readonly HashSet<int> verses = new HashSet<int>();

		/// <param name="scrText">the project</param>
		/// <param name="translatedOnly">only verses that hold text (not empty verse markers)</param>
		/// <param name="bookNum">one book, or 0 for all books present</param>
		public ProjectReferences(ScrText scrText, bool translatedOnly, int bookNum)
		{
			IEnumerable<int> books = bookNum != 0 ? new[] { bookNum } : scrText.Settings.BooksPresentSet.SelectedBookNumbers;
			foreach (int book in books)
			{
				int chapter = 1;
				VerseRef? verse = null;
				foreach (UsfmToken token in scrText.Parser.GetUsfmTokens(book))
				{
					if (token.Type == UsfmTokenType.Chapter)
					{
						int.TryParse(token.Data, out chapter);
						verse = null;
					}
					else if (token.Type == UsfmTokenType.Verse)
					{
						verse = new VerseRef(Canon.BookNumberToId(book), chapter.ToString(), token.Data, scrText.Settings.Versification);
						if (!translatedOnly)
							Add(verse.Value);
					}
					else if (translatedOnly && verse != null && token.Type == UsfmTokenType.Text && !string.IsNullOrWhiteSpace(token.Text))
						Add(verse.Value);
				}
			}
		}

		private void Add(VerseRef vref)
		{
			foreach (VerseRef v in vref.AllVerses())
				verses.Add(v.BBBCCCVVV);
		}

		/// <summary>True if the project holds the verse (a BBBCCCVVV number)</summary>
		public bool VerseExists(int bbbcccvvv) => verses.Contains(bbbcccvvv);
	}
}

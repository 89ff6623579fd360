using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Paratext.Data.Find;
using SIL.Scripture;

namespace Paratext.Data.Words
{
	/// <summary>
	/// The words of a project's books with their occurrences, found once per book and found again when the book's
	/// text changes. Words are the runs of word-forming characters (by the project's character categorizer) in
	/// the printed text in the project's language.
	/// </summary>
	public class WordOccurrencesCache
	{
		private static readonly ConditionalWeakTable<ScrText, WordOccurrencesCache> cacheForProject =
			new ConditionalWeakTable<ScrText, WordOccurrencesCache>();

		private readonly ScrText scrText;
		private readonly Dictionary<int, string> bookTexts = new Dictionary<int, string>();
		private readonly Dictionary<int, Dictionary<string, WordOccurrences>> bookOccurrences =
			new Dictionary<int, Dictionary<string, WordOccurrences>>();

		private WordOccurrencesCache(ScrText scrText)
		{
			this.scrText = scrText;
		}

		/// <summary>The cache of the given project</summary>
		public static WordOccurrencesCache Get(ScrText scrText)
		{
			return cacheForProject.GetValue(scrText, s => new WordOccurrencesCache(s));
		}

		/// <summary>
		/// The words of the given book (all books present when 0), keyed by the word in lower case
		/// </summary>
		public Dictionary<string, WordOccurrences> GetOccurrences(int bookNum = 0)
		{
			if (bookNum != 0)
				return new Dictionary<string, WordOccurrences>(GetBookOccurrences(bookNum));

			var all = new Dictionary<string, WordOccurrences>();
			foreach (int book in scrText.BooksPresentSet.SelectedBookNumbers)
			{
				foreach (WordOccurrences wordOccurrences in GetBookOccurrences(book).Values)
				{
					foreach (var occurrence in wordOccurrences.Occurrences)
						WordOccurrences.AddWordOccurrence(all, wordOccurrences.Word, occurrence.Value, occurrence.Key);
				}
			}
			return all;
		}

		private Dictionary<string, WordOccurrences> GetBookOccurrences(int bookNum)
		{
			lock (bookOccurrences)
			{
				string text = scrText.BookPresent(bookNum) ? scrText.GetText(bookNum) : "";
				if (bookTexts.TryGetValue(bookNum, out string cachedText) && cachedText == text)
					return bookOccurrences[bookNum];

				var occurrences = new Dictionary<string, WordOccurrences>();
				CharacterCategorizer categorizer = scrText.CharacterCategorizer;
				ScrStylesheet stylesheet = scrText.ScrStylesheet(bookNum);
				var parser = new UsfmParser(stylesheet, UsfmToken.Tokenize(stylesheet, text),
					new VerseRef(bookNum, 1, 0, scrText.Settings.Versification));
				while (parser.ProcessToken())
				{
					UsfmToken token = parser.Token;
					if (token.Type != UsfmTokenType.Text || !PrintedText.IsPrinted(parser.State, true) || string.IsNullOrEmpty(token.Text))
						continue;
					foreach (WordAndPunct wordAndPunct in categorizer.WordAndPuncts(token.Text, true, false))
					{
						if (wordAndPunct.Word.Length > 0)
						{
							WordOccurrences.AddWordOccurrence(occurrences, categorizer.ToLower(wordAndPunct.Word), wordAndPunct.Word,
								parser.State.VerseRef);
						}
					}
				}
				bookTexts[bookNum] = text;
				bookOccurrences[bookNum] = occurrences;
				return occurrences;
			}
		}
	}
}

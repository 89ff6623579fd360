using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Linguistics;
using Paratext.Data;
using PtxUtils;
using SIL.Scripture;

namespace CBUtilities
{
	/// <summary>
	/// The verse texts of the project an index covers, addressed by BBBCCCVVV references (book
	/// number, chapter, verse: 3 digits each), with the word ranges of each verse.
	/// </summary>
	public class TextSource
	{
		private readonly ScrText scrText;
		private readonly VerseParser verseParser;
		private readonly Dictionary<int, Dictionary<string, string>> booksRead = new Dictionary<int, Dictionary<string, string>>();
		private BookInfoSource bookInfoSource;

		public TextSource(ScrText scrText)
		{
			this.scrText = scrText;
			verseParser = new VerseParser(scrText);
		}

		public ScrText ScrText
		{
			get { return scrText; }
		}

		public ScrVers Versification
		{
			get { return scrText.Settings.Versification; }
		}

		public BookInfoSource BookInfoSource
		{
			get { return bookInfoSource ?? (bookInfoSource = new BookInfoSource(scrText)); }
		}

		public VerseRef BBBCCCVVVToVerseRef(string bbbcccvvv)
		{
			return new VerseRef(int.Parse(bbbcccvvv, CultureInfo.InvariantCulture), Versification);
		}

		/// <summary>
		/// The plain text of the verse, or null when the project has no such verse.
		/// </summary>
		public string GetVerse(string bbbcccvvv)
		{
			string text;
			return BookVerses(int.Parse(bbbcccvvv.Substring(0, 3), CultureInfo.InvariantCulture)).TryGetValue(bbbcccvvv, out text) ? text : null;
		}

		/// <summary>
		/// The hash of the verse text (that of an empty text when there is no such verse: an empty
		/// hash marks an entry never checked), kept with an entry to see later whether the verse changed.
		/// </summary>
		public string GetVerseHash(string bbbcccvvv)
		{
			return GetVerseStringHash(GetVerse(bbbcccvvv) ?? "");
		}

		public static string GetVerseStringHash(string verseText)
		{
			using (MD5 md5 = MD5.Create())
				return Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(verseText)));
		}

		/// <summary>
		/// The ranges of the words of the verse (none when there is no such verse).
		/// </summary>
		public CharacterRange[] GetWordRanges(string bbbcccvvv)
		{
			string verse = GetVerse(bbbcccvvv);
			if (verse == null)
				return new CharacterRange[0];
			return verseParser.ParseWords(verse).Select(r => new CharacterRange(r.Index, r.Length)).ToArray();
		}

		/// <summary>
		/// Whether the range starts at the start of a word and ends at the end of a word.
		/// </summary>
		public bool IsRangeWordBoundary(string bbbcccvvv, int start, int length)
		{
			CharacterRange[] words = GetWordRanges(bbbcccvvv);
			return words.Any(w => w.First == start) && words.Any(w => w.First + w.Length == start + length);
		}

		/// <summary>
		/// The form under which a selection of a verse is compared with topics: its words in lower
		/// case, separated by single spaces.
		/// </summary>
		public string GetGeneralizedForm(string bbbcccvvv, int start, int length)
		{
			string verse = GetVerse(bbbcccvvv) ?? "";
			return GetGeneralizedForm(verse, verseParser.ParseWords(verse), start, length);
		}

		public static string GetGeneralizedForm(CatalogSet catalogSet, Verse verse, int start, int length)
		{
			return GetGeneralizedForm(verse.Text, verse.WordRanges, start, length);
		}

		private static string GetGeneralizedForm(string verse, StringRange[] wordRanges, int start, int length)
		{
			var words = wordRanges.Where(w => w.Index < start + length && w.Index + w.Length > start)
				.Select(w => verse.Substring(w.Index, w.Length).ToLower(Data.IndexData.CultureInfo));
			return string.Join(" ", words);
		}

		/// <summary>
		/// The references of the verses of the given books that contain the text (ignoring case).
		/// </summary>
		public IEnumerable<string> GetVerseRefsContaining(BookSet books, string text, CultureInfo culture)
		{
			string lowerText = text.ToLower(culture);
			foreach (int bookNum in books.SelectedBookNumbers)
			{
				if (!scrText.BookPresent(bookNum))
					continue;
				foreach (var verse in BookVerses(bookNum))
				{
					if (verse.Value.ToLower(culture).Contains(lowerText))
						yield return verse.Key;
				}
			}
		}

		private Dictionary<string, string> BookVerses(int bookNum)
		{
			Dictionary<string, string> verses;
			if (booksRead.TryGetValue(bookNum, out verses))
				return verses;

			verses = new Dictionary<string, string>();
			if (scrText.BookPresent(bookNum))
			{
				foreach (VerseText verseText in scrText.Parser.VerseText(bookNum))
				{
					if (verseText.VerseRef.VerseNum == 0)
						continue;
					// Each verse of a bridge has the bridge's text, as in the glossing corpus.
					foreach (VerseRef verseRef in verseText.VerseRef.AllVerses())
					{
						string key = verseRef.BBBCCCVVV.ToString("000000000");
						string text;
						// A verse split over several paragraphs is read as one text.
						verses[key] = verses.TryGetValue(key, out text) ? text + " " + verseText.Text : verseText.Text;
					}
				}
			}
			booksRead[bookNum] = verses;
			return verses;
		}
	}
}

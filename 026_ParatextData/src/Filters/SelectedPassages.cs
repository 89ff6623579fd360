using System.Collections.Generic;
using System.Linq;
using SIL.Scripture;

namespace Paratext.Data.Filters
{
	/// <summary>
	/// The passages chosen for a job (checks, inventories, find, tasks): a set of whole books.
	/// </summary>
	public class SelectedPassages
	{
		private readonly BookSet books;

		public SelectedPassages(BookSet books)
		{
			this.books = new BookSet(books ?? BookSet.Empty);
		}

		/// <summary>Number of books with a selection</summary>
		public int Count => books.Count;

		public IEnumerable<int> BooksWithSelection => books.SelectedBookNumbers;

		public IEnumerable<string> BooksIdsWithSelection => books.SelectedBookIds;

		public bool IsSingleBook => books.Count == 1;

		/// <summary>True when some books are selected in part (only whole books are selected here)</summary>
		public bool HasPartialBooks => false;

		/// <summary>True when the passages are chosen by translation priority (here they are chosen by book)</summary>
		public bool HasTranslationPriorities => false;

		/// <summary>The selected chapters, chapter 0 standing for a whole book</summary>
		public IEnumerable<SelectedChapter> SelectedChapters => books.SelectedBookNumbers.Select(b => new SelectedChapter(b, 0));

		/// <summary>Accepts the references in the selected passages</summary>
		public SelectedPassageFilter PassageFilter => new SelectedPassageFilter(this);

		public bool IsBookSelected(int bookNum)
		{
			return books.IsSelected(bookNum);
		}

		public bool IsChapterSelected(VerseRef verseRef)
		{
			return books.IsSelected(verseRef.BookNum);
		}

		/// <summary>Short description of the selected books, e.g. "GEN-DEU, MAT"</summary>
		public string Summary(BookSet availableBooks = null)
		{
			return books.Summary(availableBooks);
		}

		/// <summary>The selection as kept in a setting (the book ids separated by spaces)</summary>
		public string AsSettingString()
		{
			return string.Join(" ", books.SelectedBookIds);
		}

		/// <summary>The selection kept in a setting; null when the setting holds none</summary>
		public static SelectedPassages FromSettingString(string setting)
		{
			if (string.IsNullOrWhiteSpace(setting))
				return null;
			var ids = setting.Split(new[] { ' ', ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries)
				.Where(id => Canon.IsBookIdValid(id)).ToList();
			return ids.Count == 0 ? null : new SelectedPassages(new BookSet(ids));
		}

		public SelectedPassages Clone()
		{
			return new SelectedPassages(books);
		}

		public override bool Equals(object obj)
		{
			return obj is SelectedPassages other && other.books.Equals(books);
		}

		public override int GetHashCode()
		{
			return books.GetHashCode();
		}
	}

	/// <summary>
	/// A chapter of a book chosen for a job; chapter 0 stands for the whole book.
	/// </summary>
	public struct SelectedChapter
	{
		public SelectedChapter(int bookNum, int chapterNum)
		{
			BookNum = bookNum;
			ChapterNum = chapterNum;
		}

		public int BookNum { get; }

		public int ChapterNum { get; }
	}

	/// <summary>
	/// Accepts the references that lie in a set of selected passages.
	/// </summary>
	public class SelectedPassageFilter
	{
		private readonly SelectedPassages passages;

		public SelectedPassageFilter(SelectedPassages passages)
		{
			this.passages = passages;
		}

		public bool Accept(VerseRef verseRef)
		{
			return passages.IsChapterSelected(verseRef);
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using Paratext.Data.ProjectProgress;
using SIL.Scripture;

namespace Paratext.Data.Filters
{
	/// <summary>
	/// The passages chosen for a job (checks, inventories, find, tasks): whole books, or some chapters of books.
	/// </summary>
	public partial class SelectedPassages
	{
		private readonly List<BookPriority> passages;

		public SelectedPassages(BookSet books)
			: this((books ?? BookSet.Empty).SelectedBookNumbers.Select(b => new BookPriority(b)))
		{
		}

		public SelectedPassages(BookPriority passage)
			: this(new[] { passage })
		{
		}

		public SelectedPassages(IEnumerable<BookPriority> passages)
		{
			this.passages = passages.ToList();
		}

		/// <summary>Number of books with a selection</summary>
		public int Count => BooksWithSelection.Count();

		public IEnumerable<int> BooksWithSelection => passages.Select(p => p.BookNum).Distinct().OrderBy(b => b);

		public IEnumerable<string> BooksIdsWithSelection => BooksWithSelection.Select(b => Canon.BookNumberToId(b));

		public bool IsSingleBook => Count == 1;

		/// <summary>The passages as chosen</summary>
		public IEnumerable<BookPriority> AllPassages => passages;

		/// <summary>One passage per book, holding all the chapters chosen of it</summary>
		public IEnumerable<BookPriority> CombinedPassages => passages.GroupBy(p => p.BookNum).OrderBy(g => g.Key).Select(g =>
			g.Any(p => p.IsWholeBook) ? new BookPriority(g.Key) : new BookPriority(g.Key, string.Join(",", g.Select(p => p.SelectedChapters))));

		/// <summary>True when some books are chosen in part</summary>
		public bool HasPartialBooks => CombinedPassages.Any(p => !p.IsWholeBook);

		/// <summary>True when the passages are chosen by translation priority</summary>
		public bool HasTranslationPriorities => PriorityIds != null;

		/// <summary>The selected chapters, chapter 0 standing for a whole book</summary>
		public IEnumerable<SelectedChapter> SelectedChapters => CombinedPassages.SelectMany(p => p.IsWholeBook
			? new[] { new SelectedChapter(p.BookNum, 0) }
			: ChapterAssignment.ParseChapters(p.SelectedChapters).Distinct().OrderBy(c => c).Select(c => new SelectedChapter(p.BookNum, c)));

		/// <summary>Accepts the references in the selected passages</summary>
		public SelectedPassageFilter PassageFilter => new SelectedPassageFilter(this);

		public bool IsBookSelected(int bookNum)
		{
			return passages.Any(p => p.BookNum == bookNum);
		}

		public bool IsChapterSelected(VerseRef verseRef)
		{
			return passages.Any(p => p.BookNum == verseRef.BookNum &&
				(p.IsWholeBook || ChapterAssignment.ParseChapters(p.SelectedChapters).Contains(verseRef.ChapterNum)));
		}

		/// <summary>Short description of the selection, e.g. "GEN-DEU, MAT" or "GEN 1-3, EXO"</summary>
		public string Summary(BookSet availableBooks = null)
		{
			return HasPartialBooks ? string.Join(", ", CombinedPassages) : ((BookSet)this).Summary(availableBooks);
		}

		/// <summary>The selection as kept in a setting: the passages separated by ';', e.g. "GEN;EXO 1-3"</summary>
		public string AsSettingString()
		{
			return string.Join(";", CombinedPassages);
		}

		/// <summary>The selection kept in a setting; null when the setting holds none</summary>
		public static SelectedPassages FromSettingString(string setting)
		{
			var passages = new List<BookPriority>();
			foreach (string part in (setting ?? "").Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				string[] bookAndChapters = part.Trim().Split(new[] { ' ' }, 2);
				if (Canon.IsBookIdValid(bookAndChapters[0]))
					passages.Add(new BookPriority(Canon.BookIdToNumber(bookAndChapters[0]), bookAndChapters.Length > 1 ? bookAndChapters[1].Trim() : null));
			}
			return passages.Count == 0 ? null : new SelectedPassages(passages);
		}

		/// <summary>The books with a selection</summary>
		public static implicit operator BookSet(SelectedPassages passages)
		{
			return passages == null ? null : new BookSet(passages.BooksWithSelection);
		}

		public SelectedPassages Clone()
		{
			return new SelectedPassages(passages);
		}

		public override bool Equals(object obj)
		{
			return obj is SelectedPassages other && other.AsSettingString() == AsSettingString();
		}

		public override int GetHashCode()
		{
			return AsSettingString().GetHashCode();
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

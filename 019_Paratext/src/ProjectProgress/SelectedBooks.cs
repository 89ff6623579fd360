using System.Collections.Generic;
using System.Linq;
using Paratext.Data.ProjectProgress;
using SIL.Scripture;

namespace Paratext.ProjectProgress
{
	/// <summary>How a progress view gives its passages: plain books, whole books, or by chapter and verse.</summary>
	public enum PassageType
	{
		Simple,
		Book,
		ChapterVerse,
		books,
		subset,
		Custom,
		DefaultSelector,
		SingleBook,
		SinglePriority,
		MyTasksForPriority,
		CustomFilter_NoBooks,
		CustomFilter_ForcedToBooks
	}

	/// <summary>
	/// The books a progress view shows: a set of books, or the books (and chapters) of a translation priority.
	/// </summary>
	public class SelectedBooks
	{
		private readonly BookSet books;

		public SelectedBooks(BookSet books, PassageType passageType = PassageType.Simple)
		{
			this.books = books ?? BookSet.Empty;
			PassageType = passageType;
			PriorityList = new List<TranslationPriority>();
		}

		/// <summary>One whole book.</summary>
		public SelectedBooks(int bookNum) : this(new BookSet(bookNum), PassageType.SingleBook)
		{
		}

		public SelectedBooks(TranslationPriority priority, PassageType passageType)
		{
			PassageType = passageType;
			PriorityList = new List<TranslationPriority> { priority };
			books = new BookSet(priority.BookPriorities.Select(bp => bp.BookNum));
		}

		public PassageType PassageType { get; }

		/// <summary>The translation priorities chosen (empty when books are chosen).</summary>
		public List<TranslationPriority> PriorityList { get; }

		public bool UsesTranslationPriority => PriorityList.Count > 0;

		/// <summary>The books shown (those of the priorities when chosen by priority).</summary>
		public BookSet GetViewedBooks()
		{
			return new BookSet(books);
		}

		public IEnumerable<int> SelectedBookNumbers => books.SelectedBookNumbers;

		public int FirstSelectedBookNum => books.FirstSelectedBookNum;

		/// <summary>
		/// The chapters of each book chosen by priority; null when whole books are chosen.
		/// </summary>
		public Dictionary<int, List<int>> GetChaptersForBook(ScrVers versification)
		{
			if (!UsesTranslationPriority)
				return null;
			var chapters = new Dictionary<int, List<int>>();
			foreach (var portion in PriorityList.SelectMany(p => p.BookPriorities))
			{
				if (!chapters.TryGetValue(portion.BookNum, out var list))
					chapters[portion.BookNum] = list = new List<int>();
				list.AddRange(portion.GetChapterList(versification.GetLastChapter(portion.BookNum)).Except(list));
				list.Sort();
			}
			return chapters;
		}

		public override bool Equals(object obj)
		{
			return obj is SelectedBooks other && other.PassageType == PassageType && other.books.Equals(books) &&
				other.PriorityList.Select(p => p.Id).SequenceEqual(PriorityList.Select(p => p.Id));
		}

		public override int GetHashCode()
		{
			return books.GetHashCode();
		}
	}
}

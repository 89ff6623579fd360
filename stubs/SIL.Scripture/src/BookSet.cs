// Stand-in for the outside scripture-reference library: a set of books of the canon.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SIL.Scripture
{
	/// <summary>
	/// A set of books, by book number. As text (Books, ToString) it is one '0' or '1' per book of the canon,
	/// book 1 first.
	/// </summary>
	public class BookSet : IEquatable<BookSet>
	{
		private readonly bool[] selected = new bool[Canon.LastBook + 1];

		public BookSet()
		{
		}

		public BookSet(int bookNum)
		{
			Add(bookNum);
		}

		/// <summary>The books from firstBook to lastBook, both included</summary>
		public BookSet(int firstBook, int lastBook)
		{
			for (int book = firstBook; book <= lastBook; book++)
				Add(book);
		}

		public BookSet(BookSet other)
		{
			if (other != null)
				Array.Copy(other.selected, selected, selected.Length);
		}

		public BookSet(IEnumerable<int> bookNums)
		{
			foreach (int book in bookNums ?? Enumerable.Empty<int>())
				Add(book);
		}

		/// <summary>The books of a string of '0'/'1' flags (as Books gives), or of book ids separated by spaces or commas</summary>
		public BookSet(string books)
		{
			Books = books;
		}

		public BookSet(IEnumerable<string> bookIds)
		{
			foreach (string id in bookIds ?? Enumerable.Empty<string>())
				Add(id);
		}

		public static BookSet Empty => new BookSet();

		public static BookSet AllBooks => new BookSet(1, Canon.LastBook);

		/// <summary>The set as one '0' or '1' per book, book 1 first</summary>
		public string Books
		{
			get
			{
				var text = new StringBuilder(Canon.LastBook);
				for (int book = 1; book <= Canon.LastBook; book++)
					text.Append(selected[book] ? '1' : '0');
				return text.ToString();
			}
			set
			{
				Array.Clear(selected, 0, selected.Length);
				if (string.IsNullOrEmpty(value))
					return;
				if (value.All(c => c == '0' || c == '1'))
				{
					for (int i = 0; i < value.Length && i < Canon.LastBook; i++)
						selected[i + 1] = value[i] == '1';
				}
				else
				{
					foreach (string id in value.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
						Add(id);
				}
			}
		}

		public int Count => selected.Count(s => s);

		public bool IsEmpty => Count == 0;

		public IEnumerable<int> SelectedBookNumbers
		{
			get
			{
				for (int book = 1; book <= Canon.LastBook; book++)
				{
					if (selected[book])
						yield return book;
				}
			}
		}

		public IEnumerable<string> SelectedBookIds => SelectedBookNumbers.Select(b => Canon.BookNumberToId(b));

		/// <summary>Number of the first book in the set (0 if empty)</summary>
		public int FirstSelectedBookNum => SelectedBookNumbers.FirstOrDefault();

		/// <summary>Number of the last book in the set (0 if empty)</summary>
		public int LastSelectedBookNum => SelectedBookNumbers.LastOrDefault();

		public bool IsSelected(int bookNum)
		{
			return bookNum >= 1 && bookNum <= Canon.LastBook && selected[bookNum];
		}

		public void Add(int bookNum)
		{
			if (bookNum < 1 || bookNum > Canon.LastBook)
				throw new ArgumentOutOfRangeException(nameof(bookNum));
			selected[bookNum] = true;
		}

		/// <summary>Adds a book by id; an unknown id is skipped</summary>
		public void Add(string bookId)
		{
			int bookNum = Canon.BookIdToNumber(bookId);
			if (bookNum != 0)
				selected[bookNum] = true;
		}

		/// <summary>Adds every book of the other set</summary>
		public void Add(BookSet other)
		{
			foreach (int bookNum in other?.SelectedBookNumbers ?? Enumerable.Empty<int>())
				selected[bookNum] = true;
		}

		/// <summary>Adds books by id; unknown ids are skipped</summary>
		public void Add(IEnumerable<string> bookIds)
		{
			foreach (string id in bookIds ?? Enumerable.Empty<string>())
				Add(id);
		}

		public void Remove(int bookNum)
		{
			if (bookNum >= 1 && bookNum <= Canon.LastBook)
				selected[bookNum] = false;
		}

		/// <summary>Removes every book of the other set</summary>
		public void Remove(BookSet other)
		{
			foreach (int bookNum in other?.SelectedBookNumbers.ToList() ?? new List<int>())
				selected[bookNum] = false;
		}

		/// <summary>The books that are in both sets</summary>
		public BookSet Intersect(BookSet other)
		{
			return new BookSet(SelectedBookNumbers.Where(other.IsSelected));
		}

		/// <summary>The first selected book after the given one, or the given one when there is none</summary>
		public int NextSelected(int bookNum)
		{
			return SelectedBookNumbers.Where(b => b > bookNum).DefaultIfEmpty(bookNum).First();
		}

		/// <summary>The last selected book before the given one, or the given one when there is none</summary>
		public int PreviousSelected(int bookNum)
		{
			return SelectedBookNumbers.Where(b => b < bookNum).DefaultIfEmpty(bookNum).Last();
		}

		public void Clear()
		{
			Array.Clear(selected, 0, selected.Length);
		}

		/// <summary>
		/// The books as short text, runs of consecutive books joined, e.g. "GEN-DEU, MAT". Runs are taken over
		/// the books of allBooks (all books of the canon if null), so books missing from it don't break a run.
		/// </summary>
		public string Summary(BookSet allBooks = null)
		{
			List<int> order = (allBooks ?? AllBooks).SelectedBookNumbers.ToList();
			var parts = new List<string>();
			int runStart = -1;
			int runEnd = -1;
			foreach (int book in order)
			{
				if (selected[book])
				{
					if (runStart < 0)
						runStart = book;
					runEnd = book;
					continue;
				}
				AddRun(parts, runStart, runEnd);
				runStart = -1;
			}
			AddRun(parts, runStart, runEnd);
			// Books that allBooks lacks are listed one by one after the runs.
			parts.AddRange(SelectedBookNumbers.Where(b => !order.Contains(b)).Select(b => Canon.BookNumberToId(b)));
			return string.Join(", ", parts);
		}

		private static void AddRun(List<string> parts, int runStart, int runEnd)
		{
			if (runStart < 0)
				return;
			parts.Add(runStart == runEnd ? Canon.BookNumberToId(runStart) :
				Canon.BookNumberToId(runStart) + "-" + Canon.BookNumberToId(runEnd));
		}

		public bool Equals(BookSet other)
		{
			return other != null && selected.SequenceEqual(other.selected);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as BookSet);
		}

		public override int GetHashCode()
		{
			return Books.GetHashCode();
		}

		public override string ToString()
		{
			return Books;
		}
	}
}

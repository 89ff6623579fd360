using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Data.ProjectProgress
{
	/// <summary>A named group of books (or chapters of books) to translate in order; a group of one book without a
	/// name stands for that book alone.</summary>
	public class TranslationPriority
	{
		public TranslationPriority(string id = null)
		{
			Id = string.IsNullOrEmpty(id) ? Guid.NewGuid().ToString("N") : id;
		}

		public string Id { get; }
		/// <summary>Names by language id.</summary>
		public SerializableStringDictionary Names { get; set; } = new SerializableStringDictionary();
		public SerializableStringDictionary Descriptions { get; set; } = new SerializableStringDictionary();
		public List<BookPriority> BookPriorities { get; } = new List<BookPriority>();

		/// <summary>True for a group of one book that has no name of its own.</summary>
		public bool IsSingleBookGroup => Names.Count == 0 && BookPriorities.Count == 1;

		/// <summary>The name in the best language; for a single book group the book.</summary>
		public string DisplayName => IsSingleBookGroup ? BookPriorities[0].ToString() : ProjectProgressUtils.GetBestString(Names);

		public override string ToString()
		{
			return DisplayName;
		}
	}

	/// <summary>Where a project's priorities were copied from.</summary>
	public class TranslationPrioritiesList
	{
		public string SourceId { get; set; }
		public string SourceVersion { get; set; }
	}

	/// <summary>
	/// The order in which a project's books are to be translated: kept in the project's "TranslationPriorities.xml",
	/// written when an update (see UpdateLock) ends or on Save.
	/// </summary>
	public class TranslationPriorities
	{
		public const string FileName = "TranslationPriorities.xml";
		private readonly ScrText scrText;
		private int updateDepth;

		private TranslationPriorities(ScrText scrText)
		{
			this.scrText = scrText;
			Load();
		}

		/// <summary>The priorities of the project (none when it has none).</summary>
		public static TranslationPriorities Get(ScrText scrText)
		{
			return new TranslationPriorities(scrText);
		}

		public TranslationPrioritiesList PrioritiesList { get; private set; }

		/// <summary>The priority groups in order.</summary>
		public List<TranslationPriority> AllPriorities { get; } = new List<TranslationPriority>();

		/// <summary>The priorities the user has defined (in order).</summary>
		public IEnumerable<TranslationPriority> DefinedPriorities => AllPriorities;

		/// <summary>Books of the project's plan (of the project when it has no plan) that are in no priority.</summary>
		public TranslationPriority UnprioritizedBooks
		{
			get
			{
				BookSet books = scrText.Progress.PlannedBooks;
				if (books.Count == 0)
					books = scrText.Settings.BooksPresentSet;
				var prioritized = new HashSet<int>(AllPriorities.SelectMany(p => p.BookPriorities).Where(b => b.IsWholeBook).Select(b => b.BookNum));
				var result = new TranslationPriority();
				result.BookPriorities.AddRange(books.SelectedBookNumbers.Where(b => !prioritized.Contains(b)).Select(b => new BookPriority(b)));
				return result;
			}
		}

		/// <summary>Starts a change; the priorities are written when the returned object is disposed (the outermost of
		/// nested updates).</summary>
		public IDisposable UpdateLock()
		{
			WriteLock writeLock = updateDepth == 0
				? WriteLockManager.Default.ObtainLock(WriteScope.ProjectFile(scrText, FileName), "Priorities", null, false) : null;
			updateDepth++;
			return new Update(this, writeLock);
		}

		/// <summary>Gives the book of the group the chapters chosen (all of them: the whole book; none: the book leaves
		/// the group, and an emptied group goes).</summary>
		public void UpdateChaptersForBook(int groupIndex, int bookIndex, BookPriority book, List<int> chapters)
		{
			using (UpdateLock())
			{
				TranslationPriority group = AllPriorities[groupIndex];
				if (chapters == null || chapters.Count == 0)
				{
					group.BookPriorities.RemoveAt(bookIndex);
					if (group.BookPriorities.Count == 0)
						AllPriorities.RemoveAt(groupIndex);
					return;
				}
				bool whole = chapters.Distinct().Count() >= scrText.Settings.Versification.GetLastChapter(book.BookNum);
				group.BookPriorities[bookIndex] = new BookPriority(book.BookNum, whole ? "" : ChapterAssignment.FormatChapters(chapters));
			}
		}

		/// <summary>Moves a book of one group to the end of another; an emptied group goes.</summary>
		public void MoveBookPriority(int srcGroupIndex, int destGroupIndex, int bookIndex)
		{
			using (UpdateLock())
			{
				TranslationPriority source = AllPriorities[srcGroupIndex];
				AllPriorities[destGroupIndex].BookPriorities.Add(source.BookPriorities[bookIndex]);
				source.BookPriorities.RemoveAt(bookIndex);
				if (source.BookPriorities.Count == 0)
					AllPriorities.RemoveAt(srcGroupIndex);
			}
		}

		/// <summary>Merges count single book groups from groupIndex into the group before them (direction &lt; 0; the
		/// books go at its end) or after them (at its start); the single groups go.</summary>
		/// <returns>indexes of the moved books in the group they joined</returns>
		public List<int> MoveSingleGroupsIntoGroup(int groupIndex, int count, int direction)
		{
			using (UpdateLock())
			{
				TranslationPriority dest = AllPriorities[direction < 0 ? groupIndex - 1 : groupIndex + count];
				List<BookPriority> books = AllPriorities.Skip(groupIndex).Take(count).Select(g => g.BookPriorities[0]).ToList();
				int insertAt = direction < 0 ? dest.BookPriorities.Count : 0;
				dest.BookPriorities.InsertRange(insertAt, books);
				AllPriorities.RemoveRange(groupIndex, count);
				return Enumerable.Range(insertAt, books.Count).ToList();
			}
		}

		/// <summary>Takes nbrBooks books from bookIndex out of the group into single book groups of their own, before
		/// the group (direction &lt; 0) or after it; an emptied group goes.</summary>
		/// <returns>indexes of the new groups</returns>
		public List<int> CreateSingleBookGroups(int srcGroupIndex, int bookIndex, int nbrBooks, int direction)
		{
			using (UpdateLock())
			{
				TranslationPriority group = AllPriorities[srcGroupIndex];
				List<BookPriority> books = group.BookPriorities.GetRange(bookIndex, nbrBooks);
				group.BookPriorities.RemoveRange(bookIndex, nbrBooks);
				int insertAt = direction < 0 ? srcGroupIndex : srcGroupIndex + 1;
				if (group.BookPriorities.Count == 0)
				{
					AllPriorities.RemoveAt(srcGroupIndex);
					insertAt = srcGroupIndex;
				}
				AllPriorities.InsertRange(insertAt, books.Select(b =>
				{
					var single = new TranslationPriority();
					single.BookPriorities.Add(b);
					return single;
				}));
				return Enumerable.Range(insertAt, books.Count).ToList();
			}
		}

		/// <summary>Writes the priorities to the project.</summary>
		public void Save()
		{
			var root = new XElement("TranslationPriorities",
				PrioritiesList.SourceId == null ? null : new XAttribute("SourceId", PrioritiesList.SourceId),
				PrioritiesList.SourceVersion == null ? null : new XAttribute("SourceVersion", PrioritiesList.SourceVersion),
				AllPriorities.Select(p => new XElement("Priority", new XAttribute("Id", p.Id),
					p.Names.Select(n => new XElement("Name", new XAttribute("lang", n.Key), n.Value)),
					p.Descriptions.Select(d => new XElement("Description", new XAttribute("lang", d.Key), d.Value)),
					p.BookPriorities.Select(b => new XElement("Book", new XAttribute("Id", b.BookId),
						b.IsWholeBook ? null : new XAttribute("Chapters", b.SelectedChapters))))));
			root.Save(Path.Combine(scrText.Directory, FileName));
		}

		/// <summary>Throws away changes not yet written (reads the file again).</summary>
		public void CancelChanges()
		{
			Load();
		}

		private void Load()
		{
			AllPriorities.Clear();
			PrioritiesList = new TranslationPrioritiesList();
			if (!scrText.FileManager.Exists(FileName))
				return;
			XElement root = XElement.Load(Path.Combine(scrText.Directory, FileName));
			PrioritiesList.SourceId = (string)root.Attribute("SourceId");
			PrioritiesList.SourceVersion = (string)root.Attribute("SourceVersion");
			foreach (XElement elem in root.Elements("Priority"))
			{
				var priority = new TranslationPriority((string)elem.Attribute("Id"));
				foreach (XElement name in elem.Elements("Name"))
					priority.Names[(string)name.Attribute("lang") ?? "en"] = name.Value;
				foreach (XElement description in elem.Elements("Description"))
					priority.Descriptions[(string)description.Attribute("lang") ?? "en"] = description.Value;
				priority.BookPriorities.AddRange(elem.Elements("Book").Select(b =>
					new BookPriority(Canon.BookIdToNumber((string)b.Attribute("Id")), (string)b.Attribute("Chapters"))));
				AllPriorities.Add(priority);
			}
		}

		private sealed class Update : IDisposable
		{
			private readonly TranslationPriorities owner;
			private readonly WriteLock writeLock;
			private bool disposed;

			public Update(TranslationPriorities owner, WriteLock writeLock)
			{
				this.owner = owner;
				this.writeLock = writeLock;
			}

			public void Dispose()
			{
				if (disposed)
					return;
				disposed = true;
				if (--owner.updateDepth > 0)
					return;
				owner.Save();
				writeLock?.ReleaseAndNotify();
			}
		}
	}
}

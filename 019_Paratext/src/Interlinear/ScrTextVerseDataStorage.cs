using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.Interlinear;
using SIL.Scripture;

namespace Paratext.Interlinear
{
	/// <summary>
	/// Allows combining ScrText instances when retrieving VerseData.
	/// </summary>
	public class ScrTextVerseDataStorage : VerseDataStorage
	{
		private readonly ScrText prjText;
		private readonly string glossLanguage;

		/// <summary>
		/// Caching of the InterlinearDataFiles should be sufficient to allow the rendering process to access
		/// VerseData efficiently.
		/// </summary>
		private readonly Dictionary<string, InterlinearDataFile> idataByBook;

		/// <summary>
		/// Save() needs to be called to get disk persistence after changes are made.
		/// </summary>
		/// <param name="prjText"></param>
		/// <param name="glossLanguage"></param>
		public ScrTextVerseDataStorage(ScrText prjText, string glossLanguage)
		{
			this.prjText = prjText;
			this.glossLanguage = glossLanguage;
			this.idataByBook = new Dictionary<string, InterlinearDataFile>();
		}

		public VerseData GetVerseData(VerseRef verseRef)
		{
			InterlinearDataFile bookData = GetBookData(verseRef.Book);
			// Returns a clone, so edits reach storage only through SetVerseData.
			return bookData.GetVerseData(verseRef).Clone();
		}

		public IEnumerable<KeyValuePair<VerseRef, VerseData>> GetAllVerseData()
		{
			foreach (int canonBookNum in prjText.Settings.BooksPresentSet.SelectedBookNumbers)
			{
				string bookId = Canon.BookNumberToId(canonBookNum);
				// Books with no interlinear file for this gloss language are skipped instead of
				// being created empty.
				if (prjText.FileManager.Exists(InterlinearDataFile.GetRelativePath(glossLanguage, bookId)))
				{
					foreach (var kvp in GetBookData(bookId).GetAllVerseData())
					{
						yield return kvp;
					}
				}
			}
		}

		/// <summary>
		/// Calls to Save() are needed to enable persistence to disk.
		/// </summary>
		public void Save()
		{
			// Locks the same object as GetBookData, so no book can be added while the files are
			// being saved.
			lock (idataByBook)
			{
				foreach (InterlinearDataFile file in idataByBook.Values)
					file.Save();
			}
		}

		public void SetVerseData(VerseRef verseRef, VerseData verseData)
		{
			GetBookData(verseRef.Book).SetVerseData(verseRef, verseData);
		}

		private InterlinearDataFile GetBookData(string book)
		{
			lock (idataByBook)
			{
				InterlinearDataFile bookData;
				if (!idataByBook.TryGetValue(book, out bookData))
				{
					// The file is loaded on first use and stays cached for the life of this
					// storage.
					idataByBook[book] = bookData = InterlinearDataFile.Get(prjText, glossLanguage, book);
				}

				return bookData;
			}
		}
	}
}

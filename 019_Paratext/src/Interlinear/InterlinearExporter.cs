using System.Linq;
using System.Text.RegularExpressions;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Interlinear
{
	/// <summary>
	/// Outputs the glossed text of a verse, chapter, book or every book of the interlinearized project into the
	/// output project: the glossed USFM replaces the same verse, chapter or book there.
	/// </summary>
	public class InterlinearExporter
	{
		private readonly ScrText prjText;
		private readonly ScrText exportText;
		private readonly ExportableUsfmCreator creator;

		public InterlinearExporter(ScrText prjText, ScrText exportText, ExportableUsfmCreator creator)
		{
			this.prjText = prjText;
			this.exportText = exportText;
			this.creator = creator;
		}

		/// <summary>Outputs one verse; false when the output project can't be written</summary>
		public bool ExportVerse(VerseRef verseRef)
		{
			if (!exportText.Writable(verseRef.BookNum, verseRef.ChapterNum))
				return false;
			string glossedChapter = GlossedChapter(verseRef);
			string exportChapter = exportText.GetText(verseRef, true);
			Match glossedVerse = FindVerse(glossedChapter, verseRef.VerseNum);
			Match exportVerse = FindVerse(exportChapter, verseRef.VerseNum);
			// Where the output project lacks the verse, the whole glossed chapter is output
			string text = glossedVerse.Success && exportVerse.Success
				? exportChapter.Substring(0, exportVerse.Index) + glossedVerse.Value + exportChapter.Substring(exportVerse.Index + exportVerse.Length)
				: glossedChapter;
			exportText.PutText(verseRef.BookNum, verseRef.ChapterNum, false, text, null);
			return true;
		}

		/// <summary>Outputs the chapter of the reference; false when the output project can't be written</summary>
		public bool ExportChapter(VerseRef verseRef)
		{
			if (!exportText.Writable(verseRef.BookNum, verseRef.ChapterNum))
				return false;
			exportText.PutText(verseRef.BookNum, verseRef.ChapterNum, false, GlossedChapter(verseRef), null);
			return true;
		}

		/// <summary>Outputs the book of the reference; false when the output project can't be written</summary>
		public bool ExportBook(VerseRef verseRef)
		{
			if (!exportText.Writable(verseRef.BookNum))
				return false;
			var start = new VerseRef(verseRef.BookNum, 1, 0, prjText.Settings.Versification);
			exportText.PutText(verseRef.BookNum, 0, false, creator.ExportUsfm(start, prjText.GetText(verseRef.BookNum)), null);
			return true;
		}

		/// <summary>Outputs every book of the project; false when one of them can't be written</summary>
		public bool ExportAll()
		{
			return prjText.Settings.BooksPresentSet.SelectedBookNumbers.ToList()
				.All(bookNum => ExportBook(new VerseRef(bookNum, 1, 0, prjText.Settings.Versification)));
		}

		private string GlossedChapter(VerseRef verseRef)
		{
			var start = new VerseRef(verseRef.BookNum, verseRef.ChapterNum, 0, prjText.Settings.Versification);
			return creator.ExportUsfm(start, prjText.GetText(verseRef, true));
		}

		/// <summary>A verse's USFM: from its \v marker up to the next verse or chapter (or the end)</summary>
		private static Match FindVerse(string chapterUsfm, int verseNum)
		{
			return Regex.Match(chapterUsfm, @"\\v\s+" + verseNum + @"(?![\d\w-]).*?(?=\\v\s|\\c\s|$)", RegexOptions.Singleline);
		}
	}
}

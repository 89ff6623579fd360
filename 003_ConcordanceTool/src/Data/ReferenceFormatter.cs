using Paratext.Data;
using CBUtilities;

namespace ConcordanceTool.Data
{
	/// <summary>
	/// Class to help format verse reference strings into a format to display in the concordance and export to RTF.
	/// </summary>
	public class ReferenceFormatter
	{
		private ConcFormat concFormat;
		private TextSource textSource;

		public ReferenceFormatter(ConcFormat concFormat, TextSource textSource)
		{
			this.concFormat = concFormat;
			this.textSource = textSource;
		}

		/// <summary>
		/// Display form with the book name and no export markers.
		/// </summary>
		public string FormattedReference(string verseRef)
		{
			return FormattedReference(verseRef, false, true);
		}

		/// <summary>
		/// Creates a string containing a the chapter and verse (including book name if specified).
		/// </summary>
		/// <param name="verseRef"></param>
		/// <param name="exportFormat">creates a format designed to export (use \t metacharacters and font size)</param>
		/// <param name="includeBookName"></param>
		/// <returns></returns>
		public string FormattedReference(string verseRef, bool exportFormat, bool includeBookName)
		{
			// Expects a book code followed by a 3-digit chapter and a 3-digit verse, for example
			// chapter "003" and verse "016". Leading zeros are lost when printed.
			short chapter = short.Parse(verseRef.Substring(3, 3));
			short verse = short.Parse(verseRef.Substring(6, 3));
			string bookName = textSource.BookInfoSource.GetBookNameFromRef(verseRef, concFormat.ReferenceBookFormat);
			// In export form the separator is a literal backslash-t followed by a space, not a tab
			// character.
			string space = exportFormat == true ? @"\t " : " ";

			if (includeBookName)
			{
				// Export wraps the book, chapter and verse in \zpa-xb, \zpa-xc and \zpa-xv
				// markers.
				bookName = exportFormat ? $"\\zpa-xb {bookName}\\zpa-xb*" : bookName;
			}
			else
			{
				bookName = "";
			}

			string chapterNum = exportFormat ? "\\zpa-xc " + chapter.ToString() + "\\zpa-xc*" : chapter.ToString();
			string verseNum = exportFormat ? "\\zpa-xv " + verse.ToString() + "\\zpa-xv*" : verse.ToString();
			// Without the book name the result still starts with the separator, for example "
			// 3:16".
			return bookName + space + chapterNum + concFormat.ChapterVerseDivider + verseNum;
		}
	}
}

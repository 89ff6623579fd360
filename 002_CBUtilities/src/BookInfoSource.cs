using System.Globalization;
using System.Linq;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using SIL.Scripture;

namespace CBUtilities
{
	/// <summary>
	/// How book names are written in references of an index (the order of the choices in the
	/// format controls).
	/// </summary>
	public enum ReferenceBookFormat
	{
		/// <summary>The project's abbreviation (\toc3)</summary>
		Short,
		/// <summary>The project's short name (\toc2)</summary>
		Medium,
		/// <summary>The standard three letter book code</summary>
		StandardAbbreviation
	}

	/// <summary>
	/// The book names of a project as references of an index show them.
	/// </summary>
	public class BookInfoSource
	{
		private readonly ScrText scrText;

		public BookInfoSource(ScrText scrText)
		{
			this.scrText = scrText;
		}

		/// <summary>
		/// Whether every book of the project has its abbreviation, short and long name entered.
		/// </summary>
		public bool BooksVerified
		{
			get
			{
				return scrText.BooksPresentSet.SelectedBookNumbers.Where(Canon.IsCanonical).All(bookNum =>
					scrText.BookNames.GetName(bookNum, BookNameSource.Abbreviation).Length > 0 &&
					scrText.BookNames.GetName(bookNum, BookNameSource.ShortName).Length > 0 &&
					scrText.BookNames.GetName(bookNum, BookNameSource.LongName).Length > 0);
			}
		}

		/// <summary>
		/// The name of a book (given by its code) in the format; the book code where the project
		/// has no such name.
		/// </summary>
		public string GetBookName(string bookCode, ReferenceBookFormat format)
		{
			int bookNum = Canon.BookIdToNumber(bookCode);
			string name = "";
			if (format == ReferenceBookFormat.Short)
				name = scrText.BookNames.GetName(bookNum, BookNameSource.Abbreviation);
			else if (format == ReferenceBookFormat.Medium)
				name = scrText.BookNames.GetName(bookNum, BookNameSource.ShortName);
			return string.IsNullOrEmpty(name) ? bookCode : name;
		}

		/// <summary>
		/// The name of the book of a BBBCCCVVV reference.
		/// </summary>
		public string GetBookNameFromRef(string bbbcccvvv, ReferenceBookFormat format)
		{
			return GetBookName(Canon.BookNumberToId(int.Parse(bbbcccvvv.Substring(0, 3), CultureInfo.InvariantCulture)), format);
		}
	}
}

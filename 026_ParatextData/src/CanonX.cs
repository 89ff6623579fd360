using NetLoc;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// Book names shown in the user interface: the book id through the localizer (key "Book_" + id), so a
	/// localization can give each book its name.
	/// </summary>
	public static class CanonX
	{
		public static string BookIdToName(string id) => Localizer.Str("Book_" + id, id);

		public static string BookNumberToName(int bookNum) => BookIdToName(Canon.BookNumberToId(bookNum));

		/// <summary>The book number of a name <see cref="BookNumberToName"/> gave (0 when none)</summary>
		public static int BookNameToNumber(string name)
		{
			foreach (int bookNum in Canon.AllBookNumbers)
			{
				if (BookNumberToName(bookNum) == name)
					return bookNum;
			}
			return 0;
		}

		public static string BookNumberToLocalizedId(int bookNum) =>
			Localizer.Str("BookId_" + Canon.BookNumberToId(bookNum), Canon.BookNumberToId(bookNum));
	}
}

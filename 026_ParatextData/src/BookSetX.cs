using NetLoc;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>Book sets as the user sees them</summary>
	public static class BookSetX
	{
		/// <summary>The summary of a set holding every book of the project</summary>
		public static string AllBooksMessage => Localizer.Str("All books");

		/// <summary>The books as short text ("GEN-DEU, MAT"), or AllBooksMessage when they are all the books of allBooks</summary>
		public static string Summary(BookSet books, BookSet allBooks = null)
		{
			return allBooks != null && !books.IsEmpty && books.Equals(allBooks) ? AllBooksMessage : books.Summary(allBooks);
		}
	}
}

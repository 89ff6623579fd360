// Stand-in for the library's conversion of a verse control's reference to a VerseRef (callers: the main window's and
// the window manager's verse controls). Here the verse control holds a VerseRef already.
namespace SIL.Scripture
{
	public static class VerseRefExtensions
	{
		public static VerseRef ToVerseRef(this VerseRef verseRef) => verseRef;
	}
}

using System.Linq;

namespace Paratext.Data.Find
{
	/// <summary>
	/// Whether the text the parser is at is printed. The book element (\id) stays open on the parser's stack through
	/// the whole book, and its marker is not printed, so it is left out here (the parser state's own
	/// IsPublishable counts it).
	/// </summary>
	internal static class PrintedText
	{
		public static bool IsPrinted(UsfmParserState state, bool vernacularOnly)
		{
			ScrTextProperties notPrinted = ScrTextProperties.nonpublishable | (vernacularOnly ? ScrTextProperties.nonvernacular : 0);
			return !state.SpecialToken && !state.Stack.Any(e => e.Type != UsfmElementTypes.Book && e.Tag != null &&
				(e.Tag.TextProperties & notPrinted) != 0);
		}
	}
}

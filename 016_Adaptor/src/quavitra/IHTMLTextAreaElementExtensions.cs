
/*
 * Returns a text area's text range; for anything but the adaptor type the range is moved to the
 * document's current selection via a bookmark.
 */
namespace quavitra
{
	public static class IHTMLTextAreaElementExtensions
	{
		public static IHTMLTxtRange GetTextAreaSelectedTextRange(this IHTMLTextAreaElement textArea, IHTMLDocument2 document)
		{
			var textAreaRange = textArea.createTextRange();
			if (!(textArea is Adaptor.HTMLTextAreaElementAdaptor))
			{
				IHTMLTxtRange docRange = (IHTMLTxtRange)document.GetSelection().createRange();
				string bookmark = docRange.getBookmark();
				textAreaRange.moveToBookMark(bookmark);
			}
			return textAreaRange;
		}

	}
}

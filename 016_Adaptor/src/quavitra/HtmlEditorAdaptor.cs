using Adaptor;
using System;

namespace quavitra
{
	public static class HtmlEditorAdaptorUtils
	{
		/// <summary>
		/// True at an insertion point that is at a line end, at the end of text, or before
		/// whitespace; false with no selection point or with a range selected.
		/// </summary>
		public static bool IsIPBeforeWhiteSpace(this HtmlEditorAdaptor uiHtmlEditor)
		{
			ISelectionDetails selection = uiHtmlEditor.GetSelectionDetails();
			if (!selection.DoesSelectionOrInsertionPointExist() || selection.DoesSelectionRangeExist())
				return false;

			if (selection.IsIPBeforeNewLine())
				return true;

			var afterText = selection.GetContextAfterSelection(1, s => s, s => null);
			// Fewer than one character after the point counts as whitespace, so the end of text
			// returns true.
			if (afterText.Length == 1 && !Char.IsWhiteSpace(afterText[0]))
				return false;

			return true;
		}
	}

	/// <summary>
	/// An HTML Editor, which will not handle white-space in preformatted or pre-wrap text at all, letting it through verbatim.
	/// This is the default on a normal HtmlEditorAdaptor too now.
	/// </summary>
	public class HtmlEditorAdaptorWithoutWsPreWrap : HtmlEditorAdaptor
	{
		public HtmlEditorAdaptorWithoutWsPreWrap() : this(new FirefoxHtmlEditorOptions { WhiteSpacePreWrap = false }) { }
		/// <summary>
		/// The given options are applied over a base with WhiteSpacePreWrap off, so a caller's
		/// value for it can still override.
		/// </summary>
		public HtmlEditorAdaptorWithoutWsPreWrap(FirefoxHtmlEditorOptions firefoxOptions) : base(new HtmlEditorAdaptorOptions { FirefoxOptions = new FirefoxHtmlEditorOptions { WhiteSpacePreWrap = false }.ApplyOptions(firefoxOptions) } )
		{
		}
	}

	/// <summary>
	/// An HTML Editor, which will not handle white-space in preformatted or pre-wrap text at all, letting it through verbatim.
	/// This is the default on a normal HtmlEditorAdaptor too now.
	/// </summary>
	public class FirefoxHtmlEditorAdaptorWithoutWsPreWrap : HtmlEditorAdaptorWithoutWsPreWrap
	{
	}

	/// <summary>
	/// An HTML Editor, which will not handle white-space in preformatted or pre-wrap text at all, letting it through verbatim.
	/// This is the default on a normal HtmlEditorAdaptor too now.
	/// This one enables the Find and Print dialogues.
	/// </summary>
	public class HtmlEditorAdaptorWithoutWsPreWrapAndWithPrintAndFindDialogEnabled : HtmlEditorAdaptor
	{
		/// <summary>
		/// Enables the find and print dialogs in addition to turning pre-wrap off.
		/// </summary>
		public HtmlEditorAdaptorWithoutWsPreWrapAndWithPrintAndFindDialogEnabled() : base(new HtmlEditorAdaptorOptions { FirefoxOptions = new FirefoxHtmlEditorOptions { WhiteSpacePreWrap = false, EnableFindDialog = true, EnablePrintDialog = true } })
		{
		}
	}
}

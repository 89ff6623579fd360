/*
 * Turns a typed number into a verse marker when the user presses space after it. With no selected
 * text, it reads the USFM of the last ten characters and looks for a trailing number or range. It
 * rejects the number if its first part exceeds the chapter's last verse, if it contains "000", or
 * if that verse already exists in the text. Otherwise it types the space itself, reformats, finds
 * the number again and inserts "\v " before it.
 */
namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	using System;
	using System.Text.RegularExpressions;
	using Adaptor;
	using Data;
	using FormattedEditor;
	using quavitra;
	using SIL.Scripture;
	using static FormattedEditor.HtmlUtilities;

	public class AutoVerseNumberEditHandler : BasicEditHandler
	{
		private readonly EditHandlerContext context;

		public AutoVerseNumberEditHandler(IHtmlEditorAdaptor htmlEditor, EditHandlerContext context)
			: base(null, htmlEditor)
		{
			this.context = context;
		}

		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType != "keypress" || e.keyCode != 32)
				return 1;

			var range = GetSelection(htmlEditor.HtmlDocument2);
			if (range == null || range.text != null)
				return 1;

			range.moveStart("character", -10);
			if (range.text == null)
				return 1;
			var before = UsfmHtmlUtilitiesUI.GetUsfmAfter(
				range.GetStartPointer(),
				range.GetEndPointer(),
				context.PostProcessUsfm);

			// The lookbehind stops a match from starting inside a number, after a period, or after
			// "\v ". So "\v 5" is left alone, while "text 4-5a" yields "4-5a".
			var match = Regex.Match(before, @"(?<!(\\v |\.|\d))\d+[a-z]*([\-,]\d+[a-z]*)*$");
			if (!match.Success)
				return 1;
			var chapterMatch = Regex.Match(match.Value, @"^\d+");
			if (!chapterMatch.Success)
				return 1;
			int chapterNumber;
			if (!int.TryParse(chapterMatch.Value, out chapterNumber))
				return 1;
			// Don't create a verse number beyond the last verse of the chapter.
			var refToCheck = context.Reference.Clone();
			if (chapterNumber > refToCheck.Versification.GetLastVerse(refToCheck.BookNum, refToCheck.ChapterNum))
				return 1;
			if (match.Value.Contains("000"))
				return 1;
			refToCheck.Verse = match.Value;
			var scrState = new ScrParserState(context.ScriptureText, context.ScrStylesheet, context.BaseReference);
			var tokens = UsfmToken.Tokenize(context.ScrStylesheet, context.Usfm.ToString(), false);
			for (var i = 0; i < tokens.Count; ++i)
			{
				scrState.UpdateState(tokens, i);
				// Walking every token and comparing parser state finds whether this verse already
				// occurs anywhere in the text.
				if (scrState.VerseRef.Equals(refToCheck))
					return 1;
			}
			range = GetSelection(htmlEditor.HtmlDocument2);
			if (range == null || range.text != null)
				return 1;

			var spaceRange = range.duplicate();
			spaceRange.text = " ";
			context.ReformatNow();

			// after reformat, text range was likely replaced.  Fetch it again
			range = GetSelection(htmlEditor.HtmlDocument2);
			if (range == null || range.text != null)
				return 1;

			// Steps back over the inserted space, then widens leftwards by the match length; a
			// match "12" selects the two characters before the space.
			range.move("character", -1);
			range.moveStart("character", -match.Length);

			if (match.Value != range.text)
				return 1;

			var verseRange = range.duplicate();
			verseRange.collapse(true);
			verseRange.text = "\\v ";
			context.ReformatNow();
			// Zero is returned because the space was already typed here.
			return 0;
		}
	}
}

/*
 * Intercepts keys in the formatted Scripture editor and rewrites the USFM behind some of them.
 * Keypress handling covers Ctrl+Space, Enter and backslash. Keydown handling covers Delete and
 * Backspace over selections that contain table cells. TranslateAccelerator routes Ctrl+Z, Ctrl+Y
 * and Ctrl+C to the control's own undo, redo and copy, and lets Ctrl+P pass. Several paths end by
 * reformatting the editor after the edit.
 */
namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	using System;
	using System.Linq;
	using System.Windows.Forms;
	using Data;
	using FormattedEditor;
	using InternalShared;
	using quavitra;
	using PtxUtils;
	using PtxUtils.Progress;
	using static FormattedEditor.HtmlUtilities;
	using static InternalShared.XsltExtensions;

	internal class KeyPressEditHandler : BasicEditHandler
	{
		private readonly EditHandlerContext context;
		/// <summary>
		/// When false, Enter keypresses are swallowed without inserting anything.
		/// </summary>
		private readonly bool allowEnter;
		private readonly bool allowBackslash;
		/// <summary>
		/// Chooses between a plain line break and a break that carries a new paragraph marker; see
		/// InsertEnter.
		/// </summary>
		private readonly bool smartEnter;

		public KeyPressEditHandler(FormattedEditorControl editor, EditHandlerContext context, bool allowEnter,
			bool allowBackslash, bool smartEnter) : base(editor, editor.HtmlEditor)
		{
			this.context = context;
			this.allowEnter = allowEnter;
			this.allowBackslash = allowBackslash;
			this.smartEnter = smartEnter;
		}

		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType == "keypress")
			{
				// With neither a selection nor an insertion point, the keypress is consumed so
				// nothing is typed.
				if (!htmlEditor.GetSelectionDetails().DoesSelectionOrInsertionPointExist())
					return 0;
				if (e.keyCode == 32 && e.CtrlKey && !e.AltKey && !e.ShiftKey)
				{
					// user pressed <Ctrl + Space>
					var range = GetSelection(htmlEditor.HtmlDocument2);
					HandleCtrlSpace(range);
					return 0;
				}
				if (e.keyCode == 13)
				{
					if (!allowEnter)
						return 0;

					// Enter key
					var range = GetSelection(htmlEditor.HtmlDocument2);
					InsertEnter(range);

					return 0;
				}
				if (e.keyCode == 92 && !allowBackslash) // Backslash key
				{
					return 0;
				}
			}
			if (e.EventType == "keydown")
			{
				// When the selection includes table cells, clear the selected content ourselves
				// and reformat, rather than letting the editor remove the cells.
				if (!htmlEditor.GetSelectionDetails().DoesSelectionOrInsertionPointExist())
					return 0;
				if (e.keyCode != 46 && e.keyCode != 8) // Delete and Backspace keys
					return 1;
				var selectionHtml = htmlEditor.GetSelectionDetails().GetSelectionHtml();
				// A null selection HTML makes the comparison false rather than true, so the key
				// falls through to the editor.
				if (selectionHtml?.ToLowerInvariant().Contains("<td") != true)
					return 1;
				var range = GetSelection(htmlEditor.HtmlDocument2);
				range.text = "";
				range.collapse(true);
				range.select();
				((FormattedEditorControl)editorControl).Reformat();
				return 0;
			}
			return 1;
		}

		private void HandleCtrlSpace(IHTMLTxtRange tr)
		{
			// A null text means the range is collapsed to an insertion point.
			bool noTextSelected = tr.text == null;
			if (noTextSelected)
			{
				tr.moveEnd("character", 1);
				// Makes a single space the selected text: if the next character is not a space,
				// one is typed at the caret and selected instead.
				if (tr.text != " ")
				{
					tr.collapse(true);
					tr.text = " ";
					tr.moveStart("character", -1);
				}
				tr.select();
			}

			var stApp = new StyleApplicator(context.ScriptureText, context.ScrStylesheet);
			var selected = UsfmSelection.CreateFromTextRange(tr, context.PostProcessUsfm);
			// Puts the caret back after the space once the USFM selection has been captured.
			if (noTextSelected)
			{
				tr.collapse(false);
				tr.select();
			}
			// The full text is rebuilt from the three parts and normalized before being assigned
			// back to the context.
			var afterSel = stApp.ApplyStyle(selected, new ScrTag(""));
			var text = afterSel.Before + afterSel.Selection + afterSel.After;
			text = UsfmToken.NormalizeUsfm(context.ScrStylesheet, text, false, context.ScriptureText.RightToLeft, context.ScriptureText);
			context.Usfm = text;
		}

		public override int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType == "keydown")
			{
				// Ignore Ctrl-P and Ctrl+Shift+P. Ctrl-P is "put in place,"
				// Ctrl-Shift-P is paste special and should go straight
				// through.
				if (e.CtrlKey && !e.AltKey && e.keyCode == 80)
					return 0;

				if (e.keyCode == 90 && e.CtrlKey && !e.ShiftKey && !e.AltKey)
				{
					((FormattedEditorControl)editorControl).Undo();
					return 0;
				}

				if (e.keyCode == 89 && e.CtrlKey && !e.ShiftKey && !e.AltKey)
				{
					((FormattedEditorControl)editorControl).Redo();
					return 0;
				}

				if (e.keyCode == 67 && e.CtrlKey && !e.ShiftKey && !e.AltKey)
				{
					((FormattedEditorControl)editorControl).Copy();
					return 0;
				}

				// Ctrl-A does nothing in protected text
				if (e.keyCode == 65 && e.CtrlKey && context.ScriptureText.IsProtectedText)
					return 0;
			}
			return 1;
		}

		private void InsertEnter(IHTMLTxtRange tr)
		{
			if (!smartEnter)
			{
				tr.pasteHTML("<br/>");
				tr.collapse(true);
				tr.select();
				return;
			}

			// just pasting an enter isn't enough - need to figure out context
			// for the next paragraph (and what is currently supposed to be in the paragraph).
			var mis = new MarkerItemSource(context.ScrStylesheet, MarkerItemSource.Modes.Paragraph);
			string invisSpaceHack;
			// Inside a note the new paragraph is \fp. Otherwise \ip is used when the paragraph
			// markers offered for the current context include it, and \p in every other case.
			if (context.SelectionStyleTags.NoteStyle != null)
				invisSpaceHack = @"\fp ";
			else if (mis.GetTags(context.SelectionStyleTags.ParagraphStyle, context.SelectionStyleTags.CharacterStyles,
					context.SelectionStyleTags.NoteStyle, context.SelectionStyleTags.PreviousTags)
				.Any(scrTag => scrTag.Marker == "ip"))
				invisSpaceHack = @"\ip ";
			else
				invisSpaceHack = @"\p ";

			// The paragraph marker goes into a usfm comment after the break, followed by a
			// zero-width no-break space (U+FEFF).
			tr.pasteHTML($"<br/><!--usfm:{invisSpaceHack.EscapeComment()}-->\uFEFF");
			tr.collapse(false);
			tr.moveEnd("character", 1);
			// If the next character is a space, the caret is placed after it; otherwise it stays
			// before it.
			tr.collapse(tr.text != " ");
			tr.select();
			((FormattedEditorControl)editorControl).Reformat();
		}
	}
}

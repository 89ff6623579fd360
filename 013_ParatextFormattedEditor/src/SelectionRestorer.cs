/*
 * Saves the editor's text selection so it can be reselected after the content is replaced, and
 * restores the saved scroll position along with it. The constructor records a character offset
 * from the document start, up to 15 characters of context on each side, and the selected text.
 * Restore is called once the new content is in place. It moves to the saved offset, realigns the
 * range by matching the saved context against the text around it, keeps both ends in editable
 * markup, and then selects the range. A selStart of -1 means there is nothing to restore.
 */
using System;
using System.Diagnostics;
using quavitra;
using PtxUtils;

namespace Paratext.FormattedEditor
{
	public interface ISelectionRestorable
	{
		SelectionRestorer CreateSelectionRestorer();
	}

	public interface SelectionRestorer
	{
		/**
		 * Make a best effort to restore the selection that was saved by the selection restorer.
		 * Called after the new content of the html editor has been established.
		 */
		void Restore(Adaptor.IHtmlEditorAdaptor editor);
	}

	public class TextSelectionRestorer : SelectionRestorer
	{
		private readonly int selStart;
		private readonly string contextBefore;
		private readonly string contextAfter;
		private readonly string selection;
		private readonly ScrollPositionRestorer scrollPositionRestorer;

		public TextSelectionRestorer(Adaptor.IHtmlEditorAdaptor editor)
		{
			if (!editor.IsDocumentLoaded)
			{
				// -1 is the value Restore checks to return at once; the context strings and the
				// scroll restorer stay null here.
				this.selStart = -1;  // No selection start
				return;
			}

			using (editor.CreateJSContext())
			{
				scrollPositionRestorer = new ScrollPositionRestorer(editor);
				var tr = HtmlUtilities.GetSelection(editor.HtmlDocument2);
				if (tr == null)
				{
					this.selStart = -1;
					return;
				}

				var tr2 = tr.duplicate();
				// Moving back by -int.MaxValue stops at the document start and returns the
				// negative count moved, so negating it gives the offset: a return of -42 makes
				// selStart 42.
				this.selStart = -tr2.move("character", -int.MaxValue);

				tr2 = tr.duplicate();
				tr2.collapse(true);
				tr2.moveStart("character", -30);
				this.contextBefore = tr2.text ?? "";
				// U+FEFF is removed and CRLF becomes CR so these lengths match the text that
				// ObtainCurrent compares them against later.
				this.contextBefore = this.contextBefore.Replace("\uFEFF", "");
				this.contextBefore = this.contextBefore.Replace("\r\n", "\r");
				if (this.contextBefore.Length > 15)
				{
					// Up to 30 characters are read, but only the last 15 (nearest the selection)
					// are kept; 30 characters becomes characters 15 to 29.
					this.contextBefore = this.contextBefore.Substring(this.contextBefore.Length - 15);
				}

				tr2 = tr.duplicate();
				tr2.collapse(false);
				tr2.moveEnd("character", 30);
				this.contextAfter = tr2.text ?? "";
				this.contextAfter = this.contextAfter.Replace("\uFEFF", "");
				this.contextAfter = this.contextAfter.Replace("\r\n", "\r");
				if (this.contextAfter.Length > 15)
				{
					// Keeps the first 15 characters, the ones adjacent to the selection end.
					this.contextAfter = this.contextAfter.Substring(0, 15);
				}

				this.selection = (tr.text ?? "");
				this.selection = this.selection.Replace("\uFEFF", "");
				this.selection = this.selection.Replace("\r\n", "\r");
			}
		}

		/// <summary>
		/// The window grows forward by margin plus the after-context length and backward by margin
		/// plus the before-context length. midOffset is where tr's start falls inside current: 250
		/// characters total with 130 after gives 120. If the text is null, current stays empty.
		/// </summary>
		public void ObtainCurrent(IHTMLTxtRange tr, int margin, out int midOffset, out string current)
		{
			current = string.Empty;
			var tr2 = tr.duplicate();
			tr2.moveEnd("character", (margin + this.contextAfter.Length));
			string after = (tr2.text ?? "").Replace("\r\n", "\r");
			tr2.moveStart("character", -margin - this.contextBefore.Length);
			if (tr2.text != null)
			{
				current = tr2.text.Replace("\r\n", "\r");
			}
			midOffset = current.Length - after.Length;
		}

		public void Restore(Adaptor.IHtmlEditorAdaptor editor)
		{
			if (this.selStart == -1)
			{
				return;
			}

			var body = (IHTMLBodyElement)editor.HtmlDocument2.GetBody();
			try
			{
				IHTMLTxtRange tr = body.createTextRange();
				tr.move("character", this.selStart);

				// Try to adjust the selection to match the context.
				if (this.contextBefore != "" ||
					 this.contextAfter != "" ||
					 this.selection != "")
				{
					int midOffset;
					string current;
					// The margin of 100 plus the selection length lets the match be found even
					// when the text near the saved offset has shifted.
					ObtainCurrent(tr, 100 + this.selection.Length, out midOffset, out current);
					int adjSelStart = midOffset;
					int adjSelEnd;
					PtxUtils.StringUtils.MatchContexts(current, this.contextBefore, this.selection, this.contextAfter, null, ref adjSelStart, out adjSelEnd);
					// The range is shifted by the distance between the matched start and the saved
					// offset, then widened to the match: midOffset 120, start 123, end 128 moves 3
					// and extends 5.
					tr.move("character", adjSelStart - midOffset);
					tr.moveEnd("character", adjSelEnd - adjSelStart);
				}

				if (tr.text == null)
				{
					// If we've gone past the end of document, move back and keep the selection even if it is not in contextual text region
					var tr2 = tr.duplicate();
					tr2.moveEnd("character", 1);
					if (tr2.text == "\uFEFF")
					{
						tr.move("character", 1);
					}
				}

				IMarkupPointer startPointer = HtmlUtilities.GetStartPointer(tr);
				IMarkupPointer endPointer = HtmlUtilities.GetEndPointer(tr);
				// Both ends go through MoveToEditableRegion before the range is rebuilt from them,
				// so the selection is placed by these pointers rather than by tr.
				HtmlUtilities.MoveToEditableRegion(startPointer, 5);
				HtmlUtilities.MoveToEditableRegion(endPointer, 5);
				tr = HtmlUtilities.GetRangeFromPointers(startPointer, endPointer);
				tr.select();
				// The scroll position is restored after select, so the saved view replaces any
				// scrolling the selection caused.
				scrollPositionRestorer.Restore();
			}
			catch (Exception e)
			{
				// Any failure is logged as a warning and swallowed, so Restore never throws to its
				// caller.
				Trace.TraceWarning("Select exception: " + e.Message + "\nStack trace: " + e.StackTrace);
			}
		}
	}
}

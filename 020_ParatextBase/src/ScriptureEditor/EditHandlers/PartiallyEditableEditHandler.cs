using System;
using Microsoft.Win32;
using Paratext.FormattedEditor;
using Adaptor;
using quavitra;
using PtxUtils;

namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	/// ------------------------------------------------------------------------------------
	/// <summary>
	/// Tracks cursor position and selection ranges and disables selecting and editing of
	/// text that is not formatted with the "editabletext" class.
	/// </summary>
	/// ------------------------------------------------------------------------------------
	public class PartiallyEditableEditHandler : BasicEditHandler
	{
		/// <summary>
		/// True once the caret has been placed inside an "editabletext" element. HandleEvent uses
		/// it to decide which keys go through.
		/// </summary>
		private bool editable;
		/// <summary>
		/// Re-entrancy guard. Moving or selecting the range below raises selectionchange again, and
		/// that nested event must be ignored.
		/// </summary>
		private bool changing;
		/// <summary>
		/// Caret offset from the start of the document, recorded after the last handled event. It
		/// is compared with the new offset to tell the direction of travel.
		/// </summary>
		private int oldSelStart;

		/// ------------------------------------------------------------------------------------
		/// <summary />
		/// ------------------------------------------------------------------------------------
		public PartiallyEditableEditHandler(IHtmlEditorAdaptor htmlEditor)
			: base(null, htmlEditor)
		{
		}

		/// ------------------------------------------------------------------------------------
		/// <summary />
		/// ------------------------------------------------------------------------------------
		public override void Bind()
		{
			base.Bind();
			htmlEditor.HtmlEvent += HtmlEditor_HtmlEvent;
		}

		/// ------------------------------------------------------------------------------------
		void HtmlEditor_HtmlEvent(object s, HtmlEventArgs e)
		{
			if (e.Event.EventType == "selectionchange" || e.Event.EventType == "mouseup")
			{
				if (changing)
					return;

				var selection = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
				if (selection == null)
					return;
				
				var range = selection.duplicate();
				// A move of -Int32.MaxValue returns minus the number of characters actually moved,
				// so negating it gives the new caret offset. For example, a caret 37 characters in
				// gives move = -37 and oldSelEnd = 37.
				var oldSelEnd = -range.move("character", -Int32.MaxValue);

				try
				{
					changing = true;
					IHTMLElement elem;
					IHTMLElement endElem;
					if (!IsRangeEditable(selection, out elem, out endElem))
					{
						selection.collapse(true);
						// I think it's possible to get just one character selected that is part of an editable
						// element by mouse selection, so let's check for editability on both sides of selection start.
						if (elem != null && elem.className != null && elem.className.Contains("editabletext"))
						{
							editable = true;
							selection.move("character", 1);
							selection.select();
						}
						else
						{
							// See if we're going back in the document or forward, that determines where we select to.
							if (oldSelStart <= oldSelEnd)
							{
								if (!MoveToNextEditableRange(selection))
									MoveToPrevEditableRange(selection);
							}
							else
							{
								if (!MoveToPrevEditableRange(selection))
									MoveToNextEditableRange(selection);
							}
						}
					}
					else
					{
						range = selection.duplicate();
						range.moveToElementText(elem);
						// A null text is also treated as blank. A span holding only spaces counts
						// as empty.
						if (String.IsNullOrEmpty(range.text?.Replace(" ", "")))
						{
							// If the caret just stepped one character into a blank span, skip on
							// to the next span. Otherwise park the caret one character inside it.
							if (oldSelEnd == oldSelStart + 1)
							{
								MoveToNextEditableRange(selection);
							}
							else
							{
								range.collapse(true);
								range.move("character", 1);
								range.select();
							}
						}
						editable = true;
					}
				}
				finally
				{
					// Re-read the selection because the branches above may have moved it. The next
					// event must compare against the final position.
					selection = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
					if (selection != null)
						oldSelStart = -selection.move("character", -Int32.MaxValue); ;
					// Reset in finally so that an exception cannot leave every later event
					// ignored.
					changing = false;
				}
			}
		}

		/// ------------------------------------------------------------------------------------
		private bool MoveToPrevEditableRange(IHTMLTxtRange range)
		{
			// check the previous symbol
			var prevElem = HtmlUtilities.GetPreviousElement(range);
			// The first "editabletext" element found walking backward wins.
			foreach (IHTMLElement elem in HtmlUtilities.Reverse(prevElem, false))
			{
				if (elem.className != null && elem.className.Contains("editabletext"))
				{
					range.moveToElementText(elem);
					// In a blank span the caret goes after its first character. Otherwise it goes
					// to the end of the span.
					if (range.text != null && range.text.Replace(" ", "").Length == 0)
					{
						range.collapse(true);
						range.move("character", 1);
					}
					else
						range.collapse(false);
					editable = true;
					range.select();
					return true;
				}

				// Cleared on every non-matching element, so editable is false when no span is
				// found.
				editable = false;
			}

			return false;
		}

		/// ------------------------------------------------------------------------------------
		private bool MoveToNextEditableRange(IHTMLTxtRange range)
		{
			// check the next symbol
			var prevElem = HtmlUtilities.GetPreviousElement(range);
			foreach (IHTMLElement elem in HtmlUtilities.Forward(prevElem, false))
			{
				// The caret is placed one character past the start of the first editable span
				// found going forward.
				if (elem.className != null && elem.className.Contains("editabletext"))
				{
					range.moveToElementText(elem);
					range.collapse(true);
					range.move("character", 1);
					editable = true;
					range.select();
					return true;
				}

				editable = false;
			}

			return false;
		}

		/// ------------------------------------------------------------------------------------
		private bool IsRangeEditable(IHTMLTxtRange range)
		{
			IHTMLElement startParent, endParent;
			return IsRangeEditable(range, out startParent, out endParent);
		}

		/// ------------------------------------------------------------------------------------
		private bool IsRangeEditable(IHTMLTxtRange range, out IHTMLElement startParent,
			out IHTMLElement endParent)
		{
			var startRange = range.duplicate();
			startRange.collapse(true);
			startParent = startRange.parentElement();
			var endRange = range.duplicate();
			endRange.collapse(false);
			endParent = endRange.parentElement();

			// Each end climbs to its nearest "editabletext" ancestor. A range that spans two
			// different editable elements is not editable.
			while (startParent != null &&
				(startParent.className == null || !startParent.className.Contains("editabletext")))
			{
				startParent = startParent.parentElement;
			}

			while (endParent != null &&
				(endParent.className == null || !endParent.className.Contains("editabletext")))
			{
				endParent = endParent.parentElement;
			}

			return (startParent != null && endParent != null && endParent.Equals(startParent));
		}

		/// ------------------------------------------------------------------------------------
		/// <summary />
		/// ------------------------------------------------------------------------------------
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType == "keypress" || e.EventType == "keydown")
			{
				// Tab moves to the next editable span and Shift+Tab to the previous one. Ctrl and
				// Alt combinations fall through to HandleEvent.
				if (!e.CtrlKey && !e.AltKey && e.keyCode == (int) System.Windows.Forms.Keys.Tab)
				{
					var selection = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
					if (selection == null)
						return 0;
					if (e.ShiftKey)
					{
						MoveToPrevEditableRange(selection);
					}
					else
					{
						MoveToNextEditableRange(selection);
					}

					return 0;
				}
			}

			return HandleEvent(e);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary />
		/// ------------------------------------------------------------------------------------
		public override int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
		{
			return HandleEvent(e);
		}

		/// ------------------------------------------------------------------------------------
		/// returns non-zero if no other edit handler should handle the event
		private int HandleEvent(IHTMLEventObj e)
		{
			// Really don't want to pass on tabs because it replaces the current selection
			// with a tab, deleting it.
			if (e.EventType == "keydown" && !e.CtrlKey && !e.AltKey && e.keyCode == (int)System.Windows.Forms.Keys.Tab)
			{
				return 0;
			}

			// pretend nothing happens if we're partially editable and try to delete a character that's selected
			// being careful to allow keyboard shortcuts for undo and redo!
			if (e.EventType == "keydown" && e.keyCode == (int)System.Windows.Forms.Keys.Delete && editable)
			{
				var range = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
				if (range == null)
					return 1;
				// When there is selected text the whole range goes through. Only the caret case
				// checks the neighbouring character.
				if (range.text != null) // if we're OK, delete the whole range
					return 1;
				// see if we're trying to delete a non-editable character
				IHTMLTxtRange nextCharRange = range.duplicate();
				// Delete removes the character after the caret, so that character must lie in the
				// same editable element. At the end of a span this check fails.
				nextCharRange.moveEnd("character", 1);
				if (!IsRangeEditable(nextCharRange))
					return 0;
			}
			// pretend nothing happens if we're partially editable and try to delete a character that's selected
			// being careful to allow keyboard shortcuts for undo and redo!
			if (e.EventType == "keydown" && e.keyCode == (int)System.Windows.Forms.Keys.Back && editable)
			{
				var range = HtmlUtilities.GetSelection(htmlEditor.HtmlDocument2);
				if (range == null)
					return 1;
				if (range.text != null) // if we're OK, delete the whole range
					return 1;
				// see if we're trying to delete a non-editable character
				IHTMLTxtRange previousCharRange = range.duplicate();
				// Backspace removes the character before the caret, so the range is extended
				// backward instead.
				previousCharRange.moveStart("character", -1);
				if (!IsRangeEditable(previousCharRange))
					return 0;
			}

			// Inside editable text every other key goes through.
			if (editable)
				return 1;

			// if it's not editable, pretend we're not here
			if (e.EventType == "keydown")
			{
				// Keys.Left to Keys.Down are the four arrow keys, so caret navigation gets the
				// same result as in editable text. Every other keydown and keypress gets 0.
				if (e.keyCode >= (int) System.Windows.Forms.Keys.Left &&
					e.keyCode <= (int) System.Windows.Forms.Keys.Down)
				{
					return 1;
				}

				return 0;
			}
			if (e.EventType == "keypress")
				return 0;

			return 1;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary />
		/// ------------------------------------------------------------------------------------
		public override void Unbind()
		{
			base.Unbind();
            // Mirrors the subscription made in Bind.
            htmlEditor.HtmlEvent -= HtmlEditor_HtmlEvent;
		}
	}
}

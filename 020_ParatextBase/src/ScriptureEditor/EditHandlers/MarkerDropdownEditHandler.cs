/*
 * Opens a marker dropdown while typing in the formatted editor. Enter inserts a newline and opens
 * the paragraph-marker list. Backslash opens a character or paragraph list depending on the text
 * around the caret. Both paths go through ShowDropdown, which hands note, figure and marker
 * callbacks to the dropdown control and then records an undo state. Nothing happens unless the
 * handler is enabled and the control reports that the user can edit and holds the lock.
 */
namespace Paratext.Base.ScriptureEditor.EditHandlers
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows.Forms;
	using Data;
	using FormattedEditor;
	using quavitra;
	using quavitra.Extensions;
	using PtxUtils;
	using static FormattedEditor.HtmlUtilities;

	public class MarkerDropdownEditHandler : BasicEditHandler
	{
		private readonly FormattedEditorControl formattedEditorControl;
		private readonly EditHandlerContext context;
		private readonly MarkerItemSource charMarkerItemSource;
		private readonly MarkerItemSource paraMarkerItemSource;
		/// <summary>
		/// Set at construction, these switch the backslash and Enter triggers on or off; only the
		/// overall enabled flag can change later.
		/// </summary>
		private readonly bool onBackslash;
		private readonly bool onEnter;
		private bool enabled = true;

		public MarkerDropdownEditHandler(FormattedEditorControl editorControl, EditHandlerContext context,
			MarkerItemSource charMarkerItemSource, MarkerItemSource paraMarkerItemSource, bool enabled,
			bool onBackslash, bool onEnter)
			:
				base(editorControl, editorControl.HtmlEditor)
		{
			formattedEditorControl = editorControl;
			this.context = context;
			this.charMarkerItemSource = charMarkerItemSource;
			this.paraMarkerItemSource = paraMarkerItemSource;
			this.enabled = enabled;
			this.onBackslash = onBackslash;
			this.onEnter = onEnter;
		}

		/// <summary>
		/// Write-only; lets the owner turn the dropdown on or off after construction.
		/// </summary>
		public bool Enabled
		{
			set
			{
				enabled = value;
			}
		}

		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (!enabled || !((FormattedEditorControl)editorControl).UserCanEdit || !((FormattedEditorControl)editorControl).LockHeld)
				return 1;

			if (e.EventType.Equals("keypress") && paraMarkerItemSource != null && onEnter && e.keyCode == 13)
			{
				// NEW LINE - add spaces required for new line to work properly
				var range = GetSelection(htmlEditor.HtmlDocument2);
				if (range == null)
					return 1;
				var rangeBefore = range.duplicate();
				rangeBefore.collapse(false);
				rangeBefore.moveStart("character", -1);
				var charBefore = rangeBefore.text;
				var rangeAfter = range.duplicate();
				rangeAfter.collapse(false);
				rangeAfter.moveEnd("character", 1);
				var charAfter = rangeAfter.text;
				// Pads the newline with spaces only where a neighbour lacks one; "abc|def" gives "
				// \n ", while a caret between two spaces gives just "\n".
				var additional = "";
				if (charBefore == null || !charBefore.Equals(" "))
					additional += @" ";
				additional += "\n";
				if (charAfter == null || !charAfter.Equals(" "))
					additional += @" ";

				// Any selected text is replaced by the newline and its padding.
				range.text = additional;

				// insert cursor at the new line
				if (additional.EndsWith(" ", StringComparison.Ordinal))
				{
					range.collapse(false);
					range.move("character", -1);
					range.select();
				}

				ShowDropdown(paraMarkerItemSource.GetTags(context.SelectionStyleTags));
				return 0;
			}

			return e.EventType.Equals("keypress") && onBackslash && e.keyCode == 92 ? HandleBackslash() : 1;
		}

		private int HandleBackslash()
		{
			if (!onBackslash)
				return 1;
			var range = GetSelection(htmlEditor.HtmlDocument2);
			if (range == null)
				return 1;
			if (range.text == null)
			{
				// The range now spans two characters before the caret and one after it.
				range.moveStart("character", -2);
				range.moveEnd("character", 1);

				// If what we are looking for is to be the beginning of a paragraph, then
				// the first backslash will have been typed at the end of the previous paragraph.
				// We need to look for the first back slash in the beginning of the range
				// to decide which way to go.
				if (range.Length() > 1 && range.text.Substring(1).Contains("\r\n"))
				{
					if (paraMarkerItemSource != null)
						ShowDropdown(paraMarkerItemSource.GetTags(context.SelectionStyleTags));
				}
				else
				{
					var items = charMarkerItemSource?.GetTags(context.SelectionStyleTags);
					// When no character markers apply, paragraph markers are offered instead.
					if (items == null || items.Count == 0)
					{
						if (paraMarkerItemSource != null)
							items = paraMarkerItemSource.GetTags(context.SelectionStyleTags);
					}
					if (items != null)
						ShowDropdown(items);
				}
			}
			else
			{
				if (charMarkerItemSource != null)
					ShowDropdown(charMarkerItemSource.GetTags(context.SelectionStyleTags));
			}
			// Zero is returned even when neither source supplied a list.
			return 0;
		}

		private void InsertNote(string marker)
		{
			UsfmSnippetInserter.InsertNote(context.ScrStylesheet, context.BaseReference, context.Reference,
				context.UsfmSelectable, marker, context.ScriptureText, null, true);
		}

		private void InsertFigure()
		{
			var usfmSelection = context.UsfmSelectable.UsfmSelection;
			var figureData = FigurePropertiesForm.CreateFigureData(context.ScriptureText, context.Reference);
			if (figureData != null)
				UsfmSnippetInserter.InsertFigure(context.ScrStylesheet, context.BaseReference,
					context.UsfmSelectable, usfmSelection, figureData);
		}

		private void ShowDropdown(IEnumerable<ScrTag> tags)
		{
			MarkerDropdownControl.ShowDropdown(
				(FormattedEditorControl)editorControl,
				context.ScrStylesheet,
				tags.Select(tag => new MarkerItem(tag)).ToList(),
				InsertNote,
				InsertFigure,
				formattedEditorControl.MarkerInserted
			);

			var fomattedEditorControl = (FormattedEditorControl)editorControl;
			// The undo state is recorded after the dropdown has been shown.
			fomattedEditorControl.RecordUndoState();
		}
	}
}

/*
 * Shows a floating Paste link in the formatted editor's HTML when a Study Bible addition has been
 * cut and the cursor sits where it could be placed. UpdateStudyBiblePopMenuState first hides the
 * element with id "paste". It shows the element again only after IsPasteAStudyBiblePaste, an
 * edit-permission check and InvalidInsertionPoint all allow it, then positions it near the caret.
 * InvalidInsertionPoint reads the text around the selection and uses the shared compiled regex to
 * ignore markers that follow the first character.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.StudyBible;
using Paratext.Data;
using Paratext.Data.StudyBible;
using Paratext.Data.Users;
using Paratext.FormattedEditor;
using Paratext.InternalShared.ScriptureEditor;

namespace Paratext
{
	public class StudyBiblePopupMenu
	{
		/// <summary>
		/// The form whose editor supplies the HTML pane, the USFM selection and the character
		/// categorizer; set once in the constructor.
		/// </summary>
		private TextForm _textForm;

		/// <summary>
		/// Matches a backslash marker of one to five letters, digits, hyphens or plus signs, with
		/// an optional closing asterisk. It never matches at position 0 because the lookbehind
		/// needs a preceding character, so " \f*" reduces to " " while "\p" stays.
		/// </summary>
		private static Regex removeNonInitialUsfmMarkers = new Regex(@"(?<=.)\\[a-zA-Z0-9\-\+]{1,5}\*?", RegexOptions.Compiled);

		/// ------------------------------------------------------------------------------------
		public StudyBiblePopupMenu(TextForm textForm)
		{
			_textForm = textForm;
		}

		/// <summary>
		/// When IsStudyBibleAdditions(), display or hide a "paste" marker, based on whether the
		/// cursor is in a valid Study Bible Addition insertion point, and a study bible
		/// Addition is cut to clipboard (including intra-project).
		/// </summary>
		public void UpdateStudyBiblePopMenuState(ScrText scrText,
			ScriptureEditorControl editor)
		{
			var htmlEditor = ((FormattedEditorControl)_textForm.Editor.UsfmPane).HtmlEditor;
			Point cursorLocation = htmlEditor.SelectionScreenLocation;
			if (cursorLocation != Point.Empty)
			{
				var pasteMenuElmnt = htmlEditor.DocumentHTML.GetElementByID("paste");
				if (pasteMenuElmnt == null)
					return;
				// Hiding first means every early return below leaves the menu hidden rather than
				// showing a stale paste link.
				pasteMenuElmnt.style.SetVisibility("hidden");
				// Add (possibly) a paste menu
				if (!IsPasteAStudyBiblePaste(scrText, editor) ||
					!scrText.Permissions.CanEdit(editor.Reference.BookNum, 0, null, PermissionSet.MergeConflict))
				{
					return;
				}
				var cutAddition = scrText.StudyBibleOperations.AdditionBeingCut;
				if (cutAddition == null)
					return;
				var usfmSelection = _textForm.Editor.UsfmSelection as StudyBibleUsfmSelection;
				// No paste is offered onto the addition that is itself being cut, or where
				// InvalidInsertionPoint rejects the cursor position.
				if ((usfmSelection != null && usfmSelection.SelectedAddition == cutAddition.Guid) ||
					InvalidInsertionPoint())
				{
					return;
				}
				// The span's href carries the cut addition's Guid as its query, so the Guid
				// travels with the clicked link.
				pasteMenuElmnt.innerHTML = String.Format(@"<span style=""cursor: pointer !important;"" href=""http://somesite.com/link:paste?{0}"">{1}</span>",
					cutAddition.Guid,
					Localizer.Str("StudyBiblePopupMenu_1", "Paste"));
				pasteMenuElmnt.style.SetVisibility("visible");

				Point selectionRelativeLocation = htmlEditor.Control.PointToClient(cursorLocation);

				// Places the menu 22 px above and 50 px left of the caret. If that goes above the
				// top it drops below the line instead, and a negative X is pushed right: a caret
				// at X 0 gives -50 then 10, and a caret at X 20 gives -30 then 20.
				selectionRelativeLocation.Y -= 22;
				selectionRelativeLocation.X -= 50;
				if (selectionRelativeLocation.Y < 0)
					selectionRelativeLocation.Y += 22 + htmlEditor.LineHeight;
				if (selectionRelativeLocation.X < 0)
					selectionRelativeLocation.X = selectionRelativeLocation.X +
						((selectionRelativeLocation.X == -50) ? 60 : 50);
				pasteMenuElmnt.style.SetLeft(selectionRelativeLocation.X + "px");
				pasteMenuElmnt.style.SetTop(selectionRelativeLocation.Y + "px");
			}
		}

		/// <summary>
		/// Is this insertion a paste, and is the selection a valid Study Bible Insertion point?
		/// </summary>
		public bool IsPasteAStudyBiblePaste(ScrText scrText,
			ScriptureEditorControl editor)
		{
			// Every check must pass: the project has Study Bible additions on, the focused view
			// shows them, the pane's source is a StudyBibleSourceObject, an addition is being cut,
			// StudyBiblePaste returns text, and the selection starts and ends in the same verse.
			if (scrText == null || !scrText.Settings.IsStudyBibleAdditions
				|| editor?.UsfmPane == null || editor.FocusedPaneView == null)
			{
				return false;
			}

			var isStudyBibleAdditions = editor.FocusedPaneView.IsStudyBibleAdditions();
			if (!isStudyBibleAdditions)
				return false;
			if (!(editor.UsfmPane.Usfm is StudyBibleSourceObject))
				return false;
			var addition = scrText.StudyBibleOperations.AdditionBeingCut;
			if (addition == null)
				return false;
			var pasteText = StudyBibleUtilsUI.StudyBiblePaste(addition, editor,
				((ParatextWindow)_textForm).ScriptureText.CharacterCategorizer);
			if (pasteText == null)
				return false;
			if (!editor.Selection.VerseRef.Equals(editor.Selection.EndVerseRef))
				return false;
			return true;
		}

		/// <summary>
		/// Check this point is not in the middle of an existing Addition marker (we are only
		/// checking a few chars behind the cursor)
		/// </summary>
		private bool InvalidInsertionPoint()
		{
			// With no selection this returns true, so a missing selection blocks the paste.
			var selection = _textForm.Editor.Selection;
			if (selection == null)
				return true;
			var contextAfter = selection.ContextAfter;
			var contextAfterNoMarkers = contextAfter != null ? removeNonInitialUsfmMarkers.Replace(contextAfter, "") : null;
			var contextBefore = selection.ContextBefore;
			var isInMiddleOfAdditionMarker = false;
			if (!string.IsNullOrEmpty(contextBefore))
			{
				// Looks back at most four characters from the end of the preceding text, stopping
				// at whitespace. A backslash within that run means the cursor is inside a marker;
				// for example, text ending in "\ad" hits the backslash at the third step.
				for (int i = 1; i < contextBefore.Length && i < 5; i++)
				{
					if (Char.IsWhiteSpace(contextBefore[contextBefore.Length - i]))
						break;
					if (contextBefore[contextBefore.Length - i] == '\\')
					{
						isInMiddleOfAdditionMarker = true;
						break;
					}
				}
			}

			// Also invalid when the cursor is at the start or after whitespace and what follows is
			// empty, whitespace or markers once non-initial markers are stripped. Both contexts
			// must be non-null for this case to apply.
			var isInMiddleOfParaOrAdditionText = contextBefore != null && contextAfterNoMarkers != null &&
				(contextBefore.Length == 0 || Char.IsWhiteSpace(contextBefore[contextBefore.Length - 1])) &&
				String.IsNullOrWhiteSpace(contextAfterNoMarkers);

			return isInMiddleOfAdditionMarker || isInMiddleOfParaOrAdditionText;
		}
	}
}

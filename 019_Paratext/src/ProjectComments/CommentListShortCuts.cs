/*
 * Maps key presses in the notes list to list actions and reports which actions need a selected
 * thread or a selection position.
 */
using System.Windows.Forms;

namespace Paratext.ProjectComments;

using static System.Windows.Forms.Keys;

public static class CommentListShortCuts
{
	public static CommentListAction GetAction(KeyEventArgs key)
	{
		// Only Alt on its own matches here; Alt combined with Shift or Control falls through every
		// branch to NoAction.
		if (key.Modifiers == Alt)
		{
			switch (key.KeyCode)
			{
				case R:
					return CommentListAction.Resolve;
				case Return:
				case O:
					return CommentListAction.AddContent;
				case C:
					return CommentListAction.CancelChange;
				case Home:
					return CommentListAction.GoToFirstNote;
				case End:
					return CommentListAction.GoToLastNote;
				case Down:
					return CommentListAction.GoToNextNote;
				case Up:
					return CommentListAction.GoToPrevNote;
			}
		}
		else if (key.Shift && key.Control && !key.Alt)
		{
			// Shift+Control without Alt: Up and Down collapse or expand all threads, and any other
			// key here gives NoAction.
			switch (key.KeyCode)
			{
				case Up:
					return CommentListAction.CollapseAll;
				case Down:
					return CommentListAction.ExpandAll;
			}
		}
		else if (key.Modifiers == Keys.None)
		{
			switch (key.KeyCode)
			{
				case Escape:
					return CommentListAction.CancelChange;
				case F12:
					return CommentListAction.ToggleExpansion;
			}
		}
		else if (key.Modifiers == Control && key.KeyCode == Return)
			return CommentListAction.AddContent;

		// Control+Return reaches the branch above and, like Alt+Return or Alt+O, adds content; any
		// other combination lands here.
		return CommentListAction.NoAction;
	}

	/// <summary>
	/// GoToFirstNote, GoToLastNote, CollapseAll, ExpandAll and NoAction are absent from this list,
	/// so they return false and can run with no thread selected.
	/// </summary>
	public static bool RequiresThread(CommentListAction action) =>
		action == CommentListAction.Resolve ||
		action == CommentListAction.Unresolve ||
		action == CommentListAction.AddContent ||
		action == CommentListAction.CancelChange ||
		action == CommentListAction.GoToPrevNote ||
		action == CommentListAction.GoToNextNote ||
		action == CommentListAction.ToggleExpansion ||
		action == CommentListAction.GoToTextReference ||
		action == CommentListAction.RequestVerseHistory ||
		action == CommentListAction.Open ||
		action == CommentListAction.Edit ||
		action == CommentListAction.Delete ||
		action == CommentListAction.Accept ||
		action == CommentListAction.Replace ||
		action == CommentListAction.Merge;


	/// <summary>
	/// True if additional information is needed to perform the selection.
	/// 
	/// This is generally used to determine the position index of the note.
	/// </summary>
	public static bool RequiresSelectionIndex(CommentListAction action) =>
		action == CommentListAction.GoToPrevNote || action == CommentListAction.GoToNextNote;
}

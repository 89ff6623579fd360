using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.InternalShared.ProjectComments;
using PtxUtils;

namespace Paratext.Base.ProjectComments
{
	/// <summary>Notes made from the user interface</summary>
	public static class CommentUtilsUI
	{
		/// <summary>
		/// Starts a new note in the notes project on the selection of the text and opens it to be edited
		/// </summary>
		public static void InsertComment(ScrText noteScrText, ScrText textScrText, ScriptureSelection selection,
			Enum<NoteStatus> status)
		{
			CommentUtils.AdjustNoteSelection(textScrText, selection);
			ParatextCommentManager manager = ParatextCommentManager.Get(noteScrText);
			CommentThread thread = manager.CreateThread(textScrText, selection, status);
			manager.EditCommentThread(thread, true, true, selection);
		}
	}
}

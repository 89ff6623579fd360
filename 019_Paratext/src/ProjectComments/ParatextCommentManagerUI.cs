using System;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.InternalShared.ProjectComments;
using SIL.Scripture;

namespace Paratext.ProjectComments
{
	/// <summary>
	/// The comment manager of the program: a note thread to edit is shown in the project's notes window.
	/// </summary>
	public class ParatextCommentManagerUI : ParatextCommentManager
	{
		/// <summary>Raised when the user asks for the history of a verse from a note</summary>
		public static event Action<VerseRef, ScrText> RequestVerseHistory;

		private ParatextCommentManagerUI(ScrText scrText) : base(scrText)
		{
		}

		/// <summary>Makes ParatextCommentManager.Get give managers of this kind</summary>
		public static void Initialize()
		{
			ParatextCommentManagerFactory = scrText => new ParatextCommentManagerUI(scrText);
		}

		public override void EditCommentThread(CommentThread thread, bool threadIsNew, bool allowChangingTags = true,
			ScriptureSelection selection = null, bool isReadOnly = false)
		{
			MainForm.Current?.Windows.FindOrCreateNotesWindow(ScrText, thread.VerseRef);
		}
	}
}

using Paratext.Data.ProjectComments.TagIcons;
using PtxUtils;

namespace Paratext.Data.ProjectComments
{
	/// <summary>The helpers that depend on the user the project is opened for.</summary>
	public static partial class CommentUtils
	{
		/// <summary>How the icon of a note shows in the text: none for a resolved note, full colour when it is
		/// assigned to the project's user, the team or nobody, grayed when assigned to someone else.</summary>
		public static TagIconType GetIconType(Enum<NoteStatus> status, string assignedUser, ScrText scrText)
		{
			if (status == NoteStatus.Resolved)
				return TagIconType.Hidden;
			if (string.IsNullOrEmpty(assignedUser) || assignedUser == CommentThread.TeamUser ||
				assignedUser == scrText.User.Name)
				return TagIconType.Default;
			return TagIconType.Grayed;
		}
	}
}

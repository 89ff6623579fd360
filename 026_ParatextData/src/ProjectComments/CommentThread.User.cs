namespace Paratext.Data.ProjectComments
{
	/// <summary>The parts of a thread that depend on the user the project is opened for.</summary>
	public partial class CommentThread
	{
		public TagReadStatus ReadStatus => GetReadStatus(ScrText.User.Name);

		/// <summary>Read status as shown in the text window.</summary>
		public TagReadStatus ReadStatusForText => ReadStatus;

		/// <summary>A new comment by the project's user continuing the thread.</summary>
		public Comment AddNewComment()
		{
			return AddNewComment(ScrText.User.Name);
		}
	}
}

namespace Paratext.Base.ProjectComments
{
	/// <summary>
	/// The status in which each section of a comment tag is displayed.
	/// </summary>
	public enum ExpandedState
	{
		/// <summary>
		/// The section is collapsed.
		/// </summary>
		Collapsed,

		/// <summary>
		/// The section is expanded and visible.
		/// </summary>
		Expanded,

		/// <summary>
		/// The section is expanded and always visible.
		/// </summary>
		ForceExpanded
	}

#pragma warning disable 1591
	/// <summary>
	/// How interactive parts of a comment are shown.
	/// </summary>
	public enum InteractiveMode
	{
		/// <summary>
		/// Nothing is shown.
		/// </summary>
		Hide,
		/// <summary>
		/// All parts are shown.
		/// </summary>
		ShowAll,
		/// <summary>
		/// Only the text portion is shown.
		/// </summary>
		ShowOnlyTextPortion
	}

	/// <summary>
	/// Result of deleting a comment
	/// </summary>
	public enum DeleteCommentStatus
	{
		/// <summary>
		/// The user cancelled, so nothing was deleted.
		/// </summary>
		UserCancelled,
		/// <summary>
		/// The deleted comment was the last one.
		/// </summary>
		LastCommentDeleted,
		/// <summary>
		/// The comment was deleted.
		/// </summary>
		Success
	}
}

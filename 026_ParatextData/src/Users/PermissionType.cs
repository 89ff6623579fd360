namespace Paratext.Data.Users
{
	/// <summary>
	/// Project-wide permissions (besides editing books and chapters) an administrator can give a user.
	/// </summary>
	public enum PermissionType
	{
		/// <summary>Change the biblical terms list</summary>
		TermsList,
		/// <summary>Change the renderings of biblical terms</summary>
		Renderings,
		/// <summary>Change the spelling status of words</summary>
		Spellings,
		/// <summary>Change the status of parallel passages</summary>
		Passages,
		/// <summary>Change the project progress plan and assignments</summary>
		Progress,
	}
}

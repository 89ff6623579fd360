namespace Paratext.Data.Users
{
	/// <summary>
	/// Role of a user in a project, highest first (users are listed in this order).
	/// </summary>
	public enum UserRoles
	{
		Administrator,
		Translator,
		/// <summary>Advises the team; may grant himself administrator permission for a while</summary>
		Consultant,
		/// <summary>May add notes to the project but not change its text</summary>
		TeamContributorAndNoteRequired,
		/// <summary>May only read the project</summary>
		Observer,
		/// <summary>Manages the project's users when the program runs in safe mode</summary>
		SafeModeManager,
		/// <summary>Added to the project but not yet confirmed</summary>
		Pending,
		/// <summary>Not a user of the project</summary>
		None,
	}
}

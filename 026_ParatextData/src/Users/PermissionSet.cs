namespace Paratext.Data.Users
{
	/// <summary>
	/// Which of a project's edit permissions a question is about: those set by hand by an
	/// administrator, those given automatically by task assignments, or both together (what
	/// actually lets a user edit). Callers name each set in several ways; the names of one set
	/// share its value.
	/// </summary>
	public enum PermissionSet
	{
		/// <summary>Set by hand</summary>
		Manual,
		ManuallyEdited = Manual,
		None = Manual,

		/// <summary>Given by task assignments</summary>
		Automatic,
		Auto = Automatic,

		/// <summary>Both together: what lets a user edit</summary>
		Merged,
		Editable = Merged,
		Editing = Merged,
		MergeConflict = Merged,
		DraftingCheckingReadNotes = Merged,
		EffectiveNoWriteRestriction = Merged,
	}
}

namespace Paratext.Data.Users
{
	/// <summary>
	/// Which of a project's edit permissions a question is about: those set by hand by an
	/// administrator, those given automatically by task assignments, or both together (what
	/// actually lets a user edit). Callers name each set in several ways; the names of one set
	/// share its value. The edit checks of cross references (Auto) and derived translations
	/// (ManuallyEdited) ask what lets the user edit.
	/// </summary>
	public enum PermissionSet
	{
		/// <summary>Set by hand</summary>
		Manual,
		None = Manual,

		/// <summary>Given by task assignments</summary>
		Automatic,

		/// <summary>Both together: what lets a user edit</summary>
		Merged,
		Editable = Merged,
		Editing = Merged,
		MergeConflict = Merged,
		DraftingCheckingReadNotes = Merged,
		EffectiveNoWriteRestriction = Merged,
		Auto = Merged,
		ManuallyEdited = Merged,
	}
}

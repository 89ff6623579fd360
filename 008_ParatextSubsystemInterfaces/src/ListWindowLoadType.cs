namespace Paratext.SubsystemInterfaces
{
	/// <summary>
	/// How a list of verses is loaded into the list window: as a new list, or combined with the list it holds.
	/// </summary>
	public enum ListWindowLoadType
	{
		/// <summary>Replace the list (and its owner window and project)</summary>
		Initial,
		/// <summary>Add the verses to the list</summary>
		Add,
		/// <summary>Remove the verses from the list</summary>
		Remove,
		/// <summary>Keep only the verses the list shares with these</summary>
		SharedWith,
		/// <summary>The other names callers give: each replaces the list (Append adds to it)</summary>
		Permanent = Initial,
		Append = Add,
		NewList = Initial,
		Refresh = Initial,
		Replace = Initial,

		ClearSaveType = Initial,
		AddToListType = Add,
		RemoveFromListType = Remove,
		SharedWithListType = SharedWith
	}
}

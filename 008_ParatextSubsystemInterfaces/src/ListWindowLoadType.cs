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
		/// <summary>Replace the list, and keep it from being replaced by later searches</summary>
		Permanent,
		/// <summary>Append the verses after the list</summary>
		Append,
		/// <summary>Open a new list window</summary>
		NewList,
		/// <summary>Reload the list</summary>
		Refresh,
		/// <summary>Replace the verses of the list</summary>
		Replace,

		ClearSaveType = Initial,
		AddToListType = Add,
		RemoveFromListType = Remove,
		SharedWithListType = SharedWith
	}
}

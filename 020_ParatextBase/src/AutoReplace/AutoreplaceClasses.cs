namespace Paratext.Base.AutoReplace
{
	//=====================================================================================================================
	#region enum CharacterTypes

	/// <summary>
	/// Types of invisible characters that may occur in a project text
	/// </summary>
	public enum CharacterTypes
	{
		/// <summary>Everything</summary>
		All,

		/// <summary>
		/// Only space characters.
		/// </summary>
		SpacesOnly,

		/// <summary>
		/// Invisible characters only.
		/// </summary>
		InvisibleOnly,

		/// <summary>
		/// All types except direction marks.
		/// </summary>
		NoDirectionMarks,

		/// <summary>
		/// Spaces and invisible characters as they occur in running text (no direction marks), e.g. around quotation marks.
		/// </summary>
		InvisibleRegular
	}

	#endregion enum CharacterTypes

	//=====================================================================================================================
	#region enum ThreeWayState

	/// <summary>
	/// Three-way State
	/// </summary>
	public enum ThreeWayState
	{
		/// <summary>
		/// Zero is the off state; the two options are the alternatives.
		/// </summary>
		Off = 0,

		Option1 = 1,

		Option2 = 2,
	}

	#endregion enum ThreeWayState
}

namespace quavitra
{
	/// <summary>
	/// Describes the direction in which the caret moved inside a recalculation
	/// </summary>
	public enum CARET_DIRECTION
	{
		/// <summary>
		/// Could not determine the direction. Probably either the caret is
		/// adjacent to a block of text, or structural changes were made
		/// </summary>
		CARET_DIRECTION_INDETERMINATE	= 0,
		/// <summary>
		/// A position equivalent to the original was found
		/// </summary>
		CARET_DIRECTION_SAME			= 1,
		/// <summary>
		/// A position earlier in the document than the original was found
		/// </summary>
		CARET_DIRECTION_BACKWARD		= 2,
		/// <summary>
		/// A position later in the document than the original was found
		/// </summary>
		CARET_DIRECTION_FORWARD			= 3,
		/// <summary>
		/// Sentinel, not a real direction. int.MaxValue spans the full 32-bit range.
		/// </summary>
		CARET_DIRECTION_Max				= int.MaxValue
	}
}

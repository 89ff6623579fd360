namespace quavitra
{
	/// <summary>
	/// Defines the coordinate system to use.
	/// </summary>
	public enum COORD_SYSTEM
	{
		/// <summary>
		/// Use global coordinates.
		/// </summary>
		COORD_SYSTEM_GLOBAL				= 0,
		/// <summary>
		/// Use parent relative coordinates.
		/// </summary>
		COORD_SYSTEM_PARENT				= 1,
		/// <summary>
		/// Use container relative coordinates. If this displayobject is the root, this is
		/// the same as global coordinates.
		/// </summary>
		COORD_SYSTEM_CONTAINER			= 2,
		/// <summary>
		/// Use content relative coordinates.
		/// </summary>
		COORD_SYSTEM_CONTENT			= 3,
		/// <summary>
		/// Value 4.
		/// </summary>
		COORD_SYSTEM_FRAME              = 4,
		/// <summary>
		/// Sentinel, not a usable coordinate system.
		/// </summary>
		COORD_SYSTEM_Max                = int.MaxValue
	}
}

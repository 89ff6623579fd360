namespace Paratext.Base.MegaMenu
{
	/// <summary>
	/// Type of Mega Menu
	/// Useful for resizing and formatting
	/// </summary>
	public enum MegaMenuType
	{
		/// <summary>
		/// A normal mega menu
		/// </summary>
		Normal,
		/// <summary>
		/// The Main menu converted to a mega menu
		/// </summary>
		Main,
		/// <summary>
		/// One of the context menus (create terms, create hebrew terms, create greek terms, preview notes)
		/// </summary>
		Context
	}

#pragma warning disable 1591

	/// <summary>
	/// Orientation of windows (placed next to each other meaning orientation is column wise or on top of each other meaning row wise).
	/// Useful for window layout
	/// </summary>
	public enum Orientation
	{
		/// <summary>
		/// Windows placed next to each other, forming columns.
		/// </summary>
		Column,
		/// <summary>
		/// Windows stacked above each other, forming rows.
		/// </summary>
		Row
	}
}

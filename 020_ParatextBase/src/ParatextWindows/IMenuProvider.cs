namespace Paratext.Base.ParatextWindows
{
	/// <summary>
	/// Provides the showing and hiding of the menu bar
	/// </summary>
	interface IMenuProvider
	{
		/// <summary>
		/// Toggle the showing of the menu bar
		/// </summary>
		/// <param name="acceleratorKey">A string that identifies the key which was pressed to generate a menu toggle</param>
		/// <remarks>
		/// The accelerator key is needed to determine whether a prompt should appear when the user toggles
		/// the menu. The default behavior (when an empty string is passed) is that a prompt will appear.
		/// </remarks>
		void ToggleShowMenu(string acceleratorKey = null);
	}
}

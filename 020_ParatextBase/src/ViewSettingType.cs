namespace Paratext.Base
{
	/// <summary>
	/// Kind of view setting
	/// </summary>
	public enum ViewSettingType
	{
		/// <summary>
		/// Values are explicit; keep them stable if stored.
		/// </summary>
		TermRenderingHighlight = 0,
		SidebarState = 1
	}
}

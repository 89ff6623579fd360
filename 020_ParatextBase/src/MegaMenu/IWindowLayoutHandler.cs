namespace Paratext.Base.MegaMenu
{
	/// <summary>
	/// Handles the tab window layouts from the mega menu
	/// </summary>
	public interface IWindowLayoutHandler
	{
		/// <summary>
		/// Layout the windows in the main window, disregarding any floating or text collection windows
		/// </summary>
		/// <param name="orientation">if placed on windows are oriented row wise or column wise</param>
		/// <param name="number">the number of windows that should be oriented in the given direction</param>
		void LayoutWindows(Orientation orientation, int number);
	}
}

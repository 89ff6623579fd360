using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;

namespace Paratext.Base.Themes.DockingTheme
{
	/// <summary>Draws the tabs of a pane caption; a caption or tab strip gives it its tabs through <see cref="ITabsProvider"/>.</summary>
	public class PaneCaptionHelper
	{
		/// <summary>The tabs of a pane caption or tab strip</summary>
		public interface ITabsProvider
		{
			Rectangle ClientRectangle { get; }

			int ActiveTabIndex { get; }

			IDockContent GetTabContent(int index);
		}
	}
}

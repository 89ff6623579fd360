using System.Drawing;
using System.Drawing.Drawing2D;
using Paratext.Data.Themes;
using WeifenLuo.WinFormsUI.Docking;

namespace ParatextInternalShared.UI.Winforms
{
	/// <summary>The colours of the docking theme's strips and tabs, from the current theme</summary>
	public class ParatextSkin : DockPanelSkin
	{
		public ParatextSkin()
		{
			Theme theme = Theme.Current;
			AutoHideStripSkin.DockStripGradient = Gradient(theme.GetColor("line_darker_gray"), LinearGradientMode.Horizontal);
			CaptionGradient = Gradient(theme.GetColor("background_gray"), LinearGradientMode.Vertical);
			AutoHideActiveTabGradient = new TabGradient { StartColor = theme.GetColor("background_window"),
				EndColor = theme.GetColor("background_window"), TextColor = theme.GetColor("text_normal") };
			AutoHideInactiveTabGradient = new TabGradient { StartColor = theme.GetColor("background_gray"),
				EndColor = theme.GetColor("background_gray"), TextColor = theme.GetColor("text_medium") };
		}

		/// <summary>Background of the auto-hide strip's expand button</summary>
		public DockPanelGradient CaptionGradient { get; }

		/// <summary>Tab of the auto-hidden window whose pane is active</summary>
		public TabGradient AutoHideActiveTabGradient { get; }

		/// <summary>Tabs of the other auto-hidden windows</summary>
		public TabGradient AutoHideInactiveTabGradient { get; }

		private static DockPanelGradient Gradient(Color color, LinearGradientMode mode)
		{
			return new DockPanelGradient { StartColor = color, EndColor = color, LinearGradientMode = mode };
		}
	}
}

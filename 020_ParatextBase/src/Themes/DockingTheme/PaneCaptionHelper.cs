using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Data.Themes;
using PtxUtils.UI;
using WeifenLuo.WinFormsUI.Docking;

namespace Paratext.Base.Themes.DockingTheme
{
	/// <summary>Draws the tabs of a pane caption; a caption or tab strip gives it its tabs through <see cref="ITabsProvider"/>.</summary>
	public class PaneCaptionHelper : IDisposable
	{
		/// <summary>The tabs of a pane caption or tab strip</summary>
		public interface ITabsProvider
		{
			Rectangle ClientRectangle { get; }

			int TabCount { get; }

			int ActiveTabIndex { get; }

			IDockContent GetTabContent(int index);
		}

		private const int padding = 4;
		private const int iconSize = 16;
		private const int maxTabWidth = 250;

		private readonly ITabsProvider tabs;
		private readonly Control control;
		private readonly DockPane pane;
		private readonly MegaMenuButton menuButton;
		private readonly List<Rectangle> tabBounds = new List<Rectangle>();
		private int firstShownTab;

		public PaneCaptionHelper(ITabsProvider tabs, DockPane pane)
		{
			this.tabs = tabs;
			this.pane = pane;
			control = (Control)tabs;
			// The menu button at the start of the caption opens the menus of the active window.
			menuButton = new MegaMenuButton(control, null, null, null, null, null);
			control.Controls.Add(menuButton);
			control.Paint += Control_Paint;
		}

		/// <summary>Height of the caption: one line of text or an icon, with padding above and below</summary>
		public int MeasureHeight()
		{
			return Math.Max(control.Font.Height, iconSize) + padding * 2;
		}

		/// <summary>Index of the tab at the point (in client coordinates), or -1</summary>
		public int HitTest(Point point)
		{
			return tabBounds.FindIndex(r => r.Contains(point));
		}

		/// <summary>Bounds of the tab; empty when the tab is not shown</summary>
		public Rectangle GetTabBounds(int index)
		{
			return index >= 0 && index < tabBounds.Count ? tabBounds[index] : Rectangle.Empty;
		}

		/// <summary>Scrolls the tabs so that the tab is shown; true when which tabs are shown changed</summary>
		public bool EnsureTabVisible(int index)
		{
			LayoutTabs();
			int oldFirst = firstShownTab;
			if (index < firstShownTab)
				firstShownTab = index;
			else
			{
				while (firstShownTab < index && GetTabBounds(index).IsEmpty)
				{
					firstShownTab++;
					LayoutTabs();
				}
			}
			return firstShownTab != oldFirst;
		}

		public void OnRefreshChanges()
		{
			LayoutTabs();
			var window = tabs.GetTabContent(tabs.ActiveTabIndex) as ParatextWindow;
			menuButton.Visible = window != null && window.ShowMenu && window.SizedIcon != null;
			if (menuButton.Visible)
			{
				menuButton.UpdateProperties(window.SizedIcon, window.Menus, window as IUpdateMenus,
					window as IZoomable, window);
				menuButton.ScrollingGroup = window.ScrollingGroup;
				menuButton.UpdateMegaMenuTheme(pane.IsActivated);
			}
		}

		public void ToggleShowMenu(string acceleratorKey = null)
		{
			if (menuButton.Visible)
				menuButton.ToggleShowMenu(acceleratorKey);
		}

		public void Dispose()
		{
			control.Paint -= Control_Paint;
			menuButton.Dispose();
		}

		private int TabsLeft => menuButton.Visible ? menuButton.Right + padding : padding;

		/// <summary>Lays the tabs out left to right from the first shown tab; tabs before it or past the right edge get empty bounds</summary>
		private void LayoutTabs()
		{
			Rectangle client = tabs.ClientRectangle;
			int height = MeasureHeight();
			menuButton.Location = new Point(padding, client.Top + (height - menuButton.Height) / 2);
			firstShownTab = Math.Max(0, Math.Min(firstShownTab, tabs.TabCount - 1));
			tabBounds.Clear();
			int x = TabsLeft;
			for (int i = 0; i < tabs.TabCount; i++)
			{
				int width = TabWidth(tabs.GetTabContent(i));
				bool shown = i >= firstShownTab && (x + width <= client.Right || i == firstShownTab);
				tabBounds.Add(shown ? new Rectangle(x, client.Top, Math.Min(width, client.Right - x), height) : Rectangle.Empty);
				if (shown)
					x += width;
			}
		}

		private int TabWidth(IDockContent content)
		{
			string text = content?.DockHandler.TabText ?? "";
			int width = padding * 3 + iconSize + TextRenderer.MeasureText(text, control.Font).Width;
			return Math.Min(width, maxTabWidth);
		}

		private void Control_Paint(object sender, PaintEventArgs e)
		{
			if (tabBounds.Count != tabs.TabCount)
				LayoutTabs();
			Graphics g = e.Graphics;
			using (var back = new SolidBrush(Theme.Current.GetColor("line_darker_gray")))
				g.FillRectangle(back, tabs.ClientRectangle);
			for (int i = 0; i < tabBounds.Count; i++)
			{
				Rectangle bounds = tabBounds[i];
				IDockContent content = tabs.GetTabContent(i);
				if (bounds.IsEmpty || content == null)
					continue;
				bool active = i == tabs.ActiveTabIndex;
				using (var brush = new SolidBrush(Theme.Current.GetColor(active ? "background_window" : "background_gray")))
					g.FillRectangle(brush, bounds);
				var iconRect = new Rectangle(bounds.X + padding, bounds.Y + (bounds.Height - iconSize) / 2, iconSize, iconSize);
				Icon icon = (content as ParatextWindow)?.SizedIcon ?? content.DockHandler.Form.Icon;
				if (icon != null)
					g.DrawIcon(icon, iconRect);
				var textRect = new Rectangle(iconRect.Right + padding, bounds.Y, bounds.Right - iconRect.Right - padding * 2, bounds.Height);
				TextRenderer.DrawText(g, content.DockHandler.TabText, control.Font, textRect,
					Theme.Current.GetColor(active ? "text_normal" : "text_medium"),
					TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPadding);
			}
		}
	}
}

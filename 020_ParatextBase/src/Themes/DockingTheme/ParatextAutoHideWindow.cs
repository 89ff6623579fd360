/*
 * Lays out the sliding auto-hide window of a DockPanel. The usable area is the client area minus
 * the splitter strip on the edge that faces the rest of the panel, and the splitter is docked to
 * that same edge. Only the active pane is given that area; every other pane keeps the same size
 * but is moved off to the left.
 */
using System.Drawing;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace Paratext.Base.Themes.DockingTheme
{
	public sealed class ParatextAutoHideWindow : DockPanel.AutoHideWindowControl
	{
		public ParatextAutoHideWindow(DockPanel dockPanel)
			: base(dockPanel)
		{
			// DockPanelSuite 3.1.1 slides at its own fixed speed (no settable animation time).
		}

		/// <summary>False while a popup outside the window is open (DockPanelSuite 3.1.1 has no hook that reads it).</summary>
		public bool HideWhenMouseLeaves { get; set; } = true;

		/// <summary>
		/// Takes the splitter thickness off the side next to the rest of the panel. For example,
		/// bottom auto-hide with client 0,0,300,200 and splitter 4 gives 0,4,300,196. Top and left
		/// only shrink, because their splitter sits at the far edge.
		/// </summary>
		protected override Rectangle DisplayingRectangle
		{
			get
			{
				Rectangle rect = ClientRectangle;
				if (DockState == DockState.DockBottomAutoHide)
				{
					rect.Y += DockPanel.Theme.Measures.AutoHideSplitterSize;
					rect.Height -= DockPanel.Theme.Measures.AutoHideSplitterSize;
				}
				else if (DockState == DockState.DockRightAutoHide)
				{
					rect.X += DockPanel.Theme.Measures.AutoHideSplitterSize;
					rect.Width -= DockPanel.Theme.Measures.AutoHideSplitterSize;
				}
				else if (DockState == DockState.DockTopAutoHide)
					rect.Height -= DockPanel.Theme.Measures.AutoHideSplitterSize;
				else if (DockState == DockState.DockLeftAutoHide)
					rect.Width -= DockPanel.Theme.Measures.AutoHideSplitterSize;

				return rect;
			}
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			// Zero padding lets the pane bounds set below match DisplayingRectangle exactly.
			DockPadding.All = 0;

			// Docks the splitter on the inner edge, the same strip that DisplayingRectangle leaves
			// free.
			if (DockState == DockState.DockLeftAutoHide)
				m_splitter.Dock = DockStyle.Right;
			else if (DockState == DockState.DockRightAutoHide)
				m_splitter.Dock = DockStyle.Left;
			else if (DockState == DockState.DockTopAutoHide)
				m_splitter.Dock = DockStyle.Bottom;
			else if (DockState == DockState.DockBottomAutoHide)
				m_splitter.Dock = DockStyle.Top;

			Rectangle rectDisplaying = DisplayingRectangle;
			// An X of minus the width puts inactive panes fully left of view; width 300 gives X =
			// -300.
			Rectangle rectHidden = new Rectangle(-rectDisplaying.Width, rectDisplaying.Y,
				rectDisplaying.Width, rectDisplaying.Height);
			foreach (Control c in Controls)
			{
				if (c is DockPane pane)
					pane.Bounds = (pane == ActivePane) ? rectDisplaying : rectHidden;
			}

			// The base layout runs only after the splitter dock and the pane bounds are in place.
			base.OnLayout(levent);
		}
	}
}

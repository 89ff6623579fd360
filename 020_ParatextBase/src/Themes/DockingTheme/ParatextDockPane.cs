using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Paratext.Data.Themes;
using WeifenLuo.WinFormsUI.Docking;

namespace Paratext.Base.Themes.DockingTheme
{
	public sealed class ParatextDockPane : DockPane
	{
		public ParatextDockPane(IDockContent content, DockState visibleState, bool show) :
			base(content, visibleState, show)
		{
			Customize();
		}

		public ParatextDockPane(IDockContent content, FloatWindow floatWindow, bool show) :
			base(content, floatWindow, show)
		{
			Customize();
		}

		public ParatextDockPane(IDockContent content, DockPane previousPane, DockAlignment alignment,
			double proportion, bool show) : base(content, previousPane, alignment, proportion, show)
		{
			Customize();
		}

		public ParatextDockPane(IDockContent content, Rectangle floatWindowBounds, bool show)
			: base(content, floatWindowBounds, show)
		{
			Customize();
		}

		/// <summary>
		/// Null keeps these panes out of layout persistence.
		/// </summary>
		// DockPanelSuite 3.1.1's DockPane has no PersistString to override (nor HasCaption, virtual Appearance or
		// DisplayingRectangle): OnLayout below hides the caption and puts the tab strip on top instead.
		public string PersistString
		{
			get { return null; }
		}

		public new AppearanceStyle Appearance
		{
			get { return AppearanceStyle.Document; }
		}

		protected bool HasCaption
		{
			get { return false; }
		}

		/// <summary>
		/// Content starts below the tab strip, which is always subtracted here because the caption
		/// is turned off.
		/// </summary>
		protected override Rectangle ContentRectangle
		{
			get
			{
				Rectangle rect = DisplayingRectangle;
				Rectangle stripRect = TabStripRectangle;
				rect.Y += stripRect.Height;
				rect.Height -= stripRect.Height;
				return rect;
			}
		}

		public new Rectangle DisplayingRectangle
		{
			get
			{
				if (DockState == DockState.DockRightAutoHide)
				{
					var r = base.DisplayingRectangle;
					// Right auto-hide panes are inset 4px per side; Customize gives them a darker
					// back colour, which shows as a border.
					r.Inflate(-4, -4);
					return r;
				}
				return base.DisplayingRectangle;
			}
		}

		/// <summary>The content area, for the pane indicator (3.1.1 keeps ContentRectangle protected internal)</summary>
		internal Rectangle PaneContentRectangle => ContentRectangle;

		/// <summary>The tab strip as the base layout placed it (3.1.1 keeps its TabStripRectangle internal)</summary>
		private Rectangle TabStripRectangle => TabStripControl.Bounds;

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			if (HasCaption)
				return;
			foreach (var caption in Controls.OfType<DockPaneCaptionBase>())
				caption.Visible = false;
			Rectangle rect = DisplayingRectangle;
			TabStripControl.Bounds = new Rectangle(rect.X, rect.Y, rect.Width, TabStripRectangle.Height);
		}

		private void Customize()
		{
			Name = "paratextDockPane";
			BorderStyle = BorderStyle.None;
			BackColor = DockState == DockState.DockRightAutoHide ?
				ThemeEx.GetColor(Theme.Current, "line_docking_dark_gray") :
				ThemeEx.GetColor(Theme.Current, "line_darker_gray");
		}
	}
}

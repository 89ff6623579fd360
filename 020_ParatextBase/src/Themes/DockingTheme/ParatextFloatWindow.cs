using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Themes;
using Paratext.Base.Themes.DockingTheme;
using Paratext.Base.ParatextWindows;
using Paratext.Data.Themes;
using PtxUtils;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using SIL.Code;
using SIL.Windows.Forms.Scripture;
using WeifenLuo.WinFormsUI.Docking;

namespace Paratext.Base.Themes.DockingTheme
{
	/// <summary>
	/// Float window with a themed title bar, a pin button that keeps it owned by the dock panel's
	/// form, and a reference-navigation toolbar.
	/// </summary>
	public sealed class ParatextFloatWindow : FloatWindow, IActiveWindowProvider, PtxUtils.UI.PersistedDockingWindow
	{
		private readonly SnappingFormHelper snappingHelper;
		private readonly ToolStripHoverButton pinButton;
		private ToolStripVerseControl toolStripVerseControl;
		private WindowManagerHelper windowHelper;
		private PtxUtils.UI.Winforms.FocusingToolStrip toolStrip;
		private CustomWindowTitleBar titleBar;
		private bool isPinned;
		private FormWindowState prevState;
		private bool stateRestored;
		private static bool arrowsFlipped = false;

		public ParatextFloatWindow(DockPanel dockPanel, DockPane pane)
			: base(dockPanel, pane)
		{
			// Both constructors must create the snapping helper and pin button before Customize,
			// which adds the pin button to the title bar and sets its icon.
			snappingHelper = new SnappingFormHelper(this, true);
			pinButton = new ToolStripHoverButton();

			Customize();

			// Set after Customize so the pin icon and tooltip reflect the default pinned state.
			IsPinned = SharedSettings.Settings.Default.PinFloatingWinByDefault;
		}

		public ParatextFloatWindow(DockPanel dockPanel, DockPane pane, Rectangle bounds)
			: base(dockPanel, pane, bounds)
		{
			snappingHelper = new SnappingFormHelper(this, true);
			pinButton = new ToolStripHoverButton();

			Customize();

			IsPinned = SharedSettings.Settings.Default.PinFloatingWinByDefault;
		}

		public bool IsPinned
		{
			get { return isPinned; }
			set
			{
				// Set owner to DockPanel's parent form.
				// - Ensures this float window is always above its parent.
				// - Ensures this float window is always minimized when its parenet is minimized.
				Form owner = value ? (DockPanel.FindForm() ?? new Form()) : null;
				// The field is set before Owner so UpdatePushPinIcon reads the new value.
				isPinned = value;
				Owner = value ? owner : null;
				UpdatePushPinIcon();
			}
		}

		/// <summary>
		/// Static so the shared arrow images are flipped once per process, not once per window.
		/// </summary>
		public static bool ArrowsFlipped
		{
			get { return arrowsFlipped; }
			set { arrowsFlipped = value; }
		}

		public bool KeepBounds { get; set; }

		// 3.1.1's FloatWindow has no PersistString, SetText or RefreshChanges to override: SetText runs after its layout
		// (OnLayout below), and its own border refresh still runs.
		public string PersistString
		{
			get
			{
				// Only the pinned flag is persisted, as "True" or "False".
				return IsPinned.ToString();
			}
		}

		public override Rectangle DisplayingRectangle
		{
			get
			{
				var rect = base.DisplayingRectangle;
				var pad = DockPanel.Theme.Measures.DockPadding;

				// remove padding used for title and toolbar
				var yOffset = (titleBar?.Height ?? 0) + (toolStrip?.Height ?? 0) + Padding.Top + pad;
				// The client area starts below the title bar, toolbar and top padding plus one
				// dock pad; the height loses that offset and one more pad for the bottom border.
				rect.Y += yOffset;
				rect.Height -= (yOffset + pad);

				// remove padding used for borders
				rect.X += pad;
				// One pad on each side, so a 300px wide area with a 4px pad becomes 292px starting
				// 4px in.
				rect.Width -= pad * 2;

				return rect;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// windowHelper is assigned in Customize, which every constructor runs, so it is not
			// null here.
			windowHelper.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>False: dragging the title bar moves the window as a window rather than starting a docking drag</summary>
		public bool AllowDragTitleBar { get; set; } = true;

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			SetText();
		}

		private void SetText()
		{
			// With one visible pane the window takes that pane's tab text and icon; with several
			// it shows the program title and icon; with none it keeps what it had.
			if (VisibleNestedPanes.Count == 1)
			{
				Text = VisibleNestedPanes[0].ActiveContent?.DockHandler.TabText;
				Icon = VisibleNestedPanes[0].ActiveContent?.DockHandler.Icon;
			}
			else if (VisibleNestedPanes.Count > 1)
			{
				Text = ParatextInfo.ParatextTitleWithVersion;
				Icon = Localizer.Default.GetIcon();
			}
			titleBar?.UpdateTitleBarStrip();
		}

		// On maximizing or restoring, FloatWindowTitleBar.SetWindowRegion adds 2px padding to the right side.
		// This padding is intended to hide the WS toolbar button space, but is undesirable in our docking control.
		// To work around this, we safe the float window in its pre-maximized state and restore thos bounds.
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// Normal bounds handling applies unless OnSizeChanged has just seen a change back to
			// the Normal state.
			if (!stateRestored)
			{
				base.SetBoundsCore(x, y, width, height, specified);
				return;
			}

			// The requested bounds are ignored once and the saved RestoreBounds are applied
			// instead; the flag is then cleared so later resizes pass through.
			base.SetBoundsCore(RestoreBounds.X, RestoreBounds.Y,
					RestoreBounds.Width, RestoreBounds.Height, BoundsSpecified.All);
			stateRestored = false;
			prevState = WindowState;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			if (prevState != WindowState)
			{
				// Only a state change into Normal arms the one-shot restore in SetBoundsCore.
				stateRestored = WindowState == FormWindowState.Normal;
				prevState = WindowState;
			}

			base.OnSizeChanged(e);
		}
		private void RefreshChanges()
		{
			/* WIN-7485 - used to be overridden to make sure the FloatWindow border
			* was drawn correctly, but now we don't show a border at all.
			* Just not calling the base class function, because it redraws our borders.
			* This might cause bugs because it's no longer called!
			*/
		}

		// WM_NCCALCSIZE (0x0083) is not processed by the base FloatWindow class, so the window
		// decorator class is used to allow full customization of the title bar
		protected override void WndProc(ref Message m)
		{
			// Messages can still arrive after disposal, when the helpers are no longer usable.
			if (IsDisposed)
				return;

			// The snapping helper sees every message first; the title bar may then consume it, and
			// only unconsumed messages reach the base class.
			snappingHelper?.HandleWndProc(ref m);

			// Window title bar customization occurs here
			if (titleBar == null || !titleBar.HandleWndProc(ref m))
			{
				const int WM_NCLBUTTONDOWN = 0x00A1;
				if (!AllowDragTitleBar && m.Msg == WM_NCLBUTTONDOWN)
					DefWndProc(ref m);
				else
					base.WndProc(ref m);
				return;
			}
		}

		public ParatextWindow ActiveWindow
		{
			get { return windowHelper.ActiveWindow; }
		}

		public VerseControl VerseControl { get => toolStripVerseControl.VerseControl; }

		public void ReferenceHistoryBackward()
		{
			windowHelper.ReferenceHistoryBackward();
		}

		public void ReferenceHistoryForward()
		{
			windowHelper.ReferenceHistoryForward();
		}

		public bool IsMultipane
		{
			get { return NestedPanes.Count > 1; }
		}

		private void PinButton_Click(object sender, EventArgs e)
		{
			IsPinned = !IsPinned;
		}

		// The ToolStrip class does not seem to call this method, but we process the hotkeys at the parent's
		// level, so the VerseControles inside the ToolStrip are exempt from this processing
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Verse shortcuts are handled here at form level before the normal key processing.
			if (ParatextBase.VerseShortCuts.ProcessVerseShortCuts(ref msg, keyData, this, VerseControl))
				return true;

			return base.ProcessCmdKey(ref msg, keyData);
		}
		private void Customize()
		{
			RightToLeft = Localizer.RightToLeft ? RightToLeft.Yes : RightToLeft.No;

			FormBorderStyle = FormBorderStyle.Sizable;
			Padding = new Padding(0);
			MinimumSize = new Size(200, 200);
			ShowInTaskbar = true;
			DoubleClickTitleBarToDock = false;
			// Tab highlighting on hover depends on title bar dragging being disabled.
			AllowDragTitleBar = false;		// Fixes WIN-15934. Tabs now always highlight when hovering.
			BackColor = ThemeEx.GetColor(Theme.Current, "background_docking_dark_gray");

			// Initialize toolstrip contents
			var nextToRefButton = new ToolStripSplitButton(ThemeEx.GetImage(Theme.Current, "arrow_right", false));
			var prevToRefButton = new ToolStripSplitButton(ThemeEx.GetImage(Theme.Current, "arrow_left", false));
			prevToRefButton.AutoToolTip = false;
			nextToRefButton.AutoToolTip = false;
			prevToRefButton.ToolTipText = Localizer.Str("ParatextFloatWindow_1", "Go back one reference (Alt+Left)");
			nextToRefButton.ToolTipText = Localizer.Str("ParatextFloatWindow_2", "Go forward one reference (Alt+Right)");

			// Only flip images once, in case the float window is closed and reopened
			if (RightToLeft == RightToLeft.Yes)
			{
				// Flipping the shared images a second time would flip them back to their original
				// direction.
				if (!ArrowsFlipped)
				{
					ArrowsFlipped = true;
					prevToRefButton.Image.RotateFlip(RotateFlipType.RotateNoneFlipX);
					nextToRefButton.Image.RotateFlip(RotateFlipType.RotateNoneFlipX);
				}
				// In right-to-left layouts the arrows are mirrored, so the Alt+Left and Alt+Right
				// hints are swapped.
				prevToRefButton.ToolTipText = Localizer.Str("ParatextFloatWindow_3", "Go back one reference (Alt+Right)");
				nextToRefButton.ToolTipText = Localizer.Str("ParatextFloatWindow_4", "Go forward one reference (Alt+Left)");
			}

			toolStripVerseControl = new ToolStripVerseControl();

			// WIN-15888
			// - The "Scroll Group" button and the "Project/Resource" display controls must be next to each other, left to right.
			// - The code does not preserve this ordering when it renders these controls.
			// - The code always orders them with the Scroll Group button visually on top of the Project/Resource control, regardless of their declared order.
			// - The documentation does not mention how to correct this behavior, other than for the BeginGroup property.
			// 
			// This results in visually overlapping buttons in right-to-left mode, so we must select an order that preserves both their visual location and their
			// default order of input focus.
			// 
			// - Order of addition: Scroll Group, Project/Resource display
			var ptScrollGroupButton = new ToolStripSplitButton(ScrollGroup.A.ToString());
			var projectCombo = new ToolStripComboBox("projectCombo");
			projectCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			projectCombo.DropDownWidth = 400;
			projectCombo.Margin = new Padding(5, 0, 3, 0);
			projectCombo.MaxDropDownItems = 20;
			projectCombo.Size = new Size(121, 27);
			projectCombo.ToolTipText = "Select project/resource";

			// Just customizing FocusingToolStrip's behavior, so VerseControl will still get intercepted for e.g. ALT + Down
			toolStrip = new FocusingToolStrip();
			toolStrip.GripStyle = ToolStripGripStyle.Hidden;
			toolStrip.Renderer = new ThemeToolStripRenderer();
			toolStrip.Items.Add(prevToRefButton);
			toolStrip.Items.Add(nextToRefButton);
			toolStrip.Items.Add(new ToolStripSeparator());
			toolStrip.Items.Add(ptScrollGroupButton);
			toolStrip.Items.Add(projectCombo);
			toolStrip.Items.Add(toolStripVerseControl);
			toolStrip.Dock = DockStyle.Top;
			Controls.Add(toolStrip);

			// Customize title bar. Can be done after toolStrip has been added, since it's dock order is greater.
			// This custom title serves three purposes:
			//   1) It allows us to change the theme of the title bar without leaving ugly white bits around the edges
			//   2) It allows us to control the initial size of the title text
			//   3) It allows us to place buttons, such as the Pin Button, inside the title bar
			titleBar = CustomWindowTitleBar.Customize(this, false, true);
			UpdatePushPinIcon();
			pinButton.Click += PinButton_Click;
			pinButton.Alignment = ToolStripItemAlignment.Right;
			pinButton.Margin = new Padding(0, 0, 15, 0);
			// The pin button must exist and have an icon before it is added to the title bar.
			titleBar.AddToTileBar(pinButton);

			ResizeRedraw = true;

			// Created last, after every toolbar control it drives has been built.
			windowHelper = new WindowManagerHelper(this, ptScrollGroupButton, prevToRefButton, nextToRefButton, projectCombo, toolStripVerseControl);
		}

		private void UpdatePushPinIcon()
		{
			pinButton.Image = ThemeEx.GetImage(Theme.Current,
				IsPinned ? "pushpin_pinned" : "pushpin", false);
			pinButton.HoverImage = ThemeEx.GetImage(Theme.Current,
				IsPinned ? "pushpin_pinned_mouseover" : "pushpin_mouseover", false);
			pinButton.ToolTipText = IsPinned ? Localizer.Str("ParatextFloatWindow_5", "Always on top")
				: Localizer.Str("ParatextFloatWindow_6", "Not always on top");
		}

	}
}

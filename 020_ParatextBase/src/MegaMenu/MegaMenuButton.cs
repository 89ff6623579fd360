/*
 * Draws a caption button that shows a hamburger image beside a window icon, with optional
 * scroll-group and send/receive badges, and toggles a MegaMenu popup built from the given menu
 * strips. UpdateProperties must supply an icon before any images are drawn; RefreshIconImages then
 * rebuilds the normal and hover bitmaps and hands them to the base button. A static popup
 * reference and a static toggle timestamp are shared by all instances, so ClosePopupMenu can close
 * whichever menu is open. The parent control's Paint event draws a separator line while the button
 * is hovered or highlighted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using PtxUtils;
using PtxUtils.UI;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes;
using Paratext.Base.Themes.DockingTheme;
using Paratext.Data.Themes;
using SIL.Linq;
using NetLoc;
using Paratext.Base.SafeMode;
using Paratext.SubsystemInterfaces;

namespace Paratext.Base.MegaMenu
{
	/// <summary>
	/// This MenuButton paints the icon used with the MegaMenu button on ParatextWindows.
	/// </summary>
	public class MegaMenuButton : ParatextCaptionButton
	{
		/// <summary>
		/// Gap in pixels between the hamburger image and the window icon; with the default iconSize
		/// of 16, the button is 16 * 2 + 5 = 37 pixels wide before any badge gap.
		/// </summary>
		private const int imageGap = 5;
		/// <summary>
		/// Static, so every button shares it: it holds the most recently opened popup, letting
		/// ClosePopupMenu close it without a reference to the button.
		/// </summary>
		private static PopupControl activePopup = null;
		private readonly int iconSize;
		private ToolTip tooltip;
		private readonly Control parentControl;
		/// <summary>Represents the button with the mouse is not over it.</summary>
		private Image menuButtonNormalImage;
		/// <summary>Represents the button with the mouse is over it.</summary>
		private Image menuButtonHoverImage;
		private Icon icon;
		private MenuStrip[] menusToShow;
		/// <summary>
		/// This button's open popup; while it is non-null, a toggle closes the popup instead of
		/// opening another.
		/// </summary>
		private PopupControl showingPopup;
		private IZoomable zoomable;
		private IUpdateMenus menuUpdater;
		private bool highlightButton;
		private bool owningWindowActive;
		private bool darkTheme;
		private static readonly TimeSpan minToggleElapseTime = TimeSpan.FromMilliseconds(500);
		/// <summary>
		/// Static and shared by all buttons. ClosePopup also stamps it, so a click that lands
		/// within 500 ms of a popup closing is ignored instead of reopening the menu.
		/// </summary>
		private static DateTime lastToggleTime;
		/// <summary>
		/// Weak, so the button does not keep the window alive; it is passed to
		/// SendReceiveBadgeHelper when the badge is drawn.
		/// </summary>
		private WeakReference<ParatextWindow> lastActiveWindow;
		private Enum<ScrollGroup> scrollingGroup = ScrollGroup.Invisible;
		private bool showUpdateNotification = false;

		public MegaMenuButton(Control parentControl, Icon icon, MenuStrip menuToShow,
			IUpdateMenus menuUpdater, IZoomable zoomable, string toolTipText, int iconSize = 16)
		{
			this.parentControl = parentControl;
			this.iconSize = iconSize;

			// The separator line is drawn on the parent, not the button; Dispose removes this
			// handler.
			parentControl.Paint += ParentControl_Paint;

			if (toolTipText != null)
			{
				tooltip = new ToolTip();
				var acc = KeyboardShortcutHelper.GetStringForKey(IsMainMenuIcon ?
					KeyboardShortcutHelper.mainMenuAcceleratorKey :
					KeyboardShortcutHelper.windowMenuAcceleratorKey);
				tooltip.SetToolTip(this, toolTipText + " (" + acc + ")");
			}

			// This is only a starting size; RefreshIconImages widens the button by the badge gap.
			Size = new Size(iconSize * 2 + imageGap, iconSize);
			Name = "MenuButton";

			// With a null icon, no menus, updater or zoomable are stored, so ToggleShowMenu does
			// nothing until UpdateProperties is called.
			if (icon != null)
				UpdateProperties(icon, new[] { menuToShow }, menuUpdater, zoomable, null);
		}

		public bool HighlightButton
		{
			get { return highlightButton; }
			set
			{
				if (highlightButton == value)
					return;
				highlightButton = value;

				UpdateButtonImages();
				parentControl.Invalidate();
			}
		}

		/// <summary>
		/// The main-menu button is recognised only by an icon size of 24. Any other size, including
		/// the default 16, gets the window-menu accelerator, the normal popup type, no white icon
		/// and the darker hover colour.
		/// </summary>
		public bool IsMainMenuIcon => iconSize == 24;

		public bool IsDarkTheme
		{
			get { return darkTheme; }
			set { darkTheme = value; }
		}

		public Enum<ScrollGroup> ScrollingGroup
		{
			get => scrollingGroup;
			set
			{
				if (value == scrollingGroup)
					return;
				scrollingGroup = value;
				RefreshIconImages();
			}
		}

		public bool ShowUpdateNotification
		{
			get => showUpdateNotification;
			set
			{
				if (value == showUpdateNotification)
					return;
				showUpdateNotification = value;
				RefreshIconImages();
			}
		}

		private ParatextAutoHideWindow AutoHideWindow
		{
			get
			{
				var candidate = Parent;
				while (candidate != null && !(candidate is ParatextAutoHideWindow))
					candidate = candidate.Parent;

				// Null when no ancestor is a ParatextAutoHideWindow.
				return (ParatextAutoHideWindow)candidate;
			}
		}

		public void UpdateProperties(Icon newIcon, IEnumerable<MenuStrip> menuStripsToShow,
			IUpdateMenus newMenuUpdater, IZoomable newZoomable, ParatextWindow activeWindow)
		{
			if (newIcon == null)
				throw new ArgumentNullException(nameof(newIcon));

			// A null sequence leaves menusToShow null, so toggling then shows nothing.
			menusToShow = menuStripsToShow?.ToArray();
			menuUpdater = newMenuUpdater;
			zoomable = newZoomable;
			// A null activeWindow keeps the earlier reference for badge drawing.
			if (activeWindow != null)
				lastActiveWindow = new WeakReference<ParatextWindow>(activeWindow);

			// The strips are disabled while they sit here; ToggleShowMenu re-enables them through
			// menuUpdater just before showing the popup.
			menusToShow?.ForEach(ms => ms.Enabled = false);

			// Redrawing is skipped when the same Icon instance is passed again.
			CreateIconImages(newIcon);
		}

		public void ToggleShowMenu(string acceleratorKey = null)
		{
			var now = DateTime.Now;
			var elapsed = now - lastToggleTime;
			// If this method is called more than once in less than a certain time,
			// assume that this (and the associated popup) is a side effect of closing and we
			// should ignore these calls. (TE-720)
			if (elapsed < minToggleElapseTime)
				return;
			lastToggleTime = now;

			if (showingPopup != null)
			{
				showingPopup.Close();
				return;
			}

			if (menusToShow != null && menusToShow.Length > 0)
			{
				if (menuUpdater != null)
				{
					menuUpdater.SetAllMenus(enabled: true);
					menuUpdater.UpdateMenuStatus();
				}
				// The popup is anchored one pixel below the button's bottom-left corner, and both
				// the static and the instance reference point to it.
				activePopup = showingPopup = MegaMenu.Show(this, menusToShow, zoomable, new Point(0, Height + 1),
					!SafeModeManager.Default.SafeMode, acceleratorKey,
					IsMainMenuIcon ? MegaMenuType.Main : MegaMenuType.Normal);

				// A null popup leaves showingPopup null, so the next toggle tries to show the menu
				// again.
				if (showingPopup == null)
					return;

				var autoHideWindow = AutoHideWindow;
				if (autoHideWindow != null)
					autoHideWindow.HideWhenMouseLeaves = false;
				showingPopup.Closed += (s, a) => ClosePopup();
			}
		}

		private void ClosePopup()
		{
			var autoHideWindow = AutoHideWindow;
			if (autoHideWindow != null)
				autoHideWindow.HideWhenMouseLeaves = true;
			showingPopup = null;
			activePopup = null;
			lastToggleTime = DateTime.Now;
		}

		public void UpdateMegaMenuTheme(bool isActive)
		{
			owningWindowActive = isActive;
			// Images are redrawn only when the dark state that would be computed now differs from
			// the one last drawn; window-menu buttons just record whether the window is active.
			if (IsMainMenuIcon && IsDarkTheme != (RgbColor.IsWindowsAccentColorDark() && owningWindowActive))
				RefreshIconImages();
		}

		public static void ClosePopupMenu()
		{
			if (activePopup == null)
				return;
			activePopup.Close();
			activePopup = null;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				tooltip?.Dispose();
				tooltip = null;
				// Unhooked so the parent stops calling into a disposed button.
				parentControl.Paint -= ParentControl_Paint;
			}

			base.Dispose(disposing);
		}

		protected override void OnClick(EventArgs e)
		{
			// Clicks are ignored while the active tab's ParatextWindow has not finished its
			// initial load; other parents or tab contents go through.
			if (parentControl is PaneCaptionHelper.ITabsProvider { } tp && tp.GetTabContent(tp.ActiveTabIndex) is ParatextWindow { } pw && !pw.InitialLoadFinished)
				return;
			base.OnClick(e);

			ToggleShowMenu(null);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			parentControl.Invalidate();
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			parentControl.Invalidate();

			if (showingPopup != null)
			{
				// Keep popup open if mouse is within bounds of control otherwise close on the next tick if not
				var closeOnTickTimer = new Timer();
				// The popup stays up for one second after the mouse leaves; on the tick it closes
				// only if the mouse is not inside the MegaMenu.
				closeOnTickTimer.Interval = 1000;
				closeOnTickTimer.Start();

				closeOnTickTimer.Tick += (sender, args) =>
				{
					closeOnTickTimer.Stop();
					// The first item is cast to a ToolStripControlHost wrapping a MegaMenu; any
					// other item type throws InvalidCastException.
					if (showingPopup != null && showingPopup.Items.Count > 0 &&
						!((MegaMenu)((ToolStripControlHost)showingPopup.Items[0]).Control).MouseInMenu)
					{
						showingPopup.Close();
					}
				};
			}
		}

		/// <summary>
		/// When the button is moused over or highlighted, paint a separator line beside it
		/// on the parent control.
		/// </summary>
		private void ParentControl_Paint(object sender, PaintEventArgs e)
		{
			var clipRegion = parentControl.ClientRectangle;
			var graphics = e.Graphics;
			if (IsMouseOver || highlightButton)
			{
				// 15% is trimmed top and bottom: for a parent 40 pixels high, the trim is 6 and
				// the line is 28 pixels tall.
				var highlightBoundsVerticalTrim = (int)(clipRegion.Height * 0.15);

				var rtl = Localizer.RightToLeft;
				using (var highlightBrush = new SolidBrush(ThemeEx.GetColor(Theme.Current, "line_docking_gray")))
					graphics.FillRectangle(highlightBrush,
						rtl ? clipRegion.Right - Right - 2 : Right + 2,
						clipRegion.Top + highlightBoundsVerticalTrim,
						1,
						clipRegion.Height - highlightBoundsVerticalTrim * 2);
			}
		}

		private void CreateIconImages(Icon newIcon)
		{
			if (icon == newIcon)
				return;
			icon = newIcon;

			RefreshIconImages();
		}

		public void RefreshIconImages()
		{
			var rtl = Localizer.RightToLeft;

			if (icon == null)
				return; // Not yet set, so can't refresh

			// Dark only when the Windows accent colour is dark and the owning window is active, as
			// recorded by UpdateMegaMenuTheme.
			IsDarkTheme = RgbColor.IsWindowsAccentColorDark() && owningWindowActive;
			bool showDarkModeIcon = IsMainMenuIcon && IsDarkTheme;

			var hamburger = showDarkModeIcon ?
				ThemeEx.GetImage(Theme.Current, "hamburger_white_24", false) :
				ThemeEx.GetImage(Theme.Current, "hamburger_black_24", false);

			// The themed image is scaled when its width differs from iconSize, for example a
			// 24-pixel image shrunk to 16 for window buttons.
			var hamburgerIcon = hamburger.Size.Width != iconSize ? ImageUtils.MakeThumbnail(hamburger, iconSize, iconSize, Color.Black) : hamburger;
			// Left-to-right puts the hamburger at x 0 and the icon at iconSize + imageGap (21 for
			// size 16); right-to-left swaps them.
			var iconBounds = new Rectangle(rtl ? 0 : iconSize + imageGap, 0, iconSize, iconSize);

			// The old bitmaps are disposed before new ones replace them.
			menuButtonNormalImage?.Dispose();
			menuButtonHoverImage?.Dispose();

			// add space for either badge or issues indicator, if applicable
			int width = iconSize * 2 + imageGap + ScrollGroupBadgeHelper.GetBadgeGap(scrollingGroup);
			menuButtonNormalImage = new Bitmap(width, iconSize, PixelFormat.Format32bppArgb);
			menuButtonHoverImage = new Bitmap(width, iconSize, PixelFormat.Format32bppArgb);
			// For example, iconSize 16 and a badge gap g give a button 37 + g pixels wide.
			Size = new Size(width, iconSize);
			// The send/receive badge sits at the left end in left-to-right layout and at the right
			// end in right-to-left layout.
			var badgeXCoord = rtl ? width - iconSize : 0;
			var badgeBounds = new Rectangle(badgeXCoord, 0, iconSize, iconSize);

			using (var iconClipped = new Icon(this.icon, iconBounds.Size))
			using (var normalGraphics = Graphics.FromImage(menuButtonNormalImage))
			{
				// draw the main menu icon image
				normalGraphics.DrawImage(hamburgerIcon, new Point(rtl ? iconSize + imageGap : 0, 0));

				// and draw the PT icon
				normalGraphics.DrawIcon(iconClipped, iconBounds);
				ScrollGroupBadgeHelper.DrawImage(normalGraphics, ScrollingGroup, iconBounds, rtl ? 0 : iconSize+imageGap, false);
				SendReceiveBadgeHelper.DrawBadge(normalGraphics, badgeBounds, rtl ? 0 : iconSize, lastActiveWindow, showDarkModeIcon, false, IsMainMenuIcon);
			}

			// Get the icon for the hover image.
			var hamburgerBlack = ThemeEx.GetImage(Theme.Current, "hamburger_black_24", false);

			var iconBlack = hamburgerBlack.Size.Width != iconSize ? ImageUtils.MakeThumbnail(hamburgerBlack, iconSize, iconSize, Color.Black) :
				hamburgerBlack;

			var mouseOverColor = ThemeEx.GetColor(Theme.Current,
				IsMainMenuIcon ? "mouseover_background_megamenu_bluer" : "mouseover_background_megamenu_dark_bluer");

			using (var iconClipped = new Icon(this.icon, iconBounds.Size))
			using (var hoverGraphics = Graphics.FromImage(menuButtonHoverImage))
			{
				// Fill background
				hoverGraphics.FillRectangle(new SolidBrush(mouseOverColor),
					rtl ? iconSize + imageGap : 0, 0, iconSize, iconSize);

				// draw the main menu icon image
				hoverGraphics.DrawImage(iconBlack, new Point(rtl ? iconSize + imageGap : 0, 0));

				// and the PT icon
				hoverGraphics.DrawIcon(iconClipped, iconBounds);
				ScrollGroupBadgeHelper.DrawImage(hoverGraphics, ScrollingGroup, iconBounds, rtl ? 0 : iconSize + imageGap, false);
				SendReceiveBadgeHelper.DrawBadge(hoverGraphics, badgeBounds, rtl ? 0 : iconSize, lastActiveWindow, showDarkModeIcon, false, IsMainMenuIcon);
			}

			// The new bitmaps reach the base button only through this call.
			UpdateButtonImages();
		}

		private void UpdateButtonImages()
		{
			// While highlighted, the hover image is passed for all three images; otherwise only
			// the second argument is the hover image.
			if (highlightButton)
				UpdateImages(menuButtonHoverImage, menuButtonHoverImage, menuButtonHoverImage);
			else
				UpdateImages(menuButtonNormalImage, menuButtonHoverImage, menuButtonNormalImage);
		}
	}
}

/*
 * Renders a set of WinForms menu items as a generated HTML document inside an embedded HTML editor
 * control, and shows it in a popup that can open nested popups for submenus. The static Show
 * method builds the popup and picks the menu class from the menu type and the first item. It then
 * wires the popup's closing, moving and resizing to the menu and to the owning form. Each menu
 * draws itself through DrawMenu, which fills baseHtml with CSS, generated rows and script. Clicks
 * on links arrive as navigation requests that ParseTarget splits and HtmlMenu_BeforeNavigate
 * dispatches, while key and focus events arrive through HtmlMenu_HtmlEvent. Nested menus link to
 * their parent through parentMenu: startingPopup is set up the whole chain while a popup opens,
 * MouseInMenu recurses down into an open submenu, and clicking an item closes every ancestor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using NetLoc;
using quavitra;
using Paratext.Base.ParatextWindows;
using Paratext.Base.SafeMode;
using Paratext.Data.Themes;
using Paratext.FormattedEditor;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;

namespace Paratext.Base.MegaMenu
{
	/// <summary>
	/// Menu control shown inside a PopupControl; instances are created only through Show, because
	/// the constructor is protected and the popup wiring lives in Show.
	/// </summary>
	public class MegaMenu : UserControl
	{
		/// <summary>
		/// Raised by OnItemClicked; the handler added in Show closes the popup that hosts this
		/// menu.
		/// </summary>
		public event EventHandler ItemClicked;

		/// <summary>
		/// Raised by OnCloseRequested; the handler added in Show closes the hosting popup with the
		/// given reason and, on focus loss, can pass the request on to the parent menu.
		/// </summary>
		public event CloseRequestedHandler CloseRequested;

		/// <summary>
		/// lostFocus is true only for requests raised by the focus-loss timer; only those are
		/// forwarded to a parent menu whose MouseInMenu is false.
		/// </summary>
		public delegate void CloseRequestedHandler(
			MegaMenu sender,
			bool lostFocus,
			ToolStripDropDownCloseReason reason);

		#region Private Fields

		/// <summary>
		/// Format placeholders: {0} CSS, {1} generated menu body, {2} script, {3} an optional body
		/// onload attribute that selects the accelerator item, {4} an optional dir attribute on the
		/// html element for right-to-left layouts.
		/// </summary>
		private const string baseHtml = @"<html{4}>
<head>
<style type=""text/css"">
{0}
</style>
</head>
<body onmouseenter=""enterHtmlBody()"" onmouseleave=""leaveHtmlBody()""{3}>
{1}
<script>
{2}
</script>
</body>
</html>";

        /// <summary>
        /// Element id of the zoom percentage text box written into zoom rows by AppendMenuHtml.
        /// </summary>
        private const string zoomPercentageId = "zoomPercentage";

        /// <summary>
        /// Tolerance for comparing zoom values with zoomSteps: a zoom of 1.0 becomes 1.00001, so
        /// IncreaseZoom picks 1.1 and not a step that equals the current value apart from rounding
        /// error.
        /// </summary>
        private const double zoomFudge = 0.00001;
        /// <summary>
        /// Id of the parent menu's item that opened this submenu, null for a top-level menu; passed
        /// to parentMenu.SubMenuEntered when the mouse enters this menu.
        /// </summary>
        private readonly string owningMenuId;
        /// <summary>
        /// Holds the menu items, the expanded flag, the top menus and the id and
        /// keyboard-navigation lookups used when building and handling the HTML.
        /// </summary>
        protected readonly MenuData data;
        /// <summary>
        /// Control the popup is shown relative to; the constructor rejects null, and positioning
        /// reads its bounds within parent.Parent.
        /// </summary>
        private readonly Control parent;
        /// <summary>
        /// Menu that opened this one as a submenu, null for a top-level menu.
        /// </summary>
        private readonly MegaMenu parentMenu;
        /// <summary>
        /// May be null; zoom rows are then drawn disabled and "zoom" targets are ignored.
        /// </summary>
        private readonly IZoomable zoomProvider;
        private readonly KeyboardShortcutHelper shortcutHelper;
        /// <summary>
        /// Name of the item drawn with current='true'; set to "zoom" after zoom in or out so the
        /// redraw keeps the zoom row current.
        /// </summary>
        protected string currentMenuItem = null;
        /// <summary>
        /// Set by UpdateSize from the rendered document and returned by GetPreferredSize.
        /// </summary>
        private int preferredHeight;
        private int preferredWidth;
        /// <summary>
        /// Three quarters of the screen working area, set in DrawMenu and written as a CSS variable
        /// for single-column menus.
        /// </summary>
        private int maxHeight;
        /// <summary>
        /// Target id of the open submenu; hovering a different row starts closeSubmenuTimer, and
        /// SubMenuEntered acts only for this id.
        /// </summary>
        private string showingSubmenuId;
        /// <summary>
        /// Popup hosting the open submenu, or null; its Closed handler resets it to null.
        /// </summary>
        private PopupControl showingPopup;
        /// <summary>
        /// True from the constructor until Show has displayed the popup, on this menu and every
        /// ancestor; while set, focus loss does not close the menu.
        /// </summary>
        private bool startingPopup;
        /// <summary>
        /// 500 ms delay before closing the open submenu after the pointer moves to another row.
        /// </summary>
        private Timer closeSubmenuTimer;
        /// <summary>
        /// 200 ms delay after focusout before acting; non-null means a check is pending, so further
        /// focusout events are ignored.
        /// </summary>
        private Timer lostFocusTimer;
        /// <summary>
        /// 300 ms delay between showing a toggle item's new state and performing its click.
        /// </summary>
        private Timer clickUpdateTimer;
        /// <summary>
        /// Set on an already open submenu when its owning item is clicked again, so the next
        /// focus-loss tick refocuses it instead of closing it.
        /// </summary>
        private bool ignoreNextFocusLostCloseRequest = false;
        /// <summary>
        /// True while the zoom row has focus; makes the zoom row and its top menu column current
        /// when the menu is drawn.
        /// </summary>
        private bool focusOnView = false;
        /// <summary>
        /// Text of the top menu holding a ZoomMenuItem, set while drawing; IsCurrentMenu compares
        /// top menu text with it.
        /// </summary>
        private string zoomMenu = null;
        /// <summary>
        /// The Closing handler in Show reads this and then resets it, so it keeps the popup open
        /// for one close attempt only.
        /// </summary>
        protected bool forceStayOpen = false; // To keep menu open when a menu item opens a dialog
        private bool isSingleColumn = false;
        private bool clickUpdateInProgress = false;
        /// <summary>
        /// Starts true; MakeMenuActive sets it true and html leave, opening a submenu or entering a
        /// submenu sets it false.
        /// </summary>
        private bool mouseInMenu = true;
        /// <summary>
        /// Menu hosted in showingPopup; closing it goes through its CloseRequested event.
        /// </summary>
        private MegaMenu showingSubMenu;
        /// <summary>
        /// Expanded flag given at construction, unchanged by toggleexpand; selects the CSS class
        /// for items that safe mode marks unsafe.
        /// </summary>
        private readonly bool originallyExpanded;
        private IContainer components;
        private FirefoxHtmlEditorAdaptorWithoutWsPreWrap htmlMenu;
        /// <summary>
        /// Ascending zoom levels stepped through by IncreaseZoom and DecreaseZoom; the ends, 0.25
        /// and 4, match the 25 to 400 percent clamp for typed values and the dimmed buttons.
        /// </summary>
        private static readonly double[] zoomSteps = new double[]
                                                         {
                                                             0.25, 0.50, 0.6, 0.7, 0.8, 0.9, 1, 1.1, 1.2, 1.3, 1.4, 1.5, 1.75, 2, 2.5,
                                                             3, 3.5, 4,
                                                         };

		#endregion

		#region Connstructor and Helpers

		/// <summary>
		/// The order matters: the starting flag is set before anything can take focus,
		/// InitializeComponent creates htmlMenu before its handlers are attached, and DrawMenu runs
		/// last because it needs data, the shortcuts and the handlers.
		/// </summary>
		protected MegaMenu(
			MegaMenu parentMenu,
			string owningMenuId,
			Control parent,
			IMenuItemsProvider menuItemsProvider,
			IZoomable zoomProvider,
			bool expanded,
			string acceleratorKey)
		{
			this.parentMenu = parentMenu;
			// Marks this menu and all ancestors as starting; Show clears the flags with
			// EndStartingPopup after the popup is on screen.
			BeginStartingPopup();

			InitializeComponent();

			this.owningMenuId = owningMenuId;
			this.parent = parent ?? throw new ArgumentNullException(nameof(parent));
			// The helper gets null when parent does not implement IUpdateMenus.
			shortcutHelper = new KeyboardShortcutHelper(parent as IUpdateMenus);
			data = new MenuData(menuItemsProvider, expanded);
			this.zoomProvider = zoomProvider;
			originallyExpanded = expanded;

			// Find shortcuts in all the menus, irrespective of whether the menu is shown
			shortcutHelper.AddShortcutsForMenus(menuItemsProvider, KeyboardShortcutHelper.windowMenuAcceleratorKey);
			// Link clicks never load a new page; HtmlMenu_BeforeNavigate treats their targets as
			// commands.
			htmlMenu.AlwaysCancelDefaultNavigation = true;
			htmlMenu.BeforeNavigate += HtmlMenu_BeforeNavigate;
			htmlMenu.HtmlEvent += HtmlMenu_HtmlEvent;
			// Only this first draw passes the accelerator key; later redraws pass null so no item
			// is reselected.
			DrawMenu(acceleratorKey);

			MouseInMenu = true;
		}

        #endregion

        #region properties

        /// <summary>
        /// True when the pointer is in this menu, or, when it is not, whether it is in the open
        /// submenu, checked recursively down the chain.
        /// </summary>
        public bool MouseInMenu
		{
			get
			{
				if (mouseInMenu || showingPopup == null)
				{
					return mouseInMenu;
				}

				// Items[0] is the ToolStripControlHost that Show adds to every popup, so its
				// Control is the submenu.
				if (showingPopup?.Items[0] is ToolStripControlHost host && host.Control is MegaMenu menu)
				{
					return menu.MouseInMenu;
				}

				return false;
			}

			private set => mouseInMenu = value;
		}

		private string Css
		{
			get
			{
				// GetManifestResourceStream with a Type looks up the resource in that type's
				// namespace, and GetType() gives the runtime type, so a subclass looks in its own
				// namespace.
				using (Stream stream = Assembly.GetExecutingAssembly()
					.GetManifestResourceStream(GetType(), "MegaMenu.css"))
				{
					string css = new StreamReader(stream).ReadToEnd();
					// BASE_FONT becomes the localizer font family, or "Arial, sans-serif" when
					// none is set; theme tokens are then replaced. This runs on every DrawMenu.
					css = css.Replace(
						"BASE_FONT",
						ParatextLocalizer.LocFont == null ? "Arial, sans-serif" : ParatextLocalizer.LocFont.FontFamily.Name);
					return Theme.Current.ReplaceTokens(css, true);
				}
			}
		}

		private string JavaScript
		{
			get
			{
				using (Stream stream = Assembly.GetExecutingAssembly()
					.GetManifestResourceStream(GetType(), "MegaMenu.js"))
				{
					return new StreamReader(stream).ReadToEnd();
				}
			}
		}

		/// <summary>
		/// The "###%" format multiplies by 100, so a zoom of 1.25 shows as "125%"; without a zoom
		/// provider the text is "100%".
		/// </summary>
		private string ZoomString => zoomProvider?.Zoom.ToString("###%") ?? "100%";

        #endregion

        #region Methods

        /// <summary>
        /// Top-level menu built from whole menu strips: no parent menu, no owning menu id and no
        /// owning item rectangle.
        /// </summary>
        internal static PopupControl Show(
			Control parent,
			IEnumerable<MenuStrip> menuStrips,
			IZoomable zoomProvider,
			Point location,
			bool expanded,
			string acceleratorKey,
			MegaMenuType menuType = MegaMenuType.Normal)
		{
			// The created menu is discarded; only the popup is returned.
			return Show(
				null,
				null,
				parent,
				new MenuStripMenuItemsProvider(menuStrips),
				zoomProvider,
				location,
				Rectangle.Empty,
				expanded,
				acceleratorKey,
				menuType,
				out MegaMenu created);
		}

		/// <summary>
		/// Top-level menu built from an array of items, otherwise like the menu-strip overload.
		/// </summary>
		internal static PopupControl Show(
			Control parent,
			ToolStripMenuItem[] menuItems,
			IZoomable zoomProvider,
			Point location,
			bool expanded,
			string acceleratorKey,
			MegaMenuType menuType = MegaMenuType.Normal)
		{
			return Show(
				null,
				null,
				parent,
				new MenuItemMenuItemsProvider(menuItems),
				zoomProvider,
				location,
				Rectangle.Empty,
				expanded,
				acceleratorKey,
				menuType,
				out MegaMenu created);
		}

		/// <param name="owningMenuItem">
		/// Optional, used if we need to move out from under the owning menu item because we can't fit
		/// </param>
		private static PopupControl Show(
			MegaMenu parentMenu,
			string owningMenuId,
			Control parent,
			IMenuItemsProvider menuItemsProvider,
			IZoomable zoomProvider,
			Point location,
			Rectangle owningMenuItem,
			bool expanded,
			string acceleratorKey,
			MegaMenuType menuType,
			out MegaMenu createdMegaMenu)
		{
			// Core of every Show call: it hooks the owning form and the popup, creates the menu,
			// hosts it and shows it. Submenus pass themselves as parentMenu and get the new menu
			// back through createdMegaMenu.
			if (parent == null)
			{
				throw new ArgumentNullException(nameof(parent));
			}

			// Stays null when the method returns early because the parent has no top-level form.
			createdMegaMenu = null;

			var parentForm = parent.TopLevelControl as Form;
			if (parentForm == null)
			{
				return null; // not much point popping up a menu when there's no form to host it
			}

			var showingPopup = new PopupControl();
			MegaMenu megaMenu = null;

			EventHandler formMoved = null;
			// Closes the popup the first time the owning form moves; the handler removes itself
			// first so it runs only once.
			formMoved = (e, s) =>
			{
				parentForm.LocationChanged -= formMoved;
				showingPopup?.Close();
			};
			parentForm.LocationChanged += formMoved;

			EventHandler formActivated = null;
			// When the owning form is activated, the check is deferred to UI-thread idle time. The
			// popup is then closed unless the cursor is over a parent MegaMenuButton; for any
			// other parent the bounds are empty, so the popup closes.
			formActivated = (e, s) =>
			{
				parentForm.Activated -= formActivated;
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					ProgressUtils.InvokeLaterOnIdle(() =>
					{
						if (parent.Parent == null) return;
						var parentBounds = parent is MegaMenuButton
							? parent.Parent.RectangleToScreen(parent.Bounds)
							: Rectangle.Empty;
						if (!parentBounds.Contains(Cursor.Position))
						{
							showingPopup?.Close();
						}
					});
				});
			};
			parentForm.Activated += formActivated;

			// Cancels the close when it comes from an application click inside the parent
			// control's screen bounds, or when forceStayOpen is set. megaMenu is assigned further
			// down, before the popup is shown.
			showingPopup.Closing += (s, a) =>
			{
				if (parent.Parent == null) return;
				var parentBounds = parent.Parent.RectangleToScreen(parent.Bounds);
				a.Cancel = true;
				var mouseInBoundsOnAppClick = parentBounds.Contains(Cursor.Position) &&
												a.CloseReason == ToolStripDropDownCloseReason.AppClicked;
				a.Cancel = mouseInBoundsOnAppClick || megaMenu.forceStayOpen;
				megaMenu.forceStayOpen = false;
			};

			// After one successful move the LocationChanged handler does nothing more, including
			// for the change caused by its own move.
			bool changedLocation = false;
			showingPopup.LocationChanged += (s, a) =>
			{
				if (parent.Parent == null || showingPopup == null || changedLocation) return;

				var parentBounds = parent.Parent.RectangleToScreen(parent.Bounds);

				// Move above the parent if the popup overlaps it
				if (showingPopup.Bottom > parentBounds.Top && showingPopup.Top < parentBounds.Bottom)
				{
					// Places the popup 4 px above the parent when they overlap vertically: with
					// the parent at top 500 and bottom 530 and a popup at 510 with height 200, the
					// new top is 500 - 200 - 4 = 296.
					showingPopup.Location = new Point(showingPopup.Left, parentBounds.Top - showingPopup.Height - 4);
					changedLocation = true;
				}
				else
				{
					changedLocation = AdjustSubmenuPosition(parent, showingPopup, owningMenuItem, menuType);
				}
			};

			ToolStripControlHost host;
			// Context menus get ContextMegaMenu, which takes no expanded flag. Otherwise the first
			// item chooses the class, so a non-context provider needs at least one item for
			// First() to succeed.
			if (menuType == MegaMenuType.Context)
			{
				megaMenu = new ContextMegaMenu(parentMenu, owningMenuId, parent, menuItemsProvider, zoomProvider, acceleratorKey);
			}
			else
			{
				var displayOptionsMenuItem = menuItemsProvider.Items.First() as DisplayOptionsMenuItem;
				if (displayOptionsMenuItem != null)
				{
					megaMenu = new DisplayOptionsMegaMenu(
						parentMenu,
						owningMenuId,
						parent,
						menuItemsProvider,
						zoomProvider,
						expanded,
						acceleratorKey,
						displayOptionsMenuItem);
				}
				else if (menuItemsProvider.Items.First() is WithXsMenuItem)
				{
					// This class is built without a parent menu or an owning menu id.
					megaMenu = new WithXsMegaMenu(
						parent,
						menuItemsProvider,
						zoomProvider,
						expanded,
						acceleratorKey);
				}
				else
				{
					megaMenu = new MegaMenu(
						parentMenu,
						owningMenuId,
						parent,
						menuItemsProvider,
						zoomProvider,
						expanded,
						acceleratorKey);
				}
			}

			// The host has zero margin so the popup's 1 px padding is the only frame around the
			// menu.
			host = new ToolStripControlHost(megaMenu) { Margin = Padding.Empty };
			megaMenu.ItemClicked += (o, a) =>
			{
				showingPopup?.Close();
			};

			// Closes this popup with the given reason; for focus-loss requests it also asks the
			// parent menu to close when the pointer is not in that parent, so the whole chain can
			// fold up.
			megaMenu.CloseRequested += (o, lostFocus, reason) =>
			{
				showingPopup?.Close(reason);
				if (lostFocus && parentMenu != null && !parentMenu.MouseInMenu)
				{
					parentMenu.OnCloseRequested(o, true, reason);
				}
			};

			// Resize the popup to match the menu's preferred size
			megaMenu.Layout += (o, a) =>
			{
				// Layout also fires before the menu has a size, so empty sizes are skipped; the
				// popup takes the size UpdateSize computed and is then kept on screen.
				if (megaMenu.Size != Size.Empty && showingPopup != null)
				{
					showingPopup.MinimumSize = megaMenu.GetPreferredSize(Size.Empty);
					showingPopup.Size = showingPopup.MinimumSize;
					AdjustSubmenuPosition(parent, showingPopup, owningMenuItem, menuType);
				}
			};

			// With AutoClose off the popup does not close itself on outside clicks or focus loss;
			// the handlers here and in the menu decide when it closes.
			showingPopup.AutoClose = false;
			showingPopup.Padding = new Padding(1);
			showingPopup.Items.Add(host);

			showingPopup.Closed += (s, a) =>
			{
				// Can't dispose as we're still in the PopupControl event handler, so get around this
				if (showingPopup == null) return;
				// The local is set to null below, so a second Closed event returns early; the
				// deferred work also unhooks both form handlers before disposing.
				var toDispose = showingPopup;
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					parentForm.LocationChanged -= formMoved;
					parentForm.Activated -= formActivated;
					toDispose.Dispose();
				});

				showingPopup = null;
			};

			// The location is in the parent's client coordinates.
			showingPopup.Show(parent, location);
			// Clears startingPopup on this menu and its ancestors, so focus loss can close them
			// again.
			megaMenu.EndStartingPopup();

			createdMegaMenu = megaMenu;

			return showingPopup;
		}

		/// <summary>
		/// Ignores the proposed size; it returns what UpdateSize last measured, which is 0 by 0
		/// before the first measurement.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			return new Size(preferredWidth, preferredHeight);
		}

		protected internal virtual void OnCloseRequested(
			MegaMenu sender,
			bool lostFocus,
			ToolStripDropDownCloseReason reason = ToolStripDropDownCloseReason.CloseCalled)
		{
			CloseRequested?.Invoke(sender, lostFocus, reason);
		}

		/// <summary>
		/// Raises ItemClicked for this menu, which closes its popup, then asks each ancestor in
		/// turn to close with lostFocus false, so no menu in the chain stays open.
		/// </summary>
		protected internal void OnItemClicked(MegaMenu sender)
		{
			ItemClicked?.Invoke(sender, EventArgs.Empty);
			// Close all menus
			MegaMenu menu = parentMenu;
			while (menu != null)
			{
				menu.OnCloseRequested(menu, false, ToolStripDropDownCloseReason.CloseCalled);
				menu = menu.parentMenu;
			}
		}

		protected virtual void HtmlMenu_HtmlEvent(object s, HtmlEventArgs e)
		{
			// Handles three kinds of event: keydown for shortcuts, keyup for Alt, Esc and the back
			// arrow, and focusout for closing on focus loss.
			if (e.Event.EventType == "keydown")
			{
				// On rich text box keyDown we need to check if its a shortcut
				if (shortcutHelper.ShortCutExists(
					(Keys)e.Event.keyCode,
					e.Event.ShiftKey,
					e.Event.CtrlKey,
					e.Event.AltKey))
				{
					// The menus are closed before the shortcut runs, so the command runs with no
					// menu open.
					OnItemClicked(this);
					shortcutHelper.TryShortCut(
						(Keys)e.Event.keyCode,
						e.Event.ShiftKey,
						e.Event.CtrlKey,
						e.Event.AltKey);
				}
			}
			else if (e.Event.EventType == "keyup")
			{
				// Alt or Esc returns focus to the parent menu, if there is one, and closes this
				// menu; at top level it only closes.
				if (e.Event.keyCode == 18 /* alt */ || e.Event.keyCode == 27 /* esc */)
				{
					if (parentMenu != null)
					{
						MakeMenuActive(parentMenu);
					}

					OnCloseRequested(this, false, ToolStripDropDownCloseReason.CloseCalled);
				}

				// The back key points toward the parent menu: Left arrow (37) in left-to-right
				// layouts and Right arrow (39) in right-to-left ones; it closes submenus only.
				int leftKeyCode = Localizer.RightToLeft ? 39 : 37;
				if (e.Event.keyCode == leftKeyCode)
				{
					if (parentMenu != null)
					{
						MakeMenuActive(parentMenu);

						OnCloseRequested(this, false, ToolStripDropDownCloseReason.CloseCalled);
					}
				}
			}
			else if (e.Event.EventType == "focusout" && // Close popups when this items loses focus
					 showingPopup == null && !startingPopup &&
					 lostFocusTimer == null && Visible)
				// Don't close on multiple focus losses within a short time or if showing a submenu or starting one
			{
				// The 200 ms delay lets a submenu that is just opening, or a repeated click on its
				// owner, set its flags before anything is closed.
				lostFocusTimer = new Timer { Enabled = true, Interval = 200 };
				lostFocusTimer.Tick += (timer, te) =>
				{
					// Stopped first so each focusout leads to at most one tick.
					StopFocusLostTimer();

					if (ignoreNextFocusLostCloseRequest)
					{
						ignoreNextFocusLostCloseRequest = false;
						MakeMenuActive(this);
					}
					else if (startingPopup)
					{
						return;
					}
					else
					{
						// After the subclass hook, this menu closes as an application click. Focus
						// then goes back to the parent if the pointer is in it; otherwise the
						// parent is asked to close as well.
						HandleFocusLostTimer();
						OnCloseRequested(this, true, ToolStripDropDownCloseReason.AppClicked);
						if (parentMenu?.MouseInMenu ?? false)
						{
							MakeMenuActive(parentMenu);
						}
						else
						{
							parentMenu?.OnCloseRequested(
								this,
								true,
								ToolStripDropDownCloseReason.AppClicked);
						}
					}
				};
				lostFocusTimer.Start();
			}
		}

		/// <summary>
		/// Every navigation is cancelled, and the target is run as a command. The first
		/// dot-separated part picks the action: menu, zoom, column or row, html, setcurrent or
		/// toggleexpand.
		/// </summary>
		protected virtual void HtmlMenu_BeforeNavigate(
			object s,
			BeforeNavigateEventArgs e)
		{
			e.Cancel = true;

			if (clickUpdateInProgress)
			{
				// Ignore nav clicks whilst temporarily showing updated UI
				return;
			}

			string[] target = ParseTarget(e.Target);

			// "menu.<id>" targets; ids that MenuData cannot resolve are ignored.
			if (target[0] == "menu" && target.Length == 2)
			{
				ToolStripMenuItem[] menuItems = data.MenuItemsForId(target[1]);
				if (menuItems == null) return;

				// Opens a submenu when the id maps to several items or to any item with drop-down
				// items; other ids run a single item.
				if (menuItems.Length > 1 || menuItems.Any(m => m.DropDownItems.Count > 0))
				{
					if (showingPopup != null && showingPopup.Tag == menuItems)
					{
						// Popup is already showing the same sub-menu
						MegaMenu existingPopup = (showingPopup.Items[0] as ToolStripControlHost)?.Control as MegaMenu;
						// Clicking the owning item of the submenu already showing keeps it open
						// and raises it instead of reopening it.
						if (existingPopup != null)
						{
							existingPopup.ignoreNextFocusLostCloseRequest = true;
							showingPopup.BringToFront();
						}
					}
					else
					{
						// Cancels a pending delayed close and closes any other open submenu before
						// showing the new one.
						StopCloseTimer();

						showingSubMenu?.OnCloseRequested(
							this,
							false,
							ToolStripDropDownCloseReason.CloseCalled);
						Rectangle owningMenuItem;
						Point right;
						// Anchors the submenu at the clicked element's right edge and records the
						// owning row so AdjustSubmenuPosition can avoid covering it. Without a
						// source element it uses the mouse position and an empty rectangle, and no
						// row is avoided.
						if (e.SrcElement != null)
						{
							right = GetElementRightBoundary(e.SrcElement, out owningMenuItem);
						}
						else
						{
							right = MousePosition;
							owningMenuItem = Rectangle.Empty;
						}

						// The screen anchor is converted to the parent's client coordinates
						// because Show places the popup relative to parent.
						showingPopup = Show(
							this,
							target[1],
							parent,
							new MenuItemMenuItemsProvider(menuItems),
							zoomProvider,
							parent.PointToClient(right),
							owningMenuItem,
							data.Expanded,
							null,
							MegaMenuType.Normal,
							out showingSubMenu);
						// Clears both fields when the submenu closes for any reason.
						showingPopup.Closed += (se, ev) =>
						{
							showingPopup = null;
							showingSubMenu = null;
						};
						showingPopup.Tag = menuItems;
						showingSubmenuId = target[1];
						// This menu now reports MouseInMenu through the submenu.
						MouseInMenu = false;
					}
				}
				else if (menuItems[0] is BinaryMenuItem || menuItems[0] is DisplayOptionsMenuItem)
				{
					// Toggle-style items show their new state before the click runs. If their row
					// is not found in the document, they are clicked at once.
					var htmlElement =
						htmlMenu?.DocumentHTML.GetElementByID(MenuData.GetIdForMenuItem(menuItems[0]));
					if (htmlElement != null)
					{
						clickUpdateInProgress = true;
						StringBuilder strBldr = new StringBuilder();
						// clickUpdate builds only the row's cells with the checked state inverted,
						// so the result can replace the inner HTML of the existing row.
						AppendMenuHtml(strBldr, menuItems[0], false, null, false, true);
						htmlElement.innerHTML = strBldr.ToString();
						htmlElement.className += " clicked";
						// For 300 ms the row shows the toggled state and the "clicked" class, and
						// other navigation is ignored; then the real click runs.
						clickUpdateTimer = new Timer { Interval = 300 };
						clickUpdateTimer.Tick += (sender, args) =>
						{
							clickUpdateTimer.Stop();
							clickUpdateTimer = null;
							clickUpdateInProgress = false;
							ClickMenuItem(menuItems[0]);
						};
						clickUpdateTimer.Start();
					}
					else
					{
						ClickMenuItem(menuItems[0]);
					}
				}
				else if (!(menuItems[0] is ZoomMenuItem))
				{
					// Zoom rows are not clicked as items; their own zoom links do the work.
					ClickMenuItem(menuItems[0]);
				}
			}
			else if (target[0] == "zoom" && zoomProvider != null)
			{
				// Zoom in and out move one step through zoomSteps. "set:<value>" reads a whole
				// percentage: "set:150%" gives 150, so zoom 1.5. Text that does not parse keeps
				// the current zoom, and values are clamped, so 900 becomes 400 (zoom 4.0).
				focusOnView = true;
				if (target[1] == "in")
				{
					currentMenuItem = "zoom";
					IncreaseZoom();
				}
				else if (target[1] == "out")
				{
					currentMenuItem = "zoom";
					DecreaseZoom();
				}
				else if (target[1].Contains("set"))
				{
					string zoomString = target[1].Split(new char[] { ':' }, 2)[1];
					string deciamlPercentageString = zoomString.Replace("%", string.Empty);
					short percent;
					if (!short.TryParse(deciamlPercentageString, out percent))
					{
						percent = (short)(zoomProvider.Zoom * 100);
					}
					if (percent < 25)
					{
						percent = 25;
					}
					else if (400 < percent)
					{
						percent = 400;
					}
					zoomProvider.Zoom = percent / 100.0;
					zoomMenu = null;
					focusOnView = false;
				}

				// The menu is redrawn to show the new zoom percentage and button states.
				DrawMenu(null);
			}
			else if (target[0] == "column" || target[0] == "row")
			{
				// "column.3" or "row.2" targets lay out the owning form's windows when the form
				// implements IWindowLayoutHandler, then close the menus.
				var windowLayout = parent.FindForm() as IWindowLayoutHandler;
				if (windowLayout != null)
				{
					Orientation newOrientation =
						target[0] == "column" ? Orientation.Column : Orientation.Row;
					int count = int.Parse(target[1]);
					windowLayout.LayoutWindows(newOrientation, count);
					OnItemClicked(this);
				}
			}
			else if (target[0] == "html")
			{
				// When the pointer enters a submenu, the parent stops its delayed close and
				// highlights the owning row; the parent stops claiming the pointer, and focus
				// moves to this menu.
				if (target[1] == "enter")
				{
					if (parentMenu != null)
					{
						parentMenu.SubMenuEntered(owningMenuId);
						parentMenu.MouseInMenu = false;
					}

					MakeMenuActive(this);
				}
				else if (target[1] == "leave")
				{
					MouseInMenu = false;
				}
			}
			else if (target[0] == "setcurrent")
			{
				// When the hovered row is not the open submenu's owner, the submenu closes after
				// 500 ms and focus returns here. Hovering the owner again before then cancels the
				// close.
				string menuId = target[1];
				if (showingSubmenuId != menuId)
				{
					if (closeSubmenuTimer == null && showingSubmenuId != null)
					{
						closeSubmenuTimer = new Timer { Interval = 500 };
						closeSubmenuTimer.Tick += (se, ar) =>
						{
							closeSubmenuTimer.Stop();
							closeSubmenuTimer = null;
							MakeMenuActive(this);
							showingSubMenu?.OnCloseRequested(
								this,
								false,
								ToolStripDropDownCloseReason.CloseCalled);
						};
						closeSubmenuTimer.Start();
					}
				}
				else
				{
					StopCloseTimer();
				}
			}
			else if (target[0] == "toggleexpand")
			{
				// Switches between standard and full menu and rebuilds the whole document with
				// zoom focus cleared.
				data.Expanded = !data.Expanded;
				focusOnView = false;
				zoomMenu = null;

				DrawMenu(null);
			}
		}

		/// <summary>
		/// Takes the text after the last '/' and splits it at the first '.' into at most two parts:
		/// "x/menu.a.b" gives ["menu", "a.b"]. Null gives a single empty string.
		/// </summary>
		internal static string[] ParseTarget(string targetString)
		{
			if (targetString == null)
			{
				return new[] { "" };
			}

			int firstDotPos = targetString.LastIndexOf('/');
			string actionString = firstDotPos >= 0 ? targetString.Substring(firstDotPos + 1) : targetString;

			return actionString.Split(new[] { '.' }, 2);
		}

		/// <summary>
		/// Hook run just before a menu closes on focus loss; it does nothing here.
		/// </summary>
		protected virtual void HandleFocusLostTimer()
		{
		}

		/// <summary>
		/// Rebuilds the whole document; it is called from the constructor and after zoom or expand
		/// changes, and it is skipped once this menu or its parent is disposed.
		/// </summary>
		protected void DrawMenu(string acceleratorKey)
		{
			if (IsDisposed || parent.IsDisposed) return;

			// zoomMenu is set again while GetHtml runs, so this check reads the value from the
			// previous draw.
			if (string.IsNullOrEmpty(zoomMenu))
			{
				focusOnView = false;
			}

			// isSingleColumn and maxHeight must be set before GetHtml, which writes them into the
			// container div.
			isSingleColumn = data.TopMenus.Count == 1;

			// Limit height to 3/4 of screen
			var bounds = Screen.GetWorkingArea(parent);
			// Integer division comes first: a working-area height of 1030 gives 1030 / 4 = 257,
			// then 257 * 3 = 771.
			maxHeight = bounds.Height / 4 * 3;

			string acceleratorPressHandler = !string.IsNullOrEmpty(acceleratorKey)
				? $" onload=\"selectMenuItem('{acceleratorKey}')\""
				: "";

			string rtlStr = Localizer.RightToLeft ? " dir='rtl'" : "";
			htmlMenu.LoadDocument(
				string.Format(baseHtml, Css, GetHtml(), JavaScript, acceleratorPressHandler, rtlStr));
			InitializeEditHandlers(htmlMenu);

			// Measures the loaded document, then gives this menu keyboard focus.
			htmlMenu.Perform(UpdateSize);
			htmlMenu.Perform(() => { MakeMenuActive(this); });
		}

		/// <summary>
		/// Safe to call when no timer is pending.
		/// </summary>
		protected void StopFocusLostTimer()
		{
			if (lostFocusTimer == null) return;
			lostFocusTimer.Enabled = false;
			lostFocusTimer.Dispose();
			lostFocusTimer = null;
		}

		/// <summary>
		/// Recurses up the parent chain, so every ancestor stays in starting mode while the submenu
		/// opens.
		/// </summary>
		private void BeginStartingPopup()
		{
			startingPopup = true;
			parentMenu?.BeginStartingPopup();
		}

		private void EndStartingPopup()
		{
			startingPopup = false;
			parentMenu?.EndStartingPopup();
		}

		private static void InitializeEditHandlers(Adaptor.IHtmlEditorAdaptor editor)
		{
			// With Shift held, the context menu gets an extra item that opens the menu's current
			// HTML in the system browser.
			var manager = new EditHandlerManager(editor);
			var contextMenuEditHandler = new ContextMenuEditHandler(editor, true);
			contextMenuEditHandler.CreateContextMenu += (sender, args) =>
			{
				if (args.HtmlEvent.ShiftKey)
				{
					args.ContextMenuStrip.Items.Add(
						new ToolStripMenuItem(Localizer.Str("MegaMenu_1", "Open In System Browser"), null, (a, b) =>
						{
							// ReSharper disable once AccessToDisposedClosure
							SystemTools.OpenInSystemBrowser(editor.HtmlDocument2.GetBody().parentElement.outerHTML);
						}));
				}
			};
			manager.Add(contextMenuEditHandler);
		}

		/// <summary>
		/// Claims the pointer for the menu and focuses its HTML view so keyboard events reach it.
		/// </summary>
		protected static void MakeMenuActive(MegaMenu menu)
		{
			menu.MouseInMenu = true;
			menu.htmlMenu.Focus();
		}

		/// <summary>
		/// Get the upper right co-ordinates of an html element
		/// </summary>
		/// <param name="e"></param>
		/// <param name="owningMenuItem"></param>
		private Point GetElementRightBoundary(IHTMLElement e, out Rectangle owningMenuItem)
		{
			// The X value starts at the element's width and Y at -3. For elements without an
			// "arrow" attribute (GetAttribute returns DBNull), 37 px is added for the tick and
			// padding columns.
			var right = new Point(e.offsetWidth, -3);
			if (e.GetAttribute("arrow", 0) == DBNull.Value)
			{
				right.X += 37; // 30 for tick and 7 for padding on having submenu image
			}

			var thisSize = PointToScreen(Point.Empty);
			owningMenuItem = Rectangle.Empty;
			// Walks up the ancestors. The first TR gives the owning row's rectangle; each DIV
			// above it shifts that rectangle by the DIV's left offset. All other elements add
			// their offsets to the anchor point.
			while (e != null)
			{
				if (e.tagName == "TR")
				{
					if (owningMenuItem.IsEmpty)
					{
						owningMenuItem = new Rectangle(
							thisSize.X + e.offsetLeft,
							thisSize.Y + e.offsetTop,
							e.offsetWidth,
							e.offsetHeight);
					}
				}
				else if (e.tagName == "DIV")
				{
					if (!owningMenuItem.IsEmpty)
					{
						owningMenuItem = new Rectangle(
							new Point(owningMenuItem.Left + e.offsetLeft, owningMenuItem.Top),
							owningMenuItem.Size);
					}
				}
				else
				{
					right.X += e.offsetLeft;
					right.Y += e.offsetTop;
				}

				e = e.parentElement;
			}

			// Both results are in screen coordinates, measured from this control's top-left
			// corner.
			return new Point(thisSize.X + right.X, thisSize.Y + right.Y);
		}

		private void SubMenuEntered(string menuId)
		{
			// Acts only when the entered submenu is the one this menu has open.
			if (showingSubmenuId == menuId)
			{
				StopCloseTimer();
				// The menu id is inserted into the script as a string literal that getElementById
				// resolves.
				htmlMenu.ExecuteJavascript(
					"makeRowCurrent(" + "document.getElementById(\"" + menuId + "\"), true);");
			}
		}

		protected void StopCloseTimer()
		{
			// Stopping is enough to prevent the tick, and setting null lets the next hover start a
			// new timer.
			closeSubmenuTimer?.Stop();
			closeSubmenuTimer = null;
		}

		private void UpdateSize()
		{
			if (htmlMenu?.HtmlDocument2?.GetBody() == null) return;

			// Use largest inner table's offsetWidth since that excludes the padding of the DIVs
			int newWidth = 0;
			// Width is the largest offsetWidth of the tables with id 'container', found by XPath;
			// height is the body's offsetHeight.
			foreach (var div in htmlMenu.HtmlDocument2.GetAll("//TABLE[@id='container']").OfType<IHTMLElement>())
			{
				if (div.offsetWidth > newWidth)
				{
					newWidth = div.offsetWidth;
				}
			}

			preferredWidth = newWidth;
			preferredHeight = htmlMenu.HtmlDocument2.GetBody().offsetHeight;

			// MinimumSize is raised to the measured size; the Layout handler in Show then resizes
			// the popup to match.
			if (Width != preferredWidth || Height != preferredHeight)
			{
				MinimumSize = new Size(preferredWidth, preferredHeight);
			}
		}

		/// <summary>
		/// Move out from under our owning menu item if appropriate
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="showingPopup"></param>
		/// <param name="owningMenuItem"></param>
		/// <param name="menuType"></param>
		/// <returns></returns>
		private static bool AdjustSubmenuPosition(
			Control parent,
			PopupControl showingPopup,
			Rectangle owningMenuItem,
			MegaMenuType menuType)
		{
			// Returns true only when the popup was actually moved.
			if (parent?.Parent == null) return false;

			var newLocation = Point.Empty;

			// Right-to-left main menus: the popup's right edge is placed 9 px inside the right
			// edge of parent.Parent, keeping the current top.
			if (Localizer.RightToLeft && menuType == MegaMenuType.Main)
			{
				newLocation = new Point(parent.Parent.Right - 9 - showingPopup.Width, showingPopup.Top);
			}
			else
			{
                Rectangle boundsToUse = showingPopup.Bounds;

				// Right-to-left menus without an owning row are aligned so the popup's right edge
				// is 2 px inside the parent's right edge, just below it. These trial bounds are
				// used for the checks that follow.
				if (Localizer.RightToLeft && owningMenuItem.IsEmpty)
				{
					// Move right up to the parent
					newLocation = new Point(parent.Right - 2, parent.Bottom);
					newLocation = parent.Parent.PointToScreen(newLocation);
					newLocation.X -= showingPopup.Width;
					boundsToUse = new Rectangle(newLocation, new Size(showingPopup.Width, showingPopup.Height));
				}

				var screen = Screen.FromControl(parent.Parent);
				// Example: with the screen's right edge at 1920, a popup at left 1800 with width
				// 300 ends at 2100, so it moves to x = 1620. Otherwise it moves left of an owning
				// row it would cover, keeping the last 30 px of a left-to-right row (its arrow)
				// uncovered.
				if (boundsToUse.Right > screen.Bounds.Right)
				{
					// Move left if popping off screen
					newLocation = new Point(screen.Bounds.Right - boundsToUse.Width, boundsToUse.Top);
				}
				else if (!Localizer.RightToLeft && owningMenuItem.Width > 0 && boundsToUse.Right > owningMenuItem.Left &&
						 boundsToUse.Left <= owningMenuItem.Right - 30)
				{
					// Move left if under submenu up but avoid covering the arrow part (last 30 px of owningMenuItem)
					newLocation = new Point(owningMenuItem.Left - boundsToUse.Width, boundsToUse.Top);
				}
				else if (Localizer.RightToLeft && owningMenuItem.Width > 0 && boundsToUse.Right > owningMenuItem.Left)
				{
					// Move left if under submenu left
					newLocation = new Point(owningMenuItem.Left - boundsToUse.Width, boundsToUse.Top);
				}

				// The vertical checks build their point from boundsToUse.Left. The popup moves up
				// to end at the screen bottom when it runs past it, or when it covers the owning
				// row above the row's last 30 px.
				if (boundsToUse.Bottom > screen.Bounds.Bottom)
				{
					// Move up if popping off screen
					newLocation = new Point(
						boundsToUse.Left,
						screen.Bounds.Bottom - boundsToUse.Height);
				}
				else if (owningMenuItem.Height > 0 && boundsToUse.Bottom > owningMenuItem.Top &&
						 boundsToUse.Top <= owningMenuItem.Bottom - 30)
				{
					// Move up if popping off under submenu up but avoid covering the arrow part (last 30 px of owningMenuItem)
					newLocation = new Point(boundsToUse.Left, screen.Bounds.Bottom - boundsToUse.Height);
				}
			}

			// An empty point means no rule applied, so nothing moves; a popup already at the
			// target point is not moved again.
			if (newLocation.IsEmpty || showingPopup.Location.Equals(newLocation))
			{
				return false;
			}

			showingPopup.Location = newLocation;
			return true;
		}

		private string GetHtml()
		{
			StringBuilder strBldr = new StringBuilder();

            // Only top-level menus with expandable items get the standard/full toggle, a link to
            // "toggleexpand.nothing".
            if (data.ContainsExpandableItems && parentMenu == null)
            {
                strBldr.Append(
                    "<div class='" +
                    (data.Expanded ? "collapse" : "expand") +
                    "' title='" +
                    (data.Expanded
                        ? Localizer.Str("MegaMenu_2", "Switch to standard menu")
                        : Localizer.Str("MegaMenu_3", "Switch to full menu")) +
                    "'><a href='toggleexpand.nothing'>&nbsp;</a></div>");
            }

            // Single-column menus carry their height limit as the --viewHeight CSS variable; the
            // value has no unit.
            strBldr.Append("<div singlecolumn='" + (isSingleColumn ? "true' style='--viewHeight: " + maxHeight : "false") + "'>");
            strBldr.Append("<table id = 'container'><tr>");

            // One table cell per top menu, each holding a column table with an optional header row
            // and then the item rows.
            foreach (var topMenu in data.TopMenus)
            {
                string accelerator = KeyboardShortcutHelper.GetMenuAcceleratorKey(topMenu.Text);

                strBldr.Append("<td><div class='menucol' onmouseover='handleCurrentMenuColumn(this)' onmouseout='clearCurrentMenuColumn(this)' current='" +
                               (IsCurrentMenu(topMenu) ? "true" : "false") + "'>");
                strBldr.Append("<table>");
                // The header row is left out when the top menu has neither text nor an accelerator
                // key.
                if (accelerator != null || !string.IsNullOrEmpty(topMenu.Text))
                {
                    strBldr.Append("<tr " + (accelerator != null ? " acc='" + accelerator + "'" : "") +
                                   "><th></th><th>" + FormatItemText(topMenu.Text) + "</th><th></th></tr>");
                }

                AppendMenuItems(strBldr, topMenu);
                strBldr.Append("</table></div></td>");
            }

            strBldr.Append("</tr>");
            strBldr.Append("</table>");
            strBldr.Append("</div>");

			AppendFooter(strBldr);

			return strBldr.ToString();
		}

		/// <summary>
		/// A column is current only while focus is on the zoom row and this top menu holds the zoom
		/// item.
		/// </summary>
		protected virtual bool IsCurrentMenu(TopMenu topMenu)
		{
			return focusOnView && topMenu.Text.Equals(zoomMenu);
		}

		protected virtual void AppendMenuItems(StringBuilder strBldr, TopMenu topMenu)
		{
			// Separators are not drawn as rows. Any available separator since the last drawn item
			// gives the next drawn item the "separator" class, so two separators in a row give one
			// separator.
			bool prevItemIsSeparator = false;
			for (int i = 0; i < topMenu.Items.Count; i++)
			{
				var item = topMenu.Items[i];
				if (item is ToolStripSeparator)
				{
					prevItemIsSeparator |= data.IsAvailable(item);
					continue;
				}

				// Items that are neither separators nor ToolStripMenuItems are skipped, as are
				// items MenuData marks unavailable.
				var menuItem = item as ToolStripMenuItem;
				if (menuItem != null)
				{
					if (data.IsAvailable(item))
					{
						// Records which top menu holds zoom so IsCurrentMenu can highlight it.
						if (menuItem is ZoomMenuItem)
						{
							zoomMenu = topMenu.Text;
						}

						AppendMenuHtml(
							strBldr,
							menuItem,
							prevItemIsSeparator,
							topMenu,
							i == topMenu.Items.Count - 1);
						prevItemIsSeparator = false;
					}
				}
			}
		}

		/// <summary>
		/// Writes one three-cell row: icon or check mark, text or special controls, and the last
		/// column. With clickUpdate the tr wrapper is left out and the checked state is shown
		/// inverted, for the in-place update before a toggle click.
		/// </summary>
		protected virtual void AppendMenuHtml(
			StringBuilder strBldr,
			ToolStripMenuItem item,
			bool prevItemIsSeparator,
			TopMenu topMenu,
			bool isLast = false,
			bool clickUpdate = false)
		{
			// The item's display string comes first, and a string built from ShortcutKeys is the
			// fallback.
			var shortcutStr = item.ShortcutKeyDisplayString;
			if (string.IsNullOrEmpty(shortcutStr))
			{
				shortcutStr = CreateShortcutStr(item);
			}

			string idForMenuItem = MenuData.GetIdForMenuItem(item);
			NavigateLocation navigation = data.NavigationForMenu(idForMenuItem);

			// Items without navigation data in MenuData produce no HTML.
			if (navigation == null) return;

			string itemClass = prevItemIsSeparator ? "separator" : "noseparator";
			// Zoom rows are drawn disabled when there is no zoom provider.
			if (!item.Enabled || (item is ZoomMenuItem && zoomProvider == null))
			{
				itemClass += " disabled";
			}

			if ((item is ZoomMenuItem) && zoomProvider != null)
			{
				itemClass += " zoomRow";
			}

			string acceleratorKey = KeyboardShortcutHelper.GetMenuAcceleratorKey(item.Text);

			// The conditional applies to the whole || test: the row is current when its name
			// matches currentMenuItem, or when it is the zoom row and focus is on it.
			string isCurrent = item.Name == currentMenuItem || (focusOnView && item is ZoomMenuItem) ? "true" : "false";

			if (!clickUpdate)
			{
				// The up, down, left and right attributes hold the ids of neighbouring rows for
				// keyboard movement; the tooltip text is HTML-escaped.
				strBldr.Append("<tr class='" + itemClass +
							   "' current='" + isCurrent + "' id='" + idForMenuItem + "' up='" +
							   navigation.Up +
							   "' down='" + navigation.Down + "' left='" + navigation.Left +
							   "' right='" +
							   navigation.Right + "' " + (acceleratorKey != null ? " acc='" + acceleratorKey + "'" : "") +
							   " tooltiptext='" +
							   StringUtils.EscapeHtml(
								   item.ToolTipText ?? "",
								   false) +
							   @"' shortcuttext='" +
							   shortcutStr +
							   @"' onmouseover='handleMouseOverMenuItem(this)' onmouseout='clearCurrentMenuItem(this)'>");
			}

            strBldr.Append("<td>");
            bool hasDropDownItems = item.DropDownItems.Count > 0;
            // The icon cell is a link only for enabled items without a submenu.
            if (item.Enabled && !hasDropDownItems)
            {
                strBldr.Append("<a href='menu." + idForMenuItem + "'>");
            }

            strBldr.Append("<div class='rowHeight " + (item.Image != null ? " icon" : "") + "'>");
            // Shows the state the item will have after the pending click during a click update.
            bool toggleItem = clickUpdate ? !item.Checked : item.Checked;
            if (item.Image != null)
            {
                string extraClass = item is BinaryMenuItem binaryItem ? binaryItem.ExtraCSSClass : "";
                string classDefinition = toggleItem ? " class ='" + extraClass + " checked' " : "";
                strBldr.Append("<img" + classDefinition + " src=\"data:image/png;base64," +
                               ImageUtils.ConvertImageToPngBase64StringCached(item.Image) + "\" />");
            }
            else if (toggleItem)
            {
                // Items without an image show a themed check mark when checked and an empty spacer
                // otherwise.
                strBldr.Append("<img class ='blue checkmark checked' src=\"file://" +
                               Theme.Current.GetImagePath("checkmark_black") + "\" />");
            }
            else
            {
                strBldr.Append("<span class='iconSpace'>&nbsp;</span>");
            }

            strBldr.Append("</div>");
            if (item.Enabled && !hasDropDownItems)
            {
                strBldr.Append("</a>");
            }

            strBldr.Append("</td><td");
            // Items that safe mode marks unsafe get a class that depends on whether the menu was
            // first opened expanded.
            if (SafeModeManager.Default.IsControlUnsafe(item))
            {
                strBldr.Append(" class='" + (originallyExpanded ? "reducedMenu" : "reducedMenuShown") + "'");
            }

            string explicitClass = item is WindowLayoutMenuItem ? " class='windowLayoutItem'" : "";
            strBldr.Append(explicitClass + ">");

            // The zoom row has a minus link, an editable percentage box and a plus link. The minus
            // and plus links are dimmed at exactly 0.25 and 4, the ends of zoomSteps.
            if (item is ZoomMenuItem)
            {
                strBldr.Append("<span>" + FormatItemText(item.Text) +
                               "</span><span class='zoom'><a href='zoom.out' class='left'");

                if (zoomProvider?.Zoom == 0.25)
                {
                    strBldr.Append(" id='dimmed'");
                }

                strBldr.Append(">-</a><span id='zoomPercent'><input type='text' id='" + zoomPercentageId +
                               "' value='" + ZoomString +
                               "' maxlength='4' size='6' onchange='updateZoom()'></span><a href='zoom.in'");

                if (zoomProvider?.Zoom == 4)
                {
                    strBldr.Append(" id='dimmed'");
                }

                strBldr.Append("class='right'>+</a></span><a href='zoom.set:' id='hidden'></a>");
            }
            else if (item is WindowLayoutMenuItem layoutItem)
            {
                // Draws four layout links, "column.1" to "column.4" or "row.1" to "row.4",
                // disabled above MaxLayoutElements; their titles use the singular text for 1 and
                // the plural text otherwise.
                string className = layoutItem.Orientation == Orientation.Row ? "row" : "column";
                strBldr.Append("<span>" + FormatItemText(item.Text) +
                               "</span><span class='windowLayout'>");

                string singleName;
                string pluralName;
                if (layoutItem.Orientation == Orientation.Column)
                {
                    singleName = Localizer.Str("MegaMenu_4", "{0} column");
                    pluralName = Localizer.Str("MegaMenu_6", "{0} columns");
                }
                else
                {
                    singleName = Localizer.Str("MegaMenu_5", "{0} row");
                    pluralName = Localizer.Str("MegaMenu_7", "{0} rows");
                }

                for (int i = 1; i < 5; i++)
                {
                    string disabledClass = i > layoutItem.MaxLayoutElements ? "disabled" : "";

                    strBldr.Append(string.Format(
                        "<a href='{0}.{1}' class='layout{2} {3} {4}'",
                        className,
                        i,
                        i,
                        className,
                        disabledClass));

                    strBldr.Append("title='" + string.Format(i == 1 ? singleName : pluralName, i) + "'></a>");
                }

                strBldr.Append("</span>");
            }
            else if (item is MenuItemWithPill itemWithPill && !string.IsNullOrEmpty(itemWithPill.PillText))
            {
                // Pill items link their text and add a pill label, and the holder width is capped
                // at the top menu's MaxWidth when one is set.
                strBldr.Append("<div class='pillHolder'");
                if (topMenu != null && topMenu.MaxWidth > 0)
                {
                    strBldr.Append(String.Format(" style='max-width: {0}px'", topMenu.MaxWidth));
                }

                strBldr.Append("><a  href='menu." + idForMenuItem + "' class='menuItem'>" + FormatItemText(item.Text) + "</a>");
                strBldr.Append("<span class='pillText'>" + itemWithPill.PillText + "</span>");
                strBldr.Append("</div>");
            }
            else if (item.Enabled)
            {
                // Enabled items link to "menu.<id>" and mark submenu owners with submenu='true';
                // disabled items are plain text.
                strBldr.Append("<a");
                if (topMenu != null && topMenu.MaxWidth > 0)
                {
                    strBldr.Append(String.Format(" style='max-width: {0}px'", topMenu.MaxWidth));
                }

                // Need a different css class to keep enabled menus black, even if some items are greyed out
                strBldr.Append(" href='menu." + idForMenuItem +
                               "' " + (hasDropDownItems ? "submenu='true'" : "") +
                               " class='menuItem'>" + FormatItemText(item.Text) + "</a>");
            }
            else
            {
                strBldr.Append(FormatItemText(item.Text));
            }

            strBldr.Append("</td><td>");
            AppendItemLastColumn(strBldr, item, idForMenuItem);
            strBldr.Append("</td>");

            if (!clickUpdate)
            {
                strBldr.Append("</tr>");
            }
        }

		protected virtual void AppendItemLastColumn(StringBuilder strBldr, ToolStripMenuItem item, string menuId)
		{
			// Submenu owners get an arrow link; its arrow attribute lets GetElementRightBoundary
			// skip the extra 37 px.
			bool hasDropDownItems = item.DropDownItems.Count > 0;
			if (hasDropDownItems)
			{
				strBldr.Append(
					"<a href='menu." +
					menuId +
					"' submenu='true' arrow='true' class='menuItem'><div class='submenu'>&nbsp;</div></a>"); // &nbsp; so that the div has a height
			}
		}

		protected virtual void AppendFooter(StringBuilder strBldr)
		{
			// The footer spans all columns, one per top menu, with empty areas for tooltip and
			// shortcut text.
			strBldr.AppendFormat(
				"<table id='footer'><tr wrap='false' ellipsis='false'><td colspan='{0}'>" +
				"<div id='tooltiptext'>&nbsp;</div>" +
				"<div id='shortcuttext'>&nbsp;</div></td></tr></table>",
				data.TopMenus.Count);
		}

		private static string CreateShortcutStr(ToolStripMenuItem menuItem)
		{
			// Items without shortcut keys get an empty string.
			if (menuItem.ShortcutKeys == Keys.None)
			{
				return "";
			}

			return KeyboardShortcutHelper.GetStringForKey(menuItem.ShortcutKeys);
		}

		protected static string FormatItemText(string itemText)
		{
			if (string.IsNullOrEmpty(itemText))
			{
				return "";
			}

			// Underlines the character after the first '&': "&File" gives "<u>F</u>ile", "Save
			// &As" gives "Save <u>A</u>s" and "A&B" gives "A<u>B</u>". A trailing '&' leaves the
			// text unchanged.
			int amperstandPos = itemText.IndexOf("&", StringComparison.Ordinal);
			if (amperstandPos < 0 || amperstandPos >= itemText.Length - 1)
			{
				return itemText;
			}

			string firstPart = itemText.Substring(0, amperstandPos);
			string hotkeyChar = itemText.Substring(amperstandPos + 1, 1);
			if (amperstandPos >= itemText.Length - 2)
			{
				return firstPart + "<u>" + hotkeyChar + "</u>";
			}

			return firstPart + "<u>" + hotkeyChar + "</u>" + itemText.Substring(amperstandPos + 2);
		}

		private void IncreaseZoom()
		{
			// Picks the first step above the current zoom: 1.0 gives 1.1 and 1.05 gives 1.1. At 4
			// no step is larger, FirstOrDefault returns 0, and the zoom stays as it is.
			double zoomToMatch = zoomProvider.Zoom + zoomFudge;
			double newZoom =
				zoomSteps.FirstOrDefault(zs => zoomToMatch < zs);
			if (newZoom > 0)
			{
				zoomProvider.Zoom = newZoom;
			}
		}

		private void DecreaseZoom()
		{
			// Picks the largest step below the current zoom: 1.0 gives 0.9. At 0.25 nothing is
			// smaller, so the zoom stays.
			double zoomToMatch = zoomProvider.Zoom - zoomFudge;
			double newZoom =
				Enumerable.Reverse(zoomSteps).FirstOrDefault(zs => zoomToMatch > zs);
			if (newZoom > 0)
			{
				zoomProvider.Zoom = newZoom;
			}
		}

		/// <summary>
		/// Based on InvokeMenuClick from MenuHelper
		/// </summary>
		/// <param name="menuItem"></param>
		private void ClickMenuItem(ToolStripMenuItem menuItem)
		{
			// Disabled items are ignored. Otherwise the menus close first, and the click runs
			// later when the application is idle.
			if (!menuItem.Enabled)
			{
				return;
			}

			OnItemClicked(this);

			// The item is forced enabled for the click and then set back to its earlier state.
			ProgressUtils.InvokeLaterOnIdle(() =>
			{
				// Need to enable temporarily to prevent derived events
				// such as Macro Bar setting TagName to "" testing
				bool wasEnabled = menuItem.Enabled;
				menuItem.Enabled = true;
				menuItem.PerformClick();
				menuItem.Enabled = wasEnabled;
			});
		}

		#endregion

		#region Controls

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components holds any designer-created components; the HTML control is disposed
			// through the Controls collection by the base class.
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the HTML editor control, docked to fill this menu, with design mode off and
		/// scroll bars and context menu on, then adds it to the control.
		/// </summary>
		private void InitializeComponent()
		{
            this.htmlMenu = new quavitra.FirefoxHtmlEditorAdaptorWithoutWsPreWrap();
            this.SuspendLayout();

			this.htmlMenu.AcceptsReturn = false;
			this.htmlMenu.AcceptsTab = false;
			this.htmlMenu.BackColor = System.Drawing.Color.White;
			this.htmlMenu.ChangeCookie = ((uint)(0u));
			this.htmlMenu.CurrentElement = null;
			this.htmlMenu.DefaultPreamble = quavitra.EncodingType.ASCII;
			this.htmlMenu.Dock = System.Windows.Forms.DockStyle.Fill;
			this.htmlMenu.DocumentEncoding = quavitra.EncodingType.ASCII;
			this.htmlMenu.IsActivationEnabled = true;
			this.htmlMenu.IsActiveContentEnabled = true;
			this.htmlMenu.IsAutoCompleteEnabled = false;
			this.htmlMenu.IsContextMenuEnabled = true;
			this.htmlMenu.IsDesignMode = false;
			this.htmlMenu.IsDivOnEnter = false;
			this.htmlMenu.IsScrollBarShown = true;
			this.htmlMenu.Location = new System.Drawing.Point(0, 0);
			this.htmlMenu.Margin = new System.Windows.Forms.Padding(0);
			this.htmlMenu.MultiLineTextWraps = false;
			this.htmlMenu.Name = "htmlMenu";
			this.htmlMenu.NeedsActivation = false;
			this.htmlMenu.OpenLinksInNewWindow = false;
			this.htmlMenu.OptionKeyPath = null;
			this.htmlMenu.SelectionAlignment = System.Windows.Forms.HorizontalAlignment.Left;
			this.htmlMenu.SelectionBackColor = System.Drawing.Color.Empty;
			this.htmlMenu.SelectionBullets = false;
			this.htmlMenu.SelectionFont = null;
			this.htmlMenu.SelectionForeColor = System.Drawing.Color.Empty;
			this.htmlMenu.SelectionNumbering = false;
			this.htmlMenu.Size = new System.Drawing.Size(150, 150);
			this.htmlMenu.TabIndex = 0;
			this.htmlMenu.WhiteSpacePreWrap = false;
			this.htmlMenu.Zoom = 1;
			
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.htmlMenu);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "MegaMenu";
			this.ResumeLayout(false);
		}
		#endregion

	}
}

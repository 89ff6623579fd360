using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using PtxUtils.Progress;

using Paratext.Base.Themes;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Themes;

using NetLoc;

using PtxUtils;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;

namespace Paratext.Base
{
	/// <summary>
	/// Replaces the standard caption with a tool strip docked at the top; Customize picks the
	/// platform subclass, which extends the DWM frame so the strip draws in the non-client area.
	/// </summary>
	public abstract class CustomWindowTitleBar
	{
		public abstract bool HandleWndProc(ref Message m);

		protected abstract ToolStrip CreateToolStrip();

		private const int menuButtonIconSize = 24, formIconSize = 16;
		private const int defaultTitleBarHeight = 28;

		private const string helpButtonName = "HelpButton";
		private readonly ToolStrip titleBarStrip;
		private readonly Form form;
		private readonly KeyboardShortcutHelper shortcutHelper;
		private MegaMenuButton megaMenuButton;
		private readonly AeroTextBox helpLauncher;
		private readonly ToolStripLabel lblFormIcon;
		private readonly ToolStripSpringLabel lblTitle;
		private readonly bool showGenericTitleBar;
		private readonly bool rtl;

		private Icon lastFormIcon;
		private Image formIconImage;

		/// <summary>
		/// Starts as Minimized so the first SizeChanged with any other state reports a state
		/// change.
		/// </summary>
		private FormWindowState previousState = FormWindowState.Minimized;

		private CustomWindowTitleBar(Form form, bool addHelpControl, bool showGenericTitleBar, bool rtl = false)
		{
			this.form = form;
			this.showGenericTitleBar = showGenericTitleBar;
			this.rtl = rtl;

			shortcutHelper = new KeyboardShortcutHelper(form as IUpdateMenus);

			titleBarStrip = CreateToolStrip();
			titleBarStrip.Dock = DockStyle.Top;
			titleBarStrip.GripStyle = ToolStripGripStyle.Hidden;
			titleBarStrip.CanOverflow = false;
			titleBarStrip.AutoSize = false;
			titleBarStrip.Padding = Padding.Empty;
			form.Controls.Add(titleBarStrip);
			// Sent to the back so other top-docked controls are laid out below the title bar.
			titleBarStrip.SendToBack();

			lblFormIcon = new ToolStripLabel();
			lblFormIcon.ImageScaling = ToolStripItemImageScaling.None;
			// The separate right and left margin properties are taking as positions if right-to-left
			// so we need to set the set margins accordingly.
			lblFormIcon.Margin = rtl ? new Padding(0, 0, 6, 0) : new Padding(6, 0, 0, 0);
			lblFormIcon.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			lblFormIcon.DisplayStyle = ToolStripItemDisplayStyle.Image;
			// The generic title bar shows the product title and version instead of the form's own
			// icon and text.
			if (!showGenericTitleBar)
				titleBarStrip.Items.Add(lblFormIcon);
			else
				lblFormIcon.Visible = false;

			lblTitle = new ToolStripSpringLabel();
			lblTitle.FillAvailableSpace = false;
			lblTitle.Overflow = ToolStripItemOverflow.Never;
			lblTitle.TextAlign = rtl ? System.Drawing.ContentAlignment.MiddleRight : System.Drawing.ContentAlignment.MiddleLeft;
			// Font size is fixed at 10 points regardless of the form's font.
			lblTitle.Font = new System.Drawing.Font(lblTitle.Font.FontFamily, 10.0f);
			titleBarStrip.Items.Add(lblTitle);

			if (addHelpControl)
			{
				helpLauncher = new AeroTextBox();
				helpLauncher.MinimumSize = new System.Drawing.Size(140, 23);
				helpLauncher.MaximumSize = helpLauncher.MinimumSize;
				helpLauncher.Font = new System.Drawing.Font(@"Microsoft Sans Serif", 10.0F);
				helpLauncher.Margin = new Padding(20, 0, 0, 0);
				titleBarStrip.Items.Add(new ToolStripControlHost(helpLauncher));

				// there is no reason why we need 2 controls overlaying each other
				// combining the search-box and the help meant that:
				// - ctrl-H would open help form to search
				// - cursor clicking in the search text would move help focus from whatever is open to the
				// search, instead of the text in the form being searchable
				// several users used using this and complained that the single instance of the help form was suddenly disabled
				ToolStripLabel helpButton = new ToolStripLabel(ThemeEx.GetImage(Theme.Current, "help_browse", Localizer.RightToLeft));
				helpButton.Name = helpButtonName;
				helpButton.Margin = rtl ? new Padding(0, 0, 4, 0) : new Padding(4, 0, 0, 0);
				titleBarStrip.Items.Add(helpButton);
				HelpSystem.HelpSystemAccess.SetupHelpLauncherAdapter(helpLauncher, helpButton);
			}

			if (rtl)
			{
				form.RightToLeftLayout = true;
				form.RightToLeft = RightToLeft.Yes;
			}

			form.SizeChanged += Form_SizeChanged;
			form.TextChanged += (s, e) => UpdateTitle();
			form.Activated += Form_Activated;
			form.Deactivate += Form_Deactivate;
			form.KeyDown += Form_KeyDown;

			// Height and minimum height are set before the first layout so the mega menu button
			// and help box can be centred against it.
			titleBarStrip.Height = defaultTitleBarHeight;
			titleBarStrip.MinimumSize = new System.Drawing.Size(0, defaultTitleBarHeight);
			UpdateTitleBarStrip();
			UpdateTitle();
		}

		#region Properties

		public int Height => titleBarStrip.Height;

		public bool ShowTitle { set => lblTitle.Visible = value; }

		private Image FormIconImage
		{
			get
			{
				if (form?.Icon == null)
					return null;

				// Reference comparison caches the 16x16 bitmap; it is rebuilt only when a
				// different Icon object is assigned, and the old bitmap is disposed.
				if (ReferenceEquals(form.Icon, lastFormIcon))
					return formIconImage;

				if (formIconImage != null)
				{
					formIconImage.Dispose();
					formIconImage = null;
				}

				using (var icon = new Icon(form.Icon, formIconSize, formIconSize))
					formIconImage = icon.ToBitmap();

				lastFormIcon = form.Icon;
				return formIconImage;
			}
		}

		/// <summary>
		/// No effect until SetMenu has created the menu button.
		/// </summary>
		private bool HighlightButton { set { if (megaMenuButton != null) megaMenuButton.HighlightButton = value; } }

		#endregion

		#region Public functions

		public static CustomWindowTitleBar Customize(Form form, bool addHelpControl, bool showGenericTitleBar)
		{
			return new WindowsCustomWindowTitleBar(form, addHelpControl, showGenericTitleBar);
		}

		public bool MoveToHelpSearch()
		{
			if (helpLauncher != null)
			{
				helpLauncher.Focus();
				return true;
			}
			return false;
		}

		public void MergeMenusIntoTitleBar(MenuStrip menu)
		{
			// Copied to a list first because Insert moves each item out of menu.Items while
			// iterating. Left-aligned items keep their order at the start of the strip; other
			// items stay in the hidden menu.
			var items = menu.Items.OfType<ToolStripItem>().ToList();
			int i = 0;
			foreach (var item in items)
			{
				if (item.Alignment == ToolStripItemAlignment.Left)
					titleBarStrip.Items.Insert(i++, item);
			}
			menu.Visible = false;
		}

		public void SetMenu(MenuStrip menuStrip)
		{
			// Calling SetMenu again replaces the previous button and its shortcut registration is
			// added again.
			megaMenuButton?.Dispose();
			megaMenuButton = new MegaMenuButton(titleBarStrip, form.Icon, menuStrip, form as IUpdateMenus, null,
				Localizer.Str("CustomWindowTitleBar_1", "Show menu\r\n"), menuButtonIconSize);
			form.Controls.Add(megaMenuButton);
			megaMenuButton.RightToLeft = rtl ? RightToLeft.Yes : RightToLeft.No;
			megaMenuButton.BringToFront();
			// We pass menuStrip instead of more generic form.MainMenuStrip because there
			// may be more than one MenuStrip and more than one form tied to the megamenu button.
			shortcutHelper.AddShortcutsForMenus(
				new MenuStripMenuItemsProvider(new[] { menuStrip }),
				KeyboardShortcutHelper.mainMenuAcceleratorKey);

			// The menu button shows the form icon, so the separate icon label is hidden.
			lblFormIcon.Visible = false;

			UpdateTitleBarStrip();
		}

		public void AddToTileBar(params ToolStripItem[] items)
		{
			foreach (var item in items)
				titleBarStrip.Items.Add(item);
		}

		public void UpdateTitleBarStrip()
		{
			if (rtl)
				lblTitle.RightToLeft = RightToLeft.Yes;

			if (lblFormIcon.Available)
				lblFormIcon.Image = FormIconImage;

			int marginLeft, marginRight;
			if (megaMenuButton == null)
			{
				marginLeft = rtl ? 0 : 6;
				marginRight = rtl ? 6 : 0;
				lblTitle.Margin = showGenericTitleBar ? new Padding(marginLeft, 2, marginRight, 2) : new Padding(0, 2, 0, 2);
			}
			else
			{
				// With a menu button the title margin leaves room for it; e.g. a 40 px wide button
				// gives a 44 px leading margin.
				marginLeft = rtl ? 4 : megaMenuButton.Width + 4;
				marginRight = rtl ? megaMenuButton.Width + 4 : 4;
				// Centred vertically within the strip below the form's top padding; x is fixed at
				// 1 even for right-to-left.
				megaMenuButton.Location = new System.Drawing.Point(1, form.Padding.Top + (titleBarStrip.Height - megaMenuButton.Height) / 2);
				lblTitle.Margin = new Padding(marginLeft, 0, marginRight, 0);
				ProgressUtils.InvokeOnUIThread(delegate
				{
					bool showNotification = Themes.DockingTheme.SendReceiveBadgeHelper.ShouldDisplayUpdateNotification(null, megaMenuButton.IsMainMenuIcon);
					// Toggled only when different, to avoid redundant repaints.
					if (megaMenuButton.ShowUpdateNotification != showNotification)
						megaMenuButton.ShowUpdateNotification = !megaMenuButton.ShowUpdateNotification;
				});
			}

			if (helpLauncher != null)
				helpLauncher.Margin = new Padding(0, (titleBarStrip.Height - helpLauncher.Height) / 4 + 2, 0, 0);

			// Reserve space on the right edge for window control buttons
			var width = form.Width - 160;
			titleBarStrip.MaximumSize = new System.Drawing.Size(width, titleBarStrip.Height);
			titleBarStrip.MinimumSize = new System.Drawing.Size(width, titleBarStrip.Height);
			titleBarStrip.Width = width;
		}

		public void ToggleShowMenu(string acceleratorKey = null) => megaMenuButton?.ToggleShowMenu(acceleratorKey);
		#endregion

		#region Private functions

		protected virtual void Form_Activated(object sender, EventArgs e)
		{
			// Skipped while minimized, since the strip layout would use the minimized size.
			if (form.WindowState == FormWindowState.Minimized)
				return;
			UpdateTitleBarTextColor(true);
			UpdateTitleBarStrip();
		}

		private void Form_SizeChanged(object sender, EventArgs e)
		{
			if (form.WindowState != previousState)
			{
				HandleWindowStateChange(form.WindowState, previousState);
				previousState = form.WindowState;
			}
			UpdateTitleBarStrip();
		}

		private void Form_Deactivate(object sender, EventArgs e)
		{
			UpdateTitleBarTextColor(false);
		}

		private void Form_KeyDown(object sender, KeyEventArgs e)
		{
			string acceleratorKey;
			// An accelerator opens the mega menu at that key; otherwise the key is tried as a menu
			// shortcut.
			if (shortcutHelper.TryAccelerator(e.KeyData, out acceleratorKey))
			{
				ToggleShowMenu(acceleratorKey);
				e.Handled = true;
				return;
			}
			e.Handled = shortcutHelper.TryShortCut(e.KeyData);
		}

		private void UpdateTitle()
		{
			lblTitle.Text = showGenericTitleBar ? ParatextInfo.ParatextTitleWithVersion : form.Text;
		}

		protected virtual void HandleWindowStateChange(FormWindowState newState, FormWindowState prevState)
		{
		}

		protected virtual void UpdateTitleBarTextColor(bool isActive)
		{
			lblTitle.ForeColor = isActive ? ThemeEx.GetColor(Theme.Current, "text_normal") : Color.Gray;
		}

		/// <summary>
		/// Returns HT_TRANSPARENT outside clickable items so hits on the bar's empty area reach the
		/// form, which reports caption or border.
		/// </summary>
		private sealed class TitleBarStrip : FocusingToolStrip
		{
			protected override void WndProc(ref Message m)
			{
				// Items that handle clicks get the normal hit test; elsewhere the hit passes through to the form.
				if (m.Msg == 0x0084) // WM_NCHITTEST, ignore other messages
				{
					System.Drawing.Point location;
					try
					{
						// ToInt32 throws OverflowException when a 64-bit LParam does not fit in 32
						// bits; that message then gets default handling.
						location = new System.Drawing.Point(m.LParam.ToInt32());
					}
					catch (OverflowException)
					{
						System.Diagnostics.Trace.TraceWarning("Unexpected large value for m.LParam: {0}", m.LParam);
						base.WndProc(ref m);
						return;
					}

					// Either menu item should handle clicks or drags (HT captions)
					bool menuContainsLocation = false;
					foreach (ToolStripItem item in Items)
					{
						// Plain labels and separators are treated as empty bar, except the help
						// button, which must stay clickable.
						if ((item is ToolStripLabel || item is ToolStripSeparator) && item.Name != helpButtonName)
							continue;

						// We don't get MouseDown events in non-client area
						// NCHITTEST (client to screen coordinates)
						var clientPoint = RectangleToScreen(item.Bounds);
						if (clientPoint.Contains(location))
							menuContainsLocation = true;
					}

					if (menuContainsLocation)
					{
						base.WndProc(ref m);
						return;
					}

					m.Result = (IntPtr)(-1); //HT_TRANSPARENT
					return;
				}

				base.WndProc(ref m);
			}
		}

		private sealed class WindowsCustomWindowTitleBar : CustomWindowTitleBar
		{
			const int HTNOWHERE = 0;
			const int HTCAPTION = 2;
			const int HTTOP = 12;

			readonly bool compositionEnabled;
			bool borderThicknessSet;
			RECT borderThickness;

			public WindowsCustomWindowTitleBar(Form form, bool addHelpControl, bool showGenericTitleBar) :
				base(form, addHelpControl, showGenericTitleBar, Localizer.RightToLeft)
			{
				form.SizeGripStyle = SizeGripStyle.Hide;
				if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6) // Windows since Vista
				{
					int enabled = 0;
					var hresult = DwmIsCompositionEnabled(ref enabled);
					compositionEnabled = hresult == 0 && enabled == 1;
				}

				form.Paint += Form_Paint;
				form.Shown += (s, e) => UpdateWindowMargins();
			}

			/*========================================================================
				HANDLING WINDOW EVENTS
			  ========================================================================*/
			#region ExtendSystemFrame
			public override bool HandleWndProc(ref Message m)
			{
				int dwmHandled;
				IntPtr result = IntPtr.Zero;
				// DWM gets the message first so the caption buttons drawn in the extended frame
				// keep working (no DWM without composition, e.g. off Windows).
				dwmHandled = compositionEnabled ? DwmDefWindowProc(m.HWnd, m.Msg, m.WParam, m.LParam, out result) : 0;
				if (dwmHandled == 1)
				{
					m.Result = result;
					return true;
				}
				// WParam 1 means the rectangles are valid; rgrc[1] and rgrc[2] hold the old window
				// and client rectangles, so their difference gives the border thickness, measured
				// once only.
				if (m.Msg == 0x83 /*NCCALCSIZE*/ && m.WParam == new IntPtr(1))
				{
					var nccalc = (NCCALCSIZE_PARAMS)Marshal.PtrToStructure(m.LParam, typeof(NCCALCSIZE_PARAMS));
					if (!borderThicknessSet)
					{
						//set the borderThickness can't determine at resize time
						borderThickness = new RECT();
						borderThickness.top = nccalc.rgrc[2].top - nccalc.rgrc[1].top;
						borderThickness.left = nccalc.rgrc[2].left - nccalc.rgrc[1].left;
						borderThickness.bottom = nccalc.rgrc[1].bottom - nccalc.rgrc[2].bottom;
						borderThickness.right = nccalc.rgrc[1].right - nccalc.rgrc[2].right;
						borderThicknessSet = true;
					}
					// The top stays unchanged so the client area starts at the window top and the
					// title strip covers the caption.
					nccalc.rgrc[0].top += 0; //windows calculates so that the top border is 0
					nccalc.rgrc[0].left += borderThickness.left;
					nccalc.rgrc[0].right -= borderThickness.right;
					nccalc.rgrc[0].bottom -= borderThickness.bottom;
					Marshal.StructureToPtr(nccalc, m.LParam, false);
					m.Result = IntPtr.Zero;
					return true;
				}
				else if (m.Msg == 0x84 /*NCHITTEST*/ && (int)m.Result == HTNOWHERE)
				{
					// Offer the caption and border areas for application specific handling of NCHITTEST
					var hitPoint = HitTest(m.LParam);
					// The menu button is highlighted while the pointer is over the caption band.
					HighlightButton = hitPoint == HTCAPTION;
					if (hitPoint != HTNOWHERE)
					{
						m.Result = new IntPtr(hitPoint);
						return true;
					}
				}
				else if (m.Msg == 0x0002A2) // WM_NCMOUSELEAVE
					HighlightButton = false;

				return false;
			}
			#endregion

			protected override void HandleWindowStateChange(FormWindowState newState, FormWindowState prevState)
			{
				// Margins are recomputed on entering or leaving maximized, when the top edge can
				// move past the working area.
				if (prevState == FormWindowState.Maximized || newState == FormWindowState.Maximized)
					UpdateWindowMargins();

				base.HandleWindowStateChange(newState, prevState);
			}

			protected override void UpdateTitleBarTextColor(bool isActive)
			{
				System.Drawing.Color color;

				// Text is dark or light to contrast with the Windows accent colour behind the
				// extended frame.
				if (!isActive)
					color = System.Drawing.Color.FromArgb(92, 92, 92);
				else
				{
					System.Drawing.Color accent = RgbColor.IsWindowsAccentColorDark()
						? System.Drawing.Color.FromArgb(245, 245, 245)
						: System.Drawing.Color.FromArgb(25, 25, 25);
					color = accent;
				}

				lblTitle.ForeColor = color;
				megaMenuButton?.UpdateMegaMenuTheme(isActive);
			}

			/// <summary>
			/// Layout must match the native NCCALCSIZE_PARAMS: three RECTs followed by a pointer.
			/// </summary>
			struct NCCALCSIZE_PARAMS
			{
				[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
				public RECT[] rgrc;

				public IntPtr lppos;
			}

			struct MARGINS                           // struct for box extention 
			{
				public int LeftWidth;                    // width of left border that retains its size
				public int RightWidth;                   // width of right border that retains its size
				public int TopHeight;                    // height of top border that retains its size
				public int BottomHeight;                 // height of bottom border that retains its size
				public MARGINS(int left, int right, int top, int bottom)
				{
					LeftWidth = left;
					RightWidth = right;
					TopHeight = top;
					BottomHeight = bottom;
				}
			}
			struct RECT
			{
				public int left, top, right, bottom;
			}

			protected override ToolStrip CreateToolStrip()
			{
				var toolStrip = new TitleBarStrip();
				toolStrip.Renderer = new NonClientAreaRenderer();
				return toolStrip;
			}

			protected override void Form_Activated(object sender, EventArgs e)
			{
				// Disposed occurs most notably with YouVersion opening PT then closing it immediately
				// Damage also occurs when opening a url, closing the form, then we get a reference to a bad window and crash
				// Luckily, this check allows us to not throw in either case.
				if (form.IsDisposed || form.WindowState == FormWindowState.Minimized)
					return;
				UpdateWindowMargins();
				base.Form_Activated(sender, e);
			}

			void Form_Paint(object sender, PaintEventArgs e)
			{
				// SourceCopy writes the fill as-is so a Transparent brush clears the area and the
				// DWM frame shows through.
				e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				// Used for backwards compatibility
				using (var brush = new SolidBrush(compositionEnabled ? System.Drawing.Color.Transparent : SystemColors.ActiveCaption))
				{
					e.Graphics.FillRectangle(brush, 0, 0, form.Width, titleBarStrip.Height + form.Padding.Top);
				}
			}

			int HitTest(IntPtr lparam)
			{
				try
				{
					int borderSide = borderThickness.left;
					int borderTop = borderThickness.top;

					var point = new System.Drawing.Point(lparam.ToInt32());
					// The top band of side-border height resizes the window; the next band of
					// top-border height drags it.
					if (form.RectangleToScreen(new System.Drawing.Rectangle(0, 0, form.Width, borderSide)).Contains(point))
					{
						return HTTOP;
					}
					else if (form.RectangleToScreen(new System.Drawing.Rectangle(0, borderSide, form.Width, borderTop)).Contains(point))
					{
						return HTCAPTION;
					}
					return HTNOWHERE;
				}
				catch (OverflowException)
				{
					System.Diagnostics.Trace.TraceError("Overflow exception handling: {0}", lparam);
					return HTNOWHERE;
				}
			}
			void UpdateWindowMargins()
			{
				// Discover the form's screen top y coordinate for the working area,
				// which allows us to see if some or all of the title bar is hidden.
				// DwmExtendFrameIntoClientArea does not seem to support negative height.
				var workingArea = Screen.FromControl(form).WorkingArea;
				// When the window sits above the working area top, the hidden part becomes top
				// padding so the strip stays visible; otherwise 1 px, because the extended frame
				// height cannot be negative.
				int topBorderHeight = form.Location.Y < workingArea.Top
					? workingArea.Top - form.Location.Y
					: 1;
				var m = new MARGINS(0, 0, titleBarStrip.Height + topBorderHeight, 0);
				if (compositionEnabled)
					DwmExtendFrameIntoClientArea(form.Handle, ref m);
				if (topBorderHeight != form.Padding.Top)
				{
					// Adjust padding to match the work area.
					form.Padding = new Padding(0, topBorderHeight, 0, 0);
					// Layout is deferred to after the current message so the new padding is
					// applied once.
					ProgressUtils.InvokeLaterOnUIThread(form.PerformLayout);
				}
			}
			#region ExtendFrame P/Invoke
			[DllImport("dwmapi.dll")] //for handling the paint when compositionEnabled
			static extern int DwmIsCompositionEnabled(ref int pfEnabled);

			[DllImport("dwmapi.dll")]
			static extern int DwmExtendFrameIntoClientArea(IntPtr hdc, ref MARGINS marInset);

			[DllImport("dwmapi.dll")]
			static extern int DwmDefWindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, out IntPtr result);

			#endregion
		/*========================================================================
			END HANDLING WINDOW EVENTS
		   ========================================================================*/
		}

		private sealed class NonClientAreaRenderer : ThemeToolStripRenderer
		{
			/*========================================================================
				BACKGROUND RENDERING
			  ========================================================================*/
			protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e)
			{
				if (e.ToolStrip.IsDropDown)
				{
					base.OnRenderToolStripBackground(e);
					return;
				}

				// Clear the background to maintain DWM translucency for nc area:
				e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
				e.Graphics.Clear(System.Drawing.Color.Transparent);

				// For client area drawing:
				e.Graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
			}
			/*========================================================================
				END BACKGROUND RENDERING
			  ========================================================================*/

			protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e)
			{
				if (e.ToolStrip.IsDropDown)
					base.OnRenderToolStripBorder(e);
			}

			/*========================================================================
				TEXT RENDERING
			  ========================================================================*/
			protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
			{
				if (e.ToolStrip.IsDropDown || e.Text == null)
				{
					base.OnRenderItemText(e);
					return;
				}

				//Render the item text:
				DrawTextForTransparentBackground(e.Text, e.Graphics, e.TextFont, e.TextRectangle, e.TextColor);
			}
			private static void DrawTextForTransparentBackground(string text, System.Drawing.Graphics g, System.Drawing.Font font, 
				System.Drawing.Rectangle bounds, System.Drawing.Color color)
			{
				// Points to pixels: a 10 pt font at 96 DPI gives an em size of 13.33 px.
				var emSize = font.SizeInPoints * g.DpiY / 72;

				using (var path = new System.Drawing.Drawing2D.GraphicsPath())
				{
					path.AddString(text, font.FontFamily, (int)font.Style, emSize, bounds, System.Drawing.StringFormat.GenericDefault);
					g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
					g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;

					using (var brush = new SolidBrush(color))
					    g.FillPath(brush, path);
				}
			}
			/*========================================================================
				END TEXT RENDERING
			  ========================================================================*/
		}
		#endregion
	}
}

/*
 * Draws a small filled circle over a window icon when an update is available for a project or
 * resource. With a window it checks that window; with no window it checks for any pending update.
 * Both badge images are built once, in the static constructor, from the theme colors current at
 * that moment. A window that has been collected, or one whose DisplayStatusIcon is false, gets no
 * badge. If the send/receive status service is missing, nothing is drawn, even for resource
 * updates.
 */
using System.Drawing;
using System.Drawing.Imaging;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Data.Themes;
using PtxUtils;
using Paratext.Data;
using Paratext.SubsystemInterfaces;

namespace Paratext.Base.Themes.DockingTheme
{
	public static class SendReceiveBadgeHelper
	{
		private const int badgeSize = 10;
		private const int badgeXOffset = 8; // iconSize - badgeXOffset
		private const int badgeXOffsetRTL = 2;
		private static Image sendReceiveBadge;
		private static Image sendReceiveBadgeLite;

		static SendReceiveBadgeHelper()
		{
			sendReceiveBadge = CreateStatusImage(ThemeEx.GetColor(Theme.Current, "icon_green"));
			sendReceiveBadgeLite = CreateStatusImage(ThemeEx.GetColor(Theme.Current, "background_light_green"));
		}

		public static void DrawBadge(Graphics g, Rectangle iconBounds, int iconSize,
			System.WeakReference<Base.ParatextWindows.ParatextWindow> ptWindowRef, bool useLightImage,
			bool forceOnLeft = false, bool isMainMenuIcon = false)
		{
			if (DependencyLookup.Get<ISendReceiveStatus>() == null)
			{
				return;
			}

			if (!ShouldDisplayUpdateNotification(ptWindowRef, isMainMenuIcon))
			{
				return;
			}

			// In right-to-left layout the badge starts 2px left of the icon, clamped at 0.
			// Otherwise its left edge sits 8px inside the icon's right side; for example, Left 4
			// and iconSize 16 give x = 12, so the 10px badge overhangs the icon by 2px.
			var badgeIconBounds = new Rectangle(!forceOnLeft && Localizer.RightToLeft ? System.Math.Max(iconBounds.Left - badgeXOffsetRTL, 0)
				: iconBounds.Left + iconSize - badgeXOffset, iconBounds.Y, badgeSize, badgeSize);

			g.DrawImage(useLightImage ? sendReceiveBadgeLite : sendReceiveBadge, badgeIconBounds);
		}

		public static bool ShouldDisplayUpdateNotification(System.WeakReference<Base.ParatextWindows.ParatextWindow> ptWindowRef, bool isMainMenuIcon)
		{
			return ShouldDisplayProjectUpdateNotification(ptWindowRef) || ShouldDisplayResourceUpdateNotification(ptWindowRef, isMainMenuIcon);
		}

		private static bool ShouldDisplayProjectUpdateNotification(System.WeakReference<Base.ParatextWindows.ParatextWindow> ptWindowRef)
		{
			var sendReceiveStatus = DependencyLookup.Get<ISendReceiveStatus>();
			if (sendReceiveStatus == null)
			{
				return false;
			}

			// With no window, any pending project update counts. With a window, only an update for
			// that window's project GUID counts.
			if ((ptWindowRef == null && !sendReceiveStatus.ProjectUpdatesAvailable) ||
				(ptWindowRef != null && (!ptWindowRef.TryGetTarget(out var ptWindow) || !ptWindow.DisplayStatusIcon || !sendReceiveStatus.UpdateForProjectAvailable(ptWindow.ScriptureText?.Guid))))
			{
				return false;
			}

			return true;
		}

		private static bool ShouldDisplayResourceUpdateNotification(System.WeakReference<Base.ParatextWindows.ParatextWindow> ptWindowRef, bool isMainMenuIcon)
		{
			var resourceStatus = DependencyLookup.Get<IResourceStatus>();
			if (resourceStatus == null)
			{
				return false;
			}

			if (ptWindowRef == null && !resourceStatus.ResourceUpdatesAvailable)
			{
				return false;
			}

			// This applies only to the main menu icon, and it is checked before any per-window
			// test.
			if (isMainMenuIcon && resourceStatus.HideUpdateNotificationForMainMenu)
			{
				return false;
			}

			if (ptWindowRef != null)
			{
				if (!ptWindowRef.TryGetTarget(out var ptWindow) || !ptWindow.DisplayStatusIcon ||
					!resourceStatus.UpdateForResourceAvailable(GetResourceWindowScrText(ptWindow)))
				{
					return false;
				}
			}

			return true;
		}

		private static ScrText GetResourceWindowScrText(IParatextWindow wnd)
		{
			if (wnd == null)
			{
				return null;
			}

			var scrText = wnd.ScriptureText;
			var jt = scrText as JoinedScrText;
			// A joined text is resolved to its component text for the book at the window's current
			// reference, so the update check uses that text.
			return jt != null ? jt.GetJoinedText(wnd.Reference.BookNum) : scrText;
		}

		/// <summary>
		/// Fills a circle badgeSize pixels across on a 32-bit ARGB bitmap. The returned image is
		/// kept in a static field for reuse.
		/// </summary>
		private static Image CreateStatusImage(Color backgroundColor)
		{
			var image = new Bitmap(badgeSize, badgeSize, PixelFormat.Format32bppArgb);

			using (var g = Graphics.FromImage(image))
			{
				var fillBrush = new SolidBrush(backgroundColor);
				var rect = new Rectangle(0, 0, badgeSize, badgeSize);
				g.FillEllipse(fillBrush, rect);
			}

			return image;
		}
	}
}

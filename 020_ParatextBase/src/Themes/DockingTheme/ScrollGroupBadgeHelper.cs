/*
 * Picks a small badge image for a window's scroll group and draws it near the window's icon, and
 * reports how much horizontal space that badge needs. The group's string form selects a theme
 * image name, and a group with no name gets no badge and a gap of zero. Callers can first pass a
 * group through GetCombinedScrollingGroup, which swaps in ScrollGroup.Invisible when the open
 * windows share at most one distinct group.
 */
using System.Drawing;
using System.Linq;
using NetLoc;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using PtxUtils;

namespace Paratext.Base.Themes.DockingTheme
{
	public static class ScrollGroupBadgeHelper
	{
		private const int badgeIconSize = 11;
		private const int badgeGap = 8;
		// For some reason, the spec requires that the badge icon present 8px away from the non-badge icon, but only 5px from the top of the other icon
		private const int badgeXOffset = 13; // iconSize + badgeXOffset
		private const int badgeYOffset = 5; // not dependent on iconSize

		public static void DrawImage(Graphics g, Enum<ScrollGroup> scrollGroup, Rectangle iconBounds, int iconSize, bool forceOnLeft = false)
		{
			string imageName = GetScrollGroupImageName(scrollGroup);
			var badgeImage = !string.IsNullOrWhiteSpace(imageName) ? ThemeEx.GetImage(Data.Themes.Theme.Current, imageName, false) : null;
			if (badgeImage == null)
			{
				return;
			}

			// In right-to-left layout, unless forceOnLeft is set, the badge starts 8px left of the
			// icon's right edge. Otherwise its left edge is iconSize + 13, counted from the
			// graphics origin rather than from iconBounds.X; for example, iconSize 16 gives x =
			// 29. Y is always 5px below the icon's top.
			var badgeIconBounds = new Rectangle(!forceOnLeft && Localizer.RightToLeft ? iconBounds.Right - badgeGap : iconSize + badgeXOffset, iconBounds.Y + badgeYOffset, badgeIconSize, badgeIconSize);

			g.DrawImage(badgeImage, badgeIconBounds);
		}

		public static int GetBadgeGap(Enum<ScrollGroup> scrollGroup)
		{
			string imageName = GetScrollGroupImageName(scrollGroup);
			if (string.IsNullOrWhiteSpace(imageName))
			{
				return 0;
			}

			return badgeGap;
		}

		public static Enum<ScrollGroup> GetCombinedScrollingGroup(Enum<ScrollGroup> scrollingGroup)
		{
			return ShouldHideScrollingGroupBadge() ? ScrollGroup.Invisible : scrollingGroup;
		}

		public static bool ShouldHideScrollingGroupBadge()
		{

			// This is null when the main window has no BaseWindows. In C#, null <= 1 is false, so
			// badges stay visible in that case.
			int? groupCollection = ParatextBase.MainWindow.BaseWindows?.ParatextWindows.Select(pw => pw.ScrollingGroup).Distinct().Count();

			return groupCollection <= 1;
		}

		private static string GetScrollGroupImageName(Enum<ScrollGroup> scrollGroup)
		{
			switch (scrollGroup.ToString())
			{
				case "A": return "badge_group_a";
				case "B": return "badge_group_b";
				case "C": return "badge_group_c";
				case "D": return "badge_group_d";
				case "E": return "badge_group_e";
				case ScrollGroup.NullName: return "badge_group_null";
				default: return "";
			}
		}
	}
}

/*
 * Reads user and project permission data across all projects in ScrTextCollection for safe-mode
 * settings screens. GetAllUserNames gathers distinct user names from projects the current user
 * administers, leaving out users in the SafeModeManager role and one given name, sorts them, and
 * flags those whose safe-mode settings differ from the default. GetProjectsForUsers lists the
 * projects in which any of the given users holds a role other than SafeModeManager, whether or not
 * the current user administers them. SafeModeUserInfo pairs a user name with that flag for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Data.Users;
using static NetLoc.Localizer;

namespace Paratext.Base.SafeMode
{
	static class SafeModeUtilities
	{
		/// --------------------------------------------------------------------------------
		[SuppressMessage("ReSharper", "PossibleMultipleEnumeration",
			Justification = "This matches what's in InvalidCommandDlgDataModel")]
		public static List<ScrText> GetProjectsForUsers(IEnumerable<string> modifiedUsers)
		{
			// Projects without defined permissions are skipped, since they have no user list to
			// match against.
			return ScrTextCollection
				.ScrTexts(IncludeProjects.Resources)
				.Where(scr => scr.Permissions.HasPermissionsDefined &&
							scr.Permissions.Users.Any(u =>
							u.Role != UserRoles.SafeModeManager &&
							modifiedUsers.Contains(u.UserName)))
				.ToList();
		}


		/// ------------------------------------------------------------------------------------
		public static SafeModeUserInfo[] GetAllUserNames(string userNameToExlude)
		{
			var list = new List<string>();

			foreach (ScrText scr in ScrTextCollection.ScrTexts(IncludeProjects.Resources))
			{
				if (scr.Permissions.HasPermissionsDefined && scr.Permissions.AmAdministrator)
				{
					foreach (ProjectUser user in scr.Permissions.Users)
					{
						// The list.Contains check keeps each name once even when the user appears
						// in several projects.
						if (user.Role != UserRoles.SafeModeManager &&
							user.UserName != userNameToExlude && !list.Contains(user.UserName))
						{
							list.Add(user.UserName);
						}
					}
				}
			}

			list.Sort();

			// IsCustomized is true when SafeModeManager.Get(user) reports settings that differ
			// from the default.
			return list.Select(user => new SafeModeUserInfo(user,
				!SafeModeManager.Get(user).IsSameAsDefault)).ToArray();
		}
	}

	/// ----------------------------------------------------------------------------------------
	public sealed class SafeModeUserInfo
	{
		public readonly string UserName;
		public readonly bool IsCustomized;

		/// ------------------------------------------------------------------------------------
		public SafeModeUserInfo(string userName, bool isCustomized)
		{
			UserName = userName;
			IsCustomized = isCustomized;
		}

		/// ------------------------------------------------------------------------------------
		public override string ToString()
		{
			// A user who is not customized keeps a trailing space, for example "alice ".
			return UserName + " " + (IsCustomized ? Str("(Customized)") : "");
		}
	}
}

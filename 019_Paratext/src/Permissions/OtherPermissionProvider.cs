using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Users;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Permissions
{
	/// <summary>
	/// Provides rows for reviewers mapped to permission values and columns for
	/// permission types.
	/// </summary>
	public sealed class OtherPermissionProvider : PermissionProvider
	{
		#region Static members
		/// <summary>
		/// Permissions available for study Bible additions projects
		/// </summary>
		private static readonly Enum<PermissionType>[] sbaPermissions =
		{
			PermissionType.Spellings, 
			PermissionType.Progress
		};
		/// <summary>
		/// CSS class for cells whose permission the user's role grants by default.
		/// </summary>
		private const string defaultClass = "default";
		#endregion

		#region Public methods
		/// <summary>
		/// Headings are built from the localized long names, while GetColumnIds can also give the
		/// short type names, so both kinds of name have to resolve through GetPermissionFromName.
		/// </summary>
		public OtherPermissionProvider(ScrText scrText, PermissionManager permissions, string toggleRowTooltip)
			: base(scrText, permissions, GetPermissionNames(scrText, false))
		{
			this.toggleRowTooltip = toggleRowTooltip;
			// If no localizer is present, lang stays null and the headings fall back to the
			// language id "en".
			lang = ParatextLocalizer.DefaultInternal?.LocLanguage;
		}
		#endregion

		#region Properties overridden from PermissionProvider
		/// <summary>
		/// Gets the string that will appear in the tooltip popup for the task to toggle all permissions of a book and chapter for all users.
		/// </summary>
		protected override string ToggleRowTooltip
		{
			get { return toggleRowTooltip; }
		}

		/// <summary>
		/// NOTE: row labels can't contain spaces as it messes up the Javascript to change the permissions.
		/// </summary>
		public override List<string> RowLabels
		{
			get { return userList.Select(u => u.UserName).ToList(); }
		}

		/// <summary>
		/// Gets the class attribute for the table.
		/// </summary>
		protected override string TableClassName
		{
			get { return "other"; }
		}

		/// <summary>
		/// Gets a count summary for the specified permission column
		/// </summary>
		public override int GetColumnSummary(string columnName)
		{
			int count = 0;
			foreach (string userName in userList.Select(u => u.UserName))
			{
				// Convert to a form that can be passed to GetValueForKey
				string spacelessUserName = userName.Replace(" ", "%20");
				int value = GetValueForKey(spacelessUserName, columnName);
				if (value == -1 || value > 0)
					count++;
			}
			return count;
		}

		public override IEnumerable<string> GetColumnIds(bool preferShortName)
		{
			return GetPermissionNames(scrText, preferShortName);
		}

		public override string GetColumnHeading(string shortColumnName, string longColumnName = "")
		{
			StringBuilder result = new StringBuilder();
			PermissionInfo info = PermissionManager.GetPermissionFromName(shortColumnName);
			string changePermPrompt = info.ChangePermissionPrompt;
			if (string.IsNullOrEmpty(longColumnName))
				longColumnName = info.LocalizedName;
			// The prompt and name go into the markup as they are, without HTML encoding.
			result.AppendFormat("<span lang='{0}' title='{1}'>{2}</span>", lang?.Id ?? "en", changePermPrompt, longColumnName);
			return result.ToString();
		}
		#endregion

		#region Functions overridden from PermissionProvider
		public override int GetValueForKey(string userName, string permission)
		{
			//user name should be unescaped just like you see in the table
			userName = Uri.UnescapeDataString(userName);
			if(!permissions.CanEdit(GetPermissionType(permission), userName))
				return 0;
			
			return -1;
		}

		public override void ToggleCell(string userName, string permission)
		{
			if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(permission))
				return;
			//user name should be unescaped just like you see in the table
			var unescapedUserName = Uri.UnescapeDataString(userName);

			bool selected = !permissions.CanEdit(GetPermissionType(permission), unescapedUserName);
			SetCell(userName, permission, selected ? -1 : 0);
			base.ToggleCell(unescapedUserName.Replace(" ", "%20"), permission);
		}

		public override void SetCell(string userName, string permission, int newValue, bool isRangeOperation = false)
		{
			//user name should be unescaped just like you see in the table
			userName = Uri.UnescapeDataString(userName);
			permissions.SetPermission(userName, GetPermissionType(permission), newValue == -1);
		}

		public override void CheckRow(string userName)
		{
			//user name should be unescaped just like you see in the table
			userName = Uri.UnescapeDataString(userName);

			foreach (string permissionType in GetColumnIds(true))
			{
				permissions.SetPermission(userName, GetPermissionType(permissionType), true);
			}
		}

		public override void ClearRow(string userName)
		{
			//user name should be unescaped just like you see in the table
			userName = Uri.UnescapeDataString(userName);

			foreach (string permissionType in GetColumnIds(true))
			{
				permissions.SetPermission(userName, GetPermissionType(permissionType), false);
			}
		}
		#endregion

		#region Overrides of PermissionProvider
		protected override bool AllRowChecked(string userName)
		{
			userName = userName.Replace("%20", " ");

			// A row counts as fully checked only when the user's permission count equals the
			// number of permissions available to this project type, which for study Bible
			// additions projects is only Spellings and Progress.
			return (permissions.GetPermissionCount(userName) == GetPermissionNames(scrText, true).Count());
		}

		protected override string GetRowHeaderValue(string userName)
		{
			return permissions.GetPermissionCount(userName.Replace("%20", " ")).ToString();
		}

		protected override bool IncludeUser(ProjectUser user)
		{
			// Administrators are listed even when the base class would leave them out.
			return base.IncludeUser(user) || (user.Role == UserRoles.Administrator);
		}

		protected override string GetCellLinkAttributes(string rowName, string chapterStr)
		{
			return "";
		}

		public override string GetCellClass(string rowName, string columnName)
		{
			PermissionInfo info = PermissionManager.GetPermissionFromName(columnName);

			// Cells where the permission is a default for the user's role get the "default" class
			// in place of the base class.
			if(info.GetDefaultForRole(permissions.GetRole(rowName.Replace("%20", " "))))
				return string.Format(" class='{0}'", defaultClass);

			return base.GetCellClass(rowName, columnName);
		}
		#endregion

		#region Member variables
		private readonly string toggleRowTooltip;
		private readonly NetLoc.LocLanguage lang;
		#endregion

		#region Private helper functions
		private static IEnumerable<string> GetPermissionNames(ScrText scrText, bool shortNames)
		{
			IEnumerable<PermissionInfo> permissions = PermissionManager.AllPermissions;
			// Study Bible additions projects offer only the permissions listed in sbaPermissions.
			if (scrText.Settings.TranslationInfo.Type == ProjectType.StudyBibleAdditions)
				permissions = permissions.Where(p => sbaPermissions.Contains(p.Type));

			if (shortNames)
				return permissions.Select(p => p.Type.ToString());
			return permissions.Select(p => p.LocalizedName);
		}

		private static Enum<PermissionType> GetPermissionType(string permissionName)
		{
			return PermissionManager.GetPermissionFromName(permissionName).Type;
		}
		#endregion
	}
}

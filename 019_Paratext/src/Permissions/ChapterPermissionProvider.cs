using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NetLoc;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Users;
using Paratext.ProjectMenu;
using SIL.Scripture;

namespace Paratext.Permissions
{
	/// <summary>
	/// Provides rows for users mapped to the chapter numbers of a book.
	/// The column headings are chapter numbers.
	/// </summary>
	public sealed class ChapterPermissionProvider : PermissionProvider
	{
		#region Member variables
		private readonly int bookNum;
		private readonly bool isBookComplete;
		private readonly ProjectProgressInfo progress;
		private readonly Func<ScrText, bool> userChangesEnabled; // Determines whether user is able to make changes to project users
		private readonly string toggleRowTooltip = Localizer.Str("PermissionProvider_7", "Toggle Chapter Permissions");
		#endregion

		#region Constructor and destructor

		/// <summary>
		/// Columns are the chapter numbers 1 through the versification's last chapter of the book,
		/// kept as strings because the HTML grid identifies cells by text.
		/// </summary>
		public ChapterPermissionProvider(ScrText scrText, PermissionManager permissions, int bookNum,
			Func<ScrText, bool> userChangesEnabled)
			: base(scrText, permissions, GetColumnHeadings(scrText.Settings.Versification.GetLastChapter(bookNum)))
		{
			this.bookNum = bookNum;
			this.progress = scrText.Progress;
			// Worked out once when the provider is built, so a book finished while the grid is
			// open keeps its old table and heading styling.
			this.isBookComplete = progress.IsCompleteAtAllStages(bookNum);
			this.userChangesEnabled = userChangesEnabled;
		}
		#endregion

		#region Public static methods
		/// <summary>
		/// Determines whether the specified chapter is completed at all stages
		/// </summary>
		/// <returns><c>true</c> if chapter is completed; otherwise, <c>false</c>.</returns>
		public static bool IsChapterComplete(ProjectProgressInfo progress, int bookNum, int chapterNum)
		{
			return progress != null && progress.IsCompleteAtAllStages(bookNum, chapterNum);
		}
		#endregion

		#region Overrides of PermissionProvider
		public override string DisabledString()
		{
			return "";
		}

		/// <summary>
		/// Determines whether the support for changing the permissions in the specified cell is disabled.
		/// </summary>
		protected override bool IsCellDisabled(string rowName, string columnName)
		{
			if (scrText.Permissions.AmAdministrator)
			{
				return false;
			}
			// Row names arrive with spaces written as "%20", so they are turned back into spaces
			// before comparing with the current user's name; non-administrators may change only
			// their own row.
			return rowName.Replace("%20", " ") != scrText.User.Name;
		}

		public override int GetValueForKey(string userName, string chapterStr)
		{
			// Cells use -1 for "may edit" and 0 for "may not"; only manual permissions count here,
			// while automatic ones appear only through the cell class and tooltip.
			if (!permissions.CanEdit(bookNum, int.Parse(chapterStr), userName.Replace("%20", " "),
				PermissionSet.Manual))
				return 0;

			return -1;
		}

		public override void ToggleCell(string userName, string chapterStr)
		{
			if (!userChangesEnabled(scrText))
				return;

			// The new state is the opposite of the current manual permission, read before anything
			// is written.
			var selected = !permissions.CanEdit(bookNum, int.Parse(chapterStr), userName.Replace("%20", " "), PermissionSet.Manual);
			SetCell(userName, chapterStr, selected ? -1 : 0);
			base.ToggleCell(userName, chapterStr);
		}

		public override void SetCell(string userName, string chapterStr, int newValue, bool isRangeOperation = false)
		{
			// Trial licenses can't set chapters above 1000
			if (scrText.Permissions.LicenseType == ProjectLicenseType.Trial && int.Parse(chapterStr) > 1000)
				return;

			// A value of -1 grants the chapter and any other value revokes it.
			permissions.SetPermission(userName.Replace("%20", " "), bookNum, int.Parse(chapterStr), scrText.Settings.Versification, PermissionSet.Manual,
				newValue == -1);
		}

		public override void CheckRow(string userName)
		{
			if (!AmAdmin) return;

			string validUserName = userName.Replace("%20", " ");
			// The chapters come in ascending order, so on a trial licence the loop ends at the
			// first chapter above 1000 and every later one is skipped as well.
			foreach (string columnId in GetColumnIds(true))
			{
				int chapterNum = int.Parse(columnId);

				// Trial licenses can't set chapters above 1000
				if (scrText.Permissions.LicenseType == ProjectLicenseType.Trial && chapterNum > 1000)
					return;

				// Do this to support a bulk operation (i.e. user name click) setting the value
				// true even if the chapter is complete
				if (!IsChapterComplete(progress, bookNum, chapterNum))
				{
					permissions.SetPermission(validUserName, bookNum, chapterNum,
						scrText.Settings.Versification, PermissionSet.Manual, true);
				}
			}
		}

		public override void ClearRow(string userName)
		{
			// If using Temporary Users and not an admin they should not be able to clear permissions.
			if (AmAdmin)
				permissions.SetPermission(userName.Replace("%20", " "), bookNum, PermissionSet.Manual, false);
		}
		#endregion

		#region Properties overridden from PermissionProvider
		/// <summary>
		/// Gets the row labels.
		/// NOTE: row labels can't contain spaces as it messes up the Javascript to change the permissions.
		/// </summary>
		public override List<string> RowLabels
		{
			get { return userList.Select(u => u.UserName).ToList(); }
		}

		/// <summary>
		/// Gets the column ids.
		/// </summary>
		public override IEnumerable<string> GetColumnIds(bool preferShortName)
		{
			return columnHeadings;
		}

		/// <summary>
		/// Gets the heading that should appear for the specified column.
		/// </summary>
		public override string GetColumnHeading(string shortColumnName, string longColumnName = "")
		{
			int chapterNumber = int.Parse(shortColumnName);
			return HtmlProvider.GetVerticalNumberHeading(chapterNumber);
		}

		/// <summary>
		/// Gets the number of users who may edit the specified chapter, either manually or automatically.
		/// </summary>
		public override int GetColumnSummary(string columnName)
		{
			int chapterNumber = int.Parse(columnName);
			int count = 0;
			foreach (string userName in userList.Select(u => u.UserName))
			{
				if (permissions.CanEdit(bookNum, chapterNumber, userName, PermissionSet.Manual) ||
					permissions.CanEdit(bookNum, chapterNumber, userName, PermissionSet.Automatic))
					count++;
			}
			return count;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets the string that will appear in the tooltip popup for the task to toggle all permissions of a book and chapter for all users.
		/// </summary>
		protected override string ToggleRowTooltip
		{
			get { return toggleRowTooltip; }
		}

		/// <summary>
		/// Gets the class attribute for the table.
		/// </summary>
		protected override string TableClassName
		{
			get { return "chapter"; }
		}

		/// <summary> Gets heading span text </summary>
		public override string HeadingSpanText
		{
			get { return $"{base.HeadingSpanText}<span class='reference'>{Canon.BookNumberToId(bookNum)}</span>"; }
		}
		#endregion

		#region Overrides of PermissionProvider
		protected override bool AllRowChecked(string userName)
		{
			userName = userName.Replace("%20", " ");
			// A count of -1 from the permission manager means every chapter of the book is
			// editable.
			return permissions.GetEditableChapterCount(bookNum, PermissionSet.Manual, userName) == -1;
		}

		public override string GetCellContents(string rowName, string columnName)
		{
			// Don't show progress chappies that are restricted
			if (scrText.Permissions.LicenseType == ProjectLicenseType.Trial && int.Parse(columnName) > 1000)
				return $"<a href='toggle:{rowName}:{columnName}'>&#160;</a>";

			return base.GetCellContents(rowName, columnName);
		}

		protected override string GetRowHeaderValue(string userName)
		{
			userName = userName.Replace("%20", " ");
			int result = permissions.GetEditableChapterCount(bookNum, PermissionSet.Manual, userName);

			// If they have permissions to all chapters, show them how many there actually are
			// and not a -1
			if (result != -1)
				return result.ToString();

			// A count of -1 is shown as the number of columns, so a book with 50 chapters reads
			// "50" instead of "-1".
			return columnHeadings.Count.ToString();
		}

		protected override string GetCellLinkAttributes(string rowName, string chapterStr)
		{
			string extraAttribs = GetValueForKey(rowName, chapterStr) == -1 ? " aria-checked='true'" : "";
			if (IsCellDisabled(rowName, chapterStr))
			{
				extraAttribs += " aria-disabled='true'";
			}
			return extraAttribs;
		}

		/// <summary>
		/// Returns a class list string to use as the CSS class attribute for the table element displaying the permissions
		/// </summary>
		/// <param name="shiftKeyDown">Is the shift key down?</param>
		public override string TableClassList(bool shiftKeyDown)
		{
			List<string> classes =
				new List<string>(base.TableClassList(shiftKeyDown).Split(new string[] { " " },
					StringSplitOptions.RemoveEmptyEntries));
			if (isBookComplete)
				classes.Add(completedClass);
			return string.Join(" ", classes);
		}

		public override string GetHeadingClassList(string chapterStr)
		{
			if (scrText.Permissions.LicenseType == ProjectLicenseType.Trial && int.Parse(chapterStr) > 1000)
				return missingClass;

			bool isChapterComplete = IsChapterComplete(progress, bookNum, int.Parse(chapterStr));
			int nUsersWithPermission = GetColumnSummary(chapterStr);
			List<string> classes = new List<string>();
			if (!scrText.Settings.BooksPresentSet.IsSelected(bookNum))
				classes.Add(uncreatedClass);
			// A chapter in an unfinished book is marked only when more than one user can edit it;
			// in a completed book, one user is enough.
			if ((!isBookComplete && nUsersWithPermission > 1) || (isBookComplete && nUsersWithPermission > 0))
				classes.Add(markedClass);
			if (isChapterComplete)
				classes.Add(completedClass);
			return string.Join(" ", classes);
		}

		/// <summary>
		/// Gets the CSS class attribute of the TD element that describes the target of the hyperlink
		/// at the specified row and column.
		/// </summary>
		public override string GetCellClass(string rowName, string columnName)
		{
			int chapterNum = int.Parse(columnName);

			if (scrText.Permissions.LicenseType == ProjectLicenseType.Trial && int.Parse(columnName) > 1000)
				return " class='missing'";

			// The checks run in order: trial restriction first, then completion, then automatic
			// permission, so a completed chapter never shows as automatic.
			if (IsChapterComplete(progress, bookNum, chapterNum))
				return " class='completed'";

			bool validUser = permissions.CanEdit(bookNum, chapterNum, rowName.Replace("%20", " "),
				PermissionSet.Automatic);
			if (validUser)
				return " class='automatic'";

			return base.GetCellClass(rowName, columnName);
		}

		protected override string GetCellToolTip(string userName, string chapterNumStr)
		{
			int chapterNum = int.Parse(chapterNumStr);
			userName = userName.Replace("%20", " ");
			bool hasManualWriteAccess = permissions.CanEdit(bookNum, chapterNum, userName, PermissionSet.Manual);
			bool hasAutoWriteAccess = permissions.CanEdit(bookNum, chapterNum, userName, PermissionSet.Automatic);

			if (hasManualWriteAccess || hasAutoWriteAccess)
			{
				StringBuilder tooltipStr = new StringBuilder();
				// The tooltip is built as a whole title attribute, quotes included, with one "- "
				// line for each kind of access the user holds.
				tooltipStr.Append(" title=\"").Append(userHasWriteAccessTooltip).Append(":");
				if (hasManualWriteAccess)
					tooltipStr.Append("\n- ").Append(userHasManualWriteAccessTooltip);
				if (hasAutoWriteAccess)
					tooltipStr.Append("\n- ").Append(userHasAutoWriteAccessTooltip);
				tooltipStr.Append("\"");
				return tooltipStr.ToString();
			}

			// With no access at all the cell gets no title attribute.
			return "";
		}
		#endregion

		#region Private static helper functions
		/// <summary>
		/// Gets the column headings.
		/// </summary>
		private static IEnumerable<string> GetColumnHeadings(int lastChapter)
		{
			for (int c = 1; c <= lastChapter; c++)
				yield return c.ToString();
		}
		#endregion
	}
}

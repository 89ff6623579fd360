/*
 * Builds the HTML pieces of a permissions grid whose rows are project users and whose columns are
 * permission ids. The abstract base turns each cell value from GetValueForKey into an anchor whose
 * href encodes a toggle action, and it marks headings and footers when more than one user can
 * edit. Link clicks come back through HandleLinkClicked and ToggleCell, which change the
 * PermissionManager and then refresh the affected row and column. BookPermissionProvider uses book
 * ids as columns and editable chapter counts as values. It edits chapter-level permissions in a
 * dialog on a cloned PermissionManager and copies the result back only on OK. Row names arrive
 * with spaces encoded as "%20" and are decoded before any permission lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data.Users;
using Paratext.Data.ProjectProgress;
using Paratext.ProjectMenu;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.Permissions
{
	/// <summary>
	/// Root of PermissionProviders. Provides an object model for
	/// describing permissions that get used to populate permission tables.
	/// </summary>
	public abstract class PermissionProvider : HtmlProvider
	{
		// styles for the table as a whole and for the headings and footers.
		protected const string markedClass = "marked";
		/// <summary>
		/// Always joined with TableClassName in TableClassList, so every table from these providers
		/// carries both classes.
		/// </summary>
		private const string permissionsClass = "permissions";
		protected readonly ScrText scrText;
		protected readonly PermissionManager permissions;
		/// <summary>
		/// Filtered and sorted snapshot taken in the constructor; its order fixes the row order,
		/// the row indexes used by RowBeginsNewCategory, and the users counted in column summaries.
		/// </summary>
		protected List<ProjectUser> userList;
		// Map to track when to start a new category header.
		private Dictionary<int, bool> userStartsNewRoleCategoryMap;
		protected readonly string userHasWriteAccessTooltip = Localizer.Str("PermissionProvider_1", "Editing access has been granted to this user");
		/// <summary>
		/// Appended as a bullet line under userHasWriteAccessTooltip when the user has manual
		/// permission.
		/// </summary>
		protected readonly string userHasManualWriteAccessTooltip = Localizer.Str("PermissionProvider_2",
			"manually via this Permissions dialog");
		/// <summary>
		/// Appended as a bullet line under userHasWriteAccessTooltip when the user has automatic
		/// permission.
		/// </summary>
		protected readonly string userHasAutoWriteAccessTooltip = Localizer.Str("PermissionProvider_3",
			"automatically via Assignments and Progress");
		protected readonly string moreThanOneUserCanEditTooltipStr = Localizer.Str("PermissionProvider_4", "More than one user can edit this at the same time.");
		protected readonly string conflictWarningTooltipStr = Localizer.Str("PermissionProvider_5", "This increases the chances of Send/Receive conflicts.");

		/// <summary>
		/// The user list is built here, before any derived constructor body runs, so an IncludeUser
		/// override cannot rely on the derived class's own fields.
		/// </summary>
		protected PermissionProvider(ScrText scrText, PermissionManager permissions, IEnumerable<string> columnHeadings)
			: base(columnHeadings)
		{
			this.scrText = scrText;
			this.permissions = permissions;
			InitializeProjectUsers();
		}

		#region Overrides of HtmlProvider

		public override bool HasFooter => true;

		public override bool AllowRangeCopy => true;

		public override string HeadingSpanText => "";

		/// <summary>
		/// True for a permanent or a temporary administrator; BookPermissionProvider uses it to
		/// gate whole-row grants and clears.
		/// </summary>
		protected bool AmAdmin => permissions.AmAdministrator || scrText.Permissions.AmTemporaryAdmin;

		public override string TableClassList(bool multipleSelectionMode)
		{
			List<string> tableClasses = new List<string> { TableClassName, permissionsClass };
			if (multipleSelectionMode)
				tableClasses.Add(selectionModeClass);
			return string.Join(" ", tableClasses);
		}

		public override string GetHeadingClassList(string columnName)
		{
			// A column is marked only when GetColumnSummary counts at least two users, for example
			// 2 gives "marked" and 1 gives "".
			return GetColumnSummary(columnName) > 1 ? markedClass : "";
		}

		public override string GetHeadingClass(string columnName)
		{
			string classList = GetHeadingClassList(columnName);
			// The leading space lets the result be spliced straight into an opening tag.
			return classList.Length > 0 ? $" class='{classList}'" : "";
		}

		public override string GetRowClass(string rowName)
		{
			// There are three row states: every item checked, some items (a count other than "0"),
			// or none.
			return AllRowChecked(rowName) ? "rowChecked" :
				GetRowHeaderValue(rowName) != "0" ? "partialRow" : "emptyRow";
		}

		/// <summary>
		/// The raw rowName, still containing "%20", goes into the href and the span id so link
		/// targets hold no spaces; only the visible label is decoded.
		/// </summary>
		public override string GetRowHeader(string rowName)
		{
			var r = rowName.Replace("%20", " ");
			StringBuilder strBldr = new StringBuilder();
			strBldr.AppendFormat("<a href='toggleRow:{0}' title='{1}'>&#160;</a>", rowName, ToggleRowTooltip);
			strBldr.AppendFormat("<span id='{0}:count'>{1}</span><span>{2}</span>", rowName, GetRowHeaderValue(rowName), r);
			return strBldr.ToString();
		}

		public override string GetCellContents(string rowName, string columnName)
		{
			StringBuilder strBldr = new StringBuilder();
			// The anchor's opening tag is left unclosed here; AddPermissionStatus adds any
			// aria-checked attribute and then the closing '>'.
			strBldr.AppendFormat("<a href='toggle:{0}:{1}'" + "{2}{3}", rowName, columnName, GetCellLinkAttributes(rowName, columnName), GetCellToolTip(rowName, columnName));
			AddPermissionStatus(strBldr, rowName, columnName);
			strBldr.Append("</a>");
			return strBldr.ToString();
		}

		public override string GetCellClass(string rowName, string columnName)
		{
			return "";
		}

		protected override bool IsCellDisabled(string rowName, string columnName)
		{
			// The base disables or enables every cell alike, whatever the row or column.
			return IsDisabled();
		}

		public override string FooterTooltip => "";

		public override string FooterThElement => "<th><div>&#160;</div></th>";

		public override string DisabledString()
		{
			// Only a permanent administrator avoids aria-disabled here; a temporary administrator
			// still gets it even though AmAdmin is true.
			return !scrText.Permissions.AmAdministrator ? " aria-disabled='true'" : "";
		}

		public override string GetFooterCell(string columnName)
		{
			int total = GetColumnSummary(columnName);
			StringBuilder title = new StringBuilder();
			if (total > 1)
				title.Append(" title=\"").AppendLine(moreThanOneUserCanEditTooltipStr).Append(conflictWarningTooltipStr).Append("\"");
			return $"<div{title}>{GetFooterText(columnName, total)}</div>";
		}

		public override string GetFooterClassList(string columnName, int columnTotal)
		{
			return columnTotal > 1 ? markedClass : "";
		}

		public override string GetFooterClass(string columnName, int columnTotal)
		{
			string classList = GetFooterClassList(columnName, columnTotal);
			return classList.Length > 0 ? $" class='{classList}'" : "";
		}

		protected virtual string GetFooterText(string columnName, int columnTotal)
		{
			// The footer stays blank for 0 or 1 editors, so a total of 3 shows "3" and a total of
			// 1 shows nothing.
			return columnTotal > 1 ? columnTotal.ToString() : "";
		}

		protected virtual string GetCellToolTip(string rowName, string columnName)
		{
			return "";
		}

		public override bool RowBeginsNewCategory(int rowIndex)
		{
			if (userStartsNewRoleCategoryMap == null)
			{
				userStartsNewRoleCategoryMap = new Dictionary<int, bool>();
				// Starting from Administrator means an administrator in the first row does not
				// open a category, while any other first role does; for roles Admin, Admin,
				// Translator, Translator the map is false, false, true, false.
				UserRoles lastRolePrinted = UserRoles.Administrator;
				for (int i = 0; i < userList.Count; i++)
				{
					if (userList[i].Role == lastRolePrinted)
						userStartsNewRoleCategoryMap[i] = false;
					else
					{
						userStartsNewRoleCategoryMap[i] = true;
						lastRolePrinted = userList[i].Role;
					}
				}
			}
			// An index outside userList has no entry and throws KeyNotFoundException.
			return userStartsNewRoleCategoryMap[rowIndex];
		}

		public override int GetRowIndex(string rowName)
		{
			// Decodes "%20" to match the plain user names in RowLabels; List.IndexOf returns -1
			// when no row matches.
			return RowLabels.IndexOf(rowName.Replace("%20", " "));
		}

		public override void ToggleCell(string rowName, string columnName)
		{
			// The value must change first so that the column and row refreshes that follow read
			// the new state.
			OnValueChanged(rowName, columnName);
			UpdateColumn(columnName, false);
			UpdateRow(rowName);
		}

		public override void HandleLinkClicked(string target, IWin32Window owningWindow, SelectedCellState selectedCell)
		{
			String[] args = target.Split(':');
			if (target.StartsWith("toggleRow:", StringComparison.OrdinalIgnoreCase))
			{
				// For a target such as "toggleRow:Jane%20Doe", args[1] is the still-encoded row
				// name.
				String rowName = args[1];
				if (IsDisabled())
					return;
				// set or clear
				if (AllRowChecked(rowName))
					ClearRow(rowName);
				else
					CheckRow(rowName);
				// The whole table is reloaded because a row change can alter every column's footer
				// and heading.
				OnReload();
			}
			else
				base.HandleLinkClicked(target, owningWindow, selectedCell);
		}

		#endregion

		protected abstract string TableClassName { get; }
		protected abstract string ToggleRowTooltip { get; }

		protected abstract bool AllRowChecked(string userName);
		protected abstract string GetRowHeaderValue(string userName);

		protected abstract string GetCellLinkAttributes(string rowName, string columnName);

		private void InitializeProjectUsers()
		{
			// Make a copy of the user list because when administrators are checked and unchecked the
			// Users List in the permissions manager gets updated
			userList = permissions.Users.Where(IncludeUser).OrderBy(u => u.Role).ThenBy(u => u.UserName).ToList();
		}

		protected virtual bool IncludeUser(ProjectUser user)
		{
			// By default only administrators and translators get rows; other roles are left out.
			return user.Role == UserRoles.Administrator || user.Role == UserRoles.Translator;
		}

		private void AddPermissionStatus(StringBuilder strBldr, string userName, string permissionId)
		{
			// A value of 5 yields ">5", -1 yields " aria-checked='true'>&#160;", and 0 yields
			// ">&#160;".
			int getValueFromCell = GetValueForKey(userName, permissionId);
			if (getValueFromCell > 0)
				strBldr.AppendFormat(">{0}", getValueFromCell);
			else
				strBldr.AppendFormat("{0}>&#160;", getValueFromCell == -1 ? " aria-checked='true'" : "");
		}
	}

	/// <summary>
	/// An object that defines the permissions for each book by role.
	/// </summary>
	public sealed class BookPermissionProvider : PermissionProvider
	{
		private readonly ProjectProgressInfo progressHelper;
		private readonly List<string> longColumnHeadings;
		private readonly string toggleRowTooltip;
		private readonly LocLanguage lang;
		/// <summary>
		/// Checked at the start of ToggleCell and handed to ChapterPermissionForm; when it returns
		/// false, a cell click changes nothing.
		/// </summary>
		private readonly Func<ScrText, bool> userChangesEnabled;

		public BookPermissionProvider(ScrText scrText, PermissionManager permissions, IEnumerable<string> columnHeadings, IEnumerable<string> longColumnHeadings, string toggleRowTooltip, Func<ScrText, bool> userChangesEnabled) :
			base(scrText, permissions, columnHeadings)
		{
			this.longColumnHeadings = longColumnHeadings.ToList();
			progressHelper = scrText.Progress;
			// When no localizer language is available this stays null and GetColumnHeading tags
			// headings as "en".
			lang = ((Localizer)ParatextLocalizer.DefaultInternal)?.LocLanguage;
			this.toggleRowTooltip = toggleRowTooltip;
			this.userChangesEnabled = userChangesEnabled;
		}

		#region Overrides of PermissionProvider

		/// <inheritdoc />
		protected override string ToggleRowTooltip => toggleRowTooltip;

		/// <inheritdoc />
		protected override string TableClassName => "book";

		/// <inheritdoc />
		public override string DisabledString()
		{
			// We never want to disable any of the checkboxes in this provider. Even if a particular
			// row is empty, we still want the user to be able to toggle the state.
			return "";
		}

		/// <inheritdoc />
		protected override bool IsCellDisabled(string rowName, string columnName)
		{
			// Administrators may toggle any row, but other users only their own, compared after
			// decoding "%20".
			if (scrText.Permissions.AmAdministrator)
				return false;
			// Since we have no way of disabling the toggle for each cell separately, we disable the
			// toggle for the rows other than our own.
			return rowName.Replace("%20", " ") != scrText.User.Name;
		}

		#region Overrides of IProjectMenuTableProvider

		/// <inheritdoc />
		public override int GetValueForKey(string userName, string bookId)
		{
			// Reads only the manual permission set, so a cell shows -1 for a whole book, a
			// positive count for some chapters, and 0 for none.
			return permissions.GetEditableChapterCount(Canon.BookIdToNumber(bookId), PermissionSet.Manual, userName.Replace("%20", " "));
		}

		/// <inheritdoc />
		public override void ToggleCell(string userName, string bookId)
		{
			// Returning here also skips the base refresh, since nothing changed.
			if (!userChangesEnabled(scrText))
				return;

			int bookNum = Canon.BookIdToNumber(bookId);
			// A partially assigned book cannot be toggled as one bit, so the chapter dialog opens
			// instead.
			if (GetValueForKey(userName, bookId) > 0)
			{
				ShowChapterPermission(bookNum);
			}
			else
			{
				// Chapter 0 stands for the whole book; the new value is the inverse of the current
				// manual whole-book permission.
				bool toggleValue = !(permissions.CanEdit(bookNum, 0, userName.Replace("%20", " "), PermissionSet.Manual));
				SetCell(userName, bookId, toggleValue ? -1 : 0);
			}
			// Runs after the dialog as well, so the row and column are redrawn in either case.
			base.ToggleCell(userName, bookId);
		}

		/// <inheritdoc />
		/// Set or unset the permission to the whole Book
		public override void SetCell(string userName, string bookId, int newValue, bool isRangeOperation = false)
		{
			// Only -1 grants permission; any other value revokes the manual whole-book permission.
			bool hasWriteAccess = (newValue == -1);
			userName = userName.Replace("%20", " ");
			permissions.SetPermission(userName, Canon.BookIdToNumber(bookId), PermissionSet.Manual, hasWriteAccess);
			// When more than one book is present and every selected book is now fully editable,
			// the grant is raised to book 0 as a project-wide permission.
			if (hasWriteAccess && scrText.Settings.BooksPresentSet.Count > 1 &&
				scrText.Settings.BooksPresentSet.SelectedBookNumbers.All(b => permissions.GetEditableChapterCount(b, PermissionSet.Manual, userName) == -1))
			{
				// if user has all chapters selected, make it a user-level permission
				permissions.SetPermission(userName, 0, PermissionSet.Manual, true);
			}
		}

		/// <inheritdoc />
		/// Grant the permission to the whole project
		public override void CheckRow(string userName)
		{
			// Book 0 sets the project-wide manual permission; for a user who is not an
			// administrator the call has no effect.
			if (AmAdmin)
				permissions.SetPermission(userName.Replace("%20", " "), 0, PermissionSet.Manual, true);
		}

		/// <inheritdoc />
		public override void ClearRow(string userName)
		{
			if (AmAdmin)
				permissions.SetPermission(userName.Replace("%20", " "), 0, PermissionSet.Manual, false);
		}

		/// <inheritdoc />
		public override List<string> RowLabels => userList.Select(u => u.UserName).ToList();

		/// <inheritdoc />
		public override IEnumerable<string> GetColumnIds(bool preferShortName)
		{
			if (preferShortName)
				return columnHeadings ?? longColumnHeadings;
			return longColumnHeadings ?? columnHeadings;
		}

		/// <inheritdoc />
		public override string GetColumnHeading(string shortColumnName, string longColumnName = "")
		{
			if (String.IsNullOrEmpty(longColumnName))
				longColumnName = longColumnHeadings[columnHeadings.IndexOf(shortColumnName)];
			StringBuilder link = new StringBuilder();
			link.AppendFormat("<span lang='{0}'>{1}</span>", lang != null ? lang.Id : "en", longColumnName);
			// The "assignchapter:" link is handled by this class's HandleLinkClicked, which opens
			// the chapter dialog.
			link.AppendFormat("<a href='assignchapter:{0}' title='{1}'>{0}</a>", shortColumnName, Localizer.Str("PermissionProvider_6", "Chapter Permissions..."));
			return link.ToString();
		}

		/// <inheritdoc />
		public override int GetColumnSummary(string columnName)
		{
			int bookNum = Canon.BookIdToNumber(columnName);
			int columnTotal = 0;
			foreach (string userName in userList.Select(u => u.UserName))
			{
				// A user counts once for the book if they have any manual or automatic chapters,
				// so two users each holding some chapters give 2.
				if (permissions.GetEditableChapterCount(bookNum, PermissionSet.Manual, userName) != 0 ||
					permissions.GetEditableChapterCount(bookNum, PermissionSet.Automatic, userName) != 0)
				{
					columnTotal++;
				}
			}
			return columnTotal;
		}

		protected override bool AllRowChecked(string userName)
		{
			userName = userName.Replace("%20", " ");
			// Checked against the books present in the project rather than all canon books.
			return permissions.AreAllBooksAssigned(userName, scrText.Settings.BooksPresentSet, PermissionSet.Manual);
		}

		protected override string GetRowHeaderValue(string rowName)
		{
			string userName = rowName.Replace("%20", " ");
			// Counts the short column ids where the user has any manual chapters, so a user with
			// all of one book and 3 chapters of another gets "2".
			return GetColumnIds(true).Count(b => permissions.GetEditableChapterCount(Canon.BookIdToNumber(b), PermissionSet.Manual, userName) != 0).ToString();
		}

		protected override string GetCellLinkAttributes(string rowName, string columnName)
		{
			// A fully granted book is shown checked; a partly granted one is not, and it shows its
			// chapter count instead.
			string cellLinkAttributes = GetValueForKey(rowName, columnName) == -1 ? " aria-checked='true'" : "";
			if (IsCellDisabled(rowName, columnName))
				cellLinkAttributes += " aria-disabled='true'";
			return cellLinkAttributes;
		}

		/// <inheritdoc />
		public override string GetHeadingClassList(string columnName)
		{
			int bookNum = Canon.BookIdToNumber(columnName);
			bool bookComplete = progressHelper.IsCompleteAtAllStages(bookNum);
			int columnTotal = GetColumnSummary(columnName);
			bool isChapterAssignedToMoreThanOne = IsAnyChapterAssignedMoreThanOnce(bookNum);
			List<string> classNames = new List<string>();
			if (!scrText.Settings.BooksPresentSet.IsSelected(bookNum))
				classNames.Add(uncreatedClass);
			// An incomplete book is marked only when chapters overlap between users; a book
			// complete at all stages is marked as soon as anyone can still edit it.
			if ((!bookComplete && isChapterAssignedToMoreThanOne) ||
				(bookComplete && columnTotal > 0))
			{
				classNames.Add(markedClass);
			}
			if (bookComplete)
				classNames.Add(completedClass);

			return string.Join(" ", classNames);
		}

		/// <inheritdoc />
		public override string GetHeadingClass(string columnName)
		{
			string classList = GetHeadingClassList(columnName);
			return classList.Length > 0 ? $" class='{classList}'" : "";
		}

		/// <inheritdoc />
		public override string GetCellClass(string rowName, string columnName)
		{
			string userName = rowName.Replace("%20", " ");
			int bookNum = Canon.BookIdToNumber(columnName);
			// Completion takes priority, so a completed book never shows the automatic style.
			if (progressHelper.IsCompleteAtAllStages(Canon.BookIdToNumber(columnName)))
				return " class='completed'";
			if (permissions.GetEditableChapterCount(bookNum, PermissionSet.Automatic, userName) != 0)
				return " class='automatic'";
			return base.GetCellClass(rowName, columnName);
		}

		/// <inheritdoc />
		public override string GetFooterClassList(string columnName, int columnTotal)
		{
			int bookNum = Canon.BookIdToNumber(columnName);
			bool bookComplete = progressHelper.IsCompleteAtAllStages(bookNum);
			List<string> classNames = new List<string>();
			if (!scrText.Settings.BooksPresentSet.IsSelected(bookNum))
				classNames.Add(uncreatedClass);
			// Uses the same marking rule as GetHeadingClassList, but with the caller's
			// columnTotal.
			if ((bookComplete && columnTotal > 0) ||
				(!bookComplete && IsAnyChapterAssignedMoreThanOnce(bookNum)))
			{
				classNames.Add(markedClass);
			}
			return string.Join(" ", classNames);
		}

		/// <inheritdoc />
		public override string GetFooterClass(string columnName, int columnTotal)
		{
			string classList = GetFooterClassList(columnName, columnTotal);
			return classList.Length > 0 ? $" class='{classList}'" : "";
		}

		/// <inheritdoc />
		protected override string GetFooterText(string columnName, int columnTotal)
		{
			var bookNumber = Canon.BookIdToNumber(columnName);
			var chapterMax = 0;
			// The passed columnTotal is ignored; for per-chapter editor counts of 1, 3 and 2 the
			// footer shows "3".
			for (var chapter = 1; chapter <= scrText.Settings.Versification.GetLastChapter(bookNumber); chapter++)
			{
				chapterMax = Math.Max(chapterMax, permissions.GetUsersCountCanEdit(bookNumber, chapter));
			}
			return chapterMax > 1 ? chapterMax.ToString() : "";
		}
		
		/// <inheritdoc />
		public override string GetFooterCell(string columnName)
		{
			int total = GetColumnSummary(columnName);
			StringBuilder title = new StringBuilder();
			// The warning depends on chapters that actually overlap, not on how many users have
			// some permission in the book.
			if (IsAnyChapterAssignedMoreThanOnce(Canon.BookIdToNumber(columnName)))
				title.Append(" title=\"").AppendLine(moreThanOneUserCanEditTooltipStr).Append(conflictWarningTooltipStr).Append("\"");
			return $"<div{title}>{GetFooterText(columnName, total)}</div>";
		}

		#endregion

		#endregion

		/// <inheritdoc />
		protected override string GetCellToolTip(string userName, string bookId)
		{
			int bookNum = Canon.BookIdToNumber(bookId);
			userName = userName.Replace("%20", " ");
			bool hasManualPermission = permissions.GetEditableChapterCount(bookNum, PermissionSet.Manual, userName) != 0;
			bool hasAutoPermission = permissions.GetEditableChapterCount(bookNum, PermissionSet.Automatic, userName) != 0;
			if (hasManualPermission || hasAutoPermission)
			{
				StringBuilder result = new StringBuilder();
				// Produces a title such as "Editing access…:" followed by one "- " line per source
				// of permission, manual first.
				result.Append(" title=\"").Append(userHasWriteAccessTooltip).Append(":");
				if (hasManualPermission)
					result.Append("\n- ").Append(userHasManualWriteAccessTooltip);
				if (hasAutoPermission)
					result.Append("\n- ").Append(userHasAutoWriteAccessTooltip);
				result.Append("\"");
				return result.ToString();
			}
			return "";
		}

		#region Overrides of PermissionProvider

		/// <inheritdoc />
		public override void HandleLinkClicked(string target, IWin32Window owningWindow, SelectedCellState selectedCell)
		{
			String[] args = target.Split(':');
			if (target.StartsWith("assignchapter:", StringComparison.OrdinalIgnoreCase))
			{
				String bookId = args[1];
				// The table is reloaded only when the dialog was confirmed.
				if (ShowChapterPermission(Canon.BookIdToNumber(bookId)))
					OnReload();
			}
			else base.HandleLinkClicked(target, owningWindow, selectedCell);
		}

		#endregion

		private bool ShowChapterPermission(int bookNum)
		{
			// The dialog edits a clone, so Cancel discards its changes without touching the live
			// permissions.
			PermissionManager newPermissions = permissions.Clone();
			using (ChapterPermissionForm chapPermForm = new ChapterPermissionForm(scrText, newPermissions, bookNum,
				userChangesEnabled))
			{
				if (chapPermForm.ShowDialog() == DialogResult.OK)
				{
					// Copies the confirmed edits back into the shared manager that every cell
					// reads from.
					permissions.UpdateData(newPermissions);
					return true;
				}
			}

			return false;
		}

		private bool IsAnyUserAssignedPartialBook(string bookId)
		{
			foreach (string userName in userList.Select(u => u.UserName))
			{
				// Re-encodes spaces because GetValueForKey expects row names in their "%20" form.
				string name = userName.Replace(" ", "%20");
				int value = GetValueForKey(name, bookId);
				if (value > 0) //is editable
					return true;
			}

			return false;
		}

		private bool IsAnyChapterAssignedMoreThanOnce(int bookNum)
		{
			var assignedChapters = new HashSet<int>();
			foreach (string userName in userList.Select(u => u.UserName))
			{
				// Gathers each user's chapters from the effective set; users with no chapter list
				// are skipped.
				var userAssignedChapters = permissions.GetEditableChapters(bookNum, scrText.Settings.Versification, userName, PermissionSet.EffectiveNoWriteRestriction);
				if (userAssignedChapters != null)
				{
					foreach (var userChapter in userAssignedChapters)
					{
						// The first chapter seen for a second user is enough to report an overlap.
						if (assignedChapters.Contains(userChapter))
							return true;
						assignedChapters.Add(userChapter);
					}
				}

			}

			return false;
		}
	}
}

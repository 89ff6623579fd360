using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NetLoc;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Data.Users
{
	/// <summary>
	/// The users of a project (ProjectUserAccess.xml) and what each may do: his role, the books and
	/// chapters he may edit (set by hand, or given by task assignments) and the project-wide
	/// permissions. A project with no users listed is not shared: its user may do everything.
	/// Questions about "null" as user name are about the current user.
	/// </summary>
	public class PermissionManager
	{
		public const string FileName = "ProjectUserAccess.xml";

		private static readonly PermissionInfo[] allPermissions =
		{
			new PermissionInfo(PermissionType.TermsList, "PermissionManager_TermsList", "Biblical terms list",
				"Allow changing the biblical terms list", UserRoles.Consultant),
			new PermissionInfo(PermissionType.Renderings, "PermissionManager_Renderings", "Biblical term renderings",
				"Allow changing the renderings of biblical terms", UserRoles.Translator, UserRoles.Consultant),
			new PermissionInfo(PermissionType.Spellings, "PermissionManager_Spellings", "Spelling",
				"Allow changing the spelling status of words", UserRoles.Translator, UserRoles.Consultant),
			new PermissionInfo(PermissionType.Passages, "PermissionManager_Passages", "Parallel passages",
				"Allow changing the status of parallel passages", UserRoles.Translator, UserRoles.Consultant),
			new PermissionInfo(PermissionType.Progress, "PermissionManager_Progress", "Project progress",
				"Allow changing the project plan and assignments"),
		};

		protected List<ProjectUser> users = new List<ProjectUser>();

		protected PermissionManager()
		{
		}

		/// <summary>Reads the users from the contents of a ProjectUserAccess.xml file</summary>
		public PermissionManager(byte[] projectAccessFile)
		{
			using (var stream = new MemoryStream(projectAccessFile))
				Load(XElement.Load(stream));
		}

		public static IEnumerable<PermissionInfo> AllPermissions => allPermissions;

		/// <summary>The permission of the given short name (e.g. "Progress"), null if there is none</summary>
		public static PermissionInfo GetPermissionFromName(string name)
		{
			return allPermissions.FirstOrDefault(p => p.Type.InternalValue == name);
		}

		/// <summary>Name of the user questions about "null" are about</summary>
		protected virtual string CurrentUserName => RegistrationInfo.DefaultUser.Name;

		/// <summary>Kind of licence of the project (none for permissions read from a file)</summary>
		public virtual ProjectLicenseType LicenseType => ProjectLicenseType.Unlicensed;

		public IEnumerable<ProjectUser> Users => users;

		public bool HasPermissionsDefined => users.Count > 0;

		public ProjectUser GetUser(string userName)
		{
			userName = userName ?? CurrentUserName;
			return users.FirstOrDefault(u => u.UserName == userName);
		}

		/// <summary>Role of the user; in a project not shared its user is the administrator</summary>
		public UserRoles GetRole(string userName)
		{
			if (!HasPermissionsDefined)
				return UserRoles.Administrator;
			return GetUser(userName)?.Role ?? UserRoles.None;
		}

		public bool AmAdministrator => GetRole(null) == UserRoles.Administrator;

		public bool AmConsultant => GetRole(null) == UserRoles.Consultant;

		public bool AmAdministratorOrTeamMember => GetRole(null) == UserRoles.Administrator || GetRole(null) == UserRoles.Translator;

		public bool HaveAnyRole => GetRole(null) != UserRoles.None;

		public bool HaveRoleNotObserver
		{
			get
			{
				UserRoles role = GetRole(null);
				return role != UserRoles.None && role != UserRoles.Observer && role != UserRoles.Pending;
			}
		}

		/// <summary>True if the current user has a role, other than observer unless observers are allowed</summary>
		public bool GrantsAccess(bool allowObserver)
		{
			return allowObserver ? HaveAnyRole : HaveRoleNotObserver;
		}

		#region Books and chapters
		public bool CanEdit(int bookNum)
		{
			return CanEdit(bookNum, 0, null, PermissionSet.Merged);
		}

		public bool CanEdit(int bookNum, int chapterNum)
		{
			return CanEdit(bookNum, chapterNum, null, PermissionSet.Merged);
		}

		/// <summary>
		/// True if the set lets the user edit the chapter (chapter 0: the whole book). Only users
		/// who may change text (not observers, pending users or note-only contributors) can edit.
		/// </summary>
		public bool CanEdit(int bookNum, int chapterNum, string userName, PermissionSet set)
		{
			if (!HasPermissionsDefined)
				return true;
			ProjectUser user = GetUser(userName);
			if (user == null || !MayChangeText(user.Role))
				return false;
			HashSet<int> chapters = Editable(user, bookNum, set);
			return chapters.Contains(ProjectUser.AllChapters) || (chapterNum != ProjectUser.AllChapters && chapters.Contains(chapterNum));
		}

		/// <summary>
		/// Gives (canEdit) or takes the permission to edit a whole book (book 0: all books) in the set.
		/// </summary>
		public void SetPermission(string userName, int bookNum, PermissionSet set, bool canEdit)
		{
			ProjectUser user = GetUser(userName);
			if (user == null)
				return;
			Dictionary<int, HashSet<int>> chapters = user.Chapters(set);
			if (bookNum == 0)
			{
				chapters.Clear();
				if (canEdit)
					chapters[0] = new HashSet<int> { ProjectUser.AllChapters };
				return;
			}
			ExpandAllBooks(chapters);
			if (canEdit)
				chapters[bookNum] = new HashSet<int> { ProjectUser.AllChapters };
			else
				chapters.Remove(bookNum);
		}

		/// <summary>Gives (canEdit) or takes the permission to edit one chapter in the set</summary>
		public void SetPermission(string userName, int bookNum, int chapterNum, ScrVers versification, PermissionSet set,
			bool canEdit)
		{
			ProjectUser user = GetUser(userName);
			if (user == null)
				return;
			Dictionary<int, HashSet<int>> allChapters = user.Chapters(set);
			ExpandAllBooks(allChapters);
			if (!allChapters.TryGetValue(bookNum, out HashSet<int> chapters))
				allChapters[bookNum] = chapters = new HashSet<int>();
			int lastChapter = versification.GetLastChapter(bookNum);
			if (chapters.Remove(ProjectUser.AllChapters))
				chapters.UnionWith(Enumerable.Range(1, lastChapter));
			if (canEdit)
				chapters.Add(chapterNum);
			else
				chapters.Remove(chapterNum);
			if (chapters.Count >= lastChapter && Enumerable.Range(1, lastChapter).All(chapters.Contains))
				allChapters[bookNum] = new HashSet<int> { ProjectUser.AllChapters };
			else if (chapters.Count == 0)
				allChapters.Remove(bookNum);
		}

		/// <summary>Number of chapters of the book the set lets the user edit; -1 for the whole book</summary>
		public int GetEditableChapterCount(int bookNum, PermissionSet set, string userName)
		{
			ProjectUser user = GetUser(userName);
			if (user == null)
				return HasPermissionsDefined ? 0 : -1;
			HashSet<int> chapters = Editable(user, bookNum, set);
			return chapters.Contains(ProjectUser.AllChapters) ? -1 : chapters.Count;
		}

		/// <summary>Chapters of the book the set lets the user edit</summary>
		public IEnumerable<int> GetEditableChapters(int bookNum, ScrVers versification, string userName, PermissionSet set)
		{
			int lastChapter = versification.GetLastChapter(bookNum);
			return Enumerable.Range(1, lastChapter).Where(c => CanEdit(bookNum, c, userName, set)).ToList();
		}

		/// <summary>True if the set lets the user edit each of the books wholly</summary>
		public bool AreAllBooksAssigned(string userName, BookSet books, PermissionSet set)
		{
			return books.SelectedBookNumbers.All(b => GetEditableChapterCount(b, set, userName) == -1);
		}

		/// <summary>Number of users who may edit the chapter</summary>
		public int GetUsersCountCanEdit(int bookNum, int chapterNum)
		{
			return users.Count(u => CanEdit(bookNum, chapterNum, u.UserName, PermissionSet.Merged));
		}

		/// <summary>Books of which the current user may edit at least one chapter</summary>
		public IEnumerable<int> GetEditableBooks()
		{
			return Enumerable.Range(1, Canon.LastBook).Where(b =>
				CanEdit(b, 0) || GetEditableChapterCount(b, PermissionSet.Merged, null) != 0);
		}

		/// <summary>Books some user was given permission for by task assignments</summary>
		public BookSet GetBooksWithAutomaticPermission()
		{
			var books = new BookSet();
			foreach (ProjectUser user in users)
			{
				foreach (int bookNum in user.AutomaticChapters.Keys)
				{
					if (bookNum == 0)
						return BookSet.AllBooks;
					books.Add(bookNum);
				}
			}
			return books;
		}

		/// <summary>
		/// Runs action with the current user allowed to edit the book (e.g. for changes the
		/// program makes on his behalf); the permissions are as before afterwards.
		/// </summary>
		public void RunWithEditPermision(int bookNum, Action action)
		{
			ProjectUser user = GetUser(null);
			if (CanEdit(bookNum) || user == null)
			{
				action();
				return;
			}
			ProjectUser saved = user.Clone();
			UserRoles role = user.Role;
			user.Role = UserRoles.Translator;
			user.ManualChapters[bookNum] = new HashSet<int> { ProjectUser.AllChapters };
			try
			{
				action();
			}
			finally
			{
				users[users.IndexOf(user)] = saved;
				saved.Role = role;
			}
		}

		private static HashSet<int> Editable(ProjectUser user, int bookNum, PermissionSet set)
		{
			HashSet<int> chapters = new HashSet<int>(user.EditableChapters(bookNum, set));
			if (user.EditableChapters(0, set).Count > 0)
				chapters.Add(ProjectUser.AllChapters);
			return chapters;
		}

		private static void ExpandAllBooks(Dictionary<int, HashSet<int>> chapters)
		{
			if (!chapters.Remove(0))
				return;
			for (int bookNum = 1; bookNum <= Canon.LastBook; bookNum++)
				chapters[bookNum] = new HashSet<int> { ProjectUser.AllChapters };
		}

		private static bool MayChangeText(UserRoles role)
		{
			return role == UserRoles.Administrator || role == UserRoles.Translator || role == UserRoles.Consultant;
		}
		#endregion

		/// <summary>
		/// Gives the project exactly the given users (name to role name), keeping the permissions of
		/// those it had; true if anything changed.
		/// </summary>
		internal bool SetRoles(Dictionary<string, string> roles)
		{
			int removed = users.RemoveAll(u => !roles.ContainsKey(u.UserName));
			bool changed = removed > 0;
			foreach (var kvp in roles)
			{
				if (!Enum.TryParse(kvp.Value, out UserRoles role))
					role = UserRoles.None;
				ProjectUser user = users.FirstOrDefault(u => u.UserName == kvp.Key);
				if (user == null)
					users.Add(new ProjectUser(kvp.Key, role));
				else if (user.Role != role)
					user.Role = role;
				else
					continue;
				changed = true;
			}
			return changed;
		}

		#region Project-wide permissions
		public bool CanEdit(Enum<PermissionType> type, string userName = null)
		{
			if (!HasPermissionsDefined)
				return true;
			return GetUser(userName)?.HasPermission(type) ?? false;
		}

		/// <summary>Gives or takes a project-wide permission</summary>
		public void SetPermission(string userName, Enum<PermissionType> type, bool hasPermission)
		{
			ProjectUser user = GetUser(userName);
			if (user == null)
				return;
			if (hasPermission)
				user.Permissions.Add(type.InternalValue);
			else
				user.Permissions.Remove(type.InternalValue);
		}

		/// <summary>Number of project-wide permissions the user has</summary>
		public int GetPermissionCount(string userName)
		{
			return allPermissions.Count(p => CanEdit(p.Type, userName));
		}
		#endregion

		#region Warnings
		/// <summary>Tells the user he may not edit the chapter; true if he may not</summary>
		public bool WarnNoPermission(int bookNum, int chapterNum, string projectName)
		{
			if (CanEdit(bookNum, chapterNum))
				return false;
			Alert.Show(string.Format(Localizer.Str("PermissionManager_NoPermission",
				"You do not have permission to edit {0} in the project {1}."),
				chapterNum == ProjectUser.AllChapters ? Canon.BookNumberToId(bookNum) : Canon.BookNumberToId(bookNum) + " " + chapterNum,
				projectName));
			return true;
		}

		/// <summary>Tells an observer he may not change the project; true if he is one</summary>
		public bool WarnIfObserver()
		{
			if (HaveRoleNotObserver)
				return false;
			Alert.Show(Localizer.Str("PermissionManager_Observer", "You can only view this project, not change it."));
			return true;
		}

		/// <summary>Tells a user who is not administrator that he may not do this; true if he is administrator</summary>
		public bool WarnIfNotAdministrator()
		{
			if (AmAdministrator)
				return true;
			Alert.Show(Localizer.Str("PermissionManager_NotAdministrator", "Only an administrator of this project can do this."));
			return false;
		}
		#endregion

		#region Copies and file
		public PermissionManager Clone()
		{
			var clone = new PermissionManager();
			clone.users = users.Select(u => u.Clone()).ToList();
			return clone;
		}

		/// <summary>Takes the users and permissions of other (e.g. an edited clone)</summary>
		public void UpdateData(PermissionManager other)
		{
			users = other.users.Select(u => u.Clone()).ToList();
		}

		protected void Load(XElement root)
		{
			users = new List<ProjectUser>();
			foreach (XElement userElement in root.Elements("User"))
			{
				if (!Enum.TryParse((string)userElement.Attribute("Role"), out UserRoles role))
					role = UserRoles.None;
				var user = new ProjectUser((string)userElement.Attribute("UserName") ?? "", role);
				foreach (XElement edit in userElement.Elements("Edit"))
				{
					var set = (string)edit.Attribute("Set") == "Automatic" ? PermissionSet.Automatic : PermissionSet.Manual;
					user.Chapters(set)[(int)edit.Attribute("Book")] = new HashSet<int>(
						((string)edit.Attribute("Chapters") ?? "0").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
				}
				user.Permissions.UnionWith(userElement.Elements("Permission").Select(p => p.Value));
				users.Add(user);
			}
		}

		protected XElement ToXml()
		{
			return new XElement("ProjectUserAccess", users.Select(u => new XElement("User",
				new XAttribute("UserName", u.UserName),
				new XAttribute("Role", u.Role),
				EditElements(u.ManualChapters, "Manual"),
				EditElements(u.AutomaticChapters, "Automatic"),
				u.Permissions.OrderBy(p => p).Select(p => new XElement("Permission", p)))));
		}

		private static IEnumerable<XElement> EditElements(Dictionary<int, HashSet<int>> chapters, string set)
		{
			return chapters.OrderBy(kvp => kvp.Key).Select(kvp => new XElement("Edit",
				new XAttribute("Set", set),
				new XAttribute("Book", kvp.Key),
				new XAttribute("Chapters", string.Join(" ", kvp.Value.OrderBy(c => c)))));
		}
		#endregion
	}
}

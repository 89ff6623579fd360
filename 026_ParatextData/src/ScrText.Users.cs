using System.IO;
using System.Linq;
using Paratext.Data.Users;

namespace Paratext.Data
{
	/// <summary>
	/// The user a project is opened for.
	/// </summary>
	public partial class ScrText
	{
		private protected ParatextUser user;

		/// <summary>A new project for the user, not yet on disk.</summary>
		public ScrText(ParatextUser user) : this()
		{
			this.user = user;
		}

		/// <summary>
		/// Opens the project of the given name in the projects folder for the user; with loadPermissions its users and
		/// permissions are read at once (else when first asked for).
		/// </summary>
		public ScrText(string name, ParatextUser user, bool loadPermissions = false)
			: this(Path.Combine(ScrTextCollection.SettingsDirectory, name))
		{
			this.user = user;
			if (loadPermissions)
				permissions = new ProjectPermissionManager(this);
		}

		/// <summary>
		/// The last chapter of the book that some user may edit (the book's last chapter in the project's versification
		/// when the project sets no permissions); 0 when nobody may edit any chapter.
		/// </summary>
		public int GetLastChapterEditableByAnyUser(int bookNum)
		{
			int lastChapter = Settings.Versification.GetLastChapter(bookNum);
			if (!Permissions.HasPermissionsDefined)
				return lastChapter;
			for (int chapter = lastChapter; chapter >= 1; chapter--)
			{
				if (Permissions.GetUsersCountCanEdit(bookNum, chapter) > 0)
					return chapter;
			}
			return 0;
		}

		/// <summary>True when the user is the project's only administrator.</summary>
		public bool IsLastAdministratorForProject()
		{
			return Permissions.AmAdministrator && Permissions.Users.Count(u => u.Role == UserRoles.Administrator) == 1;
		}

		/// <summary>The user the project is opened for (the registered user when none was given).</summary>
		public ParatextUser User
		{
			get { return user ?? RegistrationInfo.DefaultUser; }
		}
	}
}

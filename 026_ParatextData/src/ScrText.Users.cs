using System.IO;
using Paratext.Data.Users;

namespace Paratext.Data
{
	/// <summary>
	/// The user a project is opened for.
	/// </summary>
	public partial class ScrText
	{
		private ParatextUser user;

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

		/// <summary>The user the project is opened for (the registered user when none was given).</summary>
		public ParatextUser User
		{
			get { return user ?? RegistrationInfo.DefaultUser; }
		}
	}
}

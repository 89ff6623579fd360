using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Paratext.Data.Users
{
	/// <summary>
	/// The users and permissions of a project on disk (its ProjectUserAccess.xml), and its licence.
	/// </summary>
	public class ProjectPermissionManager : PermissionManager
	{
		private readonly ScrText scrText;

		public ProjectPermissionManager(ScrText scrText)
		{
			this.scrText = scrText;
			if (scrText.Directory != null && File.Exists(FilePath))
				Load(XElement.Load(FilePath));
			License = new ProjectLicense(scrText);
		}

		private string FilePath => Path.Combine(scrText.Directory, FileName);

		protected override string CurrentUserName => scrText.User.Name;

		/// <summary>The licence stored in the project</summary>
		public ProjectLicense License { get; private set; }

		/// <summary>Kind of licence, if the registry server confirms it for this project</summary>
		public override ProjectLicenseType LicenseType =>
			License.IsValidForProject(scrText) ? License.Type : ProjectLicenseType.Unlicensed;

		/// <summary>True while a consultant has granted himself administrator permission (never in this program)</summary>
		public bool AmTemporaryAdmin => false;

		/// <summary>
		/// Stores the licence in the project (null removes it). With cull, users the project had
		/// besides the current user are removed, as the licence no longer covers them.
		/// </summary>
		public void UpdateLicense(ProjectLicense license, bool cull = false)
		{
			string path = Path.Combine(scrText.Directory, ProjectLicense.FileName);
			if (license == null || license.JsonText.Length == 0)
				File.Delete(path);
			else
				File.WriteAllText(path, license.JsonText);
			License = new ProjectLicense(scrText);
			if (cull)
			{
				users = users.Where(u => u.UserName == CurrentUserName).ToList();
				Save();
			}
		}

		public void Save()
		{
			ToXml().Save(FilePath);
		}
	}
}

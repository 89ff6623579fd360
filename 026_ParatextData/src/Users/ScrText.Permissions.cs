using Paratext.Data.Users;

namespace Paratext.Data
{
	/// <summary>
	/// The users of a project, their permissions, and its licence.
	/// </summary>
	public partial class ScrText
	{
		private ProjectPermissionManager permissions;

		public ProjectPermissionManager Permissions => permissions ?? (permissions = new ProjectPermissionManager(this));

		/// <summary>True if the project holds a licence of its own</summary>
		public bool HasOwnLicense => Permissions.License.JsonText.Length > 0;
	}
}

using PtxUtils;

namespace Paratext.Data.Users
{
	/// <summary>
	/// Project-wide permissions (besides editing books and chapters) an administrator can give a user.
	/// </summary>
	public sealed class PermissionType : EnumType
	{
		private PermissionType()
		{
		}

		/// <summary>Change the biblical terms list</summary>
		public static readonly Enum<PermissionType> TermsList = new Enum<PermissionType>("TermsList");
		/// <summary>Change the renderings of biblical terms</summary>
		public static readonly Enum<PermissionType> Renderings = new Enum<PermissionType>("Renderings");
		/// <summary>Change the spelling status of words</summary>
		public static readonly Enum<PermissionType> Spellings = new Enum<PermissionType>("Spellings");
		/// <summary>Change the status of parallel passages</summary>
		public static readonly Enum<PermissionType> Passages = new Enum<PermissionType>("Passages");
		/// <summary>Change the project progress plan and assignments</summary>
		public static readonly Enum<PermissionType> Progress = new Enum<PermissionType>("Progress");
	}
}

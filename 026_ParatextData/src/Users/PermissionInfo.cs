using NetLoc;
using PtxUtils;

namespace Paratext.Data.Users
{
	/// <summary>
	/// A project-wide permission as the permissions window shows it: its name, the prompt for
	/// changing it and whether a role has it without being given it.
	/// </summary>
	public class PermissionInfo
	{
		private readonly string nameKey;
		private readonly string name;
		private readonly string prompt;
		private readonly UserRoles[] defaultRoles;

		internal PermissionInfo(Enum<PermissionType> type, string nameKey, string name, string prompt, params UserRoles[] defaultRoles)
		{
			Type = type;
			this.nameKey = nameKey;
			this.name = name;
			this.prompt = prompt;
			this.defaultRoles = defaultRoles;
		}

		public Enum<PermissionType> Type { get; }

		public string LocalizedName => Localizer.Str(nameKey, name);

		public string ChangePermissionPrompt => Localizer.Str(nameKey + "_prompt", prompt);

		/// <summary>True if users of the role have this permission without being given it</summary>
		public bool GetDefaultForRole(UserRoles role)
		{
			return System.Array.IndexOf(defaultRoles, role) >= 0;
		}
	}
}

using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Paratext.Data.Users
{
	/// <summary>
	/// The licence of a project as the registry server gave it (license.json in the project
	/// folder). It counts only if the registry server confirms it for the project.
	/// </summary>
	public class ProjectLicense
	{
		public const string FileName = "license.json";

		/// <summary>The licence stored in the project (empty if there is none)</summary>
		public ProjectLicense(ScrText scrText)
		{
			string path = Path.Combine(scrText.Directory ?? "", FileName);
			JsonText = scrText.Directory != null && File.Exists(path) ? File.ReadAllText(path) : "";
		}

		/// <summary>A licence as the registry server sent it</summary>
		public ProjectLicense(string jsonText)
		{
			JsonText = jsonText ?? "";
		}

		public string JsonText { get; }

		/// <summary>Id of the project the licence is for (empty if none)</summary>
		public string ProjectId => Field("projectId");

		/// <summary>Kind of licence as written in it</summary>
		public ProjectLicenseType Type => Enum.TryParse(Field("type"), out ProjectLicenseType type) ? type : ProjectLicenseType.Unlicensed;

		/// <summary>
		/// True if the licence is for this project and the registry server confirms it.
		/// </summary>
		public bool IsValidForProject(ScrText scrText)
		{
			return scrText.Guid != null && scrText.Guid.Equals(HexId.FromStrSafe(ProjectId)) &&
				(RegistryServerAccess.RegistryServer.Default?.ValidateLicense(this) ?? false);
		}

		private string Field(string name)
		{
			try
			{
				return JsonText.Length == 0 ? "" : (string)JObject.Parse(JsonText)[name] ?? "";
			}
			catch (Exception)
			{
				return "";
			}
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Users;

namespace Paratext.Data.RegistryServerAccess
{
	/// <summary>
	/// Projects on the registry server: their records, members, licences and ids in other systems.
	/// </summary>
	public partial class RegistryServer
	{
		private static readonly RESTClient.CgiCallOptions options = new RESTClient.CgiCallOptions();

		/// <summary>Address of the project's page on the registry server</summary>
		public static string BuildRegistryProjectUrl(HexId projectId)
		{
			return InternetAccess.RegistryServer + "/projects/" + projectId;
		}

		/// <summary>True if the registry server confirms the licence</summary>
		internal bool ValidateLicense(ProjectLicense license)
		{
			try
			{
				string answer = client.PostJsonFormData(options, "licenses/validate", license.JsonText);
				return (string)JObject.Parse(answer)["valid"] == "true";
			}
			catch (System.Exception e)
			{
				System.Diagnostics.Trace.TraceWarning("Licence not confirmed by the registry server: " + e.Message);
				return false;
			}
		}

		/// <summary>The project's record (null if the registry server has none)</summary>
		public ProjectMetadata GetProjectInfo(ScrText scrText)
		{
			string answer = GetOrNull("projects/" + scrText.Guid);
			return answer == null ? null : new ProjectMetadata(JObject.Parse(answer));
		}

		/// <summary>The project's progress record (null if the registry server has none)</summary>
		public ProgressMetadata GetProgressInfo(ScrText scrText)
		{
			string answer = GetOrNull("projects/" + scrText.Guid + "/progress");
			return answer == null ? null : new ProgressMetadata(JObject.Parse(answer));
		}

		/// <summary>Licences of the projects the user is a member of</summary>
		public List<ProjectLicense> GetLicensesForUserProjects(bool includeExpired)
		{
			string answer = client.Get(options, "my/licenses", "includeExpired", includeExpired ? "true" : "false");
			return JArray.Parse(answer).Select(l => new ProjectLicense(l.ToString())).ToList();
		}

		/// <summary>Records of the registered projects the user is a member of</summary>
		public List<ProjectMetadata> GetMyProjects()
		{
			string answer = client.Get(options, "my/projects");
			return JArray.Parse(answer).Select(p => new ProjectMetadata((JObject)p)).ToList();
		}

		/// <summary>Links the project to its record on the registry server</summary>
		public void ConnectProjectToMetaData(ScrText scrText, ProjectMetadata projectRegistration)
		{
			client.PutFormData(options, "projects/" + projectRegistration.GetString("id") + "/paratext",
				new JObject(new JProperty("guid", scrText.Guid.ToString()), new JProperty("name", scrText.Name)).ToString(), "json");
		}

		/// <summary>Sends the project's users and their roles to the registry server</summary>
		public void UpdateUserRolesFrom(ScrText scrText)
		{
			var members = new JArray(scrText.Permissions.Users.Select(u =>
				new JObject(new JProperty("username", u.UserName), new JProperty("role", u.Role.ToString()))));
			client.PutFormData(options, "projects/" + scrText.Guid + "/members", members.ToString(), "json");
		}

		/// <summary>
		/// Gives the project the users and roles the registry server has for it.
		/// </summary>
		public void UpdateUserRolesTo(ScrText scrText, out bool usersChanged, out bool currentUserRemoved)
		{
			string answer = client.Get(options, "projects/" + scrText.Guid + "/members");
			var members = JArray.Parse(answer).ToDictionary(m => (string)m["username"], m => (string)m["role"]);
			usersChanged = scrText.Permissions.SetRoles(members);
			currentUserRemoved = !members.ContainsKey(scrText.User.Name);
			if (usersChanged)
				scrText.Permissions.Save();
		}

		/// <summary>Takes the current user off the project's members; false if the server refused</summary>
		public bool RemoveMeFromProject(ScrText scrText)
		{
			return PostSucceeds("projects/" + scrText.Guid + "/members/me/remove");
		}

		/// <summary>Deletes the project's registration; false if the server refused</summary>
		public bool DeleteProjectRegistration(ScrText scrText)
		{
			return PostSucceeds("projects/" + scrText.Guid + "/delete");
		}

		/// <summary>Records the project's id in another system (e.g. SystemTypeOptions.DBL)</summary>
		public void UpdateSystemId(ProjectSettings settings, string systemType, HexId systemId)
		{
			client.PutFormData(options, "projects/" + settings.Guid + "/identification/" + systemType,
				new JObject(new JProperty("text", systemId.ToString())).ToString(), "json");
		}

		/// <summary>Removes the project's id in another system</summary>
		public void DeleteSystemId(HexId projectGuid, string systemType)
		{
			client.Post(options, "projects/" + projectGuid + "/identification/" + systemType + "/delete");
		}

		private string GetOrNull(string cgiCall)
		{
			try
			{
				return client.Get(options, cgiCall);
			}
			catch (HttpException e) when (e.Code == HttpStatusCode.NotFound)
			{
				return null;
			}
		}

		private bool PostSucceeds(string cgiCall)
		{
			try
			{
				client.Post(options, cgiCall);
				return true;
			}
			catch (HttpException e)
			{
				System.Diagnostics.Trace.TraceWarning("Registry server refused " + cgiCall + ": " + e.Message);
				return false;
			}
		}
	}
}

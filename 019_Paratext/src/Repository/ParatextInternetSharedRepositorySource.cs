using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Paratext.Data.Repository;
using Paratext.Data.Users;

namespace Paratext.Repository
{
	/// <summary>
	/// The Send/Receive server the user set (<see cref="SendReceiveProjectsForm.ServerAddress"/>), which also keeps
	/// each user's saved settings as "UserSettings/&lt;user name&gt;.zip".
	/// </summary>
	public class ParatextInternetSharedRepositorySource : InternetSharedRepositorySource
	{
		public ParatextInternetSharedRepositorySource(ParatextUser user) : base(user, SendReceiveProjectsForm.ServerAddress ?? "")
		{
		}

		/// <summary>The server's repositories of the projects the user holds a licence for</summary>
		public IEnumerable<SharedRepository> GetRepositories(List<ProjectLicense> licenses)
		{
			var projectIds = new HashSet<string>(licenses.Select(l => l.ProjectId), StringComparer.OrdinalIgnoreCase);
			return GetRepositories().Where(r => projectIds.Contains(r.SendReceiveId.Id));
		}

		/// <summary>
		/// Takes the user off the repository's members. The server keeps no members of its own (who may send and
		/// receive is the registry's, from which the user was removed before), so nothing is left to do here.
		/// </summary>
		public bool RemoveCurrentUser(SharedRepository repository)
		{
			return true;
		}

		/// <summary>Takes over the user's settings saved on the server; false when none are saved there</summary>
		public static bool RestoreUserSettings(ParatextUser user)
		{
			string address = SendReceiveProjectsForm.ServerAddress;
			if (string.IsNullOrEmpty(address))
				return false;
			string file = address.TrimEnd('/') + "/UserSettings/" + Uri.EscapeDataString(user.Name) + ".zip";
			byte[] archive;
			if (address.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || address.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					using (var client = new WebClient())
						archive = client.DownloadData(file);
				}
				catch (WebException e) when ((e.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
				{
					return false;
				}
			}
			else
			{
				file = Path.Combine(address, "UserSettings", user.Name + ".zip");
				if (!File.Exists(file))
					return false;
				archive = File.ReadAllBytes(file);
			}
			return UserSettings.Default.RestoreSettingsFromArchive(archive);
		}
	}
}

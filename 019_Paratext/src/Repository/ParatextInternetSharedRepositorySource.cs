using System;
using System.IO;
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

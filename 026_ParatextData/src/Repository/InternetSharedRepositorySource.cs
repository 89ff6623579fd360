using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Paratext.Data.Users;

namespace Paratext.Data.Repository
{
	/// <summary>
	/// The Send/Receive server on the internet: a Mercurial web server (hgweb / "hg serve --web-conf") at the address
	/// the internet settings give, holding one repository per project at "&lt;address&gt;/&lt;project name&gt;.&lt;id&gt;". A
	/// local folder address stands for such a server too. New repositories are made by the server's administrator (or,
	/// for a folder, here).
	/// </summary>
	public class InternetSharedRepositorySource : SharedRepositorySource
	{
		private readonly FileSharedRepositorySource folderSource;

		/// <param name="user">the user who sends and receives</param>
		/// <param name="serverAddress">http(s) address of the server, or a folder</param>
		public InternetSharedRepositorySource(ParatextUser user, string serverAddress)
		{
			User = user;
			ServerAddress = serverAddress.TrimEnd('/');
			if (!IsWebAddress)
				folderSource = new FileSharedRepositorySource(serverAddress, SRSourceTypes.Internet);
		}

		public ParatextUser User { get; }
		public string ServerAddress { get; }

		private bool IsWebAddress => ServerAddress.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
			ServerAddress.StartsWith("https://", StringComparison.OrdinalIgnoreCase);

		public override string Id => "Internet";
		public override string Name => NetLoc.Localizer.Str("Internet");
		public override SRSourceTypes Type => SRSourceTypes.Internet;

		public override bool IsSpaceAvailable()
		{
			return folderSource?.IsSpaceAvailable() ?? true;
		}

		public override IEnumerable<SharedRepository> GetRepositories()
		{
			if (folderSource != null)
				return folderSource.GetRepositories();
			// hgweb lists its repositories as "/name/" lines in its raw style
			string index;
			using (var client = new WebClient())
				index = client.DownloadString(ServerAddress + "/?style=raw");
			var repos = new List<SharedRepository>();
			foreach (string line in index.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string name = line.Trim().Trim('/');
				int separator = name.LastIndexOf('.');
				HexId id = separator > 0 ? HexId.FromStrSafe(name.Substring(separator + 1)) : null;
				if (id != null)
					repos.Add(new SharedRepository(name.Substring(0, separator), id));
			}
			return repos;
		}

		public override SharedRepository CreateRepository(ScrText scrText)
		{
			if (folderSource != null)
				return folderSource.CreateRepository(scrText);
			VersioningManager.Get(scrText);
			return GetRepositories().FirstOrDefault(r => r.SendReceiveId == scrText.Guid);
		}

		public override string GetHgUri(SharedRepository sharedRepository)
		{
			return folderSource != null ? folderSource.GetHgUri(sharedRepository)
				: ServerAddress + "/" + Uri.EscapeDataString(sharedRepository.ScrTextName) + "." + sharedRepository.SendReceiveId;
		}

		public override byte[] GetFile(SharedRepository sharedRepository, string filename)
		{
			if (folderSource != null)
				return folderSource.GetFile(sharedRepository, filename);
			try
			{
				using (var client = new WebClient())
					return client.DownloadData(GetHgUri(sharedRepository) + "/raw-file/tip/" + filename);
			}
			catch (WebException)
			{
				return null;
			}
		}

		public override string Verify(SharedRepository sharedRepository)
		{
			if (folderSource != null)
				return folderSource.Verify(sharedRepository);
			HgResult result = Hg.Default.RunCommand(null, "identify \"" + GetHgUri(sharedRepository) + "\"", true);
			return result.ErrorCode == 0 ? null : result.StdErr;
		}

		public override void HideRepository(SharedRepository sharedRepository)
		{
			if (folderSource == null)
				throw new InvalidOperationException(NetLoc.Localizer.Str("Only the server's administrator can remove a project from the server."));
			folderSource.HideRepository(sharedRepository);
		}
	}
}

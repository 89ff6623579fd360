using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Paratext.Data.Repository
{
	/// <summary>
	/// A Send/Receive server that is a folder (on this computer or a network share): each project repository is a
	/// sub-folder named "&lt;project name&gt;.&lt;send/receive id&gt;".
	/// </summary>
	public abstract class FileSharedRepositorySourceBase : SharedRepositorySource
	{
		private const char nameSeparator = '.';
		private const string hiddenPrefix = "hidden.";

		protected FileSharedRepositorySourceBase(string folder)
		{
			Folder = folder;
		}

		/// <summary>The folder holding the repositories.</summary>
		public string Folder { get; }

		public override bool IsSpaceAvailable()
		{
			string root = Path.GetPathRoot(Path.GetFullPath(Folder));
			return new DriveInfo(root).AvailableFreeSpace > 0;
		}

		public override IEnumerable<SharedRepository> GetRepositories()
		{
			if (!Directory.Exists(Folder))
				yield break;
			foreach (string dir in Directory.GetDirectories(Folder).OrderBy(d => d, StringComparer.Ordinal))
			{
				string name = Path.GetFileName(dir);
				int separator = name.LastIndexOf(nameSeparator);
				if (name.StartsWith(hiddenPrefix, StringComparison.Ordinal) || separator <= 0 || !Hg.Default.IsRepository(dir))
					continue;
				HexId id = HexId.FromStrSafe(name.Substring(separator + 1));
				if (id != null)
					yield return new SharedRepository(name.Substring(0, separator), id) { TipId = Hg.Default.GetTipId(dir) };
			}
		}

		public override SharedRepository CreateRepository(ScrText scrText)
		{
			VersioningManager.Get(scrText);
			var repo = new SharedRepository(scrText.Name, scrText.Guid);
			string dir = GetHgUri(repo);
			if (!Hg.Default.IsRepository(dir))
				Hg.Default.Init(dir);
			return repo;
		}

		public override string GetHgUri(SharedRepository sharedRepository)
		{
			return Path.Combine(Folder, sharedRepository.ScrTextName + nameSeparator + sharedRepository.SendReceiveId);
		}

		public override byte[] GetFile(SharedRepository sharedRepository, string filename)
		{
			return Hg.Default.GetFileRevision(GetHgUri(sharedRepository), "tip", filename);
		}

		public override string Verify(SharedRepository sharedRepository)
		{
			return Hg.Default.Verify(GetHgUri(sharedRepository));
		}

		public override void HideRepository(SharedRepository sharedRepository)
		{
			string dir = GetHgUri(sharedRepository);
			Directory.Move(dir, Path.Combine(Folder, hiddenPrefix + Path.GetFileName(dir)));
		}

		/// <summary>Replaces a damaged repository on the server by a copy of a sound local one.</summary>
		public void RecoverAndRetryPush(string localRepository, SharedRepository sharedRepository)
		{
			string dir = GetHgUri(sharedRepository);
			string damaged = dir + ".damaged-" + DateTime.Now.ToString("yyyyMMddHHmmss");
			if (Directory.Exists(dir))
				Directory.Move(dir, damaged);
			Hg.Default.Init(dir);
			Push(localRepository, sharedRepository);
		}
	}

	/// <summary>A folder on this computer or the network set by the user as the Send/Receive server.</summary>
	public class FileSharedRepositorySource : FileSharedRepositorySourceBase
	{
		private readonly SRSourceTypes type;

		/// <param name="folder">the folder (from the user's Send/Receive settings)</param>
		/// <param name="type">FileShare or AlternateShare</param>
		public FileSharedRepositorySource(string folder, SRSourceTypes type = SRSourceTypes.FileShare) : base(folder)
		{
			this.type = type;
		}

		public override string Id => type + ":" + Folder;
		public override string Name => Folder;
		public override SRSourceTypes Type => type;
	}
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace Paratext.Data.Repository
{
	/// <summary>Kinds of places projects are sent to and received from.</summary>
	public enum SRSourceTypes
	{
		Me,
		Internet,
		FileShare,
		AlternateShare,
		ChorusHub
	}

	/// <summary>
	/// A place that holds shared project repositories (a Send/Receive server): lists them, makes new ones, and exchanges
	/// revisions with the project repositories through Mercurial at the address GetHgUri gives.
	/// </summary>
	public abstract class SharedRepositorySource
	{
		/// <summary>Fixed, untranslated identifier of the source.</summary>
		public abstract string Id { get; }
		/// <summary>Name as shown to the user.</summary>
		public abstract string Name { get; }
		public abstract SRSourceTypes Type { get; }

		public abstract bool IsSpaceAvailable();

		/// <summary>The project repositories on the source.</summary>
		public abstract IEnumerable<SharedRepository> GetRepositories();

		/// <summary>The repositories on the source of the projects with the ids.</summary>
		public virtual List<SharedRepository> GetRepositories(IEnumerable<HexId> projectIds)
		{
			var ids = new HashSet<HexId>(projectIds);
			return GetRepositories().Where(r => ids.Contains(r.SendReceiveId)).ToList();
		}

		/// <summary>Makes a new, empty repository for the project on the source.</summary>
		public abstract SharedRepository CreateRepository(ScrText scrText);

		/// <summary>Address Mercurial pulls from and pushes to for the repository.</summary>
		public abstract string GetHgUri(SharedRepository sharedRepository);

		/// <summary>Contents of a file of the repository's newest revision (null when it can't be had).</summary>
		public abstract byte[] GetFile(SharedRepository sharedRepository, string filename);

		/// <summary>Checks the repository on the source; null when it is sound, else what is wrong.</summary>
		public abstract string Verify(SharedRepository sharedRepository);

		/// <summary>Takes the repository out of the source's list without deleting it.</summary>
		public abstract void HideRepository(SharedRepository sharedRepository);

		/// <summary>True when the project may be sent to this source.</summary>
		public virtual bool SendReceiveAllowedForProject(ScrText scrText, bool showMessage)
		{
			return !scrText.IsResourceProject;
		}

		/// <summary>Pulls the revisions of the shared repository into the local repository.</summary>
		/// <returns>ids of the revisions received</returns>
		public virtual string[] Pull(string repository, SharedRepository pullRepo)
		{
			return Hg.Default.Pull(repository, GetHgUri(pullRepo)).ToArray();
		}

		/// <summary>Pushes the revisions of the local repository to the shared repository.</summary>
		public virtual void Push(string repository, SharedRepository pushRepo)
		{
			Hg.Default.Push(repository, GetHgUri(pushRepo));
		}

		/// <summary>Ids of the local repository's revisions the shared repository lacks.</summary>
		public virtual string[] Outgoing(string repository, SharedRepository pushRepo)
		{
			HgResult result = Hg.Default.RunCommand(repository, "outgoing -q --template \"{node|short}\\n\" \"" + GetHgUri(pushRepo) + "\"", true);
			return result.StdOut.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}

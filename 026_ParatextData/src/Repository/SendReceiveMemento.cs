using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Paratext.Data.Repository
{
	/// <summary>How a Send/Receive source set in the memento stands.</summary>
	public enum SourceStatus
	{
		Ok,
		/// <summary>no address or folder is set for the source</summary>
		NotSet,
		/// <summary>the folder set for the source is not there</summary>
		NotFound
	}

	/// <summary>
	/// The Send/Receive settings kept between runs: the address or folder of each kind of source, the source in use,
	/// the projects last chosen for Send/Receive and the newest revision of each project's shared repository when it
	/// was last sent and received.
	/// </summary>
	public class SendReceiveMemento
	{
		public SRSourceTypes SourceType = SRSourceTypes.Internet;
		/// <summary>http address of the Mercurial web server, or a folder standing for it</summary>
		public string InternetServer;
		public string FileShareFolder;
		public string AlternateShareFolder;
		/// <summary>Ids of the projects last chosen for Send/Receive</summary>
		public List<string> ActiveProjects = new List<string>();
		public List<TipIdEntry> LastTipId = new List<TipIdEntry>();

		public bool IsProjectActive(string name, HexId id)
		{
			return ActiveProjects.Contains(id.ToString());
		}

		/// <summary>Id of the newest revision of the project's repository on the source when it was last sent and
		/// received (null when it never was)</summary>
		public string GetLastTipId(SharedRepositorySource source, HexId projectId)
		{
			return LastTipId.FirstOrDefault(e => e.Source == source.Id && e.ProjectId == projectId.ToString())?.TipId;
		}

		public void SetLastTipId(SharedRepositorySource source, HexId projectId, string tipId)
		{
			LastTipId.RemoveAll(e => e.Source == source.Id && e.ProjectId == projectId.ToString());
			LastTipId.Add(new TipIdEntry { Source = source.Id, ProjectId = projectId.ToString(), TipId = tipId });
		}

		public class TipIdEntry
		{
			[XmlAttribute] public string Source;
			[XmlAttribute] public string ProjectId;
			[XmlAttribute] public string TipId;
		}
	}

	/// <summary>Makes the Send/Receive sources the memento sets.</summary>
	public static class SendReceiveMementoFactory
	{
		/// <summary>The source of the type as the memento sets it (null, with the status saying why, when it isn't
		/// set or its folder is not there). Chorus Hub sources are found on the network, not set here.</summary>
		public static SharedRepositorySource CreateSource(SendReceiveMemento memento, SRSourceTypes type,
			Users.ParatextUser user, out SourceStatus status)
		{
			switch (type)
			{
				case SRSourceTypes.Internet:
					status = string.IsNullOrEmpty(memento.InternetServer) ? SourceStatus.NotSet : SourceStatus.Ok;
					return status == SourceStatus.Ok ? new InternetSharedRepositorySource(user, memento.InternetServer) : null;
				case SRSourceTypes.FileShare:
				case SRSourceTypes.AlternateShare:
					string folder = type == SRSourceTypes.FileShare ? memento.FileShareFolder : memento.AlternateShareFolder;
					status = string.IsNullOrEmpty(folder) ? SourceStatus.NotSet :
						System.IO.Directory.Exists(folder) ? SourceStatus.Ok : SourceStatus.NotFound;
					return status == SourceStatus.Ok ? new FileSharedRepositorySource(folder, type) : null;
				default:
					status = SourceStatus.NotSet;
					return null;
			}
		}
	}

	public static class SendReceiveMementoUtils
	{
		/// <summary>For each project, whether its repository on the source has revisions newer than those it had when
		/// the project was last sent and received (false when the source does not tell its newest revision).</summary>
		public static Dictionary<SharedProject, bool> GetModifiedStatusOfSharedProjects(List<SharedProject> projects,
			SendReceiveMemento memento, SharedRepositorySource source)
		{
			return projects.ToDictionary(p => p, p => p.Repository?.TipId != null &&
				p.Repository.TipId != memento.GetLastTipId(source, p.ScrTextId));
		}
	}
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Remoting;
using System.Threading;
using Chorus.ChorusHub;
using Chorus.VcsDrivers;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using PtxUtils;
using static NetLoc.Localizer;
using static PtxUtils.StringUtils;

namespace Paratext.Repository
{
	/// <summary>
	/// This class is a wrapper around the Chorus Hub interface.
	/// </summary>
	public class ChorusHubSharedRepositorySource : SharedRepositorySource
	{
		/// <summary>
		/// Characters used to separate the project name and the ID of the repository
		/// </summary>
		private const string repoPartSeparator = "^P8";

		/// <summary>
		/// Prefix for renaming to hide repositories without deleting them.
		/// </summary>
		private const string hiddenRepoPrefix = "hidden";

		private readonly ParatextUser authenticationUser;
		private static ChorusHubServerInfo info;

		/// <summary>
		/// Constructs a new ChorusHubSharedRepositorySource object
		/// </summary>
		/// <param name="authenticationUser">The user to authenticate as</param>
		public ChorusHubSharedRepositorySource(ParatextUser authenticationUser)
		{
			this.authenticationUser = authenticationUser;
		}

		private enum ChorusHubErrorType
		{
			None,
			ServerNotRunning,
			ActionNotSupported,
		}

		/// <summary>
		/// Starts unset, so GetAvailableHostName, GetHgUri and TalkToServer block until IsAvailable
		/// has run at least once; IsAvailable resets it and sets it again on both the success and
		/// failure paths.
		/// </summary>
		private static ManualResetEvent serverChecked = new ManualResetEvent(false);
		/// <summary>
		/// Returns true if the Chorus hub server is available at the ServerInfo listed address
		/// </summary>
		public static bool IsAvailable()
		{
			serverChecked.Reset();
			// Drops any cached server information so each check looks up the hub afresh.
			ChorusHubServerInfo.ClearServerInfoForTests(); // so that we don't delay for a long time on server problems
			try
			{
				info = ChorusHubServerInfo.FindServerInformation();
				serverChecked.Set();
				return info != null;
			}
			catch (Exception)
			{
				// A failed lookup clears the static info, so later calls report the server as not
				// running rather than using a stale address.
				info = null;
				serverChecked.Set();
				return false;
			}
		}

		/// <summary>
		/// Returns the hostname of the machine providing the service
		/// </summary>
		/// <returns></returns>
		public static string GetAvailableHostName()
		{
			serverChecked.WaitOne();
			if (info == null)
				return null;
			return info.HostName;
		}

		/// <summary>
		/// The unique, non-translated identifier for this source. This is prepended to
		/// the repo addresses for its project repositories.
		/// </summary>
		/// <remarks>This string should not be changed as it should stay consistent across
		/// user settings. User setting for can refer to entirely different branches of a
		/// project with the same name (e.g. local version is different that the shared
		/// version of a text). This identifier is how we know which is intended.</remarks>
		public override string Id
		{
			get { return "ChorusHub"; }
		}

		/// <summary>
		/// Name of the repository source
		/// </summary>
		public override string Name
		{
			get { return Localizer.Str("ChorusHubSharedRepositorySource_1", "Chorus Hub"); }
		}

		/// <summary>
		/// Indicates the type of this repository source
		/// </summary>
		public override SRSourceTypes Type
		{
			get
			{
				return SRSourceTypes.ChorusHub;
			}
		}

		/// <summary>
		/// Indicates if transfer space is available. Always returns true, since Chorus
		/// Hub servers have no storage limits
		/// </summary>
		public override bool IsSpaceAvailable()
		{
			return true;
		}

		/// <summary>
		/// Pull changes from the shared repository into the local repository
		/// </summary>
		/// <param name="repository">The local repository</param>
		/// <param name="pullRepo">The shared repository</param>
		/// <returns>A list of paths for new or changed files added.</returns>
		public override string[] Pull(string repository, SharedRepository pullRepo)
		{
			// Makes up to 16 attempts, 2 seconds apart, only for Mercurial command failures; other
			// exceptions pass straight through. If every attempt fails, the pull reports no
			// changed files instead of throwing.
			for (int i = 0; i <= 15; ++i)
			{
				try
				{
					return base.Pull(repository, pullRepo);
				}
				catch (HgCommandException)
				{
					Thread.Sleep(2000);
				}
			}

			return new string[0];
		}

		/// <summary>
		/// Pushes a local repository to a chorus hub server
		/// </summary>
		/// <param name="repository">The local repository</param>
		/// <param name="pushRepo">The shared repository</param>
		public override void Push(string repository, SharedRepository pushRepo)
		{
			base.Push(repository, pushRepo);

			// After a successful push the new tip is stored on the hub under the "tipIds" key for
			// this repo, so the listing can report it as the repository's TipId.
			var newTipId = Hg.Default.GetTipId(repository);
			var repoName = CreateRepoName(pushRepo.ScrTextName, pushRepo.SendReceiveId);
			TalkToServer(channel => channel.PutFileFromText("tipIds", repoName, newTipId));
		}

		/// <summary>
		/// Discovers project repositories in this text source.
		/// </summary>
		/// <returns>The shared repositories in this source</returns>
		public override IEnumerable<SharedRepository> GetRepositories()
		{
			foreach (var repoInfo in GetRepositoryInformation())
			{
				var repo = CreateSharedRepository(repoInfo);
				if (repo != null)
				{
					// A repository is listed only when its ProjectUserAccess.xml can be fetched
					// and grants the current user a role; repos with no access file are silently
					// skipped.
					var projectAccessFile = GetFile(repo, "ProjectUserAccess.xml");
					// here we have to have this repo in our path to get the project access, so we might as well return it
					// as a shared repository found for return.
					if (projectAccessFile != null)
					{
						var pm = new PermissionManager(projectAccessFile);
						if (pm.HasPermissionsDefined && pm.HaveAnyRole)
							yield return repo;
					}
				}
				else
				{
					Trace.TraceWarning("Failed to get repository information for Chorus Hub repo: " + repoInfo.RepoName);
				}
			}
		}

		/// <summary>
		/// Tell the server to create a new repository and return the Shared Repository Object.
		/// </summary>
		/// <param name="scrText">the scrText that will use this shared repository</param>
		/// <returns>the new empty project repository</returns>
		public override SharedRepository CreateRepository(ScrText scrText)
		{
			// Must run before the name is built, because the repo name uses scrText.Guid.
			VersioningManager.Get(scrText); // ensures that the associated IHgRepository gets created and has a unique ID
			var repoName = CreateRepoName(scrText.Name, scrText.Guid);

			// Reuses an existing repo of the same name instead of asking the server to create it
			// again.
			var repoInfo = GetRepositoryInformation().FirstOrDefault(ri => ri.RepoName == repoName);
			if (repoInfo != null)
			{
				return CreateSharedRepository(repoInfo);
			}
			if (TalkToServer(channel => channel.PrepareToReceiveRepository(repoName, null)) != ChorusHubErrorType.None)
				return null;

			// It can take a while to create the repository the first time. Be patient...
			for (int i = 0; i <= 10 && repoInfo == null; ++i)
			{
				Thread.Sleep(1000);
				repoInfo = GetRepositoryInformation().FirstOrDefault(ri => ri.RepoName == repoName);
			}
			return CreateSharedRepository(repoInfo);
		}

		/// <summary>
		/// Gets the URI for a hg pull operation for a repository object
		/// </summary>
		/// <param name="sharedRepository">the repository to get the URI for</param>
		/// <returns></returns>
		public override string GetHgUri(SharedRepository sharedRepository)
		{
			serverChecked.WaitOne();
			string repoName = CreateRepoName(sharedRepository.ScrTextName, sharedRepository.SendReceiveId);
			// Assumes IsAvailable found a server; when info is null this call throws.
			return info.GetHgHttpUri(repoName);
		}

		/// <summary>
		/// Gets a file from the server for the specified repository
		/// </summary>
		/// <param name="sharedRepository">the repository to get file from</param>
		/// <param name="filename">the filename</param>
		/// <returns></returns>
		public override byte[] GetFile(SharedRepository sharedRepository, string filename)
		{
			byte[] result = null;
			string repoName = CreateRepoName(sharedRepository.ScrTextName, sharedRepository.SendReceiveId);
			// result stays null when the server can't be reached, because TalkToServer reports the
			// error instead of throwing.
			TalkToServer(channel => result = channel.GetFileRevision(repoName, filename, "tip"));
			return result;
		}

		/// <summary>
		/// Verifies the shared repository with the chorus hub
		/// </summary>
		public override string Verify(SharedRepository sharedRep)
		{
			string repoName = CreateRepoName(sharedRep.ScrTextName, sharedRep.SendReceiveId);
			string result = null;
			var errorType = TalkToServer(channel => result = channel.Verify(repoName));
			if (errorType == ChorusHubErrorType.ServerNotRunning)
				throw new RemotingException(Localizer.Str("ChorusHubSharedRepositorySource_3", "The Chorus Hub Server does not appear to be running on the network."));
			if (errorType == ChorusHubErrorType.ActionNotSupported)
				throw new RemotingException(Localizer.Str("ChorusHubSharedRepositorySource_2",
					"The Chorus Hub Server running on the network does not support repository verification."));
			return result;
		}

		/// <summary>
		/// Hides/Renames the specified repository on the server.
		/// </summary>
		public override void HideRepository(SharedRepository sharedRepository)
		{
			string repoName = CreateRepoName(sharedRepository.ScrTextName, sharedRepository.SendReceiveId);
			var result = false;
			// Renaming with the prefix makes CreateSharedRepository skip the repo from then on, so
			// it disappears from listings without being deleted.
			TalkToServer(channel => result = channel.Rename(repoName, hiddenRepoPrefix + repoName));
			if (!result)
				throw new RemotingException(string.Format("Unable to hide repository {0} on Chorus Hub server", repoName));
		}

		private SharedRepository CreateSharedRepository(RepositoryInformation repoInfo)
		{
			// The hidden-prefix test ignores case, so any repo whose name starts with "hidden" in
			// any casing is treated as hidden, including a project that is itself named that way.
			if (repoInfo == null || repoInfo.RepoName.StartsWith(hiddenRepoPrefix, StringComparison.OrdinalIgnoreCase))
				return null;
			string repoName = repoInfo.RepoName;
			// Names are "<project>^P8<id>", so a project name that itself contains the separator
			// splits into more than two parts and is dropped below.
			string[] repoNameParts = repoName.Split(new string[] { repoPartSeparator }, StringSplitOptions.None);

			// throw away repos that have badly formed names (these are likely old backup repositories
			if (repoNameParts.Length != 2)
				return null;

			HexId tempGuid = HexId.FromStrSafe(repoNameParts[1]);
			if (tempGuid == null) // throw away repos with badly formed Guids (also old work-around backup repositories
				return null;

			SharedRepository sRepo = new SharedRepository(repoNameParts[0], tempGuid);
			sRepo.TipId = repoInfo.RepoID;
			return sRepo;
		}

		private IEnumerable<RepositoryInformation> GetRepositoryInformation()
		{
			var result = Enumerable.Empty<RepositoryInformation>();
			// The tip IDs come back as JSON strings from the server; if the call fails, the result
			// stays empty.
			TalkToServer(channel => result = ImitationHubJSONService.ParseJsonStringsToChorusHubRepoInfos(channel.GetRepositoryInformationWithTipIds(null)));
			return result;
		}

		/// <summary>
		/// Helper method to create a channel from the factory and construct a CHS object
		/// </summary>
		/// <param name="doStuff"></param>
		private ChorusHubErrorType TalkToServer(Action<IChorusHubService> doStuff)
		{
			serverChecked.WaitOne();
			if (info == null)
				return ChorusHubErrorType.ServerNotRunning;
			var channelFactory = new System.ServiceModel.ChannelFactory<IChorusHubService>(
				new System.ServiceModel.NetTcpBinding(System.ServiceModel.SecurityMode.None), info.ServiceUri);

			var chorusHubChannel = channelFactory.CreateChannel();
			try
			{
				doStuff(chorusHubChannel);
			}
			catch (System.ServiceModel.ActionNotSupportedException)
			{
				Alert.Show(Localizer.Str("ChorusHubSharedRepositorySource_4", "The version of Chorus Hub running on the network is not compatible with this version of Paratext.\n\nTo use Chorus Hub with this version of Paratext, please download the latest version of Chorus Hub."),
					Localizer.Str("ChorusHubSharedRepositorySource_5", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
				return ChorusHubErrorType.ActionNotSupported;
			}
			catch (System.ServiceModel.EndpointNotFoundException )
			{
				Alert.Show(Localizer.Str("ChorusHubSharedRepositorySource_6", "Could not find the Chorus Hub server. This may be caused by settings on your firewall."),
					Localizer.Str("ChorusHubSharedRepositorySource_7", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
				return ChorusHubErrorType.ServerNotRunning;
			}
			catch (System.TimeoutException)
			{
				Alert.Show(Localizer.Str("ChorusHubSharedRepositorySource_8", "The Chorus Hub server did not respond in within the allowed time. There may be a problem with the server or your network connection."),
					Localizer.Str("ChorusHubSharedRepositorySource_9", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
				return ChorusHubErrorType.ServerNotRunning;
			}
			catch (System.ServiceModel.CommunicationException)
			{
				Alert.Show(Localizer.Str("ChorusHubSharedRepositorySource_10", "The Chorus Hub server did not respond. There may be a problem with the server or your network connection."),
					Localizer.Str("ChorusHubSharedRepositorySource_11", "Paratext"), AlertButtons.OK, AlertLevel.Warning);
				return ChorusHubErrorType.ServerNotRunning;
			}
			finally
			{
				// Closing waits at most 5 seconds, and a failure to close is ignored so it cannot
				// hide the result of doStuff.
				ErrorUtils.IgnoreErrors("Closing channel can fail", () => ((System.ServiceModel.ICommunicationObject)chorusHubChannel).Close(new TimeSpan(0, 0, 5)));
			}
			return ChorusHubErrorType.None;
		}

		private static string CreateRepoName(string scrTextName, HexId sendReceiveId)
		{
			return scrTextName + repoPartSeparator + sendReceiveId;
		}
	}
}

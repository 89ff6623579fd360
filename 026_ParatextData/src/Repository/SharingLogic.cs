using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data.Users;

namespace Paratext.Data.Repository
{
	/// <summary>How a Send/Receive of a project ended.</summary>
	public enum SendReceiveResultEnum
	{
		Success,
		Failed,
		NotUpgraded,
		RequiresAdmin,
		Upgraded
	}

	/// <summary>A project of this computer and the shared repository it is sent to and received from.</summary>
	public class SharedProject
	{
		public SharedProject(HexId scrTextId, string scrTextName, SharedRepository repository)
		{
			ScrTextId = scrTextId;
			ScrTextName = scrTextName;
			Repository = repository;
		}

		public HexId ScrTextId { get; }
		public string ScrTextName { get; }
		public SharedRepository Repository { get; set; }
		/// <summary>Role of the user on the project.</summary>
		public UserRoles UserRole { get; set; }

		public ScrText ScrText => ScrTextCollection.FindById(ScrTextId, ScrTextName);
	}

	/// <summary>What a Send/Receive of a project did.</summary>
	public class SendReceiveResult
	{
		public SendReceiveResult(SharedProject project)
		{
			Project = project;
		}

		public SharedProject Project { get; }
		public SendReceiveResultEnum Result { get; set; }
		public string[] RevisionsReceived { get; set; }
		public string[] RevisionsSent { get; set; }
		public List<MergeMessage> MergeMessages { get; set; } = new List<MergeMessage>();
		public Exception Error { get; set; }
		/// <summary>Why the Send/Receive failed (null when it did not, or no reason is known).</summary>
		public string FailureMessage => Error?.Message;
		/// <summary>True when the whole history of the project was sent (the shared repository had none of it).</summary>
		public bool InitialSend { get; set; }
		/// <summary>True when the whole history of the project was received.</summary>
		public bool InitialReceive { get; set; }
	}

	/// <summary>
	/// Send/Receive: commits each project's changes, pulls the revisions of its shared repository, merges them with the
	/// project's own, and pushes the result back.
	/// </summary>
	public static class SharingLogic
	{
		/// <summary>Asked before a project is shared (project id, role of the user); false stops its Send/Receive.</summary>
		public static Func<HexId, UserRoles, bool> BeforeSharingProject { get; set; }

		/// <summary>The project with its repository among those given (null when none is the project's).</summary>
		public static SharedProject CreateSharedProject(HexId scrTextId, string scrTextName, SharedRepositorySource source,
			IEnumerable<SharedRepository> repositories)
		{
			SharedRepository repository = repositories.FirstOrDefault(r => r.SendReceiveId == scrTextId);
			return new SharedProject(scrTextId, scrTextName, repository);
		}

		/// <summary>Sends and receives the projects.</summary>
		/// <returns>true when every project was sent and received</returns>
		public static bool ShareChanges(List<SharedProject> projects, SharedRepositorySource source, out List<SendReceiveResult> results)
		{
			results = new List<SendReceiveResult>();
			foreach (SharedProject project in projects)
			{
				var result = new SendReceiveResult(project) { Result = SendReceiveResultEnum.Failed };
				results.Add(result);
				ScrText scrText = project.ScrText;
				if (scrText == null || project.Repository == null)
					continue;
				if (BeforeSharingProject != null && !BeforeSharingProject(project.ScrTextId, project.UserRole))
					continue;
				try
				{
					ShareChanges(scrText, project.Repository, source, result);
				}
				catch (HgCommandException e)
				{
					result.Error = e;
				}
			}
			return results.All(r => r.Result == SendReceiveResultEnum.Success);
		}

		private static void ShareChanges(ScrText scrText, SharedRepository repository, SharedRepositorySource source,
			SendReceiveResult result)
		{
			VersionedText text = VersioningManager.Get(scrText);
			text.Commit(NetLoc.Localizer.Str("Send/Receive"), true);
			string[] received = source.Pull(text.Repository, repository);
			if (received.Length > 0)
			{
				string otherUser = string.Join(", ", received.Select(id => Hg.Default.GetRevision(text.Repository, id)?.User)
					.Where(u => u != null).Distinct());
				result.MergeMessages = text.PerformMerges(otherUser);
				Hg.Default.Update(text.Repository, "tip");
			}
			result.RevisionsSent = source.Outgoing(text.Repository, repository);
			source.Push(text.Repository, repository);
			result.RevisionsReceived = received;
			string firstRevision = Hg.Default.GetRevision(text.Repository, "0")?.Id;
			result.InitialSend = result.RevisionsSent.Contains(firstRevision);
			result.InitialReceive = received.Contains(firstRevision);
			repository.TipId = Hg.Default.GetTipId(text.Repository);
			if (received.Length > 0)
			{
				ProjectComments.CommentManager.Get(scrText).Load(); // the notes files received
				scrText.Reload();
			}
			result.Result = SendReceiveResultEnum.Success;
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Paratext.Data.ProjectComments;
using Paratext.Data.Repository.Mergers;
using SIL.Scripture;

namespace Paratext.Data.Repository
{
	/// <summary>
	/// The history of a project: its folder is a Mercurial repository, and each commit marks a point in the project's
	/// history. Merges of the heads that a Send/Receive brings in go through the project's file mergers.
	/// </summary>
	public partial class VersionedText
	{
		/// <summary>User shown for commits made when no user is known.</summary>
		private const string unknownUser = "Unknown";

		public VersionedText(ScrText scrText)
		{
			ScrText = scrText;
		}

		/// <summary>While true (e.g. while projects are being restored) no commits are made.</summary>
		public static bool AllCommitsDisabled { get; set; }

		public ScrText ScrText { get; }

		/// <summary>The repository folder: the project folder.</summary>
		public string Repository => ScrText.Directory;

		/// <summary>Name commits of this project are made under.</summary>
		public string UserName
		{
			get
			{
				string name = null;
				GetUserName(ref name);
				return string.IsNullOrEmpty(name) ? unknownUser : name;
			}
		}

		partial void GetUserName(ref string name);

		public bool HasUncommittedChanges()
		{
			return Hg.Default.GetStatuses(Repository, null, null).Any(s => s.Value != Hg.FileStatus.Ignored && s.Value != Hg.FileStatus.Normal);
		}

		/// <summary>Makes a new project from a history got elsewhere: makes the project's folder a repository, lets
		/// fillRepository put the history in it (given the folder), brings the working folder to the newest revision and
		/// adds the project to the collection.</summary>
		/// <returns>false when a project of the name exists already or the history holds no project</returns>
		public static bool PullNewProject(string name, Action<string> fillRepository)
		{
			string folder = Path.Combine(ScrTextCollection.SettingsDirectory, name);
			if (Directory.Exists(folder))
				return false;
			Hg.Default.Init(folder);
			fillRepository(folder);
			Hg.Default.Update(folder, "tip");
			ScrTextCollection.RefreshScrTexts();
			return ScrTextCollection.IsPresent(name, false);
		}

		#region Commits
		/// <summary>Brings a project back from its local history: the project folder is made again as the newest commit
		/// left it (changes made since and files not in the history go) and the project is read again.</summary>
		/// <returns>false when the project has no history, it holds no revision or the project can't be made again from it
		/// (a damaged history)</returns>
		public static bool RestoreProject(ScrText scrText)
		{
			if (!BackupExists(scrText))
				return false;
			try
			{
				Hg.Default.Update(scrText.Directory, "tip");
				Hg.Default.Purge(scrText.Directory);
			}
			catch (HgCommandException)
			{
				return false;
			}
			scrText.Reload();
			return true;
		}

		/// <summary>True when the project has a local history holding a revision to restore it from.</summary>
		public static bool BackupExists(ScrText scrText)
		{
			return VersioningManager.IsTextVersioned(scrText) && Hg.Default.GetTipId(scrText.Directory) != null;
		}

		/// <summary>Marks a point in the project's history: commits the changes in the project folder.</summary>
		/// <param name="forceCommit">true to commit even while commits are disabled</param>
		/// <param name="approveChanges">true to take in new files and files deleted from the folder as well; false
		/// to commit only changes to files already in the history</param>
		/// <returns>false when nothing was committed</returns>
		public bool Commit(string comment, bool forceCommit = false, bool approveChanges = true)
		{
			return Commit(new RevisionSummary { Comment = comment ?? "" }, forceCommit, approveChanges);
		}

		/// <summary>Commits as Commit(comment, forceCommit, approveChanges) does, marking the revision with the tag (e.g.
		/// the revision of an upload; may be null) and making it under the user given (the project's user when null).</summary>
		public bool Commit(string comment, string versionTag, bool forceCommit, string userName, bool approveChanges = true)
		{
			return Commit(new RevisionSummary { Comment = comment ?? "", Tag = versionTag }, forceCommit, approveChanges, userName);
		}

		private bool Commit(RevisionSummary summary, bool forceCommit, bool approveChanges, string userName = null)
		{
			if (AllCommitsDisabled && !forceCommit)
				return false;
			summary.ApplicationVersion = ParatextInfo.ParatextVersion.ToString();
			using (WriteLock writeLock = WriteLockManager.Default.ObtainLock(WriteScope.ProjectRepository(ScrText), "Commit", null, false))
			{
				bool committed = approveChanges ? Hg.Default.Commit(Repository, userName ?? UserName, summary.ToXmlString())
					: CommitTracked(summary.ToXmlString(), userName ?? UserName);
				if (committed)
					writeLock.NotifyChange();
				return committed;
			}
		}

		private bool CommitTracked(string message, string userName)
		{
			string messageFile = Path.Combine(Hg.TemporaryFolder, Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(messageFile, message);
			try
			{
				HgResult result = Hg.Default.RunCommand(Repository, "commit -u \"" + userName.Replace("\"", "") + "\" -l \"" +
					messageFile + "\"", true);
				return result.ErrorCode == 0;
			}
			finally
			{
				File.Delete(messageFile);
			}
		}

		/// <summary>Commits now, even while commits are disabled.</summary>
		public bool AlwaysCommit(string comment)
		{
			return Commit(comment, true);
		}

		/// <summary>Gives the next commit a change even when the project has none: writes a new random id to the file
		/// unique.id (taking it into the history the first time).</summary>
		public void ForceChangesForCommit()
		{
			string path = Path.Combine(Repository, "unique.id");
			bool existed = File.Exists(path);
			File.WriteAllText(path, Guid.NewGuid().ToString());
			if (!existed)
				Hg.Default.Add(Repository, new[] { "unique.id" });
		}

		/// <summary>Takes new files into the history and drops deleted ones (they go with the next commit).</summary>
		public void AddRemoveFiles()
		{
			Hg.Default.RunCommand(Repository, "addremove");
		}

		/// <summary>Commits without taking the repository lock (for callers that hold it), as the user given (this
		/// project's user when null) at the date given (now when null).</summary>
		/// <returns>false when nothing was committed</returns>
		public bool QuickCommit(string comment, string userName, DateTimeOffset? date, bool approveChanges)
		{
			var summary = new RevisionSummary { Comment = comment ?? "", ApplicationVersion = ParatextInfo.ParatextVersion.ToString() };
			if (!approveChanges)
				return CommitTracked(summary.ToXmlString(), userName ?? UserName);
			return Hg.Default.Commit(Repository, userName ?? UserName, summary.ToXmlString(), date ?? default(DateTimeOffset));
		}

		/// <summary>Puts the files back as they were before the revision changed them, and commits that.</summary>
		/// <returns>false when the revision is not in the history</returns>
		public bool UndoChange(HgRevision revision, string[] files, string description)
		{
			if (revision == null || Hg.Default.GetRevision(Repository, revision.Id) == null)
				return false;
			Commit(NetLoc.Localizer.Str("Before undoing a change"), true);
			string parent = revision.ParentRevNumbers.Count > 0 ? revision.ParentRevNumbers[0].ToString() : "null";
			var summary = new RevisionSummary { Comment = description ?? "" };
			foreach (string file in files)
			{
				byte[] data = parent == "null" ? null : Hg.Default.GetFileRevision(Repository, parent, file);
				string path = Path.Combine(Repository, file);
				if (data == null)
					File.Delete(path);
				else
					File.WriteAllBytes(path, data);
				summary.RevertedFiles.Add(new RevertedFile(file, parent));
			}
			Commit(summary, true, true);
			ScrText.Reload();
			return true;
		}

		/// <summary>Commits once a day: when the newest revision is from an earlier day.</summary>
		public bool CommitDaily()
		{
			HgRevision tip = Hg.Default.GetRevision(Repository, "tip");
			if (tip != null && tip.CommitTimeStamp.LocalDateTime.Date == DateTime.Today)
				return false;
			return Commit(NetLoc.Localizer.Str("Daily commit"));
		}
		#endregion

		#region History
		/// <summary>Numbers of the books whose files the revision changed.</summary>
		public IEnumerable<int> GetChangedBooks(HgRevision revision)
		{
			return revision.AffectedFileNames.Select(f => ScrText.Settings.GetBookNumberFromFilename(f)).Where(b => b > 0).Distinct();
		}

		/// <summary>Ids of the books whose files are in the project's history at the revision (the newest when null).</summary>
		public IEnumerable<string> GetKnownBooks(HgRevision revision = null)
		{
			return Hg.Default.GetFilesAvailableAtRevision(Repository, revision?.Id ?? "tip")
				.Select(f => ScrText.Settings.GetBookNumberFromFilename(f)).Where(b => b > 0).Distinct().OrderBy(b => b)
				.Select(b => Canon.BookNumberToId(b)).ToList();
		}

		/// <summary>Puts the files of the books back as they were at the revision, and commits that.</summary>
		/// <returns>false when the restored books could not be committed</returns>
		public bool RestoreRevision(HgRevision revision, BookSet books)
		{
			Commit(NetLoc.Localizer.Str("Before restoring an earlier version"));
			var summary = new RevisionSummary
			{
				Comment = string.Format(NetLoc.Localizer.Str("Restored books to the version of {0}"), revision.CommitTimeStampString)
			};
			foreach (int bookNum in books.SelectedBookNumbers)
			{
				string fileName = ScrText.Settings.BookFileName(bookNum, false);
				byte[] data = Hg.Default.GetFileRevision(Repository, revision.Id, fileName);
				string path = Path.Combine(Repository, fileName);
				if (data == null)
					File.Delete(path);
				else
					File.WriteAllBytes(path, data);
				summary.RevertedFiles.Add(new RevertedFile(fileName, revision.Id));
			}
			bool committed = Commit(summary, true, true);
			ScrText.Reload();
			return committed;
		}
		#endregion

		#region Merging
		/// <summary>Merges the heads of the repository into one (after revisions were pulled in), and commits the merge.
		/// Files changed on both sides are merged by their project file mergers; a conflict they settle in favour of
		/// this side is written as a conflict note.</summary>
		/// <returns>the messages of the mergers</returns>
		public List<MergeMessage> PerformMerges(string otherUser)
		{
			Commit(NetLoc.Localizer.Str("Before merging changes"), true);
			List<MergeMessage> messages = PerformMergesAbridged(otherUser);
			if (messages.Count > 0)
				WriteConflictNotes(messages, otherUser);
			return messages;
		}

		/// <summary>Merges the heads (as PerformMerges) without committing the working folder first and without writing
		/// conflict notes (for callers that hold the repository lock and report conflicts themselves).</summary>
		public List<MergeMessage> PerformMergesAbridged(string otherUser)
		{
			var messages = new List<MergeMessage>();
			List<HgRevision> heads = Hg.Default.GetHeads(Repository);
			while (heads.Count > 1)
			{
				string local = Hg.Default.GetId(Repository, null, true, true);
				HgRevision other = heads.First(h => h.Id != local);
				HgRevision ancestor = Hg.Default.GetCommonAncestor(Repository, local, other.Id);
				foreach (string fileName in Hg.Default.Merge(Repository, other.Id, true))
					MergeFile(fileName, ancestor?.Id, other, messages);
				var summary = new RevisionSummary { Comment = NetLoc.Localizer.Str("Merged changes") };
				summary.MergeMessages.AddRange(messages);
				Commit(summary, true, true);
				heads = Hg.Default.GetHeads(Repository);
			}
			return messages;
		}

		/// <summary>Closes the heads other than the one the project is at (left by merges that were not finished).</summary>
		/// <returns>what was done, for the user</returns>
		public string CloseExtraHeads()
		{
			string current = Hg.Default.GetId(Repository, null, true, true);
			List<HgRevision> extra = Hg.Default.GetHeads(Repository).Where(h => h.Id != current).ToList();
			foreach (HgRevision head in extra)
			{
				Hg.Default.Update(Repository, head.Id);
				Hg.Default.RunCommand(Repository, "commit --close-branch -u \"" + UserName.Replace("\"", "") + "\" -m \"Closed extra head\"");
			}
			Hg.Default.Update(Repository, current);
			return string.Format(NetLoc.Localizer.Str("{0} extra head(s) closed."), extra.Count);
		}

		private void MergeFile(string fileName, string ancestorId, HgRevision other, List<MergeMessage> messages)
		{
			var encoding = new UTF8Encoding(false);
			ProjectFileClassifier mine = ProjectFileClassifier.Get(fileName, ScrText, false);
			mine.Data = File.ReadAllBytes(Path.Combine(Repository, fileName));
			ProjectFileClassifier theirs = ProjectFileClassifier.Get(fileName, ScrText, false);
			theirs.Data = Hg.Default.GetFileRevision(Repository, other.Id, fileName) ?? new byte[0];
			ProjectFileClassifier parent = ProjectFileClassifier.Get(fileName, ScrText, false);
			parent.Data = (ancestorId != null ? Hg.Default.GetFileRevision(Repository, ancestorId, fileName) : null) ?? new byte[0];

			mine.GetMerger().Merge(new ProjectFileMergeData(mine, parent, theirs, UserName, other.User, messages));
			File.WriteAllBytes(Path.Combine(Repository, fileName), mine.Data);
			Hg.Default.MarkResolved(Repository, fileName);
		}

		private void WriteConflictNotes(List<MergeMessage> messages, string otherUser)
		{
			CommentManager notes = CommentManager.Get(ScrText);
			foreach (MergeMessage message in messages)
			{
				var comment = new Comment(UserName)
				{
					Type = NoteType.Conflict,
					ConflictType = NoteConflictType.VerseTextConflict,
					ConflictMessageDetails = message.Message,
					Status = NoteStatus.Todo,
					TagsAdded = new[] { CommentTag.ConflictTagId.ToString() },
					ReplyToUser = otherUser
				};
				comment.AddTextToContent(message.ToString());
				notes.AddComment(comment);
			}
			notes.SaveUser(UserName);
			Commit(NetLoc.Localizer.Str("Conflict notes"), true);
		}
		#endregion
	}
}

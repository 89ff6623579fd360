using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Paratext.Data.Plugins;
using Paratext.Data.Terms;
using PtxUtils;

namespace Paratext.Data.ProjectComments
{
	/// <summary>
	/// The notes of a project: every user's notes file ("Notes_&lt;user&gt;.xml" in the project folder) read into threads.
	/// One manager per project (see Get).
	/// </summary>
	public class CommentManager
	{
		private const string filePrefix = "Notes_";
		private const string fileExtension = ".xml";

		private static readonly Dictionary<string, CommentManager> managers = new Dictionary<string, CommentManager>();

		private readonly Dictionary<string, CommentThread> threads = new Dictionary<string, CommentThread>();
		private readonly object syncObject = new object();

		private CommentManager(ScrText scrText)
		{
			ScrText = scrText;
			Load();
		}

		/// <summary>Raised when a comment of a thread is added or removed.</summary>
		public event Action<CommentThread> ThreadUpdated;

		public ScrText ScrText { get; }

		public int CommentCount
		{
			get
			{
				lock (syncObject)
					return threads.Values.Sum(t => t.Comments.Count);
			}
		}

		#region Managers of projects
		/// <summary>The manager of the project's notes (made and read on first use).</summary>
		public static CommentManager Get(ScrText scrText)
		{
			lock (managers)
			{
				CommentManager manager;
				if (!managers.TryGetValue(Key(scrText), out manager) || manager.ScrText != scrText)
					managers[Key(scrText)] = manager = new CommentManager(scrText);
				return manager;
			}
		}

		/// <summary>Forgets the manager of the project (e.g. when the project is deleted).</summary>
		public static void RemoveCommentManager(ScrText scrText)
		{
			lock (managers)
				managers.Remove(Key(scrText));
		}

		private static string Key(ScrText scrText)
		{
			return scrText.Directory ?? scrText.Name;
		}

		/// <summary>Names of the notes files of the project.</summary>
		public static List<string> CommentFileNames(ScrText scrText)
		{
			if (scrText.Directory == null || !Directory.Exists(scrText.Directory))
				return new List<string>();
			return scrText.FileManager.ProjectFiles(filePrefix + "*" + fileExtension).Select(Path.GetFileName).ToList();
		}

		/// <summary>Users who have a notes file in the project.</summary>
		public static IEnumerable<string> UsersWithComments(ScrText scrText)
		{
			return CommentFileNames(scrText).Select(UserOfFile).Where(u => u.Length > 0);
		}

		private static string UserOfFile(string fileName)
		{
			return fileName.Substring(filePrefix.Length, fileName.Length - filePrefix.Length - fileExtension.Length);
		}
		#endregion

		#region Reading and writing
		/// <summary>Name of the notes file of the user.</summary>
		public string GetUserFileName(string userName)
		{
			return filePrefix + userName + fileExtension;
		}

		/// <summary>(Re)reads all notes files of the project.</summary>
		public void Load()
		{
			lock (syncObject)
			{
				threads.Clear();
				foreach (string fileName in CommentFileNames(ScrText))
				{
					XDocument doc = XDocument.Parse(ScrText.FileManager.ReadAllText(fileName));
					foreach (XElement elem in doc.Root?.Elements("Comment") ?? Enumerable.Empty<XElement>())
						AddToThread(Comment.FromXml(elem));
				}
			}
		}

		/// <summary>Writes the notes files of all users who have comments.</summary>
		public void Save(bool notify = true)
		{
			foreach (string user in AllComments().Select(c => c.User).Distinct().ToList())
				SaveUser(user, notify);
		}

		/// <summary>Writes the notes file of the user (their comments, oldest first).</summary>
		/// <param name="acceptUserName">true to write the file even for a user with no registration in the project
		/// (e.g. notes copied from another project)</param>
		public void SaveUser(string userName, bool notify = true, bool acceptUserName = false)
		{
			if (string.IsNullOrEmpty(userName))
				throw new ArgumentException("A notes file needs a user name", nameof(userName));
			string fileName = GetUserFileName(userName);
			var list = new XElement("CommentList");
			lock (syncObject)
			{
				foreach (Comment comment in AllComments().Where(c => c.User == userName).OrderBy(c => c))
					list.Add(comment.ToXml());
			}

			using (WriteLock writeLock = WriteLockManager.Default.ObtainLock(WriteScope.ProjectFile(ScrText, fileName),
				"Notes", null, false))
			{
				ScrText.FileManager.WriteAllText(fileName, new XDocument(list).ToString());
				if (notify)
					writeLock?.NotifyChange(); // none when the caller holds a lock over the file (it notifies on release)
			}
		}

		private IEnumerable<Comment> AllComments()
		{
			return threads.Values.SelectMany(t => t.Comments);
		}
		#endregion

		#region Comments and threads
		/// <summary>Adds a comment to its thread (a new thread when none has its id).</summary>
		public void AddComment(Comment comment)
		{
			CommentThread thread;
			lock (syncObject)
				thread = AddToThread(comment);
			ThreadUpdated?.Invoke(thread);
		}

		public void RemoveComment(Comment comment)
		{
			CommentThread thread;
			lock (syncObject)
			{
				if (!threads.TryGetValue(comment.Thread, out thread))
					return;
				thread.Comments.Remove(comment);
				if (thread.Comments.Count == 0)
					threads.Remove(comment.Thread);
			}
			ThreadUpdated?.Invoke(thread);
		}

		/// <summary>Removes the comments the function accepts (threads left without comments go too).</summary>
		public void RemoveComments(Func<Comment, bool> shouldRemove)
		{
			List<CommentThread> changed;
			lock (syncObject)
			{
				changed = threads.Values.Where(t => t.Comments.RemoveAll(c => shouldRemove(c)) > 0).ToList();
				foreach (CommentThread thread in changed.Where(t => t.Comments.Count == 0))
					threads.Remove(thread.Id);
			}
			foreach (CommentThread thread in changed)
				ThreadUpdated?.Invoke(thread);
		}

		/// <summary>Users who wrote comments.</summary>
		public List<string> FindUniqueUsers()
		{
			lock (syncObject)
				return AllComments().Select(c => c.User).Distinct().ToList();
		}

		private CommentThread AddToThread(Comment comment)
		{
			if (string.IsNullOrEmpty(comment.Thread))
				comment.Thread = NewThreadId();
			CommentThread thread;
			if (!threads.TryGetValue(comment.Thread, out thread))
				threads[comment.Thread] = thread = new CommentThread(ScrText, comment.Thread);
			thread.Add(comment);
			return thread;
		}

		private static string NewThreadId()
		{
			return HexId.CreateNew().ToString().Substring(0, 8);
		}

		public CommentThread FindThread(string threadId)
		{
			lock (syncObject)
			{
				CommentThread thread;
				return threadId != null && threads.TryGetValue(threadId, out thread) ? thread : null;
			}
		}

		/// <summary>All threads; only those not resolved (with a comment not deleted) when activeOnly.</summary>
		public List<CommentThread> FindThreads(bool activeOnly = false)
		{
			return FindThreads(t => true, activeOnly).ToList();
		}

		/// <summary>All threads (resolved ones too), deleted ones (no comment left) only when includeClosed; copies of them
		/// when deepClone.</summary>
		public List<CommentThread> FindThreads(bool includeClosed, bool deepClone)
		{
			var found = FindThreads(t => includeClosed || t.ActiveComments.Count > 0);
			return (deepClone ? found.Select(Clone) : found).ToList();
		}

		/// <summary>Threads the function accepts; only those not resolved when activeOnly; notes of the base text
		/// (attached to a biblical term of it) only when includeBaseTextNotes.</summary>
		public IEnumerable<CommentThread> FindThreads(Func<CommentThread, bool> shouldThreadBeIncluded, bool activeOnly = false,
			bool includeBaseTextNotes = false)
		{
			List<CommentThread> all;
			lock (syncObject)
				all = threads.Values.ToList();
			return all.Where(t => t.ActiveComments.Count > 0 || !activeOnly)
				.Where(t => !activeOnly || t.Status != NoteStatus.Resolved)
				.Where(shouldThreadBeIncluded).ToList();
		}

		private CommentThread Clone(CommentThread thread)
		{
			var clone = new CommentThread(ScrText, thread.Id);
			foreach (Comment comment in thread.Comments)
				clone.Add((Comment)comment.Clone());
			return clone;
		}

		/// <summary>A new thread (not yet in the manager) with a first comment by the project's user attached to the
		/// selection.</summary>
		public CommentThread CreateThread(ScrText textScrText, ScriptureSelection selection, Enum<NoteStatus> status,
			CommentTag tagToApply = null, string biblicalTermId = null, bool hideNoteInText = false)
		{
			return CreateThread(textScrText, selection, status, ScrText.User.Name, tagToApply, biblicalTermId, hideNoteInText);
		}

		/// <summary>A new thread (not yet in the manager) by the project's user; extraHeadingInfo is kept with its first
		/// comment for the heading of a note on a biblical term.</summary>
		public CommentThread CreateThread(ScrText textScrText, ScriptureSelection selection, Enum<NoteStatus> status,
			CommentTag tagToApply, TermNoteHeadingInfo extraHeadingInfo, string biblicalTermId, bool hideNoteInText)
		{
			CommentThread thread = CreateThread(textScrText, selection, status, tagToApply, biblicalTermId, hideNoteInText);
			thread.Comments[0].ExtraHeadingInfo = extraHeadingInfo;
			return thread;
		}

		/// <summary>A new note (not yet in the manager) on a biblical term, attached to no verse.</summary>
		public CommentThread CreateBiblicalTermNote(Term term)
		{
			return CreateThread(ScrText, new ScriptureSelection(), NoteStatus.Todo, null, term.Id);
		}

		/// <summary>A new thread (not yet in the manager) with a first comment by the user attached to the selection.</summary>
		public CommentThread CreateThread(ScrText textScrText, ScriptureSelection selection, Enum<NoteStatus> status,
			string user, CommentTag tagToApply = null, string biblicalTermId = null, bool hideNoteInText = false)
		{
			var thread = new CommentThread(ScrText, NewThreadId());
			Comment comment = thread.AddNewComment(user);
			comment.VerseRef = selection.VerseRef;
			comment.SelectedText = selection.SelectedText;
			comment.StartPosition = selection.StartPosition;
			comment.ContextBefore = selection.ContextBefore;
			comment.ContextAfter = selection.ContextAfter;
			comment.Status = status;
			comment.BiblicalTermId = biblicalTermId;
			comment.HideInTextWindow = hideNoteInText;
			if (tagToApply != null)
				comment.TagsAdded = new[] { tagToApply.Id.ToString() };
			thread.Add(comment);
			return thread;
		}
		#endregion
	}
}

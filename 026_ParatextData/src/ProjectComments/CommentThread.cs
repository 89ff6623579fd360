using System;
using System.Collections.Generic;
using System.Linq;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Data.ProjectComments
{
	/// <summary>
	/// A note: the comments of all users that share one thread id, oldest first. Its status, assignment and tags are
	/// those the comments set, the last one that sets each winning.
	/// </summary>
	public partial class CommentThread
	{
		/// <summary>Name shown for "whoever reviews the note" in the lists of users a note can be assigned to.</summary>
		public static readonly string ReviewedUser = NetLoc.Localizer.Str("Reviewed");

		/// <summary>Assigned user that stands for the whole team.</summary>
		public const string TeamUser = "Team";

		private readonly List<Comment> comments = new List<Comment>();

		public CommentThread(ScrText scrText, string id)
		{
			ScrText = scrText;
			Id = id;
		}

		public ScrText ScrText { get; }
		public string Id { get; }

		/// <summary>All comments, oldest first (deleted ones included).</summary>
		public List<Comment> Comments => comments;

		/// <summary>Comments not deleted.</summary>
		public List<Comment> ActiveComments => comments.Where(c => !c.Deleted).ToList();

		public Comment LastComment => comments.LastOrDefault();

		/// <summary>When the newest comment was written.</summary>
		public DateTimeOffset ModifiedDate => LastComment?.DateTime ?? DateTimeOffset.MinValue;

		/// <summary>Name of the project the thread is in.</summary>
		public string ScrTextName => ScrText.Name;

		public Enum<NoteStatus> Status
		{
			get
			{
				var setter = ActiveComments.LastOrDefault(c => c.Status != NoteStatus.Unspecified);
				return setter?.Status ?? NoteStatus.Todo;
			}
		}

		public Enum<NoteType> Type => comments.FirstOrDefault()?.Type ?? NoteType.Normal;

		/// <summary>User the note is assigned to; "" when no comment assigns it.</summary>
		public string AssignedUser => ActiveComments.LastOrDefault(c => c.AssignedUser != null)?.AssignedUser ?? "";

		public string ReplyToUser => ActiveComments.LastOrDefault()?.ReplyToUser;

		/// <summary>"accepted", "shared" ... as the last comment that sets it says; null for a note never shared.</summary>
		public string SharedStatus => ActiveComments.LastOrDefault(c => !string.IsNullOrEmpty(c.Shared))?.Shared;

		/// <summary>Ids of the tags the comments leave on the thread, in the order they were added.</summary>
		public IEnumerable<int> TagIds
		{
			get
			{
				var ids = new List<int>();
				foreach (Comment comment in ActiveComments)
				{
					foreach (int id in comment.TagsRemovedIds)
						ids.Remove(id);
					foreach (int id in comment.TagsAddedIds.Where(id => !ids.Contains(id)))
						ids.Add(id);
				}
				return ids;
			}
		}

		public VerseRef VerseRef => comments.Count > 0 ? comments[0].VerseRef : new VerseRef();

		/// <summary>Where the note is attached in the text (as its first comment says).</summary>
		public ScriptureSelection ScriptureSelection
		{
			get
			{
				Comment first = comments.FirstOrDefault();
				if (first == null)
					return new ScriptureSelection();
				return new ScriptureSelection(first.VerseRef, first.SelectedText, first.StartPosition, first.ContextBefore,
					first.ContextAfter);
			}
		}

		public string BiblicalTermId => comments.FirstOrDefault(c => !string.IsNullOrEmpty(c.BiblicalTermId))?.BiblicalTermId;

		/// <summary>True for a note on a biblical term (as the terms window, its notes filter and project health take it).</summary>
		public bool IsBTNote => IsBiblicalTermNote;

		/// <summary>True for notes about the spelling of a word (made from the word list).</summary>
		public bool IsSpellingNote => TagIds.Contains(CommentTag.SpellingTagId);

		public bool IsBiblicalTermNote => BiblicalTermId != null;

		public bool IsConflict => Type == NoteType.Conflict;

		/// <summary>Unread when a comment newer than the reader's own last one was written by someone else.</summary>
		public TagReadStatus GetReadStatus(string reader)
		{
			Comment last = ActiveComments.LastOrDefault();
			return last == null || last.User == reader ? TagReadStatus.Read : TagReadStatus.Unread;
		}

		/// <summary>True for a note of a global anthropology notes project.</summary>
		public bool IsGlobalAnthroNote => ScrText.Settings.TranslationInfo.Type == ProjectType.GlobalAnthropologyNotes;

		/// <summary>The places the comments of the note are attached to, one per verse, the first comment's first
		/// (deleted comments only with includeDeleted).</summary>
		public IEnumerable<ScriptureSelection> AllReferencedScriptureSelections(bool includeDeleted)
		{
			return (includeDeleted ? comments : ActiveComments)
				.Select(c => new ScriptureSelection(c.VerseRef, c.SelectedText, c.StartPosition, c.ContextBefore, c.ContextAfter))
				.GroupBy(s => s.VerseRef.BBBCCCVVV).Select(g => g.First());
		}

		/// <summary>Verses the note refers to: the verse it is attached to.</summary>
		public IEnumerable<VerseRef> AllReferencedVerses()
		{
			if (comments.Count > 0)
				yield return VerseRef;
		}

		/// <summary>A new comment continuing the thread (not yet added to it: add it through the comment manager).</summary>
		public Comment AddNewComment(string user)
		{
			Comment first = comments.FirstOrDefault();
			var comment = new Comment(user)
			{
				Thread = Id,
				VerseRefStr = first?.VerseRefStr,
				SelectedText = first?.SelectedText,
				StartPosition = first?.StartPosition ?? 0,
				ContextBefore = first?.ContextBefore,
				ContextAfter = first?.ContextAfter
			};
			return comment;
		}

		/// <summary>Users a note or task of the project can be assigned to: its users who may change its text (its user
		/// when it lists none), and the team when asked for.</summary>
		public static IEnumerable<string> GetAssignToUsers(ScrText scrText, bool includeTeam = false)
		{
			var users = !scrText.Permissions.HasPermissionsDefined ? new List<string> { scrText.User.Name } :
				scrText.Permissions.Users.Where(u => u.Role <= Users.UserRoles.Consultant).Select(u => u.UserName).ToList();
			if (includeTeam)
				users.Insert(0, TeamUser);
			return users;
		}

		internal void Add(Comment comment)
		{
			int index = comments.FindLastIndex(c => c.CompareTo(comment) <= 0);
			comments.Insert(index + 1, comment);
		}

		public override string ToString()
		{
			return Id + " " + VerseRef;
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectSettingsAccess;
using PtxUtils;

namespace Paratext.Base.ProjectComments
{
	/// <summary>
	/// Class that holds the current state of a comment thread in the editor.
	/// </summary>
	/// <remarks>
	/// This state is the text body of the comment
	/// and reference that the comment is on.
	/// </remarks>
	public sealed class ThreadEditState
	{
		private string contentsHtml;

		public ThreadEditState()
		{
			// Unspecified marks that the user has chosen no status yet; ContentsHtml relies on it.
			Status = NoteStatus.Unspecified;
			SharedStatus = null;
			MultiTextNames = new List<ScrText>();
		}

		public ThreadEditState(string contents, string assignedUser) : this()
		{
			this.ContentsHtml = contents;
			this.AssignedUser = assignedUser;
		}

		public ThreadEditState(ProjectSettings settings, CommentThread thread, Comment comment) : this()
		{
			SharedStatus = comment.Shared;
			this.ContentsHtml = CommentHtmlBuilderUI.ConvertContentToHtml(comment.Contents, null, thread, 
				comment, settings, false, false, true, true);
			this.AssignedUser = comment.AssignedUser;
			this.TagsAdded = comment.TagsAddedIds.ToArray();
			this.TagsRemoved = comment.TagsRemovedIds.ToArray();
			this.LanguageName = comment.Language;
			Status = comment.Status;
		}

		public ScriptureSelection NewSelectedText { get; set; }
		public List<ScrText> MultiTextNames { get; set; }  // The texts being multi-selected
		public string LanguageName { get; set; }
		public string SharedStatus { get; set; }
		public Enum<NoteStatus> Status { get; set; }

		public string ContentsHtml
		{
			get => contentsHtml;
			set
			{
				contentsHtml = value;
				// Any time a user enters something in the comment, we want it to be set to To-Do status unless
				// some other status has been set by the user.
				if (!EmptyContents() && Status == NoteStatus.Unspecified)
					Status = NoteStatus.Todo;
			}
		}
		public string AssignedUser { get; set; }
		public int[] TagsRemoved { get; set; }
		public int[] TagsAdded { get; set; }
		public bool ThreadIsNew { get; set; }
		public bool ThreadChangedToRead { get; set; }
		/// <summary>
		/// When true we want to keep on editing the text when we re-enter.
		/// </summary>
		public bool IsEditingLastComment { get; set; }
		public string ConflictResolution { get; set; }

		/// <summary>
		/// True only when nothing at all has been entered or changed; any single setting makes the
		/// state non-blank.
		/// </summary>
		public bool IsBlank => !ThreadIsNew &&
									Status == NoteStatus.Unspecified &&
									AssignedUser == null &&
									SharedStatus == null &&
									NewSelectedText == null &&
									(TagsRemoved == null || TagsRemoved.Length == 0) &&
									(TagsAdded == null || TagsAdded.Length == 0) &&
									ConflictResolution == null &&
									EmptyContents();

		public ThreadEditState Clone()
		{
			// Lists and arrays are shared with the original, not copied. Setting ContentsHtml
			// after Status keeps the copied status. NewSelectedText and ConflictResolution are not
			// copied.
			return new ThreadEditState
			{
				SharedStatus = SharedStatus,
				MultiTextNames = MultiTextNames,
				LanguageName = LanguageName,
				Status = Status,
				ContentsHtml = ContentsHtml,
				AssignedUser = AssignedUser,
				TagsRemoved = TagsRemoved,
				TagsAdded = TagsAdded,
				ThreadIsNew = ThreadIsNew,
				ThreadChangedToRead = ThreadChangedToRead,
				IsEditingLastComment = IsEditingLastComment,
			};
		}

		private bool EmptyContents()
		{
			// The editor may leave a zero-width no-break space, which counts as empty here.
			return (ContentsHtml == null || ContentsHtml.Trim().Trim('\uFEFF') == "");
		}
	}
}

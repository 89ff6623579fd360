using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Paratext.Data.Repository
{
	/// <summary>What a revision of a project changed: its changed files by kind, and (read when asked for) the chapters
	/// and verses it changed in each book.</summary>
	public class RevisionChangeInfo
	{
		private readonly IEnumerable<HgRevision> history;
		private Dictionary<ProjectFileType, List<FileChange>> filesChanged;
		private readonly Dictionary<int, BookChanges> bookChanges = new Dictionary<int, BookChanges>();

		/// <param name="history">the revisions of the project, searched for later undoing of this revision's changes</param>
		public RevisionChangeInfo(VersionedText versionedText, HgRevision revision, IEnumerable<HgRevision> history = null)
		{
			VersionedText = versionedText;
			Revision = revision;
			this.history = history ?? Enumerable.Empty<HgRevision>();
		}

		public VersionedText VersionedText { get; }
		public HgRevision Revision { get; }

		/// <summary>The files the revision changed, by kind of file.</summary>
		public Dictionary<ProjectFileType, List<FileChange>> FilesChanged
		{
			get
			{
				if (filesChanged == null)
				{
					// A change was undone when a later revision put the file back as it was before this revision
					// (VersionedText.UndoChange names the parent revision by its local number).
					string parent = Revision.ParentRevNumbers.Count > 0 ? Revision.ParentRevNumbers[0].ToString() : "null";
					var undone = new HashSet<string>(history.SelectMany(r => r.Summary.RevertedFiles)
						.Where(f => f.RevisionId == parent).Select(f => f.FileName));
					filesChanged = Revision.AffectedFileNames
						.Select(f => ProjectFileClassifier.Get(f, VersionedText.ScrText, false))
						.Where(f => f.IsProjectFile)
						.GroupBy(f => f.FileType)
						.ToDictionary(g => g.Key, g => g.Select(f => new FileChange(f, undone.Contains(f.FilePath))).ToList());
				}
				return filesChanged;
			}
		}

		public bool HasChange(ProjectFileType fileType)
		{
			return FilesChanged.ContainsKey(fileType);
		}

		/// <summary>The changes to the book as far as they are read (null when the revision did not change the book).
		/// </summary>
		public BookChanges GetCachedChangesForBook(int bookNum)
		{
			lock (bookChanges)
			{
				BookChanges changes;
				if (!bookChanges.TryGetValue(bookNum, out changes))
				{
					FileChange file = BookFiles.FirstOrDefault(f => f.File.BookNum == bookNum);
					if (file == null)
						return null;
					bookChanges[bookNum] = changes = new BookChanges(bookNum, file.File.FilePath);
				}
				return changes;
			}
		}

		/// <summary>Makes ready the changes of every changed book, to be read one by one by GetChangesForBook.</summary>
		public void PrepareForLoadingAll()
		{
			foreach (FileChange file in BookFiles.ToList())
				GetCachedChangesForBook(file.File.BookNum);
		}

		/// <summary>The changes to the book, read from the history (null when the revision did not change the book).
		/// </summary>
		public BookChanges GetChangesForBook(int bookNum)
		{
			BookChanges changes = GetCachedChangesForBook(bookNum);
			if (changes != null && !changes.Loaded)
			{
				string parent = Revision.ParentRevNumbers.Count > 0 && Revision.ParentRevNumbers[0] >= 0
					? Revision.ParentRevNumbers[0].ToString() : null;
				byte[] oldData = parent == null ? null : Hg.Default.GetFileRevision(VersionedText.Repository, parent, changes.FilePath);
				byte[] newData = Hg.Default.GetFileRevision(VersionedText.Repository, Revision.Id, changes.FilePath);
				changes.Load(oldData, newData);
			}
			return changes;
		}

		private IEnumerable<FileChange> BookFiles
		{
			get
			{
				List<FileChange> books;
				return FilesChanged.TryGetValue(ProjectFileType.Book, out books) ? books : Enumerable.Empty<FileChange>();
			}
		}

		/// <summary>A commit comment made safe for HTML, keeping its vern elements (text in the project's
		/// language).</summary>
		public static string EscapeVernacularText(string comment)
		{
			return WebUtility.HtmlEncode(comment ?? "").Replace("&lt;vern&gt;", "<vern>").Replace("&lt;/vern&gt;", "</vern>");
		}
	}
}

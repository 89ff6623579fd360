using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Paratext.Data.Repository
{
	/// <summary>A revision (changeset) of a project repository.</summary>
	public class HgRevision
	{
		private readonly string repository;
		private readonly string user;
		private DateTimeOffset commitTimeStamp;
		private string commitTimeStampString;
		private List<string> affectedFileNames;
		private RevisionSummary summary;

		/// <summary>A revision made up by the caller (e.g. one standing for several revisions): its fields are set one
		/// by one, its files through Filenames.</summary>
		public HgRevision()
		{
			ParentRevNumbers = new List<int>();
		}

		public HgRevision(string repository, int localRevisionNumber, string id, string user, DateTimeOffset commitTimeStamp,
			List<int> parentRevNumbers, string branch, string description)
		{
			this.repository = repository;
			LocalRevisionNumber = localRevisionNumber;
			Id = id;
			this.user = user;
			this.commitTimeStamp = commitTimeStamp;
			commitTimeStampString = commitTimeStamp.ToString("g", CultureInfo.CurrentCulture);
			ParentRevNumbers = parentRevNumbers;
			Branch = branch;
			Description = description;
			UserEscaped = WebUtility.HtmlEncode(user ?? "");
		}

		/// <summary>Short changeset id.</summary>
		public string Id { get; set; }
		/// <summary>Number of the revision in this copy of the repository.</summary>
		public int LocalRevisionNumber { get; }
		/// <summary>The user (for a made-up revision: the one its UserEscaped names).</summary>
		public string User => user ?? WebUtility.HtmlDecode(UserEscaped ?? "");
		/// <summary>User name made safe for HTML.</summary>
		public string UserEscaped { get; set; }
		public DateTimeOffset CommitTimeStamp => commitTimeStamp;

		/// <summary>The commit time as shown to the user; setting it (on a made-up revision) sets CommitTimeStamp.</summary>
		public string CommitTimeStampString
		{
			get { return commitTimeStampString; }
			set
			{
				commitTimeStampString = value;
				DateTimeOffset.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out commitTimeStamp);
			}
		}
		public List<int> ParentRevNumbers { get; }
		public string Branch { get; }
		public string Description { get; set; }

		/// <summary>Names of the files the revision changed, joined by "|" (may be set for an aggregate of revisions).</summary>
		public string Filenames
		{
			get { return filenames ?? (filenames = string.Join("|", AffectedFileNames)); }
			set
			{
				filenames = value;
				affectedFileNames = (value ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
			}
		}

		private string filenames;

		/// <summary>What the commit message records (comment, restored files, merge messages).</summary>
		public RevisionSummary Summary => summary ?? (summary = RevisionSummary.Parse(Description));

		/// <summary>Files the revision changed, added or removed.</summary>
		public List<string> AffectedFileNames
		{
			get
			{
				if (affectedFileNames == null)
				{
					string files = Hg.Default.RunCommand(repository, "log -r " + Id + " --template \"{join(files, '\\n')}\"").StdOut;
					affectedFileNames = files.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).ToList();
				}
				return affectedFileNames;
			}
		}

		public override string ToString()
		{
			return LocalRevisionNumber + ":" + Id + " " + User;
		}
	}

	/// <summary>A file a commit put back as it was at an earlier revision.</summary>
	public class RevertedFile
	{
		public RevertedFile(string fileName, string revisionId)
		{
			FileName = fileName;
			RevisionId = revisionId;
		}

		public string FileName { get; }
		public string RevisionId { get; set; }
	}

	/// <summary>
	/// What a commit message records. Messages written by this program are a Summary element (Comment,
	/// ApplicationVersion, Reverted and MergeMessage elements); any other message is a plain comment.
	/// </summary>
	public class RevisionSummary
	{
		public string Comment { get; set; } = "";
		public string ApplicationVersion { get; set; } = "";
		/// <summary>What the revision is marked with (e.g. the revision of an upload); null for none.</summary>
		public string Tag { get; set; }
		public List<RevertedFile> RevertedFiles { get; } = new List<RevertedFile>();
		public List<MergeMessage> MergeMessages { get; } = new List<MergeMessage>();

		public static RevisionSummary Parse(string description)
		{
			var summary = new RevisionSummary();
			description = description ?? "";
			if (description.StartsWith("<Summary", StringComparison.Ordinal))
			{
				try
				{
					XElement root = XElement.Parse(description);
					summary.Comment = (string)root.Element("Comment") ?? "";
					summary.ApplicationVersion = (string)root.Attribute("Version") ?? "";
					summary.Tag = (string)root.Attribute("Tag");
					foreach (XElement reverted in root.Elements("Reverted"))
						summary.RevertedFiles.Add(new RevertedFile((string)reverted.Attribute("File"), (string)reverted.Attribute("Revision")));
					foreach (XElement message in root.Elements("MergeMessage"))
						summary.MergeMessages.Add(MergeMessage.FromXml(message));
					return summary;
				}
				catch (System.Xml.XmlException)
				{
				}
			}
			summary.Comment = description;
			return summary;
		}

		/// <summary>The summary as a commit message (see Parse).</summary>
		public string ToXmlString()
		{
			return new XElement("Summary", new XAttribute("Version", ApplicationVersion ?? ""), Tag == null ? null : new XAttribute("Tag", Tag),
				new XElement("Comment", Comment ?? ""),
				RevertedFiles.Select(f => new XElement("Reverted", new XAttribute("File", f.FileName), new XAttribute("Revision", f.RevisionId))),
				MergeMessages.Select(m => m.ToXml())).ToString();
		}
	}

	/// <summary>Something a merge of a project file reports (e.g. a conflict it settled in favour of one side).</summary>
	public class MergeMessage
	{
		public MergeMessage(string fileName, string message)
		{
			FileName = fileName;
			Message = message;
		}

		public string FileName { get; }
		public string Message { get; }

		/// <summary>The message as its element in a commit message (the kind of message in Kind).</summary>
		internal virtual XElement ToXml()
		{
			return new XElement("MergeMessage", new XAttribute("File", FileName ?? ""), Message);
		}

		internal static MergeMessage FromXml(XElement message)
		{
			string file = (string)message.Attribute("File");
			switch ((string)message.Attribute("Kind"))
			{
				case BookFileMergeMessage.Kind:
					return new BookFileMergeMessage(file, message.Value, (int?)message.Attribute("ConflictCount") ?? 1);
				case StudyBibleAdditionsMergeMessage.Kind:
					return new StudyBibleAdditionsMergeMessage(file, message.Value);
				default:
					return new MergeMessage(file, message.Value);
			}
		}

		/// <summary>The message of a merge of the file (a book's or the study Bible additions' own kind).</summary>
		public static MergeMessage Create(ProjectFileClassifier file, string message)
		{
			if (file.FileType == ProjectFileType.Book)
				return new BookFileMergeMessage(file.FilePath, message, 1);
			if (file.FilePath == "StudyBibleAdditions.xml" || file.FilePath.StartsWith("Additions/", StringComparison.Ordinal))
				return new StudyBibleAdditionsMergeMessage(file.FilePath, message);
			return new MergeMessage(file.FilePath, message);
		}

		public override string ToString()
		{
			return FileName + ": " + Message;
		}
	}

	/// <summary>A merge message about conflicts in a book: how many conflicts the merge settled.</summary>
	public class BookFileMergeMessage : MergeMessage
	{
		internal const string Kind = "Book";

		public BookFileMergeMessage(string fileName, string message, int conflictCount) : base(fileName, message)
		{
			ConflictCount = conflictCount;
		}

		public int ConflictCount { get; }

		internal override XElement ToXml()
		{
			XElement xml = base.ToXml();
			xml.Add(new XAttribute("Kind", Kind), new XAttribute("ConflictCount", ConflictCount));
			return xml;
		}
	}

	/// <summary>A merge message about a conflict in the study Bible additions.</summary>
	public class StudyBibleAdditionsMergeMessage : MergeMessage
	{
		internal const string Kind = "StudyBibleAdditions";

		public StudyBibleAdditionsMergeMessage(string fileName, string message) : base(fileName, message)
		{
		}

		internal override XElement ToXml()
		{
			XElement xml = base.ToXml();
			xml.Add(new XAttribute("Kind", Kind));
			return xml;
		}
	}
}

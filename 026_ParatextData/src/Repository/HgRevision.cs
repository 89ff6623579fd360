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
		private List<string> affectedFileNames;
		private RevisionSummary summary;

		public HgRevision(string repository, int localRevisionNumber, string id, string user, DateTimeOffset commitTimeStamp,
			List<int> parentRevNumbers, string branch, string description)
		{
			this.repository = repository;
			LocalRevisionNumber = localRevisionNumber;
			Id = id;
			User = user;
			CommitTimeStamp = commitTimeStamp;
			CommitTimeStampString = commitTimeStamp.ToString("g", CultureInfo.CurrentCulture);
			ParentRevNumbers = parentRevNumbers;
			Branch = branch;
			Description = description;
			UserEscaped = WebUtility.HtmlEncode(user ?? "");
		}

		/// <summary>Short changeset id.</summary>
		public string Id { get; set; }
		/// <summary>Number of the revision in this copy of the repository.</summary>
		public int LocalRevisionNumber { get; }
		public string User { get; }
		/// <summary>User name made safe for HTML.</summary>
		public string UserEscaped { get; set; }
		public DateTimeOffset CommitTimeStamp { get; }
		public string CommitTimeStampString { get; set; }
		public List<int> ParentRevNumbers { get; }
		public string Branch { get; }
		public string Description { get; }

		/// <summary>Names of the files the revision changed, joined by "|" (may be set for an aggregate of revisions).</summary>
		public string Filenames
		{
			get { return filenames ?? (filenames = string.Join("|", AffectedFileNames)); }
			set { filenames = value; }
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
						summary.MergeMessages.Add(new MergeMessage((string)message.Attribute("File"), message.Value));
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
				MergeMessages.Select(m => new XElement("MergeMessage", new XAttribute("File", m.FileName ?? ""), m.Message))).ToString();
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

		public override string ToString()
		{
			return FileName + ": " + Message;
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Paratext.Data.Repository
{
	/// <summary>What a revision of a project changed: its changed files by kind.</summary>
	public class RevisionChangeInfo
	{
		private Dictionary<ProjectFileType, List<string>> filesChanged;

		public RevisionChangeInfo(VersionedText versionedText, HgRevision revision)
		{
			VersionedText = versionedText;
			Revision = revision;
		}

		public VersionedText VersionedText { get; }
		public HgRevision Revision { get; }

		/// <summary>The files the revision changed, by kind of file.</summary>
		public Dictionary<ProjectFileType, List<string>> FilesChanged
		{
			get
			{
				if (filesChanged == null)
				{
					filesChanged = Revision.AffectedFileNames
						.Select(f => ProjectFileClassifier.Get(f, VersionedText.ScrText, false))
						.Where(f => f.IsProjectFile)
						.GroupBy(f => f.FileType)
						.ToDictionary(g => g.Key, g => g.Select(f => f.FilePath).ToList());
				}
				return filesChanged;
			}
		}

		public bool HasChange(ProjectFileType fileType)
		{
			return FilesChanged.ContainsKey(fileType);
		}

		/// <summary>A commit comment made safe for HTML, keeping its vern elements (text in the project's
		/// language).</summary>
		public static string EscapeVernacularText(string comment)
		{
			return WebUtility.HtmlEncode(comment ?? "").Replace("&lt;vern&gt;", "<vern>").Replace("&lt;/vern&gt;", "</vern>");
		}
	}
}

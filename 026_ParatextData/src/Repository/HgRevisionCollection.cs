using System.Collections.Generic;
using System.Linq;

namespace Paratext.Data.Repository
{
	/// <summary>The revisions of a project's repository, newest first.</summary>
	public class HgRevisionCollection : List<HgRevision>
	{
		private static readonly Dictionary<string, HgRevisionCollection> collections = new Dictionary<string, HgRevisionCollection>();

		private readonly Dictionary<string, RevisionChangeInfo> summaries = new Dictionary<string, RevisionChangeInfo>();

		/// <summary>All the revisions of the project (also for a collection of some of them)</summary>
		private readonly List<HgRevision> history;

		private HgRevisionCollection(VersionedText versionedText, IEnumerable<HgRevision> revisions, List<HgRevision> history = null)
			: base(revisions)
		{
			VersionedText = versionedText;
			this.history = history ?? this;
		}

		public VersionedText VersionedText { get; }

		/// <summary>The revisions of the project (none for a project without a repository); read again when refresh
		/// or when the repository has changed.</summary>
		public static HgRevisionCollection Get(ScrText scrText, bool refresh = false)
		{
			if (!VersioningManager.IsTextVersioned(scrText))
				return new HgRevisionCollection(null, new HgRevision[0]);
			VersionedText versionedText = VersioningManager.Get(scrText);
			string tip = Hg.Default.GetTipId(versionedText.Repository);
			lock (collections)
			{
				HgRevisionCollection collection;
				if (refresh || !collections.TryGetValue(versionedText.Repository, out collection) ||
					collection.FirstOrDefault()?.Id != tip)
				{
					var revisions = Hg.Default.GetLog(versionedText.Repository);
					revisions.Reverse();
					collections[versionedText.Repository] = collection = new HgRevisionCollection(versionedText, revisions);
				}
				return collection;
			}
		}

		/// <summary>The revision with the id (null when the repository has none).</summary>
		public HgRevision this[string id] => this.FirstOrDefault(r => r.Id == id);

		/// <summary>The revisions the function accepts (in the same order).</summary>
		public HgRevisionCollection FilterRevisions(System.Func<HgRevision, bool> include)
		{
			return new HgRevisionCollection(VersionedText, this.Where(include), history);
		}

		/// <summary>The revisions the filters of the adapter accept (in the same order).</summary>
		public HgRevisionCollection FilterRevisions(Filters.RevisionsFilterSelectionAdapterBase adapter)
		{
			return FilterRevisions(rev => adapter.AcceptRevision(GetSummaryFor(rev)));
		}

		/// <summary>What the revision changed (worked out once per revision).</summary>
		public RevisionChangeInfo GetSummaryFor(HgRevision revision)
		{
			lock (summaries)
			{
				RevisionChangeInfo info;
				if (!summaries.TryGetValue(revision.Id, out info))
					summaries[revision.Id] = info = new RevisionChangeInfo(VersionedText, revision, history);
				return info;
			}
		}

		/// <summary>The revision of the local number (null when there is none); read from the repository when it is not in
		/// the collection and searchRepository.</summary>
		public HgRevision GetRevisionByLocalId(int localRevisionNumber, bool searchRepository)
		{
			HgRevision revision = this.FirstOrDefault(r => r.LocalRevisionNumber == localRevisionNumber);
			if (revision == null && searchRepository && VersionedText != null)
				revision = Hg.Default.GetRevision(VersionedText.Repository, localRevisionNumber.ToString());
			return revision;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data.Repository;
using SIL.Scripture;

namespace Paratext.Data.Filters
{
	/// <summary>
	/// The filters of the versions (revisions) in a project's history: a text searched for in the comment and user
	/// of a version, and where (books or verses) the version changed the project. The window's subclass gives the
	/// dialog defining a filter.
	/// </summary>
	public abstract class RevisionsFilterSelectionAdapterBase : FilterSelectionAdapter<RevisionChangeInfo>
	{
		public const string textFilterKey = "TextFilter";

		/// <summary>All the versions of the project (for counting what a filter matches)</summary>
		protected HgRevisionCollection allRevisions;

		protected RevisionsFilterSelectionAdapterBase(ScrText scrText)
			: base(scrText)
		{
		}

		public HgRevisionCollection AllRevisions
		{
			set { allRevisions = value; }
		}

		/// <summary>The text searched for (empty for none); setting it changes the filter</summary>
		public string FilterText
		{
			get { return CompoundFilter.GetFilterComponent<RevisionTextFilter>()?.SearchText ?? ""; }
			set { UpdateFilter(string.IsNullOrEmpty(value) ? null : new RevisionTextFilter(value)); }
		}

		/// <summary>Brings the filters up to date before the versions are filtered</summary>
		public void Initialize()
		{
			InitializeFilters();
		}

		/// <summary>True when the version is accepted. With the location filter for all books, versions changing no
		/// book are accepted too.</summary>
		public bool AcceptRevision(RevisionChangeInfo info)
		{
			return CurrentCompoundFilter.Accept(info) &&
				(CurrentLocationFilter is AllBooksFilter<RevisionChangeInfo> || CurrentLocationFilter.Accept(info));
		}

		protected override string CompoundFilterAdapterKey => "Revisions";

		public override string CompoundFiltersTooltip => Localizer.Str("RevisionsFilterSelectionAdapter_1", "Versions Filter");

		public override string AllItemsDescription => Localizer.Str("RevisionsFilterSelectionAdapter_2", "All versions");

		public override LocationFilterHelpText HelpText => new LocationFilterHelpText();

		/// <summary>The books the version changed; for a verse range filter the verses, read from the history.</summary>
		protected override IEnumerable<VerseRef> GetRefForItem(RevisionChangeInfo item)
		{
			ScrVers versification = scrTexts[0].Settings.Versification;
			bool needVerses = CurrentLocationFilter is VerseRangeFilter<RevisionChangeInfo>;
			foreach (int bookNum in item.VersionedText.GetChangedBooks(item.Revision))
			{
				if (!needVerses)
					yield return new VerseRef(bookNum, 1, 1, versification);
				else
				{
					foreach (int bbbcccvvv in item.GetChangesForBook(bookNum)?.ChangedVerses ?? Enumerable.Empty<int>())
						yield return new VerseRef(bbbcccvvv, versification);
				}
			}
		}

		protected override HexId GetScrTextIdForItem(RevisionChangeInfo item)
		{
			return item.VersionedText.ScrText.Guid;
		}

		public override CompoundFilter<RevisionChangeInfo> ConvertToFilter(CustomCompoundFilter filter)
		{
			var components = filter.Settings.Where(s => s.Name == textFilterKey && !string.IsNullOrEmpty(s.Value))
				.Select(s => (FilterComponent<RevisionChangeInfo>)new RevisionTextFilter(s.Value));
			return new CompoundFilter<RevisionChangeInfo>(false, null, filter.Description, components);
		}

		public override CustomCompoundFilter ConvertFromFilter(CompoundFilter<RevisionChangeInfo> filter)
		{
			var customFilter = new CustomCompoundFilter { Description = filter.CustomDescription, IsFactoryFilter = filter.IsFactoryFilter };
			RevisionTextFilter textFilter = filter.GetFilterComponent<RevisionTextFilter>();
			if (textFilter != null)
				customFilter.Settings.Add(new FilterSetting(textFilterKey, textFilter.SearchText));
			return customFilter;
		}

		protected override IEnumerable<CompoundFilter<RevisionChangeInfo>> GetFactoryFilters()
		{
			yield return new CompoundFilter<RevisionChangeInfo>(true, null, "");
		}
	}

	/// <summary>Accepts the versions whose comment or user contains the text (in any case)</summary>
	public class RevisionTextFilter : FilterComponent<RevisionChangeInfo>
	{
		public RevisionTextFilter(string searchText)
		{
			SearchText = searchText;
		}

		public string SearchText { get; }

		public override FilterComponent<RevisionChangeInfo> Clone() => new RevisionTextFilter(SearchText);

		public override int Priority => 0;

		public override bool Accept(RevisionChangeInfo item)
		{
			return Contains(item.Revision.Summary.Comment) || Contains(item.Revision.User);
		}

		private bool Contains(string text)
		{
			return text != null && text.IndexOf(SearchText, StringComparison.CurrentCultureIgnoreCase) >= 0;
		}

		public override string Description => string.Format(Localizer.Str("RevisionsFilterSelectionAdapter_3", "Containing \"{0}\""), SearchText);

		protected override bool Equals(FilterComponent<RevisionChangeInfo> other)
		{
			return ((RevisionTextFilter)other).SearchText == SearchText;
		}
	}
}

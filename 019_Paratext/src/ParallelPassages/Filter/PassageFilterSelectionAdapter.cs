/*
 * Adapts the generic filter selection to parallel passages. The compound filters are only the
 * built-in ones, each wrapping a PassageStateFilter that asks the project's
 * ParallelPassageStatuses for verse states. The location filter places each passage at its
 * reference. Saved filters round-trip through CustomCompoundFilter, which stores the
 * PassageFilterType name as its description, so ConvertFromFilter and ConvertToFilter must agree
 * on that text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.ParallelPassages;
using Paratext.Data.ProjectProgress;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.ParallelPassages.Filter
{
	/// <summary>
	/// The filters of the parallel passages window: passages by their approval state in the project (the factory
	/// filters, one per PassageFilterType) and by where their head verse is.
	/// </summary>
	public class PassageFilterSelectionAdapter : FilterSelectionAdapter<SLTParallelPassage>
	{
		private readonly ScrText scrText;

		public PassageFilterSelectionAdapter(ScrText scrText)
			: base(scrText)
		{
			this.scrText = scrText;
		}

		/// <summary>Sets the factory filter of the type</summary>
		public PassageFilterType FactoryFilterType
		{
			// Replaces the whole compound filter, so any other component it held is dropped.
			set { CompoundFilter = GetFactoryFilter(value); }
		}

		/// <summary>Brings the filters up to date before the passages are filtered</summary>
		public void Initialize()
		{
			InitializeFilters();
		}

		/// <summary>The filters as the status bar tells them</summary>
		public string GetStatusBarDescription()
		{
			return GetFilterDescription(false, CurrentCompoundFilter, null) + ", " + CurrentLocationFilter.Description;
		}

		protected override string CompoundFilterAdapterKey => "ParallelPassages";

		public override bool AllowCustomCompoundFilters => false;

		public override bool AllowPriorityFilters => true;

		public override string CompoundFiltersTooltip => Localizer.Str("Filter parallel passages by status");

		public override string AllItemsDescription => Localizer.Str("All passages");

		public override LocationFilterHelpText HelpText => new LocationFilterHelpText
		{
			BookHelpText = Localizer.Str("Choose the books whose parallel passages should be shown."),
			RangeHelpText = Localizer.Str("Choose the verses whose parallel passages should be shown.")
		};

		/// <summary>A passage is where its head verse is (each verse of a set heads a passage of its own)</summary>
		protected override IEnumerable<VerseRef> GetRefForItem(SLTParallelPassage item)
		{
			yield return item.Reference;
		}

		protected override HexId GetScrTextIdForItem(SLTParallelPassage item)
		{
			// Every passage is counted as belonging to the project this adapter was built for.
			return scrText.Guid;
		}

		public override CompoundFilter<SLTParallelPassage> ConvertToFilter(CustomCompoundFilter filter)
		{
			PassageFilterType type;
			// Only factory filters whose description parses as a PassageFilterType are restored. A
			// custom filter or an unparsable name falls back to the All filter.
			return GetFactoryFilter(filter.IsFactoryFilter && Enum.TryParse(filter.Description, out type) ? type : PassageFilterType.All);
		}

		public override CustomCompoundFilter ConvertFromFilter(CompoundFilter<SLTParallelPassage> filter)
		{
			var stateFilter = filter.GetFilterComponent<PassageStateFilter>();
			// A filter with no PassageStateFilter component is saved as All. The enum name written
			// here is what ConvertToFilter parses back.
			return new CustomCompoundFilter { Description = (stateFilter?.FilterType ?? PassageFilterType.All).ToString(), IsFactoryFilter = true };
		}

		protected override IEnumerable<CompoundFilter<SLTParallelPassage>> GetFactoryFilters()
		{
			// Yields one filter for each PassageFilterType value in declaration order. A new enum
			// value adds a factory filter, which gets the empty default until GetFactoryFilter has
			// a case for it.
			return Enum.GetValues(typeof(PassageFilterType)).Cast<PassageFilterType>().Select(GetFactoryFilter);
		}

		private CompoundFilter<SLTParallelPassage> GetFactoryFilter(PassageFilterType type)
		{
			switch (type)
			{
				case PassageFilterType.Unchecked:
					return new CompoundFilter<SLTParallelPassage>(true, null, Localizer.Str("Unapproved passages"), new PassageStateFilter(scrText, type));
				case PassageFilterType.ChangedText:
					return new CompoundFilter<SLTParallelPassage>(true, null, Localizer.Str("Passages changed since approved"), new PassageStateFilter(scrText, type));
				case PassageFilterType.MissingText:
					return new CompoundFilter<SLTParallelPassage>(true, null, Localizer.Str("Passages not yet drafted"), new PassageStateFilter(scrText, type));
				default:
					// All, and any type without a case, gets a filter with no state component and
					// an empty description.
					return new CompoundFilter<SLTParallelPassage>(true, null, "");
			}
		}

		/// <summary>Accepts the passages with a verse in the state the filter type names</summary>
		private sealed class PassageStateFilter : FilterComponent<SLTParallelPassage>
		{
			private readonly ScrText scrText;

			public PassageStateFilter(ScrText scrText, PassageFilterType filterType)
			{
				this.scrText = scrText;
				FilterType = filterType;
			}

			public PassageFilterType FilterType { get; }

			public override FilterComponent<SLTParallelPassage> Clone() => new PassageStateFilter(scrText, FilterType);

			public override int Priority => 1;

			public override bool Accept(SLTParallelPassage item)
			{
				// Looked up on every Accept call rather than held by the filter.
				var statuses = ParallelPassageStatuses.Get(scrText);
				// Only Unchecked and ChangedText are mapped explicitly. Every other type,
				// MissingText included, asks for MissingText.
				PassageStates wanted = FilterType == PassageFilterType.Unchecked ? PassageStates.UncheckedText
					: FilterType == PassageFilterType.ChangedText ? PassageStates.OutdatedText : PassageStates.MissingText;
				// A passage matches when at least one of its verses has the wanted state, each
				// verse judged against the passage's whole verse set. A passage with no verses
				// never matches.
				return item.Verses.Any(v => statuses.GetPassageState(v, item.Verses) == wanted);
			}

			public override string Description => FilterType.ToString();

			protected override bool Equals(FilterComponent<SLTParallelPassage> other)
			{
				var filter = (PassageStateFilter)other;
				// Two filters are equal when they hold the same ScrText instance and the same
				// type, so clones compare equal.
				return filter.scrText == scrText && filter.FilterType == FilterType;
			}
		}
	}
}

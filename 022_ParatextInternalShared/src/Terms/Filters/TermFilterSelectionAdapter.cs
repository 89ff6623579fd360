using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Terms;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Data.Terms.Filters
{
    /// <summary>
    /// Represents an adapter between the FilterSelectionControl class and the Term Filtering
    /// system.
    /// </summary>
    public class TermFilterSelectionAdapter : FilterSelectionAdapter<Term>
    {
        /// <summary>
        /// Filter setting Name for text search filter
        /// </summary>
        public const string textFilterKey = "textFilter";

        /// <summary>
        /// Filter setting Name for categories filter
        /// </summary>
        public const string categoriesKey = "categories";

        /// <summary>
        /// Filter setting Name for domains filter
        /// </summary>
        public const string domainsKey = "domains";

        /// <summary>
        /// Filter setting Name for hideUntranslated filter
        /// </summary>
        public const string hideUntranslatedKey = "hideUntranslated";

        /// <summary>
        /// Filter setting Name for termsWithGlossaryEntries filter
        /// </summary>
        public const string termsWithGlossaryEntriesKey = "termsWithGlossaryEntries";

        /// <summary>
        /// Filter setting Name for termsWithNotes filter
        /// </summary>
        public const string termsWithNotesKey = "termsWithNotes";

        /// <summary>
        /// Filter setting Name for missingRenderings filter
        /// </summary>
        public const string missingRenderingsKey = "missingRenderings";

        /// <summary>
        /// Filter setting Name for deniedRenderings filter
        /// </summary>
        public const string deniedRenderingsKey = "deniedRenderings";

        /// <summary>
        /// Filter setting Name for guessedRenderings filter
        /// </summary>
        public const string guessedRenderingsKey = "guessedRenderings";

        /// <summary>
        /// Filter setting Name for unresolvedDiscussionNotesKey filter
        /// </summary>
        public const string unresolvedDiscussionNotesKey = "unresolvedDiscussionNotes";

        /// <summary>
        /// Filter setting Name for unreadDiscussionNotes filter
        /// </summary>
        public const string unreadDiscussionNotesKey = "unreadDiscussionNotes";

        private readonly ScrText scrText;
        private readonly Func<
            LocationFilter<Term>,
            IEnumerable<CustomFilterManager<CustomCompoundFilter>>,
            CustomCompoundFilter,
            IDefineFilterForm
        > _createFilterForm;

        #region Constructor

        /// <summary>
        /// Represents an adapter between the FilterSelectionControl class and the Term filtering
        /// system.
        /// </summary>
        public TermFilterSelectionAdapter(
            ScrText scrText,
            Func<
                LocationFilter<Term>,
                IEnumerable<CustomFilterManager<CustomCompoundFilter>>,
                CustomCompoundFilter,
                IDefineFilterForm
            > createFilterForm,
            LocationFilter<Term> locationFilter = null
        )
            : base(scrText)
        {
            _createFilterForm = createFilterForm;
            this.scrText = scrText;
            // Initialize the location filter so it matches the search criteria that were passed in.
            if (locationFilter != null)
                LocationFilter = locationFilter;
            // Every compound filter here starts with a TermProjectBookFilter; this one is the
            // unfiltered default and is set without touching the location filter just assigned
            // above.
            SetCompoundFilter(
                new CompoundFilter<Term>(
                    forceRenderingArray: true,
                    owner: null,
                    description: "",
                    filters: new FilterComponent<Term>[] { new TermProjectBookFilter() }
                ),
                updateLocationFilter: false
            );
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Gets the filter text used by the current filter.
        /// </summary>
        public string FilterText =>
            CompoundFilter.GetFilterComponent<FindTextFilter>()?.FilterText ?? "";

        /// <summary>
        /// Gets the filter text type used by the current filter.
        /// </summary>
        public TextFilterType TextFilterType =>
            CompoundFilter.GetFilterComponent<FindTextFilter>()?.FilterTextType
            ?? TextFilterType.Gloss;

        /// <summary>
        /// Gets the gloss language of the current text filter (null unless it searches a gloss column).
        /// </summary>
        public Languages.LanguageId TextFilterLanguageId =>
            CompoundFilter.GetFilterComponent<FindTextFilter>()?.FilterLanguageId;

        /// <summary>
        /// Sets the filter to one of the predefined filters.
        /// </summary>
        public TermsFactoryFilterType FactoryFilterType
        {
            // Replaces the whole compound filter, discarding any text, category or other
            // components already set.
            set => CompoundFilter = CreateCompoundFilter(value);
        }

        /// <summary>
        /// True if the current filter depends on updated rendering counts
        /// </summary>
        public bool CurrentFilterDependsOnUpdatedCounts =>
            CompoundFilter.GetFilterComponent<MissingRenderingsFilter>() != null
            || CompoundFilter.GetFilterComponent<DeniedRenderingsFilter>() != null;

        /// <summary>
        /// Determines whether the <see cref="MissingRenderingsFilter"/> is in the current compound
        /// filter
        /// </summary>
        public bool FilteringByMissingRenderings =>
            CompoundFilter.GetFilterComponent<MissingRenderingsFilter>() != null;

        /// <summary>
        /// Determines whether the <see cref="DeniedRenderingsFilter"/> is in the current compound
        /// filter
        /// </summary>
        public bool FilteringByDeniedRenderings =>
            CompoundFilter.GetFilterComponent<DeniedRenderingsFilter>() != null;

        /// <summary>
        /// Is the filter based on the current project text?
        /// </summary>
        public ReloadState GetReloadState(
            TermRenderings renderings,
            WriteScope writeScope,
            out bool clearCaches
        )
        {
            // Cleared up front so that every return path leaves it set, even ReloadState.None.
            clearCaches = false;

            // A write that overlaps the renderings' own scope invalidates everything, so this wins
            // over every text-based check below.
            if (renderings != null && writeScope.Overlaps(renderings.WriteScope))
            {
                clearCaches = true;
                return ReloadState.FullReload;
            }

            // The glossary is stored as GLO 1:1 in the project, so a write touching that verse
            // means glossary text may have changed.
            VerseRef textChange = new VerseRef(
                Canon.BookIdToNumber("GLO", true),
                1,
                1,
                scrTexts[0].Settings.Versification
            );
            if (writeScope.OverlapsVerseRange(scrText, textChange, textChange))
            {
                clearCaches = true;
                // Only a glossary text search reads that verse's content, so only then does a
                // glossary change force a full reload; otherwise caches are cleared and checking
                // goes on.
                if (TextFilterType == TextFilterType.Glossary)
                    return ReloadState.FullReload;
            }

            // With no verse range filter, any write counts as relevant; with one, only writes
            // overlapping its first and last reference, converted to the project versification,
            // do.
            if (
                !(LocationFilter is VerseRangeFilter<Term> verseRangeFilter)
                || writeScope.OverlapsVerseRange(
                    scrText,
                    new VerseRef(
                        verseRangeFilter.FirstReferenceBBBCCCVVV,
                        scrTexts[0].Settings.Versification
                    ),
                    new VerseRef(
                        verseRangeFilter.LastReferenceBBBCCCVVV,
                        scrTexts[0].Settings.Versification
                    )
                )
            )
            {
                clearCaches = true;

                // Hiding untranslated terms depends on verse text, so the visible term set itself
                // can change and must be rebuilt; other filters only need their cached results
                // invalidated.
                if (CompoundFilter.GetFilterComponent<TranslatedVersesFilter>() != null)
                    return ReloadState.FullReload;
                else
                    return ReloadState.InvalidateOnly;
            }

            // Reached only when the write touches neither the renderings, the glossary verse nor
            // the filtered range; clearCaches stays false.
            return ReloadState.None;
        }

        /// <summary>
        /// Update the free text filter value.
        /// </summary>
        public void UpdateTextFilter(string searchText, TextFilterType searchType, Languages.LanguageId languageId = null)
        {
            // Null or empty search text removes the text filter instead of adding one that matches
            // everything.
            UpdateFilter(
                string.IsNullOrEmpty(searchText)
                    ? null
                    : new FindTextFilter(searchText, searchType, scrText, languageId)
            );
        }

        /// <summary>
        /// Initializes all the filters that require initialization.
        /// </summary>
        /// <param name="textProvider">Provides the text of our translation.</param>
        /// <param name="countProvider">Counts the not-denied and denied renderings in our
        /// translation.</param>
        /// <param name="BTlist">The Biblical terms.</param>
        public void InitializeFilters(
            BiblicalTermTextProvider textProvider,
            IRenderingCountsProvider countProvider,
            BiblicalTerms BTlist
        )
        {
            // Every active component is cast to BiblicalTermsFilter; a component of any other type
            // throws InvalidCastException here.
            foreach (FilterComponent<Term> filter in CompoundFilter.ActiveFilters)
            {
                ((BiblicalTermsFilter)filter).Initialize(
                    scrTexts[0],
                    textProvider,
                    countProvider,
                    BTlist
                );
            }

            // Runs the base class initialization after the term-specific Initialize calls.
            InitializeFilters();
        }

        /// <summary>
        /// Clears any cached data.
        /// </summary>
        public void ClearCachedData()
        {
            foreach (FilterComponent<Term> filter in CompoundFilter.ActiveFilters)
                ((BiblicalTermsFilter)filter).ClearCachedData();
        }

        /// <summary>
        /// Determines whether the passed reference meets the criteria to be accepted by the
        /// current filter.
        /// </summary>
        public virtual OccurrenceAcceptanceState AcceptOccurrenceReference(VerseRef occurrenceRef)
        {
            // Components are checked in order and the first non-Accepted state is returned, so
            // earlier components decide which reason is reported.
            foreach (FilterComponent<Term> filter in CompoundFilter.ActiveFilters)
            {
                OccurrenceAcceptanceState result = (
                    (BiblicalTermsFilter)filter
                ).AcceptOccurrenceReference(occurrenceRef);

                if (result != OccurrenceAcceptanceState.Accepted)
                    return result;
            }

            // If we made it through all of those then check the location filter.

            return (
                LocationFilter.AcceptReference(occurrenceRef)
                    ? OccurrenceAcceptanceState.Accepted
                    : OccurrenceAcceptanceState.OutsideVerseRange
            );
        }

        /// <summary>
        /// Determines whether the passed reference meets the criteria to be accepted by the
        /// current filter.
        /// </summary>
        /// <remarks>
        /// If the <paramref name="found"/> state does not match the value produced by GetOccurrenceState given the current verse
        /// and the term, returns false.
        /// </remarks>
        public bool AcceptOccurrenceState(bool found, bool denied)
        {
            foreach (FilterComponent<Term> filter in CompoundFilter.ActiveFilters)
            {
                if (!((BiblicalTermsFilter)filter).AcceptOccurrenceState(found, denied))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Changes the filter to show Proper Names.
        /// </summary>
        public void SetCategoryToProperNames()
        {
            UpdateFilter(new CategoryFilter(new string[] { "PN" }));
        }

        /// <summary>
        /// Changes the filter to show all non-proper names.
        /// </summary>
        public void SetCategoryToNonProperNames()
        {
            UpdateFilter(
                new CategoryFilter(
                    new string[] { "AT", "BE", "FA", "FL", "MI", "RE", "RI" }
                )
            );
        }

        /// <summary>
        /// Creates the FilterSetting for the FindTextControl.
        /// </summary>
        public static FilterSetting CreateTextSetting(
            string filterText,
            TextFilterType type,
            Languages.LanguageId languageId = null
            )
        {
            // Example: text "lamb" with type Gloss is stored as "lamb|Gloss" ("rey|GlossWords|es" with
            // a gloss language); a '|' inside the text would break the split in ParseTextFilterSetting.
            return new FilterSetting(textFilterKey, filterText + "|" + type.ToString() +
                (languageId != null ? "|" + languageId.Id : ""));
        }

        /// <summary>
        /// Reads the text, type and gloss language (null if none) of a setting made by CreateTextSetting.
        /// </summary>
        public static void ParseTextFilterSetting(string value, out string filterText, out TextFilterType filterType,
            out Languages.LanguageId languageId)
        {
            string[] vals = value.Split('|');
            filterText = vals[0];
            filterType = vals.Length > 1 ? EnumUtils.ParseString<TextFilterType>(vals[1]) : TextFilterType.Gloss;
            languageId = vals.Length > 2 ? Languages.LanguageId.FromEthnologueCode(vals[2]) : null;
        }

        /// <summary>
        /// Creates the FilterSetting for the SemanticDomains filter.
        /// </summary>
        public static FilterSetting CreateDomainSetting(IEnumerable<string> domains)
        {
            return new FilterSetting(domainsKey, string.Join(",", domains));
        }

        /// <summary>
        /// Creates the FilterSetting for the Category filter.
        /// </summary>
        public static FilterSetting CreateCategorySetting(IEnumerable<string> categories)
        {
            return new FilterSetting(categoriesKey, string.Join(",", categories));
        }

        #endregion Methods

        #region FilterSelectionAdapter Overrides

        /// <summary>
        /// Gets a key that identifies the compound filter manager that owns the adapter.
        /// </summary>
        protected override string CompoundFilterAdapterKey => "Terms";

        /// <summary>
        /// Gets a short description string used to indicate that this adapter is unfiltered.
        /// </summary>
        public override string AllItemsDescription
        {
            // Kept out of inlining, as with the other Localizer.Str calls reached through
            // properties here.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => Localizer.Str("All terms", "", "", "");
        }

        /// <summary>
        /// Gets a tooltip providing additional help for the compound filter control for this
        /// adapter.
        /// </summary>
        public override string CompoundFiltersTooltip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => Localizer.Str("Current Biblical Terms Filter", "", "", "");
        }

        /// <summary>
        /// Gets the default location filter for controls using this adapter.
        /// </summary>
        protected override FactoryLocationFilterType DefaultLocationFilter =>
            FactoryLocationFilterType.AllVerses;

        /// <summary>
        /// Gets help text used by the location filter control.
        /// </summary>
        public override LocationFilterHelpText HelpText => new LocationFilterHelpText();

        /// <summary>
        /// Gets VerseRefs for the filter item.
        /// </summary>
        /// <remarks>
        /// Because location filters always work against the project versification, if one of the
        /// items is in a different versification, we need to change the versification on the
        /// passed references.
        /// </remarks>
        protected override IEnumerable<VerseRef> GetRefForItem(Term item) =>
            item.VerseRefs().Select(ChangeToProjectVersification);

        /// <summary>
        /// Every term is attributed to this adapter's project regardless of the term's own source.
        /// </summary>
        protected override HexId GetScrTextIdForItem(Term item) => scrText.Guid;

        /// <summary>
        /// Creates a <see cref="CompoundFilter&lt;TItem&gt;"/> from a <see
        /// cref="CustomCompoundFilter"/> object.
        /// </summary>
        public override CompoundFilter<Term> ConvertToFilter(
            CustomCompoundFilter filter
        )
        {
            // ConvertFromFilter never writes a setting for this component, so it has to be added
            // again on every load.
            List<FilterComponent<Term>> filterParts = new()
            {
                //From the TermBrowserDlg filtering always starts with a project-book filter.
                // The Term Filtering functions require it.
                new TermProjectBookFilter()
            };

            // Unknown setting names are skipped silently, and a name appearing twice adds two
            // components.
            foreach (FilterSetting setting in filter.Settings)
            {
                switch (setting.Name)
                {
                    // Text Filter
                    case textFilterKey:
                        // Stored as "text|type" by CreateTextSetting; an empty text part means no
                        // text filter, so the type part is not parsed.
                        ParseTextFilterSetting(setting.Value, out string text, out TextFilterType type,
                            out Languages.LanguageId languageId);
                        if (string.IsNullOrEmpty(text))
                            break;
                        filterParts.Add(new FindTextFilter(text, type, scrText, languageId));
                        break;

                    // Categories filter (AT:BE:FA:FL:MI:PN:RE:RI)
                    case categoriesKey:
                        // Split on ',' mirrors CreateCategorySetting's join; an empty value gives
                        // one empty category string rather than none.
                        filterParts.Add(
                            new CategoryFilter(setting.Value.Split(','))
                        );
                        break;

                    // SemanticDomains filter
                    case domainsKey:
                        filterParts.Add(
                            new SemanticDomainFilter(setting.Value.Split(','))
                        );
                        break;
                    case hideUntranslatedKey:
                        filterParts.Add(new TranslatedVersesFilter());
                        break;
                    case termsWithGlossaryEntriesKey:
                        filterParts.Add(new GlossaryFilter());
                        break;
                    case termsWithNotesKey:
                        filterParts.Add(new NotesFilter());
                        break;
                    case missingRenderingsKey:
                        filterParts.Add(new MissingRenderingsFilter());
                        break;
                    case deniedRenderingsKey:
                        filterParts.Add(new DeniedRenderingsFilter());
                        break;
                    case guessedRenderingsKey:
                        filterParts.Add(new GuessedRenderingsFilter());
                        break;
                    case unresolvedDiscussionNotesKey:
                        filterParts.Add(new UnresolvedDiscussionNotesFilter());
                        break;
                    case unreadDiscussionNotesKey:
                        filterParts.Add(new UnreadDiscussionNotesFilter());
                        break;
                }
            }

            // Unlike the factory filters, loaded filters pass false for the first argument
            // (forceRenderingArray in the other calls).
            return new CompoundFilter<Term>(
                false,
                null,
                filter.Description,
                filterParts
            );
        }

        /// <summary>
        /// Converts a <see cref="CompoundFilter&lt;TItem&gt;"/> to a data object that can be
        /// persisted.
        /// </summary>
        public override CustomCompoundFilter ConvertFromFilter(
            CompoundFilter<Term> filter
        )
        {
            CustomCompoundFilter result = new CustomCompoundFilter
            {
                Description = filter.Description
            };

            // Only the first component of each type is saved, so a filter holding two of a kind
            // loses one on the round trip through ConvertToFilter.
            FindTextFilter textFilter = filter.GetFilterComponent<FindTextFilter>();
            if (textFilter != null)
            {
                result.Settings.Add(
                    CreateTextSetting(textFilter.FilterText, textFilter.FilterTextType, textFilter.FilterLanguageId)
                );
            }

            CategoryFilter categoryFilter = filter.GetFilterComponent<CategoryFilter>();
            if (categoryFilter != null)
                result.Settings.Add(CreateCategorySetting(categoryFilter.Categories));

            SemanticDomainFilter domainFilter =
                filter.GetFilterComponent<SemanticDomainFilter>();
            if (domainFilter != null)
                result.Settings.Add(CreateDomainSetting(domainFilter.Domains));

            // Flag-only settings carry an empty value; ConvertToFilter checks only the name.
            if (filter.GetFilterComponent<TranslatedVersesFilter>() != null)
                result.Settings.Add(new FilterSetting(hideUntranslatedKey, ""));

            if (filter.GetFilterComponent<GlossaryFilter>() != null)
                result.Settings.Add(new FilterSetting(termsWithGlossaryEntriesKey, ""));

            if (filter.GetFilterComponent<NotesFilter>() != null)
                result.Settings.Add(new FilterSetting(termsWithNotesKey, ""));

            if (filter.GetFilterComponent<MissingRenderingsFilter>() != null)
                result.Settings.Add(new FilterSetting(missingRenderingsKey, ""));

            if (filter.GetFilterComponent<DeniedRenderingsFilter>() != null)
                result.Settings.Add(new FilterSetting(deniedRenderingsKey, ""));

            if (filter.GetFilterComponent<GuessedRenderingsFilter>() != null)
                result.Settings.Add(new FilterSetting(guessedRenderingsKey, ""));

            if (filter.GetFilterComponent<UnresolvedDiscussionNotesFilter>() != null)
                result.Settings.Add(new FilterSetting(unresolvedDiscussionNotesKey, ""));

            if (filter.GetFilterComponent<UnreadDiscussionNotesFilter>() != null)
                result.Settings.Add(new FilterSetting(unreadDiscussionNotesKey, ""));

            return result;
        }

        /// <summary>
        /// Gets the factory filters for this item type.
        /// </summary>
        protected override IEnumerable<CompoundFilter<Term>> GetFactoryFilters()
        {
            yield return CreateCompoundFilter(TermsFactoryFilterType.All);
            yield return CreateCompoundFilter(TermsFactoryFilterType.Missing);
            yield return CreateCompoundFilter(TermsFactoryFilterType.Denied);
            yield return CreateCompoundFilter(TermsFactoryFilterType.OldNotes);
            yield return CreateCompoundFilter(TermsFactoryFilterType.Glossary);
            yield return CreateCompoundFilter(TermsFactoryFilterType.UnresolvedNotes);
            yield return CreateCompoundFilter(TermsFactoryFilterType.UnreadNotes);
        }

        /// <summary>
        /// Gets the form for editing filter criteria.
        /// </summary>
        public override IDefineFilterForm GetDefineFilterForm(
            IEnumerable<CustomFilterManager<CustomCompoundFilter>> filterManagers,
            CustomCompoundFilter filterState
        ) => _createFilterForm?.Invoke(LocationFilter, filterManagers, filterState);

        #endregion FilterSelectionAdapter Overrides

        #region Private methods

        private static CompoundFilter<Term> CreateCompoundFilter(
            TermsFactoryFilterType type
        )
        {
            //Begin - Localizable non-displayed text
            switch (type)
            {
                case TermsFactoryFilterType.Missing:
                    return CreateCompoundFilter(
                        Localizer.Str("Missing renderings", "", "", ""),
                        new MissingRenderingsFilter()
                    );
                case TermsFactoryFilterType.Denied:
                    return CreateCompoundFilter(
                        Localizer.Str("Denied renderings", "", "", ""),
                        new DeniedRenderingsFilter()
                    );
                case TermsFactoryFilterType.OldNotes:
                    return CreateCompoundFilter(
                        Localizer.Str("Rendering description", "", "", ""),
                        new NotesFilter()
                    );
                case TermsFactoryFilterType.Glossary:
                    return CreateCompoundFilter(
                        Localizer.Str("Glossary entries", "", "", ""),
                        new GlossaryFilter()
                    );
                case TermsFactoryFilterType.UnresolvedNotes:
                    return CreateCompoundFilter(
                        Localizer.Str(
                            "Unresolved rendering discussion notes",
                            "",
                            "",
                            ""
                        ),
                        new UnresolvedDiscussionNotesFilter()
                    );
                case TermsFactoryFilterType.UnreadNotes:
                    return CreateCompoundFilter(
                        Localizer.Str("Unread rendering discussion notes", "", "", ""),
                        new UnreadDiscussionNotesFilter()
                    );
                // All and any unlisted type fall back to the unfiltered project-book filter with
                // an empty description.
                default:
                    return new CompoundFilter<Term>(
                        forceRenderingArray: true,
                        owner: null,
                        description: "",
                        filters: new FilterComponent<Term>[] { new TermProjectBookFilter() }
                    );
            }
            //End - Localizable non-displayed text
        }

        private static CompoundFilter<Term> CreateCompoundFilter(
            string description,
            FilterComponent<Term> filterPart
        )
        {
            return new CompoundFilter<Term>(
                forceRenderingArray: true,
                owner: null,
                description: description,
                filters: new FilterComponent<Term>[] { new TermProjectBookFilter(), filterPart }
            );
        }

        /// <summary>
        /// Location filters compare in project versification, so references in other versifications
        /// are mapped first; matching ones are returned unchanged.
        /// </summary>
        private VerseRef ChangeToProjectVersification(VerseRef vref)
        {
            ScrVers projVersification = scrTexts[0].Settings.Versification;
            if (vref.Versification == projVersification)
                return vref;

            // VerseRef is a struct, so mapping a local copy leaves the caller's value unchanged.
            var versifiedVref = vref;
            projVersification.ChangeVersification(ref versifiedVref);
            return versifiedVref;
        }

        #endregion Private methods
    }
}

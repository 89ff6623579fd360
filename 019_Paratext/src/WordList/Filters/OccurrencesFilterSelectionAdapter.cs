/*
 * Connects the words view to the shared filter framework for WordOccurrences in a single project.
 * ConvertToFilter turns stored CustomCompoundFilter settings into live SpellingStatusFilter and
 * WordTextFilter components, and ConvertFromFilter reads them back; OccurrencesDefineFilterForm
 * uses the same two keys. GetFactoryFilters supplies the built-in filters, each wrapping at most
 * one component. Helper members let the view set a text filter, switch diacritic handling, preload
 * a hyphenator and test references against the location filter. Every item is treated as belonging
 * to the project whose Guid is captured at construction, and components that need a project are
 * built with scrTexts[0].
 */
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Words;
using SIL.Scripture;

namespace Paratext.WordList.Filters
{
    public class OccurrencesFilterSelectionAdapter : FilterSelectionAdapter<WordOccurrences>
    {
        /// <summary>
        /// These strings are stored in saved filters and matched in ConvertToFilter's switch.
        /// Settings saved under other names are ignored there.
        /// </summary>
        public const string spellingStatusKey = "SpellingStatus";
        public const string textFilterKey = "TextFilter";

        /// <summary>
        /// Captured once, and GetScrTextIdForItem returns it for every item.
        /// </summary>
        private readonly HexId scrTextId;
        private bool ignoreDiacritics;

        public OccurrencesFilterSelectionAdapter(ScrText scrText)
            : base(scrText)
        {
            scrTextId = scrText.Guid;

            OnFilterChanged();
        }

        public bool FilterActive
        {
            get
            {
                // A filter counts as active with no components if the location is anything other
                // than AllBooksFilter, such as a single-book selection.
                return CompoundFilter.ActiveFilters.Any() || !(LocationFilter is AllBooksFilter<WordOccurrences>);
            }
        }

        public string SearchExpression
        {
            get
            {
                TextFilter textFilter = CompoundFilter.GetFilterComponent<TextFilter>();
                // Returns the expression of either text filter kind, discussion searches included,
                // and "" when no text filter is set.
                return textFilter == null ? "" : textFilter.SearchExpression;
            }
        }

        public bool IsMorphologicalSearch
        {
            get
            {
                // A DiscussionTextFilter, or no text filter at all, gives false, because only
                // WordTextFilter carries the morphological flag.
                WordTextFilter textFilter = CompoundFilter.GetFilterComponent<TextFilter>() as WordTextFilter;
                return textFilter != null && textFilter.IsMorphologicalSearch;
            }
        }

        /// <summary>
        /// If the hyphenation approval fltered is being used it needs to
        /// get a pre-loaded hyphenator, so this method is used to load one.
        /// </summary>
        public void LoadHyphenatorIfNeeded(List<string> words)
        {
            // The component found for OccurrencesFilter is used only if it is a
            // HyphenationApprovalFilter; otherwise the word list is not used.
            var hyphenationAprovalFilter = CompoundFilter.GetFilterComponent<OccurrencesFilter>() as HyphenationApprovalFilter;
            if (hyphenationAprovalFilter != null)
                hyphenationAprovalFilter.LoadHyphenator(words);
        }

        public bool IgnoreDiacritics
        {
            get { return ignoreDiacritics; }
            set
            {
                // The flag is stored before rebuilding, so the replacement filter gets the new
                // value. An existing WordTextFilter is rebuilt with the same expression so the
                // change takes effect at once. A DiscussionTextFilter is left as it is, and later
                // word filters pick up the stored flag.
                ignoreDiacritics = value;

                if (CompoundFilter.GetFilterComponent<TextFilter>() is WordTextFilter filter)
                    UpdateFilter(new WordTextFilter(filter.SearchExpression, ignoreDiacritics, scrTexts[0]));
            }
        }

        /// <summary>
        /// Returns false because the words view does not allow filters to be combined.
        /// </summary>
        public override bool AllowCustomCompoundFilters
        {
            get { return false; }
        }

        /// <summary>
        /// Sets a new text filter.
        /// </summary>
        public void UpdateTextFilter(TextFilter.TextSearchType searchType, string searchExpression)
        {
            // A null or empty expression removes the text filter. WordSearch builds a
            // WordTextFilter with the current diacritic setting and project. Any other search type
            // builds a DiscussionTextFilter from the expression alone.
            if (string.IsNullOrEmpty(searchExpression))
                UpdateFilter((TextFilter)null);
            else if (searchType == TextFilter.TextSearchType.WordSearch)
                UpdateFilter<TextFilter>(new WordTextFilter(searchExpression, ignoreDiacritics, scrTexts[0]));
            else
                UpdateFilter<TextFilter>(new DiscussionTextFilter(searchExpression));
        }

        /// <summary>
        /// Returns whether the reference should be accepted based on the location filter.
        /// </summary>
        public bool AcceptReference(VerseRef occurrenceRef)
        {
            // Consults only the location filter; component filters such as spelling status play no
            // part here.
            return LocationFilter.AcceptReference(occurrenceRef);
        }

        /// <summary>
        /// Sets the current filter to the specified standard filter type.
        /// </summary>
        public void SetFactoryFilter(OccurrencesFactoryFilterType filterType)
        {
            // Replaces the whole compound filter, so any text filter set earlier is dropped. A
            // type missing from GetFactoryFilter's switch sets it to null.
            CompoundFilter = GetFactoryFilter(filterType);
        }

        /// <summary>
        /// Sets properties that can't be set in the filter.
        /// </summary>
        public void Initialize()
        {
            // The foreach casts each active component to OccurrencesFilter, so every active
            // component must derive from it or an InvalidCastException is thrown. Components get
            // the project before the base class's InitializeFilters runs.
            foreach (OccurrencesFilter filter in CompoundFilter.ActiveFilters)
                filter.Initialize(scrTexts[0]);

            InitializeFilters();
        }

        #region Overrides

        /// <summary>
        /// The key used for storing and retrieving filters used for this class.
        /// </summary>
        protected override string CompoundFilterAdapterKey
        {
            get
            {
                return "Words";
            }
        }

        /// <summary>
        /// The tooltip for the compound filters dropdown for this adapter.
        /// </summary>
        public override string CompoundFiltersTooltip
        {
            get { return NetLoc.Localizer.Str("OccurrencesFilterSelectionAdapter_1", "Words Filter"); }
        }

        /// <summary>
        /// The string used for the "All items" item in the location filter dropdown.
        /// </summary>
        public override string AllItemsDescription
        {
            get { return NetLoc.Localizer.Str("OccurrencesFilterSelectionAdapter_2", "All words"); }
        }

        /// <summary>
        /// Returns the filter which the adapter should use by default (if NOT set to AllBooksFilter)
        /// </summary>
        protected override FactoryLocationFilterType DefaultLocationFilter { get { return FactoryLocationFilterType.BooksFilter; } }

        /// <summary>
        /// Get the help text to show on the location filter dialog.
        /// </summary>
        public override LocationFilterHelpText HelpText
        {
            get
            {
                return new LocationFilterHelpText();
            }
        }

        /// <summary>
        /// Get the references in the specified filter item. 
        /// </summary>
        protected override IEnumerable<VerseRef> GetRefForItem(WordOccurrences item)
        {
            // An occurrence's references are its Verses, which location filtering tests.
            return item.Verses;
        }

        /// <summary>
        /// Returns the ScrText ID for the specified item.
        /// </summary>
        protected override HexId GetScrTextIdForItem(WordOccurrences item)
        {
            return scrTextId;
        }

        /// <summary>
        /// Converts the specified custom filter to an occurrences filter.
        /// </summary>
        public override CompoundFilter<WordOccurrences> ConvertToFilter(CustomCompoundFilter filter)
        {
            // Unknown setting names are ignored, and duplicate settings add duplicate components.
            // A text setting always becomes a WordTextFilter, never a discussion filter, and uses
            // the current IgnoreDiacritics. Example: settings SpellingStatus "x" and TextFilter
            // "abc" yield only the WordTextFilter, because "x" fails to parse and is skipped.
            var components = new List<FilterComponent<WordOccurrences>>();

            foreach (FilterSetting setting in filter.Settings)
            {
                switch (setting.Name)
                {
                    case spellingStatusKey:
                        int statusValue;
                        if (!int.TryParse(setting.Value, out statusValue))
                            break;

                        components.Add(new SpellingStatusFilter(scrTexts[0], (SpellingStatusType)statusValue));
                        break;

                    case textFilterKey:
                        components.Add(new WordTextFilter(setting.Value, IgnoreDiacritics, scrTexts[0]));
                        break;
                }
            }

            return new CompoundFilter<WordOccurrences>(false, null, filter.Description, components);
        }

        /// <summary>
        /// Converts the specified filter to a custom filter.
        /// </summary>
        public override CustomCompoundFilter ConvertFromFilter(CompoundFilter<WordOccurrences> filter)
        {
            // Only SpellingStatusFilter and WordTextFilter are saved. Discussion, note,
            // hyphenation and morphology components are dropped, so such filters come back without
            // them.
            var customFilter = new CustomCompoundFilter();

            customFilter.Description = filter.Description;

            var spellingStatusFilter = filter.GetFilterComponent<SpellingStatusFilter>();
            if (spellingStatusFilter != null)
                customFilter.Settings.Add(new FilterSetting(spellingStatusKey,
                                    ((int)spellingStatusFilter.SpellingStatusType).ToString()));

            var textFilter = filter.GetFilterComponent<TextFilter>() as WordTextFilter;
            if (textFilter != null)
                customFilter.Settings.Add(new FilterSetting(textFilterKey,
                                    textFilter.SearchExpression));

            return customFilter;
        }

        /// <summary>
        /// Returns a list of filters which are available from the factory.
        /// </summary>
        protected override IEnumerable<CompoundFilter<WordOccurrences>> GetFactoryFilters()
        {
            // Factory filter for displaying all items.
            yield return GetFactoryFilter(OccurrencesFactoryFilterType.AllItems);

            // The factory filters are yielded in this fixed order. NoApprovedHyphenation comes
            // before NoApprovedMorphology, although the switch lists them the other way round.
            yield return GetFactoryFilter(OccurrencesFactoryFilterType.Incorrect);

            yield return GetFactoryFilter(OccurrencesFactoryFilterType.Unknown);

            yield return GetFactoryFilter(OccurrencesFactoryFilterType.IncorrectAndUnknown);

            yield return GetFactoryFilter(OccurrencesFactoryFilterType.HasSpellingNote);

            yield return GetFactoryFilter(OccurrencesFactoryFilterType.HasUnreadSpellingNote);

            yield return GetFactoryFilter(OccurrencesFactoryFilterType.NoApprovedHyphenation);

            yield return GetFactoryFilter(OccurrencesFactoryFilterType.NoApprovedMorphology);
        }

        public override IDefineFilterForm GetDefineFilterForm(IEnumerable<CustomFilterManager<CustomCompoundFilter>> filterList,
                                                                    CustomCompoundFilter filterState)
        {
            // The form receives this adapter's current LocationFilter and IgnoreDiacritics, so its
            // counts use the same location and diacritic handling as the view.
            return new OccurrencesDefineFilterForm(scrTexts[0], LocationFilter, filterList, filterState, IgnoreDiacritics);
        }

        #endregion

        /// <summary>
        /// Gets the specified factory filter.
        /// </summary>
        private CompoundFilter<WordOccurrences> GetFactoryFilter(OccurrencesFactoryFilterType type)
        {
            // Each call builds a new CompoundFilter. AllItems has an empty description and no
            // components, and a type not listed returns null.
            switch (type)
            {
                case OccurrencesFactoryFilterType.AllItems:
                    // Factory filter for displaying all items.
                    return new CompoundFilter<WordOccurrences>(true, null, "");

                case OccurrencesFactoryFilterType.Incorrect:
                    return new CompoundFilter<WordOccurrences>(
                        true,
                        null,
                        NetLoc.Localizer.Str("OccurrencesFilterSelectionAdapter_3", "Incorrect"),
                        new SpellingStatusFilter(scrTexts[0], SpellingStatusType.Incorrect));

                // The Unknown status is labelled "Undecided" here and in
                // SpellingStatusFilter.Description.
                case OccurrencesFactoryFilterType.Unknown:
                    return new CompoundFilter<WordOccurrences>(
                        true,
                        null,
                        NetLoc.Localizer.Str("OccurrencesFilterSelectionAdapter_4", "Undecided"),
                        new SpellingStatusFilter(scrTexts[0], SpellingStatusType.Unknown));

                // The combined flags let one SpellingStatusFilter accept words in either state.
                case OccurrencesFactoryFilterType.IncorrectAndUnknown:
                    return new CompoundFilter<WordOccurrences>(
                        true,
                        null,
                        NetLoc.Localizer.Str("OccurrencesFilterSelectionAdapter_5", "Incorrect and undecided"),
                        new SpellingStatusFilter(scrTexts[0], SpellingStatusType.Unknown | SpellingStatusType.Incorrect));

                case OccurrencesFactoryFilterType.HasSpellingNote:
                    return new CompoundFilter<WordOccurrences>(
                        true,
                        null,
                        NetLoc.Localizer.Str("OccurrencesFilterSelectionAdapter_6", "Unresolved spelling discussion"),
                        new HasSpellingNoteFilter());

                case OccurrencesFactoryFilterType.HasUnreadSpellingNote:
                    return new CompoundFilter<WordOccurrences>(
                        true,
                        null,
                        NetLoc.Localizer.Str("OccurrencesFilterSelectionAdapter_7", "Unread spelling discussion"),
                        new HasUnreadSpellingNoteFilter());

                case OccurrencesFactoryFilterType.NoApprovedMorphology:
                    return new CompoundFilter<WordOccurrences>(
                        true,
                        null,
                        NetLoc.Localizer.Str("OccurrencesFilterSelectionAdapter_8", "No approved morphology"),
                        new MorphologyApprovalFilter());

                case OccurrencesFactoryFilterType.NoApprovedHyphenation:
                    return new CompoundFilter<WordOccurrences>(
                        true,
                        null,
                        NetLoc.Localizer.Str("OccurrencesFilterSelectionAdapter_9", "No approved hyphenation"),
                        new HyphenationApprovalFilter());

                default:
                    return null;
            }
        }
    }
}

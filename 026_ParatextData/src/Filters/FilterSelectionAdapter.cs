using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using SIL.Scripture;

namespace Paratext.Data.Filters
{
	/// <summary>
	/// The filters of a list of items of one kind (words, inventory items, terms, ...): the compound filter
	/// choosing items by their properties and the location filter choosing them by where they occur, the
	/// factory and saved filters offered, and the filters used before and after the current ones. Each kind
	/// of item has a subclass saying how its filters are built and saved.
	/// </summary>
	public abstract class FilterSelectionAdapter<T> : IDisposable
	{
		/// <summary>The projects the items belong to</summary>
		public readonly List<ScrText> scrTexts;

		/// <summary>Location filters used but not saved</summary>
		public readonly List<CustomLocationFilterBase> unsavedLocationFilters = new List<CustomLocationFilterBase>();

		/// <summary>Compound filters used but not saved</summary>
		public readonly List<CustomCompoundFilter> unsavedCompoundFilters = new List<CustomCompoundFilter>();

		private List<CustomFilterManager<CustomCompoundFilter>> compoundManagers;
		private List<CustomFilterManager<CustomLocationFilterBase>> locationManagers;
		private CompoundFilter<T> currentCompoundFilter = new CompoundFilter<T>();
		private LocationFilter<T> currentLocationFilter;

		protected FilterSelectionAdapter(ScrText scrText)
			: this(new[] { scrText })
		{
		}

		protected FilterSelectionAdapter(IEnumerable<ScrText> scrTexts)
		{
			this.scrTexts = scrTexts.ToList();
		}

		/// <summary>Raised when the current filters change</summary>
		public event Action FilterChanged;

		/// <summary>Raised when the compound filters offered change</summary>
		public event Action AvaliableCompoundFiltersChanged;

		/// <summary>Raised for each compound filter offered (description, filter, whether it is unsaved)</summary>
		public event Action<string, CompoundFilter<T>, bool> CompoundFilterAdded;

		public event Action<FilterSection> CompoundFilterCreateSection;

		/// <summary>Raised for each location filter offered (description, filter, whether it is unsaved)</summary>
		public event Action<string, LocationFilter<T>, bool> LocationFilterAdded;

		public event Action<FilterSection> LocationFilterCreateSection;

		/// <summary>Filters used before the current ones (the latest on top)</summary>
		public Stack<FilterSettings<T>> FilterBackStack { get; } = new Stack<FilterSettings<T>>();

		/// <summary>Filters gone back from (the latest on top)</summary>
		public Stack<FilterSettings<T>> FilterForwardStack { get; } = new Stack<FilterSettings<T>>();

		/// <summary>The compound filters each project's users saved for this kind of item</summary>
		public List<CustomFilterManager<CustomCompoundFilter>> compoundFilterManagers =>
			compoundManagers ?? (compoundManagers = scrTexts.Select(s =>
				new CustomFilterManager<CustomCompoundFilter>(s, CompoundFilterAdapterKey + "Filters.xml")).ToList());

		/// <summary>The location filters each project's users saved</summary>
		public List<CustomFilterManager<CustomLocationFilterBase>> locationFilterManagers =>
			locationManagers ?? (locationManagers = scrTexts.Select(s =>
				new CustomFilterManager<CustomLocationFilterBase>(s, "LocationFilters.xml")).ToList());

		/// <summary>The reference the user is at (the default when there is none)</summary>
		public VerseRef CurrentVerseRef { get; set; }

		/// <summary>The current compound filter (setting it keeps no history and raises no event)</summary>
		public CompoundFilter<T> CurrentCompoundFilter
		{
			get => currentCompoundFilter;
			set => currentCompoundFilter = value ?? new CompoundFilter<T>();
		}

		/// <summary>The current location filter (setting it keeps no history and raises no event)</summary>
		public LocationFilter<T> CurrentLocationFilter
		{
			get => currentLocationFilter ?? (currentLocationFilter = GetFactoryLocationFilter(FactoryLocationFilterType.WholeBook));
			set => currentLocationFilter = value;
		}

		/// <summary>The current compound filter; setting it keeps the one before for going back</summary>
		public CompoundFilter<T> CompoundFilter
		{
			get => CurrentCompoundFilter;
			set => SetCompoundFilter(value, true);
		}

		/// <summary>The current location filter; setting it keeps the one before for going back</summary>
		public LocationFilter<T> LocationFilter
		{
			get => CurrentLocationFilter;
			set => SetLocationFilter(value);
		}

		/// <summary>The current compound filter as it is saved</summary>
		public CustomCompoundFilter CustomCompoundFilter
		{
			get => ConvertFromFilter(CurrentCompoundFilter);
			set => SetCompoundFilter(ConvertToFilter(value), false);
		}

		/// <summary>The current compound filter as it is saved (null: no conditions)</summary>
		public CustomCompoundFilter CompoundFilterState
		{
			get => CustomCompoundFilter;
			set => SetCompoundFilter(value == null ? new CompoundFilter<T>() : ConvertToFilter(value), false);
		}

		/// <summary>The current location filter as it is saved (null: every reference)</summary>
		public CustomLocationFilterBase LocationFilterState
		{
			get => CurrentLocationFilter.FilterState;
			set => SetLocationFilter(value == null ? GetFactoryLocationFilter(FactoryLocationFilterType.WholeBook) : ConvertToLocationFilter(value));
		}

		/// <summary>Sets one of the built-in location filters</summary>
		public FactoryLocationFilterType FactoryLocationFilter
		{
			set => SetLocationFilter(GetFactoryLocationFilter(value));
		}

		/// <summary>Whether the user may choose a range of verses</summary>
		public virtual bool AllowVerseRangeFilters => true;

		/// <summary>Whether the user may choose passages by translation priority</summary>
		public virtual bool AllowPriorityFilters => false;

		/// <summary>The books the user may choose from</summary>
		public virtual BookSet AvailableBooks => scrTexts[0].BooksPresentSet;

		/// <summary>Whether the user may define and save compound filters</summary>
		public virtual bool AllowCustomCompoundFilters => true;

		/// <summary>Key under which the compound filters of this kind of item are saved</summary>
		protected abstract string CompoundFilterAdapterKey { get; }

		public abstract string CompoundFiltersTooltip { get; }

		/// <summary>Description of the filter accepting all items</summary>
		public abstract string AllItemsDescription { get; }

		/// <summary>The built-in location filter offered beside the one accepting everything</summary>
		protected virtual FactoryLocationFilterType DefaultLocationFilter => FactoryLocationFilterType.WholeBook;

		public abstract LocationFilterHelpText HelpText { get; }

		/// <summary>The references of an item</summary>
		protected abstract IEnumerable<VerseRef> GetRefForItem(T item);

		/// <summary>The project of an item</summary>
		protected abstract HexId GetScrTextIdForItem(T item);

		/// <summary>The compound filter described by a saved one</summary>
		public abstract CompoundFilter<T> ConvertToFilter(CustomCompoundFilter filter);

		/// <summary>The compound filter as it is saved (here: its name only)</summary>
		public virtual CustomCompoundFilter ConvertFromFilter(CompoundFilter<T> filter)
		{
			return new CustomCompoundFilter { Description = filter.CustomDescription, IsFactoryFilter = filter.IsFactoryFilter };
		}

		/// <summary>The built-in compound filters</summary>
		protected abstract IEnumerable<CompoundFilter<T>> GetFactoryFilters();

		/// <summary>The dialog for defining a compound filter (null when this kind of item has none)</summary>
		public virtual IDefineFilterForm GetDefineFilterForm(IEnumerable<CustomFilterManager<CustomCompoundFilter>> filterManagers,
			CustomCompoundFilter filterState)
		{
			return null;
		}

		/// <summary>True when the item is accepted by the current compound and location filters</summary>
		public bool Accept(T item)
		{
			return CurrentCompoundFilter.Accept(item) && CurrentLocationFilter.Accept(item);
		}

		/// <summary>True when the reference is in the current location filter</summary>
		public bool AcceptReference(VerseRef verseRef)
		{
			return CurrentLocationFilter.AcceptReference(verseRef);
		}

		public void SetCompoundFilter(CompoundFilter<T> filter, bool updateLocationFilter)
		{
			PushHistory();
			CurrentCompoundFilter = filter;
			if (updateLocationFilter)
				CurrentLocationFilter.Update(CurrentVerseRef, false);
			OnFilterChanged();
		}

		public void SetLocationFilter(LocationFilter<T> filter)
		{
			PushHistory();
			CurrentLocationFilter = filter;
			CurrentLocationFilter.Update(CurrentVerseRef, false);
			OnFilterChanged();
		}

		/// <summary>Sets the location filter accepting the references in the books</summary>
		public void UpdateBookFilter(BookSet books)
		{
			SetLocationFilter(ConvertToLocationFilter(new CustomBookFilter(false, books, "")));
		}

		/// <summary>Sets the location filter accepting the chapters of the book portion (the whole book when all are chosen)</summary>
		public void UpdateBookPortionFilter(ProjectProgress.BookPriority bookPortion, ScrVers versification)
		{
			SetLocationFilter(new BookPortionFilter<T>(bookPortion, versification, GetRefForItem));
		}

		/// <summary>Sets the location filter accepting the references from one verse to another</summary>
		public void UpdateVerseRangeFilter(VerseRef firstRef, VerseRef lastRef)
		{
			SetLocationFilter(ConvertToLocationFilter(new CustomVerseRangeFilter(false, firstRef.BBBCCCVVV, lastRef.BBBCCCVVV, "")));
		}

		/// <summary>Sets the filters accepting every item</summary>
		public void ClearAllFilters()
		{
			PushHistory();
			CurrentCompoundFilter = new CompoundFilter<T>();
			CurrentLocationFilter = GetFactoryLocationFilter(FactoryLocationFilterType.WholeBook);
			OnFilterChanged();
		}

		/// <summary>Replaces the conditions of the given kind in the current filter by the given one (null: removes them)</summary>
		public void UpdateFilter<TFilter>(TFilter filter) where TFilter : FilterComponent<T>
		{
			SetCompoundFilter(CurrentCompoundFilter.WithFilterComponent(filter), false);
		}

		/// <summary>Brings the filters up to date with the current reference</summary>
		public virtual void InitializeFilters()
		{
			CurrentLocationFilter.Update(CurrentVerseRef, true);
		}

		public void OnFilterChanged()
		{
			FilterChanged?.Invoke();
		}

		/// <summary>Tells the menus that the compound filters offered changed</summary>
		protected void OnAvailableCompoundFiltersChanged()
		{
			AvaliableCompoundFiltersChanged?.Invoke();
		}

		/// <summary>Description of the given filters (for a tool tip when long)</summary>
		public string GetFilterDescription(bool longForm, CompoundFilter<T> compoundFilter, LocationFilter<T> locationFilter)
		{
			string description = compoundFilter == null || string.IsNullOrEmpty(compoundFilter.Description)
				? AllItemsDescription : compoundFilter.Description;
			if (longForm && locationFilter != null)
				description += Environment.NewLine + locationFilter.Description;
			return description;
		}

		/// <summary>Lists the compound filters offered: the built-in, saved and unsaved ones</summary>
		public void ReloadCompoundFilters()
		{
			CompoundFilterCreateSection?.Invoke(FilterSection.Clear);
			foreach (CompoundFilter<T> filter in GetFactoryFilters())
				CompoundFilterAdded?.Invoke(GetFilterDescription(false, filter, null), filter, false);
			if (!AllowCustomCompoundFilters)
				return;

			CompoundFilterCreateSection?.Invoke(FilterSection.Saved);
			foreach (var manager in compoundFilterManagers)
			{
				manager.ReloadFilters();
				foreach (CustomCompoundFilter saved in manager.Filters)
					CompoundFilterAdded?.Invoke(saved.Description, ConvertToFilter(saved), false);
			}
			CompoundFilterCreateSection?.Invoke(FilterSection.Unsaved);
			foreach (CustomCompoundFilter unsaved in unsavedCompoundFilters)
			{
				CompoundFilter<T> filter = ConvertToFilter(unsaved);
				CompoundFilterAdded?.Invoke(GetFilterDescription(false, filter, null), filter, true);
			}
			CompoundFilterCreateSection?.Invoke(FilterSection.Custom);
		}

		/// <summary>Lists the location filters offered: the built-in, saved and unsaved ones</summary>
		public void ReloadLocationFilters()
		{
			LocationFilterCreateSection?.Invoke(FilterSection.Clear);
			var factoryFilter = GetFactoryLocationFilter(FactoryLocationFilterType.WholeBook);
			LocationFilterAdded?.Invoke(factoryFilter.Description, factoryFilter, false);
			if (DefaultLocationFilter != FactoryLocationFilterType.WholeBook)
			{
				factoryFilter = GetFactoryLocationFilter(DefaultLocationFilter);
				LocationFilterAdded?.Invoke(factoryFilter.Description, factoryFilter, false);
			}

			LocationFilterCreateSection?.Invoke(FilterSection.Saved);
			foreach (var manager in locationFilterManagers)
			{
				manager.ReloadFilters();
				foreach (CustomLocationFilterBase saved in manager.Filters.Where(IsOffered))
					LocationFilterAdded?.Invoke(saved.Description, ConvertToLocationFilter(saved), false);
			}
			LocationFilterCreateSection?.Invoke(FilterSection.Unsaved);
			foreach (CustomLocationFilterBase unsaved in unsavedLocationFilters.Where(IsOffered))
			{
				LocationFilter<T> filter = ConvertToLocationFilter(unsaved);
				LocationFilterAdded?.Invoke(filter.Description, filter, true);
			}
			LocationFilterCreateSection?.Invoke(FilterSection.Custom);
		}

		/// <summary>The location filter described by a saved one</summary>
		public LocationFilter<T> ConvertToLocationFilter(CustomLocationFilterBase filterState)
		{
			switch (filterState)
			{
				case FactoryLocationFilter factory:
					return GetFactoryLocationFilter(factory.FactoryFilterType);
				case CustomBookFilter bookFilter:
					return new BookFilter<T>(bookFilter, bookFilter.Books, GetRefForItem);
				case CustomVerseRangeFilter rangeFilter:
					return new VerseRangeFilter<T>(rangeFilter, scrTexts[0].Settings.Versification, GetRefForItem);
				default:
					throw new NotSupportedException("Location filter not supported here: " + filterState.GetType().Name);
			}
		}

		private bool IsOffered(CustomLocationFilterBase filterState)
		{
			return filterState is CustomBookFilter || filterState is FactoryLocationFilter ||
				filterState is CustomVerseRangeFilter && AllowVerseRangeFilters;
		}

		private LocationFilter<T> GetFactoryLocationFilter(FactoryLocationFilterType type)
		{
			var filterState = new FactoryLocationFilter(type);
			switch (type)
			{
				case FactoryLocationFilterType.BooksFilter:
					filterState.Description = Localizer.Str("FilterSelectionAdapter_Books", "Books in project");
					return new BookFilter<T>(filterState, AvailableBooks, GetRefForItem);
				case FactoryLocationFilterType.InScripture:
					filterState.Description = Localizer.Str("FilterSelectionAdapter_Scripture", "Scripture books");
					return new BookFilter<T>(filterState, Canon.ScriptureBooks, GetRefForItem);
				default:
					return new AllBooksFilter<T>(filterState, GetRefForItem, AllItemsDescription);
			}
		}

		private void PushHistory()
		{
			FilterBackStack.Push(new FilterSettings<T>(CurrentCompoundFilter, CurrentLocationFilter));
			FilterForwardStack.Clear();
		}

		public virtual void Dispose()
		{
			FilterChanged = null;
			AvaliableCompoundFiltersChanged = null;
			CompoundFilterAdded = null;
			CompoundFilterCreateSection = null;
			LocationFilterAdded = null;
			LocationFilterCreateSection = null;
		}
	}
}

namespace Paratext.Data.Filters
{
	/// <summary>Sections of the menus that list the filters an adapter offers</summary>
	public enum FilterSection
	{
		/// <summary>The menu is emptied</summary>
		Clear,
		/// <summary>The filters saved by name follow</summary>
		Saved,
		/// <summary>The filters used but not saved follow</summary>
		Unsaved,
		/// <summary>The entry for defining a new filter follows</summary>
		Custom,
	}

	/// <summary>
	/// A compound filter and a location filter used together (kept for going back and forth between filters).
	/// </summary>
	public class FilterSettings<T>
	{
		public FilterSettings(CompoundFilter<T> compoundFilter, LocationFilter<T> locationFilter)
		{
			CompoundFilter = compoundFilter;
			LocationFilter = locationFilter;
		}

		public CompoundFilter<T> CompoundFilter { get; }

		public LocationFilter<T> LocationFilter { get; }
	}
}

using SIL.Scripture;

namespace Paratext.Data.Filters
{
	/// <summary>FilterSelectionAdapter.Update as its callers (terms, history and parallel passages windows) call it</summary>
	public static class FilterSelectionAdapterUpdate
	{
		/// <summary>
		/// The user moved to the reference: brings the location filter up to date with it and, unless told
		/// not to, tells the list that the filter changed.
		/// </summary>
		public static void Update<T>(this FilterSelectionAdapter<T> adapter, VerseRef reference, bool shouldExecuteFilterChange = true)
		{
			adapter.CurrentVerseRef = reference;
			adapter.CurrentLocationFilter.Update(reference, false);
			if (shouldExecuteFilterChange)
				adapter.OnFilterChanged();
		}
	}
}

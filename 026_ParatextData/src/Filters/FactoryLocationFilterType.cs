namespace Paratext.Data.Filters
{
	/// <summary>
	/// The built-in location filters. Several names stand for the filter accepting every reference.
	/// </summary>
	public enum FactoryLocationFilterType
	{
		/// <summary>Every reference</summary>
		WholeBook,
		All = WholeBook,
		ShowAll = WholeBook,
		Everywhere = WholeBook,
		AllVerses = WholeBook,
		/// <summary>References in the books present in the project</summary>
		BooksFilter,
		/// <summary>References in scripture books</summary>
		InScripture,
		/// <summary>Items the user marked</summary>
		Marked,
		/// <summary>Items of a file</summary>
		File,
		/// <summary>Notes of the project</summary>
		FilterProjectComment,
		/// <summary>References outside the current one</summary>
		CurrentRefOutlier,
	}
}

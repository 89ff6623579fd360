namespace Linguistics
{
	/// <summary>
	/// Represents an itemizer of a specific type of linguistic item
	/// </summary>
	public interface Itemizer
	{
		/// <summary>
		/// Itemizes the catalog set.
		/// </summary>
		/// <param name="catalogSet">The catalog set.</param>
		void Itemize(CatalogSet catalogSet);
	}
}

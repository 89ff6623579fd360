namespace Paratext.Data.Filters
{
	/// <summary>
	/// A filter of items of type T.
	/// </summary>
	public interface IFilter<T>
	{
		string Description { get; }

		bool Accept(T item);
	}
}

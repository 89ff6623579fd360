using System.AddIn.Contract;

namespace Contracts
{
	/// <summary>
	/// A key term as it crosses the add-in boundary.
	/// </summary>
	public interface IKeyTermContract : IContract
	{
		string Term { get; }
		string Id { get; }
		IListContract<int> BcvOccurrences { get; }
		int Category { get; }
	}
}

using System.AddIn.Contract;

namespace Contracts
{
	/// <summary>
	/// One level of an add-in data file merge: the root of a list and the key of its items.
	/// </summary>
	public interface IMergeLevelContract : IContract
	{
		string Root { get; }
		string MergeKey { get; }
	}
}

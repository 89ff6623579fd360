using System.AddIn.Contract;

namespace Contracts
{
	/// <summary>
	/// How the host merges one of an add-in's data files.
	/// </summary>
	public interface IPluginDataFileMergeInfoContract : IContract
	{
		IListContract<IMergeLevelContract> MergeLevels { get; }
		bool RequiresStrictMergeOrder { get; }
	}
}

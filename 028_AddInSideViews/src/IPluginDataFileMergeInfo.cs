using System.Collections.Generic;

namespace AddInSideViews
{
	/// <summary>
	/// How the host merges one of an add-in's data files.
	/// </summary>
	public interface IPluginDataFileMergeInfo
	{
		IList<IMergeLevel> MergeLevels { get; }
		bool RequiresStrictMergeOrder { get; }
	}
}

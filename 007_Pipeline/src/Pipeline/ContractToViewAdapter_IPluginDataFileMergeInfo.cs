using System.Collections.Generic; // GENERATED CODE -- DO NOT EDIT

using System; // GENERATED CODE -- DO NOT EDIT
using System.AddIn.Pipeline; // GENERATED CODE -- DO NOT EDIT
using Contracts; // GENERATED CODE -- DO NOT EDIT

namespace Pipeline
{
	public sealed class ContractToViewAdapter_IPluginDataFileMergeInfo : ContractBase, global::AddInSideViews.IPluginDataFileMergeInfo
	{
		private readonly IPluginDataFileMergeInfoContract contract;
		private readonly ContractHandle handle;

		public ContractToViewAdapter_IPluginDataFileMergeInfo(IPluginDataFileMergeInfoContract contract)
		{
			this.contract = contract;
			this.handle = new ContractHandle(this.contract);
		}

		public IList<global::AddInSideViews.IMergeLevel> MergeLevels
		{
			get
			{
				return CollectionAdapters.ToIList<IMergeLevelContract, global::AddInSideViews.IMergeLevel>(contract.MergeLevels, Adapt.ToView<IMergeLevelContract, global::AddInSideViews.IMergeLevel, ContractToViewAdapter_IMergeLevel>, Adapt.ToContract<global::AddInSideViews.IMergeLevel, IMergeLevelContract, ViewToContractAdapter_IMergeLevel>);
			} 
		}

		public bool RequiresStrictMergeOrder
		{
			get
			{
				return contract.RequiresStrictMergeOrder;
			} 
		}

	}
}

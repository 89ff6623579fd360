using System.Collections.Generic; // GENERATED CODE -- DO NOT EDIT

using System; // GENERATED CODE -- DO NOT EDIT
using System.Globalization; // GENERATED CODE -- DO NOT EDIT
using System.Linq; // GENERATED CODE -- DO NOT EDIT
using System.AddIn.Contract; // GENERATED CODE -- DO NOT EDIT
using System.AddIn.Pipeline; // GENERATED CODE -- DO NOT EDIT
using Contracts; // GENERATED CODE -- DO NOT EDIT

namespace Pipeline
{

	[AddInAdapter]
	public sealed class ViewToContractAdapter_IPluginDataFileMergeInfo : ContractBase, IPluginDataFileMergeInfoContract
	{
		private readonly global::AddInSideViews.IPluginDataFileMergeInfo view;

		public ViewToContractAdapter_IPluginDataFileMergeInfo(global::AddInSideViews.IPluginDataFileMergeInfo view)
		{
			this.view = view;
		}

		public System.AddIn.Contract.IListContract<IMergeLevelContract> MergeLevels
		{
			get
			{
				return CollectionAdapters.ToIListContract<global::AddInSideViews.IMergeLevel, IMergeLevelContract>(view.MergeLevels, Adapt.ToContract<global::AddInSideViews.IMergeLevel, IMergeLevelContract, ViewToContractAdapter_IMergeLevel>, Adapt.ToView<IMergeLevelContract, global::AddInSideViews.IMergeLevel, ContractToViewAdapter_IMergeLevel>);
			} 
		}

		public bool RequiresStrictMergeOrder
		{
			get
			{
				return view.RequiresStrictMergeOrder;
			} 
		}

	}
}

using System; // GENERATED CODE -- DO NOT EDIT
using System.AddIn.Pipeline; // GENERATED CODE -- DO NOT EDIT
using Contracts; // GENERATED CODE -- DO NOT EDIT

namespace Pipeline
{
	public sealed class ContractToViewAdapter_IMergeLevel : ContractBase, global::AddInSideViews.IMergeLevel
	{
		private readonly IMergeLevelContract contract;
		private readonly ContractHandle handle;

		public ContractToViewAdapter_IMergeLevel(IMergeLevelContract contract)
		{
			this.contract = contract;
			this.handle = new ContractHandle(this.contract);
		}

		public string Root
		{
			get
			{
				return contract.Root;
			} 
		}

		public string MergeKey
		{
			get
			{
				return contract.MergeKey;
			} 
		}

	}
}

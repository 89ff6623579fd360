using System.Collections.Generic; // GENERATED CODE -- DO NOT EDIT

using System; // GENERATED CODE -- DO NOT EDIT
using System.AddIn.Pipeline; // GENERATED CODE -- DO NOT EDIT
using Contracts; // GENERATED CODE -- DO NOT EDIT

namespace Pipeline
{
	public sealed class ContractToViewAdapter_IKeyTerm : ContractBase, global::AddInSideViews.IKeyTerm
	{
		private readonly IKeyTermContract contract;
		private readonly ContractHandle handle;

		public ContractToViewAdapter_IKeyTerm(IKeyTermContract contract)
		{
			this.contract = contract;
			this.handle = new ContractHandle(this.contract);
		}

		public string Term
		{
			get
			{
				return contract.Term;
			} 
		}

		public string Id
		{
			get
			{
				return contract.Id;
			} 
		}

		public IList<int> BcvOccurrences
		{
			get
			{
				return CollectionAdapters.ToIList(contract.BcvOccurrences);
			} 
		}

		public int Category
		{
			get
			{
				return contract.Category;
			} 
		}

	}
}

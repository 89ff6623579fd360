using System; // GENERATED CODE -- DO NOT EDIT
using System.AddIn.Pipeline; // GENERATED CODE -- DO NOT EDIT
using Contracts; // GENERATED CODE -- DO NOT EDIT

namespace Pipeline
{
	public sealed class ContractToViewAdapter_IScrExtractor : ContractBase, global::AddInSideViews.IScrExtractor
	{
		private readonly IScrExtractorContract contract;
		private readonly ContractHandle handle;

		public ContractToViewAdapter_IScrExtractor(IScrExtractorContract contract)
		{
			this.contract = contract;
			this.handle = new ContractHandle(this.contract);
		}


		public bool IncludeVerseNumbers
		{
			set
			{
				contract.IncludeVerseNumbers = value;
			} 
		}

		public bool IncludeNotes
		{
			set
			{
				contract.IncludeNotes = value;
			} 
		}

		public string Extract(
			int startBBBCCCVVV,
			int endBBBCCCVVV)
		{
			return contract.Extract(startBBBCCCVVV, endBBBCCCVVV);
		}
	}
}

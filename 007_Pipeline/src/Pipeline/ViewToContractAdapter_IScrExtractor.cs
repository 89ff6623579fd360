using System; // GENERATED CODE -- DO NOT EDIT
using System.Globalization; // GENERATED CODE -- DO NOT EDIT
using System.Linq; // GENERATED CODE -- DO NOT EDIT
using System.AddIn.Contract; // GENERATED CODE -- DO NOT EDIT
using System.AddIn.Pipeline; // GENERATED CODE -- DO NOT EDIT
using Contracts; // GENERATED CODE -- DO NOT EDIT

namespace Pipeline
{

	[AddInAdapter]
	public sealed class ViewToContractAdapter_IScrExtractor : ContractBase, IScrExtractorContract
	{
		private readonly global::AddInSideViews.IScrExtractor view;

		public ViewToContractAdapter_IScrExtractor(global::AddInSideViews.IScrExtractor view)
		{
			this.view = view;
		}

		public bool IncludeVerseNumbers
		{
			set
			{
				view.IncludeVerseNumbers = value;
			} 
		}

		public bool IncludeNotes
		{
			set
			{
				view.IncludeNotes = value;
			} 
		}

		public string Extract(
			int startBBBCCCVVV,
			int endBBBCCCVVV)
		{
			return view.Extract(startBBBCCCVVV, endBBBCCCVVV);
		}
	}
}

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
	public sealed class ViewToContractAdapter_IKeyTerm : ContractBase, IKeyTermContract
	{
		private readonly global::AddInSideViews.IKeyTerm view;

		public ViewToContractAdapter_IKeyTerm(global::AddInSideViews.IKeyTerm view)
		{
			this.view = view;
		}

		public string Term
		{
			get
			{
				return view.Term;
			} 
		}

		public string Id
		{
			get
			{
				return view.Id;
			} 
		}

		public System.AddIn.Contract.IListContract<int> BcvOccurrences
		{
			get
			{
				return CollectionAdapters.ToIListContract(view.BcvOccurrences);
			} 
		}

		public int Category
		{
			get
			{
				return view.Category;
			} 
		}

	}
}

using System; // GENERATED CODE -- DO NOT EDIT
using System.Globalization; // GENERATED CODE -- DO NOT EDIT
using System.Linq; // GENERATED CODE -- DO NOT EDIT
using System.AddIn.Contract; // GENERATED CODE -- DO NOT EDIT
using System.AddIn.Pipeline; // GENERATED CODE -- DO NOT EDIT
using Contracts; // GENERATED CODE -- DO NOT EDIT

namespace Pipeline
{

	[AddInAdapter]
	public sealed class ViewToContractAdapter_IMergeLevel : ContractBase, IMergeLevelContract
	{
		private readonly global::AddInSideViews.IMergeLevel view;

		public ViewToContractAdapter_IMergeLevel(global::AddInSideViews.IMergeLevel view)
		{
			this.view = view;
		}

		public string Root
		{
			get
			{
				return view.Root;
			} 
		}

		public string MergeKey
		{
			get
			{
				return view.MergeKey;
			} 
		}

	}
}

using System; // GENERATED CODE -- DO NOT EDIT
using System.AddIn.Contract; // GENERATED CODE -- DO NOT EDIT

namespace Pipeline
{
	public static class Adapt
	{
		/// <summary>Convert a contract to a view</summary>
		public static TView ToView<TContract, TView, TAdapter>(TContract contract) where TContract : IContract where TAdapter : class, TView
		{
			return contract != null ? typeof(TAdapter).GetConstructor(new Type[] { typeof(TContract) }).Invoke(new object[] { contract }) as TAdapter : default(TView);
		}
		/// <summary>Convert a view to a contract</summary>
		public static TContract ToContract<TView, TContract, TAdapter>(TView view) where TContract : IContract where TAdapter : class, TContract
		{
			return view != null ? typeof(TAdapter).GetConstructor(new Type[] { typeof(TView) }).Invoke(new object[] { view }) as TAdapter : default(TContract);
		}

		/// <summary>Convert a contract to a view</summary>
		public static global::AddInSideViews.IKeyTerm ToView(Contracts.IKeyTermContract contract)
		{
			return contract != null ? new ContractToViewAdapter_IKeyTerm(contract) : (global::AddInSideViews.IKeyTerm) null;
		}
		/// <summary>Convert a view to a contract</summary>
		public static Contracts.IKeyTermContract ToContract(global::AddInSideViews.IKeyTerm view)
		{
			return view != null ? new ViewToContractAdapter_IKeyTerm(view) : (Contracts.IKeyTermContract) null;
		}
	}
}

// Stand-in for System.AddIn.Pipeline (the framework's System.AddIn.dll, which Mono does not have): the attributes that
// mark the pipeline's segments, the contracts' base with its lifetime tokens, the handle that holds a contract alive and
// the adapters between lists and list contracts that the add-in pipeline (007, 027, 028) and its host call.
using System.AddIn.Contract;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.AddIn.Pipeline
{
	/// <summary>Marks a contract the pipeline can activate an add-in through (in the Contracts folder)</summary>
	[AttributeUsage(AttributeTargets.Interface)]
	public sealed class AddInContractAttribute : Attribute
	{
	}

	/// <summary>Marks the add-in side view an add-in implements (in the AddInViews folder)</summary>
	[AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
	public sealed class AddInBaseAttribute : Attribute
	{
	}

	/// <summary>Marks an add-in side adapter: a view of the add-in to its contract (in the AddInSideAdapters folder)</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddInAdapterAttribute : Attribute
	{
	}

	/// <summary>Marks a host side adapter: a contract to the host's view of the add-in (in the HostSideAdapters folder)</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class HostAdapterAttribute : Attribute
	{
	}

	/// <summary>A name and value a segment tells the host (read from AddInToken.QualificationData)</summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
	public sealed class QualificationDataAttribute : Attribute
	{
		public QualificationDataAttribute(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; }
		public string Value { get; }
	}

	/// <summary>The base of the objects that implement a contract: it keeps the lifetime tokens handed out on it and
	/// is told when the last one is given back</summary>
	public class ContractBase : MarshalByRefObject, IContract
	{
		private readonly List<int> tokens = new List<int>();
		private int lastToken;

		public int AcquireLifetimeToken()
		{
			lock (tokens)
			{
				tokens.Add(++lastToken);
				return lastToken;
			}
		}

		public void RevokeLifetimeToken(int token)
		{
			lock (tokens)
			{
				if (!tokens.Remove(token))
					throw new InvalidOperationException("The lifetime token was not handed out by this contract");
				if (tokens.Count > 0)
					return;
			}
			OnFinalRevoke();
		}

		/// <summary>Lives until the last lifetime token is given back, not for a lease's time</summary>
		public override object InitializeLifetimeService() => null;

		/// <summary>Told when the last lifetime token is given back (the add-in process that activated the contract ends then)</summary>
		internal Action FinalRevoke;

		/// <summary>Called when the last lifetime token is given back</summary>
		protected virtual void OnFinalRevoke()
		{
			FinalRevoke?.Invoke();
		}
	}

	/// <summary>Holds a lifetime token on a contract while it lives</summary>
	public class ContractHandle : IDisposable
	{
		private readonly int token;

		public ContractHandle(IContract contract)
		{
			Contract = contract ?? throw new ArgumentNullException(nameof(contract));
			token = contract.AcquireLifetimeToken();
		}

		public IContract Contract { get; private set; }

		public void Dispose()
		{
			Contract?.RevokeLifetimeToken(token);
			Contract = null;
		}
	}

	/// <summary>Adapts lists to list contracts and back, converting each item as it crosses</summary>
	public static class CollectionAdapters
	{
		public static IList<T> ToIList<T>(IListContract<T> collection)
		{
			return ToIList(collection, item => item, item => item);
		}

		public static IList<TView> ToIList<TContract, TView>(IListContract<TContract> collection,
			Converter<TContract, TView> contractViewAdapter, Converter<TView, TContract> viewContractAdapter)
		{
			return collection == null ? null : new ContractList<TContract, TView>(collection, contractViewAdapter, viewContractAdapter);
		}

		public static IListContract<T> ToIListContract<T>(IList<T> collection)
		{
			return ToIListContract(collection, item => item, item => item);
		}

		public static IListContract<TContract> ToIListContract<TView, TContract>(IList<TView> collection,
			Converter<TView, TContract> viewContractAdapter, Converter<TContract, TView> contractViewAdapter)
		{
			return collection == null ? null : new ListContract<TView, TContract>(collection, viewContractAdapter, contractViewAdapter);
		}

		/// <summary>A list contract over a list of views</summary>
		private sealed class ListContract<TView, TContract> : ContractBase, IListContract<TContract>
		{
			private readonly IList<TView> list;
			private readonly Converter<TView, TContract> toContract;
			private readonly Converter<TContract, TView> toView;

			public ListContract(IList<TView> list, Converter<TView, TContract> toContract, Converter<TContract, TView> toView)
			{
				this.list = list;
				this.toContract = toContract;
				this.toView = toView;
			}

			public int GetCount() => list.Count;
			public bool GetIsReadOnly() => list.IsReadOnly;
			public TContract GetItem(int index) => toContract(list[index]);
			public void SetItem(int index, TContract value) => list[index] = toView(value);
			public void Add(TContract item) => list.Add(toView(item));
			public void Insert(int index, TContract item) => list.Insert(index, toView(item));
			public bool Remove(TContract item) => list.Remove(toView(item));
			public void RemoveAt(int index) => list.RemoveAt(index);
			public void Clear() => list.Clear();
			public bool Contains(TContract item) => list.Contains(toView(item));
			public int IndexOf(TContract item) => list.IndexOf(toView(item));
		}

		/// <summary>A list of views over a list contract; it holds the contract alive while it lives</summary>
		private sealed class ContractList<TContract, TView> : IList<TView>
		{
			private readonly IListContract<TContract> contract;
			private readonly ContractHandle handle;
			private readonly Converter<TContract, TView> toView;
			private readonly Converter<TView, TContract> toContract;

			public ContractList(IListContract<TContract> contract, Converter<TContract, TView> toView, Converter<TView, TContract> toContract)
			{
				this.contract = contract;
				handle = new ContractHandle(contract);
				this.toView = toView;
				this.toContract = toContract;
			}

			public int Count => contract.GetCount();
			public bool IsReadOnly => contract.GetIsReadOnly();

			public TView this[int index]
			{
				get { return toView(contract.GetItem(index)); }
				set { contract.SetItem(index, toContract(value)); }
			}

			public void Add(TView item) => contract.Add(toContract(item));
			public void Insert(int index, TView item) => contract.Insert(index, toContract(item));
			public bool Remove(TView item) => contract.Remove(toContract(item));
			public void RemoveAt(int index) => contract.RemoveAt(index);
			public void Clear() => contract.Clear();
			public bool Contains(TView item) => contract.Contains(toContract(item));
			public int IndexOf(TView item) => contract.IndexOf(toContract(item));

			public void CopyTo(TView[] array, int arrayIndex)
			{
				foreach (TView item in this)
					array[arrayIndex++] = item;
			}

			public IEnumerator<TView> GetEnumerator() => Enumerable.Range(0, Count).Select(i => this[i]).GetEnumerator();
			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
		}
	}
}

// Stand-in for System.AddIn.Contract (the framework's System.AddIn.Contract.dll, which Mono does not have): the base
// of every contract and the list contract, with the members the add-in pipeline (007, 027) and its host call.
using System.Collections.Generic;

namespace System.AddIn.Contract
{
	/// <summary>The base of the contracts that cross the add-in boundary: a contract lives while a lifetime token on it
	/// is held</summary>
	public interface IContract
	{
		int AcquireLifetimeToken();
		void RevokeLifetimeToken(int token);
	}

	/// <summary>A list that crosses the add-in boundary</summary>
	public interface IListContract<T> : IContract
	{
		int GetCount();
		bool GetIsReadOnly();
		T GetItem(int index);
		void SetItem(int index, T value);
		void Add(T item);
		void Insert(int index, T item);
		bool Remove(T item);
		void RemoveAt(int index);
		void Clear();
		bool Contains(T item);
		int IndexOf(T item);
	}
}

using System.Collections.Generic;

namespace AddInSideViews
{
	/// <summary>
	/// A key term as an add-in sees it: its term, id, category and the references (BBBCCCVVV) it occurs at.
	/// </summary>
	public interface IKeyTerm
	{
		string Term { get; }
		string Id { get; }
		IList<int> BcvOccurrences { get; }
		int Category { get; }
	}
}

using System;

namespace Paratext.Data.Filters
{
	/// <summary>How the user closed a dialog defining a filter</summary>
	public enum DialogResultAdapter
	{
		OK,
		Cancel,
		Abort,
	}

	/// <summary>
	/// A dialog where the user defines a compound filter (and may save it by name).
	/// </summary>
	public interface IDefineFilterForm : IDisposable
	{
		DialogResultAdapter ShowDialog();

		/// <summary>The filter the user defined or chose</summary>
		CustomCompoundFilter SelectedFilter { get; }

		/// <summary>True when the selected filter is saved by name</summary>
		bool CurrentFilterSaved { get; }
	}
}

using System;

namespace Paratext.Data.ParallelPassages
{
	/// <summary>State of a verse of a parallel passage in a project.</summary>
	[Flags]
	public enum PassageStates
	{
		None = 0,
		/// <summary>Not yet approved.</summary>
		UncheckedText = 1,
		/// <summary>Approved, and not changed since.</summary>
		CheckedText = 2,
		/// <summary>Changed since it was approved.</summary>
		Changed = 4,
		/// <summary>Approved, but changed since.</summary>
		OutdatedText = CheckedText | Changed,
		/// <summary>The verse has no text yet.</summary>
		MissingText = 8,
		/// <summary>The book is not among those the project works on.</summary>
		IgnoredText = 16,
		Checked = CheckedText
	}
}

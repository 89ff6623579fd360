using System.Collections.Concurrent;

namespace Paratext.Data.Terms.Filters
{
	public enum OccurrenceAcceptanceState
	{
		/// <summary>
		/// Rejected is kept separate from the two range-based exclusions below.
		/// </summary>
		Accepted,
		Rejected,
		OutsideVerseRange,
		OutsideCreatedBooks
	}
	public enum TermsFactoryFilterType
	{
		/// <summary>
		/// All applies no restriction; the others each select terms by one condition.
		/// </summary>
		All,
		Missing,
		Denied,
		OldNotes,
		Glossary,
		UnresolvedNotes,
		UnreadNotes,
		/// <summary>The window's filters cleared (every term)</summary>
		Integrated = All,
		/// <summary>The remaining work of the progress tasks: rendering notes not resolved, renderings not found</summary>
		Uncovered = UnresolvedNotes,
		Unapproved = Missing
	}
}

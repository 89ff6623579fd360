using System.Runtime.CompilerServices;
using Paratext.Data.Terms;

namespace Paratext.Data.Terms.Filters
{
	/// <summary>
	/// Implementations supply rendering counts per term for filters.
	/// </summary>
	public interface IRenderingCountsProvider
	{
		/// <summary>
		/// Returns counts for a target rendering for a term.
		/// </summary>
		RenderingCounts GetCountsFor(Term term);
	}
}

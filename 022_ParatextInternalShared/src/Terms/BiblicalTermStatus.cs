/*
 * Enumerates three term states: some missing, all found, or found-or-denied.
 */
using Paratext.Data.Terms;

namespace Paratext.Data.Terms
{
	// === enum
	public enum BiblicalTermStatus
	{
		SomeMissing,
		AllFound,
		AllFoundOrDenied,
	}
}

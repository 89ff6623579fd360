/*
 * Enumerates three reload levels: none, full reload, invalidate only.
 */
using Paratext.Data.Terms;
using PtxUtils;

namespace Paratext.Data.Terms.Filters
{
	public enum ReloadState
	{
		None,
		FullReload,
		InvalidateOnly
	}
}

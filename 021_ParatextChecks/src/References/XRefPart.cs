/*
 * Pairs an origin verse with its target ranges. FilterByScope removes, in place, every target
 * whose start book is not in an included testament or the deuterocanon.
 */
using SIL.Scripture;
using Paratext.Data;
using System.Collections.Generic;

namespace Paratext.Checks.References
{
	public sealed class XRefPart
	{
		public readonly VerseRef Origin;
		public readonly List<VerseRange> Targets;

		public XRefPart(VerseRef origin, List<VerseRange> targets)
		{
			Origin = origin;
			Targets = targets;
		}

		internal void FilterByScope(bool includeOT, bool includeNT, bool includeDC)
		{
			// Walking backwards keeps the remaining indices valid while items are removed.
			for (int i = Targets.Count - 1; i >= 0; i--)
			{
				VerseRange v = Targets[i];
				if ((Canon.IsBookOT(v.Start.BookNum) && includeOT) ||
					(Canon.IsBookNT(v.Start.BookNum) && includeNT) ||
					(Canon.IsBookDC(v.Start.BookNum) && includeDC))
					continue;
				Targets.RemoveAt(i);
			}
		}
	}
}

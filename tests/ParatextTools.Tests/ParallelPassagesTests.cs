/*
 * Checks how ParallelPassageAccessor handles the two parallel sets headed by MRK 1:3: one among
 * the gospels only and one that adds the Old Testament source. Under the All filter, only the
 * mixed set is accepted, so the verse is offered once. The gospels-only set is still accepted
 * under the Gospels filter, and FindRelatedPassage leads from it to the mixed set.
 */
using System.Linq;
using NUnit.Framework;
using Paratext.ParallelPassages;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class ParallelPassagesTests
	{
		[Test]
		public void GospelParallelIsOfferedOnceWithItsOldTestamentSource()
		{
			var headedByMark = ParallelPassageAccessor.GetAllPassages().Where(p => p.Reference.ToString() == "MRK 1:3").ToList();
			// Single throws if either kind is missing or repeated, so this also asserts that there
			// is exactly one set of each kind.
			var mixed = headedByMark.Single(p => p.PassageType == ParallelPassageFilter.NTtoOT);
			var gospelsOnly = headedByMark.Single(p => p.PassageType == ParallelPassageFilter.NTtoNT);

			Assert.That(ParallelPassageAccessor.FindRelatedPassage(gospelsOnly, ParallelPassageFilter.NTtoOT).Verses, Is.EqualTo(mixed.Verses));
			Assert.That(ParallelPassageAccessor.AcceptPassage(gospelsOnly, ParallelPassageFilter.All), Is.False);
			Assert.That(ParallelPassageAccessor.AcceptPassage(mixed, ParallelPassageFilter.All), Is.True);
			Assert.That(ParallelPassageAccessor.AcceptPassage(gospelsOnly, ParallelPassageFilter.Gospels), Is.True);
		}
	}
}

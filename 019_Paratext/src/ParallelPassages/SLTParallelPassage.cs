using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using SIL.Scripture;

namespace Paratext.ParallelPassages
{
	/// <summary>
	/// A parallel passage of the catalogue, headed by one of its verses: the verses (the head among them) that tell
	/// the same thing, each with how closely it parallels the others in the original language.
	/// </summary>
	public class SLTParallelPassage
	{
		/// <summary>A verse of the passage and its parallelism in the original language text</summary>
		public class VersesWithParallels
		{
			public readonly VerseRef Verse;
			public readonly string Parallel;

			public VersesWithParallels(VerseRef verse, string parallel)
			{
				Verse = verse;
				Parallel = parallel;
			}
		}

		public readonly List<VersesWithParallels> VersesAndParallels;

		public SLTParallelPassage(VerseRef reference, List<VersesWithParallels> versesWithParallels)
		{
			Reference = reference;
			VersesAndParallels = versesWithParallels;
			Verses = versesWithParallels.Select(v => v.Verse).ToList();
			bool anyOT = Verses.Any(v => Canon.IsBookOT(v.BookNum));
			bool anyNT = Verses.Any(v => Canon.IsBookNT(v.BookNum));
			PassageType = anyOT && anyNT ? ParallelPassageFilter.NTtoOT : anyOT ? ParallelPassageFilter.OTtoOT : ParallelPassageFilter.NTtoNT;
		}

		/// <summary>The head verse</summary>
		public VerseRef Reference { get; }

		/// <summary>The head verse, as the catalogue gives it (a verse range where it names one)</summary>
		public VerseRef FullHeadReference => Reference;

		/// <summary>Every verse of the passage, the head among them, in catalogue order</summary>
		public List<VerseRef> Verses { get; }

		/// <summary>Old Testament only, New Testament only, or both</summary>
		public ParallelPassageFilter PassageType { get; }

		public override string ToString() => string.Join("; ", Verses);
	}
}

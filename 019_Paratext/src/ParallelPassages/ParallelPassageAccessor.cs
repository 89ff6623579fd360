/*
 * Loads parallel-passage data from an XML file under the Paratext base folder, caches it as sorted
 * passages, and answers filter and cross-type lookups over that list. GetAllPassages fills the
 * passage cache once. FindRelatedPassage builds one of four direction maps on first use. Each map
 * is built by CreatePassageMap over a shared index keyed by head reference. All caches are static
 * and never cleared, so later changes to the XML file are not seen after the first load.
 */
#nullable enable
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using PtxUtils;
using SIL.Scripture;
using Paratext.Data;

// ReSharper disable once CheckNamespace
namespace Paratext.ParallelPassages
{
	public static class ParallelPassageAccessor
	{
		private const string fileName = "ParallelPassages.xml";
		private const string folder = "ParallelPassages";

		/// <summary>
		/// Null until the first GetAllPassages call. After that it is returned as is, so callers
		/// share one list instance.
		/// </summary>
		private static List<SLTParallelPassage>? cachedPassages;
		/// <summary>
		/// Each of these four maps is built on first use by its own branch in FindRelatedPassage
		/// and then reused.
		/// </summary>
		private static Dictionary<SLTParallelPassage, SLTParallelPassage>? mixedPassagesToOldTestmentPassages;
		private static Dictionary<SLTParallelPassage, SLTParallelPassage>? oldTestamentPassagesToMixedPassages;
		private static Dictionary<SLTParallelPassage, SLTParallelPassage>? mixedPassagesToNewTestmentPassages;
		private static Dictionary<SLTParallelPassage, SLTParallelPassage>? newTestamentPassagesToMixedPassages;
		private static Dictionary<VerseRef, List<SLTParallelPassage>>? passagesByReference;

		public static List<SLTParallelPassage> GetAllPassages()
		{
			if (cachedPassages != null)
				return cachedPassages;
			// Verse strings in the file are parsed with the Original versification throughout this
			// method.
			ParallelPassagesList data = Memento.GetXml<ParallelPassagesList>(Path.Combine(ParatextInfo.BaseFolder, folder, fileName));

			Dictionary<string, SLTParallelPassage> passages = new Dictionary<string, SLTParallelPassage>();
			foreach (ParallelPassageSet passageSet in data.SerializablePassages)
			{
				// Every verse in a set becomes the head of its own passage. A set of three verses
				// gives three passages, each holding all three verses.
				for (int index = 0; index < passageSet.VerseParallel.Count; index++)
				{
					VerseRef verseRef = new VerseRef(passageSet.VerseParallel[index].VerseStr, ScrVers.Original);
					var parallels = passageSet.VerseParallel.Select(vp => new VerseRef(vp.VerseStr, ScrVers.Original)).ToList();
					// The key includes the head, so passages from one set stay distinct. An
					// identical head and verse list from another set overwrites the earlier entry.
					var key = CreateKey(verseRef, parallels);
					var vwp = passageSet.VerseParallel.Select(vp =>
						new SLTParallelPassage.VersesWithParallels(new VerseRef(vp.VerseStr, ScrVers.Original), vp.HebParallel ?? vp.GrkParallel)).ToList();
					passages[key] = new SLTParallelPassage(verseRef, vwp);
				}
			}
			cachedPassages = passages
				.Select(pm => pm.Value)
				.OrderBy(passage => passage.Reference)
				.ThenBy(passage => passage.Verses.First(verse => !verse.Equals(passage.FullHeadReference)))
				.ToList();
			return cachedPassages;
		}

		public static SLTParallelPassage? FindRelatedPassage(SLTParallelPassage srcPassage, ParallelPassageFilter desiredPassage)
		{
			// Only these four source and target type pairs have maps. Any other pair returns null.
			if (srcPassage.PassageType == ParallelPassageFilter.NTtoOT && desiredPassage == ParallelPassageFilter.OTtoOT)
			{
				if (mixedPassagesToOldTestmentPassages == null)
					mixedPassagesToOldTestmentPassages = CreatePassageMap(
						ParallelPassageFilter.NTtoOT, ParallelPassageFilter.OTtoOT, vref => Canon.IsBookOT(vref.BookNum));
				return mixedPassagesToOldTestmentPassages.TryGetValue(srcPassage, out var newPassage) ? newPassage : null;
			}

			if (srcPassage.PassageType == ParallelPassageFilter.OTtoOT && desiredPassage == ParallelPassageFilter.NTtoOT)
			{
				if (oldTestamentPassagesToMixedPassages == null)
					oldTestamentPassagesToMixedPassages = CreatePassageMap(
						ParallelPassageFilter.OTtoOT, ParallelPassageFilter.NTtoOT, vref => Canon.IsBookOT(vref.BookNum));
				return oldTestamentPassagesToMixedPassages.TryGetValue(srcPassage, out var newPassage) ? newPassage : null;
			}

			if (srcPassage.PassageType == ParallelPassageFilter.NTtoOT && desiredPassage == ParallelPassageFilter.NTtoNT)
			{
				if (mixedPassagesToNewTestmentPassages == null)
					mixedPassagesToNewTestmentPassages = CreatePassageMap(
						ParallelPassageFilter.NTtoOT, ParallelPassageFilter.NTtoNT, vref => Canon.IsBookNT(vref.BookNum));
				return mixedPassagesToNewTestmentPassages.TryGetValue(srcPassage, out var newPassage) ? newPassage : null;
			}

			if (srcPassage.PassageType == ParallelPassageFilter.NTtoNT && desiredPassage == ParallelPassageFilter.NTtoOT)
			{
				if (newTestamentPassagesToMixedPassages == null)
					newTestamentPassagesToMixedPassages = CreatePassageMap(
						ParallelPassageFilter.NTtoNT, ParallelPassageFilter.NTtoOT, vref => Canon.IsBookNT(vref.BookNum));
				return newTestamentPassagesToMixedPassages.TryGetValue(srcPassage, out var newPassage) ? newPassage : null;
			}

			return null;
		}

		private static Dictionary<SLTParallelPassage, SLTParallelPassage> CreatePassageMap(
			ParallelPassageFilter srcPassageType,
			ParallelPassageFilter destPassageType,
			System.Func<VerseRef, bool> verseSelector)
		{
			if (passagesByReference == null)
			{
				// Index of all passages by head reference, shared by every map built here.
				passagesByReference = new Dictionary<VerseRef, List<SLTParallelPassage>>();
				foreach (var passage in GetAllPassages())
				{
					if (!passagesByReference.TryGetValue(passage.Reference, out var list))
					{
						list = new List<SLTParallelPassage>();
						passagesByReference[passage.Reference] = list;
					}
					list.Add(passage);
				}
			}

			var result = new Dictionary<SLTParallelPassage, SLTParallelPassage>();
			var srcPassages = GetAllPassages().Where(p => p.PassageType == srcPassageType);
			foreach (var srcPassage in srcPassages)
			{
				// Mixed passages are reduced to the verses of one testament, chosen by
				// verseSelector, before comparison. For example, with the OT selector a mixed
				// passage of one NT verse and two OT verses keeps the two OT verses.
				var normalizedSrcVerses = srcPassageType == ParallelPassageFilter.NTtoOT
					? srcPassage.Verses.Where(verseSelector).ToList()
					: srcPassage.Verses;
				// Fewer than two remaining verses cannot form a same-testament parallel, so no
				// mapping is made.
				if (normalizedSrcVerses.Count() < 2)
				{
					continue;
				}

				// For each verse in the normalized set, find destination passages that contain the same verse.
				foreach (var v in normalizedSrcVerses)
				{
					// Each normalized verse is looked up as a head, because every verse of a set
					// also heads a passage.
					var candidates = passagesByReference[v];
					foreach (var dest in candidates.Where(p => p.PassageType == destPassageType))
					{
						var normalizedDestVerses = destPassageType == ParallelPassageFilter.NTtoOT
							? dest.Verses.Where(verseSelector).ToList()
							: dest.Verses;
						if (normalizedDestVerses.Count != normalizedSrcVerses.Count) continue;
						// Equal counts plus containment mean the two verse sets match regardless
						// of order.
						if (!normalizedSrcVerses.All(normalizedDestVerses.Contains)) continue;

						result[srcPassage] = dest;
						// This only ends the candidate loop for this verse. A later verse that
						// finds a match overwrites the entry, so the last match wins.
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// The result depends on verse order, and a verse may appear twice, once as head and once
		/// in the list.
		/// </summary>
		private static string CreateKey(VerseRef headVerse, List<VerseRef> verses)
		{
			var sb = new StringBuilder();
			sb.Append(headVerse);
			foreach (var verse in verses)
			{
				sb.Append(";")
					.Append(verse);
			}

			return sb.ToString();
		}

		public static bool IsSamePassage(SLTParallelPassage p1, SLTParallelPassage p2)
		{
			// This returns false even when both are null.
			if (p1 == null || p2 == null) return false;

			return CreateKey(p1.Reference, p1.Verses) == CreateKey(p2.Reference, p2.Verses);
		}

		public static bool AcceptPassage(SLTParallelPassage passage, ParallelPassageFilter filter)
		{
			switch (filter)
			{
				case ParallelPassageFilter.NTtoOT:
				case ParallelPassageFilter.NTtoNT:
				case ParallelPassageFilter.OTtoOT:
					return passage.PassageType == filter;
				case ParallelPassageFilter.Gospels:
					// Book numbers 40, 41 and 42 are Matthew, Mark and Luke in the standard canon
					// numbering.
					return passage.PassageType == ParallelPassageFilter.NTtoNT && AllReferencesInSynopticGospels(passage);
				default:
				{
					// For any other filter, OT-only and NT-only passages that map to a mixed
					// passage are rejected. Everything else is accepted.
					if ((passage.PassageType == ParallelPassageFilter.OTtoOT || passage.PassageType == ParallelPassageFilter.NTtoNT) &&
						ParallelPassageAccessor.FindRelatedPassage(passage, ParallelPassageFilter.NTtoOT) != null)
					{
						return false;
					}

					return true;
				}
			}
		}

		private static bool AllReferencesInSynopticGospels(SLTParallelPassage passage)
		{
			return passage.Verses.All(verse => verse.BookNum == 40 || verse.BookNum == 41 || verse.BookNum == 42);
		}
	}
}

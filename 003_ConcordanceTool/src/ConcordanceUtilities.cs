using System;
using System.Collections.Generic;
using Paratext.Data;
using ConcordanceTool.CutStrings;

using NetLoc;
using ConcordanceTool.Data;
using PtxUtils.Progress;
using CBUtilities;
using PtxUtils;

namespace ConcordanceTool
{
	/// <summary>
	/// Useful from multiple places, but not part of any one type. Eventually we need to move methods that only
	/// use one type to be instance members of that type.
	/// </summary>
	public static class ConcordanceUtilities
	{
		/// <summary>
		///  Creates a concordance for output, putting in the quotations from the model concordance.
		/// </summary>
		public static Concordance CreateConcordance(HexId prjTextId, string prjTextName, CustomCanon canon,
			Concordance mdlConc, int prjPhraseLen, bool autoAllocate)
		{
			ConcGlosser glosser = new ConcGlosser(mdlConc, prjTextId, prjTextName, canon, prjPhraseLen, autoAllocate);
			return glosser.GlossConcordance();
		}

		/// <summary>
		/// Auto-cut the strings for the entire concordance. It orders the entries by Bible order.
		/// </summary>
		/// <param name="conc"></param>
		/// <param name="textSource"></param>
		/// <param name="allEntries"></param>
		public static void AutoCutStrings(Concordance conc, TextSource textSource, List<ConcEntry> allEntries)
		{
			AutoStringCutter cutter = new AutoStringCutter(conc, textSource, PunctuationData.CreateDefault());
			CutWordAnalyzer analyzer = new CutWordAnalyzer(conc, textSource);
			// The session has two steps: one after the punctuation pass and one for the word pass.
			using (IProgressSession progSess = Progress.Mgr.StartTask(0, 2, Localizer.Str("ConcordanceUtilities_1", "Automatically selecting quotations")))
			{
				// Cancellation is checked once before any entry is changed.
				CBCancelledException.CheckCancel();
				Progress.Mgr.ForEach(allEntries, delegate (ConcEntry entry)
				{
					// The first pass uses only punctuation, with 0.2 as its argument. Entries cut
					// by hand are never recut.
					if (!entry.ManualCut)
						cutter.CutEntry(entry, 0.2);
					analyzer.AnalyzeEntry(entry); // does not need the cut strings, so it doesn't matter if they are already cut.
				}, Localizer.Str("ConcordanceUtilities_2", "Selecting quotations based on punctuation"));
				progSess.Incr(1);
				// Word data is built from every entry after the first pass, so the second pass can
				// use it.
				cutter.CutWordData = analyzer.GenerateCutWordData();

				// The second pass cuts again with 0.0, now that the word data is set. Manual cuts
				// are still skipped.
				Progress.Mgr.ForEach(allEntries, delegate (ConcEntry entry)
				{
					if (!entry.ManualCut)
						cutter.CutEntry(entry, 0.0);
				}, Localizer.Str("ConcordanceUtilities_3", "Selecting quotations based on words"));
			}
		}

		/// <summary>
		/// Get a list of entries sorted by topic name then bible order.
		/// </summary>
		/// <param name="conc"></param>
		/// <returns></returns>
		public static List<ConcEntry> GetSortedEntries(Concordance conc)
		{
			// The topics are copied so that sorting does not reorder conc.Topics.
			List<ConcTopic> topics = new List<ConcTopic>(conc.Topics);
			topics.Sort(new TopicComparer(conc));
			List<ConcEntry> result = new List<ConcEntry>();
			EntryComparer ec = new EntryComparer(conc.Canon);
			foreach (ConcTopic t in topics)
			{
				// Each topic's entries are copied and sorted, so the topic's own list keeps its
				// order.
				List<ConcEntry> entries = new List<ConcEntry>(t.Entries);
				entries.Sort(ec);
				result.AddRange(entries);
			}
			return result;
		}
	}
}

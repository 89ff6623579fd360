/*
 * Guesses whether a word list is inflected by prefixes, suffixes, both or neither, by repeatedly
 * reweighting every candidate stem/affix cut of each word. IterateN fills the shared fields ws,
 * pc, frag1 and frag2 for one cut direction, and GetFinalSplits reads those same fields, so it
 * must run before the next IterateN resets them. Analyse runs a prefix pass and a suffix pass over
 * the words, then cuts the stems of the stronger direction in the other direction. GuessMorphType
 * turns the combined analyses into a MorphTypes value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;

namespace Linguistics
{
	public class EMMorphAnalyzer
	{
		private class Analysis
		{
			public string Stem;
			public string Prefix;
			public string Suffix;

			/// <summary>
			/// Renders as prefix&lt;stem&gt;suffix, e.g. "un&lt;do&gt;ing"; a null affix drops its
			/// bracket.
			/// </summary>
			public override string ToString()
			{
				return (Prefix != null ? Prefix + "<" : "") + Stem + (Suffix != null ? ">" + Suffix : "");
			}
		}

		/// <summary>
		/// Cuts keep a stem of at least 3 characters and an affix of at most 6, so words under 3
		/// characters get no candidates.
		/// </summary>
		private const int minStemLen = 3;
		private const int maxInflLen = 6;
		private readonly List<string> words;
		private Dictionary<string, Frag> frag1;
		private Dictionary<string, Frag> frag2;
		private string[] ws;
		/// <summary>
		/// pc[wi][ai] weighs the ai-th candidate the splitter returns for ws[wi]; indexes line up
		/// because the splitter yields candidates in the same order on every call.
		/// </summary>
		private double[][] pc;
		private int nosplit;
		private int processedWords;
		/// <summary>
		/// Fixed seed, so the random starting weights, and thus the results, repeat from run to
		/// run.
		/// </summary>
		private readonly Random rand = new Random(0);
		private double suffixRate;
		private double prefixRate;

		public EMMorphAnalyzer(IEnumerable<string> words)
		{
			this.words = new List<string>(words);
		}

		public MorphTypes GuessMorphType()
		{
			List<Analysis> analyses = Analyse();

			if (analyses.Count == 0)
				return MorphTypes.None;

			// Extra analyses per distinct stem+suffix form: 10 analyses over 6 forms give 10/6 − 1
			// ≈ 0.67.
			double suffPerTreePerStem =
				analyses.Count / (double) analyses.Select(a => a.Stem + a.Suffix).Distinct().Count() - 1.0;
			double prefPerTreePerStem = analyses.Count /
				(double) analyses.Select(a => a.Prefix + a.Stem).Distinct().Count() -
				1.0;
			if (suffPerTreePerStem > 0.4 && prefPerTreePerStem > 0.4)
				return MorphTypes.Affix;
			if (suffPerTreePerStem > 0.4)
				return MorphTypes.Prefix;
			if (prefPerTreePerStem > 0.4)
				return MorphTypes.Suffix;
			return MorphTypes.None;
		}

		private List<Analysis> Analyse()
		{
			using (IProgressSession progress =
				Progress.Mgr.StartTask(0, 3, Localizer.Str("Pre-analysing morphology")))
			{
				// Each rate is the share of words that still have a surviving candidate after the
				// tenth pass.
				prefixRate = IterateN(10, words, PrefixSplit);
				List<Split> prefSplits = GetFinalSplits(PrefixSplit);
				progress.Incr(1);
				suffixRate = IterateN(10, words, SuffixSplit);
				List<Split> suffSplits = GetFinalSplits(SuffixSplit);
				progress.Incr(1);

				if (suffixRate < 0.4 && prefixRate < 0.4)
				{
					return words.Select(w => new Analysis { Stem = w }).ToList();
				}

				// The re-cut stems are distinct, so each appears once as an Item, and ToDictionary
				// and the lookups by ss.Stem find exactly one entry.
				if (suffixRate > prefixRate)
				{
					var suffStems = suffSplits.Select(s => s.Stem).Distinct().ToList();
					prefixRate = IterateN(10, suffStems, PrefixSplit);
					prefSplits = GetFinalSplits(PrefixSplit);
					Dictionary<string, Split> prefSplitDict = prefSplits.ToDictionary(s => s.Item);
					return suffSplits.Select(ss => new Analysis
					{
						Suffix = ss.Infl,
						Prefix = prefSplitDict[ss.Stem].Infl,
						Stem = prefSplitDict[ss.Stem].Stem
					}).ToList();
				}
				else
				{
					var prefStems = prefSplits.Select(s => s.Stem).Distinct().ToList();
					suffixRate = IterateN(10, prefStems, SuffixSplit);
					suffSplits = GetFinalSplits(SuffixSplit);
					Dictionary<string, Split> suffSplitDict = suffSplits.ToDictionary(s => s.Item);
					return prefSplits.Select(ss => new Analysis
					{
						Prefix = ss.Infl,
						Suffix = suffSplitDict[ss.Stem].Infl,
						Stem = suffSplitDict[ss.Stem].Stem
					}).ToList();
				}
			}
		}

		/// <summary>
		/// Takes each word's highest weight from the last pass, which is not renormalized
		/// afterwards; a best weight of 0.3 or less, or no candidates, leaves the word whole with a
		/// null Infl. It needs the same splitter as the preceding IterateN.
		/// </summary>
		private List<Split> GetFinalSplits(Func<string, List<Split>> splitter)
		{
			List<Split> splits = new List<Split>();
			for (int wi = 0; wi < ws.Length; wi++)
			{
				List<Split> analysis = splitter(ws[wi]);
				double max = 0;
				int mj = -1;
				for (int ai = 0; ai < analysis.Count; ai++)
				{
					if (pc[wi][ai] > max || mj == -1)
					{
						max = pc[wi][ai];
						mj = ai;
					}
				}

				Split split;
				if (mj != -1 && max > 0.3)
				{
					split = analysis[mj];
				}
				else
				{
					split = new Split { Item = ws[wi], Stem = ws[wi], Infl = null };
				}

				splits.Add(split);
			}
			return splits;
		}

		private class Split
		{
			public string Item;
			public string Stem;
			public string Infl;
		}

		/// <summary>
		/// For "walking" yields wal|king, walk|ing, walki|ng, walkin|g and walking with an empty
		/// suffix; cuts that would leave more than 6 suffix characters are skipped.
		/// </summary>
		private List<Split> SuffixSplit(string s)
		{
			var splits = new List<Split>(s.Length);
			for (int i = minStemLen; i <= s.Length; i++)
			{
				if (s.Length - i > maxInflLen)
					continue;
				string stem = (i == s.Length ? s : s.Substring(0, i));
				string infl = (i == s.Length ? "" : s.Substring(i));
				splits.Add(new Split { Item = s, Stem = stem, Infl = infl });
			}
			return splits;
		}

		private List<Split> PrefixSplit(string s)
		{
			var splits = new List<Split>(s.Length);
			var us = UnicodeString.Create(s);
			for (int i = minStemLen; i <= us.Length; i++)
			{
				if (us.Length - i > maxInflLen)
					continue;
				string stem = (string)(i == us.Length ? us : us.Substring(us.Length - i));
				string infl = (i == us.Length ? "" : (string)us.Substring(0, us.Length - i));
				splits.Add(new Split { Item = s, Stem = stem, Infl = infl });
			}
			return splits;
		}

		private void InitIterations(List<string> items)
		{
			ws = items.ToArray();
			pc = new double[items.Count][];
			frag1 = new Dictionary<string, Frag>();
			frag2 = new Dictionary<string, Frag>();
		}

		private double IterateN(int n, List<string> items, Func<string, List<Split>> splitter)
		{
			InitIterations(items);

			for (int i = 0; i < n; i++)
				Iterate(splitter);
			return ((double) processedWords - nosplit) / processedWords;
		}

		private void Iterate(Func<string, List<Split>> splitter)
		{
			// Seeds weights in [0.2, 0.8) on the first pass and scales each word's weights to sum
			// to 1; a total of 0.01 or less counts the word as unsplit.
			nosplit = 0;
			processedWords = 0;
			for (int wi = 0; wi < ws.Length; wi++)
			{
				List<Split> analysis = splitter(ws[wi]);
				if (pc[wi] == null)
				{
					pc[wi] = new double[analysis.Count];
					for (int pci = 0; pci < analysis.Count; pci++)
					{
						pc[wi][pci] = rand.NextDouble() * 0.6 + 0.2; // initialize to some random value
					}
				}
				double total = 0;
				for (int pci = 0; pci < pc[wi].Length; pci++)
					total += pc[wi][pci];
				if (total > 0.01)
				{
					for (int pci = 0; pci < pc[wi].Length; pci++)
						pc[wi][pci] /= total;
				}
				else
				{
					nosplit++;
				}

				processedWords++;
			}

			// frag1 (per stem) and frag2 (per affix) gather N, the candidates weighing at least
			// 0.01, and X, the sum of their weights.
			frag1.Clear();
			frag2.Clear();
			for (int wi = 0; wi < ws.Length; wi++)
			{
				List<Split> analysis = splitter(ws[wi]);
				for (int ai = 0; ai < analysis.Count; ai++)
				{
					Split split = analysis[ai];
					if (pc[wi][ai] < 0.01)
						continue;

					Frag f1;
					if (!frag1.TryGetValue(split.Stem, out f1))
					{
						f1 = new Frag(split.Stem);
						frag1[split.Stem] = f1;
					}

					Frag f2;
					if (!frag2.TryGetValue(split.Infl, out f2))
					{
						f2 = new Frag(split.Infl);
						frag2[split.Infl] = f2;
					}

					f1.N++;
					f1.X += pc[wi][ai];
					f2.N++;
					f2.X += pc[wi][ai];
				}
			}

			for (int wi = 0; wi < ws.Length; wi++)
			{
				List<Split> analysis = splitter(ws[wi]);
				for (int ai = 0; ai < analysis.Count; ai++)
				{
					Split split = analysis[ai];
					Frag f1;
					frag1.TryGetValue(split.Stem, out f1);
					Frag f2;
					frag2.TryGetValue(split.Infl, out f2);
					// New weight is X/(N+1) of the stem times that of the affix, zeroed unless N
					// is 2+ for the stem, 5+ for the affix, and their product is 100+; stem X=2.4,
					// N=5 and affix X=6, N=20 give 0.4 × 0.286 ≈ 0.114.
					double npc = 1;
					if (f1 != null && f2 != null)
					{
						npc *= f1.X / (f1.N + 1);
						npc *= f2.X / (f2.N + 1);

						if (f1.N < 2 || f2.N < 5 || f1.N * f2.N < 100)
							npc = 0;
						if (npc < 0.01)
							npc = 0;
					}
					else
					{
						npc = 0;
					}

					pc[wi][ai] = npc;
				}
			}
		}

		private class Frag
		{
			public string S;
			public double X;
			public int N;

			public Frag(string s)
			{
				S = s;
			}

			public override string ToString()
			{
				return $"{S}  {X}/{N}";
			}
		}
	}
}

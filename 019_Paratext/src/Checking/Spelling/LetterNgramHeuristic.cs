/*
 * Flags words that contain a letter sequence found in no other word. Every word without a specific
 * case is cut into overlapping substrings of ngramSize chars, and these are grouped across all
 * words. Only substrings seen once, in a word occurring at most four times, are kept. Each word
 * holding one becomes a result scored from its own count, built once in the constructor and
 * returned unchanged by GetResults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Paratext.Data.Words;
using PtxUtils;

namespace Paratext.Checking.Spelling
{
	class LetterNgramHeuristic : SpellingHeuristic
	{
		private readonly List<SpellingHeuristicResult> results;
		private readonly int ngramSize;
		private const int maxNgramCount = 1;
		private const int maxWordCount = 4;
		public LetterNgramHeuristic(Dictionary<string, WordOccurrences> wordOccs, int ngramSize)
		{
			Profiling.Mark();
			this.ngramSize = ngramSize;

			// Count counts word-ngram pairs, so a substring repeated inside one word, such as "ab"
			// in "abab" with size 2, gets Count 2 and is dropped.
			var ngramOccGroups = wordOccs.Values.Where(wo => wo.SpecificCase == null).SelectMany(wo => FindNgrams(wo.Word, ngramSize), (wo, ngram) => new { WordOcc = wo, Ngram = ngram })
				.GroupBy(wt => wt.Ngram, grp => grp)
				.Select(grp => new { Ngram = grp.Key, Count = grp.Count(), WordOccs = grp.Select(g => g.WordOcc).Distinct().ToList() })
				.Where(ngram => ngram.Count <= maxNgramCount && ngram.WordOccs.Max(wo => wo.Count) <= maxWordCount).ToList();

			var ngramOccurrences = ngramOccGroups.SelectMany(ngram => ngram.WordOccs, (ngram, wordocc) => new { Ngram = ngram, WordOcc = wordocc })
				.GroupBy(proj => proj.WordOcc.Word, grp => grp)
				.Select(grp => new { grp, minngramcount = grp.Min(proj => proj.Ngram.Count) })
				.OrderBy(a => a.minngramcount)
				.Select(a => new {
					a.grp.Key,
					wordCount = a.grp.First().WordOcc.Count,
					minNgramCount = a.minngramcount
				}).ToList();

			// A word seen 3 times scores 1 - 3 * .01 = 0.97.
			results = ngramOccurrences.Select(s => new SpellingHeuristicResult
			{
				Word = s.Key,
				Score = 1 - s.wordCount * .01
			}).ToList();

			Profiling.Mark("LetterNgram");
		}

		public override string Id
		{
			get { return string.Format("Letter{0}gram", ngramSize); }
		}

		public override IEnumerable<SpellingHeuristicResult> GetResults()
		{
			return results;
		}

		private static IEnumerable<string> FindNgrams(string word, int len)
		{
			// A 5-letter word with len 3 yields 3 substrings; a word shorter than len yields none.
			for (int i = 0; i < word.Length - len + 1; i++)
				yield return word.Substring(i, len);
		}
	}
}

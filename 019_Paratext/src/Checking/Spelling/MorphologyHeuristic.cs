/*
 * Flags words that the lexical analyser can neither analyse nor guess an analysis for. The
 * constructor collects words occurring fewer than 30 times and filters them once. Each GetResults
 * call filters the remaining list again, so words that have become analysable since then drop out,
 * and every survivor is reported with score 1.
 */
using System.Collections.Generic;
using System.Linq;
using Paratext.Data.Linguistics;
using Paratext.Data.Words;
using Paratext.LexicalContracts;
using PtxUtils;

namespace Paratext.Checking.Spelling
{
	internal class MorphologyHeuristic : SpellingHeuristic
	{
		private readonly ParatextLexicalAnalyser lexicalAnalyser;
		private List<SpellingHeuristicResult> results;

		// a list of words that escaped morphologic analysis and were not found already in the dictionary
		// stored so that they don't need to all be rechecked every time the list is requested
		private List<string> unknownWords;
		private const int maxWordCount = 30;

		public MorphologyHeuristic(Dictionary<string, WordOccurrences> wordOccs, ParatextLexicalAnalyser lexicalAnalyser)
		{
			Profiling.Mark();
			this.lexicalAnalyser = lexicalAnalyser;
			unknownWords = wordOccs.Values.Where(wo => wo.Count < maxWordCount).Select(wo => wo.Word).ToList();

			CheckUnknownWords();
			Profiling.Mark("Morphology");
		}

		public override string Id
		{
			get { return "Morphology"; }
		}

		private void CheckUnknownWords()
		{
			var newUnknownWords = new List<string>(unknownWords.Count);
			// Progress runs from 0 to the number of words being checked and is advanced once per
			// word.
			using (var session = PtxUtils.Progress.Progress.Mgr.StartTask(0, unknownWords.Count, null))
			{
				foreach (string word in unknownWords)
				{
					var analyses = lexicalAnalyser.GetWordAnalyses(word);
					if (!analyses.Any())
					{
						// A guessed analysis is tried only when no stored analysis exists; the
						// word stays unknown only when both come back empty.
						analyses = lexicalAnalyser.GuessWordAnalyses(word);
					}
					if (!analyses.Any())
					{
						newUnknownWords.Add(word);
					}
					session.Incr();
				}
				// The list only shrinks, since each pass checks just the words left by the
				// previous one.
				unknownWords = newUnknownWords;
			}
		}

		public override IEnumerable<SpellingHeuristicResult> GetResults()
		{
			CheckUnknownWords();

			results = new List<SpellingHeuristicResult>();
			foreach (string unknownWord in unknownWords)
			{
				results.Add(new SpellingHeuristicResult
				{
					Word = unknownWord,
					Score = 1,
				});
			}
			return results;
		}
	}
}

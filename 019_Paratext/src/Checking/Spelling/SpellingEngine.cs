/*
 * Ranks words of a text by how likely they are misspelled, merging the scores of pluggable
 * heuristics, and learns from the user's verdicts. A factory method builds an engine with every
 * heuristic or one family of them. GetInitialResults then seeds the set of words already shown,
 * and each GetMoreResults call reruns the heuristics, merges their scores into one log-likelihood
 * per word and hands out the best unseen words that are still unknown. The Record methods adjust
 * each heuristic's performance counts before passing the verdict to the wrapped status store, so
 * later rankings weigh heuristics by how well they predicted past verdicts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.Linguistics;
using Paratext.Data.Words;

namespace Paratext.Checking.Spelling
{
	public class SpellingEngine : ISpellingStatuses
	{
		/// <summary>
		/// Which family of checks an engine runs; only AllChecks engines report known entries from
		/// GetInitialResults.
		/// </summary>
		public enum EngineTypes
		{
			AllChecks,
			MissingCapitals,
			SingleCharacterTypos,
			UnusualLetterCombinations,
			DiacriticErrors,
			CommonTypos,
			UnknownMorphology,
			Unassigned
		}

		/// <summary>
		/// Adds the same set as AddAllHeuristics; the morphology heuristic is skipped when no
		/// lexical analyser is given.
		/// </summary>
		public static SpellingEngine CreateDefaultSpellingEngine(ScrText scrText,
			Dictionary<string, WordOccurrences> wordOccs, ParatextLexicalAnalyser lexicalAnalyser, ISpellingStatuses spellingStatuses)
		{
			SpellingEngine se = new SpellingEngine(scrText, wordOccs, spellingStatuses);
			se.engineType = EngineTypes.AllChecks;
			se.AddHeuristic(new EditDistanceHeuristic(scrText, spellingStatuses, wordOccs));
			se.AddHeuristic(new LetterNgramHeuristic(wordOccs, 2));
			se.AddHeuristic(new LetterNgramHeuristic(wordOccs, 3));
			se.AddHeuristic(new DiacriticHeuristic(spellingStatuses, wordOccs));
			se.AddHeuristic(new CorrectionRuleHeuristic(spellingStatuses, wordOccs, scrText.CharacterCategorizer));
			if (lexicalAnalyser != null)
				se.AddHeuristic(new MorphologyHeuristic(wordOccs, lexicalAnalyser));
			se.AddHeuristic(new CaseConsistencyHeuristic(wordOccs));
			return se;
		}

		/// <summary>
		/// Each single-family factory sets its own engine type before adding only the matching
		/// heuristics; the lexical analyser is read only by the default and morphology factories.
		/// </summary>
		public static SpellingEngine CreateMissingCapitalsSpellingEngine(ScrText scrText,
			Dictionary<string, WordOccurrences> wordOccs, ParatextLexicalAnalyser lexicalAnalyser, ISpellingStatuses spellingStatuses)
		{
			SpellingEngine se = new SpellingEngine(scrText, wordOccs, spellingStatuses);
			se.engineType = EngineTypes.MissingCapitals;
			se.AddHeuristic(new CaseConsistencyHeuristic(wordOccs));
			return se;
		}

		public static SpellingEngine CreateSingleCharacterTypoSpellingEngine(ScrText scrText,
			Dictionary<string, WordOccurrences> wordOccs, ParatextLexicalAnalyser lexicalAnalyser, ISpellingStatuses spellingStatuses)
		{
			SpellingEngine se = new SpellingEngine(scrText, wordOccs, spellingStatuses);
			se.engineType = EngineTypes.SingleCharacterTypos;
			se.AddHeuristic(new EditDistanceHeuristic(scrText, spellingStatuses, wordOccs));
			return se;
		}

		public static SpellingEngine CreateUnusualLetterComboSpellingEngine(ScrText scrText,
			Dictionary<string, WordOccurrences> wordOccs, ParatextLexicalAnalyser lexicalAnalyser, ISpellingStatuses spellingStatuses)
		{
			SpellingEngine se = new SpellingEngine(scrText, wordOccs, spellingStatuses);
			se.engineType = EngineTypes.UnusualLetterCombinations;
			se.AddHeuristic(new LetterNgramHeuristic(wordOccs, 2));
			se.AddHeuristic(new LetterNgramHeuristic(wordOccs, 3));
			return se;
		}

		public static SpellingEngine CreateDiacriticErrorsSpellingEngine(ScrText scrText,
			Dictionary<string, WordOccurrences> wordOccs, ParatextLexicalAnalyser lexicalAnalyser, ISpellingStatuses spellingStatuses)
		{
			SpellingEngine se = new SpellingEngine(scrText, wordOccs, spellingStatuses);
			se.engineType = EngineTypes.DiacriticErrors;
			se.AddHeuristic(new DiacriticHeuristic(spellingStatuses, wordOccs));
			return se;
		}

		public static SpellingEngine CreateCommonTyposSpellingEngine(ScrText scrText,
			Dictionary<string, WordOccurrences> wordOccs, ParatextLexicalAnalyser lexicalAnalyser, ISpellingStatuses spellingStatuses)
		{
			SpellingEngine se = new SpellingEngine(scrText, wordOccs, spellingStatuses);
			se.engineType = EngineTypes.CommonTypos;
			se.AddHeuristic(new CorrectionRuleHeuristic(spellingStatuses, wordOccs, scrText.CharacterCategorizer));
			return se;
		}

		public static SpellingEngine CreateUnknownMorphologySpellingEngine(ScrText scrText,
			Dictionary<string, WordOccurrences> wordOccs, ParatextLexicalAnalyser lexicalAnalyser, ISpellingStatuses spellingStatuses)
		{
			SpellingEngine se = new SpellingEngine(scrText, wordOccs, spellingStatuses);
			se.engineType = EngineTypes.UnknownMorphology;
			// Without an analyser this engine has no heuristics, so GetMoreResults returns an
			// empty list.
			if (lexicalAnalyser != null)
				se.AddHeuristic(new MorphologyHeuristic(wordOccs, lexicalAnalyser));
			return se;
		}

		/// <summary>
		/// Each heuristic starts from its own prior performance counts. The engine type changes
		/// here only for an engine that has no type yet; every factory assigns one first.
		/// </summary>
		public void AddHeuristic(SpellingHeuristic heuristic)
		{
			heuristics.Add(new SpellingHeuristicData
			{
				Heuristic = heuristic,
				Performance = heuristic.InitialPerformance
			});
			if (engineType == EngineTypes.Unassigned)
				engineType = EngineTypes.AllChecks;
		}

		public void AddAllHeuristics(ParatextLexicalAnalyser lexicalAnalyser)
		{
			AddHeuristic(new EditDistanceHeuristic(scrText, spellingStatuses, wordOccs));
			AddHeuristic(new LetterNgramHeuristic(wordOccs, 2));
			AddHeuristic(new LetterNgramHeuristic(wordOccs, 3));
			AddHeuristic(new DiacriticHeuristic(spellingStatuses, wordOccs));
			AddHeuristic(new CorrectionRuleHeuristic(spellingStatuses, wordOccs, scrText.CharacterCategorizer));
			if (lexicalAnalyser != null)
				AddHeuristic(new MorphologyHeuristic(wordOccs, lexicalAnalyser));
			AddHeuristic(new CaseConsistencyHeuristic(wordOccs));
		}

		/// <summary>
		/// Must run before GetMoreResults, because it creates the dictionary of returned words that
		/// GetMoreResults reads and fills. An AllChecks engine returns every word marked correct,
		/// plus every word marked incorrect that occurs in the text and fails IsCorrectCase against
		/// its occurrences. Other engine types start with nothing.
		/// </summary>
		public IEnumerable<SpellingResult> GetInitialResults()
		{
			List<SpellingResult> initialResults = new List<SpellingResult>();
			if (engineType != EngineTypes.AllChecks)
			{
				returnedResults = new Dictionary<string, SpellingResult>();
				return initialResults;
			}
			initialResults.AddRange(spellingStatuses.KnownSpellingEntries
				.Where(ss => ss.State == SpellingStates.Correct)
				.Select(ss => new SpellingResult { Word = ss.Word }));

			initialResults.AddRange(spellingStatuses.KnownSpellingEntries
				.Where(ss => ss.State == SpellingStates.Incorrect
				&& wordOccs.ContainsKey(ss.Word)
				&& !ss.IsCorrectCase(wordOccs[ss.Word], scrText.CharacterCategorizer))
				.Select(ss => new SpellingResult { Word = ss.Word }));

			returnedResults = initialResults.ToDictionary(r => r.Word);
			return initialResults;
		}

		public HashSet<string> GetAllKnownWords()
		{
			return new HashSet<string>(spellingStatuses.KnownSpellingEntries.Select(sr => sr.Word));
		}

		/// <summary>
		/// Every heuristic's results are recomputed on each call and kept for the Record methods to
		/// look up scores.
		/// </summary>
		public List<SpellingResult> GetMoreResults(int max, Func<string, bool> acceptWord = null)
		{
			foreach (SpellingHeuristicData shd in heuristics)
				shd.Results = shd.Heuristic.GetResults().ToDictionary(r => r.Word);

			// Candidates arrive best-first. Words with a recorded verdict, words already returned
			// and words rejected by acceptWord are dropped before the first max are taken, so
			// fewer than max come back only when candidates run out.
			List<SpellingResult> newResults = SynthesizeResults(heuristics)
				.Where(r => spellingStatuses.GetSpellingStatus(r.Word).State == SpellingStates.Unknown)
				.Where(r => !returnedResults.ContainsKey(r.Word))
				.Where(r => acceptWord == null || acceptWord(r.Word))
				.Take(max)
				.ToList()
				;
			// Remembering these words keeps later calls from returning them again.
			foreach (SpellingResult r in newResults)
				returnedResults[r.Word] = r;
			return newResults;
		}

		public Dictionary<string, WordOccurrences> WordOccurrences
		{
			get { return wordOccs; }
		}

		[Conditional("DEBUG")]
		public void PrintDebugInfo(string word)
		{
			foreach (SpellingHeuristicData shd in heuristics)
			{
				if (shd.Results != null)
				{
					SpellingHeuristicResult r;
					shd.Results.TryGetValue(word, out r);
				}
			}
		}

		#region Private helper methods

		/// <summary>
		/// Treats heuristics as independent evidence. A word's log-likelihood is the all-default
		/// total plus, for each heuristic that reported it, that heuristic's gain over its default.
		/// Heuristics that did not report the word therefore count at their default score. With
		/// initial counts, a report at score 1.0 adds about 2.04, from 1.996 minus -0.045.
		/// </summary>
		private static IEnumerable<SpellingResult> SynthesizeResults(List<SpellingHeuristicData> shds)
		{
			// These defaults are computed now, while the query below is deferred until the caller
			// enumerates it.
			foreach (SpellingHeuristicData shd in shds)
				shd.DefaultLogLikelihood = shd.Performance.CalcLogLikelihood(shd.Heuristic.DefaultScore);
			double overallDefaultLogLikelihood = shds.Sum(shd => shd.DefaultLogLikelihood);

			// Suggestions for the same word are merged by suggested word, with scores summed
			// across heuristics and sorted highest first.
			var synthesized = shds.SelectMany(shd => shd.Results?.Values ?? Enumerable.Empty<SpellingHeuristicResult>(),
				(shd, result) => new { shd, result })
				.GroupBy(shdres => shdres.result.Word)
				.Select(wordgroup => new
				{
					wordgroup,
					likelihood = wordgroup.Sum(wg => wg.shd.Performance.CalcLogLikelihood(wg.result.Score) - wg.shd.DefaultLogLikelihood) + overallDefaultLogLikelihood

				})
				.OrderByDescending(a => a.likelihood)
				.Select(a => new SpellingResult
				{
					Word = a.wordgroup.Key,
					LogLikelihood = a.likelihood,
					Suggestions = a.wordgroup.SelectMany(wg => wg.result.Suggestions, (b, res) => new { b, res })
									.GroupBy(c => c.res.SuggestedWord, c => c.res)
									.Select(resgroup => new { resgroup, score = resgroup.Sum(s => s.Score) })
									.OrderByDescending(d => d.score)
									.Select(e => new SpellingSuggestion { SuggestedWord = e.resgroup.Key, Score = e.score })
									.ToList()
				});
			return synthesized;
		}

		#endregion

		private readonly ScrText scrText;
		private readonly Dictionary<string, WordOccurrences> wordOccs;
		/// <summary>
		/// One entry per added heuristic, in the order added.
		/// </summary>
		private readonly List<SpellingHeuristicData> heuristics;
		private readonly ISpellingStatuses spellingStatuses;
		private EngineTypes engineType = EngineTypes.Unassigned;
		/// <summary>
		/// Words already handed out; null until GetInitialResults runs.
		/// </summary>
		private Dictionary<string, SpellingResult> returnedResults;

		private SpellingEngine(ScrText scrText, Dictionary<string, WordOccurrences> wordOccs, ISpellingStatuses spellingStatuses)
		{
			this.scrText = scrText;
			this.wordOccs = wordOccs;
			this.spellingStatuses = spellingStatuses;
			heuristics = new List<SpellingHeuristicData>();
		}

		/// <summary>
		/// Holds a heuristic's learned counts, the log-likelihood of its default score, and its
		/// latest results keyed by word, which stay null before the first GetMoreResults.
		/// </summary>
		private class SpellingHeuristicData
		{
			public SpellingHeuristic Heuristic;
			public SpellingHeuristicPerformance Performance;
			public double DefaultLogLikelihood;
			public Dictionary<string, SpellingHeuristicResult> Results;
		}

		/// <summary>
		/// Counts are updated only while the word's status is still unknown, so marking the same
		/// word again does not count twice. A heuristic that did not report the word is updated
		/// with its default score. The store is written last so these checks still see the old
		/// state.
		/// </summary>
		public void RecordSpellingCorrect(string word, string specificCase)
		{
			if (spellingStatuses.GetSpellingStatus(word).State == SpellingStates.Unknown)
			{
				foreach (SpellingHeuristicData shd in heuristics)
				{
					string knownCase = spellingStatuses.GetSpellingStatus(word).SpecificCase;
					// For a case-sensitive heuristic the word counts as correct only if the
					// recorded case equals specificCase.
					bool correctHeuristic = (!shd.Heuristic.CaseSensitive || knownCase == specificCase);
					SpellingHeuristicResult result;
					if (shd.Results != null && shd.Results.TryGetValue(word, out result))
						shd.Performance.Update(correctHeuristic, result.Score);
					else
						shd.Performance.Update(correctHeuristic, shd.Heuristic.DefaultScore);
					shd.Heuristic.NotifyStatus(word, correctHeuristic, specificCase);
				}
			}
			spellingStatuses.RecordSpellingCorrect(word, specificCase);
		}

		public void RecordSpellingUnknown(string word)
		{
			spellingStatuses.RecordSpellingUnknown(word);
		}

		/// <summary>
		/// Every heuristic is credited with an incorrect word, and the correction is passed on to
		/// each.
		/// </summary>
		public void RecordSpellingIncorrect(string word, string correction)
		{
			if (spellingStatuses.GetSpellingStatus(word).State == SpellingStates.Unknown)
			{
				foreach (SpellingHeuristicData shd in heuristics)
				{
					SpellingHeuristicResult result;
					if (shd.Results != null && shd.Results.TryGetValue(word, out result))
						shd.Performance.Update(false, result.Score);
					else
						shd.Performance.Update(false, shd.Heuristic.DefaultScore);
					shd.Heuristic.NotifyStatus(word, false, correction);
				}
			}
			spellingStatuses.RecordSpellingIncorrect(word, correction);
		}

		public SpellingStatus GetSpellingStatus(string word)
		{
			return spellingStatuses.GetSpellingStatus(word);
		}

		public IEnumerable<SpellingStatus> KnownSpellingEntries
		{
			get { return spellingStatuses.KnownSpellingEntries; }
		}
	}
}

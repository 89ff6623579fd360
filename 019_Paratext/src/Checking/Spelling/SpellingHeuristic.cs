/*
 * Holds the data passed between spelling heuristics and the engine, and the learned counts that
 * turn a heuristic's score into a log-likelihood of misspelling.
 */
using System;
using System.Collections.Generic;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.Words;

namespace Paratext.Checking.Spelling
{
	public class SpellingResult
	{
		public string Word;
		public double LogLikelihood;
		public List<SpellingSuggestion> Suggestions = new List<SpellingSuggestion>();
	}

	public abstract class SpellingHeuristic
	{
		public abstract string Id { get; }
		/// <summary>
		/// Score assumed for any word a heuristic does not report.
		/// </summary>
		public double DefaultScore
		{
			get { return 0.0; }
		}

		public virtual bool CaseSensitive
		{
			get { return false; }
		}

		/// <summary>
		/// Prior counts for incorrect (NI) and correct (NC) words give a 1% prior misspelling rate.
		/// </summary>
		public virtual SpellingHeuristicPerformance InitialPerformance
		{
			get
			{
				return new SpellingHeuristicPerformance
				{
					NI1 = 1.0,
					NI0 = 9.0,
					NC1 = 1.0,
					NC0 = 989.0
				};
			}
		}

		public abstract IEnumerable<SpellingHeuristicResult> GetResults();

		public virtual void NotifyStatus(string word, bool correct, string correction)
		{
		}

		/// <summary>
		/// Gives the display form recorded in the text, or the word unchanged if it does not occur.
		/// </summary>
		protected static string FixSuggestionCase(string word, Dictionary<string, WordOccurrences> wordOccs)
		{
			WordOccurrences wo;
			if (wordOccs.TryGetValue(word, out wo))
				return wo.Display;
			return word;
		}
	}

	public class SpellingHeuristicPerformance
	{
		public double NI1;
		public double NI0;
		public double NC1;
		public double NC0;

		/// <summary>
		/// Returns log10 of the blended odds over the prior odds. With initial counts, score 0
		/// gives about -0.045 and score 1 about 2.0.
		/// </summary>
		public double CalcLogLikelihood(double score)
		{
			double targ = NI1 / (NC1 + NI1);
			double arti = NI0 / (NC0 + NI0);
			double hscore = score * targ + (1.0 - score) * arti;
			double priorpc = (NI0 + NI1) / (NC0 + NC1 + NI0 + NI1);
			return Math.Log10(hscore * (1.0 - priorpc) / ((1.0 - hscore) * priorpc));
		}

		/// <summary>
		/// A fractional score splits one observation: Update(true, 0.3) adds 0.3 to NC1 and 0.7 to
		/// NC0.
		/// </summary>
		public void Update(bool correct, double score)
		{
			if (correct)
			{
				NC1 += score;
				NC0 += 1.0 - score;
			}
			else
			{
				NI1 += score;
				NI0 += 1.0 - score;
			}
		}

		public override string ToString()
		{
			// The first figure is the gap between score 1 and score 0, about 2.04 initially.
			return String.Format("Heuristic Performance={0:0.000} {1},{2},{3},{4}", CalcLogLikelihood(1.0) - CalcLogLikelihood(0.0), NI1, NI0, NC1, NC0);
		}
	}

	public class SpellingHeuristicResult
	{
		public string Word;
		public double Score;
		public List<SpellingSuggestion> Suggestions = new List<SpellingSuggestion>();

		public override string ToString()
		{
			return String.Format("{0} - {1:0.00}", Word, Score);
		}
	}

	public class SpellingSuggestion
	{
		public string SuggestedWord;
		public double Score;

		public override string ToString()
		{
			return String.Format("{0} - {1:0.00}", SuggestedWord, Score);
		}
	}
}

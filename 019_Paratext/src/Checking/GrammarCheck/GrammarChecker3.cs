/*
 * Builds an unsupervised word-class n-gram model of the project's text and uses it to flag
 * unlikely word sequences. The constructor turns the text of every canonical book into overlapping
 * windows of S lowercased word ids, each kept with its verse reference. It drops windows that
 * contain rare words and hands the rest to EMNgramAlgorithm. Analyze runs EM iterations on that
 * model. FindErrors scores each window by its expected count, turns the least likely into verse
 * list items, and writes a per-class word report to a temp file. data and dataVerseRefs are
 * parallel lists indexed by the same datum number.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data;
using Paratext.Data.Find;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext.Checking.GrammarCheck
{
	internal class GrammarChecker3
	{
		#region Member variables
		/// <summary>
		/// A word's count is its total number of appearances across all windows. With S = 3, a word
		/// in the middle of a long run is counted up to 3 times.
		/// </summary>
		private const int filterMinCount = 15;
		private readonly int C;
		private readonly int S;
		private readonly ScrText scrText;
		private List<int[]> data = new List<int[]>();
		private List<VerseRef> dataVerseRefs = new List<VerseRef>();
		private readonly Index<string> wordIndex = new Index<string>(); // Maps words to consecutive numeric IDs, used for DataValues (and output words are stored in the index too).
		private readonly EMNgramAlgorithm emAlg;
		#endregion

		public GrammarChecker3(ScrText scrText, int numClasses, int numSlots)
		{
			this.scrText = scrText;
			C = numClasses;
			S = numSlots;

			// Parse the give scrText, with each verse becoming a vector of DataValues
			var wordRegex = new Regex(string.Format(@"(({0})|\s)+", scrText.CharacterCategorizer.WordRegex));
			// The progress total counts every present book, and non-canonical books still
			// increment it before they are skipped.
			using (var progress = Progress.Mgr.StartTask(0, scrText.Settings.BooksPresentSet.Count))
			{
				foreach (var b in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
				{
					progress.Incr();
					if (!Canon.IsCanonical(b))
						continue;
					foreach (var verseText in scrText.Parser.VerseText(b))
					{
						foreach (Match s in wordRegex.Matches(verseText.Text))
						{
							if (s.ToString().Trim().Length == 0)
								continue;
							// Words are lowercased before indexing, so case variants share one id.
							var words = Regex.Split(s.ToString().Trim().ToLowerInvariant(), @"\s+");
							var cats = words.Select(w => wordIndex[w]).ToArray();
							// A run of n words yields n − S + 1 windows. For example, 5 words with
							// S = 3 give windows starting at 0, 1 and 2. Runs shorter than S yield
							// none.
							for (var onSlot = 0; onSlot < cats.Length - S + 1; onSlot++)
							{
								data.Add(cats.Skip(onSlot).Take(S).ToArray());
								dataVerseRefs.Add(verseText.VerseRef);
							}
						}
					}
				}
			}

			var wordNgramCount = new int[wordIndex.Count];
			foreach (var ngram in data)
				foreach (var word in ngram)
					wordNgramCount[word]++;
			var filteredData = new List<int[]>();
			var filteredRefs = new List<VerseRef>();
			for (var i = 0; i < data.Count; i++)
			{
				// A window is kept only if every one of its words passes the threshold. Both lists
				// are filtered together so that they stay aligned.
				if (data[i].All(d => wordNgramCount[d] >= filterMinCount))
				{
					filteredData.Add(data[i]);
					filteredRefs.Add(dataVerseRefs[i]);
				}
			}
			data = filteredData;
			dataVerseRefs = filteredRefs;
			// numDataValues is the full index size, which includes words whose windows were all
			// filtered out.
			emAlg = new EMNgramAlgorithm(numClasses, numSlots, data, wordIndex.Count);
		}

		public void Analyze(int iters)
		{
			using (var progress = Progress.Mgr.StartTask(0, iters))
			{
				for (var iter = 0; iter < iters; iter++)
				{
					// Each pass times a single Iterate call. The remaining time is that duration
					// times the iterations left. For example, at iteration 100 of 600 with 2 s per
					// pass, 500 × 2 / 60 ≈ 16.7 minutes.
					var startTicks = DateTime.Now.Ticks;
					var inc = emAlg.Iterate();
					// Ticks are 100 ns units, so dividing by 1e7 gives seconds.
					double sec = (DateTime.Now.Ticks - startTicks) / 1e7;
					// LogLik here shows the change returned by Iterate, not the total
					// log-likelihood.
					progress.Text = string.Format("Iter {0}/{1} - {2:0.0}m left. LogLik={3:0.0}. Cancel anytime to pause.", iter, iters, (iters - iter) * sec / 60, inc);
					progress.Incr();
					if (progress.Cancelled)
						break;
				}
			}
		}

		public List<VerseListItem> FindErrors()
		{
			var errors = new List<VerseListItem>();
			var report = new StringBuilder();
			// Only windows with an expected count below 100 are candidates, ordered least likely
			// first, and at most 200 become list items.
			var worst = emAlg.FindWorstData(100);
			foreach (var item in worst.Take(200))
			{
				var verse = dataVerseRefs[item.Datum];
				var verseText = scrText.Parser.GetVerseUsfmText(verse);
				if (string.IsNullOrEmpty(verseText))
					continue;
				var words = new List<string>();
				// The window is rebuilt as lowercased words joined by single spaces. It is found
				// only where the verse text has that exact form, and only at its first occurrence.
				for (var i = 0; i < S; i++)
					words.Add(wordIndex[data[item.Datum][i]]);
				var message = string.Join(" ", words);
				var startPos = verseText.ToLowerInvariant().IndexOf(message, StringComparison.Ordinal);
				ScriptureSelection selection;
				if (startPos != -1)
				{
					selection = new ScriptureSelection(verse, verseText.Substring(startPos, message.Length), startPos);
					// When found, the message becomes the selection shown with up to 30 characters
					// of surrounding context. Otherwise the selection is the whole verse and the
					// message stays the bare words.
					message = scrText.Language.StringInContext(verseText, selection.StartPosition, selection.SelectedText.Length, 30);
					report.AppendFormat("{0}: {1} - {2:0.0}\r\n", verse.ToLocalizedString(), message, item.Occ);
				}
				else
				{
					selection = new ScriptureSelection(verse);
				}
				var error = new VerseListItem(selection, message, VerseListItemType.GrammarError);
				errors.Add(error);
			}
			// The report has a fixed name in the temp folder and is overwritten on each run.
			var path = Path.Combine(Path.GetTempPath(), "Grammar Report.txt");
			using (var text = new StreamWriter(path, false, Encoding.UTF8))
			{
				text.WriteLine("Grammar Report for {0}", scrText.Name);
				text.WriteLine("{0} classes, {1} slots", C, S);
				var probClassByDataValue = emAlg.GetProbClassByDataValue();
				var probDataValueByClass = emAlg.GetProbDataValueByClass();
				for (var i = 0; i < C; i++)
				{
					text.WriteLine("Class {0} ------------------", i);
					// For each class, lists up to 100 words whose GetProbClassByDataValue entry
					// exceeds 0.8, highest GetProbDataValueByClass first.
					var mostLikely =
						Enumerable.Range(0, wordIndex.Count)
							.Select(j => new { Word = wordIndex[j], Prob = probDataValueByClass[j, i], Belonging = probClassByDataValue[i, j] })
							.Where(w => w.Belonging > 0.8)
							.OrderByDescending(w => w.Prob)
							.Take(100)
							.Select(w => w.Word);
					text.WriteLine(string.Join(", ", mostLikely));
				}
				text.WriteLine("Unusual ngrams: -----------------");
				text.WriteLine(report.ToString());
			}

			try
			{
				// Opens the file with whatever application is associated with it. On failure, the
				// user is shown the file's path instead.
				Process.Start(path);
			}
			catch (Exception)
			{
				var message = string.Format(Localizer.Str("GrammarChecker3_1", "Unable to open text editor to display results, you can find the file here:\r\n{0}"), path);
				Alert.Show(message, Localizer.Str("GrammarChecker3_2", "Paratext"));
			}

			return errors;
		}
	}

	/// <summary>
	/// Models each datum as one of C^S class sequences (weighted by pngram) followed by each
	/// position's word drawn independently from its class's distribution (pdc). Both tables are
	/// fitted by expectation–maximisation.
	/// </summary>
	public class EMNgramAlgorithm
	{
		private readonly int C;
		private readonly int S;
		private readonly List<int[]> data;
		private readonly int numDataValues;
		private readonly int numNgrams;
		/// <summary>
		/// A sequence index is written in base C with the most significant digit at position 0. For
		/// example, with C = 3 and S = 2, index 5 maps to classes (1, 2).
		/// </summary>
		private readonly int[,] cngram; // ngram index -> (class index -> class)
		private double[] pngram; // ngram index
		private double[,] pdc; // DataValue id -> class -> probability
		private double loglik;
		/// <summary>
		/// The fixed seed gives the same starting parameters, and so the same results, for the same
		/// data and settings.
		/// </summary>
		private readonly Random rand = new Random(0);

		public EMNgramAlgorithm(int numClasses, int ngramSize, List<int[]> data, int numDataValues)
		{
			C = numClasses;
			S = ngramSize;
			this.data = data;
			this.numDataValues = numDataValues;
			numNgrams = (int)Math.Pow(C, S);
			cngram = new int[numNgrams, S];
			for (var ngram = 0; ngram < numNgrams; ngram++)
			{
				var v = ngram;
				for (var i = S - 1; i >= 0; i--)
				{
					cngram[ngram, i] = v % C;
					v /= C;
				}
			}
			pngram = new double[numNgrams];
			for (var i = 0; i < numNgrams; i++)
				pngram[i] = rand.NextDouble() * 0.4 + 0.3;
			pdc = new double[numDataValues, C];
			for (var onClass = 0; onClass < C; onClass++)
			{
				for (var value = 0; value < numDataValues; value++)
					pdc[value, onClass] = rand.NextDouble() * 0.4 + 0.3;
			}
			NormalizeProbabilities();
		}

		public double Loglikelihood
		{
			get { return loglik; }
		}

		/// <summary>
		/// Each datum's score is data.Count × Σ over sequences of pngram × Π of p(class | word) at
		/// each position. Note that this uses p(class | word), not p(word | class). Data scoring
		/// below maxOccurrences are returned in ascending order of score.
		/// </summary>
		public IEnumerable<Worst> FindWorstData(int maxOccurrences)
		{
			var probClassByDataValue = GetProbClassByDataValue();
			var worst = new List<Worst>();
			for (var i = 0; i < data.Count; i++)
			{
				var d = data[i];
				var p = 0.0;
				for (var j = 0; j < numNgrams; j++)
				{
					var pr = 1.0;
					for (var x = 0; x < S; x++)
					{
						pr *= probClassByDataValue[cngram[j, x], d[x]];
					}
					p += pr * pngram[j] * data.Count;
				}
				if (p < maxOccurrences)
					worst.Add(new Worst { Datum = i, Occ = p });
			}
			worst = SortWorst(worst);
			return worst;
		}

		private List<Worst> SortWorst(List<Worst> worst)
		{
			return worst.OrderBy(w => w.Occ).ToList();
		}

		public double[,] GetProbDataValueByClass()
		{
			return pdc;
		}

		/// <summary>
		/// p(class) spreads each sequence's weight evenly over its positions. For example, with S =
		/// 2, sequence (0, 1) at 0.4 adds 0.2 to class 0 and 0.2 to class 1. Each word's column is
		/// then normalised to sum to 1 over the classes.
		/// </summary>
		public double[,] GetProbClassByDataValue()
		{
			// Belonging of class by DataValue using Bayes theorem:
			// p(class | dataValue) = p(dataValue | class) p(class) / p(dataValue)
			var probClasses = new double[C];
			// p(class)
			for (var ngram = 0; ngram < numNgrams; ngram++)
			{
				for (var c = 0; c < S; c++)
					probClasses[cngram[ngram, c]] += pngram[ngram] / S; // just take an average of the distribution across each position in each ngram
			}
			// p(class | value)
			var probClassByDataValue = new double[C, numDataValues];
			for (var onClass = 0; onClass < C; onClass++)
			{
				for (var value = 0; value < numDataValues; value++)
					probClassByDataValue[onClass, value] = pdc[value, onClass] * probClasses[onClass];
			}
			// p(value)
			for (var value = 0; value < numDataValues; value++)
			{
				var pv = 0.0;
				for (var onClass = 0; onClass < C; onClass++)
					pv += probClassByDataValue[onClass, value];
				for (var onClass = 0; onClass < C; onClass++)
					probClassByDataValue[onClass, value] /= pv;
			}
			return probClassByDataValue;
		}

		/// <summary>
		/// The E-step computes, for each datum, every sequence's posterior as pngram × Π pdc,
		/// divided by the datum's total. Those posteriors are summed into fresh tables, and
		/// normalising them is the M-step. The return value is the change in log-likelihood, so the
		/// first call returns the full total because loglik starts at 0.
		/// </summary>
		public double Iterate()
		{
			var ollik = loglik;
			var newPngram = new double[numNgrams];
			var newPdc = new double[numDataValues, C];

			loglik = 0;
			// the following only accumulate results - previous values used to calculate new ones are in the parameters
			var prs = new double[numNgrams]; // term for p(ngram | datum)
			for (var i = 0; i < data.Count;  i++)
			{
				var d = data[i];
				var p = 0.0;
				for (var j = 0; j < numNgrams; j++) // for each ngram calc p(ngram) * p(dataValue | class)...
				{
					var pr = pngram[j];
					for (var x = 0; x < S; x++)
					{
						pr *= pdc[d[x], cngram[j, x]];
					}
					prs[j] = pr;
					p += pr;
				}
				// The log-likelihood is computed under the parameters from before this iteration.
				loglik += Math.Log(p);
				for (var j = 0; j < numNgrams; j++)
				{
					// For each datum, these posteriors sum to 1 over all sequences.
					var prab = prs[j] / p;
					newPngram[j] += prab;
					for (var x = 0; x < S; x++)
					{
						newPdc[d[x], cngram[j, x]] += prab;
					}
				}
			}
			pngram = newPngram;
			pdc = newPdc;
			NormalizeProbabilities();
			return loglik - ollik;
		}

		/// <summary>
		/// Afterwards, each class's column of pdc sums to 1 over all words, and pngram sums to 1
		/// over all sequences.
		/// </summary>
		private void NormalizeProbabilities()
		{
			for (var onClass = 0; onClass < C; onClass++)
			{
				var ps = 0.0;
				for (var value = 0; value < numDataValues; value++)
					ps += pdc[value, onClass];
				for (var value = 0; value < numDataValues; value++)
					pdc[value, onClass] /= ps;
			}

			var sum = 0.0;
			for (var ngram = 0; ngram < numNgrams; ngram++)
				sum += pngram[ngram];
			for (var ngram = 0; ngram < numNgrams; ngram++)
				pngram[ngram] /= sum;
		}

		/// <summary>
		/// Datum indexes into data and into the checker's verse references, and Occ is the
		/// expected-count score.
		/// </summary>
		public class Worst
		{
			public int Datum;
			public double Occ;
		}
	}
}

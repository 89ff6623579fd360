using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.Words;
using PtxUtils.Progress;
using PtxUtils;

namespace Paratext.Checking.Spelling
{
	/// <summary>
	/// Flags rarely used words that are within one edit of a word used at least five times, after
	/// both sides are put into decomposed form, and ranks them by a score.
	/// </summary>
	class EditDistanceHeuristic : SpellingHeuristic
	{
		private readonly List<SpellingHeuristicResult> results;
		private const int minLength = 6;
		private const int defaultWordCount = 100;
		private const int minWordCount = 5;

		public EditDistanceHeuristic(ScrText scrText, ISpellingStatuses spellingStatuses, Dictionary<string, WordOccurrences> wordOccs)
		{
			Profiling.Mark();
			results = new List<SpellingHeuristicResult>();

			// decompose any precomposed characters
			var decomposedWords = CreateDecomposedWords(wordOccs);

			var alphabet = GetLetters(decomposedWords.Keys);
			// Returning here leaves the result list empty, so this heuristic reports nothing for
			// projects with more than 200 distinct letters.
			if (alphabet.Length > 200)
			{
				// 200 is 40^2, so this means a word length of 40 or less has a chance to be analyzed
				// 40 is an absurdly long word (the longest word in English is 31 letters), and the chance of having edit distance 2 to some other word while being longer than 40 letters is hopefully quite low
				// then if you add the restriction that the edit distance equal word must appear reasonably frequently, it enumerates even less potential matches
				return;
			}

			var misspellings = wordOccs.Values.Where(wo => spellingStatuses.GetSpellingStatus(wo.Word).State != SpellingStatuses.StatusCorrect)
				.Select(wo => wo.Word).ToList();
			// Only words not marked correct are candidates; a candidate missing from the word list
			// gets a count of 100, which lowers its score.
			var groupedEdits = misspellings.Select(w => new { orig = w, origCount = wordOccs.ContainsKey(w) ? wordOccs[w].Count : defaultWordCount })	// not a typo if we can't find it, since it doesn't occur in the text
				.Where(a => a.orig.Length >= minLength)	// it turns out in checking recordings, all words <= 5 letters are too noisy and not worth flagging

				// Find words that could be mistypes
				.SelectMany(a => GetEdits(a.orig, alphabet).Distinct(), (a, edit) => new { orig = a, edit })
				.Where(a => a.edit.Length >= minLength && decomposedWords.ContainsKey(a.edit))	// bump up threshold here, or we flag a lot of proper names
				.Select(a => new { orig = a, editCount = decomposedWords[a.edit].Count }).Where(a => a.editCount >= minWordCount)
				.Select(a => new { Orig = a.orig.orig.orig, OrigCount = a.orig.orig.origCount, Edit = scrText.Normalize(a.orig.edit, true), EditCount = a.editCount })	// when we're done processing, normalize it
				.GroupBy(ed => ed.Orig, edgrp => edgrp);

			foreach (var editGrp in groupedEdits)
			{
				// for each typo candidate
				//  - compute its score
				//  - decide if its score is high enough to be a likely typo
				//  - and associate it with a list of words that it might be mististaken for

				var origCount = editGrp.First().OrigCount;
				// The score uses the candidate's count against all counts of nearby words: with a
				// count of 2 and nearby counts of 40, the proportion is 2/42 ≈ 0.048, so max(1 -
				// 0.143, 0) ≈ 0.857, divided by log10(2)+1 ≈ 1.30 gives about 0.66.
				var totalEditWordCount = editGrp.Sum(ed => ed.EditCount);
				// this will be 1 if there are no edits
				// this will be small if the edit counts are high
				double origWordProp = ((double)origCount) / (origCount + totalEditWordCount);
				// the probability that it's a typo:
				// the closer origWordProp is to 1, the more likely it's not a typo
				// the closer origWordDrop is to 0, the more likely it is a typo
				// even if it's obviously a typo, the more often it appears, the more likely it's not a typo
				// where the score starts to be effected by the count of the word (3333 and above, depending on how many edits it has)
				double score = Math.Max(1 - origWordProp * 3, 0);
				// A count of 1 leaves the score unchanged; a count of 10 halves it, so frequent
				// words rarely reach the 0.25 cut.
				score *= 1 / (Math.Log10(origCount) + 1);

				if (score < 0.25)
					continue;

				// Suggestions keep only nearby words holding more than a fifth of the combined
				// nearby count, at most four, in group order rather than by share.
				SpellingHeuristicResult res = new SpellingHeuristicResult
				{
					Word = editGrp.Key,

					// suggestions is words that editing the original into OK words
					Suggestions = editGrp.Select(ed =>
						new SpellingSuggestion
						{
							SuggestedWord = SpellingHeuristic.FixSuggestionCase(ed.Edit, wordOccs),
							Score = (double)ed.EditCount / totalEditWordCount,
						}).Where(sug => sug.Score > 0.2).Take(4).ToList(),
					Score = score,
				};
				results.Add(res);
			}

			// Results with the highest typo score come first.
			results = results.OrderByDescending(r => r.Score).ToList();
			Profiling.Mark("EditDistance");
		}

		public override string Id
		{
			get { return "EditDistance"; }
		}

		public override IEnumerable<SpellingHeuristicResult> GetResults()
		{
			return results;
		}

		/// <summary>
		/// Finds words that are close to <paramref name="word"/>.
		/// The result is ordered by frequency, with the highest frequency words
		/// coming first.
		/// </summary>
		public static List<WordOccurrences> FindCloseWords(ScrText scrText, string word, Dictionary<string, WordOccurrences> wordOccurrences)
		{
			// The word itself comes first if present, then diacritic-only variants, then one-edit
			// words, then two-edit words; each group is sorted by count and a word appears only
			// once.
			List<WordOccurrences> results = new List<WordOccurrences>();

			var chrCat = scrText.CharacterCategorizer;
			var alphabet = GetLetters(wordOccurrences.Keys);

			Dictionary<string, WordOccurrences> foundOccurrences = new Dictionary<string, WordOccurrences>();
			if (wordOccurrences.ContainsKey(word))
			{
				foundOccurrences[word] = wordOccurrences[word];
				results.Add(wordOccurrences[word]);
			}

			// prioritize words that just have diacritics added or removed or rearranged, as they're likely to be typos
			foreach (var wo in FindDiacriticOnlyChanges(word, wordOccurrences, chrCat.DiacriticCharacterRegex).OrderByDescending(wo => wo.Count))
			{
				foundOccurrences[wo.Word] = wo;
				results.Add(wo);
			}

			// Edits are generated in decomposed form, so lookups have to use decomposed keys; keys
			// that become equal after decomposition keep the last entry.
			var decomposedWords = CreateDecomposedWords(wordOccurrences);


			// find all words with off by one errors
			foreach (WordOccurrences wo in GetEdits(word, alphabet).Where(decomposedWords.ContainsKey)
				.Select(ed => decomposedWords[ed]).OrderByDescending(wo => wo.Count))
			{
				if (!foundOccurrences.ContainsKey(wo.Word))
				{
					results.Add(wo);
					foundOccurrences[wo.Word] = wo;
				}
			}

			// find all words with off by two errors
			foreach (WordOccurrences wo in GetEdits(word, alphabet).SelectMany(ed => GetEdits(ed, alphabet)).Where(decomposedWords.ContainsKey)
				.Select(ed => decomposedWords[ed]).OrderByDescending(wo => wo.Count))
			{
				if (!foundOccurrences.ContainsKey(wo.Word))
				{
					results.Add(wo);
					foundOccurrences[wo.Word] = wo;
				}
			}
			return results;
		}

		private static Dictionary<string, WordOccurrences> CreateDecomposedWords(Dictionary<string, WordOccurrences> wordOccs)
		{
			Dictionary<string, WordOccurrences> decomposedWords = new Dictionary<string, WordOccurrences>(wordOccs.Count);
			foreach (var kvp in wordOccs)
			{
				decomposedWords[kvp.Key.Normalize(NormalizationForm.FormD)] = kvp.Value;
			}

			return decomposedWords;
		}

		/// <summary>
		/// Returns each distinct character, keeping surrogate pairs together as one letter; a high
		/// surrogate at the very end of a word is dropped.
		/// </summary>
		private static string[] GetLetters(IEnumerable<string> words)
		{
			HashSet<string> letters = new HashSet<string>();
			foreach (string word in words)
			{
				for (int i = 0; i < word.Length; i++)
				{
					char c = word[i];
					if (Char.IsHighSurrogate(c))
					{
						if (i < word.Length - 1)
							letters.Add(word.Substring(i, 2));
					}
					else if (!Char.IsLowSurrogate(c))
					{
						letters.Add(c.ToString());
					}
				}
			}

			// Sorting gives the same alphabet order on every run, which keeps edit order and
			// suggestion order stable.
			return letters.OrderBy(w => w).ToArray();
		}

		/// <summary>
		/// Yields every single insertion, deletion, adjacent swap and substitution of str after
		/// decomposition, plus first-letter swaps to letters with the same base; duplicates are
		/// possible.
		/// </summary>
		private static IEnumerable<string> GetEdits(string str, string[] alphabet)
		{
			if (str.Length == 0)
				yield break;

			// decompose any precomposed characters
			str = str.Normalize(NormalizationForm.FormD);

			bool containsSurrogatePair = str.Any(Char.IsHighSurrogate);

			// insert every letter at every index
			for (int i = 0; i <= str.Length; i++)
			{
				// Inserting between a high and low surrogate would split the pair, so those
				// positions are skipped.
				if (!containsSurrogatePair || i >= str.Length || !Char.IsLowSurrogate(str[i]))
				{
					foreach (string letter in alphabet)
					{
						yield return str.Substring(0, i) + letter + str.Substring(i);
					}
				}
			}

			// remove each letter at its index
			int idx = 0;
			do
			{
				int length = 1;
				if (containsSurrogatePair && idx < str.Length - 1 && Char.IsHighSurrogate(str[idx]))
					length = 2;

				yield return str.Remove(idx, length);

				idx += length;
			} while (idx < str.Length);

			// transpose each adjacent letter
			idx = 0;
			do
			{
				// Words containing a surrogate pair take two characters as one letter here.
				string firstLetter = str.Substring(idx, Char.IsHighSurrogate(str[idx]) ? 2 : 1);
				if (idx + firstLetter.Length >= str.Length)
					break;

				string secondLetter = str.Substring(idx + firstLetter.Length, Char.IsHighSurrogate(str[idx + firstLetter.Length]) ? 2 : 1);

				string potential = str.Substring(0, idx) + secondLetter + firstLetter
				                   + str.Substring(idx + firstLetter.Length + secondLetter.Length);
				if (potential != str)
					yield return potential;

				idx += firstLetter.Length;
			} while (idx < str.Length - 1);

			// substitute each letter
			idx = 0;
			do
			{
				int length = 1;
				if (containsSurrogatePair && idx < str.Length - 1 && Char.IsHighSurrogate(str[idx]))
					length = 2;

				foreach (string letter in alphabet)
				{
					string potential = str.Substring(0, idx) + letter + str.Substring(idx + length);
					if (potential != str)
						yield return potential;
				}

				idx += length;
			} while (idx < str.Length);

			// substitute any diacritic combination of any character
			string noDiacritic = StringUtils.RemoveDiacritics(str);
			if (noDiacritic.Length > 0)
			{
				// Only the first letter is swapped for another alphabet letter whose base letter
				// matches.
				int length = Char.IsHighSurrogate(str[0]) ? 2 : 1;
				string firstLetter = str.Substring(0, length);
				foreach (string letter in alphabet)
				{
					string letterNoDiacritic = StringUtils.RemoveDiacritics(letter);
					if (letterNoDiacritic.Length <= 0 || letterNoDiacritic[0] != noDiacritic[0] || letter == firstLetter)
						continue;

					string potential = letter + str.Substring(length);
					if (potential != str)
						yield return potential;
				}
			}
		}

		/// <summary>
		/// Returns other words that match word once characters matching the project's diacritic
		/// class are removed; this scans the whole word list on each call.
		/// </summary>
		private static IEnumerable<WordOccurrences> FindDiacriticOnlyChanges(string word, Dictionary<string, WordOccurrences> wordOccurrences, string diacriticRegex)
		{
			string strippedWord = StripDiacritics(word, diacriticRegex);
			foreach (WordOccurrences wo in wordOccurrences.Values)
			{
				if (wo.Word != word && StripDiacritics(wo.Word, diacriticRegex) == strippedWord)
					yield return wo;
			}
		}

		private static string StripDiacritics(string word, string diacriticRegex)
		{
			// The diacritic regex is placed inside a character class, so it must be valid as class
			// content.
			return Regex.Replace(word.Normalize(NormalizationForm.FormD), "[" + diacriticRegex + "]", "");
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.Words;

namespace Paratext.Checking.Spelling
{
	/// <summary>
	/// Learns letter changes from the corrections the user gave (e.g. "recieve" -> "receive" gives "ie" -> "ei") and flags
	/// other words of the text where the same change gives a word that also occurs in the text.
	/// </summary>
	class CorrectionRuleHeuristic : SpellingHeuristic
	{
		private readonly ISpellingStatuses spellingStatuses;
		private readonly Dictionary<string, WordOccurrences> wordOccs;
		private readonly CharacterCategorizer categorizer;
		private readonly HashSet<KeyValuePair<string, string>> rules = new HashSet<KeyValuePair<string, string>>();

		public CorrectionRuleHeuristic(ISpellingStatuses spellingStatuses, Dictionary<string, WordOccurrences> wordOccs,
			CharacterCategorizer categorizer)
		{
			this.spellingStatuses = spellingStatuses;
			this.wordOccs = wordOccs;
			this.categorizer = categorizer;
			foreach (var status in spellingStatuses.KnownSpellingEntries.Where(s => s.State == SpellingStates.Incorrect))
				AddRule(status.Word, status.Correction);
		}

		public override string Id => "CorrectionRule";

		public override IEnumerable<SpellingHeuristicResult> GetResults()
		{
			foreach (var wo in wordOccs.Values.Where(wo => spellingStatuses.GetSpellingStatus(wo.Word).State == SpellingStates.Unknown))
			{
				var suggestions = rules.Where(r => r.Key.Length > 0 && wo.Word.Contains(r.Key))
					.Select(r => wo.Word.Replace(r.Key, r.Value)).Where(wordOccs.ContainsKey).Distinct().ToList();
				if (suggestions.Count > 0)
					yield return new SpellingHeuristicResult
					{
						Word = wo.Word,
						Score = 1,
						Suggestions = suggestions.Select(s => new SpellingSuggestion { SuggestedWord = FixSuggestionCase(s, wordOccs), Score = 1 }).ToList()
					};
			}
		}

		public override void NotifyStatus(string word, bool correct, string correction)
		{
			if (!correct)
				AddRule(word, correction);
		}

		/// <summary>Keeps the letters that differ between the word and its correction (without their common start and end)</summary>
		private void AddRule(string word, string correction)
		{
			if (string.IsNullOrEmpty(correction) || correction.Contains(' '))
				return;
			correction = correction.ToLowerInvariant();
			int start = 0;
			while (start < word.Length && start < correction.Length && word[start] == correction[start])
				start++;
			int end = 0;
			while (end < word.Length - start && end < correction.Length - start &&
					word[word.Length - 1 - end] == correction[correction.Length - 1 - end])
				end++;
			string wrong = word.Substring(start, word.Length - start - end);
			string right = correction.Substring(start, correction.Length - start - end);
			if (wrong.Concat(right).All(c => categorizer.IsWordFormingCharacter(c)))
				rules.Add(new KeyValuePair<string, string>(wrong, right));
		}
	}
}

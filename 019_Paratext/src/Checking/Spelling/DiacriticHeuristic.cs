/*
 * Groups the text's distinct words by their spelling with non-spacing marks removed, and in each
 * group of two or more forms flags every form not marked correct that some other form outnumbers.
 * Scores are shares of the group's total occurrences. All the work is done once in the
 * constructor, and GetResults hands back the stored list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.Words;

namespace Paratext.Checking.Spelling
{
	/// <summary>
	/// Flags a word written as a more frequent word of the text but with other diacritics (e.g. "mèsa" beside "mesa").
	/// </summary>
	class DiacriticHeuristic : SpellingHeuristic
	{
		private readonly List<SpellingHeuristicResult> results = new List<SpellingHeuristicResult>();

		public DiacriticHeuristic(ISpellingStatuses spellingStatuses, Dictionary<string, WordOccurrences> wordOccs)
		{
			foreach (var group in wordOccs.Values.GroupBy(wo => RemoveDiacritics(wo.Word)).Where(g => g.Count() > 1))
			{
				int total = group.Sum(wo => wo.Count);
				foreach (var wo in group.Where(wo => spellingStatuses.GetSpellingStatus(wo.Word).State != SpellingStatuses.StatusCorrect))
				{
					// Only strictly more frequent forms are suggested, so a form with none, such
					// as the most frequent one or one tied with it, is skipped.
					var others = group.Where(o => o != wo && o.Count > wo.Count).ToList();
					if (others.Count == 0)
						continue;
					// Example: with "mesa" 9 times and "mèsa" once, the total is 10, so "mèsa"
					// scores 1 - 1/10 = 0.9 and gets "mesa" as a suggestion scored 9/10 = 0.9.
					var result = new SpellingHeuristicResult { Word = wo.Word, Score = 1 - (double)wo.Count / total };
					result.Suggestions.AddRange(others.OrderByDescending(o => o.Count).Select(o =>
						new SpellingSuggestion { SuggestedWord = FixSuggestionCase(o.Word, wordOccs), Score = (double)o.Count / total }));
					results.Add(result);
				}
			}
		}

		public override string Id => "Diacritic";

		public override IEnumerable<SpellingHeuristicResult> GetResults()
		{
			return results;
		}

		private static string RemoveDiacritics(string word)
		{
			// FormD splits "è" into "e" plus a combining grave, and the grave is dropped; the key
			// is not recomposed because it only groups words.
			return new string(word.Normalize(NormalizationForm.FormD)
				.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());
		}
	}
}

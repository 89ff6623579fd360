using System.Collections.Generic;
using System.Linq;
using Paratext.Data.Words;

namespace Paratext.Checking.Spelling
{
	/// <summary>
	/// Flags a word mostly written with a capital (a name) whose other occurrences lack it.
	/// </summary>
	class CaseConsistencyHeuristic : SpellingHeuristic
	{
		private readonly List<SpellingHeuristicResult> results;

		public CaseConsistencyHeuristic(Dictionary<string, WordOccurrences> wordOccs)
		{
			// The most frequent form is not the lower case one, yet the lower case one occurs too
			results = wordOccs.Values.Where(wo => wo.Display != wo.Word && wo.CaseForms.Contains(wo.Word))
				.Select(wo => new SpellingHeuristicResult
				{
					Word = wo.Word,
					Score = 1,
					Suggestions = { new SpellingSuggestion { SuggestedWord = wo.Display, Score = 1 } }
				}).ToList();
		}

		public override string Id => "CaseConsistency";

		public override bool CaseSensitive => true;

		public override IEnumerable<SpellingHeuristicResult> GetResults()
		{
			return results;
		}
	}
}

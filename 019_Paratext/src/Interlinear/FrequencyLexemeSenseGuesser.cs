/*
 * Guesses a lexeme's sense from how often each sense was already chosen across all stored verse
 * data, considering only senses glossed in the configured language.
 */
using System.Collections.Generic;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;

namespace Paratext.Interlinear
{
	public class FrequencyLexemeSenseGuesser : LexemeSenseGuesser
	{
		private readonly string glossLanguage;
		private readonly Dictionary<string, int> senseCounts;

		public FrequencyLexemeSenseGuesser(VerseDataStorage verseDataStorage, string glossLanguage)
		{
			this.glossLanguage = glossLanguage;
			// Counts are keyed "lexemeId/senseId" and built once here, so later edits aren't
			// reflected; e.g. three stored uses of lexeme L with sense 2 give "L/2" → 3.
			senseCounts = verseDataStorage.GetAllVerseData()
				.SelectMany(kvp => kvp.Value.Clusters)
				.SelectMany(cd => cd.Lexemes)
				.GroupBy(ld => ld.LexemeId + "/" + ld.SenseId)
				.ToDictionary(g => g.Key, g => g.Count());
		}

		public LexiconSense GuessSense(LexemeCluster lexemeCluster, int lexemeNum)
		{
			var lexeme = lexemeCluster.Morphology.ElementAt(lexemeNum);
			// Unseen senses rank as 0, and ties keep the lexeme's sense order; null results when
			// no sense qualifies.
			var bestSense = lexeme.Senses
				.Where(sense => sense.Glosses.Any(gloss => gloss.Language == glossLanguage))
				.OrderByDescending(sense => senseCounts.ContainsKey(lexeme.Id + "/" + sense.Id)
				? senseCounts[lexeme.Id + "/" + sense.Id]
				: 0)
				.FirstOrDefault();
			return bestSense;
		}
	}
}

/*
 * Picks a sense for one lexeme of the cluster: the first sense, in the lexeme's own order, that
 * has a gloss in the configured language.
 */
using System.Linq;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;

namespace Paratext.Interlinear
{
	public class FirstLexemeSenseGuesser : LexemeSenseGuesser
	{
		private readonly string glossLanguage;

		public FirstLexemeSenseGuesser(string glossLanguage)
		{
			this.glossLanguage = glossLanguage;
		}

		public LexiconSense GuessSense(LexemeCluster lexemeCluster, int lexemeNum)
		{
			// ElementAt throws when lexemeNum is out of range, and the result is null when no
			// sense has such a gloss.
			return lexemeCluster.Morphology.ElementAt(lexemeNum).Senses.FirstOrDefault(
				sense => sense.Glosses.Any(gloss => gloss.Language == glossLanguage));
		}
	}
}

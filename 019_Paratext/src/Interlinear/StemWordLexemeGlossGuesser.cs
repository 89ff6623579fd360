/*
 * Adds a gloss borrowed from a stem or prefix homograph of the lexeme to a fallback guesser's
 * suggestions, and returns all the guesses sorted by score.
 */
using System.Collections.Generic;
using System.Linq;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using Paratext.Linguistics;

namespace Paratext.Interlinear
{
	class StemWordLexemeGlossGuesser : LexemeGlossGuesser
	{
		/// <summary>
		/// Score given to a borrowed gloss. It ranks below a fallback guess scored 1 and above one
		/// scored 0.5.
		/// </summary>
		const double scoreFactor = 0.8;

		private readonly LexiconV2 lexicon;
		private readonly LexemeGlossGuesser fallbackGuesser;
		private readonly string glossLanguage;

		public StemWordLexemeGlossGuesser(LexiconV2 lexicon, LexemeGlossGuesser fallbackGuesser, string glossLanguage)
		{
			this.lexicon = lexicon;
			this.fallbackGuesser = fallbackGuesser;
			this.glossLanguage = glossLanguage;
		}
		public IEnumerable<GlossGuess> GuessGlosses(Lexeme lexeme)
		{
			LanguageText stemGlossMatch = null;
			// A stem borrows a gloss from the prefix of the same form, and a prefix borrows one
			// from the stem; with no such homograph there is no match.
			if (lexeme.Type == LexemeType.Stem)
			{
				var prefix = this.lexicon.FirstHomograph(LexemeType.Prefix, lexeme.LexicalForm);
				// Only the first gloss in the gloss language, across all of the homograph's
				// senses, is borrowed.
				stemGlossMatch =
					prefix?.Senses.SelectMany(s => s.Glosses)
						.FirstOrDefault(g => g.Language == this.glossLanguage);
			}

			if (lexeme.Type == LexemeType.Prefix)
			{
				var stem = this.lexicon.FirstHomograph(LexemeType.Stem, lexeme.LexicalForm);
				stemGlossMatch =
					stem?.Senses.SelectMany(s => s.Glosses)
						.FirstOrDefault(g => g.Language == this.glossLanguage);
			}
			var baseGlosses =  this.fallbackGuesser.GuessGlosses(lexeme).ToList();
			if (stemGlossMatch != null)
			{
				baseGlosses.Add(new GlossGuess(stemGlossMatch.Text, scoreFactor));
			}

			// The sort is stable, so a borrowed gloss that ties a fallback score stays after it.
			// Lexemes that are neither stems nor prefixes get only the fallback guesses.
			return baseGlosses.OrderByDescending(g => g.Score);
		}
	}
}

/*
 * Guesses glosses with string-change rules learned from pairs of lexical form and gloss text
 * already in the lexicon, then appends the guesses of a fallback guesser. Training covers every
 * existing gloss at construction and each later gloss reported by the lexicon's gloss-added event.
 * Only glosses in the configured gloss language are used.
 */
using System.Collections.Generic;
using System.Linq;
using Paratext.LexicalContracts;
using Paratext.Linguistics;

namespace Paratext.Interlinear
{
	class RelatedLanguageLexemeGlossGuesser : LexemeGlossGuesser
	{
		readonly LexemeGlossGuesser m_fallbackGuesser;
		private readonly string m_glossLanguage;
		readonly PtxUtils.StringChangeRuleEngine m_ruleEngine;

		public RelatedLanguageLexemeGlossGuesser(LexiconV2 lexicon, LexemeGlossGuesser fallbackGuesser,
			string glossLanguage)
		{
			m_fallbackGuesser = fallbackGuesser;
			m_glossLanguage = glossLanguage;
			m_ruleEngine = new PtxUtils.StringChangeRuleEngine();

			lexicon.LexiconGlossAdded += lexicon_LexiconGlossAdded;
			foreach (Lexeme lexeme in lexicon.Lexemes.ToList())
			{
				foreach (LanguageText gloss in lexeme.Senses.SelectMany(lexiconSense => lexiconSense.Glosses))
				{
					TrainLexiconGloss(lexeme, gloss);
				}

				PtxUtils.Progress.Progress.Mgr.EndProgressIfCancelled();
			}

			m_ruleEngine.FinishTraining();
		}

		public IEnumerable<GlossGuess> GuessGlosses(Lexeme lexeme)
		{
			// The learned guess comes first with score 1, ahead of any fallback guesses.
			yield return new GlossGuess(m_ruleEngine.ApplyRules(lexeme.LexicalForm), 1);

			foreach (GlossGuess guess in m_fallbackGuesser.GuessGlosses(lexeme))
				yield return guess;
		}

		private void lexicon_LexiconGlossAdded(object sender, LexiconGlossAddedEventArgs e)
		{
			TrainLexiconGloss(e.Lexeme, e.Gloss);
			// Training is finished after each single added gloss, just as it is after the bulk
			// loop in the constructor.
			m_ruleEngine.FinishTraining();
		}

		private void TrainLexiconGloss(Lexeme lexeme, LanguageText lexiconGloss)
		{
			if (lexiconGloss.Language == m_glossLanguage)
				m_ruleEngine.Train(lexeme.LexicalForm, lexiconGloss.Text);
		}
	}
}

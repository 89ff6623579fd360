/*
 * Holds two static helpers for interlinear setup: one wires a standard InterlinearVerseCreator
 * from its collaborator objects, and the other checks that a glossing language is allowed by the
 * lexicon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using PtxUtils;
using Paratext.Base;
using Paratext.Data;
using Paratext.LexicalContracts;
using SIL.Scripture;
using Paratext.Data.Languages;
using Paratext.Data.Linguistics;
using Paratext.Linguistics;

namespace Paratext.Interlinear
{
	public static class InterlinearUtils
	{
		/// <summary>
		/// Creates a standard interlinear verse creator.
		/// </summary>
		public static InterlinearVerseCreator CreateStandardInterlinearVerseCreator(
			ScrText prjText, ScrText mdlText, LexiconV2 prjLexicon,
			LexicalAnalyser prjLexicalAnalyser, LexemeGlossGuesser lexemeGlossGuesser,
			LexemeSenseGuesser lexemeSenseGuesser, string glossLanguage, List<Lexeme> forcedPhrases,
			bool relatedLanguages)
		{
			var verseDataRescuer = new VerseDataRescuer();
			// Gloss case is adjusted between the project's and the model text's character
			// categorizers.
			var glossCaseAdjuster = new CharCatGlossCaseAdjuster(prjText.CharacterCategorizer,
				mdlText.CharacterCategorizer);
			var interlinearLexemeClusterCreator = new InterlinearLexemeClusterCreator(
				lexemeGlossGuesser, lexemeSenseGuesser, glossLanguage, glossCaseAdjuster);
			// The clump creator receives the project lexicon, the forced phrases, the gloss
			// language and the relatedLanguages flag.
			var interlinearClumpCreator = new InterlinearClumpCreator(prjLexicon, forcedPhrases,
				glossLanguage, relatedLanguages);
			// Punctuation creation asks the project text's categorizer whether a character is a
			// phrase-medial gap.
			var interlinearPunctCreator = new InterlinearPunctCreator(
				ch => prjText.CharacterCategorizer.IsPhraseMedialGap(ch));
			var interlinearItemXmlGenerator = new StandardInterlinearItemXmlGenerator();
			var interlinearVerseCreator = new InterlinearVerseCreator(prjLexicalAnalyser,
				verseDataRescuer, interlinearLexemeClusterCreator, interlinearClumpCreator,
				interlinearPunctCreator, interlinearItemXmlGenerator);
			return interlinearVerseCreator;
		}

		/// <summary>
		/// Determine which model language to use while generating the interlinear.
		/// </summary>
		/// <param name="glossingLanguageId">language id specified in the model dialog</param>
		/// <param name="lexicon">lexicon for the named or default project</param>
		/// <returns>The glossing language to use, i.e. the string identifier.</returns>
		public static string DetermineGlossingLanguage(string glossingLanguageId, LexiconV2 lexicon)
		{
			// The check applies only when the lexicon can be opened, and then a null
			// ValidLanguages rejects every id; otherwise the id is returned unchanged, even when
			// it is empty.
			if (lexicon.CanOpenInLexicon && (lexicon.ValidLanguages == null ||
				!lexicon.ValidLanguages.Contains(glossingLanguageId)))
			{
				throw new InvalidLanguageIdException(Localizer.Str(
					"InterlinearUtils_1", "The model text language ID is not valid for the associated lexical project."));
			}

			return glossingLanguageId;
		}
	}
}

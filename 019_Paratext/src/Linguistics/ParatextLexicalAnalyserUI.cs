using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.CommonForms;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using Linguistics;

namespace Paratext.Linguistics
{
    /// <summary>
    /// Represents an enhanced <see cref="ParatextLexicalAnalyser"/> that can prompt the user for some visual input.
    /// </summary>
    public class ParatextLexicalAnalyserUI : ParatextLexicalAnalyser
    {
        /// <summary>
        /// Initializes the user interface handling.
        /// </summary>
        /// <remarks>Needs to happen once during process initialization.</remarks>
        public static void Initialize()
        {
            // Plugs the dialog-based prompt into the base analyser; it must run before any
            // analyser asks the user for input.
            DefaultPromptUserForString = PromptUserForString;
        }

        /// <summary>
        /// Constructor passing all its arguments on to the base analyser.
        /// </summary>
        private ParatextLexicalAnalyserUI(ScrText scrText, LexiconV2 lexicon, WordAnalyses wordAnalyses,
            LemmaList lemmaList, Dictionary<string, List<WordAnalysis>> morphGuesses)
            : base(scrText, lexicon, wordAnalyses, lemmaList, morphGuesses)
        {
        }

        /// <summary>
        /// Prompts the user by means of a user interface.
        /// </summary>
        private static string PromptUserForString(ScrText scrText, string defAnalysis, Func<string, string> analysisValidator)
        {
            // Shown with no owner window; the validator is handed to the input box to check what
            // the user types.
            return InputBoxForm.Show(null,
                Localizer.Str("ParatextLexicalAnalyserUI_1", "Enter analysis"),
                Localizer.Str("ParatextLexicalAnalyserUI_2", "Enter Word Morphology"),
                defAnalysis, scrText, new InputBoxOptions(String.Format("{0}\n{1}\n{2}",
                Localizer.Str("ParatextLexicalAnalyserUI_3", "Enter prefixes and suffixes as follows: xyz+ word to make xyz a prefix to \"word\"; word +xyz to make xyz a suffix to \"word\". Note the space between the plus sign and \"word\"."),
                Localizer.Str("ParatextLexicalAnalyserUI_4", "You can enter infixes as follows: wo+xyz+rd to make an infix xyz in the morpheme \"word\". Note the absence of spaces."),
                Localizer.Str("ParatextLexicalAnalyserUI_5", "If a word consists of multiple stems, separate the stems with a space. For other words enter stems without additional punctuation either before or after.")),
                helpFormName: "EditWordMorphologyForm"),
                analysisValidator);
        }
    }
}

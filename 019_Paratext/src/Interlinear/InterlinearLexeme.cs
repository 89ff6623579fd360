using Paratext.LexicalContracts;

namespace Paratext.Interlinear
{
    /// <summary>
    /// Tracks a single lexeme that shows up in an interlinear, and whether specific gloss details have been chosen
    /// </summary>
    public class InterlinearLexeme
    {
        /// <summary>
        /// Holds one lexeme's gloss state, chosen sense, raw gloss, case-adjusted gloss and guess
        /// score.
        /// </summary>
        public Lexeme Lexeme;
        public GlossStates GlossState;
        public string SenseId;
        public string GlossText;
        public string CasedGlossText;
        /// <summary>
        /// Set to 1 for stored or sense-based glosses; otherwise holds the guesser's score, or 0 if
        /// there was no guess.
        /// </summary>
        public double Score;
    }
}

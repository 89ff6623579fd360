using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;

namespace Paratext.Interlinear
{
    #region LexemeSenseGuesser
    /// <summary>
    /// An object which tries to guess a lexeme's sense, based on analysis that has already been done.
    /// </summary>
    public interface LexemeSenseGuesser
    {
        /// <summary>
        /// lexemeNum identifies the lexeme within lexemeCluster whose sense is guessed.
        /// </summary>
        LexiconSense GuessSense(LexemeCluster lexemeCluster, int lexemeNum);
    }
    #endregion
}

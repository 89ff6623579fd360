/*
 * Declares a guesser that yields zero or more GlossGuess values for a given lexeme.
 */
using System.Collections.Generic;
using Paratext.LexicalContracts;

namespace Paratext.Linguistics
{
    public interface LexemeGlossGuesser
    {
        IEnumerable<GlossGuess> GuessGlosses(Lexeme lexeme);
    }
}

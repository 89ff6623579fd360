/*
 * Declares a contract whose implementers return a list of candidate rendering strings for a given
 * term.
 */
using System.Collections.Generic;
using Paratext.Data.Terms;

namespace Paratext.Base.Plugins
{
    public interface IRenderingsGuesser
    {

        List<string> GetGuessesForTerm(Term term);

    }
}

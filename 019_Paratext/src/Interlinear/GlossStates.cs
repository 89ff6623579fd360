/*
 * Enumerates five gloss states: Guess, DefaultMultiple, DefaultSingle, Specific and Excluded.
 */
namespace Paratext.Interlinear
{
    public enum GlossStates
    {
        Guess,
        DefaultMultiple,
        DefaultSingle,
        Specific,
        Excluded
    }
}

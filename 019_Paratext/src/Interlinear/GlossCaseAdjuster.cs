/*
 * Declares one operation that takes a gloss and a text and returns an adjusted gloss string.
 */
namespace Paratext.Interlinear
{
    public interface GlossCaseAdjuster
    {
        string Adjust(string gloss, string text);
    }
}

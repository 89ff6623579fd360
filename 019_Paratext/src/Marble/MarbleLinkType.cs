/*
 * Enumerates six link kinds: Strong, Thematic, Lexical, Textual, Image and Map.
 */
namespace Paratext.Marble
{
    public enum MarbleLinkType
    {
        Strong,
        Thematic,
        Lexical,
        Textual,
        Image,
        Map
    }
}

/*
 * Names four glossary occurrence scopes: first in paragraph, section, chapter, or all.
 */
namespace Paratext.Terms
{
    public enum GlossaryOccurrenceScope
    {
        FirstInParagraph,
        FirstInSection,
        FirstInChapter,
        All,
    }
}

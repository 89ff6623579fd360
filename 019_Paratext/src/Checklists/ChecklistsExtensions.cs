using System.Diagnostics.CodeAnalysis;
using SIL.Scripture;
using Paratext.Data;
using Paratext.Data.Repository;

namespace Paratext.Checklists
{
    /// <summary>
    /// Convenience extensions for various Paratext types.
    /// </summary>
    public static class ChecklistsExtensions
    {
        /// <summary>
        /// Return the first possible verse ref in the versification.
        /// </summary>
        public static VerseRef FirstVerseRef(this ScrText scrText)
        {
            // Verse 0 of Genesis 1 comes before verse 1, so it is the earliest reference in any
            // versification.
            return new VerseRef("GEN 1:0", scrText.Settings.Versification);
        }

        /// <summary>
        /// Return the last possible verse ref in the versification.
        /// </summary>
        public static VerseRef LastVerseRef(this ScrText scrText)
        {
            // The book, chapter and verse are set in that order because LastChapter and LastVerse
            // depend on the book and chapter already set on the reference.
            VerseRef lastRef = new VerseRef("GEN 1:1", scrText.Settings.Versification);
            lastRef.BookNum = Canon.LastBook;
            lastRef.ChapterNum = lastRef.LastChapter;
            lastRef.VerseNum = lastRef.LastVerse;
            return lastRef;
        }
    }
}

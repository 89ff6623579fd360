namespace Paratext.WordList
{
    using SIL.Scripture;
    using System.Collections.Generic;
    using Paratext.EditMenu;
    using Paratext.Data.Find;
    using Paratext.Data.StudyBible;
    using Paratext.Data;

    /// <summary>
    /// This class helps us find verses but it has some subtleties which may seem surprising until
    /// they are understood. Word List is sometimes used to find words in verses which are part of a
    /// study bible addition (SBA). SBAs (and notes within them) are represented by <see
    /// cref="ExternalUsfmProject"/> instances. We save a whole chapter at a time of an
    /// externalUsfmProject. When creating the search text from that project we need to be able to
    /// work out (for example) which verses correspond to a note and we base this on the book code
    /// and chapter of the reference. We do this in <see
    /// cref="FindReplaceInFiles.GetVerseText"/>. So the process to avoid is, for each verse, save
    /// the chapter marked as modified, search the text in our way, discard the save. That process
    /// is highly inefficient. Instead what we do is, for each reference, check if we have already
    /// searched that chapter by checking the <see cref="lastBookAndChapter"/> field; if we have
    /// already searched that chapter we look for the verse in a cached chapterVerses list and
    /// otherwise we get the text of the whole chapter and do the searches on its verses.
    /// The cache can be cleared by any search.
    /// </summary>
    public class WordListVerseTextSource
    {
        /// <summary>
        /// Verse text is cached per chapter; lastBookAndChapter holds the BBBCCC key, with 0
        /// meaning empty.
        /// </summary>
        private readonly ScrText scrText;
        private readonly bool isStudyBibleAdditons;
        private readonly FindReplaceInFiles findInFiles;
        private readonly StudyBibleMergedUsfmProvider textProvider;
        private int lastBookAndChapter = 0;
        private readonly Dictionary<VerseRef, string> chapterVerses = new Dictionary<VerseRef, string>();

        public WordListVerseTextSource(ScrText scrText)
        {
            this.scrText = scrText;
            this.isStudyBibleAdditons = scrText.Settings.IsStudyBibleAdditions;
            // Only study bible additions need the find helper and merged text provider; other
            // projects read verses directly.
            if (this.isStudyBibleAdditons)
            {
                this.findInFiles = new FindReplaceInFiles(scrText, false, true);
                this.textProvider = StudyBibleMergedUsfmProvider.Get(scrText, true);
            }
        }

        public string GetVerseText(VerseRef vref)
        {
            if (!this.isStudyBibleAdditons)
            {
                return this.scrText.Parser.GetVerseUsfmText(vref, includeFigures: true, quoteAttributes: true);
            }

            string verseText;
            // Moving to a new chapter throws away the old verses and parses the whole new chapter
            // once.
            if (this.lastBookAndChapter != vref.BBBCCC)
            {
                // Don't know which verses we need so get the whole chapter
                this.chapterVerses.Clear();
                var chapterText = this.textProvider.GetText(vref, includeFigures: true, quoteAttributes: true);

                // First process the specified chapter marking modified so that that can be saved
                foreach (var verseInfo in this.findInFiles.GetVerseText(vref.Book, chapterText, true))
                {
                    // A later entry for the same reference overwrites an earlier one.
                    this.chapterVerses[verseInfo.VerseRef] = verseInfo.SearchText;
                }

                this.lastBookAndChapter = vref.BBBCCC;
            }

            if (!this.chapterVerses.TryGetValue(vref, out verseText))
            {
                // Verses absent from the parsed chapter return null rather than an empty string.
                return null;
            }

            return verseText;
        }

        /// <summary>
        /// Call before a new search so text changed since the last fill is read again.
        /// </summary>
        public void ClearCache()
        {
            this.lastBookAndChapter = 0;
            this.chapterVerses.Clear();
        }
    }
}

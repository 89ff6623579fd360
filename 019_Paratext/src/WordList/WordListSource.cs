/*
 * Supplies the words shown in a project word list, along with the spelling statuses that apply to
 * them. Load fills the protected words list exposed by Words and stores the statuses that
 * GetSpellingStatuses returns, so Load must run before either is read. The default source merges
 * the word-occurrence keys with every word that has a known spelling entry.
 */
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Checking.Spelling;
using Paratext.Data;
using SIL.Extensions;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.Words;

namespace Paratext.WordList
{
    public abstract class WordListSource
    {
        /// <param name="wordOccs">Occurrences of all words likely to be misspelled in the project.
        /// May already contain entries, so it will normally only have to add to the existing
        /// dictionary.</param>
        public abstract Dictionary<string, WordOccurrences> Load(ScrText scrText,
            Dictionary<string, WordOccurrences> wordOccs, bool appendWords = false);

        public abstract ISpellingStatuses GetSpellingStatuses(bool baseStatuses);

        public abstract string Title { get; }

        protected List<string> words = new List<string>();

        public List<string> Words => words;

        public virtual bool HasMoreResults => false;

        public virtual bool Sortable => false;

        /// <summary>
        /// Callers reach this only through an override, because base sources report HasMoreResults
        /// as false and this throws NotImplementedException.
        /// </summary>
        public virtual List<string> GetMoreResults(System.Func<string, bool> acceptWord = null) =>
            throw new System.NotImplementedException();

        public virtual Dictionary<string, Checking.Spelling.SpellingResult> SpellingResults => null;

    }

    public class DefaultWordListSource : WordListSource
    {
        private ISpellingStatuses spellingStatuses;
        /// <summary>
        /// Assigned by Load only for study Bible additions, from the settings project's statuses,
        /// so GetSpellingStatuses(true) can return null.
        /// </summary>
        private ISpellingStatuses baseSpellingStatuses;

        public override Dictionary<string, WordOccurrences> Load(ScrText scrText,
            Dictionary<string, WordOccurrences> wordOccs, bool appendWords = false)
        {
            bool isStudyBibleAdditions = scrText.Settings.IsStudyBibleAdditions;
            spellingStatuses = SpellingStatuses.Get(scrText);

            if (isStudyBibleAdditions)
                baseSpellingStatuses = SpellingStatuses.Get(scrText.SettingsScrText);

            // The set drops duplicates across all sources. With appendWords, earlier words are
            // kept: old {a,b} plus keys {b,c} gives {a,b,c}.
            var tempWords = new HashSet<string>(appendWords ? words : Enumerable.Empty<string>());

            tempWords.AddRange(wordOccs.Keys);
            tempWords.AddRange(from ss in spellingStatuses.KnownSpellingEntries select ss.Word);

            if (baseSpellingStatuses != null)
                tempWords.AddRange(from ss in baseSpellingStatuses.KnownSpellingEntries select ss.Word);

            words = tempWords.ToList();

            // Only words changes here, and wordOccs is returned unmodified.
            return wordOccs;
        }

        public override bool Sortable => true;
        public override ISpellingStatuses GetSpellingStatuses(bool baseStatuses) =>
            baseStatuses ? baseSpellingStatuses : spellingStatuses;

        public override string Title => Localizer.Str("WordListSource_1", "Wordlist");
    }
}

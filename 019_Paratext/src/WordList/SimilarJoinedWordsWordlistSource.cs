/*
 * Builds a word list of spellings that differ only by word-medial punctuation, zero-width joiners,
 * or the separator between adjacent words, so likely wrongly joined or split words can be reviewed
 * side by side. Load runs FindWords once, or twice for study Bible additions, and FindWords feeds
 * each USFM text run through MultiSink to two finders that write into the same results and
 * surface-to-base dictionaries. The joined finder matches runs of words against the caller's word
 * list; the spaced finder matches adjacent word pairs against each other. Load then sorts the
 * found words so variants sit together and builds the helper behind the grouping members.
 */
namespace Paratext.WordList
{
    using NetLoc;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Data;
    using Data.Checking;
    using Data.Checking.Spelling;
    using Data.StudyBible;
    using Data.Words;
    using PtxUtils.Progress;

    /// <summary>
    /// A word list source for user assistance in identifying incorrectly joined or separated words.
    /// The implementation is based upon a simple algorithm:
    /// - Find least medial punctuation
    /// - Remove punctuation from all words
    /// - Find duplicates
    /// </summary>
    public class SimilarJoinedWordsWordlistSource : WordListSource, GroupedWordListSource
    {
        #region fields
        /// <summary>
        /// Base form (medials removed) for each entry of the sorted word list, at the same index;
        /// rebuilt at the end of each Load.
        /// </summary>
        private List<string> keys;
        /// <summary>
        /// Null until Load finishes, so the grouping members return neutral defaults before then.
        /// </summary>
        private GroupedWordListHelper groupedListHelper;
        private ISpellingStatuses spellingStatuses;
        /// <summary>
        /// Only assigned when the text is a study Bible additions project, so it can be null
        /// otherwise.
        /// </summary>
        private ISpellingStatuses baseSpellingStatuses;
        #endregion

        /// <summary>
        /// Loads this Wordlist
        /// </summary>
        /// <param name="scrText">scripture text</param>
        /// <param name="wordOccs">user selected list of words to use when analyzing</param>
        /// <returns>wordlist</returns>
        public override Dictionary<string, WordOccurrences> Load(ScrText scrText, Dictionary<string, WordOccurrences> wordOccs, bool appendWords = false)
        {
            var isStudyBibleAdditions = scrText.Settings.IsStudyBibleAdditions;
            spellingStatuses = SpellingStatuses.Get(scrText);
            if (isStudyBibleAdditions)
                baseSpellingStatuses = SpellingStatuses.Get(scrText.SettingsScrText);

            Dictionary<string, WordOccurrences> results = new Dictionary<string, WordOccurrences>();
            // Maps each found surface word to the base form it was grouped under; every key added
            // to results gets an entry here in the same step.
            Dictionary<string, string> surfaceToBaseWord = new Dictionary<string, string>();
            var cc = scrText.CharacterCategorizer;

            // Study Bible additions are scanned through a MergedStudyBible wrapper unless the text
            // already is one; the caller's wordOccs supply the candidates for joined-word matches.
            FindWords((isStudyBibleAdditions && !(scrText is MergedStudyBible)) ? new MergedStudyBible(scrText) : scrText, wordOccs, results,
                         surfaceToBaseWord, spellingStatuses);

            // The second pass writes into the same results and mapping, so a word found in both
            // passes ends up with the occurrence object and base word from this pass.
            if (isStudyBibleAdditions)
                // StudyBible entries don't have spelling to check against so they will all appear as unapproved.
                FindWords(scrText.SettingsScrText, wordOccs, results, surfaceToBaseWord, baseSpellingStatuses);

            words = results.Keys.ToList();
            // Sorting by the medial- and space-free form places variants such as "to day",
            // "to-day" and "today" next to each other.
            words.Sort(new SimilarJoinedWordsComparer(scrText, cc));
            keys = new List<string>(words.Count);
            foreach (var word in words)
            {
                // RecordResult always sets the base word together with the results entry, so every
                // sorted word has a mapping here.
                keys.Add(surfaceToBaseWord[word]);
            }

            // The helper takes the parallel word and base lists; group boundaries and filtering
            // come from it.
            groupedListHelper = new GroupedWordListHelper(words, keys);

            return results;
        }

        public override ISpellingStatuses GetSpellingStatuses(bool baseStatuses)
        {
            // The base statuses are null unless Load ran on study Bible additions.
            return baseStatuses ? baseSpellingStatuses : spellingStatuses;
        }

        public override string Title { get { return Localizer.Str("SimilarJoinedWordsWordlistSource_1", "Incorrectly Joined or Split Word List"); } }

        public bool IsGroupStart(int index)
        {
            // Before Load nothing is a group start, filtering yields an empty list and nothing
            // matches.
            return groupedListHelper?.IsGroupStart(index) ?? false;
        }

        public List<string> SetFilteredWords(List<string> filteredWords)
        {
            return groupedListHelper?.SetFilteredWords(filteredWords) ?? new List<string>();
        }

        public bool MatchesFilter(string word)
        {
            return groupedListHelper?.MatchesFilter(word) ?? false;
        }

        /// <summary>
        /// Hide any occurrences where the words are already marked as correct in <see cref="ISpellingStatuses"/>.
        /// </summary>
        public bool HideOccurrencesSpelledCorrectly { get; set; }

        #region private methods

        /// <summary>
        /// Removes each medial string and also the zero-width non-joiner and zero-width joiner;
        /// with medials {"-"}, "to-day" becomes "today". Case and spaces are left as they are.
        /// </summary>
        private static string RemoveMedials(string word, string[] medials)
        {
            foreach (var medial in medials.Concat(new[] {"\u200C", "\u200D"}))
            {
                word = word.Replace(medial, "");
            }

            return word;
        }

        /// <summary>
        /// Holds the recording logic shared by both finders; every instance built in one FindWords
        /// call writes into the same results and base-word dictionaries.
        /// </summary>
        private abstract class SimilarJoinedWordsFinderBase
        {
            protected readonly CharacterCategorizer cc;
            private readonly Dictionary<string, WordOccurrences> results;
            private readonly Dictionary<string, string> surfaceToBaseMapping;
            private readonly ISpellingStatuses spelling;
            private readonly bool hideOccurrencesSpelledCorrectly;
            public abstract void HandleText(UsfmParserState state, List<WordAndPunct> wordsInText);

            protected SimilarJoinedWordsFinderBase(Dictionary<string, WordOccurrences> results, Dictionary<string, string> surfaceToBaseMapping, CharacterCategorizer cc, ISpellingStatuses spelling, bool hideOccurrencesSpelledCorrectly)
            {
                this.results = results;
                this.surfaceToBaseMapping = surfaceToBaseMapping;
                this.cc = cc;
                this.spelling = spelling;
                this.hideOccurrencesSpelledCorrectly = hideOccurrencesSpelledCorrectly;
            }

            protected string RemoveMedials(string word)
            {
                return SimilarJoinedWordsWordlistSource.RemoveMedials(word, cc.WordMedialPunctuation);
            }

            /// <summary>
            /// Adds a group under baseWord: each matched listed occurrence, plus the combined form
            /// lowerWord with this verse unless oneWordItem is set, meaning the hit was a single
            /// listed word whose variants are already in foundWords.
            /// </summary>
            protected void RecordResult(string baseWord, string word, string lowerWord, SIL.Scripture.VerseRef vref, List<WordOccurrences> foundWords, bool oneWordItem)
            {
                if (hideOccurrencesSpelledCorrectly)
                {
                    // When hiding, the group is skipped only if the combined form and every
                    // variant are Approved; one unapproved spelling keeps the whole group.
                    bool approved =  spelling.GetSpellingStatus(lowerWord).State == SpellingStates.Approved;
                    approved &= foundWords.All(fw => spelling.GetSpellingStatus(cc.ToLower(fw.Word)).State == SpellingStates.Approved);
                    if (approved)
                        return;
                }
                foreach (var wo in foundWords)
                {
                    results[wo.Word] = wo;
                    surfaceToBaseMapping[wo.Word] = baseWord;
                }

                if (!oneWordItem)
                {
                    WordOccurrences.AddWordOccurrence(results, lowerWord, word, vref);
                    surfaceToBaseMapping[lowerWord] = baseWord;
                }
            }
        }

        /// <summary>
        /// Finds runs of consecutive words whose joined, medial-free lowercase form equals the
        /// medial-free form of a word in the caller's list.
        /// </summary>
        private class SimilarJoinedWordFinder : SimilarJoinedWordsFinderBase
        {
            private readonly Dictionary<string, List<WordOccurrences>> wordsWithoutPunctuation;

            public SimilarJoinedWordFinder(Dictionary<string, WordOccurrences> wordOccs,
                Dictionary<string, WordOccurrences> results,
                Dictionary<string, string> surfaceToBaseMapping,
                CharacterCategorizer cc,
                ISpellingStatuses spelling,
                bool hideOccurrencesSpelledCorrectly
                ) : base(results, surfaceToBaseMapping, cc, spelling, hideOccurrencesSpelledCorrectly)
            {
                // Groups the caller's words by medial-free form; with "-" as a medial, "today" and
                // "to-day" share the key "today".
                wordsWithoutPunctuation = new Dictionary<string, List<WordOccurrences>>(wordOccs.Count);
                foreach (var wo in wordOccs.Values)
                {
                    string wordWithoutMedials = RemoveMedials(wo.Word);
                    List<WordOccurrences> prev;
                    if (!wordsWithoutPunctuation.TryGetValue(wordWithoutMedials, out prev))
                        wordsWithoutPunctuation[wordWithoutMedials] = prev = new List<WordOccurrences>();
                    prev.Add(wo);
                }
            }

            /// <summary>
            /// Example with "today" and "to-day" listed: for text "to day", start 0 first looks up
            /// "to" (reported only if several listed spellings reduce to it), then "today" after
            /// crossing the space, which records "to day" together with both listed words under
            /// "today".
            /// </summary>
            public override void HandleText(UsfmParserState state, List<WordAndPunct> wordsInText)
            {
                var wordAggregator = new StringBuilder();
                var wordAggregatorWithPunct = new StringBuilder();
                for (var iFirstWord = 0; iFirstWord < wordsInText.Count; iFirstWord++)
                {
                    // Each start position begins a fresh run in both builders.
                    wordAggregator.Length = wordAggregatorWithPunct.Length = 0;
                    for (var delta = 0; delta < wordsInText.Count - iFirstWord; delta++)
                    {
                        // A run only grows across a separator made entirely of whitespace; an
                        // empty separator also qualifies, since All is true for an empty string.
                        if (delta != 0 && !wordsInText[iFirstWord + delta - 1].Punct.All(char.IsWhiteSpace))
                            break;
                        wordAggregator.Append(cc.ToLower(RemoveMedials(wordsInText[iFirstWord + delta].Word)));
                        wordAggregatorWithPunct.Append(wordsInText[iFirstWord + delta].Word);
                        List<WordOccurrences> list;
                        string word = wordAggregator.ToString();
                        if (wordsWithoutPunctuation.TryGetValue(word, out list))
                        {
                            // A single word is reported only when several listed spellings
                            // collapse to it, while a multi-word run is reported on any match.
                            if (delta != 0 || list.Count > 1)
                            {
                                string wordWithPunct = wordAggregatorWithPunct.ToString();
                                RecordResult(word, wordWithPunct, cc.ToLower(wordWithPunct), state.VerseRef, list, delta == 0);
                            }
                        }

                        // The separator is appended after the lookup so the surface form of a
                        // longer run keeps the original spacing between words.
                        wordAggregatorWithPunct.Append(wordsInText[iFirstWord + delta].Punct);
                    }
                }
            }
        }

        /// <summary>
        /// Finds adjacent word pairs whose joined, medial-free lowercase form matches that of
        /// another pair spelled differently, collecting every distinct spelling under the shared
        /// key across the whole scan.
        /// </summary>
        private class SimilarSpacedWordFinder : SimilarJoinedWordsFinderBase
        {
            private readonly Dictionary<string, List<WordOccurrences>> wordsWithoutSpaces = new Dictionary<string, List<WordOccurrences>>(200000);

            public SimilarSpacedWordFinder(
                Dictionary<string, WordOccurrences> results,
                Dictionary<string, string> surfaceToBaseMapping,
                CharacterCategorizer cc,
                ISpellingStatuses spelling,
                bool hideOccurrencesSpelledCorrectly
                ) : base(results, surfaceToBaseMapping, cc, spelling, hideOccurrencesSpelledCorrectly)
            {
            }


            public override void HandleText(UsfmParserState state, List<WordAndPunct> wordsInText)
            {
                for (var wordIndex = 0; wordIndex < wordsInText.Count; wordIndex++)
                {
                    // The last word has no successor, and pairs are formed only across whitespace
                    // or empty separators.
                    if (wordIndex != (wordsInText.Count - 1) && wordsInText[wordIndex].Punct.All(char.IsWhiteSpace))
                    {
                        var wordWithoutMedials = cc.ToLower(RemoveMedials(wordsInText[wordIndex].Word + wordsInText[wordIndex + 1].Word));
                        // The surface form keeps the actual separator, e.g. "to day", while the
                        // key joins the two words as "today".
                        var wordWithPunct = wordsInText[wordIndex].Word + wordsInText[wordIndex].Punct + wordsInText[wordIndex + 1].Word;
                        var lowerWord = cc.ToLower(wordWithPunct);

                        List<WordOccurrences> prev;
                        bool exists = wordsWithoutSpaces.TryGetValue(wordWithoutMedials, out prev);
                        prev = prev ?? new List<WordOccurrences>();
                        // An existing spelling is reused when it equals this pair's lowercase
                        // surface form once medials are removed from both.
                        var ow = prev.Find(w => RemoveMedials(w.Word) == RemoveMedials(lowerWord));
                        if (ow == null)
                        {
                            // Only a new spelling for a key already seen produces a result, and it
                            // is recorded against the earlier spellings before being added, so a
                            // key with one spelling never produces a result.
                            if (exists)
                            {
                                RecordResult(wordWithoutMedials, wordWithPunct, lowerWord, state.VerseRef, prev, false);
                            }
                            ow = new WordOccurrences(lowerWord);
                            prev.Add(ow);
                        }
                        // Every occurrence of the pair is counted on its entry, the first one
                        // included.
                        ow.AddOccurrence(state.VerseRef, wordWithPunct, lowerWord);
                        wordsWithoutSpaces[wordWithoutMedials] = prev;
                    }
                }
            }
        }

        /// <summary>
        /// Splits each text run into words once and hands the same list to each finder in turn.
        /// </summary>
        private sealed class MultiSink : UsfmParserSink
        {
            private readonly SimilarJoinedWordsFinderBase[] sinks;
            private readonly CharacterCategorizer cc;

            public MultiSink(CharacterCategorizer cc, params SimilarJoinedWordsFinderBase[] sinks)
            {
                this.cc = cc;
                this.sinks = sinks;
            }

            public override void Text(UsfmParserState state, string text)
            {
                var words = cc.WordAndPuncts(text, true, false).ToList();
                foreach (var sink in sinks)
                {
                    sink.HandleText(state, words);
                }
            }
        }

        /// <summary>
        /// Runs both finders over every selected book of scrText, advancing the progress session by
        /// one step per book.
        /// </summary>
        private void FindWords(ScrText scrText, Dictionary<string, WordOccurrences> wordOccs, Dictionary<string, WordOccurrences> results,
            Dictionary<string, string> surfaceToBaseMapping, ISpellingStatuses spellingStatuses)
        {
            var cc = scrText.CharacterCategorizer;

            var findJoinedWordsSink = new SimilarJoinedWordFinder(wordOccs, results, surfaceToBaseMapping, cc, spellingStatuses, HideOccurrencesSpelledCorrectly);
            var findSpacedWordsSink = new SimilarSpacedWordFinder(   results, surfaceToBaseMapping, cc, spellingStatuses, HideOccurrencesSpelledCorrectly);
            var sink = new MultiSink(cc, findJoinedWordsSink, findSpacedWordsSink);

            using (IProgressSession session = Progress.Mgr.StartTask(0, scrText.Settings.BooksPresentSet.Count,
                Localizer.Str("SimilarJoinedWordsWordlistSource_2", "Finding Incorrectly Joined or Split Words...")))
            {
                foreach (int bookOfBible in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
                {
                    var usfmTokens = scrText.Parser.GetUsfmTokens(bookOfBible);
                    // Parsing starts at chapter 1, verse 0 in the project's versification.
                    SIL.Scripture.VerseRef vref = new SIL.Scripture.VerseRef(bookOfBible, 1, 0, scrText.Settings.Versification);
                    var parser = new UsfmParser(scrText, scrText.ScrStylesheet(bookOfBible), usfmTokens, vref, sink);
                    parser.ProcessTokens();
                    session.Incr(1);
                }
            }
        }

        /// <summary>
        /// Orders words by their medial- and space-free form with the project collator and breaks
        /// ties on the full strings, so every variant of one base word stays adjacent.
        /// </summary>
        private class SimilarJoinedWordsComparer : IComparer<string>
        {
            private readonly CharacterCategorizer cc;
            private readonly IComparer<string> collator;

            public SimilarJoinedWordsComparer(ScrText scrText, CharacterCategorizer cc)
            {
                this.cc = cc;
                collator = ParatextStringCollator.CreateStringCollator(scrText, false);
            }

            public int Compare(string x, string y)
            {
                // Only ordinary spaces are removed here; "to day" and "today" both reduce to
                // "today" and are then ordered by their original strings.
                var xww = RemoveMedials(x, cc.WordMedialPunctuation).Replace(" ", "");
                var yww = RemoveMedials(y, cc.WordMedialPunctuation).Replace(" ", "");

                var noPunctSorted = collator.Compare(xww, yww);
                if (noPunctSorted == 0)
                    return collator.Compare(x, y);
                return noPunctSorted;
            }
        }

        #endregion
    }
}

using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.StudyBible;
using Paratext.Checking.Reference;
using PtxUtils;
using SIL.Scripture;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Paratext.Checking
{
    /// <summary>
    /// Cache of quantities that are expensive to compute and change so rarely that it's worthwhile to cache them:
    /// the punctuation patterns used, the empty chapters and the footnote statistics.
    /// </summary>
    public class ScannedCheckSettingsCache
    {
        readonly ScrText scrText;
        readonly object syncObj = new object();

        /// <summary>Keep an MRU cache of any ScrText that is being used.</summary>
        private static readonly WeakMRUCache<HexId, ScannedCheckSettingsCache> cache = new WeakMRUCache<HexId, ScannedCheckSettingsCache>(1);

        /// <summary>
        /// Study Bible additions projects are wrapped in a MergedStudyBible unless they already are
        /// one, so the statistics cover the merged text.
        /// </summary>
        private ScannedCheckSettingsCache(ScrText scrText)
        {
            this.scrText = scrText.Settings.IsStudyBibleAdditions
                ? scrText is MergedStudyBible ? scrText : new MergedStudyBible(scrText)
                : scrText;
            // The change listener is registered with the unwrapped project's text scope and
            // priority -10.
            WriteLockManager.Default.AddPriorityChangeListener(this.ChangeListener, true,
                    WriteScope.ProjectText(scrText), default(WriteLockManager.ListenerScopeTypes), -10);
        }

        public static ScannedCheckSettingsCache Get(ScrText scrText)
        {
            // Keyed by project Guid with a capacity of one, so fetching a second project can evict
            // the first; the factory ignores its argument and captures scrText.
            return cache.Get(scrText.Guid, scr => new ScannedCheckSettingsCache(scrText));
        }

        private Dictionary<string, char> punctuationUsage;

        /// <summary>
        /// Get, possibly computing, the dictionary that tells what punctuation character is most commonly used
        /// in each of several contexts.  If a given context has no characters at all associated with it, there
        /// will be no entry in the returned Dictionary.
        /// </summary>
        public Dictionary<string, char> PunctuationUsage
        {
            get
            {
                lock (syncObj)
                {
                    // The computation runs inside the lock, so concurrent readers wait for one
                    // scan rather than each starting its own.
                    if (this.punctuationUsage == null)
                        FindPunctuationUsage();
                    return punctuationUsage;
                }
            }
        }

        /// <summary>Get the book+chapter for each empty chapter in the project</summary>
        public List<string> EmptyChapters
        {
            get
            {
                lock (syncObj)
                {
                    // One marker scan fills both EmptyChapters and the note counts.
                    if (this.markerInfoSink == null)
                        InitializeMarkerCheck();
                    return markerInfoSink.EmptyChapters;
                }
            }
        }

        private Dictionary<string, bool> finalPuncRequired;

        /// <summary>
        /// Get a dictionary telling for each style of text containing references whether the formal Scripture
        /// Text and References require a final punctuation mark in that context.  It tells true for
        /// styles where at least half of the references also show the required final punctuation.
        /// </summary>
        public Dictionary<string, bool> FinalPuncRequired
        {
            get
            {
                lock (syncObj)
                {
                    if (finalPuncRequired == null)
                        FindPunctuationUsage();
                    return finalPuncRequired;
                }
            }
        }

        /// <summary>
        /// Get counts of certain statistics about footnotes with a certain style marker,
        /// such as callers used in footnotes.
        /// </summary>
        public NoteCounts GetNoteCounts(string marker)
        {
            lock (syncObj)
            {
                if (this.markerInfoSink == null)
                    InitializeMarkerCheck();
                return markerInfoSink.GetNoteCounts(marker);
            }
        }

        /// <summary>Handle any change in the project's text by clearing the cached values.</summary>
        private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
        {
            // A project no longer in the collection is dropped from the cache rather than having
            // its values cleared.
            if (!ScrTextCollection.IsPresent(scrText))
            {
                cache.RemoveKey(scrText.Guid);
                return;
            }
            UpdateCache();
        }

        /// <summary>
        /// Clearing all three under the lock keeps a reader from seeing a half-reset state; each is
        /// rebuilt lazily on next use.
        /// </summary>
        private void UpdateCache()
        {
            lock (syncObj)
            {
                punctuationUsage = null;
                finalPuncRequired = null;
                markerInfoSink = null;
            }
        }

        /// <summary>Compute the punctuationUsage dictionary</summary>
        private void FindPunctuationUsage()
        {
            // The keys of this dictionary are Strings like "\\qt(", that is, a USFM style name followed by
            // either '(' meaning the start of the reference text, or ')' meaning the end of it.
            // A space represents a character there that is not punctuation;
            // the nul char represents "no text there".
            // The values of this dictionary count the number of occurrences of
            // each kind of punctuation in this context.
            Dictionary<string, Dictionary<char, int>> punctuationPairUsage =
                    new Dictionary<string, Dictionary<char, int>>();
            // For each context, tell whether a majority of the references' parenthesized ranges end with
            // 'scrText.Settings.ReferenceFinalPunctuation', which isn't itself necessarily a single character.
            Dictionary<string, int> finalPuncRequiredCounts = new Dictionary<string, int>();
            // The ending may be several characters long, so it is compared as a string and not
            // through the per-character tallies.
            string requiredEnding = scrText.Settings.ReferenceFinalPunctuation;

            // Only canonical books are scanned here, unlike InitializeMarkerCheck, which takes
            // every selected book.
            IEnumerable<int> booksPresent = scrText.Settings.BooksPresentSet.SelectedBookNumbers.
                        Where(bookNum => Canon.IsCanonical(bookNum));
            foreach (int bookNum in booksPresent)
            {
                var tokens = scrText.Parser.GetTextTokens(bookNum, 0, true, true, false);
                // This loop is pretty expensive, so include only tokens with parallel passage betweens.
                foreach (ParatextTextToken token in tokens.Where(token =>
                            ParallelPassageReferenceScanner.IsMarkerScannerCaresAbout(token.StyleName)))
                {
                    if (!string.IsNullOrEmpty(token.Text))
                    {
                        string text = token.Text.Trim();
                        // The count is a running vote: +1 when the ending is present and -1 when
                        // missing. Two with and three without gives -1, so false.
                        if (!finalPuncRequiredCounts.TryGetValue(token.StyleName, out int existingPuncCount))
                            existingPuncCount = 0;
                        if (ReferenceContainsValidFinalPunct(text, requiredEnding))
                        {
                            finalPuncRequiredCounts[token.StyleName] = existingPuncCount + 1;
                        }
                        else
                        {
                            finalPuncRequiredCounts[token.StyleName] = existingPuncCount - 1;
                        }
                        // Each token is tallied twice, under "style(" for its first character and
                        // "style)" for its last.
                        string beforeAfters = "()";
                        for (int nth = 0; nth < beforeAfters.Length; nth++)
                        {
                            char ch = beforeAfters[nth];
                            string key = token.StyleName + ch;
                            if (!punctuationPairUsage.ContainsKey(key))
                            {
                                // This is the first time encountering this kind of context.
                                punctuationPairUsage.Add(key, new Dictionary<char, int>());
                            }
                            // Record the current punctuation mark, or the lack of one, in this context.
                            char punct = GetTokenPunctuation(text, ch);
                            if (!punctuationPairUsage[key].ContainsKey(punct))
                            {
                                // This is the first occurence of this kind of punctuation in this context.
                                punctuationPairUsage[key].Add(punct, 1);
                            }
                            else
                            {
                                // The context already knows about this kind of punctuation; count one more.
                                punctuationPairUsage[key][punct]++;
                            }
                        }
                    }
                }
            }
            // Transform the integer values in the last dictionary to bools.
            this.finalPuncRequired = finalPuncRequiredCounts.ToDictionary(kvp => kvp.Key, kvp => kvp.Value >= 0);

            this.punctuationUsage = new Dictionary<string, char>();
            foreach (var keyValuePair in punctuationPairUsage)
            {
                // The strict greater-than keeps the first mark reaching the maximum, so ties go to
                // whichever the dictionary enumerates first.
                int maxCount = 0;
                // Find the most common kind of punctuation mark used with this kind of context.
                foreach (var nextKVP in keyValuePair.Value.Where(kvp => kvp.Value > maxCount))
                {
                    // maxCount is read by the Where lambda on each step, so only larger counts
                    // replace the stored mark.
                    maxCount = nextKVP.Value;
                    // The convention is that a nul character really represents "no punctuation mark".
                    this.punctuationUsage[keyValuePair.Key] = nextKVP.Key;
                }
            }
        }

        /// <summary>
        /// Get the parenthesis mark or space punctuation, if any. beforeAfter is '(' or ')' depending on
        /// whether the punctuation is at the start or end of the text.
        /// </summary>
        private char GetTokenPunctuation(string tokenText, char beforeAfter)
        {
            // Returns '\0' for empty text, a space when the end character is not punctuation, and
            // otherwise that character.
            if (beforeAfter == '(')
            {
                // If the first char is not punctuation or a space, then no punctutation is used there.
                if (string.IsNullOrEmpty(tokenText))
                    return '\0';
                else if (!scrText.CharacterCategorizer.IsPunctuation(tokenText[0]))
                    return ' ';
                else
                    return tokenText[0];
            }
            else // we want final punctuation
            {
                // If the last char is not punctuation or a space, then no punctutation is used there.
                if (string.IsNullOrEmpty(tokenText) || (tokenText.Length < 2))
                    return '\0';
                else if (!scrText.CharacterCategorizer.IsPunctuation(tokenText[tokenText.Length - 1]))
                    return ' ';
                else
                    return tokenText[tokenText.Length - 1];
            }
        }

        /// <summary>
        /// Tell whether a reference appears to have the final punctuation required. This is a subset of
        /// IsScriptureReferenceCorrectlyFormatted, but we ignore the allowed final parens at the end.
        /// </summary>
        private static bool ReferenceContainsValidFinalPunct(string parallelRef, string finalPunct)
        {
            // Trailing closing parentheses are stripped first, so "Mk 1.2.)" matches the ending
            // ".".
            parallelRef = parallelRef.TrimEnd(')');

            return parallelRef.EndsWith(finalPunct, StringComparison.Ordinal);
        }

        private FirstPassSink markerInfoSink;

        /// <summary>Initialize the information about certain style tags.</summary>
        private void InitializeMarkerCheck()
        {
            // A new sink is used for each scan; its state carries across books, and
            // FinishProcessing runs once per book.
            markerInfoSink = new FirstPassSink();
            foreach (int bookNum in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
            {
                // Chapter 1, verse 0 is the start position passed to the parser for each book.
                VerseRef vref = new VerseRef(bookNum, 1, 0);
                List<UsfmToken> tokens = scrText.Parser.GetUsfmTokens(bookNum);
                UsfmParser parser = new UsfmParser(scrText.ScrStylesheet(bookNum), tokens, vref,
                            markerInfoSink);
                parser.ProcessTokens();
                markerInfoSink.FinishProcessing();
            }
        }

        /// <summary>
        /// UsfmParserSink to parse text in the main Scripture and find selected quantities, such as empty chapters and note callers.
        /// </summary>
        private class FirstPassSink : UsfmParserSink
        {
            /// <summary>Code for Book</summary>
            private string currentBook;
            /// <summary>Number of the current chapter, or the anticipated one</summary>
            private string currentChapter = "1";
            /// <summary>Tells if whether the current chapter includes any publishable text yet.</summary>
            bool currentChapterHasText;
            /// <summary>
            /// Book+chapter for each chapter found without publishable text.
            /// </summary>
            private readonly List<string> emptyChapters = new List<string>();
            /// <summary>
            /// The keys for these NoteCounts are the note style tags, such as "\\x", "\\fe", and "\\fs".
            /// </summary>
            private readonly Dictionary<string, NoteCounts> noteCounts = new Dictionary<string, NoteCounts>();

            public override void StartBook(UsfmParserState state, string marker, string code)
            {
                currentBook = code;
                currentChapter = "1";
                currentChapterHasText = false;
            }

            // Record a definition of a Chapter in a unique place.
            public override void Chapter(UsfmParserState state, string number, string marker, string altNumber, string pubNumber)
            {
                // Chapter 1 is anticipated before we see any \c definition, and we want to see it even when it comes
                // after a \c 0 definition for front matter or some kind of intro.
                if (number != "1")
                {
                    // Is this really the end of the preceding chapter?
                    if (!currentChapterHasText)
                        emptyChapters.Add(currentBook + currentChapter);
                    currentChapter = number;
                    currentChapterHasText = false;
                }
            }

            public override void StartNote(UsfmParserState state, string marker, string caller, string category, bool closed)
            {
                GetNoteCounts(marker).IncrementCaller(caller);
            }

            /// <summary>
            /// When we find some real text, that shows that the current chapter is not an "Empty Chapter" until
            /// we find evidence to the contrary at the end of the chapter.
            /// </summary>
            public override void Text(UsfmParserState state, string text)
            {
                if (state.IsPublishable && !string.IsNullOrWhiteSpace(text))
                {
                    currentChapterHasText = true;
                }
                // Count text inside a footnote or cross reference that has the
                // style \\fr or \\xo as an origin for that note's marker.
                if (state.NoteTag != null && state.CharTag != null)
                {
                    if (state.CharTag.Marker == "fr" || state.CharTag.Marker == "xo")
                        GetNoteCounts(state.NoteTag.Marker).IncrementOriginPresent();
                }
            }

            public List<string> EmptyChapters { get => emptyChapters; }

            /// <summary>
            /// Take care of any details that needed to be deferred to the end of parsing, because we
            /// wouldn't know the result in mid-stream.
            /// </summary>
            public void FinishProcessing()
            {
                // The last chapter of the last book ends with the file, so we won't get any "Chapter" event to end
                // it as we do the regular chapters.  Thus we still need to handle it explicitly at the end.
                if (!currentChapterHasText)
                {
                    emptyChapters.Add(currentBook + currentChapter);
                }
            }

            public NoteCounts GetNoteCounts(string marker)
            {
                // Creates an empty NoteCounts on first request, so unknown markers read as all
                // zeros.
                if (!noteCounts.TryGetValue(marker, out NoteCounts counts))
                {
                    noteCounts[marker] = counts = new NoteCounts();
                }
                return counts;
            }
        }
    }

    /// <summary>Counts of certain things about notes with a particular style marker.</summary>
    public sealed class NoteCounts
    {
        private int nbrPlusCallers;
        private int nbrMinusCallers;
        private int nbrOtherCallers;
        private int nbrWithOrigin;
        private string defaultCaller;

        /// <summary>Record a new footnote with the given caller.</summary>
        public void IncrementCaller(string caller)
        {
            if (caller == "+")
                nbrPlusCallers++;
            else if (caller == "-")
                nbrMinusCallers++;
            else
                nbrOtherCallers++;
        }

        /// <summary>Record a new footnote with the \fr or \xo tag near the beginning.</summary>
        public void IncrementOriginPresent()
        {
            nbrWithOrigin++;
        }

        /// <summary>Tell what the most commonly used caller is: "+", "-", or '*' for any other caller.</summary>
        public string DefaultCaller
        {
            get
            {
                if (defaultCaller == null)
                {
                    // Ties go to "+" first, then "-". With no notes at all the default is "+". The
                    // result is cached and not updated by later increments.
                    int max = System.Math.Max(nbrPlusCallers, System.Math.Max(nbrMinusCallers, nbrOtherCallers));
                    if (max == nbrPlusCallers)
                        defaultCaller = "+";
                    else if (max == nbrMinusCallers)
                        defaultCaller = "-";
                    else
                        defaultCaller = "*";
                }
                return defaultCaller;
            }
        }

        /// <summary>Tell whether a majority of the footnotes have origin stuff (\fr or \xo).</summary>
        public bool ShouldHaveOrigin
        {
            // Add 1 then divide by 2 rounds up when it matters.
            get { return nbrWithOrigin >= (nbrPlusCallers + nbrMinusCallers + nbrOtherCallers + 1) / 2; }
        }

    }
}

/*
 * Scans a whole project once and keeps the derived values for checks to read. These values are the
 * usual punctuation before and after each parallel-reference marker, whether those references
 * usually end with final punctuation, which chapters are empty, and note caller and origin counts
 * per marker. Get returns a shared instance kept in a most-recently-used weak cache of size one,
 * keyed by project GUID. Each accessor takes syncObj and computes its values on first use. A
 * write-lock listener clears the values when the project text changes, or evicts the instance when
 * the project is no longer present. NoteCounts holds the per-marker note tallies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PtxUtils;
using PtxUtils.Progress;
using Paratext.Checks.References;
using Paratext.Data;
using Paratext.Data.StudyBible;
using SIL.Scripture;

namespace Paratext.Checks
{
    #region ScannedCheckSettingsCache

    /// <summary>
    /// A general purpose cache for Checks.  By moving scanned data from Checking Settings to this cache,
    /// we make checks running faster.
    /// </summary>
    public class ScannedCheckSettingsCache
    {
        /// <summary>
        /// Study Bible additions projects are wrapped in MergedStudyBible unless they already are
        /// one, so scans read the merged text.
        /// </summary>
        private readonly ScrText scrText;
        private Dictionary<string, char> punctuationUsage;
        private Dictionary<string, bool> finalPuncRequired;

        /// <summary>
        /// Holds one entry, so asking for another project's cache replaces this one.
        /// </summary>
        private static readonly WeakMRUCache<HexId, ScannedCheckSettingsCache> cache =
            new WeakMRUCache<HexId, ScannedCheckSettingsCache>(1);

        private ScannedCheckSettingsCache(ScrText scrText)
        {
            this.scrText = scrText.Settings.IsStudyBibleAdditions && !(scrText is MergedStudyBible) ?
                new MergedStudyBible(scrText) : scrText;
            // The listener is registered with the project as passed in, not the merged wrapper, so
            // changes to its text clear the cached values.
            WriteLockManager.Default.AddPriorityChangeListener(ChangeListener, true,
                                                               WriteScope.ProjectText(scrText));
        }

        /// <summary>
        /// Guards the three lazily computed fields across the accessors and UpdateCache.
        /// </summary>
        private readonly object syncObj = new object();

        /// <summary>
        /// Reuses the cached instance for the project's GUID or creates one. If a marker scan was
        /// cancelled, its partial sink is dropped here so the next marker access scans again.
        /// </summary>
        public static ScannedCheckSettingsCache Get(ScrText scrText)
        {
            ScannedCheckSettingsCache cachedData = cache.Get(scrText.Guid,
                                                                scr => new ScannedCheckSettingsCache(scrText));
            if (cachedData.markerInfoSink != null && !cachedData.markerInfoSink.CalculationsComplete)
                cachedData.markerInfoSink = null;
            return cachedData;
        }

        #region PunctuationUsage
        /// <summary>
        /// Maps a marker plus "(" or ")" to the punctuation most often seen first or last in that
        /// marker's text. An entry is missing when no single character predominates.
        /// </summary>
        public Dictionary<string, char> PunctuationUsage
        {
            get
            {
                lock (syncObj)
                {
                    if (punctuationUsage == null)
                        FindPunctuationUsage();
                    return punctuationUsage;
                }
            }
        }
        #endregion

        #region Empty Chap Markers/MarkerChecker
        /// <summary>
        /// Entries are the book code joined to the chapter number, for example "GEN3".
        /// </summary>
        public List<string> EmptyChapters
        {
            get
            {
                lock (syncObj)
                {
                    if (markerInfoSink == null)
                        InitializeMarkerCheck();
                    return markerInfoSink.EmptyChapters;
                }
            }
        }
        #endregion

        /// <summary>
        /// Maps a marker to true when at least as many of its references end with the project's
        /// final punctuation as do not.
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

        #region Note Counts By Marker
        /// <summary>
        /// Null until a marker access triggers InitializeMarkerCheck, and reset to null by
        /// UpdateCache or by Get after a cancelled scan.
        /// </summary>
        private FirstPassSink markerInfoSink;
        /// <summary>
        /// A parser sink reused across every book in one scan. It collects empty chapters and
        /// per-marker note counts as tokens are processed.
        /// </summary>
        private class FirstPassSink: UsfmParserSink
        {
            private string currentChapter = "1";
            private bool currentChapterHasText = false;
            private string currentBook;

            private readonly List<string> emptyChapters = new List<string>();
            /// <summary>
            /// InitializeMarkerCheck sets this to false if the scan is cancelled; Get then discards
            /// the sink.
            /// </summary>
            public bool CalculationsComplete;

            private readonly Dictionary<string, NoteCounts> noteCounts = new Dictionary<string, NoteCounts>();

            public override void StartBook(UsfmParserState state, string marker, string code)
            {
                currentBook = code;
                currentChapter = "1";
                currentChapterHasText = false;
            }

            /// <summary>
            /// Chapter 1 is skipped because StartBook already set it. Example: when chapter 4
            /// starts and chapter 3 had no publishable non-blank text, "GEN3" is recorded.
            /// </summary>
            public override void Chapter(UsfmParserState state, string number, string marker, string altNumber, string pubNumber)
            {
                if (number != "1")
                {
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
            /// Only publishable, non-whitespace text marks a chapter as having text.
            /// </summary>
            public override void Text(UsfmParserState state, string text)
            {
                if (state.IsPublishable && !string.IsNullOrWhiteSpace(text))
                    currentChapterHasText = true;

                // Have to assign these to a local variable to make the compiler happy
                // (Null check doesn't work otherwise.)
                var noteTag = state.NoteTag;
                if (noteTag != null)
                {
                    var charTag = state.CharTag;
                    if (charTag != null)
                    {
                        string charTagMarker = charTag.Marker;
                        // Text in an fr or xo character style inside a note counts as an origin
                        // for that note's marker.
                        if (charTagMarker == "fr" || charTagMarker == "xo")
                            GetNoteCounts(noteTag.Marker).IncrementOriginPresent();
                    }
                }
            }

            public List<string> EmptyChapters => emptyChapters;

            /// <summary>
            /// Must be called after each book, because no later chapter marker will close that
            /// book's last chapter.
            /// </summary>
            public void FinishProcessing()
            {
                if (!currentChapterHasText)
                    emptyChapters.Add(currentBook + currentChapter);
            }

            /// <summary>
            /// Creates an empty tally the first time a marker is seen, so callers never get null.
            /// </summary>
            public NoteCounts GetNoteCounts(string marker)
            {
                if (!noteCounts.TryGetValue(marker, out var counts))
                    noteCounts[marker] = counts = new NoteCounts();
                return counts;
            }
        }
        #endregion

        /// <summary>
        /// The first call runs the full marker scan under the lock. An unseen marker gets a new,
        /// empty tally.
        /// </summary>
        public NoteCounts GetNoteCounts(string marker)
        {
            lock (syncObj)
            {
                if (markerInfoSink == null)
                    InitializeMarkerCheck();

                return markerInfoSink.GetNoteCounts(marker);
            }
        }

        #region Event Handling
        /// <summary>
        /// If the project is no longer present, its entry is removed from the static cache instead
        /// of being cleared.
        /// </summary>
        private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
        {
            if (!ScrTextCollection.IsPresent(scrText))
            {
                cache.RemoveKey(scrText.Guid);
                return;
            }

            UpdateCache();
        }

        /// <summary>
        /// Clearing the fields makes the next access rescan the project text.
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

        #endregion

        #region Private methods

        /// <summary>
        /// Scans the canonical books that are present, looking only at tokens whose style the
        /// parallel-passage scanner handles. For each marker, a running score gains 1 for each
        /// reference ending in final punctuation and loses 1 for each that does not. Separately,
        /// the first and last characters of each reference are counted.
        /// </summary>
        private void FindPunctuationUsage()
        {
            Dictionary<string, Dictionary<char, int>> dic = new Dictionary<string, Dictionary<char, int>>();
            Dictionary<string, int> plusMinusCounts = new Dictionary<string, int>();
            string endChar = scrText.Settings.ReferenceFinalPunctuation;
            foreach (int bookNum in scrText.Settings.BooksPresentSet.SelectedBookNumbers.Where(Canon.IsCanonical))
            {
                foreach (ParatextTextToken token in scrText.Parser.GetTextTokens(bookNum).Where(token => ParallelPassageReferenceScanner.IsMarkerScannerCaresAbout(token.StyleName)))
                {
                    if (string.IsNullOrEmpty(token.Text))
                        continue;

                    // Trimming means a whitespace-only token reaches GetTokenPunctuation as empty
                    // and is counted as '\0'.
                    string tokenText = token.Text.Trim();
                    plusMinusCounts.TryGetValue(token.StyleName, out int currentCount);
                    if (ReferenceContainsValidFinalPunct(tokenText, endChar))
                        plusMinusCounts[token.StyleName] = currentCount + 1;
                    else
                        plusMinusCounts[token.StyleName] = currentCount - 1;

                    // look at and record the first and last chars from the token
                    const string beforeAfterChars = "()"; // we need to do these 2 characters
                    for (int cIdx = 0; cIdx < beforeAfterChars.Length; cIdx++)
                    {
                        var detailsKey = token.StyleName + beforeAfterChars[cIdx];
                        if (!dic.ContainsKey(detailsKey))
                            dic.Add(detailsKey, new Dictionary<char, int>());

                        char foundPunc = GetTokenPunctuation(tokenText, beforeAfterChars[cIdx]);
                        if (!dic[detailsKey].ContainsKey(foundPunc))
                            dic[detailsKey].Add(foundPunc, 1);
                        else
                            dic[detailsKey][foundPunc]++;
                    }
                }
            }

            // A score of zero counts as required. Example: 3 with and 2 without give +1, so true;
            // 2 with and 3 without give -1, so false.
            finalPuncRequired = plusMinusCounts.ToDictionary(kvp => kvp.Key, kvp => kvp.Value >= 0);
            punctuationUsage = new Dictionary<string, char>();
            foreach (var kvp in dic)
            {
                int maxCount = 0;
                bool ambiguous = false;
                // Where is evaluated lazily, so it compares against the maxCount as updated.
                // Counts are in dictionary enumeration order. Example: with '(' 5, ' ' 2, '[' 5,
                // the first is kept at 5, ' ' is skipped, and '[' ties, so the marker is left out.
                // A later higher count such as ')' 7 clears ambiguous again.
                foreach (var keyValuePair in kvp.Value.Where(keyValuePair => keyValuePair.Value >= maxCount))
                {
                    ambiguous = (maxCount == keyValuePair.Value); // same as last max?
                    maxCount = keyValuePair.Value;
                    punctuationUsage[kvp.Key] = keyValuePair.Key;
                }

                // if we had 2 ambiguous results, there is not a predominant something. It shouldn't change the expect result!
                if (ambiguous)
                    punctuationUsage.Remove(kvp.Key);
            }
        }

        /// <summary>
        /// Returns the punctuation character itself, a space when the character is not punctuation,
        /// or '\0' when there is nothing to examine. For the closing side, text shorter than two
        /// characters gives '\0'.
        /// </summary>
        private char GetTokenPunctuation(string tokenText, char beforeAfter)
        {
            if (beforeAfter == '(')
            {
                // fetch the first char from the token matching a paren
                if (string.IsNullOrEmpty(tokenText))
                    return '\0'; // don't return a blank meaning we found something!
                
                if (!scrText.CharacterCategorizer.IsPunctuation(tokenText[0]))
                    return ' ';
                return tokenText[0];
            }
        
            // we want to examine the last token to find out if it is a closing paren
            if (string.IsNullOrEmpty(tokenText) || tokenText.Length < 2)
                return '\0';
        
            if (!scrText.CharacterCategorizer.IsPunctuation(tokenText[tokenText.Length - 1]))
                return ' ';
            return tokenText[tokenText.Length - 1];
        }

        /// <summary>
        /// Trailing ")" characters are stripped before the ordinal suffix test, so "Mk 1.2.)"
        /// matches a final "." just as "Mk 1.2." does.
        /// </summary>
        private static bool ReferenceContainsValidFinalPunct(string parallelRef, string finalPunct)
        {
            parallelRef = parallelRef.TrimEnd(')'); // if the project type uses parens in the parallel ref, ignore them when looking at the printing of it

            if (parallelRef.EndsWith(finalPunct, StringComparison.Ordinal))
                return true;

            return false; // we found nothing!
        }

        /// <summary>
        /// Parses every present book's USFM tokens through one fresh sink, starting each at chapter
        /// 1, verse 0. On cancellation it warns the user, marks the sink incomplete and stops. The
        /// caller still reads the partial data, and Get discards it on the next request.
        /// </summary>
        private void InitializeMarkerCheck()
        {                                                   
            markerInfoSink = new FirstPassSink {CalculationsComplete = true};
            using (IProgressSession progressSession = Progress.Mgr.StartTask(0, scrText.Settings.BooksPresentSet.Count,
                NetLoc.Localizer.Str("ScannedCheckSettingsCache_CalculatingValuesForMarkersCheck", "Calculating values for Markers check...")))
            {
                foreach (int book in scrText.Settings.BooksPresentSet.SelectedBookNumbers)
                {
                    VerseRef vref = new VerseRef(book, 1, 0);
                    List<UsfmToken> tokens = scrText.Parser.GetUsfmTokens(book);
                    UsfmParser parser = new UsfmParser(scrText, scrText.ScrStylesheet(book), tokens,
                                                       vref, markerInfoSink);
                    parser.ProcessTokens();
                    markerInfoSink.FinishProcessing();
                    if (progressSession.Cancelled)
                    {
                        Alert.Show(NetLoc.Localizer.Str("ScannedCheckSettingsCache_InaccurateResults", "Markers check results may be inaccurate" +
                            " because all required values were not calculated.\n\nRun the" +
                            " Markers check again without cancelling to get accurate results."),
                            NetLoc.Localizer.Str("ScannedCheckSettingsCache_Paratext", "Paratext"),
                            AlertButtons.Ok, AlertLevel.Warning);
                        markerInfoSink.CalculationsComplete = false;
                        return;
                    }

                    progressSession.Incr(1);
                }
            }
        }
       #endregion
   }
   #endregion

    #region NoteCounts

    /// <summary>
    /// Per-marker tally of note callers and of notes with origin references, filled by
    /// FirstPassSink.
    /// </summary>
    public sealed class NoteCounts
    {
        private int nbrPlusCallers;
        private int nbrMinusCallers;
        private int nbrOtherCallers;
        private int nbrWithOrigin;
        private string defaultCaller;

        public void IncrementCaller(string caller)
        {
            if (caller == "+")
                nbrPlusCallers++;
            else if (caller == "-")
                nbrMinusCallers++;
            else
                nbrOtherCallers++;
        }

        public void IncrementOriginPresent()
        {
            nbrWithOrigin++;
        }

        /// <summary>
        /// Computed once and then cached. Ties prefer "+" then "-", so with no notes at all the
        /// result is "+". Example: 3 "+", 3 "-" and 1 other gives "+".
        /// </summary>
        public string DefaultCaller
        {
            get
            {
                if (defaultCaller == null)
                {
                    int maxCount = Math.Max(nbrPlusCallers, Math.Max(nbrMinusCallers, nbrOtherCallers));
                    if (maxCount == nbrPlusCallers)
                        defaultCaller = "+";
                    else if (maxCount == nbrMinusCallers)
                        defaultCaller = "-";
                    else
                        defaultCaller = "*";
                }

                return defaultCaller;
            }
        }

        /// <summary>
        /// True when at least half of all notes, rounded up, have origins. Example: 5 notes need 3
        /// and 4 notes need 2. With 0 notes the result is true.
        /// </summary>
        public bool ShouldHaveOrigin
        {
            get
            {
                int totalNotes = nbrPlusCallers + nbrMinusCallers + nbrOtherCallers;
                return nbrWithOrigin >= (totalNotes + 1) / 2;
            }
        }
    }
    #endregion
}

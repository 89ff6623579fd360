using PtxUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.Data.Linguistics;
using Paratext.Data.Terms.Filters;
using SIL.Scripture;
using Paratext.InternalShared.Terms;

namespace Paratext.Data.Terms
{
    #region Rendering counts and status

    /// <summary> Get some simple counts for a rendering. </summary>
    public sealed class TermRenderingMatcher : StringMatcherBase, IRenderingMatcher
    {
        private List<string> renderingsList;
        private readonly TermRendering rendering;

        /// <summary> Get some counts for rendering. </summary>
        public TermRenderingMatcher(TermRendering rendering)
            : base()
        {
            this.rendering = rendering;
        }

        #region Methods and Properties

        /// <summary>
        /// True when any search string contains wildcard pattern syntax.
        /// </summary>
        public bool HasRenderingsUsingPatterns => SearchStrings.Any(TermRendering.RenderingUsesPatterns);

        /// <summary>
        /// Returns, per search string, how many times each matched text was seen across up to
        /// maxReferences referenced verses; occurrencesFound counts only verses with non-empty
        /// text.
        /// </summary>
        public Dictionary<string, Dictionary<string, int>> FindAllPatternMatches(
            Term term,
            ScrText scrText,
            bool onlyIncludePatterns,
            LexicalAnalyser lexicalAnalyser,
            int maxReferences,
            out int occurrencesFound,
            TermFilterSelectionAdapter filter = null)
        {
            var refText = GetReferencedText(term, scrText, maxReferences, filter);
            occurrencesFound = refText.Count;
            var allFoundNormal = new Dictionary<string, Dictionary<string, int>>();
            foreach (var text in refText)
            {
                foreach (var foundMatchesForRendering in FindAllRenderings(text, scrText, onlyIncludePatterns, lexicalAnalyser))
                {
                    Dictionary<string, int> foundMatches;
                    // TryGetValue leaves foundMatches null when absent, so the inner dictionary is
                    // created lazily.
                    allFoundNormal.TryGetValue(foundMatchesForRendering.Key, out foundMatches);
                    if (foundMatches == null)
                        allFoundNormal[foundMatchesForRendering.Key] = foundMatches = new Dictionary<string, int>();
                    foreach (var foundMatch in foundMatchesForRendering.Value)
                    {
                        int count;
                        foundMatches.TryGetValue(foundMatch, out count);
                        foundMatches[foundMatch] = count + 1;
                    }
                }
            }
            return allFoundNormal;
        }

        /// <summary> Compute the count/status in item. </summary>
        public RenderingCounts RecheckItem(ScrText scrText, LexicalAnalyser analyser, IEnumerable<VerseRef> vrefs, TermFilterSelectionAdapter filterAdapter = null)
        {
            RenderingCounts result = new RenderingCounts();
            // Books numbered after REV are only counted when present in the project; canonical
            // books are kept even if absent.
            var originalOnlyBookNumber = Canon.BookIdToNumber("REV", true);
            var bookSet = scrText.Settings.BooksPresentSet;
            var vrefCache = BiblicalTermsHTMLBuilder.GetVerseCache(scrText);
            var added = new HashSet<int>();
            foreach (var vref in vrefs)
            {
                // Copy so that changing versification does not alter the caller's reference.
                var versesVrefCopy = new VerseRef(vref);
                versesVrefCopy.ChangeVersification(scrText.Settings.Versification);
                // Several source references can map to one verse after versification change; each
                // verse is counted once.
                if (added.Contains(versesVrefCopy.BBBCCCVVV))
                    continue; // added this one already
                added.Add(versesVrefCopy.BBBCCCVVV);
                if (versesVrefCopy.BookNum > originalOnlyBookNumber && !bookSet.IsSelected(versesVrefCopy.BookNum))
                    continue;  // ignore orphan occurrences (from deleted books)
                if (filterAdapter != null && filterAdapter.AcceptOccurrenceReference(versesVrefCopy) != OccurrenceAcceptanceState.Accepted)
                    continue;
                // Special case: For Psalms, Psalm 3 vref.Verse = 1 contains the superscription (for Hebrew Ps. 3) and does not start with title or chap number.
                // The text of chapter 3 is available under versee 0 or 1 interchangeable. Version 1 is the superscription text + text of verse 1.
                string text;
                // Psalm verse 1 is looked up as verse 0 plus verse 1 so a superscription is
                // searched too.
                if (versesVrefCopy.VerseNum == 1 && versesVrefCopy.Book == "PSA")
                {
                    versesVrefCopy.VerseNum = 0;
                    text = vrefCache.GetVerseTextAllSegments(versesVrefCopy);
                    versesVrefCopy.VerseNum = 1;
                    text += vrefCache.GetVerseTextAllSegments(versesVrefCopy);
                }
                else
                    text = vrefCache.GetVerseTextAllSegments(versesVrefCopy);
                bool textFound = !string.IsNullOrEmpty(text);
                bool renderingFound = textFound && IsMatch(text, analyser, scrText, true);
                bool foundDenied;
                if (renderingFound)
                {
                    foundDenied = false;
                    result.AtLeastOneBook = true;
                    // A verse where the rendering is now found no longer needs a denial, so the
                    // denial is removed from the rendering.
                    rendering.Denials.RemoveAll(v => v == versesVrefCopy.BBBCCCVVV);
                }
                else
                    foundDenied = rendering.Denials.Contains(versesVrefCopy.BBBCCCVVV);
                // The filter decides which occurrence states are counted, e.g. a missing-only
                // filter drops found and denied verses.
                if (filterAdapter == null || filterAdapter.AcceptOccurrenceState(renderingFound, foundDenied))
                    result.Update(textFound, renderingFound, foundDenied);
            }

            return result;
        }

        /// <summary>
        /// Finds, for each search string, the texts it matches in the passed text.
        /// Plain renderings covered by a pattern rendering are skipped.
        /// </summary>
        public IEnumerable<KeyValuePair<string, List<string>>> FindAllRenderings(string text, ScrText scrText, bool onlyIncludePatterns, LexicalAnalyser analyser)
        {
            // Built once and reused for every search string.
            var phrase = new MorphologicalMatcher.Phrase(text, analyser);
            var result = new List<KeyValuePair<string, List<string>>>();
            var patternMatchers = new Dictionary<string, MorphologicalMatcher>();
            foreach (var pattern in SearchStrings.Where(TermRendering.RenderingUsesPatterns))
                patternMatchers[pattern] = GetMatcher(pattern, scrText, analyser, true);

            foreach (var ren in SearchStrings)
            {
                MorphologicalMatcher matcher;
                if (!patternMatchers.TryGetValue(ren, out matcher))
                {
                    // A plain rendering already matched by some pattern rendering is skipped so
                    // its hits are not reported twice.
                    if (onlyIncludePatterns || patternMatchers.Values.Any(pm => pm.IsMatch(new MorphologicalMatcher.Phrase(ren, analyser))))
                        continue;
                    matcher = GetMatcher(ren, scrText, analyser, true);
                }

                var foundMatches = new List<string>();
                // The replacement returns the matched text unchanged, so only the matches are
                // collected.
                matcher.ReplaceMatch(phrase, (fullText, matchedText, ind) =>
                {
                    foundMatches.Add(matchedText);
                    return matchedText;
                });
                result.Add(new KeyValuePair<string, List<string>>(ren, foundMatches));
            }
            return result;
        }

        #endregion // Methods and Properties

        #region Search Strings

        /// <summary> We cache the search strings computed for the TermRendering. </summary>
        protected override List<string> SearchStringsInternal
        {
            get
            {
                // The lazily built list is guarded so concurrent readers build it only once.
                lock (this)
                {
                    if (renderingsList == null)
                    {
                        renderingsList = new List<string>();
                        foreach (var renderingEntry in rendering.RenderingsEntries)
                        {
                            string ignoredNote;
                            var ren = TermRendering.RemoveNotesFromRenderingEntry(renderingEntry, out ignoredNote);
                            renderingsList.Add(ren);
                        }

                        // Cleanup must precede sorting because it shortens strings.
                        CleanupRenderings(renderingsList);

                        // Prefer to match longer renderings before shorter ones (e.g. "AC*" before "AC") to avoid issues
                        // when the shorter is a prefix of the longer one.
                        renderingsList.Sort((ren1, ren2) => ren2.Length.CompareTo(ren1.Length));
                    }

                    return renderingsList;
                }
            }
        }

        public override void ClearCaches()
        {
            base.ClearCaches();
            // The list is rebuilt from the rendering's entries on next access.
            renderingsList = null;
        }

        public override string ToString()
        {
            return rendering.Id + " (" + SearchStrings.Count() + " search strings)";
        }

        /// <summary>
        /// Splits on any line break, drops blank lines and normalises spacing in each rendering.
        /// </summary>
        public static IEnumerable<string> SplitRenderingLines(string text)
        {
            return from ren in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                   select UsfmToken.RegularizeSpaces(ren.Trim());
        }

        public static void ValidateRendering(IEnumerable<string> renderings)
        {
            foreach (var ren in renderings.Select(ren => { string dummy; return TermRendering.RemoveNotesFromRenderingEntry(ren, out dummy); }))
            {
                // Notes are stripped first, so a rendering made only of spaces and asterisks is
                // rejected.
                if (ren.All(rc => rc == ' ' || rc == '*'))
                {
                    throw new ArgumentException(Localizer.Str("A rendering cannot only contain wildcard character(s)"));
                }
                var parts = ren.Split(new[] { ' ' });
                // Validate beginning of rendering
                for (var i = 0; i < parts.Length; ++i)
                {
                    if (parts[i].StartsWith("**", StringComparison.Ordinal))
                        throw new ArgumentException(Localizer.Str("A rendering cannot start with a wildcard that matches multiple words (**)"));
                    if (parts[i].Any(rc => rc != '*'))
                        break;
                }
                // Validate end of rendering
                for (var i = parts.Length - 1; i >= 0; --i)
                {
                    if (parts[i].EndsWith("**", StringComparison.Ordinal))
                        throw new ArgumentException(Localizer.Str("A rendering cannot end with a wildcard that matches multiple words (**)"));
                    if (parts[i].Any(rc => rc != '*'))
                        break;
                }
            }
        }

        /// <summary>
        /// Cleanup non-regex renderings to remove excess wildcards that would otherwise cause us to have
        /// mutliple search strings that are the same (that are made from simplifying the same original
        /// rendering).
        /// </summary>
        private static void CleanupRenderings(List<string> renderingsList)
        {
            // Iterates backwards so RemoveAt does not shift unvisited entries.
            for (var i = renderingsList.Count - 1; i >= 0; i--)
            {
                if (renderingsList[i].All(rc => rc == ' ' || rc == '*'))
                {
                    // Remove any renderings that aren't useful because they only contain wildcards
                    renderingsList.RemoveAt(i);
                    continue;
                }
                var ren = renderingsList[i].Split(new[] { ' ' });
                var haveContent = false;
                // Remove excess wildcards from the beginning of the rendering
                for (var j = 0; j < ren.Length; ++j)
                {
                    var rw = ren[j];
                    // Only words before the first real content lose their leading asterisks; a
                    // bare "*" does not count as content.
                    if (!haveContent && rw.StartsWith("**", StringComparison.Ordinal))
                    {
                        // Remove leading wildcards
                        rw = rw.Substring(rw.TakeWhile(c => c == '*').Count());
                    }

                    if (rw.Length > 0 && rw != "*")
                    {
                        // Rendering is considered to have content if it's a non-empty non-bare wildcard
                        haveContent = true;
                    }
                    ren[j] = rw;
                }
                haveContent = false;
                // Remove excess wildcards from the end of the rendering
                for (var j = ren.Length - 1; j >= 0; --j)
                {
                    var rw = ren[j];
                    if (!haveContent && rw.EndsWith("**", StringComparison.Ordinal))
                    {
                        // Remove trailing wildcards
                        rw = rw.Substring(0, rw.Length - rw.Reverse().TakeWhile(c => c == '*').Count());
                    }

                    if (rw.Length > 0 && rw != "*")
                    {
                        // Rendering is considered to have content if it's a non-empty non-bare wildcard
                        haveContent = true;
                    }
                    ren[j] = rw;
                }
                // Words emptied by trimming are dropped, e.g. "** abc**" becomes "abc".
                renderingsList[i] = String.Join(" ", ren.Where(rw => rw.Length > 0));
            }
        }

        /// <summary>
        /// Gets the raw text from which renderings are derived for the passed biblicalTerm
        /// </summary>
        /// <param name="biblicalTerm">The biblical term</param>
        /// <param name="scrText">The current project</param>
        /// <param name="maxReferences">Maximum number of references to check</param>
        /// <param name="filter">Optional filter</param>
        /// <returns>The raw source text, without footnotes etc</returns>
        private static List<string> GetReferencedText(Term biblicalTerm, ScrText scrText, int maxReferences, TermFilterSelectionAdapter filter)
        {
            var verseTextCache = BiblicalTermsHTMLBuilder.GetVerseCache(scrText);
            var references = biblicalTerm.References;
            if (filter != null)
            {
                // Filtering happens before the maxReferences cap, so the cap counts accepted
                // references only.
                references = references
                    .Where(x => filter.AcceptOccurrenceReference(x.VerseRef) == OccurrenceAcceptanceState.Accepted)
                    .ToList();
            }
            var count = Math.Min(maxReferences, references.Count);
            var result = new List<string>(count);
            for (var i = 0; i < count; ++i)
            {
                var vref = references[i].VerseRef;
                // Converted only when versifications differ, leaving the term's own reference
                // untouched.
                if (vref.Versification != scrText.Settings.Versification)
                {
                    vref = new VerseRef(vref);
                    vref.ChangeVersification(scrText.Settings.Versification);
                }
                var text = verseTextCache.GetVerseTextAllSegments(vref);
                // Verses with no text are skipped, so the result can be shorter than count.
                if (!String.IsNullOrEmpty(text))
                    result.Add(text);
            }
            return result;
        }

        #endregion Methods and Operators
    }
    #endregion Matching occurences in text to a rendering

    #region TermRenderingMatcher Extensions (business rules should be in contracts)

    /// <summary>
    /// Provide extensions to get and validate a TermRenderingMatcher
    /// </summary>
    public static class TermRenderingX
    {
        /// <summary>
        /// Get the TermRenderingMatcher from a rendering.
        /// </summary>
        public static TermRenderingMatcher GetMatcher(this TermRendering rendering)
        {
            // Caches one matcher per rendering so its search strings are computed once.
            if (rendering.RenderingMatcherInternal == null)
                rendering.RenderingMatcherInternal = new TermRenderingMatcher(rendering);
            return (TermRenderingMatcher)rendering.RenderingMatcherInternal;
        }
    }

    #endregion
}

/*
 * Filters that pick which biblical terms to list and which occurrences of a term to count. Each
 * filter gets Initialize with the project, text provider, counts provider and term list before
 * Accept is called, and several keep what Initialize loads in fields that stay null until then.
 * Accept judges a whole term. AcceptOccurrenceReference judges one verse, and
 * AcceptOccurrenceState judges whether an occurrence was found or denied;
 * TermRenderingMatcher.RecheckItem asks both through a filter adapter to decide which occurrences
 * reach the counts. Equals compares filter kind, plus search settings for FindTextFilter; Clone
 * yields a filter that is initialized again before use.
 */
using System;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Filters;
using SIL.Scripture;
using Paratext.Data.Terms;
using System.Linq;
using Paratext.Data.ProjectComments;
using PtxUtils;

namespace Paratext.Data.Terms.Filters
{
	/// <summary> Standard filters as described in Table 5: Default Filters in 2.2.16.3. </summary>
	public class MissingRenderingsFilter : RenderingsFilter
	{
		/// <summary>
		/// Set only by Initialize, so Accept needs Initialize to have run first.
		/// </summary>
		IRenderingCountsProvider countsProvider;

		#region FilterComponent overrides

        /// <summary>
        /// The copy has no counts provider until its own Initialize call.
        /// </summary>
        public override FilterComponent<Term> Clone()
		{
			return new MissingRenderingsFilter();
		}

		/// <summary>
		/// Base Initialize is still needed here, because it loads the renderings.
		/// </summary>
		public override void Initialize(ScrText newScrText, BiblicalTermTextProvider newTextProvider, IRenderingCountsProvider newCountsProvider, BiblicalTerms btList)
		{
			countsProvider = newCountsProvider;
			base.Initialize(newScrText, newTextProvider, newCountsProvider, btList);
		}

        /// <summary>
        /// Carries no settings, so any two instances are equal.
        /// </summary>
        protected override bool Equals(FilterComponent<Term> other)
		{
			return other is MissingRenderingsFilter;
		}

        /// <summary>
        /// A term with no counted occurrences has Status SomeMissing but Total 0, so the Total test
        /// keeps it out; e.g. 2 found, 1 missing gives Total 3 and SomeMissing, and the term is
        /// accepted.
        /// </summary>
        public override bool Accept(Term term)
		{
			RenderingCounts counts = countsProvider.GetCountsFor(term);
			return counts.Total > 0 && counts.Status == BiblicalTermStatus.SomeMissing;
		}

		public override int Priority
		{
			get { return 50; }
		}

		public override string Description
		{
			get { return Localizer.Str("Missing renderings"); }
		}
		#endregion

		/// <summary>
		/// Every verse passes; the choice is made by AcceptOccurrenceState.
		/// </summary>
		public override OccurrenceAcceptanceState AcceptOccurrenceReference(VerseRef occurrenceRef)
		{
			return OccurrenceAcceptanceState.Accepted;
		}

        /// <summary>
        /// Only occurrences with neither a found rendering nor a denial pass, so filtered counts
        /// hold nothing but the Missing tally.
        /// </summary>
        public override bool AcceptOccurrenceState(bool found, bool denied)
		{
			return !found && !denied;
		}
	}

	public class DeniedRenderingsFilter : RenderingsFilter
	{
		public override FilterComponent<Term> Clone()
		{
			return new DeniedRenderingsFilter();
		}

        protected override bool Equals(FilterComponent<Term> other)
		{
			return other is DeniedRenderingsFilter;
		}

        /// <summary>
        /// Uses the renderings loaded by RenderingsFilter.Initialize; a term passes when at least
        /// one verse is recorded as denied, whatever its counts.
        /// </summary>
        public override bool Accept(Term term)
        {
            return renderings.GetRendering(term.Id).Denials.Count > 0;
        }

		public override int Priority
		{
			get { return 60; }
		}

		public override string Description
		{
			get
			{
                return Localizer.Str("Denied renderings");
            }
		}

		public override OccurrenceAcceptanceState AcceptOccurrenceReference(VerseRef occurrenceRef)
		{
			// Yes, this seems a bit odd, until you think about the filter semantics. This always returns "success", and the state
			// directs it to either add it or ignore it.
			return OccurrenceAcceptanceState.Accepted;
		}
        /// <summary>
        /// Only denied occurrences pass, so filtered counts hold just the Denied tally.
        /// </summary>
        public override bool AcceptOccurrenceState(bool found, bool denied)
		{
			return denied;
		}
    }

    public class GuessedRenderingsFilter : RenderingsFilter
    {
        public override FilterComponent<Term> Clone()
        {
            return new GuessedRenderingsFilter();
        }

        protected override bool Equals(FilterComponent<Term> other)
        {
            return other is GuessedRenderingsFilter;
        }

        public override bool Accept(Term term)
        {
            // Accepts terms whose rendering is flagged as a guess.
            return renderings.GetRendering(term.Id).Guess;
        }

        public override int Priority
        {
            get { return 61; }
        }

        public override string Description
        {
            get { return Localizer.Str("Guessed Renderings"); }
        }

        public override OccurrenceAcceptanceState AcceptOccurrenceReference(VerseRef occurrenceRef)
        {
            return OccurrenceAcceptanceState.Accepted;
        }
        /// <summary>
        /// Every state passes, so counts are taken unfiltered.
        /// </summary>
        public override bool AcceptOccurrenceState(bool found, bool denied)
        {
            return true;
        }
    }

    public class UnresolvedDiscussionNotesFilter : RenderingsFilter
    {
        /// <summary>
        /// Maps a biblical term id to its note thread; filled by Initialize and also read by
        /// UnreadDiscussionNotesFilter.
        /// </summary>
        protected System.Collections.Generic.Dictionary<string, CommentThread> termsWithDiscussionNotes;

        public override void Initialize(ScrText newScrText, BiblicalTermTextProvider newTextProvider, IRenderingCountsProvider countProvider, BiblicalTerms btList)
        {
            base.Initialize(newScrText, newTextProvider, countProvider, btList);
            // Threads come from the comment manager of the project's SettingsScrText.
            CommentManager cm = CommentManager.Get(newScrText.SettingsScrText);
            termsWithDiscussionNotes = new System.Collections.Generic.Dictionary<string, CommentThread>();
            foreach (var threadMapping in cm.FindThreads(thread => thread.IsBTNote, false, false))
            {
                // Indexer assignment: when several threads name the same term, the last one
                // enumerated wins and Accept sees only its status.
                termsWithDiscussionNotes[threadMapping.BiblicalTermId] = threadMapping;
            }
        }

        public override FilterComponent<Term> Clone()
        {
            return new UnresolvedDiscussionNotesFilter();
        }

        protected override bool Equals(FilterComponent<Term> other)
        {
            return other is UnresolvedDiscussionNotesFilter;
        }

        public override bool Accept(Term term)
        {
            CommentThread thread;
            // Terms with no thread are rejected, and a term with a thread passes unless that
            // thread is resolved.
            return termsWithDiscussionNotes.TryGetValue(term.Id, out thread) && thread.Status != NoteStatus.Resolved;
        }

        public override int Priority
        {
            // Same value as the guessed and unread-notes filters.
            get { return 61; }
        }

        public override string Description
        {
            get { return Localizer.Str("Unresolved rendering discussion notes"); }
        }

        public override OccurrenceAcceptanceState AcceptOccurrenceReference(VerseRef occurrenceRef)
        {
            return OccurrenceAcceptanceState.Accepted;
        }
        public override bool AcceptOccurrenceState(bool found, bool denied)
        {
            return true;
        }
    }

    /// <summary>
    /// Reuses the thread map built by the inherited Initialize; only the test in Accept differs.
    /// </summary>
    public class UnreadDiscussionNotesFilter : UnresolvedDiscussionNotesFilter
    {
        public override FilterComponent<Term> Clone()
        {
            return new UnreadDiscussionNotesFilter();
        }

        protected override bool Equals(FilterComponent<Term> other)
        {
            return other is UnreadDiscussionNotesFilter;
        }

        public override bool Accept(Term term)
        {
            CommentThread thread;
            // Read status rather than resolution decides, so a resolved but unread thread passes
            // here and fails the base filter.
            return termsWithDiscussionNotes.TryGetValue(term.Id, out thread) && thread.ReadStatus == TagReadStatus.Unread;
        }

        public override int Priority
        {
            get { return 61; }
        }

        public override string Description
        {
            get { return Localizer.Str("Unread rendering discussion notes"); }
        }

        public override OccurrenceAcceptanceState AcceptOccurrenceReference(VerseRef occurrenceRef)
        {
            return OccurrenceAcceptanceState.Accepted;
        }
        public override bool AcceptOccurrenceState(bool found, bool denied)
        {
            return true;
        }
    }

    /// <summary>
    /// Derives from BiblicalTermsFilter and so has no renderings; it keeps its own set of the
    /// project's verses.
    /// </summary>
    public class TranslatedVersesFilter : BiblicalTermsFilter
    {
		private ProjectReferences projectVerses;
		private ScrText scrText;

		#region FilterComponent overrides
        /// <summary>
        /// The copy shares the project and its verse set, so it works without a rebuild until
        /// Initialize is given another project.
        /// </summary>
        public override FilterComponent<Term> Clone()
		{
			return new TranslatedVersesFilter
			{
				scrText = scrText,
				projectVerses = projectVerses
			};
		}

		public override void Initialize(ScrText newScrText, BiblicalTermTextProvider newTextProvider, IRenderingCountsProvider countProvider, BiblicalTerms btList)
		{
			// The verse set is rebuilt only when the project changes; after ClearCachedData sets
			// scrText to null, the next Initialize always rebuilds it.
			if (scrText != newScrText)
			{
				scrText = newScrText;
				projectVerses = new ProjectReferences(newScrText, true, 0);
			}
		}

		public override void ClearCachedData()
		{
			// Clearing scrText is what forces the next Initialize to rebuild projectVerses.
			scrText = null;
		}

		public override int Priority
		{
			get { return 70; }
		}

        public override string Description
		{
			get { return Localizer.Str("Translated verses"); }
		}

        protected override bool Equals(FilterComponent<Term> other)
		{
			return other is TranslatedVersesFilter;
		}
        public override bool Accept(Term term)
        {
            // A term passes when any of its references lands on a verse present in the project,
            // compared as BBBCCCVVV numbers.
            return term.References.Any(vref => projectVerses.VerseExists(vref.VerseRef.BBBCCCVVV));
        }
		#endregion

		public override OccurrenceAcceptanceState AcceptOccurrenceReference(VerseRef occurrenceRef)
		{
			// Before Initialize, projectVerses is null and every verse is rejected.
			if (projectVerses == null || !projectVerses.VerseExists(occurrenceRef.BBBCCCVVV))
				return OccurrenceAcceptanceState.Rejected;
			return OccurrenceAcceptanceState.Accepted;
		}

        public override bool AcceptOccurrenceState(bool found, bool denied)
		{
			return true;
		}
	}

    /// <summary>
    /// Filter the list of terms based on the passed string
    /// </summary>
    public class FindTextFilter : RenderingsFilter
    {
        private readonly ScrText scrText;
        private readonly string filterText;
        /// <summary>
        /// Built once from filterText in the constructor, so changing the search means creating a
        /// new filter.
        /// </summary>
        private readonly TextSearcher searcher;
        private readonly TextFilterType filterType;
        private readonly Languages.LanguageId languageId;
        private BiblicalTermTextProvider textProvider;
        /// <summary>
        /// Created only for Glossary searches; null for every other type.
        /// </summary>
        private GlossaryParser glossaryParser;

        /// <summary> Create a new instance (languageId: the gloss language of a GlossWords search). </summary>
        public FindTextFilter(string filterText, TextFilterType filterType, ScrText scrText, Languages.LanguageId languageId = null)
        {
            this.filterText = filterText;
            this.filterType = filterType;
            this.scrText = scrText;
            this.languageId = languageId;
            searcher = new TextSearcher(filterText, true, true, true);
        }

        public string FilterText
        {
            get { return filterText; }
        }

        public TextFilterType FilterTextType
        {
            get { return filterType; }
        }

        /// <summary>The gloss language of a GlossWords search (null for the others)</summary>
        public Languages.LanguageId FilterLanguageId
        {
            get { return languageId; }
        }

        public override FilterComponent<Term> Clone()
        {
            // Settings carry over, but providers and parser stay unset until the copy's
            // Initialize.
            return new FindTextFilter(filterText, filterType, scrText, languageId);
        }

        public override OccurrenceAcceptanceState AcceptOccurrenceReference(VerseRef occurrenceRef)
        {
            return OccurrenceAcceptanceState.Accepted;
        }

        public override bool AcceptOccurrenceState(bool found, bool denied)
        {
            return true;
        }

        public override void Initialize(ScrText newScrText, BiblicalTermTextProvider newTextProvider, IRenderingCountsProvider countProvider, BiblicalTerms btList)
        {
            textProvider = newTextProvider;
            // Only Glossary searches need parsed glossary definitions.
            if (filterType == TextFilterType.Glossary)
                glossaryParser = new GlossaryParser(newScrText as ScrText);
            base.Initialize(newScrText, newTextProvider, countProvider, btList);
        }

        protected override bool Equals(FilterComponent<Term> other)
        {
            var otherf = other as FindTextFilter;
            // Equals(object, object) lets null language ids compare as equal.
            return otherf != null && filterText == otherf.filterText && filterType == otherf.filterType && Equals(languageId, otherf.languageId);
        }

        public override bool Accept(Term term)
        {
            // Null or empty filter text accepts every term before any provider is used.
            if (String.IsNullOrEmpty(filterText))
                return true;
            switch (filterType)
            {
                case TextFilterType.TermGreek:
                case TextFilterType.TermHebrew:
                case TextFilterType.TermOther:
                case TextFilterType.OrListOfRegex:
                    return searcher.IsMatch(textProvider?.GetLemma(term));
                case TextFilterType.GlossWords:
                    return searcher.IsMatch(textProvider?.GetAdditionalGlosses(term, languageId));
                case TextFilterType.ScriptureReference:
                    return AcceptsReferenceOf(term);
                case TextFilterType.GlossSentence:
                    // Each gloss alternative ("king; ruler") is looked for as whole words of the sentence.
                    return (textProvider?.GetGloss(term) ?? "").Split(',', ';').Any(IsInSentence);
                case TextFilterType.ProjectSentence:
                    // Asterisks are stripped before the sentence test, so a rendering "bless*" is
                    // looked for as the word "bless".
                    return textProvider.GetRenderings(term).Any(r => IsInSentence(r.Replace("*", "")));
                case TextFilterType.Gloss:
                    return searcher.IsMatch(textProvider?.GetGloss(term));
                case TextFilterType.Renderings:
                    return textProvider.GetRenderings(term).Any(ren => searcher.IsMatch(ren));
                case TextFilterType.Notes:
                    return searcher.IsMatch(textProvider?.GetNotes(term));
                case TextFilterType.Glossary:
                    // A term with no glossary entry is rejected; the entry text is searched first
                    // and its parsed definition only if that fails.
                    var ren = renderings.GetRendering(term.Id);
                    if (String.IsNullOrEmpty(ren.Glossary))
                        return false;
                    if (searcher.IsMatch(ren.Glossary))
                        return true;
                    return searcher.IsMatch(glossaryParser?.GetDefinition(ren.Glossary));
                default:
                    // Types without a case of their own accept every term.
                    return true;
            }
        }

        /// <summary>
        /// True when the term occurs in the verse (or the chapter, or the book) the filter text names, in the
        /// project's versification.
        /// </summary>
        private bool AcceptsReferenceOf(Term term)
        {
            VerseRef typed;
            // Three forms are tried in turn: a full reference ("JHN 3:16"), a chapter with ":0"
            // appended ("JHN 3" becomes JHN 3:0), and a book with " 0:0" appended ("JHN" becomes
            // JHN 0:0). Text that fits none of them rejects the term.
            if (!VerseRef.TryParse(filterText.Trim(), out typed) && !VerseRef.TryParse(filterText.Trim() + ":0", out typed) &&
                !VerseRef.TryParse(filterText.Trim() + " 0:0", out typed))
                return false;
            // Each reference is moved into the project's versification, and ChangeVersification
            // must return true. A zero chapter or verse in the typed reference acts as a wildcard,
            // so JHN 3:0 accepts any occurrence in John 3.
            return term.VerseRefs().Any(vref => vref.ChangeVersification(scrText?.Settings.Versification) && vref.BookNum == typed.BookNum && (typed.ChapterNum == 0 ||
                vref.ChapterNum == typed.ChapterNum && (typed.VerseNum == 0 || vref.VerseNum == typed.VerseNum)));
        }

        /// <summary>
        /// True when the words of the phrase stand together in the sentence of the filter text (case
        /// ignored).
        /// </summary>
        private bool IsInSentence(string phrase)
        {
            // Both sides are split on the same separators, rejoined with single spaces and padded,
            // so only whole words match; filter "The King of Israel." becomes " The King of Israel
            // ", which contains " king " but not " kin ". A phrase made only of separators gives
            // "" and is rejected.
            string words = string.Join(" ", phrase.Split(sentenceSeparators, StringSplitOptions.RemoveEmptyEntries));
            return words.Length > 0 && (" " + string.Join(" ", filterText.Split(sentenceSeparators, StringSplitOptions.RemoveEmptyEntries)) + " ")
                .IndexOf(" " + words + " ", StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Includes the inverted question and exclamation marks that open Spanish sentences.
        /// </summary>
        private static readonly char[] sentenceSeparators = { ' ', '\t', '.', ',', ';', ':', '?', '!', '"', '(', ')', '\u00BF', '\u00A1' };

        public override int Priority
        {
            get { return 40; }
        }

        public override string Description
        {
            get
            {
                // With type Notes and text "Test", this gives "Find Rendering descriptions: Test"
                // when the labels are in English.
                string labelFormat = Localizer.Str("Find {0}:");
                if (FilterTextType == TextFilterType.Gloss)
                {
                    var loc = TermLocalizations.Localizations;
                    labelFormat = string.Format(labelFormat, loc.Language); // e.g. "... English"
                }
                else if (FilterTextType == TextFilterType.Renderings)
                {
                    // Uses the project given to the constructor, not the one passed to Initialize.
                    labelFormat = string.Format(labelFormat, this.scrText.Name); // e.g. "... MyProject"
                }
                else
                {
                    labelFormat = string.Format(labelFormat, FilterTextType.LocalizedString()); // e.g. "... Renderings"
                }
                return string.Format("{0} {1}", labelFormat, this.filterText); // e.g. "... Notes Test"
            }
        }
    }

    public abstract class BiblicalTermsFilter : FilterComponent<Term>
    {
        /// <summary>
        /// Test to see if the passed reference in the passed term should be accepted by this filter.
        ///
        /// The form that acceptance takes can be one of the possibilities in the
        /// <see cref="OccurrenceAcceptanceState"/>.
        /// </summary>
        /// <param name="occurrenceRef">The actual reference to test.</param>
        /// <returns></returns>
        public abstract OccurrenceAcceptanceState AcceptOccurrenceReference(VerseRef occurrenceRef);

        /// <summary>
        /// RecheckItem passes whether the rendering was found in the verse and whether the verse is
        /// denied, and it passes denied as false whenever found is true.
        /// </summary>
        public abstract bool AcceptOccurrenceState(bool found, bool denied);

        /// <summary>
        /// Does nothing by default; overrides load the project data that Accept needs.
        /// </summary>
        public virtual void Initialize(ScrText newScrText, BiblicalTermTextProvider textProvider, IRenderingCountsProvider countProvider, BiblicalTerms btList)
        {
        }

        /// <summary>
        /// When the filter is inactive, allow it to reclaim cached data resources. Further
        /// calls to Filter may be made to fill them again later.
        /// </summary>
        public virtual void ClearCachedData()
        {
        }
    }

    public abstract class RenderingsFilter : BiblicalTermsFilter
    {
        protected TermRenderings renderings;

        /// <summary> Set the properties used in Filter. </summary>
        public override void Initialize(ScrText newScrText, BiblicalTermTextProvider newTextProvider, IRenderingCountsProvider countProvider, BiblicalTerms btList)
        {
            // Reloaded on every Initialize; an override that skips base.Initialize leaves
            // renderings null, and Accept in the subclasses above depends on it.
            renderings = TermRenderings.GetTermRenderings(newScrText);
        }
    }
}

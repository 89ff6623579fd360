using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.Filters;
using Paratext.Data.Find;
using Paratext.Data.Languages;
using Paratext.Data.Linguistics;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Repository;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using Paratext.Data.Users;
using Paratext.InternalShared.ProjectComments;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.InternalShared.Terms;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UndoRedo;
using SIL.Scripture;
using UnicodeHelper;

namespace Paratext.Terms.Internal
{
    class BiblicalTermsGridControlLogic : BiblicalTermsGridControlBaseLogic<Term>, BiblicalTermTextProvider
    {
        const string checkMarkStr = "\u2713";

        readonly List<LanguageId> additionalGlossColumns = new List<LanguageId>();

        int maxTermListCount = 10000;
        List<Term> allTerms = new List<Term>();

        BiblicalTerms biblicalTerms;
        TermRenderings renderings;

        ParatextCommentManager projectNoteManager;
        readonly Dictionary<string, CommentThread> termsWithNotes = new Dictionary<string, CommentThread>();
        TermFilterSelectionAdapter filterAdapter;
        RenderingCountsProvider countsProvider;
        string forcedTermId; // If not null, this term will always be included, even if it should be filtered
        LexicalAnalyser lexicalAnalyser; // If not null, we want to use morphology
        bool useMorphologyWhenMatchingRenderings;
        bool sortNTAndDCTogether;
        bool forceFilterByReference;

        bool showNotes;
        bool showPercentages;
        bool showDomainsColumn;

        BiblicalTermsInfo biblicalTermsOverride;

        VerseRef reference = default(VerseRef);
        bool disabledDisplay;

        /// <summary>
        /// Raised (on the UI thread) when the biblical terms lists have been (re)loaded.
        /// </summary>
        public event Action BiblicalTermsListChanged;

        // NOTE that the sorting here differs from the sorting used in Paratext.Words.TermsList. That one supports more sort
        // columns and does not have all the special-case sorting happening here.
        /// <summary>
        /// The column info for the current sort column
        /// </summary>
        public ColumnInfo SortColumn { get; private set; } = new ColumnInfo(ColumnTypes.Lemma, null);
        /// <summary>
        /// Whether the current sort column sort is ascending or descending
        /// </summary>
        public bool SortAscending { get; private set; } = true;

        /// <summary>
        /// Constructs a new BiblicalTermsGridControlLogic object
        /// </summary>
        public BiblicalTermsGridControlLogic()
        {
            BiblicalTermsAccess.DisplaySettingsChanged += BiblicalTermsAccess_DisplaySettingsChanged;
            RenderingChangeWatcher.RenderingChanged += RenderingChangeWatcher_RenderingChanged;

            // This constructor subscribes to static events and the global write-lock manager.
            // Dispose must remove these handlers, or the instance stays reachable and keeps
            // reacting.
            WriteLockManager.Default.AddChangeListener(ChangeListener, true, new WriteScope());

            TermLocalizations = TermLocalizations.Localizations;
        }

        volatile bool isSetup;

        /// <inheritdoc />
        public override void Dispose()
        {
            BiblicalTermsAccess.DisplaySettingsChanged -= BiblicalTermsAccess_DisplaySettingsChanged;
            renderings = null;

            WriteLockManager.Default.RemoveChangeListener(ChangeListener);
            RenderingChangeWatcher.RenderingChanged -= RenderingChangeWatcher_RenderingChanged;

            if (projectNoteManager != null)
            {
                projectNoteManager.AnnotationsChanged -= UpdateBiblicalTermNotesEvent;
                projectNoteManager = null;
            }

            if (ScrText != null)
                ScrText.TextChanged -= scrText_TextChanged;

            if (filterAdapter != null)
            {
                filterAdapter.Dispose();
                filterAdapter = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Gets the Undo/Redo stack for the current list of renderings.
        /// </summary>
        public UndoRedoStack ChangeStack => renderings?.UndoStack;

        /// <summary>
        /// Gets the major biblical terms list.
        /// </summary>
        public BiblicalTerms MajorBiblicalTerms { get; private set; }

        /// <summary>
        /// Gets the biblical terms list in which terms are held that should be displayed with an indication that
        /// they are specific to the scope of the biblical terms list (rendering is not something suggested by
        /// the source languages). Specifically, this will include MyBiblicalTerms, plus other user-defined terms.
        /// </summary>
        public BiblicalTerms ProjectBiblicalTerms { get; private set; }

        /// <summary>
        /// Gets the project configuration Project/Back checklist of biblical terms.
        /// This allows merging its terms and statuses with any other biblical terms list.
        /// This list is not intended to have renderings.
        /// </summary>
        public BiblicalTerms ProjSettingsBiblicalTerms { get; private set; }

        /// <summary>
        /// Gets the term localizations from the term localization file.
        /// </summary>
        public TermLocalizations TermLocalizations { get; }

        /// <summary>
        /// Gets or sets the biblical terms list override to use in this project.
        /// </summary>
        public BiblicalTermsInfo BiblicalTermsOverride
        {
            get => biblicalTermsOverride;
            set
            {
                // Setting the override to the project's own list stores null, so LoadTermsList
                // falls back to the settings value. Passing a null value throws here, because
                // Equals is called on it.
                biblicalTermsOverride = value.Equals(ScrText?.Settings.BiblicalTermsListInfo) ? null : value;
                // Before Setup completes, only the field is stored. Setup loads the list later.
                if (isSetup)
                {
                    GetBiblicalTerms(true);
                    ReloadList(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the current reference, used when the user chooses to view terms list limited to a specific verse.
        /// This is the same reference used by the filter adapter (which adjusts this reference to catch terms).
        /// </summary>
        public VerseRef Reference
        {
            get => reference;
            set
            {
                reference = value;
                filterAdapter?.Update(value, false);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether names in the list should show notes.
        /// </summary>
        public bool ShowNotes
        {
            get => showNotes;
            set
            {
                showNotes = value; ReloadList(false);
            }
        }

        /// <summary>
        /// Gets or sets whether percentage or counts are shown.
        /// </summary>
        public bool ShowCountPercentage
        {
            get => showPercentages;
            set
            {
                showPercentages = value;
                ReloadList(SortColumn.ColumnType == ColumnTypes.Counts);
            }
        }

        /// <summary>
        /// Gets or sets the show domains column.
        /// </summary>
        /// <value>
        /// The show domains column.
        /// </value>
        public bool ShowDomainsColumn
        {
            get => showDomainsColumn;
            set
            {
                showDomainsColumn = value;
                if (value)
                    SetSort(new ColumnInfo(ColumnTypes.Domain), true);
                else
                {
                    if (SortColumn.ColumnType == ColumnTypes.Domain)
                        SetSort(new ColumnInfo(ColumnTypes.Lemma), true);
                    else
                        ReloadList(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether new testament and deutero-canical renderings are sorted together.
        /// </summary>
        public bool SortNTAndDCTogether
        {
            set
            {
                if (sortNTAndDCTogether != value)
                {
                    sortNTAndDCTogether = value;
                    ReloadList(true);
                }
            }
        }

        /// <summary>
        /// Returns true if the project has any renderings.
        /// </summary>
        public bool GuessesExist
        {
            get
            {
                return renderings != null && renderings.Renderings.Any(r => r.Guess && r.HasRenderingsDefined);
            }
        }

        /// <summary>
        /// Gets the all biblical terms in the list.
        /// </summary>
        public IEnumerable<Term> AllBiblicalTerms
        {
            get
            {
                // allTerms is rebuilt lazily on the first read after ReloadList swaps in an empty
                // list. Capacity is preset from the largest count seen so far, so that rebuilding
                // does not regrow the list.
                if (allTerms.Count == 0)
                {
                    allTerms.Capacity = maxTermListCount;
                    allTerms.AddRange(biblicalTerms.Terms.SelectMany(GetSemanticDomainVariants));

                    // The forced term is taken from the Major list only when the current list
                    // lacks it. If Major also lacks the id, nothing is added.
                    if (forcedTermId != null && !allTerms.Exists(t => t.Id == forcedTermId))
                    {
                        Term termToForce = MajorBiblicalTerms.GetIfPresent(forcedTermId);
                        if (termToForce != null)
                            allTerms.Add(termToForce);
                    }
                }

                return allTerms;
            }
        }

        /// <summary>
        /// Gets the visible terms (after filtering).
        /// </summary>
        public IEnumerable<Term> VisibleTerms => visibleItems;

        /// <summary>
        /// Gets the rendering counts provider.
        /// </summary>
        public RenderingCountsProvider CountsProvider => countsProvider;

        /// <summary>
        /// Gets or sets whether we should use morphological analysis to match words when this is appropriate.
        /// </summary>
        /// <value>
        /// Whether we should use morphological analysis to match words in this project.
        /// </value>
        public bool UseMorphologyWhenMatchingRenderings
        {
            get => useMorphologyWhenMatchingRenderings;
            set
            {
                if (value && lexicalAnalyser == null)
                {
                    lexicalAnalyser = ParatextLexicalAnalyser.GetWhileHandlingErrors(ScrText);
                    countsProvider = new RenderingCountsProvider(ScrText, lexicalAnalyser, filterAdapter);
                }
                else if (!value && lexicalAnalyser != null)
                {
                    lexicalAnalyser = null;
                    countsProvider = new RenderingCountsProvider(ScrText, lexicalAnalyser, filterAdapter);
                }
                // Stays false if the analyser could not be obtained. Counts are always cleared
                // because matching results may differ.
                useMorphologyWhenMatchingRenderings = lexicalAnalyser != null && value;
                countsProvider?.Clear();
            }
        }

        /// <summary>
        /// Gets or sets the term to special-case in the list.
        /// </summary>
        /// <value>
        /// The term to special-case in the list.
        /// </value>
        public string ForceTermInList
        {
            get => forcedTermId;
            set
            {
                if (forcedTermId != value)
                {
                    forcedTermId = value;
                    ReloadList(true);
                }
            }
        }

        /// <summary>
        /// Gets the lexical analyzer.
        /// </summary>
        public LexicalAnalyser LexicalAnalyser
        {
            get
            {
                if (!useMorphologyWhenMatchingRenderings)
                    return null;
                return lexicalAnalyser;
            }
        }

        /// <summary>
        /// Gets the biblical terms list.
        /// </summary>
        public BiblicalTerms BiblicalTerms => biblicalTerms;

        /// <summary>
        /// Gets the renderings.
        /// </summary>
        public TermRenderings Renderings => renderings;

        /// <summary>
        /// If this value is set to true it will override the single verse value, to ensure filtering by reference,
        /// even when the single verse value is set to false.
        /// </summary>
        public bool ForceFilterByReference
        {
            get => forceFilterByReference;
            set
            {
                forceFilterByReference = value;
                ReloadList(true);
            }
        }

        /// <summary>
        /// Gets or sets the blocked actions.
        /// </summary>
        public BlockedAction BlockedActions { get; set; }
        
        /// <summary>
        /// Gets the list of additional language glosses (as configured by the hosting application).
        /// </summary>
        public IEnumerable<LanguageId> AdditionalGlossLanguages => additionalGlossColumns;

        /// <summary>
        /// Forces a complete recalculation of the rendering counts.
        /// </summary>
        public void ResetCounts()
        {
            countsProvider?.Clear();
        }

        /// <summary>
        /// Saves the terms list including any renderings changes.
        /// </summary>
        public void SaveChanges()
        {
            // Renderings are saved before and after the terms lists. The first save persists edits
            // already made, and the last catches changes made while the lists were saved.
            renderings?.Save();

            // save project terms if any
            if (ProjectBiblicalTerms != null)
            {
                // Remove any terms that are pending deletion.
                if (pendingTermDeletions.Count > 0)
                {
                    // Deletions are only committed here. Until then, IsProjectTerm and
                    // IsPendingDeletion treat the ids as removed.
                    ProjectBiblicalTerms.RemoveMultiple(pendingTermDeletions);
                    pendingTermDeletions.Clear();
                }

                ProjectBiblicalTerms.Save();
            }

            biblicalTerms?.Save();

            renderings?.Save();
        }

        /// <summary>
        /// Determines whether the term is waiting to be removed from the project biblical terms.
        /// </summary>
        /// <param name="term">The term.</param>
        public bool IsPendingDeletion(Term term)
        {
            return pendingTermDeletions.Contains(term.Id);
        }

        /// <summary>
        /// Brings up dialog to allow user to select a biblical terms list.
        /// </summary>
        public void SelectBiblicalTermList()
        {
            if (ScrText == null)
                return;

            SaveChanges();

            BiblicalTermsInfo info = SelectTermsListForm.SelectTermsList(ScrText, biblicalTerms.Info);
            if (info == null)
                return;

            BiblicalTermsOverride = info;
        }

        /// <summary>
        /// Added to allow users to add terms to My Biblical Terms.
        /// </summary>
        public void AddToProjectBiblicalTermsList()
        {
            using (var dlg = new EditBiblicalTermForm(true, "", null, biblicalTerms))
            {
                if (dlg.ShowModalWindow() == AlertResult.OK)
                    ReloadList(true);
            }
        }

        /// <summary>
        /// Called when user double-clicks on a term.
        /// </summary>
        /// <param name="term">The term.</param>
        public void EditBiblicalTerm(Term term)
        {
            if (term == null)
                return;

            using (var dlg = new EditBiblicalTermForm(false, "", term, biblicalTerms))
            {
                if (dlg.ShowModalWindow() == AlertResult.OK)
                    ReloadList(true);
            }
        }


        /// <summary>
        /// Chooses the suffixes and prefixes.
        /// </summary>
        public void ChooseSuffixesAndPrefixes()
        {
            string oldPrefixes = ScrText.Settings.WordPrefixes;
            string oldSuffixes = ScrText.Settings.WordSuffixes;
            using (var dlg = new WordPrefixesAndSuffixesForm(ScrText))
            {
                if (dlg.ShowModalWindow() == AlertResult.OK)
                {
                    if (oldPrefixes != ScrText.Settings.WordPrefixes ||
                        oldSuffixes != ScrText.Settings.WordSuffixes)
                    {
                        // counts may have changed. 
                        countsProvider.Clear();
                        ReloadList(true);
                        ScrText.PersistChanges(true);
                    }
                }
            }
        }

        void ReloadListByDefaultOrder()
        {
            SetSort(new ColumnInfo(biblicalTerms.IsCheckListBiblicalTerms
                ? ColumnTypes.Gloss
                : ColumnTypes.Renderings), true);
        }

        /// <summary>
        /// Adds the rendering to a project.
        /// </summary>
        /// <param name="selectedTerm">The selected term.</param>
        /// <param name="renderingText">The rendering to add. May contain any of the project's preferred characters.</param>
        /// <param name="renderingScrText">The Scripture text for the renderings file to be used (this may be different from<br />
        /// the biblical terms list ScrText (which holds the settings for the list) if we are using a relative path (~/) so<br />
        /// that the biblical terms list in one child project inherits its renderings from an entirely different parent project).</param>
        /// <param name="replace"><c>true</c> if we should replace, rather than add a rendering</param>
        public void AddRendering(Term selectedTerm, string renderingText, ScrText renderingScrText, bool replace = false)
        {
            if (selectedTerm == null)
                return;

            LexicalAnalyser useAnalyser = null;
            if (useMorphologyWhenMatchingRenderings)
            {
                // When the renderings come from another project, that project's analyser is used
                // so matches follow its morphology. Otherwise the cached analyser is reused.
                useAnalyser = ScrText != renderingScrText
                    ? ParatextLexicalAnalyser.GetWhileHandlingErrors(renderingScrText)
                    : lexicalAnalyser;
            }

            // Persists the rendering project's pending changes before its renderings file is read.
            renderingScrText.PersistChanges(trackHistory:false);
            renderingText = TrimRendering(renderingText);
            if (renderingText.Length == 0)
                return;
            TermRenderings renderings = TermRenderings.GetTermRenderings(renderingScrText);
            TermRendering rendering = renderings.GetRendering(selectedTerm.Id);
            // A duplicate is checked only when adding. Replacing with a rendering that is already
            // present is allowed.
            if (!replace && rendering.GetMatcher().SearchStrings.Contains(renderingText))
            {
                Alert.Show(Localizer.Str("Rendering already present."), Localizer.Str("Paratext"));
                return;
            }
            var newList = (rendering.HasRenderingsDefined && !replace ? rendering.RenderingsEntries.Concat(
                    new[] { renderingText }) : new[] { renderingText });
            try
            {
                string description = replace ? Localizer.Str("Replace Rendering") : Localizer.Str("Add Rendering");
                // The lock is taken before the watcher is created, which keeps a consistent lock
                // order with the other edits here.
                using (renderings.UpdateLock())  // Lock first to avoid deadlock
                using (var watcher = new RenderingChangeWatcher(renderings, description, rendering))
                {
                    rendering.RenderingsEntries = newList.ToList();
                    rendering.Guess = false;
                    // Matches are rechecked against the list's ScrText, not renderingScrText,
                    // using the analyser chosen above.
                    rendering.GetMatcher().RecheckItem(ScrText, useAnalyser, selectedTerm.VerseRefs());
                }
            }
            catch (ArgumentException e)
            {
                Alert.Show(Localizer.Str("Invalid rendering cannot be added: ") + e.Message, Localizer.Str("Paratext"), AlertLevel.Error);
                return;
            }
            // This saves the renderings file of renderingScrText. SaveChanges then saves this
            // control's own renderings and lists, which may be a different file.
            renderings.Save();
            SaveChanges();
        }


        /// <summary>
        /// Mark the individual words in the approved renderings as checked spellings.
        /// Only used in Check Biblical Terms mode.
        /// </summary>
        /// <param name="termlist">Count needed for AbortableForeach, but Key is the only important value.</param>
        public void MarkApprovedRenderingsAsValidSpellings(List<KeyValuePair<Term, string>> termlist)
        {
            ISpellingStatuses spellingStatuses = SpellingStatuses.Get(ScrText);

            Progress.Mgr.ForEach(
                termlist,
                pair =>
                {
                    MarkAsCorrectlySpelled(pair.Value, spellingStatuses, pair.Key);
                },
                Localizer.Str("Marking renderings as correctly spelled..."));
            spellingStatuses.Save();
        }

        /// <summary>
        /// Removes all renderings flagged as guesses, but leaves renderings that have been specified as it is.
        /// </summary>
        public void ClearAllGuesses()
        {
            string prompt = string.Format(Localizer.Str("Do you want to clear all renderings in {0} that have been guessed by Paratext? This will not affect any renderings you have manually added."),
                renderings.ScrText.Name);
            string captionMessage = string.Format(Localizer.Str("Clear Guessed Renderings: {0}"), renderings.ScrText.Name);
            AlertResult result = Alert.Show(prompt, captionMessage, AlertButtons.OKCancel);
            if (result == AlertResult.Cancel)
                return;

            int renderingsChanged = 0;

            // The lock is not marked modified on creation. MarkDataModified is called only when
            // some guess flag was actually cleared.
            using (PersistedFileLock updateLock = renderings.UpdateLock(false))
            using (var watcher = new RenderingChangeWatcher(renderings, Localizer.Str("Clear All Guesses"),
                renderings.Renderings))
            {
                foreach (TermRendering rendering in renderings.Renderings)
                {
                    if (rendering.Guess)
                    {
                        // Only guesses that had entries add to the count shown to the user. Empty
                        // guesses just lose their flag.
                        if (rendering.HasRenderingsDefined)
                        {
                            ++renderingsChanged;
                            rendering.RenderingsEntries = new string[0];
                        }

                        rendering.Guess = false;
                        updateLock.MarkDataModified();
                    }
                }
            }

            if (renderings.IsModified)
                SaveChanges();
            // "{0} guessed renderings cleared in {1}."
            prompt = Localizer.Str("{0} guessed renderings cleared in {1}.");
            Alert.Show(string.Format(prompt, renderingsChanged, renderings.ScrText.Name), Localizer.Str("Paratext"));
        }

        /// <summary>
        /// Accepts the selected guesses as renderings.
        /// </summary>
        public void ApproveSelectedGuesses(IEnumerable<Term> selectedTerms)
        {
            // Only terms that are guesses with entries are passed to the watcher, so undo covers
            // just the renderings that change.
            var selected = selectedTerms.Select(term => renderings.GetRendering(term.Id)).Where(ren => ren.Guess && ren.HasRenderingsDefined).ToList();
            using (renderings.UpdateLock())
            using (var watcher = new RenderingChangeWatcher(renderings, Localizer.Str("Approve Guessed Renderings"),
                selected))
            {
                watcher.Description = Localizer.Str("Approved guess");
                foreach (TermRendering rendering in selected.Where(rendering => rendering.Guess && rendering.HasRenderingsDefined))
                    rendering.Guess = false;
            }
            
            SaveChanges();
        }

        /// <summary>
        /// Mark each selected term's occurrences as having been reviewed as being appropriate to
        /// add a link to the glossary entry.
        /// </summary>
        /// <param name="selectedTerms"></param>
        /// <param name="newScope"></param>
        public void MarkSelectedGlossaryOccurrences(List<Term> selectedTerms, GlossaryOccurrenceScope newScope)
        {
            var marker = GlossaryOccurrenceMarker.Get(newScope, ScrText, renderings, LexicalAnalyser);
            VersioningManager.Get(ScrText).AlwaysCommit(Localizer.Str("Before Marking Occurrences of Selected Terms as Glossary Entry."));

            BookSet skippedBooks = null;
            ProgressUtils.Execute("", () => skippedBooks = marker.Mark(selectedTerms, false));
            // skippedBooks is set inside ProgressUtils.Execute, which is assumed to run the action
            // before returning. Status entries for skipped books are dropped so the second pass
            // can add them again.
            if (skippedBooks.Count > 0)
            {
                // Remove from MarkingStatus by verse, if any, of book -- will add books back in later.
                marker.MarkingStatus.RemoveAll(item => skippedBooks.IsSelected(item.Selection.VerseRef.BookNum));
            }
            // The second pass, run with permission forced, only happens when the user agrees.
            // Otherwise the skipped books stay unmarked.
            if (skippedBooks.Count > 0 && BiblicalTermsForm.PromptUserForSkippedBooksAction(ScrText, skippedBooks) == AlertResult.OK)
            {
                if (marker.NoOccurrencesMarked)
                    marker.MarkingStatus.Clear(); // Make sure no spurious entries remain from earlier attempt.
                marker.Mark(selectedTerms, true, skippedBooks); // Now really do it
                marker.MarkingStatus.Sort();
            }

            // Show the Previously Marked Occurrences to this result set in the TQ:
            var listWindow = ParatextBase.MainWindow.BaseWindows.FindOrCreateListWindow(true);
            var textWindow = ParatextBase.MainWindow.BaseWindows.FindOrCreateTextWindow(ScrText, default(VerseRef), false,
                true);
            var verseListHandler = new DefaultVerseListHandler(Localizer.Str("Linked occurrences of words to glossary"),
                VerseListType.BrowseList);
            listWindow.LoadFindResults(verseListHandler, marker.MarkingStatus, ListWindowLoadType.Refresh, ScrText, textWindow);
        }

        /// <summary>
        /// Remove Glossary Entry Links for words in current reference/book owned by the selected terms.
        /// Limited by books if specified.
        /// </summary>
        /// <param name="selectedTerms">Terms whose occurrences should have their links removed</param>
        /// <param name="books">If not null, limit links removed to those in the specified books</param>
        /// <param name="forcePermission">
        /// Pass false to use the user's glossing permissions to limit changes to ones
        /// the user is permitted to change
        /// </param>
        /// <returns>BookSet of books, if any, skipped because no permission to change</returns>
        public BookSet UnmarkSelectedGlossaryOccurrences(IEnumerable<Term> selectedTerms,
            BookSet books, bool forcePermission)
        {
            var marker = GlossaryOccurrenceMarker.Get(GlossaryOccurrenceScope.All, ScrText, renderings, LexicalAnalyser);
            return marker.UnmarkSelectedTerms(selectedTerms, books, forcePermission);
        }

        /// <summary>
        /// Gets the approved renderings to be marked as valid terms.
        /// </summary>
        /// <returns>The approved renderings to be marked as valid.</returns>
        public List<KeyValuePair<Term, string>> GetApprovedRenderingsToBeMarkedAsValid()
        {
            var result = new List<KeyValuePair<Term, string>>();
            foreach (Term term in visibleItems)
            {
                TermRendering rendering = renderings.GetRendering(term.Id);
                if (!rendering.Guess && rendering.HasRenderingsDefined)
                {
                    // Add each space separated word in each search string
                    foreach (string renderingSearchString in rendering.GetMatcher().SearchStrings)
                    {
                        // Skip search strings that have any wildcards
                        if (renderingSearchString.Contains("*"))
                            continue;
                        string[] words = renderingSearchString.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string word in words)
                            result.Add(new KeyValuePair<Term, string>(term, word));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Saves the term localizations in TermsLocalizations.xml.
        /// </summary>
        public void BuildLocalizationFile()
        {
            // Build glosses and localized domains from terms and renderings        
            TermLocalizations localizations = new TermLocalizations();
            foreach (Term term in biblicalTerms.Terms)
            {
                TermLocalization localization = new TermLocalization();
                TermLocalization origLocalization = TermLocalizations.GetTermLocalization(term.Id);
                TermRendering rendering = renderings.GetRendering(term.Id);
                localization.Id = term.Id;
                if (rendering.HasRenderingsDefined)
                    localization.Gloss = string.Join(", ", rendering.RenderingsEntries);
                else
                    localization.Gloss = origLocalization.Gloss; // Doesn't really matter. There aren't renderings, so the builder will revert to the gloss from the term list.

                if (rendering.Notes.Trim().Length > 0)
                    localization.Notes = rendering.Notes.Trim();
                else
                    localization.Notes = origLocalization.Notes; // Doesn't really matter because there's nothing to translate, so the builder will not save it.

                localizations.Terms.Add(localization);
            }

            // Use all of the domains we already have.
            localizations.Domains.AddRange(TermLocalizations.Domains);

            // Save as "XX" because that's what the localization builder is looking for.
            localizations.Save("Xx");
        }

        /// <summary>
        /// Replaces the renderings.
        /// </summary>
        /// <param name="selectedTerm">The selected term.</param>
        /// <param name="newRendering">The new rendering.</param>
        /// <param name="renderingScrText">The Scripture text for the renderings file to be used (matches biblical
        /// terms list ScrText unless the latter is using ~/ in a hierarchy in which a child project adopts a<br />
        /// biblical terms list stored in a parent project)</param>
        public void ReplaceRenderings(Term selectedTerm, string newRendering, ScrText renderingScrText)
        {
            renderingScrText.PersistChanges(false);
            if (string.IsNullOrEmpty(newRendering) || selectedTerm == null)
                return;
            TermRenderings renderings = TermRenderings.GetTermRenderings(renderingScrText);    
            TermRendering rendering = renderings.GetRendering(selectedTerm.Id);
            // Confirmation is only asked when a non-guess term has more than one search string.
            // Guesses, and terms with a single rendering, are replaced without asking.
            if (!rendering.Guess && rendering.GetMatcher().SearchStrings.Count() > 1)
            {
                var message = Localizer.Str("There is more than one existing rendering. Do you want to replace all of them with the selected new rendering?");
                var title = Localizer.Str("Replace all renderings?");
                var result = Alert.Show(message, title, AlertButtons.YesNo, AlertLevel.Warning);
                if (result == AlertResult.No)
                    return; 
            }
            AddRendering(selectedTerm, newRendering, renderingScrText, true);
        }

        /// <summary>
        /// Denies the rendering in a project.
        /// </summary>
        /// <param name="scrText">The Scripture text for the renderings file to be used (matches biblical
        /// terms list ScrText unless the latter is using ~/ in a hierarchy in which a child project adopts a<br />
        /// biblical terms list stored in a parent project)</param>
        /// <param name="lexicalAnalyser">This should match the value of the BiblicalTermsGridControlLogic property of the same name.</param>
        /// <param name="term">The term.</param>
        /// <param name="reference">The reference where it's denied.</param>
        /// <param name="doDeny">if set to <c>true</c> [do deny].</param>
        public static void DenyRendering(ScrText scrText, LexicalAnalyser lexicalAnalyser, Term term, string reference, bool doDeny)
        {
            if (term == null)
                return;

            // The reference may arrive with spaces encoded as "%20", and VerseRef parsing needs
            // real spaces.
            reference = reference.Replace("%20", " ");
            var vref = new VerseRef(reference, scrText.Settings.Versification);
            TermRenderings renderings = TermRenderings.GetTermRenderings(scrText);
            using (renderings.UpdateLock())
            {
                TermRendering rendering = renderings.GetRendering(term.Id);
                using (var watcher = new RenderingChangeWatcher(renderings, Localizer.Str("Deny Rendering"), rendering))
                {
                    if (!doDeny)
                        rendering.Denials.RemoveAll(v => v == vref.BBBCCCVVV);
                    else
                    {
                        // Denials hold each verse at most once. Undenying removes every copy.
                        if (!rendering.Denials.Contains(vref.BBBCCCVVV))
                            rendering.Denials.Add(vref.BBBCCCVVV);
                    }

                    // Occurrences are rechecked with the caller's analyser, so denial status
                    // matches what the grid shows.
                    rendering.GetMatcher().RecheckItem(scrText, lexicalAnalyser, term.VerseRefs());
                }
            }
            renderings.Save();
        }

        /// <summary>
        /// Adapts the English location name renderings.
        /// </summary>
        public void AdaptNames()
        {
            using (var watcher = new RenderingChangeWatcher(renderings, Localizer.Str("Adapt Names"), renderings.Renderings))
            using (IModalWindow dlg = new NameAdaptor.NameAdaptorForm(ScrText))
            {
                watcher.Description = Localizer.Str("Adapted name");
                dlg.ShowModalWindow();
                SaveChanges();
            }
        }

        /// <summary>
        /// Builds an html text of the current terms list.
        /// </summary>
        /// <param name="title">The title of the word list - the current terms list.</param>
        public string GetListAsHtml(string title)
        {
            var listbuilder = new BiblicalTermsListHTMLBuilder();
            return listbuilder.Build(this, visibleItems, ScrText, TransliterateLemmas, renderings, title);
        }

        /// <summary>
        /// Sets the default ScrText and TheTermFilterAdapter.
        /// </summary>
        /// <param name="newScrText">The new ScrText.</param>
        /// <param name="newFilterAdapter">The new Term filter adapter - this governs initial settings of the filter object
        /// and how and whether filter object responds to changes (e.g., book and chapter changes).</param>
        /// <param name="newDisabledDisplay">set to <c>true</c> to disable the display.</param>
        /// <param name="newReference">The new VerseRef for starting reference - also this will be updated<br />
        /// when the filter is changed and Paratext is the controller for the filter.</param>
        /// <param name="listToLoad"></param>
        public void Setup(ScrText newScrText, TermFilterSelectionAdapter newFilterAdapter, bool newDisabledDisplay, VerseRef newReference = default(VerseRef), BiblicalTermsInfo listToLoad = null)
        {
            if (newFilterAdapter == null)
                throw new ArgumentNullException("newFilterAdapter");

            // isSetup stays false during the reload, so setters and change events that fire
            // meanwhile do not call GetBiblicalTerms or ReloadList on half-initialised state.
            isSetup = false;

            disabledDisplay = newDisabledDisplay;
            // Pending changes are saved against the old project, and its TextChanged handler is
            // removed, before switching to the new ScrText.
            if (ScrText != null)
            {
                SaveChanges();
                ScrText.TextChanged -= scrText_TextChanged;
            }

            if (filterAdapter != null)
                filterAdapter.FilterChanged -= filterAdapter_FilterChanged;

            // No need to take a lot of time setting up if this ScrText isn't ready yet.
            Setup(newScrText);

            filterAdapter = newFilterAdapter;

            biblicalTermsOverride = listToLoad;

            if (!newReference.IsDefault)
                reference = newReference;

            // Pushes the kept or new reference into the new adapter before FilterChanged is
            // hooked, so this initial update does not reset counts.
            if (!reference.IsDefault)
                newFilterAdapter.Update(reference);

            newFilterAdapter.FilterChanged += filterAdapter_FilterChanged;

            ProgressUtils.Execute(Localizer.Str("Loading..."), () =>
            {
                // This assignment needs ScrText and filterAdapter to be set already, because
                // turning morphology on or off builds a new counts provider from them. A fresh
                // provider is still created a few lines below, after renderings are loaded.
                UseMorphologyWhenMatchingRenderings = newScrText.Settings.MatchBasedOnStems;
                GetBiblicalTerms(false);

                // Initialize fields from the database.
                ScrText.TextChanged += scrText_TextChanged;
                // Persists any pending changes before the renderings file is read, so the
                // renderings loaded next match what is on disk.
                ScrText.PersistChanges(false);

                renderings = TermRenderings.GetTermRenderings(ScrText);
                countsProvider = new RenderingCountsProvider(ScrText, lexicalAnalyser, filterAdapter);

                CleanGlossaryFields();

            });

            if (projectNoteManager != null)
                projectNoteManager.AnnotationsChanged -= UpdateBiblicalTermNotesEvent;
            projectNoteManager = ParatextCommentManager.Get(ScrText);
            projectNoteManager.AnnotationsChanged += UpdateBiblicalTermNotesEvent;
            UpdateBiblicalTermNotes();

            // Only now may ReloadList run. The first load is deferred to the UI thread, after the
            // control exists.
            this.isSetup = true; // No more concern about reloading list.

            // Defer this until we've loaded the control.
            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                // The default order is Gloss for check-list lists and Renderings otherwise.
                // SetSort triggers the first ReloadList.
                ReloadListByDefaultOrder();
            });
        }

        public override Term GetTermAtRow(int rowIndex)
        {
            return visibleItems[rowIndex];
        }

        public void SetSort(ColumnInfo sortCol, bool ascending)
        {
            this.SortColumn = sortCol;
            this.SortAscending = ascending;
            ReloadList(true);
        }

        public Dictionary<string, Dictionary<string, int>> GetAllRenderingMatches(Term biblicalTerm, TermRendering termRendering, int maxReferences, out int occurrencesFound)
        {
            return termRendering.GetMatcher().FindAllPatternMatches(biblicalTerm, ScrText, false, this.LexicalAnalyser,
                maxReferences, out occurrencesFound, filterAdapter);
        }

        public void CreateOrEditNote(Term term)
        {
            if (ScrText == null || term == null)
                return;

            // Bring up the form to edit this note.
            CommentThread note;
            if (termsWithNotes.TryGetValue(term.Id, out note))
            {
                projectNoteManager.EditCommentThread(note, false);
                return;
            }

            // Unlikely that we can't create the note - but just in case we'll do nothing.
            if (!ScrText.CanAddNotes(false))
                return;
            var paratextCommentManager = ParatextCommentManager.Get(ScrText);
            note = paratextCommentManager.CreateBiblicalTermNote(term);
            // A new note is opened in create mode. termsWithNotes picks it up later through
            // AnnotationsChanged.
            paratextCommentManager.EditCommentThread(note, true);
        }

        public void EditRenderings(Term selectedTerm, ScrText renderingScrText, bool disableDisplay, bool showGlossaryTab = false)
        {
            if (selectedTerm == null
                || (BlockedActions & BlockedAction.EditRenderings) != 0)
                return;
            renderingScrText.PersistChanges(false);
            ScrText settingsScText = renderingScrText.SettingsScrText;
            TermRenderings renderings = TermRenderings.GetTermRenderings(settingsScText);
            
            TermRendering rendering = renderings.GetRendering(selectedTerm.Id);
            TermLocalization localization = TermLocalizations.GetTermLocalization(selectedTerm.Id);
            // The dialog opens in preview mode when the rendering project differs from its
            // settings project, or when the display is disabled for this same project.
            bool preview = renderingScrText.Guid != settingsScText.Guid ||
                           (disableDisplay && ScrText.Guid == renderingScrText.Guid);
            using (var dialog = new EditRenderingsForm(renderings, selectedTerm, rendering.RenderingsEntries, rendering, biblicalTerms, renderingScrText, localization, showGlossaryTab, preview))
            {
                dialog.TransliterateLemmas = TransliterateLemmas;
                dialog.ShowDialog();
            }

            renderings.Save();
            SaveChanges();
        }

        HashSet<string> pendingTermDeletions = new HashSet<string>();

        /// <summary>
        /// Adds and/or Removes the selectedTerms from the project biblical terms
        /// </summary>
        /// <param name="selectedTerms">The selected terms to add or remove from the project biblical terms</param>
        /// <param name="weWantThemRemoved"><see langword="true" /> to remove the terms from the project biblical terms, otherwise,
        /// <see langword="false" /> to add to the project biblical terms</param>
        public void AddRemoveProjectTerms(IEnumerable<Term> selectedTerms, bool weWantThemRemoved)
        {
            List<Term> addTerms = new List<Term>();
            foreach(var term in selectedTerms)
            {
                if (weWantThemRemoved)
                    pendingTermDeletions.Add(term.Id);            
                else
                {
                    // Re-adding a term that is waiting for deletion cancels the deletion instead
                    // of adding a duplicate clone.
                    if (pendingTermDeletions.Contains(term.Id))
                        pendingTermDeletions.Remove(term.Id); // undo pending deletion.
                    else
                        addTerms.Add(term.Clone(true));
                }
            }

            // Only save if there are additions.
            if (addTerms.Count > 0)
            {
                ProjectBiblicalTerms.AddMultiple(addTerms, false);
                SaveChanges();
            }
        }

        /// <summary>
        /// Determine whether the term is present in ProjectBiblicalTerms.
        /// </summary>
        /// <param name="term"></param>
        /// <returns></returns>
        public bool IsProjectTerm(Term term)
        {
            return ProjectBiblicalTerms.GetIfPresent(term.Id) != null && !pendingTermDeletions.Contains(term.Id);
        }

        /// <summary>
        /// Gets the counts for a specified term.
        /// </summary>
        /// <param name="term">The term.</param>
        /// <returns></returns>
        public RenderingCounts GetCountsFor(Term term)
        {
            return countsProvider.GetCountsFor(term);
        }

        /// <summary>
        /// Gets the status for a specified term.
        /// </summary>
        /// <param name="term">The term.</param>
        /// <returns>The status of the term - this indicated percentage completeness.</returns>
        public BiblicalTermStatus GetTermStatus(Term term)
        {
            return countsProvider.GetCountsFor(term).Status;
        }

        /// <summary>
        /// Determines whether </summary>
        /// <param name="term">The term.</param>
        /// <returns>if the term has an unread project note.</returns>
        public bool TermHasUnreadNote(Term term)
        {
            CommentThread note;
            return termsWithNotes.TryGetValue(term.Id, out note) && note.ReadStatus == TagReadStatus.Unread;
        }

        /// <summary>
        /// Sees if there is a note for the term.
        /// </summary>
        /// <param name="term">The term.</param>
        /// <returns>A paratext note if it exists - if no note exists, null is returned.</returns>
        public CommentThread GetNoteForTerm(Term term)
        {
            CommentThread note;
            termsWithNotes.TryGetValue(term.Id, out note);
            return note;
        }
        /// <summary>
        /// Changes the rendering.
        /// </summary>
        /// <param name="term">The term.</param>
        /// <param name="replaceRendering">if set to <c>true</c> [replace rendering].</param>
        /// <param name="rendering">The rendering.</param>
        public void AddReplaceRendering(Term term, bool replaceRendering, string rendering)
        {
            if (renderings == null || term == null)
                return;

            rendering = TrimRendering(rendering);
            // A rendering containing a backslash is ignored without any message, as is one that is
            // empty after trimming.
            if (rendering == "" || rendering.Contains(@"\"))
                return;

            using (renderings.UpdateLock())
            {
                TermRendering termRendering = renderings.GetRendering(term.Id);
                using (var watcher = new RenderingChangeWatcher(renderings, Localizer.Str("Add Rendering"), termRendering))
                {
                    IEnumerable<string> newList = (termRendering.HasRenderingsDefined && !replaceRendering ?
                        termRendering.RenderingsEntries.Concat(new[] { rendering }) :
                        new[] { rendering });
                    termRendering.RenderingsEntries = newList.ToList();
                    termRendering.Guess = false;
                }
            }
            SaveChanges();
        }

        /// <summary>
        /// Find the given item in the VisibleItems list and return its index.
        /// </summary>
        /// <param name="id">Rendering identifier</param>
        /// <returns></returns>
        public int FindIndexOfItem(string id)
        {
            return visibleItems.FindIndex(t => t.Id == id);
        }

        /// <summary>
        /// Sets the additional gloss columns.
        /// </summary>
        /// <param name="newList">The new list of additional gloss columns.</param>
        public void SetAdditionalGlossColumns(IEnumerable<LanguageId> newList)
        {
            additionalGlossColumns.Clear();
            additionalGlossColumns.AddRange(newList);
        }

        /// <summary>
        /// Gets the additional glosses from Marble.
        /// </summary>
        /// <param name="term">The term.</param>
        /// <param name="languageId">The language id.</param>
        /// <returns>A string containing the gloss from Marble.</returns>
        public string GetAdditionalGlossesFromMarble(Term term, LanguageId languageId)
        {
            IMarbleDataAccess marbleDataAccess = DependencyLookup.Get<IMarbleDataAccess>();
            if (!marbleDataAccess.HaveMarbleData)
                return "";
            IEnumerable<string> glosses = marbleDataAccess.FindLocalizedGlossesForTerm(term, languageId.Id);
            return string.Join("; ", glosses);
        }

        /// <summary>
        /// Gets the lemma.
        /// </summary>
        public string GetLemma(Term term)
        {
            return term.LemmaText(TransliterateLemmas);
        }

        public string GetStatus(Term term)
        {
            // Any status other than none shows a check mark. A single space keeps the cell
            // non-empty.
            return countsProvider.GetCountsFor(term).Status != BiblicalTermStatus.SomeMissing ? checkMarkStr : " ";
        }

        public string GetCategory(Term term)
        {
            if (term.CategoryIds == null || term.CategoryIds.Count == 0)
                return "";
            return TermLocalizations.GetCategoryLocalization(term.CategoryIds[0]);
        }
        
        public string GetGloss(Term term)
        {
            // The "All" list type shows only the local gloss, with null shown as "", and never
            // appends notes.
            if (this.BiblicalTerms.Info.ListType == BiblicalTermsListType.All)
                return term.LocalGloss ?? "";

            TermLocalization localization = TermLocalizations.GetTermLocalization(term.Id);
            string gloss = term.Gloss;
            if (ShowNotes && localization.Notes != "")
                gloss += " - " + localization.Notes;
            return gloss;
        }

        public string GetAdditionalGlosses(Term term, LanguageId langId)
        {
            return GetAdditionalGlossesFromMarble(term, langId);
        }

        public IEnumerable<string> GetRenderings(Term term)
        {
            return renderings.GetRendering(term.Id).RenderingsEntries;
        }

        public string GetNotes(Term term)
        {
            return renderings.GetRendering(term.Id).Notes;
        }

        protected override IEnumerable<Term> AllItems => AllBiblicalTerms;

        public override void ReloadList(bool itemsInListChanged = true)
        {
            // Calls made before Setup finishes, or after the renderings are cleared on Dispose,
            // are ignored. isSetup is volatile because Setup runs part of its work through
            // ProgressUtils.Execute.
            if (!isSetup || ScrText == null || renderings == null)
                return;

            if (biblicalTerms == null)
                return;

            filterAdapter.InitializeFilters(this, countsProvider, biblicalTerms);
            // All terms are counted before filtering when the filter depends on counts. The
            // visible-only counting in SortItems would be too late, because filtering has already
            // taken place.
            if (filterAdapter.CurrentFilterDependsOnUpdatedCounts)
                CacheRenderingCounts(false);

            // Stores the previous list size before discarding it. maxTermListCount only grows, and
            // the AllBiblicalTerms getter uses it as the capacity for the rebuild.
            maxTermListCount = Math.Max(maxTermListCount, allTerms.Count);
            // A new empty list forces the AllBiblicalTerms getter to rebuild on its next read, so
            // the domain split and the forced term are applied again.
            allTerms = new List<Term>();

            base.ReloadList(itemsInListChanged);
        }

        protected override void SortItems()
        {
            // Counts are cached for the visible rows before sorting, so progress is shown here
            // instead of the counts being computed one by one inside the comparer.
            if (SortColumn.ColumnType == ColumnTypes.Counts || SortColumn.ColumnType == ColumnTypes.Status)
                CacheRenderingCounts(true);
            var collator = SortColumn.ColumnType == ColumnTypes.Renderings
                ? ParatextStringCollator.CreateStringCollator(ScrText, false)
                : null;
            // Sorts visibleItems in place by the current column. A null sort value goes first when
            // ascending and last when descending, and two nulls compare equal. Columns that yield
            // null include Renderings for a term that has no renderings and is in the
            // project-settings list, and Lemma, Category or Gloss when those return null.
            visibleItems.Sort((x, y) =>
            {
                IComparable valueX = GetCellSortValue(SortColumn, x) as IComparable;
                IComparable valueY = GetCellSortValue(SortColumn, y) as IComparable;
                if (valueX == null && valueY == null)
                    return 0;
                if (valueX == null)
                    return !SortAscending ? 1 : -1;
                if (valueY == null)
                    return !SortAscending ? -1 : 1;
                if (collator == null)
                    return SortAscending ? valueX.CompareTo(valueY) : valueY.CompareTo(valueX);
                // With a collator, the arguments are passed as (y, x) for ascending and (x, y) for
                // descending. That is the reverse of the plain CompareTo branch above, so a
                // Renderings sort with SortAscending true runs from high to low in collation
                // order.
                return SortAscending
                    ? collator.Compare((string) valueY, (string) valueX)
                    : collator.Compare((string) valueX, (string) valueY);
            });
        }

        protected override bool AcceptItem(Term item)
        {
            // A null adapter rejects every item.
            return filterAdapter?.Accept(item) == true;
        }

        #region ChangeListener and cleanup

        void ChangeListener(WriteLock writeLock, WriteScope writeScope)
        {
            if (ScrText == null || renderings == null)
                return;
            if (!ScrTextCollection.IsPresent(ScrText))
                return;

            bool useNewMorph = ScrText.Settings.MatchBasedOnStems;
            // A whole-project write reloads the terms lists on this thread. The list refresh is
            // then posted to the UI thread.
            if (writeScope.Contains(WriteScope.ProjectData(ScrText)))
            {
                UseMorphologyWhenMatchingRenderings = useNewMorph;
                GetBiblicalTerms(true);
                ProgressUtils.InvokeLaterOnUIThread(() =>
                {
                    ReloadList(true);
                });
                return;
            }
            // A write to the terms list, or a changed stem-matching setting, triggers a full
            // reload. A write only to project terms reorders without changing the items.
            if ((biblicalTerms != null) && (writeScope.Overlaps(biblicalTerms.WriteScope) || useNewMorph != useMorphologyWhenMatchingRenderings))
            {
                UseMorphologyWhenMatchingRenderings = useNewMorph;
                ProgressUtils.InvokeLaterOnUIThread(() =>
                {
                    ReloadList(true);
                });
            }
            else if (ProjectBiblicalTerms != null &&
                     WriteScope.Overlaps(writeScope, ProjectBiblicalTerms.WriteScope))
            {
                ProgressUtils.InvokeLaterOnUIThread(() =>
                {
                    ReloadList(false);
                });
            }
            else
            {
                // reloads (like translation changes) that don't involve term renderings.
                ProgressUtils.InvokeLaterOnUIThread(() =>
                {
                    // The project may have been cleared between posting this action and running
                    // it.
                    if (ScrText == null)
                        return;

                    bool renderingDataReloaded;
                    // Other writes let the filter adapter decide the scope. When rendering data
                    // was reloaded, glossary links, filter caches and counts are reset before the
                    // list is reloaded.
                    var reloadState = filterAdapter.GetReloadState(renderings, writeScope, out renderingDataReloaded);
                    if (renderingDataReloaded)
                    {
                        CleanGlossaryFields();
                        filterAdapter.ClearCachedData();
                        if (countsProvider != null)
                            countsProvider.Clear();
                    }

                    if (reloadState == ReloadState.FullReload)
                        ReloadList(true);
                    else if (reloadState == ReloadState.InvalidateOnly)
                        ReloadList(false);
                    else if (writeScope.Overlaps(WriteScope.ProjectData(ScrText)))
                    {
                        // Translation reloaded or similar. Reload list, because occurrences & filters depend on translation correspondence
                        countsProvider?.Clear();
                        ReloadList(false);
                    }
                });
            }
        }

        private void filterAdapter_FilterChanged()
        {
            ResetCounts();
        }

        void BiblicalTermsAccess_DisplaySettingsChanged()
        {
            ProgressUtils.InvokeLaterOnIdle(() => ReloadList(true));
        }

        void RenderingChangeWatcher_RenderingChanged(TermRenderings renderingOwner, string renderingId)
        {
            // Only counts for this control's renderings file are dropped. Changes to renderings in
            // a parent file raise the event with another owner and are ignored here.
            if (renderingOwner == renderings)
                countsProvider.Remove(renderingId);
        }
        
        void scrText_TextChanged(object sender, TextChangedEventArgs e)
        {
            ReloadList(false);
        }

        void CleanGlossaryFields()
        {
            // Glossary fields are cleared only when the project is writable, because clearing them
            // modifies the renderings.
            if (!ScrText.FileManager.IsWritable)
                return;    // Skip gloss cleanup if ScrText or ProjectBiblicalTerms not writeable.  This may cause errors.

            GlossaryParser parser = new GlossaryParser(ScrText);
            // A rendering whose glossary key no longer resolves to a definition has its link
            // cleared. The list is materialised first, so it is not enumerated while being
            // changed.
            var changedRenderings = renderings.Renderings.Where(
                r => !String.IsNullOrEmpty(r.Glossary) && String.IsNullOrEmpty(parser.GetDefinition(r.Glossary)))
                .ToList();
            if (changedRenderings.Count > 0)
            {
                using (renderings.UpdateLock())
                {
                    foreach (var rendering in changedRenderings)
                    {
                        rendering.Glossary = "";
                    }
                }
            }
        }

        string TrimRendering(string renderingText)
        {
            CharacterCategorizer chCat = ScrText.CharacterCategorizer;
            UString ustr = new UString(renderingText);

            // Strips leading and trailing characters that are neither word-forming nor digits.
            // Inner characters are kept, so " (abc d) " becomes "abc d". An input made only of
            // such characters becomes "".
            while (ustr.Length >= 1 && IsCharToTrimOffRendering(ustr[0], chCat))
                ustr = ustr.SubString(1);

            while (ustr.Length >= 1 && IsCharToTrimOffRendering(ustr[ustr.Length - 1], chCat))
                ustr = ustr.SubString(0, ustr.Length-1);

            return ustr.ToString();
        }

        static bool IsCharToTrimOffRendering(UCodepoint ch, CharacterCategorizer cc)
        {
            return !cc.IsWordFormingCharacter(ch, true) && !UCodepoint.IsDigit(ch);
        }

        void MarkAsCorrectlySpelled(string word, ISpellingStatuses spellingStatuses, Term term)
        {

            // Spellings are keyed in lower case. Proper names (category "PN") keep their original
            // casing as the recorded form. Words that already have a known status are left
            // unchanged.
            string lowerWord = word.ToLowerInvariant();
            var status = spellingStatuses.GetSpellingStatus(lowerWord);
            if (status == null || status.State == SpellingStates.Unknown)
            {
                spellingStatuses.RecordSpelling(ScrText, lowerWord,
                    term.CategoryIds.Any(cat => cat == "PN") ? word : lowerWord);
            }
        }

        #endregion

        #region support for sorting/filtering columns

        private void GetBiblicalTerms(bool showProgressBar)
        {
            void LoadTermsLists()
            {
                biblicalTerms = LoadTermsList(biblicalTermsOverride);
                ProjectBiblicalTerms = BiblicalTerms.GetProjectBiblicalTerms(ScrText);
                MajorBiblicalTerms = BiblicalTerms.GetBiblicalTerms(new BiblicalTermsInfo(BiblicalTermsListType.Major));
                ProjSettingsBiblicalTerms = LoadTermsList(null);
                if (biblicalTerms.Info.ListType == BiblicalTermsListType.Pt6)
                    Pt6TermRenderingSupport.ImportPt6RenderingsIfNeeded(ScrText.Name);
            }

            if (showProgressBar)
                ProgressUtils.Execute(Localizer.Str("Loading Biblical Terms..."), LoadTermsLists);
            else
                LoadTermsLists();

            countsProvider?.Clear();
            // Listeners are told on the UI thread even when the load ran on a worker.
            ProgressUtils.InvokeLaterOnUIThread(() => BiblicalTermsListChanged?.Invoke());
        }

        /// <summary>
        /// Loads the details list for a specified BiblicalTermsInfo
        /// </summary>
        /// <param name="overrideBtInfo"></param>
        /// <returns></returns>
        private BiblicalTerms LoadTermsList(BiblicalTermsInfo overrideBtInfo)
        {
            BiblicalTermsInfo btInfo = overrideBtInfo ?? ScrText.Settings.BiblicalTermsListInfo;
            BiblicalTerms terms = null;
            bool tryAgain;
            // Loops until a load succeeds or the Major list throws. Each failure moves strictly
            // toward Major, so there are at most three attempts.
            do
            {
                tryAgain = false;
                try
                {
                    terms = BiblicalTerms.GetBiblicalTerms(btInfo);
                }
                catch
                {
                    // Originally this did nothing and just crossed its fingers. Probably terms lists merely had to be rare and questionable for
                    // this to be useful, but now with check-list terms, the check-list is often being used instead of the main list and can
                    // be missing from the user's system. This would try to use that and fail, giving ZERO terms, and making it almost
                    // impossible to recover since any time the displayed project is switched, even between parent&child projects where the
                    // project has a settings override, it always goes to Check Biblical Terms, and SOOOO impossible to switch away from.
                    var origBtInfo = btInfo;
                    // This branch only applies when btInfo is the very override object (a
                    // reference match) and that override differs from the project setting. It then
                    // retries once with the project-settings list. If that also fails, the next
                    // pass is no longer a reference match and falls back to the Major list. If
                    // Major itself fails, the exception is rethrown.
                    if (ReferenceEquals(this.biblicalTermsOverride, btInfo) && !this.biblicalTermsOverride.Equals(ScrText.Settings.BiblicalTermsListInfo))
                    {
                        // The override from the current view is the failing one; revert to the one chosen in project settings:
                        btInfo = ScrText.Settings.BiblicalTermsListInfo;
                        tryAgain = true;
                    }
                    else if (btInfo.ListType != BiblicalTermsListType.Major)
                    {
                        btInfo = new BiblicalTermsInfo(BiblicalTermsListType.Major);
                        tryAgain = true;
                    }
                    else
                        throw; // The catch-all major list does not exist; something is wrong; so throw again.
                    // Only reached when tryAgain was set, because the else branch above rethrows
                    // first. origBtInfo is the list that failed and btInfo is the replacement
                    // about to be tried.
                    Alert.Show(string.Format(Localizer.Str("The following Biblical Terms list could not be loaded:\n{0}\n\n{1} will be loaded instead."), origBtInfo, btInfo),
                        Localizer.Str("Paratext"), AlertLevel.Error);
                }
            } while (tryAgain);
            return terms;
        }

        object GetCellSortValue(ColumnInfo columnInfo, Term term)
        {
            if (term == null)
                throw new Exception("term null");
            switch (columnInfo.ColumnType)
            {
                case ColumnTypes.Note:
                {
                    termsWithNotes.TryGetValue(term.Id, out var thread);
                    // These are note ranks for sorting. A note assigned to nobody, to the current
                    // user or to "Team" ranks 1, a note assigned to someone else ranks 2, a
                    // resolved note ranks 3, and no note ranks 5.
                    if (thread == null)
                        return 5;

                    if (thread.Status == NoteStatus.Resolved)
                        return 3;

                    return thread.AssignedUser == "" || thread.AssignedUser == ScrText.User.Name || thread.AssignedUser == "Team"
                        ? 1
                        : 2;
                }
                case ColumnTypes.MyTerms:
                    return ProjectBiblicalTerms.GetIfPresent(term.Id) != null ? 1 : 0;
                case ColumnTypes.Lemma:
                    return term.GetSortLemma(TransliterateLemmas, sortNTAndDCTogether);
                case ColumnTypes.Counts:
                {
                    RenderingCounts counts = countsProvider.GetCountsFor(term);
                    // This is integer division, so 2 handled out of 3 gives 66 and not 67. A zero
                    // total gives 0 percent, which avoids dividing by zero.
                    int percent = counts.Total > 0 ? counts.Handled * 100/counts.Total : 0;
                    // Reverse sort (ie, initial click descends to an "A" sort, to make consistent with other columns).
                    // However, only apply negative (reverse) order to the appropriate value. 
                    // We multiple the percentage by 100,000 to make sure the numbers stay the same until we get to the 
                    // denominator. If there was an equal percentage then the amounts would be used to order.
                    return showPercentages ? (-percent * 100000) - counts.Total : -counts.Total;
                }
                case ColumnTypes.Status:
                    return countsProvider.GetCountsFor(term).Status;
                case ColumnTypes.Category:
                    return GetCategory(term);
                case ColumnTypes.Domain:
                    return term.SemanticDomain;
                case ColumnTypes.Gloss:
                    return GetGloss(term);
                case ColumnTypes.AdditionalGlosses:
                    return GetAdditionalGlossesFromMarble(term,columnInfo.LanguageId);
                case ColumnTypes.Renderings:
                {
                    var rendering = Renderings.GetRendering(term.Id);
                    if(rendering.HasRenderingsDefined)
                        return string.Join(" ", rendering.RenderingsEntries);
                    // Returns "" for a term with no renderings when the term is absent from the
                    // project-settings list or the display is disabled. If the term is in that
                    // list and the display is enabled, it falls through to return null, which the
                    // sort places first when ascending.
                    if (ProjSettingsBiblicalTerms.GetIfPresent(term.Id) == null || disabledDisplay)
                        return "";
                }
                    break;
            }
            return null;
        }

        IEnumerable<Term> GetSemanticDomainVariants(Term term)
        {
            // When the domains column is shown, a term with several ';'-separated domains becomes
            // one cloned row per sub-domain. The clones are not the same objects as the terms in
            // biblicalTerms.
            if (ShowDomainsColumn && term.SemanticDomain != null && term.SemanticDomain.IndexOf(';') != -1)
            {
                foreach (var subDomain in term.SemanticDomains)
                {
                    var variant = term.Clone(true);
                    variant.SemanticDomain = subDomain;
                    yield return variant;
                }
            }
            else
                yield return term;
        }

        void CacheRenderingCounts(bool visibleOnly)
        {
            // Counting all terms needs a loaded list, so it returns early when there is none.
            // Counting visible items only needs visibleItems.
            if (!visibleOnly && biblicalTerms == null)
                return;

            string progressMsg = Localizer.Str("Counting rendering occurrences...");
            ProgressUtils.Execute(progressMsg, () =>
            {
                var items = visibleOnly ? visibleItems.ToList() : biblicalTerms.Terms.ToList();

                using (var progress = Progress.Mgr.StartTask(0, items.Count, null))
                {
                    foreach (var term in items)
                    {
                        countsProvider.GetCountsFor(term);
                        progress.Incr();
                    }
                }
            });
        }
        #endregion

        #region Note support

        void UpdateBiblicalTermNotesEvent(object sender, AnnotationsChangedEventArgs e)
        {
            // Changes in notes are often only visible after the query is finished,
            // even though the Annotations Changed event is raised. The visibility
            // is important since we match notes with biblical terms when the list
            // is redisplayed
            ProgressUtils.InvokeLaterOnUIThread(UpdateBiblicalTermNotes);
        }

        void UpdateBiblicalTermNotes()
        {
            if (projectNoteManager == null || ScrText == null)
                return;

            termsWithNotes.Clear();
            foreach (var note in projectNoteManager.FindThreads(t => t.IsBTNote, false,
                ScrText.Settings.IsStudyBibleAdditions))
                termsWithNotes[note.BiblicalTermId] = note;

            // Posted to the UI thread because this runs both from Setup and from deferred events.
            ProgressUtils.InvokeLaterOnUIThread(() => ReloadList(false));
        }

        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.EditMenu;
using Paratext.FileMenu;
using Paratext.FormattedEditor;
using Paratext.Properties;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.Scripture;
using Adaptor;
using quavitra;

namespace Paratext.Marble
{
    public partial class MarbleForm : ParatextWindowWithMenus, IHandleListSelection, IZoomable, IMarbleWindow, IUpdateMenus
    {
        public override bool DisplayStatusIcon => true;

        public override VerseRef Reference
        {
            // Setting the reference always goes through UpdateReference with true, so external
            // navigation updates the display.
            set => UpdateReference(value, true);
        }

        protected override IEnumerable<ScrText> ReferencedTexts
        {
            get
            {
                // Both the displayed Bible and the tracked project are reported, so references and
                // changes in either are considered.
                if (CurrentScrText != null)
                {
                    yield return CurrentScrText;
                }

                if (trackedProject != null)
                {
                    yield return trackedProject;
                }
            }
        }

        public override bool PrepareToClose()
        {
            return true;
        }

        #region Memento

        protected override ParatextWindowMemento CreateMementoInternal()
        {
            MarbleFormMemento memento = new MarbleFormMemento();
            memento.SaveLocation(this);
            memento.ScrollingGroup = ScrollingGroup;
            memento.ScrTextName = currentBible;
            memento.ScrTextFullName = currentBibleFullName;
            memento.Reference = Reference;
            memento.ScripturePaneZoom = htmlScrDisplay?.Zoom ?? 1;
            // Stores the splitter position as a percentage of the container height so it survives
            // a different window size. Example: a distance of 300 in a height of 600 saves 50. The
            // int cast truncates, so 299 of 600 saves 49.
            memento.SplitterPercentage = (int)((splitContainer.SplitterDistance * 100d) / splitContainer.Height);
            memento.sortOrder = selectedSortOrder;
            memento.sortForward = sortForward;
            memento.FollowedProject = trackedProject?.Name;
            memento.FollowedProjectId = trackedProject?.Guid;
            memento.CopyrightBannerDismissed = copyrightBannerDismissed;
            memento.reviewStatusBannerDismissed = reviewStatusBannerDismissed;
            memento.showTranslations = showTranslationsCol;
            memento.showHebrewScript = showHebrewScript;
            memento.showGreekScript = showGreekScript;
            memento.showGreekTransliteration = showGreekTransliteration;
            memento.showHebrewTransliteration = showHebrewTransliteration;
            memento.showFoundStatuses = showFoundCol;
            memento.SecondaryViewCollapsed = !showFootnotesToolStripMenuItem.Checked;
            if (!memento.SecondaryViewCollapsed)
            {
                memento.SecondaryViewSize = scrSplitContainer.SplitterDistance;
            }
            memento.SecondaryViewZoom = htmlFootnotes?.Zoom ?? 1;
            memento.LastSeenVersion = lastSeenVersion?.ToString();
            memento.SelectedMarbleTermHighlight = selectedMarbleTermHighlight;
            return memento;
        }

        protected override void SetState(ParatextWindowMemento mem)
        {
            // With no Marble data installed the window cannot show anything. Throwing
            // RestoreMementoException makes the window close instead of being restored empty.
            if (!MarbleDataAccess.Default.HaveMarbleData)
            {
                throw new RestoreMementoException();
            }

            MarbleFormMemento memento = (MarbleFormMemento)mem;
            currentBible = memento.ScrTextName;
            currentBibleFullName = memento.ScrTextFullName;
            copyrightBannerDismissed = memento.CopyrightBannerDismissed;
            reviewStatusBannerDismissed = memento.reviewStatusBannerDismissed;

            // If the previous bible is no longer available, then throw an exception, making the window close.  A
            // new Marble window will then need to be opened by the user.
            ScrText bibleInfo = MarbleDataAccess.Default.GetBible(currentBible);
            if (bibleInfo == null)
            {
                throw new RestoreMementoException();
            }

            // A followed project is validated only when the memento names one, by id or by name. A
            // memento that followed no project restores without this check.
            if (memento.FollowedProjectId != null && !string.IsNullOrEmpty(memento.FollowedProjectId.Id) ||
                !string.IsNullOrEmpty(memento.FollowedProject))
            {
                // The followed project must still be present. Otherwise the whole restore fails
                // and the window closes.
                if (!ScrTextCollection.IsPresentById(memento.FollowedProjectId, memento.FollowedProject, false))
                {
                    throw new RestoreMementoException();
                }
            }

            selectedSortOrder = memento.sortOrder;
            sortForward = memento.sortForward;
            // This flag stops FinalizeInitialLoad from replacing the restored column choices with
            // the defaults in Settings.
            IsWindowRestored = true;
            // Older mementos store the column as showGlosses, so either flag turns the
            // translations column on.
            showTranslationsCol = memento.showGlosses || memento.showTranslations;
            showHebrewScript = memento.showHebrewScript;
            showGreekScript = memento.showGreekScript;
            showHebrewTransliteration = memento.showHebrewTransliteration;
            showGreekTransliteration = memento.showGreekTransliteration;
            showFoundCol = memento.showFoundStatuses;
            // An empty or missing version leaves lastSeenVersion null.
            lastSeenVersion = !string.IsNullOrEmpty(memento.LastSeenVersion) ? Version.Parse(memento.LastSeenVersion) : null;

            selectedMarbleTermHighlight = memento.SelectedMarbleTermHighlight;
            // The three toolbar toggles are rebuilt from the single flags value, so each button
            // reflects its own bit of the saved highlight.
            btnResearchTerms.Checked = selectedMarbleTermHighlight.HasFlag(ProjectTermHighlight.ResearchTerms);
            btnFound.Checked = selectedMarbleTermHighlight.HasFlag(ProjectTermHighlight.Found);
            btnMissing.Checked = selectedMarbleTermHighlight.HasFlag(ProjectTermHighlight.Missing);
            
            SetFootnotePane(!memento.SecondaryViewCollapsed);
            htmlScrDisplay.Zoom = memento.ScripturePaneZoom;
            htmlFootnotes.Zoom = memento.SecondaryViewZoom;
            UpdateWindowTitle();
        }

        protected override void LoadMemento(ParatextWindowMemento mem)
        {
            MarbleFormMemento memento = (MarbleFormMemento)mem;
            // This proved to not be read if we do it in the layout routine.
            SetTrackedProject(memento.FollowedProjectId, memento.FollowedProject);
            // Deferred to a later UI cycle so the splitters have their final heights before the
            // distances are applied.
            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                // Detach and reattach must stay paired around the distance change. If the reattach
                // is skipped, later user drags stop saving the setting and stop redrawing the tab.
                splitContainer.SplitterMoved -= splitContainer_SplitterMoved;
                // Converts the saved percentage back into pixels for the current height, so 50 in
                // a height of 800 gives 400. The move handler is detached first so this restore
                // does not overwrite the user's MarbleSplitterPercentage setting.
                splitContainer.SafeSetSplitterDistance((int)(splitContainer.Height * memento.SplitterPercentage / 100.0));
                splitContainer.SplitterMoved += splitContainer_SplitterMoved;
                if (!memento.SecondaryViewCollapsed)
                {
                    scrSplitContainer.SafeSetSplitterDistance(memento.SecondaryViewSize);
                }
            });
        }

        #endregion

        public override void UpdateWindowTitle()
        {
            if (IsDisposed || Reference.IsDefault || currentBible == null ||
                currentBible == noBibleSelected)
            {
                this.SetCaptionText("");
                return;
            }

            string enhancedResource =  Localizer.Str("MarbleForm_23", "Enhanced resource");
            this.SetCaptionText(string.Format("{0}: {1} ({2})", currentBible, Reference, enhancedResource));
            this.DockHandler.ToolTipText = string.Format("{0} \n{1} ({2})", currentBibleFullName, Reference, enhancedResource);
        }

        public override IEnumerable<ScrText> ProjectsToShowInProjectList => MarbleDataAccess.Default.AvailableBibles;
        public override void ChangeProject(ScrText scrText)
        {
            LoadBible(scrText);
        }

        /// <summary>
        /// Save sort order and hideMeaning options on shutdown
        /// </summary>
        public override void Save()
        {
            if (selectedSortOrder == SortOrders.Translit)
            {
                Settings.Default.MarbleSortOrder = "Translit";
            }

            if (selectedSortOrder == SortOrders.Lemma)
            {
                Settings.Default.MarbleSortOrder = "Lemma";
            }

            if (selectedSortOrder == SortOrders.Translations)
            {
                Settings.Default.MarbleSortOrder = "Translations";
            }

            if (selectedSortOrder == SortOrders.Found)
            {
                Settings.Default.MarbleSortOrder = "Found";
            }

            // This final assignment always overwrites the four branches above. Anything other than
            // Transliteration is stored as "Lemma", so Translations and Found are saved as
            // "Lemma".
            Settings.Default.MarbleSortOrder = selectedSortOrder == SortOrders.Translit ? "Translit" : "Lemma";
            Settings.Default.MarbleSortForward = sortForward;
            Settings.Default.MarbleHideIrrelevantMeanings = hideIrrelevantMeanings;

            Settings.Default.SafeSave();
        }

        protected override void FinalizeInitialLoad()
        {
            // The tracked project drop-down is filled later on the UI thread, after the rest of
            // the initial load.
            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                PopulateTrackedProjectDropDown();
                SelectTrackedProject();
            });

            // IsLoading makes MarbleForm_Activated ignore activations until this initial setup
            // finishes.
            IsLoading = true;
            if (!IsWindowRestored)
            {
                showTranslationsCol = Settings.Default.MarbleShowGlosses;
                showFoundCol = Settings.Default.MarbleShowFoundStatuses;
                ProgressUtils.InvokeOnUIThread(() => ClearData());
            }

            IsLoading = false;
            LoadText(false);
        }

        // return the ScrText of the project we are attempting to track the progress of.
        public ScrText TrackedProject => trackedProject;

        public Point GuideLocation
        {
            get
            {
                var toScreen = PointToScreen(new Point(0, 0));
                return new Point(toScreen.X + Width, toScreen.Y);
            }
        }

        #region Marble Form API
        /// <summary>
        /// Setting the Scope: VER = CurrentVerse, SEC = CurrentSection, CHAP = CurrentChapter
        /// </summary>
        public Scope SelectedScope
        {
            get { return currentScope; }
            set
            {
                switch (value)
                {
                    case Scope.CurrentVerse:
                        cbx_BottomPaneFilter.SelectedIndex = 0;
                        break;
                    case Scope.CurrentSection:
                        cbx_BottomPaneFilter.SelectedIndex = 1;
                        break;
                    case Scope.CurrentChapter:
                        cbx_BottomPaneFilter.SelectedIndex = 2;
                        break;
                }
            }
        }

        /// <summary>
        /// Getter for the scope string for exports
        /// </summary>
        public string SelectedScopeName
        {
            get
            {
                // When lastScopeIndex is set, it takes precedence over the live selection, so
                // exports name that scope.
                if (lastScopeIndex != -1)
                {
                    return cbx_BottomPaneFilter.Items[lastScopeIndex].ToString();
                }
                return cbx_BottomPaneFilter.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// Getter for the filter string in the drop-down filter box selector
        /// </summary>
        public string ActiveFilter => filterBox.Text;
        /// <summary>
        /// Setter/Getter for the dropdown filter box selector
        /// </summary>
        public string FilterText
        {
            get
            {
                return filterBox.Text;
            }
            set
            {
                filterBox.Text = value;
                UpdateFilterText();
                SetFilterTooltips();
            }
        }
        #endregion Marble Form API

        private IEnumerable<ScrText> OpenProjects
        {
            get
            {
                foreach (ScrText scrText in ScrTextCollection.ScrTexts())
                {
                    if (!scrText.IsResourceProject)
                    {
                        yield return scrText;
                    }
                }
            }
        }
        private string JavaScript
        {
            get
            {
                // Read once from the embedded "Marble.js" resource and cached in memory for the
                // window's lifetime.
                if (javaScript == null)
                {
                    // Load it, but does not save it
                    // Standard issue is to update it in the executable
                    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), "Marble.js"))
                    {
                        javaScript = new StreamReader(stream).ReadToEnd();
                    }
                }
                return javaScript;
            }
        }

        /// <summary>
        /// A change was made by the user in the selected bible or in the tracked project
        /// </summary>
        private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
        {
            // Edits to the displayed Bible always refresh. Edits to other projects refresh only
            // when they touch the tracked project's current chapter, its term renderings, or a
            // project biblical terms list that it uses.
            if (writeScope.Project == currentScrText)
            {
                UpdateDisplayOnChange();
            }
            else if (trackedProject != null)
            {
                // Don't listen for changes if the tracked project has been deleted.
                if (!ScrTextCollection.IsPresent(trackedProject))
                {
                    ClearTrackedProject();
                    return;
                }

                bool updateRequired = false;
                // The chapter overlap check is skipped when no reference is set yet.
                if (!Reference.IsDefault)
                {
                    updateRequired = trackedProject == writeScope.Project &&
                        writeScope.Overlaps(WriteScope.ProjectText(trackedProject, this.Reference.BookNum,
                            this.Reference.ChapterNum));
                }

                if (!updateRequired)
                {
                    updateRequired = trackedProject == writeScope.Project &&
                        writeScope.Overlaps(WriteScope.ProjectFile(trackedProject, "TermRenderings.xml"));
                }

                if (!updateRequired)
                {
                    BiblicalTermsInfo termsInfo = trackedProject.Settings.BiblicalTermsListInfo;
                    updateRequired = termsInfo.ListType.IsProjectList() && termsInfo.ScrText == writeScope.Project
                        && writeScope.Overlaps(WriteScope.ProjectFile(termsInfo.ScrText, "ProjectBiblicalTerms.xml"));
                }

                if (updateRequired)
                {
                    UpdateDisplayOnChange();
                }
            }
        }

        /// <summary>
        /// Scripture HTML display navigation
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void HtmlDisplay_BeforeNavigate(object s, BeforeNavigateEventArgs e)
        {
            // Every navigation inside the HTML view is cancelled. Links only drive actions in this
            // window and never load a page.
            e.Cancel = true;

            if (e.Target.StartsWith("textlink:", StringComparison.OrdinalIgnoreCase))
            {
                // A text link has the form "textlink:<escaped token>:...". At least three parts
                // are required, and the token is unescaped before it is used as the filter.
                string[] split = e.Target.Split(':');
                if (split.Length >= 3)
                {
                    SetFilteredToken(Uri.UnescapeDataString(split[1]));
                    return;
                }
            }
            else if (e.Target.StartsWith("note:", StringComparison.OrdinalIgnoreCase))
            {
                // If the footnote display is hidden, expand it and load the footnote content,
                // then scroll the note we selected into view.
                if (scrSplitContainer.Panel2Collapsed)
                {
                    ReloadFootnoteDisplay();
                    SetFootnotePane(true);
                    scrSplitContainer.Panel2Collapsed = false;
                    showFootnotesToolStripMenuItem.Checked = true;
                }

                string[] split = e.Target.Split(':');
                if (split.Length >= 2)
                {
                    // Each footnote element's id is "note:" followed by the same key as the link.
                    // The null-conditionals make a missing document or note do nothing.
                    htmlFootnotes?.DocumentHTML?.GetElementByID("note:" + split[1])?.scrollIntoView(true);
                    return;
                }
            }
            else if (e.Target.StartsWith("quickref:"))
            {
                OpenQuickReferenceWindow(e);
            }
        }

        /// <summary>
        /// Scripture HTML display interactions
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void HtmlDisplay_HtmlEvent(object s, HtmlEventArgs e)
        {
            // If the user selects a different word or puts the pointer in a different word, we will
            // either scroll a linked entry into view or clear the filter:
            if (e.Event.EventType == "selectionchange")
            {
                var selectionDetails = htmlScrDisplay.GetSelectionDetails();

                // If the selection is gone, or the anchor node is a tag, then the user must
                // have clicked into the top area and this is a WYSIWYG quirk:
                if (!selectionDetails.DoesSelectionOrInsertionPointExist() ||
                    selectionDetails.GetSelectionAnchorElement()?.tagName.ToLowerInvariant() == "html")
                {
                    return;
                }

                // If the first non-empty element is a verse, update the router display:
                foreach (var previous in selectionDetails.GetPreviousElements())
                {
                    if (TryGetVerse(previous, out int verse))
                    {
                        ChangeVerse(verse);
                        return;
                    }
                }

                // Otherwise, do not display any lexicon entries:
                ChangeVerse(0);
                // I tried checking for matching words, but quavitra does not provide a facility for
                // getting the full text of the word in an editor; the various ways we can access text
                // skip special marknames and markup, and also show at most 100 characters.
                return;
            }

            if (e.Event.EventType == "mousedown")
            {
                // If the click is inside or before a link, we will scroll that bible link into view.
                var src = e.Event.SrcElement;
                if (src == null)
                {
                    return;
                }

                // In the cases where you click on an empty element, or above the first
                // bible link in a scroll, we can still try to get a verse:
                if (TryGetVerse(src, out int verse))
                {
                    ChangeVerse(verse);
                    return;
                }

                // The click must be on a link or directly inside one. Deeper nesting is ignored.
                if (src.tagName.ToLowerInvariant() != "a" && src.parentElement?.tagName.ToLowerInvariant() != "a")
                {
                    return;
                }

                foreach (var previous in HtmlUtilities.PreviousElements(src.GetStartPointer()))
                {
                    if (TryGetVerse(previous, out verse))
                    {
                        ChangeVerse(verse);
                        return;
                    }
                }
            }
            else if (e.Event.EventType == "mouseup")
            {
                // If the text filter is active and the click was not on a scrollbar or text link
                // we clear the filter so the user can read the whole page:
                if (isTextFilterActive && !IsClickOnScrollBar(e.Event) && !IsTextLink(e.Event.SrcElement))
                {
                    ClearFilter();
                }
            }

            // This code creates a Contextmenu of word choices on a right mouseclick. 
            else if (e.Event.EventType == "contextmenu")
            {
                // If the user shifted the right mouse, then they are an expert, so give them access to 
                // viewing the document in browser.
                if (e.Event.ShiftKey)
                {
                    HtmlForm.ShowOpenInBrowserMenu(htmlScrDisplay);
                    return;
                }

                // Ignore right-click not on a bible link
                var bibleLink = e.Event.SrcElement;
                if (bibleLink == null)
                {
                    return;
                }

                if (bibleLink.tagName.ToLowerInvariant() != "a")
                {
                    bibleLink = bibleLink.parentElement;
                    if (bibleLink?.tagName.ToLowerInvariant() != "a")
                    {
                        return;
                    }
                }

                string href = bibleLink.GetAttribute("href", 0).ToString() ?? "";

                // If right-click was on something other than a bible link, return without doing anything
                string[] split = href.Split(':');
                // Bible link hrefs are expected to have exactly three colon-separated parts. The
                // middle part is the token id looked up in the current chapter.
                if (split.Length != 3)
                {
                    return;
                }

                // Find the corresponding token in our data structure
                MarbleToken token = currentChapter.FindById(split[1]);

                if (token == null)
                {
                    return;
                }

                // split the lexical links up at the "||" token, so we can see how many results there are.
                var parsedLexicalLinks = MarbleLexicalLink.ParseLexicalLinks(token.LexicalLinks).GroupBy(l => l.Lemma)
                    .ToList();

                // If there are no lemma choices to make, no need to build a menu, just return
                if (parsedLexicalLinks.Count == 0)
                {
                    return;
                }

                // Make a Menu of word choices.
                ContextMenuStrip menu = new ContextMenuStrip();
                // When there's more than one Lemma, you can choose to Lookup either one
                if (parsedLexicalLinks.Count == 1)
                {
                    AddLemmaMenuItems(menu, parsedLexicalLinks[0], token);
                }
                else
                {
                    foreach (var l in parsedLexicalLinks)
                    {
                        ToolStripMenuItem lemmaItem = new ToolStripMenuItem();
                        lemmaItem.Text = string.Format(Localizer.Str("MarbleForm_24", "Lemma: {0}"), TransliterateWord(l.Key));
                        menu.Items.Add(lemmaItem);

                        AddLemmaMenuItems(lemmaItem, l, token);
                    }
                }

                // Add an option to search the translation for the actual text rather than the lexical form
                ToolStripMenuItem tokenSearchItem = new ToolStripMenuItem();
                // This removes any brackets from the passage before performing the search.
                // We remove the outer brackets because these could be substituted characters in the manuscript text that would interfere with the match.
                // We could potentially need to improve this in the future if we find that some Greek passages often have inner brackets retained in their text.
                // But for now we have not found any such instances yet.
                string tokenText = token.PhraseText ?? token.Value;
                // Brackets are stripped only for Greek ("grc") text, because they can mark
                // substituted manuscript characters that would prevent a match.
                if (CurrentScrText.Language.Id.Equals("grc"))
                {
                    tokenText = tokenText.ReplaceAll(brackets, "");
                }
                tokenSearchItem.Text = string.Format(Localizer.Str("MarbleForm_25", "Find this text in {0} ({1})..."), currentScrText.Name, tokenText);
                tokenSearchItem.Click += (sender, args) =>
                {
                    // The search uses the token's surface text (PhraseText, or Value when that is
                    // null) rather than its lexical form.
                    StartFindCommand(null, token, true);
                };

                menu.Items.Add(tokenSearchItem);
                // Show menu

                menu.Show(Control.MousePosition);
            }
            else if (e.Event.EventType == "focusin")
            {
                lastActiveEditor = htmlScrDisplay;
            }
        }

        /// <summary>
        /// menu may be a ContextMenuStrip or a ToolStripMenuItem submenu, and AddMenuItem adds to
        /// whichever it is. If the first link's entry is missing, no items are added for that
        /// lemma.
        /// </summary>
        private void AddLemmaMenuItems(object menu, IGrouping<string, MarbleLexicalLink> lemmaGroup, MarbleToken token)
        {
            MarbleLexicalLink firstLink = lemmaGroup.First();
            Lexicon_Entry entry = MarbleDataAccess.Default.GetEntry(firstLink.DbKey);
            if (entry == null)
            {
                return;
            }

            foreach (var baseFormGroup in lemmaGroup.GroupBy(l => l.BaseForm))
            {
                var formType = baseFormGroup.Key;

                foreach (var link in baseFormGroup)
                {
                    ToolStripMenuItem senseItem;
                    // If there are multiple senses, show the sense as a separate item
                    if (entry.BaseForms.Count > formType && entry.BaseForms[formType].LEXMeanings.Count > 1)
                    {
                        senseItem = new ToolStripMenuItem();
                        senseItem.Text = string.Format(Localizer.Str("MarbleForm_26", "Find this sense in original text ({0})..."),
                            FindReplaceForm.FormatWord(link.BaseForm, link.LexMeaning, entry, UseTransliteratedForm,
                                Reference.BookNum));
                        senseItem.Click += (sender, args) =>
                        {
                            FindReplaceForm.PerformSourceWordSearch(this, currentScrText, token, entry,
                                link.BaseForm, link.LexMeaning, UseTransliteratedForm, Reference);
                        };
                        AddMenuItem(menu, senseItem);
                    }
                }

                var baseLink = baseFormGroup.First();
                var formItem = new ToolStripMenuItem();

                formItem.Text = string.Format(Localizer.Str("MarbleForm_27", "Find this lemma in original text ({0})..."), 
                    FindReplaceForm.FormatWord(baseLink.BaseForm, -1, entry, UseTransliteratedForm, Reference.BookNum));
                formItem.Click += (sender, args) =>
                {
                    FindReplaceForm.PerformSourceWordSearch(this, currentScrText, token, entry, baseLink.BaseForm, -1, UseTransliteratedForm, Reference);
                };
                AddMenuItem(menu, formItem);
            }
        }

        private void AddMenuItem(object menu, ToolStripMenuItem item)
        {
            if (menu is ContextMenuStrip)
            {
                ((ContextMenuStrip)menu).Items.Add(item);
            }
            else
            {
                ((ToolStripMenuItem)menu).DropDownItems.Add(item);
            }
        }

        private void HtmlFootnote_HtmlEvent(object s, HtmlEventArgs e)
        {
            if (e.Event.EventType == "contextmenu")
            {
                // If the user shifted the right mouse, then they are an expert, so give them access to 
                // viewing the document in browser.
                if (e.Event.ShiftKey)
                {
                    HtmlForm.ShowOpenInBrowserMenu(htmlFootnotes);
                    return;
                }
            }
            else if (e.Event.EventType == "focusin")
            {
                lastActiveEditor = htmlFootnotes;
            }
        }

        /// <summary>
        /// Footnote HTML navigation
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void HtmlFootnote_BeforeNavigate(object s, BeforeNavigateEventArgs e)
        {
            e.Cancel = true;
            if (e.Target.StartsWith("quickref:"))
            {
                OpenQuickReferenceWindow(e);
            }
        }

        /// <summary>
        /// Save settings when closing the form
        /// </summary>
        private void MarbleForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Save();
        }

        #region Menu Events

        /// <summary>
        /// Populates tracked project drop-down with projects valid to be tracked.
        /// </summary>
        private void cbxTrackProject_DropDownOpening(object sender, EventArgs e)
        {
            PopulateTrackedProjectDropDown();
        }

        /// <summary>
        /// Process menus after the drop-down selection is made for changing the tracked project.
        /// </summary>
        private void cbxTrackProject_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            string oldTrackedProjectName = trackedProject?.Name;
            // Choosing the entry that is already tracked does nothing, so the text is not reloaded
            // needlessly.
            if (oldTrackedProjectName == e.ClickedItem.Text)
            {
                return; // Track project has not changed.
            }

            if (e.ClickedItem.Text != noProjectStr)
            {
                // Each project entry carries its ScrText in Tag. The "no project" entry is
                // recognised by its text instead.
                ScrText burrito = (ScrText)e.ClickedItem.Tag;
                SetTrackedProject(burrito.Guid, burrito.Name);
            }
            else
            {
                ClearTrackedProject();
            }

            // Found and Missing highlighting need a tracked project, so the buttons are disabled
            // without one.
            btnFound.Enabled = btnMissing.Enabled = trackedProject != null;
            LoadText(false);
        }

        private void MarbleForm_Layout(object sender, LayoutEventArgs args)
        {
            // Seems we have to do this on a delay.
            ProgressUtils.InvokeLaterOnIdle(() =>
            {
                if (IsDisposed)
                {
                    return;
                }
                htmlScrDisplay?.Perform(() => ScrollToVerse());
            });
        }

        /// <summary>
        /// Change the scope based on selection from the scope drop-down menu
        /// </summary>
        private void cbx_BottomPaneFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            int currentIndex = cbx_BottomPaneFilter.SelectedIndex;

            // The indexes follow the drop-down order: 0 is verse, 1 is section, 2 is chapter.
            // SelectedScope relies on the same order.
            switch (currentIndex)
            {
                case 0:
                    if (lastScope != Scope.CurrentVerse)
                    {
                        ClearData();
                    }

                    lastScope = currentScope = Scope.CurrentVerse;
                    break;
                case 1:
                    if (lastScope != Scope.CurrentSection)
                    {
                        ClearData();
                    }

                    lastScope = currentScope = Scope.CurrentSection;
                    if (currentChapter != null)
                    {
                        // Section boundaries are recomputed for the current reference whenever
                        // section scope is chosen. Without a loaded chapter they become null.
                        currentChapter.GetSectionBoundaries(Reference, out sectionStart, out sectionEnd);
                    }
                    else
                    {
                        ClearData();
                        sectionStart = sectionEnd = null;
                    }
                    break;
                case 2:
                    if (lastScope != Scope.CurrentChapter)
                    {
                        ClearData();
                    }

                    lastScope = currentScope = Scope.CurrentChapter;
                    break;
                default:
                    ClearData();
                    lastScope = currentScope;
                    break;
            }

            SetFilterTooltips();
            QueueRedrawActiveTab(true);
        }

        private void btnClearFilter_Click(object sender, EventArgs e)
        {
            ClearFilter();
        }
        #endregion Menu Events

        #region Project Change Events
        /// <summary>
        /// Update the window if a view setting of the tracked project changes
        /// </summary>
        private void UserViewSettingManager_ViewSettingChanged(object sender, UserViewSettingChangedEventArgs e)
        {
            // Only update the highlights if the changed project is being tracked
            if (trackedProject == null  || trackedProject != e.ScrText)
            {
                return;
            }

            if (e.Type == ViewSettingType.TermRenderingHighlight)
            {
                SelectedHighlightOption = e.Value;
            }
            LoadText(false);
        }
        #endregion Project Change Events

        private void splitContainer_SplitterMoved(object sender, SplitterEventArgs e)
        {
            Settings.Default.MarbleSplitterPercentage =
                (int)Math.Round(splitContainer.SplitterDistance * 100.0 / splitContainer.Height);
            QueueRedrawActiveTab();
        }

        private void MarbleForm_SizeChanged(object sender, EventArgs e)
        {
            QueueRedrawActiveTab();
        }

        private void bottomPaneTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The image warning is checked only the first time a tab other than the first is
            // selected.
            if (!imageWarningShown && bottomPaneTabControl.SelectedIndex != 0)
            {
                ShowImageWarningIfNeeded();
            }

            ActiveTab.Focus();
            QueueRedrawActiveTab();
        }

        private void MarbleForm_Activated(object sender, EventArgs e)
        {
            // Wait until the window has been fully loaded.
            if (IsLoading)
            {
                return;
            }
            SelectTrackedProject();
            SetViewMenuOptions();
        }

        private void SetViewMenuOptions()
        {
            showTranslationsToolStripMenuItem.Checked = showTranslationsCol;
            // The Hebrew and Greek menus each have three exclusive items: script only,
            // transliteration only, or both, derived from the two flags.
            hebrewScriptToolStripMenuItem.Checked = showHebrewScript && !showHebrewTransliteration;
            hebrewTransliterationToolStripMenuItem.Checked =
                showHebrewTransliteration && !showHebrewScript;
            bothHebrewTransliterationAndScriptToolStripMenuItem.Checked =
                showHebrewScript && showHebrewTransliteration;
            greekScriptToolStripMenuItem.Checked = showGreekScript && !showGreekTransliteration;
            greekTransliterationToolStripMenuItem.Checked = showGreekTransliteration && !showGreekScript;
            bothGreekTransliterationAndScriptToolStripMenuItem.Checked = showGreekTransliteration && showGreekScript;
            showFoundStatusToolStripMenuItem.Checked = showFoundCol;
        }

        private void rbnImageWarning_LinkClicked(string target)
        {
            // We can use the existing Install Other Resources form in 'MarbleMediaOnly' mode to fetch
            // the MediaOnly part of the enhanced resource without the user having to worry about (or be
            // exposed to) the internals of installing enhanced resources:
            using (var installResourcesWindow = new InstallResourcesForm())
            {
                installResourcesWindow.MarbleMediaOnly = true;
                installResourcesWindow.ShowDialog(this);
                // The banner is hidden only if the install dialog actually produced the full
                // images.
                if (MarbleDataAccess.HaveFullImages)
                {
                    rbnImageWarning.Visible = false;
                }
            }
        }

        private void rbnUpdateRequiredData_LinkClicked(string target)
        {
            bool indexWasUpdated = false;

            if (target == "update:index")
            {
                indexWasUpdated = MarbleDataAccess.UpdateImageIndex();
            }

            if (indexWasUpdated)
            {
                // Find each Marble Window that is open.
                foreach (var window in MainForm.Current.Windows.ParatextWindows)
                {
                    if (window.Name == "MarbleForm")
                    {
                        var marbleW = window as MarbleForm;
                        marbleW.rbnUpdateRequiredData.Visible = false;
                        MarbleDataAccess.Default.RequiredDataNeedsUpdating = false;

                        // Have the new image data loaded into the window
                        marbleW.ClearData();
                        marbleW.LoadText(false);
                    }
                }
            }
        }

        private void rbnCopyrightWarning_LinkClicked(string target)
        {
            if (target == "copyright:display")
            {
                CopyrightPopup.Display(this, ScriptureText);
            }
        }

        private void rbnCopyrightWarning_MessageDismissed(object sender, EventArgs e)
        {
            copyrightBannerDismissed = true;
        }

        private void rbnReviewStatus_MessageDismissed(object sender, EventArgs e)
        {
            reviewStatusBannerDismissed = true;
        }

        private void rbnUpdateAvailable_MessageDismissed(object sender, EventArgs e)
        {
            // User doesn't want to upgrade. Store version so banner isn't shown again.
            MarbleManifest marbleManifest = MarbleManifest.GetMarbleManifest();
            ManifestEntry manifestEntry = marbleManifest.ManifestEntries.Find(ent => ent.Name == currentBible);
            // Saves the installed manifest version, so the update banner stays hidden until a
            // newer version appears. Parse throws if the current Bible has no manifest entry.
            lastSeenVersion = Version.Parse(manifestEntry.Version);
        }

        // User opted to upgrade to newer version of enhanced resource.
        private void rbnUpdateAvailable_LinkClicked(string target)
        {
            using (var form = new InstallResourcesForm())
            {
                bool didUpdate = form.DownloadUpdatedEnhancedResource(currentBible);
                if (didUpdate)
                {
                    rbnUpdateAvailable.Visible = false;
                    // Records the version that has just been installed, so the banner is not shown
                    // again after the update.
                    rbnUpdateAvailable_MessageDismissed(null, null); // Otherwise we'll show the message again after the update.
                }
            }
        }
    }
}

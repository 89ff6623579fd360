/*
 * Hosts a collection of Scripture texts in one window: a TextCollectionControl does the display,
 * and this form connects it to the menus, the window title, saved window state and project-change
 * notifications. At startup, annotation sources for each text are created on demand and cached,
 * with highlighting driven by two menu check states. Reference changes flow both ways: a new
 * reference set from outside reloads the control, and a reference change inside the control is
 * passed to the base class without a second reload. CreateMementoInternal and SetState save and
 * restore layout, zoom, items and any projects or resources that could not be found, and missing
 * ones are offered through a warning ribbon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ProjectComments;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.TextCollection;
using Paratext.Base.Plugins;
using Paratext.Data.Plugins;
using Paratext.Base.Themes;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.EditMenu;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.Interlinear;
using Paratext.Properties;
using Paratext.InternalShared.ProjectComments;
using Paratext.TextWindow;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using Paratext.PluginInterfaces;
using SIL.Scripture;

#nullable enable
namespace Paratext
{
    public partial class TextCollectionForm : ParatextWindowWithMenus, ParatextPrintableWindow, IHandleListSelection, IZoomable
    {
        /// <summary>
        /// One annotation source per settings text, filled lazily by GetAnnotationSources; texts
        /// that share a SettingsScrText share one source, and Dispose disposes every source held
        /// here.
        /// </summary>
        private Dictionary<ScrText, BiblicalTermAnnotationSource> biblicalTermAnnotationSourceDictionary =
            new Dictionary<ScrText, BiblicalTermAnnotationSource>();
        /// <summary>
        /// The source most recently handed out by GetAnnotationSources; the two highlight click
        /// handlers push the new flags to this one, while every source receives the current flags
        /// again each time GetAnnotationSources is called for it.
        /// </summary>
        private BiblicalTermAnnotationSource biblicalTermAnnotationSource;
        /// <summary>
        /// Referenced projects and resources that SetState could not find; they are saved back into
        /// the memento and listed in the warning ribbon.
        /// </summary>
        private List<ReferencedProject> missingProjects = new List<ReferencedProject>();
        private List<ReferencedProject> missingResources = new List<ReferencedProject>();

        public TextCollectionForm()
            : base(true)
        {
            // Localization runs after InitializeComponent because it needs the controls created
            // there.
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);

            // We do not set InfoStrip for TextCollection -- there is no just one reference to show
            uiTextCollectionControl.AddContextMenuItem(new ViewBiblicalTerms());
            uiTextCollectionControl.AddContextMenuItem(new GuessTranslationsForSelection());
            // The pane close button uses the same handler as the Two panes menu item, so closing
            // the pane toggles SingleShown and keeps the check mark in sync.
            uiTextCollectionControl.AddCloseButton(twoPanesToolStripMenuItem_Click);

            // The Windows Forms designer builds this form too; at design time no Scripture source,
            // annotation sources or lock listener are set up.
            if (LicenseManager.UsageMode != LicenseUsageMode.Designtime)
            {
                uiTextCollectionControl.Setup(ScriptureViewSource.Instance);
                uiTextCollectionControl.GetAnnotationSources = delegate (ScrText scr)
                {
                    // Caching is keyed by the settings text rather than by scr itself, so several
                    // texts that resolve to the same settings text reuse one source.
                    ScrText settingsScrText = scr.SettingsScrText;
                    if (!biblicalTermAnnotationSourceDictionary.TryGetValue(settingsScrText,
                                                             out biblicalTermAnnotationSource))
                    {
                        biblicalTermAnnotationSource = new BiblicalTermAnnotationSource(settingsScrText);
                        biblicalTermAnnotationSourceDictionary[settingsScrText] = biblicalTermAnnotationSource;
                    }

                    // The flags are reapplied on every call, including cache hits, so a source
                    // picks up any menu change made since it was last used.
                    biblicalTermAnnotationSource.Highlight = HightLightOption;
                    return new List<AnnotationSource> { biblicalTermAnnotationSource, ConsultantNotesAnnotationSource.Instance };
                };
                // The control may already be in single-pane mode here, so the menu check is read
                // back from it rather than assumed.
                twoPanesToolStripMenuItem.Checked = uiTextCollectionControl.SingleShown;
                this.UpdateWindowTitle();
                WriteLockManager.Default.AddFormChangeListener(this, ChangeListener);
            }
        }

        /// <summary>
        /// Builds the highlight flags from None by passing each menu item's check state to SetFlag;
        /// with only the biblical-terms item checked the result is Term alone.
        /// </summary>
        private ProjectTermHighlight HightLightOption
        {
            get
            {
                var flags = ProjectTermHighlight.None;
                flags = flags.SetFlag(ProjectTermHighlight.Term, highlightBiblicalTermsToolStripMenuItem.Checked);
                flags = flags.SetFlag(ProjectTermHighlight.GuessedRendering, highlightGuessedRenderingsToolStripMenuItem.Checked);
                return flags;
            }
        }

        /// <summary>
        /// Called on write-lock changes; the work is queued to the UI thread because the control
        /// may only be touched there.
        /// </summary>
        private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
        {
            ProgressUtils.InvokeLaterOnUIThread((ThreadStart)delegate
            {
                // The notification can arrive after the form is closed, and touching the disposed
                // control would throw.
                if (IsDisposed)
                {
                    return;
                }
                // The && means RemoveDeletedTexts runs only for scopes that cover an entire
                // project; the |= on the next line does not short-circuit, so the overlap test
                // still runs when deleted texts were removed.
                var shouldReload = writeScope.ContainsEntireProject() && uiTextCollectionControl.RemoveDeletedTexts();
                shouldReload |= ScrTexts.Any(scrText => writeScope.Overlaps(WriteScope.ProjectText(scrText)));
                if (shouldReload)
                {
                    uiTextCollectionControl.Reload();
                }
            });
        }

        public override WindowCategory WindowCategory => WindowCategory.Book;

        public override VerseRef Reference
        {
            set
            {
                // Before the initial load the control is not reloaded here; FinalizeInitialLoad
                // pushes the reference later. Equal references are skipped to avoid a needless
                // reload.
                if (InitialLoadFinished && !uiTextCollectionControl.Reference.Equals(value))
                {
                    uiTextCollectionControl.Reference = value;
                    uiTextCollectionControl.Reload();
                }

                // The base reference is updated in every case so the window keeps the value even
                // when the control was not touched.
                base.Reference = value;
            }
        }

        private ScrText SelectedScrText
        {
            get
            {
                // Returns null for an empty collection; callers use this to disable Find and to
                // skip note commands.
                if (uiTextCollectionControl.Items.Count == 0)
                {
                    return null;
                }

                // If the user made no selection, prefer the primary text in the collection.
                int itemIndex = uiTextCollectionControl.CurItem;
                // CurItem is -1 when no pane has the focus item; for example with three texts and
                // no selection, the first text is returned.
                if (itemIndex == -1)
                {
                    itemIndex = 0;
                }
                return uiTextCollectionControl.Items[itemIndex].ScrText;
            }
        }

        /// <summary>
        /// The window is not bound to a single project, so it reports no Scripture text of its own.
        /// </summary>
        public override ScrText ScriptureText => null;

        protected override IEnumerable<ScrText> ReferencedTexts
        {
            get { return uiTextCollectionControl.Items.Select(i => i.ScrText); }
        }

        public override IParatextChildState CurrentState => new TextCollectionWindowState(this);

        public override void ChangeProject(ScrText scrText)
        {
            // The scrText argument is ignored; changing project here opens the control's
            // text-selection step instead.
            SelectTexts();
        }

        public override void Save()
        {
        }

        public override bool PrepareToClose()
        {
            return true;
        }

        protected override ParatextWindowMemento CreateMementoInternal()
        {
            var memento = new TextCollectionFormMemento();

            // Until the control has finished setup its values are not meaningful, so an empty
            // memento is returned without location or items.
            if (!uiTextCollectionControl.SetupComplete)
            {
                return memento;
            }

            memento.SaveLocation(this);
            memento.ScrollingGroup = this.ScrollingGroup;
            memento.ViewName = uiTextCollectionControl.ViewName;
            memento.Reference = Reference;
            memento.CurItem = uiTextCollectionControl.CurItem;
            // Single-pane mode is stored only with a valid current item, since a single pane needs
            // a text to show; SetState applies the same rule on restore.
            memento.SingleShown = uiTextCollectionControl.SingleShown && memento.CurItem >= 0;
            memento.MultiShown = uiTextCollectionControl.MultiShown;
            memento.HighlightTermRenderings = highlightBiblicalTermsToolStripMenuItem.Checked;
            memento.SplitterProportion = uiTextCollectionControl.SplitterProportion;
            memento.Zoom = uiTextCollectionControl.Zoom;
            memento.MissingProjects = missingProjects;
            memento.MissingResources = missingResources;
            // The single-pane zoom and footnote values are written only when single-pane mode is
            // saved.
            if (memento.SingleShown)
            {
                memento.SingleZoom = uiTextCollectionControl.SingleZoom;
                memento.SingleFootnoteZoom = uiTextCollectionControl.SingleFootnoteZoom;
                memento.SingleFootnoteProportion = uiTextCollectionControl.SingleFootnoteProportion;
                memento.SingleFootnoteShown = uiTextCollectionControl.SingleFootnoteShown;
            }
            foreach (TextCollectionItem item in uiTextCollectionControl.Items)
            {
                var itemMemento = new TextCollectionItemMemento { ScrTextName = item.ScrText.Name, ScrTextId = item.ScrText.Guid };
                memento.Items.Add(itemMemento);
                // Each text's zoom is stored per project under the key "TextForm", the same key
                // SetState passes to GetZoom, so a text opened elsewhere can share that zoom.
                DefaultZoomMemento.SaveZoom(item.ScrText, "TextForm", item.Zoom);
            }

            return memento;
        }

        protected override void SetState(ParatextWindowMemento memento)
        {
            // The cast assumes the memento was produced by CreateMementoInternal of this form.
            TextCollectionFormMemento textCollectionMemento = (TextCollectionFormMemento)memento;
            memento.RestoreLocation(this);
            uiTextCollectionControl.ViewName = textCollectionMemento.ViewName;
            uiTextCollectionControl.SingleShown = textCollectionMemento.SingleShown && textCollectionMemento.CurItem >= 0;
            uiTextCollectionControl.MultiShown = textCollectionMemento.MultiShown;
            highlightBiblicalTermsToolStripMenuItem.Checked = textCollectionMemento.HighlightTermRenderings;
            uiTextCollectionControl.SplitterProportion = textCollectionMemento.SplitterProportion;
            uiTextCollectionControl.Zoom = textCollectionMemento.Zoom;
            uiTextCollectionControl.SingleZoom = textCollectionMemento.SingleZoom;
            uiTextCollectionControl.SingleFootnoteZoom = textCollectionMemento.SingleFootnoteZoom;
            uiTextCollectionControl.SingleFootnoteProportion = textCollectionMemento.SingleFootnoteProportion;
            uiTextCollectionControl.SingleFootnoteShown = textCollectionMemento.SingleFootnoteShown;

            List<TextCollectionItem> itemList = new List<TextCollectionItem>();
            // These fields now refer to the memento's own lists, so the RemoveAll and Add calls
            // below change the memento's lists as well.
            missingProjects = textCollectionMemento.MissingProjects;
            missingResources = textCollectionMemento.MissingResources;

            List<ReferencedProject> missingProjs = missingProjects.Concat(missingResources).ToList();
            // Picks the installed projects whose Guid matches an entry that was missing last time,
            // so texts installed since then rejoin the collection.
            List<ScrText> validProjects = ScrTextCollection.ScrTexts(IncludeProjects.TranslationsCommentariesAndResources).Where(
                x => missingProjs.Exists(m => m.ProjectId == x.Guid)).ToList();

            foreach (ScrText validProject in validProjects)
            {
                textCollectionMemento.Items.Add(new TextCollectionItemMemento { ScrTextName = validProject.Name, ScrTextId = validProject.Guid });

                // Clear the missing projects and resources if the user decides to add the project after
                // the collection has already been opened.
                memento.AllReferencedProjects.Add(new ReferencedProject(validProject));
                missingProjects.RemoveAll(x => x.ProjectId == validProject.Guid);
                missingResources.RemoveAll(x => x.ProjectId == validProject.Guid);
            }

            // Items are resolved by id and name; an item that cannot be found is recorded as
            // missing only when the memento lists it among its referenced projects, and is dropped
            // otherwise.
            foreach (TextCollectionItemMemento itemMemento in textCollectionMemento.Items)
            {
                ScrText scrText = ScrTextCollection.FindById(itemMemento.ScrTextId, itemMemento.ScrTextName, false, false, true);
                if (scrText == null)
                {
                    if (memento.AllReferencedProjects.Any(x => x.ProjectName == itemMemento.ScrTextName))
                    {
                        var project = memento.AllReferencedProjects.First(x => x.ProjectName == itemMemento.ScrTextName);
                        // The resource flag decides which list it joins, and that choice decides
                        // whether the ribbon offers install or send/receive for it.
                        if (project.IsResource)
                        {
                            missingResources.Add(project);
                        }
                        else
                        {
                            missingProjects.Add(project);
                        }
                    }

                    continue;
                }
                var item = new TextCollectionItem(scrText, DefaultZoomMemento.GetZoom(scrText, "TextForm"));
                itemList.Add(item);
            }

            if (missingProjects.Any() || missingResources.Any())
            {
                var name = memento?.LocalizedName ?? "Unknown";
                var messageRibbon = new MissingProjectRibbonMessage(
                    memento,
                    name,
                    null,
                    missingResources,
                    missingProjects,
                    RibbonMessageType.Warning,
                    false,
                    true,
                    false);

                // These handlers read the fields when clicked, so they act on whatever lists the
                // form holds at that moment.
                messageRibbon.SendReceiveClicked += delegate
                                                     {
                                                         MainForm.Current.Windows.DoSendReceive(missingProjects, true);
                                                     };

                messageRibbon.InstallResourcesClicked += delegate
                {
                    MainForm.Current.Windows.DoInstallResources(missingResources, true);
                };

                // Dismissing replaces both lists with empty ones, so the next saved memento
                // records nothing as missing.
                messageRibbon.MessageDismissedClicked += delegate
                                                          {
                                                              ResetMissingProjectsAndResources();
                                                          };

                // Row 0 of the table is auto-sized and empty by default; the ribbon goes there,
                // above the control in the 100% row.
                tableLayoutPanel1.Controls.Add(messageRibbon, 0, 0);
            }

            uiTextCollectionControl.Items = itemList;
            // CurItem is assigned after Items so the saved index applies to the restored list.
            uiTextCollectionControl.CurItem = textCollectionMemento.CurItem;
            SetDragDropState();
            twoPanesToolStripMenuItem.Checked = uiTextCollectionControl.SingleShown;
        }

        protected override void LoadMemento(ParatextWindowMemento memento)
        {
        }

        protected override void FinalizeInitialLoad()
        {
            // Completes the deferred load: the Reference setter skips the control until
            // InitialLoadFinished, so the reference is pushed and loaded here once.
            uiTextCollectionControl.Reference = Reference;
            uiTextCollectionControl.Reload();
        }

        public override void UpdateWindowTitle()
        {
            string title;
            string tooltip = "";
            TextCollectionItem item = null;
            // In single-pane mode the title starts with the current text; otherwise with the first
            // text. With texts A, B, C and single pane on B, three texts give "B, ... C:
            // reference".
            if (uiTextCollectionControl.CurItem != -1 && uiTextCollectionControl.SingleShown)
            {
                item = uiTextCollectionControl.Items[uiTextCollectionControl.CurItem];
            }
            else if (uiTextCollectionControl.Items.Count >= 1)
            {
                item = uiTextCollectionControl.Items[0];
            }

            if (item != null)
            {
                VerseRef vRef = Reference;
                // The reference is converted to the chosen text's versification so chapter and
                // verse match that text's numbering.
                vRef.ChangeVersificationWithRanges(item.ScrText.GetJoinedText(vRef.BookNum).Settings.Versification);
                if (uiTextCollectionControl.Items.Count == 1)
                {
                    title = item.ScrText.GetJoinedText(vRef.BookNum).Name + ": " + VerseRefX.ToLocalizedString(vRef);
                }
                else if (uiTextCollectionControl.Items.Count == 2)
                {
                    title = item.ScrText.GetJoinedText(vRef.BookNum).Name + ", " +
                        uiTextCollectionControl.Items[uiTextCollectionControl.Items.Count - 1].ScrText.GetJoinedText(vRef.BookNum).Name + ": " +
                        VerseRefX.ToLocalizedString(vRef);
                }
                else
                {
                    title = item.ScrText.GetJoinedText(vRef.BookNum).Name + ", ... " +
                        uiTextCollectionControl.Items[uiTextCollectionControl.Items.Count - 1].ScrText.GetJoinedText(vRef.BookNum).Name + ": " +
                        VerseRefX.ToLocalizedString(vRef);
                }

                foreach (TextCollectionItem item_loopVariable in uiTextCollectionControl.Items)
                {
                    // The tooltip lists every text on its own line, regardless of which text
                    // starts the title.
                    tooltip += "\n" + item_loopVariable.ScrText.GetJoinedText(vRef.BookNum);
                }
            }
            else
            {
                // With no texts, the title is just the reference, still followed by the localized
                // suffix below.
                title = VerseRefX.ToLocalizedString(Reference);
            }

            string str = Localizer.Str("TextCollectionForm_1", "Text Collection");
            title += " (" + str + ")";
            this.SetCaptionText(title);
            // The tooltip shows the window's own reference, not the converted one used in the
            // title.
            DockHandler.ToolTipText = str + " (" + VerseRefX.ToLocalizedString(Reference) + ")" + tooltip;
        }

        private void SetDragDropState()
        {
            // Called after each change of texts or view so the control follows the current
            // drag-and-drop setting.
            uiTextCollectionControl.SetDragDropState(Settings.Default.EnableDragAndDrop);
        }

        [Browsable(false)]
        [ReadOnly(true)]
        public ScriptureSelection Selection
        {
            private get => uiTextCollectionControl.Selection;
            set
            {
                // Uses base.Reference so the override above, which would reload the control, is
                // bypassed; the control then receives the selection directly.
                base.Reference = value.VerseRef;
                uiTextCollectionControl.Selection = value;
            }
        }

        public double Zoom
        {
            // Zoom is read from and written to whichever pane has focus, not all panes.
            get => uiTextCollectionControl.FocusedPaneZoom;
            set => uiTextCollectionControl.FocusedPaneZoom = value;
        }

        public void SelectTexts()
        {
            uiTextCollectionControl.SelectTexts();
        }

        public List<ScrText> SetTexts(IList<ScrText> scrTexts)
        {
            var scrTextList = new List<ScrText>();
            var invalidTexts = new List<ScrText>();

            foreach (ScrText text in scrTexts)
            {
                // The null test comes first so the property reads never run on null; marble
                // resources, dictionaries, XML resources, study Bible additions and note-type
                // projects are rejected.
                if (text != null && !text.IsMarbleResource
                                 && !text.IsDictionary
                                 && !text.IsXmlResource
                                 && !text.Settings.IsStudyBibleAdditions
                                 && !text.Settings.TranslationInfo.Type.IsNoteType())
                {
                    scrTextList.Add(text);
                }
                else
                {
                    // Rejected entries, including any nulls, are returned to the caller, which can
                    // report them.
                    invalidTexts.Add(text);
                }
            }

            uiTextCollectionControl.SelectTexts(scrTextList);
            SetDragDropState();
            return invalidTexts;
        }

        private void twoPanesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Toggles between one and two panes, reloads to rebuild the layout, then syncs the
            // check mark, focus and title in that order.
            uiTextCollectionControl.SingleShown = !uiTextCollectionControl.SingleShown;
            uiTextCollectionControl.Reload();
            twoPanesToolStripMenuItem.Checked = uiTextCollectionControl.SingleShown;
            uiTextCollectionControl.FocusBestPane();
            this.UpdateWindowTitle();
        }

        private void uiTextCollectionControl_CurItemChanged(object sender, EventArgs e)
        {
            twoPanesToolStripMenuItem.Checked = uiTextCollectionControl.SingleShown;
            this.UpdateWindowTitle();
        }

        private void uiTextCollectionControl_ReferenceChanged(object sender, EventArgs e)
        {
            this.UpdateWindowTitle();
            // base.Reference is used so the override does not reload the control that raised this
            // change.
            base.Reference = uiTextCollectionControl.Reference;
        }

        public void Print()
        {
            // The same reference is passed as start and end, so the print form begins at the
            // current reference.
            using (var printForm = new TextRangePrint.TextRangePrintForm(uiTextCollectionControl.Items, Reference, Reference))
            {
                printForm.ShowDialog();
            }
        }

        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Runs on opening the Edit menu, so Find is enabled just when the collection has at
            // least one text.
            findToolStripMenuItem.Enabled = SelectedScrText != null;
        }

        private void findToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var scrText = uiTextCollectionControl.SelectedScrText;
            if (scrText == null)
            {
                return;
            }
            // Pending changes are saved before searching; if that fails the search is not started.
            if (!scrText.PersistChanges())
            {
                return;
            }
            using (var findReplaceForm = FindReplaceForm.CreateStandardFindReplaceForm(
                 (int)FindType.Normal, scrText, Reference, uiTextCollectionControl.SelectedText, this))
            {
                findReplaceForm.ShowDialog();
            }
        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            uiTextCollectionControl.CopySelectedTextToClipboard();
        }

        public List<ScrText> ScrTexts => uiTextCollectionControl.Items.Select(item => item.ScrText).ToList();

        public bool Equivalent(IList<ScrText> scrTexts)
        {
            // The comparison is order-sensitive: [A, B] and [B, A] are not equivalent.
            return ScrTexts.SequenceEqual(scrTexts);
        }

        private void previewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetView("Preview");
        }

        /// <summary>
        /// The view names set here must match the strings UpdateMenuStatus compares against to
        /// check the right item.
        /// </summary>
        private void SetView(string viewName)
        {
            uiTextCollectionControl.ViewName = viewName;
            SetDragDropState();
        }

        private void unformattedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetView("Unformatted");
        }

        private void standardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SetView("Standard");
        }

        private void showFootnotesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Footnotes are toggled only for the single pane; UpdateMenuStatus enables this item
            // only in single-pane mode.
            uiTextCollectionControl.SingleFootnoteShown = !uiTextCollectionControl.SingleFootnoteShown;
            uiTextCollectionControl.Reload(true);
        }

        private void highlightBiblicalTermsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Null until GetAnnotationSources has run at least once.
            if (biblicalTermAnnotationSource != null)
            {
                biblicalTermAnnotationSource.Highlight = HightLightOption;
            }
        }

        private void highlightGuessedRenderingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (biblicalTermAnnotationSource != null)
            {
                biblicalTermAnnotationSource.Highlight = HightLightOption;
            }
        }

        private void insertNoteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Notes go into the last used consultant project, anchored on the selected text and
            // selection; the command does nothing if any of the three is unavailable.
            ScrText scrText = CommentEditorForm.LastUsedConsultantProject();
            if (SelectedScrText == null || MainForm.Current == null || scrText == null)
            {
                return;
            }

            CommentUtilsUI.InsertComment(
                scrText,
                SelectedScrText,
                Selection,
                NoteStatus.Todo);
        }

        private void modifyTextCollectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            uiTextCollectionControl.SelectTexts();
        }

        private void ResetMissingProjectsAndResources()
        {
            // Fresh lists are assigned rather than clearing, so lists already handed to the ribbon
            // or memento keep their entries.
            missingProjects = new List<ReferencedProject>();
            missingResources = new List<ReferencedProject>();
        }

        public override void UpdateMenuStatus()
        {
            base.UpdateMenuStatus();
            ScrText selectedScrText = SelectedScrText;
            insertNoteToolStripMenuItem.Enabled = CommentEditorForm.LastUsedConsultantProject() != null;
            copyToolStripMenuItem.Enabled = uiTextCollectionControl.HasRangeSelection;
            // The notes submenu is cleared on every refresh and rebuilt further down only when a
            // text is selected.
            showConsultantNotesToolStripMenuItem.DropDownItems.Clear();

            SavedScrTextLists textCollections = ScrTextListSelectionForm.GetSavedScrTextLists();

            if (textCollections.Count > 0)
            {
                textCollectionsToolStripMenuItem.Visible = true;
                textCollectionsToolStripMenuItem.DropDownItems.Clear();
                int i = 0;

                foreach (SavedScrTextList textCollection in textCollections)
                {
                    // Each menu item's click handler uses the list captured for it.
                    var listCopy = textCollection;
                    ToolStripMenuItem textCollectionItem = new ToolStripMenuItem(textCollection.Name, null, (s, ev) =>
                            {
                                List<ScrText> scrTexts = new List<ScrText>();
                                foreach (string projectName in listCopy.ScrTextNames)
                                {
                                    // Names of projects that are not present are skipped, so
                                    // selecting a saved collection may load fewer texts than it
                                    // lists.
                                    if (ScrTextCollection.IsPresent(projectName, false))
                                    {
                                        scrTexts.Add(ScrTextCollection.Get(projectName, false, false));
                                    }
                                }

                                uiTextCollectionControl.SelectTexts(scrTexts);
                            })
                            { Name = $"textCollectionNbr{i++}" };

                    textCollectionsToolStripMenuItem.DropDownItems.Add(textCollectionItem);
                }
            }
            else
            {
                textCollectionsToolStripMenuItem.Visible = false;
            }

            SetDragDropState();
            // With no selected text the method returns here, so the footnote and view check states
            // keep their previous values.
            if (selectedScrText == null)
            {
                showConsultantNotesToolStripMenuItem.Enabled = false;
                return;
            }
            showConsultantNotesToolStripMenuItem.DropDownItems.AddRange(TextForm.GetNoteProjectMenuItems(selectedScrText));
            // Enabled only when there are note projects, a non-default reference, and no module
            // associated with the current book.
            showConsultantNotesToolStripMenuItem.Enabled = showConsultantNotesToolStripMenuItem.DropDownItems.Count > 0 &&
                !Reference.IsDefault && selectedScrText.Settings.BibleModuleAssociations.GetAssociatedModule(Reference.BookNum) == null;
            showFootnotesToolStripMenuItem.Enabled = uiTextCollectionControl.SingleShown;
            showFootnotesToolStripMenuItem.Checked = uiTextCollectionControl.SingleShown && uiTextCollectionControl.SingleFootnoteShown;
            previewToolStripMenuItem.CheckState = uiTextCollectionControl.ViewName == "Preview" ? CheckState.Checked : CheckState.Unchecked;
            unformattedToolStripMenuItem.CheckState = uiTextCollectionControl.ViewName == "Unformatted" ? CheckState.Checked : CheckState.Unchecked;
            standardToolStripMenuItem.CheckState = uiTextCollectionControl.ViewName == "Standard" ? CheckState.Checked : CheckState.Unchecked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes every cached annotation source, not only the one held in the field.
                foreach (BiblicalTermAnnotationSource source in biblicalTermAnnotationSourceDictionary.Values)
                {
                    source?.Dispose();
                }

                components?.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// State snapshot for the window; the project list is taken once at construction and does
        /// not follow later changes to the collection.
        /// </summary>
        private sealed class TextCollectionWindowState : ParatextWindowState, ITextCollectionChildState
        {
            public TextCollectionWindowState(TextCollectionForm window)
                : base(window)
            {
                AllProjects = window.ReferencedTexts.Select(s => s.Convert()).ToList();
            }

            public IReadOnlyList<IProject> AllProjects { get; }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Adaptor;
using HelpSystem;
using NetLoc;
using quavitra;
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Base.MegaMenu;
using Paratext.Base.ParatextWindows;
using Paratext.Base.ScriptureEditor;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.Interlinear;
using Paratext.Data.Languages;
using Paratext.Data.Linguistics;
using Paratext.Data.ProblemReporter;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Users;
using Paratext.EditMenu;
using Paratext.FormattedEditor;
using Paratext.InternalShared;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.LexicalContracts;
using Paratext.Linguistics;
using Paratext.ProjectMenu;
using Paratext.Properties;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.Extensions;
using SIL.IO;
using SIL.Scripture;
using IParatextWindow = Paratext.SubsystemInterfaces.IParatextWindow;

namespace Paratext.Interlinear
{
    /// <summary>
    /// Main interlinear form, displays the interlinear, checklist, etc.
    /// </summary>
    public class InterlinearForm : ParatextWindowWithMenus, ParatextPrintableWindow, IZoomable, IInterlinearWindow
    {
        /// <summary>
        /// Read on the UI thread and cleared by LoadInterlinearizer on a background thread, hence
        /// volatile; while true, DisplayVerse starts the background load instead of rendering, and
        /// Setup sets it back to true so the next display reloads everything.
        /// </summary>
        private volatile bool displaySetupNeeded = true;
        /// <summary>
        /// Open windows keyed by project Guid and model id joined with "|", so Display activates an
        /// existing window for the same pair instead of opening a second one; entries are removed
        /// in FormClosed, and Display also replaces a disposed entry.
        /// </summary>
        private static readonly Dictionary<string, InterlinearForm> openInterlinearForms = new Dictionary<string, InterlinearForm>();

        /// <summary>
        /// Shared view source used to look up output-pane views by name and to list the views
        /// offered in the output pane menu.
        /// </summary>
        private static readonly ScriptureViewSource viewSource = ScriptureViewSource.Instance;
        private InterlinearSetup setup;
        private ScrText prjText;
        private ScrText mdlText;
        private ScrText exportText;
        private VerseDataStorage verseDataStorage;
        private LexiconV2 prjLexicon;
        private LexicalAnalyser prjLexicalAnalyser;
        private LexemeGlossGuesser lexemeGlossGuesser;
        private string glossLanguage;
        /// <summary>
        /// The same list instance is handed to the verse creator and to every
        /// InterlinearController, so both work from one list; LoadInterlinearizer replaces it with
        /// a new empty list on each load.
        /// </summary>
        private List<Lexeme> forcedPhrases = null;
        private InterlinearVerse interlinVerse;
        private InterlinearVerseCreator interlinearVerseCreator;
        private InterlinearController interlinearController;
        private PopupMenuXmlGenerator popupMenuXmlGenerator;
        private string mainCss;
        private string mainXslt;
        private string popupCss;
        private string popupXslt;
        /// <summary>
        /// Verse data of the displayed verse, fetched in DisplayVerse, changed through the
        /// controller, and written back for Reference in SaveVerseDataAndRefresh.
        /// </summary>
        private VerseData verseData;
        private PopupMenuControl popupMenuControl;
        /// <summary>
        /// Number of edits since the last save; AutoSave saves once it exceeds 10 and Save resets
        /// it to 0.
        /// </summary>
        private int autoSaveCount = 0;
        /// <summary>
        /// Set by SetupDisplay and cleared at the end of LoadInterlinearizer, so repeated
        /// DisplayVerse calls during loading do not start a second background load.
        /// </summary>
        private volatile bool displaySetupInProgress;
        private const string openProjectProperties = "properties:open";
        /// <summary>
        /// Handle of the running background load, cancelled when the form starts closing and set to
        /// null once LoadInterlinearizer finishes.
        /// </summary>
        private BackgroundExecution displaySetupBackgroundExecution;
        /// <summary>
        /// Last verse rendered on the UI thread; DisplayVerse scrolls the display to the top only
        /// when the new verse differs from it.
        /// </summary>
        private VerseRef currentlyDisplayedVerse;
        private ScriptureView exportPaneView;
        private CssDisplaySettings cssDisplaySettings;
        /// <summary>
        /// Format string taken from the designer text before UpdateMenuStatus overwrites the item's
        /// Text, so the output project name can be filled into "{0}" again on every menu update.
        /// </summary>
        private string openOutputProjectLabel;

        /// <summary>
        /// Creates a new InterlinearForm; one per interlinear.
        /// </summary>
        public InterlinearForm()
            : base(true)
        {
            // Controls must exist before localization, image flipping and event wiring below.
            InitializeComponent();

            DialogRestorer.Register(this);

            ParatextLocalizer.Ctrl(this);

            // In a right-to-left interface the next-unapproved arrow is mirrored so it points in
            // the reading direction.
            if (Localizer.RightToLeft)
                uiNextUnapproved.Image.RotateFlip(RotateFlipType.RotateNoneFlipX);

            // Link clicks inside the rendered interlinear arrive at HtmlEditor_BeforeNavigate,
            // which decodes the link target into an action; shift-right-click events arrive at
            // HtmlEditor_OnHtmlEvent.
            uiXmlDisplayControl.HtmlEditor.BeforeNavigate += HtmlEditor_BeforeNavigate;
            uiXmlDisplayControl.HtmlEditor.HtmlEvent += HtmlEditor_OnHtmlEvent;

            // ChangeListener runs on every write lock change and decides whether to re-setup,
            // redisplay or close.
            WriteLockManager.Default.AddFormChangeListener(this, ChangeListener);

            // The stored settings may be null, in which case default CSS display settings are
            // used.
            cssDisplaySettings = Settings.Default.InterlinearForm_CssDisplaySettings ?? new CssDisplaySettings();

            uiExportScriptureEditorControl.AutoSaveChanges = Settings.Default.TextForm_AutoSaveChanges;
            // Keeps the output pane's autosave in step with the global setting; unsubscribed in
            // FormClosed.
            Settings.Default.SettingChanging += Default_SettingChanging;

            showWordParsesToolStripMenuItem.Checked = Settings.Default.InterlinearForm_ShowWordParses;
            showExportTextPaneToolStripMenuItem.Checked = Settings.Default.InterlinearForm_ShowExportPane;

            // Initial output pane view comes from user settings; SetState may replace it with the
            // view saved in the memento.
            exportPaneView = viewSource.GetViewByName(Settings.Default.InterlinearForm_ExportPaneName);

            openOutputProjectLabel = openOutputProject.Text;
        }

        #region SubsystemInterface members

        protected override string BaseProjectName => prjText.Name;

        protected override ScrText BaseProject => prjText;

        /// <summary>
        /// Gets project and model setup information from the user, using an interactive dialog.
        /// </summary>
        /// <param name="owningForm">The owning form (TextForm).</param>
        /// <param name="scrText">ScrText of project; optional.</param>
        /// <param name="activeBookNum">Active book number; helps to preselect project; optional.</param>
        /// <returns>Setup object is OK button clicked, or null if cancelled.</returns>
        public static InterlinearSetup Setup(Form owningForm, ScrText scrText, int activeBookNum)
        {
            // The dialog is disposed after use, and its Setup is returned only when the user
            // confirmed with OK.
            using (InterlinearSetupForm setupForm = new InterlinearSetupForm(scrText, activeBookNum))
            {
                if (setupForm.ShowDialog(owningForm) != DialogResult.OK)
                    return null;
                return setupForm.Setup;
            }
        }

        /// <summary>
        /// Displays the interlinear.
        /// </summary>
        /// <param name="prjText">Project text object.</param>
        /// <param name="setup">Interlinear setup.</param>
        /// <param name="startRef">Initial reference to display.</param>
        /// <param name="scrollGroup">Scrolling group to put this form into; optional.</param>
        public static void Display(ScrText prjText, InterlinearSetup setup, VerseRef startRef, Enum<ScrollGroup> scrollGroup)
        {
            InterlinearForm form;
            // A project/model pair identifies a window, so the same project opened against two
            // different models gets two windows.
            string key = prjText.Guid + "|" + setup.MdlScrTextId;
            openInterlinearForms.TryGetValue(key, out form);
            // Disposed forms stay in the dictionary until FormClosed removes them, so a disposed
            // entry is treated like a missing one.
            if (form == null || form.IsDisposed)
            {
                form = new InterlinearForm();
                // Setup runs before the window is registered and shown and leaves
                // displaySetupNeeded true, so the first DisplayVerse starts the background load.
                form.Setup(prjText, setup, startRef);
                openInterlinearForms[key] = form;
                MainForm.Current.Windows.AddWindow(form);

                MainForm.Current.Windows.ShowWindow(form);
            }
            else
            {
                // An existing window is brought forward and moved to the requested reference
                // instead of being set up again.
                form.MakeActive();
                form.Reference = startRef;
            }

            // The scroll group is applied to both new and reused windows.
            form.ScrollingGroup = scrollGroup;
        }

        #endregion


        /// <summary>
        /// Prints current chapter of interlinearized text
        /// </summary>
        public void Print()
        {
            // The verse creator exists only after LoadInterlinearizer has finished, so nothing is
            // printed before that.
            if (interlinearVerseCreator == null)
                return;

            var vr = Reference;
            vr.VerseNum = 1; // To ensure we get the whole chapter.
            // The full chapter USFM is converted to a USX document, which DoSection then fills
            // with interlinear data from the verse data storage.
            var doc = UsfmToUsx.ConvertToXmlDocument(prjText, vr.BookNum, prjText.GetText(vr));

            interlinearVerseCreator.DoSection(doc, vr, verseDataStorage);

            var printForm = new XmlReportForm();

            printForm.Setup(mainCss, mainXslt);

            // Uses the same displayParses flag as the main display, so the printout shows parses
            // only when they are shown on screen.
            printForm.XmlDisplayControl.XslParams["displayParses"] = showWordParsesToolStripMenuItem.Checked;

            // The report form prints on its own once displayed.
            printForm.PerformAutoPrint = true;

            printForm.Text = Localizer.Str("InterlinearForm_1", "Print Interlinear");
            printForm.Display(doc.OuterXml);
            printForm.Show();
        }

        public override WindowCategory WindowCategory => WindowCategory.ScriptureText;

        protected override bool IncludeProjectClose => true;

        public override ScrText ScriptureText => prjText;

        /// <summary>
        /// The project and model texts are always reported; the output project is added only when
        /// one is set.
        /// </summary>
        protected override IEnumerable<ScrText> ReferencedTexts
        {
            get
            {
                yield return prjText;
                yield return mdlText;
                if (exportText != null)
                    yield return exportText;
            }
        }

        protected override void OnReferenceChanged(VerseRef oldReference, VerseRef newReference)
        {
            // Before the first load completes, nothing is drawn here; LoadInterlinearizer finishes
            // by calling DisplayVerse for the current reference.
            if (!displaySetupNeeded && prjText != null)
                DisplayVerse();

            base.OnReferenceChanged(oldReference, newReference);
        }

        public override void Save()
        {
            // Verse data storage exists only after loading, and the lexicon is saved only together
            // with it.
            if (verseDataStorage != null)
            {
                verseDataStorage.Save();
                prjLexicon?.Save();
            }

            // Resetting the counter makes AutoSave wait for another 11 edits.
            autoSaveCount = 0;
        }

        public override bool PrepareToClose() => true;

        #region Memento Management

        protected override ParatextWindowMemento CreateMementoInternal()
        {
            var memento = new InterlinearFormMemento();

            memento.SaveLocation(this);

            memento.PrjTextId = prjText.Guid;
            memento.PrjTextName = prjText.Name;

            memento.ScrollingGroup = ScrollingGroup;
            memento.Reference = Reference;
            memento.ShowExportPane = showExportTextPaneToolStripMenuItem.Checked;
            memento.ShowWordParses = showWordParsesToolStripMenuItem.Checked;
            memento.Setup = setup;

            // Zoom is stored per project and window name outside the memento, and SetState reads
            // it back the same way.
            DefaultZoomMemento.SaveZoom(prjText, Name, uiXmlDisplayControl.Zoom);

            memento.ExportPaneViewName = exportPaneView?.Name;
            memento.DisplaySettings = cssDisplaySettings;

            return memento;
        }

        protected override void SetState(ParatextWindowMemento memento)
        {
            // Any other memento type cannot be restored by this window.
            InterlinearFormMemento imemento = memento as InterlinearFormMemento;
            if (imemento == null)
                throw new RestoreMementoException();

            memento.RestoreLocation(this);
            showExportTextPaneToolStripMenuItem.Checked = imemento.ShowExportPane;
            showWordParsesToolStripMenuItem.Checked = imemento.ShowWordParses;

            // When the memento carries no Setup object, a minimal one is built from its separate
            // model name and related-languages flag.
            if (imemento.Setup == null)
            {
                imemento.Setup = new InterlinearSetup
                {
                    MdlScrTextName = imemento.MdlTextName,
                    RelatedLanguages = imemento.RelatedLanguages
                };
            }

            setup = imemento.Setup;

            // When the memento names no project, the first referenced project it recorded is used.
            if (imemento.PrjTextId == null && imemento.PrjTextName == null && imemento.AllReferencedProjects.Count > 0)
            {
                imemento.PrjTextId = imemento.AllReferencedProjects[0].ProjectId;
                imemento.PrjTextName = imemento.AllReferencedProjects[0].ProjectName;
            }

            ScrText prjScrText = ScrTextCollection.FindById(imemento.PrjTextId, imemento.PrjTextName, false,
                false, true);

            // If the setup doesn't match what we're actually using then the project is effectively not found.
            ScrText mdlScrText;
            // GetModelText reads the setup field, so setup must be assigned first; failing to find
            // either the project or the model aborts the restore.
            if (prjScrText == null || (mdlScrText = GetModelText(prjScrText, setup.MdlScrTextId, setup.MdlScrTextName)) == null)
                throw new RestoreMementoException();

            // For a dynamic setup, the project's own setup for the model's language replaces the
            // saved one when it exists.
            if (setup.Type == InterlinearType.Dynamic)
            {
                // Try getting the existing setup for this project/model pair again since only now do we
                // know for sure what kind of model we have.
                InterlinearSetup existingSetup = new InterlinearSetups(prjScrText).FindByLanguage(mdlScrText.Language.Id);
                if (existingSetup != null)
                    setup = existingSetup;
            }

            // Restores the zoom saved for this project and window name.
            uiXmlDisplayControl.Zoom = DefaultZoomMemento.GetZoom(
                ScrTextCollection.GetById(imemento.PrjTextId, imemento.PrjTextName, false),
                Name);

            // A saved view name is applied only when that view still exists; otherwise the view
            // from settings stays.
            if (viewSource.GetAllViewNames().Contains(imemento.ExportPaneViewName))
                exportPaneView = viewSource.GetViewByName(imemento.ExportPaneViewName);

            cssDisplaySettings = imemento.DisplaySettings ?? new CssDisplaySettings();

            // The fields are set last, so a failed restore above leaves them untouched; mdlText
            // uses the setup as possibly replaced for dynamic models.
            prjText = ScrTextCollection.GetById(imemento.PrjTextId, imemento.PrjTextName, false);
            mdlText = GetModelText(prjText, setup.MdlScrTextId, setup.MdlScrTextName);
        }

        protected override void LoadMemento(ParatextWindowMemento memento)
        {
            // Setup runs only when SetState supplied both the project and its setup; it leaves the
            // display marked as needing setup.
            if (setup != null && prjText != null)
                Setup(prjText, setup);
        }

        protected override void FinalizeInitialLoad()
        {
            // Deferred to the UI thread; since Setup marked the display as needing setup, this
            // first DisplayVerse starts the background load.
            ProgressUtils.InvokeLaterOnUIThread(DisplayVerse);
        }

        #endregion

        public override void UpdateWindowTitle()
        {
            if (prjText != null)
            {
                // The title is left unchanged while no reference is set.
                if (!Reference.IsDefault)
                {
                    string vrefStr = VerseRefX.ToLocalizedString(Reference);
                    // The model name is added in parentheses unless it equals "__EMPTY__".
                    string modelTxt = mdlText.Name != "__EMPTY__" ? $" ({mdlText.Name})" : "";
                    var str = Localizer.Str("InterlinearForm_2", "Interlinearizer") + ": ";
                    string captionText;
                    // A prefix that reads the same after its right-to-left segments are reversed
                    // is treated as left-to-right text.
                    var reversedLRStr = str.ReverseRTLSegmentsInString();
                    var isLTRStr = str.Equals(reversedLRStr);
                    // A right-to-left prefix orders the title as prefix, reference, model,
                    // project; otherwise it is prefix, project, model, reference, such as
                    // "Interlinearizer: PRJ (MDL) GEN 1:1".
                    if (Localizer.RightToLeft && !isLTRStr)
                        captionText = str + vrefStr + modelTxt + " " + prjText.Name;
                    else
                        captionText = str + prjText.Name + modelTxt + " " + vrefStr;
                    this.SetCaptionText(captionText);

                    // The second tooltip line names the model text, or says there is none when the
                    // model name is "__EMPTY__".
                    string modelWindowTextName = mdlText.Name != "__EMPTY__"
                        ? $"\n{mdlText} ({Localizer.Str("InterlinearForm_3", "model text")})"
                        : "\n(" + Localizer.Str("InterlinearForm_4", "no model text") + ")";
                    DockHandler.ToolTipText = $"{Localizer.Str("InterlinearForm_5", "Interlinearizer")} ({vrefStr})\n{prjText} " +
                        "(" + Localizer.Str("InterlinearForm_6", "interlinearized text") + ")" +
                        modelWindowTextName;
                }
            }
        }

        public override void UpdateMenuStatus()
        {
            base.UpdateMenuStatus();

            // The view submenu is rebuilt from scratch on every update, which also removes the
            // designer's placeholder item.
            exportPaneViewToolStripMenuItem.DropDownItems.Clear();

            if (exportText != null && !String.IsNullOrEmpty(exportText.Name))
            {
                // Fills the saved "{0}" label with the output project name.
                openOutputProject.Text = string.Format(openOutputProjectLabel, exportText.Name);
                openOutputProject.Visible = true;
            }
            else
            {
                openOutputProject.Visible = false;
            }

            // Without an output project the view submenu stays empty.
            if (exportText == null)
                return;

            // Update Output Pane View menu elements
            var exportProjectViews = viewSource.GetAllViews().Where(view => view.Settings.UserSelectable &&
                TextForm.IsViewSelectable(exportText, view, Reference.BookNum));

            foreach (var view in exportProjectViews)
            {
                var item = new ToolStripMenuItem
                {
                    Tag = view,
                    Text = Localizer.Str(view.NameLocKey)
                };

                // The view currently used by the output pane is shown checked.
                item.Checked = exportPaneView != null && exportPaneView.Name == view.Name;
                item.Click += exportPaneViewItem_Click;

                //AutomatedUI -- FacilitateUiAutomation: programatically identify the UI
                const string prefix = "View";
                const string delimiter = ".";
                // Spaces become dots, so a view named "A B" gets the item name "ViewA.B".
                item.Name = prefix + view.Name.Replace(' ', delimiter[0]);

                exportPaneViewToolStripMenuItem.DropDownItems.Add(item);
            }
        }

        public double Zoom
        {
            get => uiXmlDisplayControl.Zoom;
            set
            {
                uiXmlDisplayControl.Zoom = value;
                // Every zoom change is stored for this project and window name, and SetState reads
                // it back from there.
                DefaultZoomMemento.SaveZoom(prjText, Name, uiXmlDisplayControl.Zoom);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Handles the glossmenu, wordmenu, chain, unchain, relink and punct links of the display.
        /// </summary>
        void HtmlEditor_BeforeNavigate(object s, BeforeNavigateEventArgs e)
        {
            // Link targets are colon-separated: an action name followed by its arguments.
            Trace.TraceInformation("Interlinear link: {0}", e.Target);

            // Observers get a message and no link action at all, including the gloss and word
            // menus.
            if (!prjText.Permissions.HaveRoleNotObserver)
            {
                Alert.Show(Localizer.Str("InterlinearForm_8", "You are an Observer on this project and cannot make changes to the interlinear text."),
                    Localizer.Str("InterlinearForm_9", "Paratext"));
                return;
            }

            string[] link = e.Target.Split(':');
            if (link.Length == 0)
                return;

            // "glossmenu:<escaped cluster id>:<lexeme index>" opens the gloss popup for one lexeme
            // of a cluster.
            if (link[0] == "glossmenu")
            {
                // Only clusters used in the displayed verse are searched; an unknown id does
                // nothing.
                InterlinearLexemeCluster cluster = interlinVerse.UsedInterlinearLexemeClusters.FirstOrDefault(ilc => ilc.Cluster.Id == Uri.UnescapeDataString(link[1]));
                if (cluster == null)
                    return;

                var xml = popupMenuXmlGenerator.GenerateGlossMenu(cluster, int.Parse(link[2]));
                // The popup opens at the mouse at the display's zoom, and its links come back
                // through popupMenuControl_BeforeNavigate.
                popupMenuControl.Show(MousePosition, xml, Zoom);
            }

            if (link[0] == "wordmenu")
            {
                InterlinearLexemeCluster cluster = interlinVerse.UsedInterlinearLexemeClusters.FirstOrDefault(ilc => ilc.Cluster.Id == Uri.UnescapeDataString(link[1]));
                if (cluster == null)
                    return;

                var xml = popupMenuXmlGenerator.GenerateWordMenu(cluster);
                popupMenuControl.Show(MousePosition, xml, Zoom);
            }


            // The two numbers after "chain", "unchain" and "relink" form the StringRange of verse
            // text the phrase covers.
            if (link[0] == "chain")
            {
                interlinearController.LinkPhrase(interlinVerse, new StringRange(int.Parse(link[1]), int.Parse(link[2])));
                SaveVerseDataAndRefresh();
            }

            if (link[0] == "unchain")
            {
                // Unlinking a phrase that still has glosses throws PhraseHasGlossesException, and
                // the user then decides what happens to the phrase.
                try
                {
                    interlinearController.UnlinkPhrase(interlinVerse, new StringRange(int.Parse(link[1]), int.Parse(link[2])));
                }
                catch (PhraseHasGlossesException exception)
                {
                    // The phrase's words are cut from the verse USFM using the cluster's text
                    // range, so the dialog can show them.
                    var word = interlinVerse.Usfm.Substring(exception.Phrase.Cluster.TextRange.Index, exception.Phrase.Cluster.TextRange.Length);
                    using (var dlg = new ChoosePhraseActionForm(prjText.Name, word))
                    {
                        if (dlg.ShowDialog(this) == DialogResult.OK)
                        {
                            // Choosing "don't use here" excludes only this usage of the phrase;
                            // otherwise the phrase's first lexeme is removed through RemovePhrase.
                            if (dlg.DontUseHere)
                                interlinearController.ExcludePhraseUsage(exception.Phrase);
                            else
                                interlinearController.RemovePhrase(exception.Phrase.Lexemes[0].Lexeme, true);
                        }
                    }
                }

                // Verse data is saved and redrawn whether or not the dialog was confirmed.
                SaveVerseDataAndRefresh();
            }

            if (link[0] == "relink")
            {
                interlinearController.RelinkPhrase(interlinVerse, new StringRange(int.Parse(link[1]), int.Parse(link[2])));

                SaveVerseDataAndRefresh();
            }

            // "punct:<start>:<length>:<escaped text before>:<escaped text after>" edits the text
            // shown after words in the gloss line.
            if (link[0] == "punct")
            {
                var rng = new StringRange(int.Parse(link[1]), int.Parse(link[2]));
                var prePunct = Uri.UnescapeDataString(link[3]);
                var postPunct = Uri.UnescapeDataString(link[4]);

                var dlgText = InputBoxForm.Show(this,
                    Localizer.Str("InterlinearForm_10", "Enter additional text or punctuation to appear between words in gloss line:"),
                    Localizer.Str("InterlinearForm_11", "Enter Additional Text or Punctuation:"),
                    postPunct, mdlText);

                // A cancelled input box returns null and nothing changes.
                if (dlgText != null)
                {
                    dlgText = dlgText.Trim();
                    // Outer spaces of the old text are kept: old " , " and typed ",", after
                    // trimming, become " , " again.
                    if (postPunct.StartsWith(" ", StringComparison.Ordinal) && !dlgText.StartsWith(" ", StringComparison.Ordinal))
                        dlgText = " " + dlgText;
                    if (postPunct.EndsWith(" ", StringComparison.Ordinal) && !dlgText.EndsWith(" ", StringComparison.Ordinal))
                        dlgText = dlgText + " ";

                    // Only the text after the words is replaced; the text before them is passed
                    // back unchanged.
                    interlinearController.EditPunctuation(rng, prePunct, dlgText);

                    SaveVerseDataAndRefresh();
                }
            }
        }

        void HtmlEditor_OnHtmlEvent(object s, HtmlEventArgs e)
        {
            // Shift with right-click shows the open-in-browser menu instead of the normal context
            // menu.
            if (e.Event.EventType == "contextmenu" && e.Event.ShiftKey)
            {
                HelpSystemAccess.ShowOpenInBrowserMenu(uiXmlDisplayControl.HtmlEditor);
            }
        }

        private void popupMenuControl_BeforeNavigate(object sender, BeforeNavigateEventArgs e)
        {
            // The finally block saves and redraws after every popup link, including the early
            // returns below.
            try
            {
                Trace.TraceInformation("Interlinear popup link: {0}", e.Target);
                // The popup is closed before acting, so dialogs opened below do not appear over
                // it.
                popupMenuControl.Close();
                string[] link = e.Target.Split(':');
                if (link.Length == 0)
                    return;

                // Every popup link carries the escaped cluster id in its second part; an unknown
                // id does nothing beyond the final refresh.
                InterlinearLexemeCluster cluster = interlinVerse.UsedInterlinearLexemeClusters.FirstOrDefault(ilc => ilc.Cluster.Id == Uri.UnescapeDataString(link[1]));
                if (cluster == null)
                    return;

                if (link[0] == "manualgloss")
                {
                    // The index may be followed by "?" and further text, and only the part before
                    // "?" is parsed; the gloss text comes from the popup's input box, trimmed.
                    var lexemeIndex = int.Parse(link[2].Split('?')[0]);
                    var lexeme = cluster.Lexemes[lexemeIndex].Lexeme;
                    var newText = popupMenuControl.GetInputBoxValue().Trim();

                    // Labels the project's lexical integration mode for the usage record.
                    string flexIntegrationOption = "(option not set)";
                    if (prjText.Settings.FlexIntegration == FlexIntegrationMode.ParatextOnly)
                        flexIntegrationOption = "ParatextOnly";
                    else if (prjText.Settings.FlexIntegration == FlexIntegrationMode.FlexRead)
                        flexIntegrationOption = "FlexRead";
                    else if (prjText.Settings.FlexIntegration == FlexIntegrationMode.FlexWrite)
                        flexIntegrationOption = "FlexWrite";

                    UsageTracker.TrackUsage("Form", Name, "Add Gloss-" + prjText.Name,
                        "FlexIntegration = " + flexIntegrationOption );

                    // A sense with the same gloss text is reused when one exists, so entering an
                    // existing gloss does not add a duplicate; the sense is then selected for this
                    // lexeme in this verse.
                    var sense = interlinearController.FindExistingGloss(lexeme, newText) ?? interlinearController.AddGloss(lexeme, newText);
                    interlinearController.SelectGloss(interlinVerse, cluster.Cluster, lexemeIndex, sense.Id);
                }

                // These three actions share the layout "<action>:<cluster id>:<lexeme
                // index>:<escaped sense id>".
                if (link[0] == "gloss" || link[0] == "deletegloss" || link[0] == "editgloss")
                {
                    var lexemeIndex = int.Parse(link[2]);
                    var senseId = Uri.UnescapeDataString(link[3]);
                    var lexeme = cluster.Lexemes[lexemeIndex].Lexeme;
                    var sense = lexeme.Senses.FirstOrDefault(s => s.Id == senseId);
                    if (sense == null)
                        return;
                    // The gloss used for the messages below is the sense's gloss in the current
                    // glossing language.
                    var gloss = sense.Glosses.First(gl => gl.Language == glossLanguage);

                    if (link[0] == "deletegloss")
                    {
                        // Deleting removes the sense from the lexicon, so after confirmation it
                        // disappears from every verse that uses it.
                        if (Alert.Show(this,
                                string.Format(Localizer.Str("InterlinearForm_12", "Delete the \"{0}\" gloss from ALL verses in which it occurs?"), gloss.Text),
                                Localizer.Str("InterlinearForm_13", "Delete everywhere?"), AlertButtons.YesNo, AlertLevel.Question) == AlertResult.Yes)
                        {
                            interlinearController.RemoveGloss(lexeme, senseId);
                        }
                    }
                    else if (link[0] == "gloss")
                    {
                        interlinearController.SelectGloss(interlinVerse, cluster.Cluster, lexemeIndex, sense.Id);
                    }
                    else if (link[0] == "editgloss")
                    {
                        // Edits the gloss text in the lexicon; a cancelled input box returns null
                        // and leaves it unchanged.
                        var newText = InputBoxForm.Show(this,
                                Localizer.Str("InterlinearForm_14", "Enter new gloss:"), Localizer.Str("InterlinearForm_15", "Paratext"),
                            gloss.Text, mdlText);
                        if (newText != null)
                            interlinearController.EditGloss(lexeme, senseId, newText);
                    }
                }
                else if (link[0] == "guess")
                {
                    // "guess" adds the escaped guessed form in the fourth part as a new gloss and
                    // selects it for the lexeme.
                    var lexemeIndex = int.Parse(link[2]);
                    var lexeme = cluster.Lexemes[lexemeIndex].Lexeme;
                    var lexicalForm = Uri.UnescapeDataString(link[3]);
                    var sense = interlinearController.AddGloss(lexeme, lexicalForm);
                    interlinearController.SelectGloss(interlinVerse, cluster.Cluster, lexemeIndex, sense.Id);
                }
                else if (link[0] == "enterparse")
                {
                    // Asks the analyser for a new analysis of the first lexeme's form; a null
                    // result leaves the verse unchanged.
                    var phrase = prjLexicalAnalyser.AddWordAnalysis(cluster.Lexemes[0].Lexeme.LexicalForm, false);
                    if (phrase != null)
                    {
                        // The new analysis is placed over the same text range, approved, and
                        // selected with one empty gloss slot per morpheme.
                        var setCluster = new LexemeCluster(phrase, cluster.Cluster.TextRange);
                        interlinearController.ApproveWordParse(interlinVerse, setCluster);
                        interlinearController.SelectCluster(interlinVerse, setCluster, new string[setCluster.Morphology.Count()]);
                    }
                }
                else if (link[0] == "deleteparse")
                {
                    // Parse links look the cluster up among all clusters of the verse, not only
                    // the used ones.
                    var setCluster = GetClusterFromLink(link[2]);
                    if (setCluster == null)
                        return;
                    if (Alert.Show(this,
                            Localizer.Str("InterlinearForm_16", "Delete parse?"), Localizer.Str("InterlinearForm_17", "Paratext"),
                            AlertButtons.YesNo, AlertLevel.Error) == AlertResult.Yes)
                    {
                        // Removes the analysis itself from the analyser after confirmation.
                        prjLexicalAnalyser.RemoveWordAnalysis(setCluster.Morphology);
                    }
                }
                else if (link[0] == "selectparse")
                {
                    var setCluster = GetClusterFromLink(link[2]);
                    if (setCluster == null)
                        return;
                    interlinearController.SelectCluster(interlinVerse, setCluster, new string[setCluster.Morphology.Count()]);
                }
            }
            finally
            {
                SaveVerseDataAndRefresh();
            }
        }

        private void InterlinearForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops a background load still running when the window closes.
            displaySetupBackgroundExecution?.Cancel();
        }

        private void InterlinearForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Saves only while the project is still present in the collection.
            if (prjText != null && ScrTextCollection.IsPresent(prjText))
            {
                Save();
            }

            if (prjText != null && mdlText != null)
            {
                // Removes every key that maps to this form, whatever the project/model pair.
                openInterlinearForms.RemoveAll(kvp => kvp.Value == this);
            }

            // Matches the subscription made in the constructor.
            Settings.Default.SettingChanging -= Default_SettingChanging;
        }

        private void Default_SettingChanging(object sender, SettingChangingEventArgs e)
        {
            // Keeps the output pane's autosave in step with the global text autosave setting.
            if (e.SettingName == nameof(Settings.Default.TextForm_AutoSaveChanges))
            {
                uiExportScriptureEditorControl.AutoSaveChanges = (bool)e.NewValue;
            }
        }

        private void findToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (prjText == null)
                return;

            // The current selection in the display, or an empty string when there is none, becomes
            // the initial search text.
            string selectedText = HtmlUtilities.GetSelection(uiXmlDisplayControl.HtmlEditor.HtmlDocument2)?.text ?? "";

            using (var frBase = FindReplaceForm.CreateStandardFindReplaceForm(
                FindReplaceForm.FIND_TAB, prjText, Reference, selectedText, this))
            {
                frBase.ShowDialog();
            }
        }

        private void InterlinearForm_KeyDown(object sender, KeyEventArgs e)
        {
            // FormZoomer returns the new zoom for zoom keys; the Zoom setter applies and stores
            // it.
            Zoom = FormZoomer.KeyDown(e, Zoom);
        }

        private void uiApproveVerse_Click(object sender, EventArgs e)
        {
            MakeActive();

            if (interlinVerse == null)
                return;

            // Observers cannot approve; the click is ignored without a message.
            if (!prjText.Permissions.HaveRoleNotObserver)
                return;

            // Approval toggles: an approved verse is unapproved and the window stays on it.
            if (interlinVerse.EntireVerseApproved)
            {
                interlinearController.UnapproveVerse();
                SaveVerseDataAndRefresh();
                return;
            }

            // The show-word-parses flag decides whether word parses are approved along with the
            // glosses.
            interlinearController.ApproveVerse(interlinVerse, showWordParsesToolStripMenuItem.Checked);

            SaveVerseDataAndRefresh();

            // With output-on-approve, the verse is written to the output project; if that fails,
            // the window stays on the current verse.
            if (setup.ExportOnApprove && exportText != null)
            {
                var creator = new ExportableUsfmCreator(exportText, prjText.ScrStylesheet(Reference.BookNum),
                    interlinearVerseCreator, verseDataStorage);
                var exporter = new InterlinearExporter(prjText, exportText, creator);
                if (!exporter.ExportVerse(Reference))
                    return;
            }

            // Moves to the next verse after the current one; at the last verse the reference
            // stays.
            var vud = prjText.Parser.VerseUsfmAfter(Reference).FirstOrDefault();
            if (vud != null)
                Reference = vud.VerseRef;

            // Redraws even when no later verse exists and the reference did not change.
            DisplayVerse();
        }

        private void uiExportToText_Click(object sender, EventArgs e)
        {
            using (var dlg = new ExportForm(prjText, setup, interlinearVerseCreator, verseDataStorage, Reference))
            {
                // After a confirmed output, the output project is resolved again from setup and
                // the verse is redrawn.
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    SetupExportText();
                    DisplayVerse();
                }
            }
        }

        private void uiNextUnapproved_Click(object sender, EventArgs e)
        {
            if (verseDataStorage == null)
                return;

            MakeActive();

            // Starts at the current verse; if no unapproved verse is found, the window ends on the
            // last verse scanned.
            var newVerseRef = Reference;
            ProgressUtils.ExecuteOnSameThread(Localizer.Str("InterlinearForm_18", "Searching"),
                CancelModes.CancelLowerModeThreads, () =>
                {
                    using (var progress = Progress.Mgr.StartIndefiniteTask())
                    {
                        foreach (var verseUsfm in prjText.Parser.VerseUsfmAfter(Reference))
                        {
                            newVerseRef = verseUsfm.VerseRef;
                            var data = verseDataStorage.GetVerseData(newVerseRef);
                            // Each scanned verse is built with the same verse creator as the
                            // display, which overwrites interlinVerse; the next DisplayVerse
                            // rebuilds it for the final reference.
                            interlinVerse = interlinearVerseCreator.DoVerse(verseUsfm.Usfm, prjText, prjText.ScrStylesheet(verseUsfm.VerseRef.BookNum), data);
                            // With word parses shown, a verse counts as approved only when parses
                            // are approved too.
                            var approved = showWordParsesToolStripMenuItem.Checked
                                ? interlinVerse.EntireVerseApproved
                                : interlinVerse.NonWordParsesApproved;
                            if (!approved)
                            {
                                break;
                            }

                            // On cancel, the scan stops and the window still moves to the last
                            // verse examined.
                            if (progress.Cancelled)
                            {
                                return;
                            }

                            progress.Incr();
                        }
                    }
                });

            Reference = newVerseRef;
        }

        private void showWordParsesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Stores the choice and redraws, since the display and approval state depend on it.
            Settings.Default.InterlinearForm_ShowWordParses = showWordParsesToolStripMenuItem.Checked;
            DisplayVerse();
        }

        private void showExportTextPaneToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Stores the choice; DisplayVerse collapses or shows the output pane from this menu
            // item.
            Settings.Default.InterlinearForm_ShowExportPane = showExportTextPaneToolStripMenuItem.Checked;
            DisplayVerse();
        }

        private void exportPaneViewItem_Click(object sender, EventArgs e)
        {
            var item = (ScriptureView)(((ToolStripItem)sender).Tag);
            // The view changes only while the output pane is visible, and only when the pane
            // accepts the new view.
            if (!uiSplitContainer.Panel2Collapsed)
            {
                if (!uiExportScriptureEditorControl.SetView(item))
                    return;

                exportPaneView = item;
                // Stores the chosen view for later windows.
                Settings.Default.InterlinearForm_ExportPaneName = exportPaneView.Name;
            }
        }

        private void displaySettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The settings form is non-modal; each change reloads and applies the CSS and stores
            // the settings.
            CssDisplaySettingsForm form = new CssDisplaySettingsForm(cssDisplaySettings);

            form.CssDisplaySettingsChanged += (s, ev) => LoadAndApplyCss();
            form.Show(this);
        }

        private void uiEditText_Click(object sender, EventArgs e)
        {
            using (var editForm = new EditScrTextForm(prjText, Reference, true, Settings.Default.TextForm_AutoSaveChanges))
            {
                // After the edit dialog is confirmed, the verse is redrawn to show the changed
                // text.
                if (editForm.ShowDialog() == DialogResult.OK)
                    DisplayVerse();
            }
        }

        private void openOutputProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opens or activates a text window for the output project at a default reference.
            MainForm.Current.Windows.FindOrCreateTextWindow(exportText, new VerseRef(), false, true);
        }
        private void RbnMissingAssociatedProject_LinkClicked(string link)
        {
            // Only the project-properties link of the warning ribbon is handled; it opens the
            // associations tab.
            if (link == openProjectProperties)
            {
                using (ProjectPropertiesForm form = new ProjectPropertiesForm(prjText, ProjectPropertiesForm.InitialTab.Associations))
                {
                    form.ShowDialog(this);
                }
            }
        }
        #endregion

        #region Methods

        private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
        {
            // Write lock changes can arrive on any thread, so all work is deferred to the UI
            // thread.
            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                if (prjText == null || mdlText == null)
                    return;

                // The window closes when the project leaves the collection, or when the model
                // does, unless the model is an empty model text, which is exempt from the presence
                // check.
                if (!ScrTextCollection.IsPresent(prjText) ||
                    (!ScrTextCollection.IsPresent(mdlText) && !(mdlText is EmptyModelText)))
                {
                    Close();
                    return;
                }

                // Hidden windows skip refreshing.
                if (!Visible)
                    return;

                // Writes to the project's data re-run Setup, which forces a full reload on the
                // next display.
                if (writeScope.Contains(WriteScope.ProjectData(prjText)))
                    Setup(prjText, setup);

                var reference = Reference;
                if (!reference.IsDefault)
                {
                    // Redraws only when the write touched the verse currently displayed.
                    if (reference.Valid && writeScope.ContainsVerse(prjText, Reference))
                        DisplayVerse();
                }
            });
        }

        /// <summary>
        /// Collects the localization keys used by the main display and popup menu XSLT files in the
        /// Interlinear folder under the application directory.
        /// </summary>
        [Localize]
        static List<LocKey> FindXsltLocKeys()
        {
            string interlinearPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Interlinear");

            return XsltExtensions.FindXsltLocKeys(
                RobustFile.ReadAllText(Path.Combine(interlinearPath, "MainDisplay.xslt")),
                RobustFile.ReadAllText(Path.Combine(interlinearPath, "PopupMenu.xslt")));
        }

        private void Setup(ScrText prjText, InterlinearSetup interlinearSetup, VerseRef initialReference = new VerseRef())
        {
            // Both texts must be set before LoadCss, which reads their fonts and directions.
            setup = interlinearSetup;
            this.prjText = prjText;

            // Blank-gloss setups use an in-memory empty model text built from the setup's font and
            // language; other setups look the model up in the collection.
            mdlText = setup.Type == InterlinearType.BlankGlosses ? CreateEmptyModelText(setup) :
                ScrTextCollection.GetById(setup.MdlScrTextId, setup.MdlScrTextName, false);

            LoadCss();
            mainXslt = RobustFile.ReadAllText(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Interlinear/MainDisplay.xslt"));
            popupXslt = RobustFile.ReadAllText(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Interlinear/PopupMenu.xslt"));

            // Any previous popup is disposed; the new one gets the fresh CSS, XSLT and model text.
            if (popupMenuControl != null)
                popupMenuControl.Dispose();
            
            var popupMenuDisplayFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Interlinear");
            popupMenuControl = new PopupMenuControl(popupCss, popupXslt, popupMenuDisplayFolder, mdlText);
            popupMenuControl.BeforeNavigate += popupMenuControl_BeforeNavigate;

            // Resolves the output project and shows or hides the output pane.
            SetupExportText();

            // Label change is deferred to the UI thread because Setup can run from a deferred
            // write lock callback.
            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                uiEditText.Text = string.Format(Localizer.Str("InterlinearForm_19", "Edit {0}..."), prjText.Name);
            });

            // A default reference leaves the current reference unchanged.
            if (!initialReference.IsDefault)
                Reference = initialReference;

            // Forces LoadInterlinearizer on the next DisplayVerse, even when an earlier load had
            // finished.
            displaySetupNeeded = true;
        }

        /// <summary>
        /// Builds the empty model text and applies the setup's font, language code and text
        /// direction to it.
        /// </summary>
        private ScrText CreateEmptyModelText(InterlinearSetup setup)
        {
            var emptyModelText = new EmptyModelText(setup);
            emptyModelText.SetFont(true, setup.FontName, setup.FontSize, "", "");
            emptyModelText.Settings.LanguageID = LanguageId.FromEthnologueCode(setup.LanguageId);
            emptyModelText.Language.RightToLeft = setup.RightToLeft;
            return emptyModelText;
        }

        private ScrText GetModelText(ScrText prjScrText, HexId modelId, string modelName)
        {
            // The branch uses the setup field's type, while the lookup below declares a local
            // setup found by model id that hides the field.
            if (setup.Type == InterlinearType.BlankGlosses)
            {
                // Without a setup for this model id, no model is returned and a memento restore
                // fails.
                var setup = InterlinearSetups.FindByModelProject(prjScrText, modelId);
                if (setup == null)
                    return null;
                return CreateEmptyModelText(setup);
            }

            return ScrTextCollection.FindById(modelId, modelName, false, false, true);
        }

        private void SetupExportText()
        {
            // An output project is looked up only when the setup names one; the lookup itself may
            // still return null.
            exportText = !String.IsNullOrEmpty(setup?.ExportScrTextName)
                ? ScrTextCollection.FindById(setup.ExportScrTextId, setup.ExportScrTextName, false, false, true)
                : null;
            if (exportText != null)
            {
                // A view already chosen is kept; otherwise the "Unformatted" view is used.
                exportPaneView = exportPaneView ?? viewSource.GetViewByName("Unformatted");

                ProgressUtils.InvokeLaterOnUIThread(() =>
                {
                    uiSplitContainer.Panel2Collapsed = false;

                    // Loads the output project at the current reference, or at MAT 1:1 in the
                    // output project's versification when no reference is set yet.
                    uiExportScriptureEditorControl.LoadText(
                        exportText,
                        exportText,
                        null,
                        exportPaneView,
                        Reference.IsDefault ? new VerseRef("MAT 1:1", exportText.Settings.Versification) : Reference,
                        true);

                    showExportTextPaneToolStripMenuItem.Enabled = true;
                    exportPaneViewToolStripMenuItem.Enabled = true;
                });
            }
            else
            {
                // Without an output project, the pane is collapsed and its menu items are
                // unchecked and disabled.
                ProgressUtils.InvokeLaterOnUIThread(() =>
                {
                    uiSplitContainer.Panel2Collapsed = true;
                    showExportTextPaneToolStripMenuItem.Checked = false;
                    showExportTextPaneToolStripMenuItem.Enabled = false;
                    exportPaneViewToolStripMenuItem.Enabled = false;
                });
            }
        }

        private void LoadCss()
        {
            // Both stylesheets combine the project and model fonts, sizes and directions with the
            // user's display settings.
            mainCss = cssDisplaySettings.GetMainDisplayCss(
                prjText.Language.FontName, prjText.Language.FontSize, prjText.RightToLeft,
                mdlText.Language.FontName, mdlText.Language.FontSize, mdlText.RightToLeft);
            popupCss = cssDisplaySettings.GetPopupMenuCss(
                prjText.Language.FontName, prjText.Language.FontSize, prjText.RightToLeft,
                mdlText.Language.FontName, mdlText.Language.FontSize, mdlText.RightToLeft);
        }

        /// <summary>
        /// Runs in the background through SetupDisplay; after each costly step
        /// EndProgressIfCancelled stops the load if the user cancelled.
        /// </summary>
        private void LoadInterlinearizer()
        {
            using (Progress.Mgr.StartIndefiniteTask())
            {
                prjLexicon = IntegratedLexicalProvider.GetLexicon(prjText, true);
                Progress.Mgr.EndProgressIfCancelled();

                // The glossing language is chosen from the setup's language id and the project
                // lexicon.
                glossLanguage = InterlinearUtils.DetermineGlossingLanguage(setup.LanguageId, prjLexicon);

                string flexIntegrationOption = "(option not set)";
                if (prjText.Settings.FlexIntegration == FlexIntegrationMode.ParatextOnly)
                    flexIntegrationOption = "ParatextOnly";
                else if (prjText.Settings.FlexIntegration == FlexIntegrationMode.FlexRead)
                    flexIntegrationOption = "FlexRead";
                else if (prjText.Settings.FlexIntegration == FlexIntegrationMode.FlexWrite)
                    flexIntegrationOption = "FlexWrite";
                UsageTracker.TrackUsage("Form", Name, "Get ParatextLexicalAnalyser-" + prjText.Name,
                    "FlexIntegration = " + flexIntegrationOption );
                prjLexicalAnalyser = ParatextLexicalAnalyser.Get(prjText, true);
                Progress.Mgr.EndProgressIfCancelled();
                var mdlLexicalAnalyser = ParatextLexicalAnalyser.Get(mdlText, false);
                Progress.Mgr.EndProgressIfCancelled();
                // The guesser chain is built inside out: the base engine uses both texts and
                // analysers, the stem-word guesser wraps it, and with related languages a
                // related-language guesser wraps that.
                lexemeGlossGuesser = LexemeGlossingEngine.Get(prjText, mdlText, prjLexicalAnalyser, mdlLexicalAnalyser);
                Progress.Mgr.EndProgressIfCancelled();
                lexemeGlossGuesser = new StemWordLexemeGlossGuesser(prjLexicon, lexemeGlossGuesser, glossLanguage);
                if (setup.RelatedLanguages)
                    lexemeGlossGuesser = new RelatedLanguageLexemeGlossGuesser(prjLexicon, lexemeGlossGuesser, glossLanguage);

                // Verse data is stored per project and glossing language.
                verseDataStorage = new ScrTextVerseDataStorage(prjText, glossLanguage);

                // Picks senses by how often they occur in the stored verse data.
                LexemeSenseGuesser lexemeSenseGuesser = new FrequencyLexemeSenseGuesser(verseDataStorage, glossLanguage);
                forcedPhrases = new List<Lexeme>();
                interlinearVerseCreator = InterlinearUtils.CreateStandardInterlinearVerseCreator(prjText, mdlText,
                    prjLexicon, prjLexicalAnalyser, lexemeGlossGuesser, lexemeSenseGuesser, glossLanguage,
                    forcedPhrases, setup.RelatedLanguages);
                popupMenuXmlGenerator = new PopupMenuXmlGenerator(prjLexicalAnalyser, lexemeGlossGuesser, glossLanguage);

                // Configures the main display with the CSS and XSLT loaded by Setup.
                uiXmlDisplayControl.Setup(mainCss, mainXslt);

                // Both flags are cleared before the deferred DisplayVerse below, so that call
                // renders the verse instead of starting another load.
                displaySetupNeeded = false;
                displaySetupInProgress = false;

                ProgressUtils.InvokeLaterOnUIThread(() =>
                {
                    uiXmlDisplayControl.Zoom = DefaultZoomMemento.GetZoom(prjText, Name);

                    DisplayVerse();

                    // Shows a warning ribbon with a link to project properties when the project's
                    // associated lexical project is unavailable, and hides it otherwise.
                    if (IntegratedLexicalProvider.RequiredFieldWorksProjectNotAvailable(prjText))
                    {
                        string message = Localizer.Str("InterlinearForm_20", "This project has an Associated Lexical Project ({0}) that is not available.");
                        message = string.Format(message, prjText.Settings.AssociatedLexicalProject.ProjectId);

                        string buttonText = Localizer.Str("InterlinearForm_21", "Set Associated Lexical Project in Project Properties...");

                        rbnMissingAssociatedProject.SetMessage(
                            new LabelTextSpan(message), new LabelNewLineSpan(),
                            new LabelLinkSpan(openProjectProperties,
                                new LabelTextSpan(buttonText,
                                    null, new TextStyle(true, false, "text_normal"))));

                        rbnMissingAssociatedProject.Visible = true;
                    }
                    else
                    {
                        rbnMissingAssociatedProject.Visible = false;
                    }
                });
            }

            // Cleared once loading finishes, so closing no longer cancels it.
            displaySetupBackgroundExecution = null;
        }

        private void DisplayVerse()
        {
            // Deferred calls can arrive after the window is disposed.
            if (IsDisposed)
                return;

            // While setup is pending, this starts the background load at most once; the load ends
            // with another DisplayVerse.
            if (displaySetupNeeded)
            {
                if (!displaySetupInProgress)
                    SetupDisplay();
                return;
            }

            // Nothing is shown until verse data storage exists.
            if (verseDataStorage == null)
                return;

            var currentVerseRef = Reference;
            // Books of extra material are shown from verse 0, so a reference at verse 3 in such a
            // book is read at verse 0.
            if (Canon.IsExtraMaterial(currentVerseRef.BookNum))
                currentVerseRef.VerseNum = 0;

            // No verse is shown for a default reference or book 0.
            if (currentVerseRef.IsDefault || currentVerseRef.BookNum == 0)
                return;

            // The edit button is shown and enabled only when the user may edit this chapter.
            uiEditText.Visible = uiEditText.Enabled =
                prjText.Permissions.CanEdit(currentVerseRef.BookNum, currentVerseRef.ChapterNum, null, PermissionSet.Editing);

            // When no valid verse is found, the parser is asked again without requiring validity.
            var verseUsfm = prjText.Parser.GetVerseUsfm(currentVerseRef)
                ?? prjText.Parser.GetVerseUsfm(currentVerseRef, valid: false);
            // With no verse text, the display is emptied and both action buttons disabled.
            if (verseUsfm == null)
            {
                uiXmlDisplayControl.Xml = "<empty/>";
                uiApproveVerse.Enabled = false;
                uiEditText.Enabled = false;
                return;
            }

            // The reference is moved to the verse the parser returned, so later saves use that
            // verse.
            currentVerseRef = Reference = verseUsfm.VerseRef;
            verseData = verseDataStorage.GetVerseData(currentVerseRef);
            interlinVerse = interlinearVerseCreator.DoVerse(verseUsfm.Usfm, prjText, prjText.ScrStylesheet(currentVerseRef.BookNum), verseData);
            // A new controller is built for each displayed verse, bound to this verse's data and
            // the shared forced phrase list.
            interlinearController = new InterlinearController(
                prjLexicon, verseData, prjLexicalAnalyser, glossLanguage, forcedPhrases);

            // UI updates are deferred to the UI thread, and disposal is checked again when they
            // run.
            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                if (IsDisposed)
                    return;

                UpdateWindowTitle();
                UpdateApprovalUI();

                // The output pane follows the show-output-pane menu item.
                uiSplitContainer.Panel2Collapsed = !showExportTextPaneToolStripMenuItem.Checked;

                uiXmlDisplayControl.XslParams["displayParses"] = showWordParsesToolStripMenuItem.Checked;
                uiXmlDisplayControl.Xml = interlinVerse.UsxInterlinear.OuterXml;

                if (!currentVerseRef.Equals(this.currentlyDisplayedVerse))
                {
                    // Go to top each time the displayed verse changes.
                    uiXmlDisplayControl.Perform(
                        delegate { uiXmlDisplayControl.HtmlEditor.HtmlDocument2.GetParentWindow().scrollTo(0, 0); });
                }

                // Remembering the verse limits the scroll-to-top to actual verse changes.
                currentlyDisplayedVerse = currentVerseRef;

                // Keeps the output pane on the same verse.
                if (exportText != null)
                    uiExportScriptureEditorControl.Reference = currentVerseRef;
            });
        }

        private void SetupDisplay()
        {
            displaySetupInProgress = true;
            // Loads in the background under a progress title; cancelling closes the window and
            // failures go to HandleDisplayException.
            displaySetupBackgroundExecution = ProgressUtils.ExecuteInBackground(this, Localizer.Str("InterlinearForm_22", "Loading Interlinearizer"),
                CancelModes.CancelLowerModeThreads, LoadInterlinearizer,
                () => ProgressUtils.InvokeOnUIThread(Close), HandleDisplayException);
        }

        private void HandleDisplayException(Exception ex)
        {
            // Invalid language ids get a plain warning; other exceptions are reported. In both
            // cases the window closes.
            if (ex is InvalidLanguageIdException)
            {
                Alert.Show(ex.Message, Localizer.Str("InterlinearForm_23", "Paratext"),
                    AlertButtons.OK, AlertLevel.Warning);
            }
            else
            {
                ProgressUtils.InvokeOnUIThread(
                    () => ErrorReporter.Default.ReportException(ex));
            }

            ProgressUtils.InvokeOnUIThread(Close);
        }

        private void UpdateApprovalUI()
        {
            if (interlinVerse == null)
                return;

            // The approve button names the output project when approving also writes output.
            if (setup.ExportOnApprove)
                uiApproveVerse.Text = string.Format(Localizer.Str("InterlinearForm_24", "Approve and output to {0}"), setup.ExportScrTextName);
            else
                uiApproveVerse.Text = Localizer.Str("InterlinearForm_25", "Approve glosses");

            // The button is enabled only while something is left to approve, with parses counted
            // only when they are shown.
            if (showWordParsesToolStripMenuItem.Checked)
                uiApproveVerse.Enabled = !interlinVerse.EntireVerseApproved;
            else
                uiApproveVerse.Enabled = !interlinVerse.NonWordParsesApproved;
            // The button always shows the second image of the list and stays unchecked.
            uiApproveVerse.Image = uiCheckMarkImageList.Images[1];
            uiApproveVerse.Checked = false;

            // The output-range button and its separator appear only when the setup has an output
            // project id.
            if (setup.ExportScrTextId != null)
            {
                uiExportToText.Visible = toolStripSeparator4.Visible =
                    uiExportToText.Enabled = true;
                uiExportToText.Text = string.Format(Localizer.Str("InterlinearForm_26", "Output range to {0}..."), setup.ExportScrTextName);
            }
            else
            {
                uiExportToText.Visible = toolStripSeparator4.Visible = false;
            }
        }

        private void AutoSave()
        {
            autoSaveCount++;
            // Saves on the 11th call; Save resets the counter, so a save follows every 11 edits.
            if (autoSaveCount > 10)
            {
                Save();
            }
        }

        private void LoadAndApplyCss()
        {
            // The settings form can raise changes after this window is disposed.
            if (IsDisposed)
            {
                return;
            }

            LoadCss();

            // New CSS is applied to the open display and popup without reloading XSLT or data.
            uiXmlDisplayControl.ChangeCss(mainCss);
            popupMenuControl.Css = popupCss;

            // Stores the settings for new interlinear windows.
            Settings.Default.InterlinearForm_CssDisplaySettings = cssDisplaySettings;
        }

        private LexemeCluster GetClusterFromLink(string link)
        {
            // Searches all clusters of the verse, including ones not used in the display; returns
            // null for an unknown id.
            InterlinearLexemeCluster ilc = interlinVerse.AllInterlinearLexemeClusters.FirstOrDefault(i => i.Cluster.Id == Uri.UnescapeDataString(link));
            return ilc == null ? null : ilc.Cluster;
        }

        private void SaveVerseDataAndRefresh()
        {
            // The edited verse data must be stored before DisplayVerse fetches fresh data for
            // Reference, or the edit would be lost.
            verseDataStorage.SetVerseData(Reference, verseData);

            DisplayVerse();
            AutoSave();
        }

        #endregion

        #region Dipose

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The popup is not part of components, so it is disposed here.
                if (popupMenuControl != null)
                {
                    popupMenuControl.Dispose();
                    popupMenuControl = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            // References are cleared whether or not disposing is true.
            prjText = null;
            mdlText = null;
            exportText = null;
            verseDataStorage = null;
            prjLexicon = null;
            prjLexicalAnalyser = null;
            lexemeGlossGuesser = null;
            interlinVerse = null;
            interlinearVerseCreator = null;
            interlinearController = null;
            popupMenuXmlGenerator = null;
            verseData = null;
            exportPaneView = null;
            cssDisplaySettings = null;

            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Container for designer components such as the image list.
        /// </summary>
        private IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripContainer toolStripContainer1;
        private ToolStrip toolStrip1;
        private ToolStripButton uiApproveVerse;
        private XmlDisplayControl uiXmlDisplayControl;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem findToolStripMenuItem;
        private ZoomMenuItem zoomToolStripMenuItem;
        private ToolStripButton uiExportToText;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton uiNextUnapproved;
        private ImageList uiCheckMarkImageList;
        private BinaryMenuItem showWordParsesToolStripMenuItem;
        private SplitContainer uiSplitContainer;
        private ScriptureEditorControl uiExportScriptureEditorControl;
        private BinaryMenuItem showExportTextPaneToolStripMenuItem;
        private ToolStripMenuItem exportPaneViewToolStripMenuItem;
        private ToolStripMenuItem placeholderToolStripMenuItem;
        private ToolStripMenuItem displaySettingsToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton uiEditText;
        private ThemeExtender theme;
        private ToolStripMenuItem projectToolStripMenuItem;
        private ToolStripMenuItem openOutputProject;
        private TableLayoutPanel tableLayoutPanel1;
        private RibbonWarningMessage rbnMissingAssociatedProject;

        /// <summary>
        /// Builds the layout: a hidden menu strip whose Project, Edit and View items merge into the
        /// host's menus, a toolbar with approve, next-unapproved, output and edit buttons, and a
        /// two-row table with the warning ribbon above a horizontal split of the interlinear
        /// display and the initially collapsed output pane.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InterlinearForm));
            menuStrip1 = new MenuStrip();
            projectToolStripMenuItem = new ToolStripMenuItem();
            openOutputProject = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripMenuItem();
            findToolStripMenuItem = new ToolStripMenuItem();
            viewToolStripMenuItem = new ToolStripMenuItem();
            zoomToolStripMenuItem = new ZoomMenuItem();
            showWordParsesToolStripMenuItem = new BinaryMenuItem();
            showExportTextPaneToolStripMenuItem = new BinaryMenuItem();
            exportPaneViewToolStripMenuItem = new ToolStripMenuItem();
            placeholderToolStripMenuItem = new ToolStripMenuItem();
            displaySettingsToolStripMenuItem = new ToolStripMenuItem();
            toolStripContainer1 = new ToolStripContainer();
            uiSplitContainer = new SplitContainer();
            uiXmlDisplayControl = new XmlDisplayControl();
            uiExportScriptureEditorControl = new ScriptureEditorControl();
            toolStrip1 = new ToolStrip();
            uiApproveVerse = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            uiNextUnapproved = new ToolStripButton();
            toolStripSeparator4 = new ToolStripSeparator();
            uiExportToText = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            uiEditText = new ToolStripButton();
            uiCheckMarkImageList = new ImageList(components);
            theme = new ThemeExtender();
            tableLayoutPanel1 = new TableLayoutPanel();
            rbnMissingAssociatedProject = new RibbonWarningMessage();
            menuStrip1.SuspendLayout();
            toolStripContainer1.ContentPanel.SuspendLayout();
            toolStripContainer1.TopToolStripPanel.SuspendLayout();
            toolStripContainer1.SuspendLayout();
            ((ISupportInitialize)uiSplitContainer).BeginInit();
            uiSplitContainer.Panel1.SuspendLayout();
            uiSplitContainer.Panel2.SuspendLayout();
            uiSplitContainer.SuspendLayout();
            toolStrip1.SuspendLayout();
            ((ISupportInitialize)theme).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new ToolStripItem[] { projectToolStripMenuItem, toolStripMenuItem1, viewToolStripMenuItem });
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Padding = new Padding(4, 2, 0, 2);
            menuStrip1.Size = new Size(714, 24);
            menuStrip1.TabIndex = 7;
            menuStrip1.Text = "menuStrip1";
            theme.SetThemeForeColor(menuStrip1, "text_normal");
            menuStrip1.Visible = false;
            // 
            // projectToolStripMenuItem
            // 
            projectToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { openOutputProject });
            projectToolStripMenuItem.MergeAction = MergeAction.MatchOnly;
            projectToolStripMenuItem.Name = "projectToolStripMenuItem";
            projectToolStripMenuItem.Size = new Size(56, 20);
            projectToolStripMenuItem.Text = "Pro&ject";
            theme.SetThemeForeColor(projectToolStripMenuItem, "text_normal");
            // 
            // openOutputProject
            // 
            openOutputProject.MergeAction = MergeAction.Insert;
            openOutputProject.MergeIndex = 2;
            openOutputProject.Name = "openOutputProject";
            openOutputProject.Size = new Size(202, 22);
            openOutputProject.Text = "Open output project: {0}";
            theme.SetThemeForeColor(openOutputProject, "text_normal");
            openOutputProject.Click += openOutputProjectToolStripMenuItem_Click;
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] { findToolStripMenuItem });
            toolStripMenuItem1.MergeAction = MergeAction.MatchOnly;
            toolStripMenuItem1.MergeIndex = 1;
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new Size(39, 20);
            toolStripMenuItem1.Text = "&Edit";
            theme.SetThemeForeColor(toolStripMenuItem1, "text_normal");
            // 
            // findToolStripMenuItem
            // 
            findToolStripMenuItem.Name = "findToolStripMenuItem";
            findToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.F;
            findToolStripMenuItem.Size = new Size(146, 22);
            findToolStripMenuItem.Text = "Find...";
            theme.SetThemeForeColor(findToolStripMenuItem, "text_normal");
            findToolStripMenuItem.Click += findToolStripMenuItem_Click;
            // 
            // viewToolStripMenuItem
            // 
            viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { zoomToolStripMenuItem, showWordParsesToolStripMenuItem, showExportTextPaneToolStripMenuItem, exportPaneViewToolStripMenuItem, displaySettingsToolStripMenuItem });
            viewToolStripMenuItem.MergeAction = MergeAction.Insert;
            viewToolStripMenuItem.MergeIndex = 2;
            viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            viewToolStripMenuItem.Size = new Size(44, 20);
            viewToolStripMenuItem.Text = "&View";
            theme.SetThemeForeColor(viewToolStripMenuItem, "text_normal");
            // 
            // zoomToolStripMenuItem
            // 
            zoomToolStripMenuItem.MergeAction = MergeAction.Insert;
            zoomToolStripMenuItem.MergeIndex = 1;
            zoomToolStripMenuItem.Name = "zoomToolStripMenuItem";
            zoomToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl + Plus/Minus/Zero";
            zoomToolStripMenuItem.Size = new Size(235, 22);
            zoomToolStripMenuItem.Text = "Zoom";
            theme.SetThemeForeColor(zoomToolStripMenuItem, "text_normal");
            // 
            // showWordParsesToolStripMenuItem
            // 
            showWordParsesToolStripMenuItem.Checked = true;
            showWordParsesToolStripMenuItem.CheckOnClick = true;
            showWordParsesToolStripMenuItem.CheckState = CheckState.Checked;
            showWordParsesToolStripMenuItem.Name = "showWordParsesToolStripMenuItem";
            showWordParsesToolStripMenuItem.Size = new Size(235, 22);
            showWordParsesToolStripMenuItem.Text = "Show word parses";
            theme.SetThemeForeColor(showWordParsesToolStripMenuItem, "text_normal");
            showWordParsesToolStripMenuItem.Click += showWordParsesToolStripMenuItem_Click;
            // 
            // showExportTextPaneToolStripMenuItem
            // 
            showExportTextPaneToolStripMenuItem.CheckOnClick = true;
            showExportTextPaneToolStripMenuItem.Name = "showExportTextPaneToolStripMenuItem";
            showExportTextPaneToolStripMenuItem.ShortcutKeys = Keys.F7;
            showExportTextPaneToolStripMenuItem.Size = new Size(235, 22);
            showExportTextPaneToolStripMenuItem.Text = "Show output text pane";
            theme.SetThemeForeColor(showExportTextPaneToolStripMenuItem, "text_normal");
            showExportTextPaneToolStripMenuItem.Click += showExportTextPaneToolStripMenuItem_Click;
            // 
            // exportPaneViewToolStripMenuItem
            // 
            exportPaneViewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { placeholderToolStripMenuItem });
            exportPaneViewToolStripMenuItem.Name = "exportPaneViewToolStripMenuItem";
            exportPaneViewToolStripMenuItem.Size = new Size(235, 22);
            exportPaneViewToolStripMenuItem.Text = "Output pane view";
            theme.SetThemeForeColor(exportPaneViewToolStripMenuItem, "text_normal");
            // 
            // placeholderToolStripMenuItem
            // 
            placeholderToolStripMenuItem.Name = "placeholderToolStripMenuItem";
            placeholderToolStripMenuItem.Size = new Size(144, 22);
            placeholderToolStripMenuItem.Text = "(placeholder)";
            theme.SetThemeForeColor(placeholderToolStripMenuItem, "text_normal");
            // 
            // displaySettingsToolStripMenuItem
            // 
            displaySettingsToolStripMenuItem.Name = "displaySettingsToolStripMenuItem";
            displaySettingsToolStripMenuItem.Size = new Size(235, 22);
            displaySettingsToolStripMenuItem.Text = "Interlinear display settings...";
            theme.SetThemeForeColor(displaySettingsToolStripMenuItem, "text_normal");
            displaySettingsToolStripMenuItem.Click += displaySettingsToolStripMenuItem_Click;
            // 
            // toolStripContainer1
            // 
            toolStripContainer1.ContentPanel.Controls.Add(tableLayoutPanel1);
            toolStripContainer1.ContentPanel.Size = new Size(714, 315);
            theme.SetThemeForeColor(toolStripContainer1.ContentPanel, "text_normal");
            toolStripContainer1.Dock = DockStyle.Fill;
            toolStripContainer1.Location = new Point(0, 0);
            toolStripContainer1.Name = "toolStripContainer1";
            toolStripContainer1.Size = new Size(714, 340);
            toolStripContainer1.TabIndex = 9;
            toolStripContainer1.Text = "toolStripContainer1";
            toolStripContainer1.TopToolStripPanel.Controls.Add(toolStrip1);
            // 
            // uiSplitContainer
            // 
            uiSplitContainer.BorderStyle = BorderStyle.FixedSingle;
            uiSplitContainer.Dock = DockStyle.Fill;
            uiSplitContainer.Location = new Point(3, 29);
            uiSplitContainer.Name = "uiSplitContainer";
            uiSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            uiSplitContainer.Panel1.Controls.Add(uiXmlDisplayControl);
            theme.SetThemeForeColor(uiSplitContainer.Panel1, "text_normal");
            uiSplitContainer.Panel2.Controls.Add(uiExportScriptureEditorControl);
            theme.SetThemeForeColor(uiSplitContainer.Panel2, "text_normal");
            uiSplitContainer.Panel2Collapsed = true;
            uiSplitContainer.Size = new Size(708, 283);
            uiSplitContainer.SplitterDistance = 147;
            uiSplitContainer.TabIndex = 1;
            theme.SetThemeForeColor(uiSplitContainer, "text_normal");
            // 
            // uiXmlDisplayControl
            // 
            uiXmlDisplayControl.BackColor = Color.White;
            uiXmlDisplayControl.Dock = DockStyle.Fill;
            uiXmlDisplayControl.Location = new Point(0, 0);
            uiXmlDisplayControl.Margin = new Padding(2);
            uiXmlDisplayControl.Name = "uiXmlDisplayControl";
            uiXmlDisplayControl.Size = new Size(706, 281);
            uiXmlDisplayControl.TabIndex = 0;
            // 
            // uiExportScriptureEditorControl
            // 
            uiExportScriptureEditorControl.Dock = DockStyle.Fill;
            uiExportScriptureEditorControl.Location = new Point(0, 0);
            uiExportScriptureEditorControl.Name = "uiExportScriptureEditorControl";
            uiExportScriptureEditorControl.Size = new Size(148, 44);
            uiExportScriptureEditorControl.TabIndex = 0;
            theme.SetThemeForeColor(uiExportScriptureEditorControl, "text_normal");
            // 
            // toolStrip1
            // 
            toolStrip1.Dock = DockStyle.None;
            toolStrip1.GripStyle = ToolStripGripStyle.Hidden;
            toolStrip1.Items.AddRange(new ToolStripItem[] { uiApproveVerse, toolStripSeparator2, uiNextUnapproved, toolStripSeparator4, uiExportToText, toolStripSeparator1, uiEditText });
            toolStrip1.Location = new Point(0, 0);
            toolStrip1.Name = "toolStrip1";
            toolStrip1.Size = new Size(714, 25);
            toolStrip1.Stretch = true;
            toolStrip1.TabIndex = 0;
            theme.SetThemeForeColor(toolStrip1, "text_normal");
            // 
            // uiApproveVerse
            // 
            uiApproveVerse.ImageTransparentColor = Color.Magenta;
            uiApproveVerse.Name = "uiApproveVerse";
            uiApproveVerse.Size = new Size(97, 22);
            uiApproveVerse.Text = "Approve glosses";
            theme.SetThemeForeColor(uiApproveVerse, "text_normal");
            uiApproveVerse.ToolTipText = "Approve verse glosses and accept all guesses";
            uiApproveVerse.Click += uiApproveVerse_Click;
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(6, 25);
            // 
            // uiNextUnapproved
            // 
            uiNextUnapproved.Image = (Image)resources.GetObject("uiNextUnapproved.Image");
            uiNextUnapproved.ImageTransparentColor = Color.Magenta;
            uiNextUnapproved.Name = "uiNextUnapproved";
            uiNextUnapproved.Size = new Size(150, 22);
            uiNextUnapproved.Text = "Next Unapproved Verse";
            theme.SetThemeForeColor(uiNextUnapproved, "text_normal");
            uiNextUnapproved.ToolTipText = "Go to next unapproved verse";
            uiNextUnapproved.Click += uiNextUnapproved_Click;
            // 
            // toolStripSeparator4
            // 
            toolStripSeparator4.Name = "toolStripSeparator4";
            toolStripSeparator4.Size = new Size(6, 25);
            // 
            // uiExportToText
            // 
            uiExportToText.DisplayStyle = ToolStripItemDisplayStyle.Text;
            uiExportToText.Image = (Image)resources.GetObject("uiExportToText.Image");
            uiExportToText.ImageTransparentColor = Color.Magenta;
            uiExportToText.Name = "uiExportToText";
            uiExportToText.Size = new Size(23, 22);
            theme.SetThemeForeColor(uiExportToText, "text_normal");
            uiExportToText.ToolTipText = "Output glossed text to project";
            uiExportToText.Click += uiExportToText_Click;
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(6, 25);
            // 
            // uiEditText
            // 
            uiEditText.DisplayStyle = ToolStripItemDisplayStyle.Text;
            uiEditText.Image = (Image)resources.GetObject("uiEditText.Image");
            uiEditText.ImageTransparentColor = Color.Magenta;
            uiEditText.Name = "uiEditText";
            uiEditText.Size = new Size(23, 22);
            theme.SetThemeForeColor(uiEditText, "text_normal");
            uiEditText.ToolTipText = "Edit current chapter of project text";
            uiEditText.Click += uiEditText_Click;
            // 
            // uiCheckMarkImageList
            // 
            uiCheckMarkImageList.ImageStream = (ImageListStreamer)resources.GetObject("uiCheckMarkImageList.ImageStream");
            uiCheckMarkImageList.TransparentColor = Color.Transparent;
            uiCheckMarkImageList.Images.SetKeyName(0, "checkmarkempty16.png");
            uiCheckMarkImageList.Images.SetKeyName(1, "checkmark16.png");
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(uiSplitContainer, 0, 1);
            tableLayoutPanel1.Controls.Add(rbnMissingAssociatedProject, 0, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(714, 315);
            tableLayoutPanel1.TabIndex = 2;
            theme.SetThemeForeColor(tableLayoutPanel1, "text_normal");
            // 
            // rbnMissingAssociatedProject
            // 
            rbnMissingAssociatedProject.AutoDismissMilliseconds = 0;
            rbnMissingAssociatedProject.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            rbnMissingAssociatedProject.Dock = DockStyle.Fill;
            rbnMissingAssociatedProject.Location = new Point(0, 0);
            rbnMissingAssociatedProject.MessageType = RibbonMessageType.Warning;
            rbnMissingAssociatedProject.Name = "rbnMissingAssociatedProject";
            rbnMissingAssociatedProject.Size = new Size(714, 26);
            rbnMissingAssociatedProject.TabIndex = 2;
            rbnMissingAssociatedProject.UnderlineLinksWhenHoverOverLabel = true;
            rbnMissingAssociatedProject.LinkClicked += RbnMissingAssociatedProject_LinkClicked;
            // 
            // InterlinearForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(714, 340);
            Controls.Add(toolStripContainer1);
            Controls.Add(menuStrip1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(2);
            Name = "InterlinearForm";
            Text = "Interlinear";
            FormClosing += InterlinearForm_FormClosing;
            FormClosed += InterlinearForm_FormClosed;
            KeyDown += InterlinearForm_KeyDown;
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            toolStripContainer1.ContentPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            toolStripContainer1.TopToolStripPanel.PerformLayout();
            toolStripContainer1.ResumeLayout(false);
            toolStripContainer1.PerformLayout();
            uiSplitContainer.Panel1.ResumeLayout(false);
            uiSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)uiSplitContainer).EndInit();
            uiSplitContainer.ResumeLayout(false);
            toolStrip1.ResumeLayout(false);
            toolStrip1.PerformLayout();
            ((ISupportInitialize)theme).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #region Empty model text

        /// <summary>
        /// Stand-in model text used when glossing without a model project.
        /// </summary>
        private class EmptyModelText : ScrText
        {
            /// <summary>
            /// Gives the empty model the setup's model id and name, a file manager with no files,
            /// new settings, and an "en" writing system with NFC normalization;
            /// CreateEmptyModelText then sets the real language id and direction.
            /// </summary>
            public EmptyModelText(InterlinearSetup setup)
                : base(RegistrationInfo.DefaultUser)
            {
                cachedGuid = setup.MdlScrTextId;
                cachedFileManager.Set(new EmptyFileManager(this));
                cachedSettings.Set(new ProjectSettings(this, true));
                projectName.ShortName = setup.MdlScrTextName;
                var writingSystem = new SIL.WritingSystems.WritingSystemDefinition("en");
                cachedLanguageEngine.Set(new ScrLanguage(writingSystem, ProjectNormalization.NFC, this));
            }
        }

        /// <summary>
        /// File manager for the empty model text; it holds no files.
        /// </summary>
        private class EmptyFileManager : ProjectFileManager
        {
            /// <summary>
            /// Passes null as the second base argument; every override below answers without
            /// touching the disk.
            /// </summary>
            public EmptyFileManager(ScrText scrText)
                : base(scrText, null)
            {
            }

            /// <summary>
            /// Reports the project as not writable.
            /// </summary>
            public override bool IsWritable => false;

            /// <summary>
            /// Every path is reported missing, so callers that check Exists do not reach the open
            /// methods, which throw.
            /// </summary>
            public override bool Exists(string relFilePath) => false;

            /// <summary>
            /// Delete, move, copy, backup write and SetXml do nothing.
            /// </summary>
            public override void Delete(string relFilePath)
            {
            }

            public override void DeleteDirectory(string relDirPath)
            {
            }

            public override void MoveFile(string relFilePath, string newRelPath)
            {
            }

            public override void CopyFile(string absSourceFilePath, string dstRelPath)
            {
            }

            /// <summary>
            /// The empty model text has no files or directories to list.
            /// </summary>
            public override IEnumerable<string> ProjectFiles(string searchPattern, string relDirPath = null)
            {
                return Enumerable.Empty<string>();
            }

            public override IEnumerable<string> ProjectDirectories(string searchPattern, string relDirPath = null)
            {
                return Enumerable.Empty<string>();
            }

            public override void WriteFileCreatingBackup(string relFilePath, Action<string> writeFile, Action<string> validateFile = null)
            {
            }

            /// <summary>
            /// Every open method throws NotSupportedException.
            /// </summary>
            public override TextReader OpenFileForRead(string relFilePath, System.Text.Encoding encoding = null)
            {
                throw new NotSupportedException();
            }

            public override BinaryReader OpenFileForByteRead(string relFilePath)
            {
                throw new NotSupportedException();
            }

            public override XmlTextReader OpenFileForXmlRead(string relFilePath)
            {
                throw new NotSupportedException();
            }

            public override TextWriter OpenFileForWrite(string relFilePath, System.Text.Encoding encoding = null)
            {
                throw new NotSupportedException();
            }

            public override BinaryWriter OpenFileForByteWrite(string relFilePath)
            {
                throw new NotSupportedException();
            }

            public override void SetXml<T>(T obj, string relFilePath)
            {
            }

            /// <summary>
            /// No stored XML exists, so the default value of T is returned.
            /// </summary>
            public override T GetXml<T>(string relFilePath)
            {
                return default(T);
            }

            /// <summary>
            /// No files exist, so no write time can be given.
            /// </summary>
            public override DateTime GetLastWriteTime(string relFilePath)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Unlike the other write methods, creating a directory throws instead of doing
            /// nothing.
            /// </summary>
            public override void CreateDirIfNotExist(string relDirPath)
            {
                throw new NotSupportedException();
            }

            public override string MakeSureFigureIsAccessible(string fileName)
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}

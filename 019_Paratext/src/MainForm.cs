using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Paratext.Base;
using PtxUtils.Extensions;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Base.Themes;
using Paratext.Base.Themes.DockingTheme;
using Paratext.Base.CommonForms;
using Paratext.Base.ProjectComments;
using Paratext.Data.Themes;
using System.Security.Cryptography;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Users;
using System.Threading;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using Paratext.FormattedEditor;
using Paratext.Data.Find;
using Paratext.Data.Terms;
using Paratext.PTLive;
using Paratext.ProjectComments;
using Paratext.Properties;
using Paratext.ScriptureBurrito;
using Paratext.SourceLanguageTools;
using Paratext.Terms;
using Paratext.ToolsMenu;
using Paratext.ProjectMenu;
using PtxUtils.Http;
using SIL.Scripture;
using SIL.Windows.Forms.Scripture;
using NetLoc;
using Paratext.SubsystemInterfaces;
using HelpSystem;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Base.ParatextWindows;
using Paratext.Base.MegaMenu;
using Paratext.Data.Repository;
using Paratext.Data.Languages;
using Paratext.Data.Checking;
using WeifenLuo.WinFormsUI.Docking;
#if DEBUG
using System.Resources;
#endif

namespace Paratext
{
    /// <summary>
    /// The main window of the program. It hosts the menus, the toolbar and the docked windows.
    /// </summary>
    public partial class MainForm : ParatextSnappingForm, ParatextMainWindow, IMessageFilter, IUpdateMenus,
        IWindowMenuProvider, IActiveWindowProvider, IWindowLayoutHandler
    {
        private static bool advancedLogging;
        private readonly CustomWindowTitleBar titleBar;

        
        private readonly Paratext.Base.ParatextWindows.WindowManagerHelper windowHelper;

        private bool uiToolStripMerged;
        
        private bool correctingChapterization;
        private bool saveAllInProgress;
        private bool paratextUpdateDownloaded;

        private RESTClient translationClient;

        private bool ignoreMenuKeyUp;

        private IHelpEditorWindow helpEditor;

        /// <summary>
        /// Gets the MainForm instance, used a singleton
        /// </summary>
        public static MainForm Current { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether to log to a log file with much more information
        /// </summary>
        public static bool AdvancedLogging
        {
            get
            {
                return advancedLogging;
            }
            set
            {
                advancedLogging = value;
                if (advancedLogging)
                {
                    if (Settings.Default.AdvanceLoggingStartDate == default(DateTime))
                    {
                        Settings.Default.AdvanceLoggingStartDate = DateTime.Now;
                        Settings.Default.SafeSave();
                    }
                }
                else
                {
                    Settings.Default.AdvanceLoggingStartDate = default(DateTime);
                    Settings.Default.SafeSave();
                }
                EditUndoRedoHelper.traceSwitch.Enabled = advancedLogging;
                Paratext.Data.Repository.Hg.ExhaustiveDebugging.Enabled = advancedLogging;
                Paratext.Data.WriteLockManager.ExhaustiveDebugging = advancedLogging;
                LogTraceListener.flushSwitch.Enabled = advancedLogging;
                Progress.ExhaustiveDebugging.Enabled = advancedLogging;
            }
        }

        
        /// <summary>
        /// This class encapsulates all the collection semantics on open windows.
        /// </summary>
        public WindowCollection Windows { get; }

        private IContainer components;
        private bool verseUpdateInProgress;
        
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem newProjectToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem saveAllToolStripMenuItem;
        private ToolStripMenuItem layoutToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem saveTextCombinationToolStripMenuItem;
        private ToolStripMenuItem contentsIndexSearchToolStripMenuItem;
        private ToolStripMenuItem reportAProblemToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem12;
        private ToolStripMenuItem aboutParatextToolStripMenuItem;
        private MenuItemWithPill installResourcesToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator uiFileOpenSeparator;
        private System.Windows.Forms.Timer uiCrashRecoveryTimer;
        private MenuItemWithPill sendReceiveToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem goXXXXToolStripMenuItem;
        private ToolTip uiToolTip;
        private ToolStripMenuItem uiHelpCheckUpdates;
        private System.Windows.Forms.Timer uiAutoupdateTimer;
        private BinaryMenuItem enableAutomaticUpdatesToolStripMenuItem;
        private FocusingToolStrip uiToolStrip;
        private ToolStripSplitButton backToolStripSplitButton;
        private ToolStripSplitButton forwardToolStripSplitButton;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripButton openToolStripButton;
        private ToolStripButton saveToolStripButton;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripSplitButton uiScrollGroup;
        private ToolStripComboBox uiCurrentText;
        private ToolStripVerseControl uiVerseControlHost;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripButton sltToolStripButton;
        private ToolStripButton uiParallelPassagesButton;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripButton uiShareChangesToolbarButton;
        private System.Windows.Forms.Timer uiUploadUsageDataTimer;
        private NotifyIcon uiUserNotifyIcon;
        private ToolStripSplitButton uiPTLiveButton;
        private ToolStripMenuItem moreCombinationsToolStripMenuItem;
        private ToolStripMenuItem manageLayoutsToolStripMenuItem;
        protected DockPanel dockPanel;
        private ToolStripMenuItem deleteEntireProjectToolStripMenuItem;
        private ThemeExtender theme;
        private ToolStripMenuItem optionsToolStripMenuItem;
        private ToolStripMenuItem advancedToolStripMenuItem;
        private ToolStripMenuItem backupToFileToolStripMenuItem;
        private ToolStripMenuItem restoreFromFileToolStripMenuItem;
        private ToolStripMenuItem viewBackupLogToolStripMenuItem;
        private ToolStripMenuItem supportAndDevelopmentToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator14;
        private ToolStripMenuItem releaseStageToolStripMenuItem;
        private ToolStripMenuItem uiReleaseStageNormal;
        private ToolStripMenuItem uiReleaseStageBeta;
        private ToolStripMenuItem traceLogToolStripMenuItem;
        private ToolStripMenuItem traceMemToolStripMenuItem;
        private ToolStripMenuItem debugConsoleToolStripMenuItem;
        private ToolStripMenuItem getSystemInformationToolStripMenuItem;
        private ToolStripMenuItem uploadUsageDataToolStripMenuItem;
        private ToolStripMenuItem importProjectFromURLToolStripMenuItem;
        private ToolStripMenuItem fixCaseFoldingProblemToolStripMenuItem;
        private ToolStripMenuItem checkForPossibleGlossDataLossToolStripMenuItem;
        private ToolStripMenuItem fixExtraHeadRevisionsToolStripMenuItem;
        private ToolStripMenuItem fixMissingProgressRevisionsToolStripMenuItem;
        private ToolStripMenuItem deleteAllConflictsToolStripMenuItem;
        private ToolStripMenuItem deleteAllDuplicatedNotesToolStripMenuItem;
        private ToolStripMenuItem selectServerGroup;
        private ToolStripMenuItem productionServerMenuItem;
        private ToolStripMenuItem qualityAssuranceServerMenuItem;
        private ToolStripMenuItem developmentServerMenuItem;
        private ToolStripMenuItem dblOverridesGroup;
        private ToolStripMenuItem dblOverrideServerMenuItem;
        private ToolStripMenuItem dblApiOverrideMenuItem;
        private ToolStripMenuItem studyBible;
        private ToolStripMenuItem studyBibleLog;
        private ToolStripMenuItem studyBibleRevert;
        private ToolStripMenuItem studyBibleRemoveDuplicates;
        private ToolStripMenuItem accessLogosResourcesToolStripMenuItem;
        private ToolStripMenuItem helpChangeRegistration;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem regexPalToolStripMenuItem;
        private ToolStripMenuItem localizationToolStripMenuItem;
        private ToolStripMenuItem copyGlossesToProjectToolStripMenuItem;
        private ToolStripMenuItem createEncodedOfflineUserListToolStripMenuItem;
        private ToolStripSeparator tsSepExport;
        private ToolStripMenuItem uiEnableDBLColumnSR;
        private ToolStripSeparator toolStripSeparator18;
        private ToolStripMenuItem importBTListToolStripMenuItem;
        private ToolStripMenuItem importTNENotesToolStripMenuItem;
        private ToolStripMenuItem importIntoGToolStripMenuItem;
        private ToolStripMenuItem publishAcceptedGlobalConsultantNotesToolStripMenuItem;
        private ToolStripSeparator tsSepDebugTools;
        private ToolStripMenuItem pluginManagerToolStripMenuItem;
        private ToolStripMenuItem diagnosticsSubMenu;
        private ToolStripMenuItem validateProjectsToolStripMenuItem;
        private ToolStripMenuItem verifyProjectRepositoriesToolStripMenuItem;
        private ToolStripMenuItem enableGeckoDebugging;
        private ToolStripMenuItem uiToolsAdvancedDisplayUsage;
        private ToolStripMenuItem listToolStripMenuItem;
        private ParatextDockingTheme paratextDockingTheme;
        private ToolStripMenuItem keyboardToolStripMenuItem; 
        private ToolStripMenuItem studyBibleVerseLog;
        private ToolStripMenuItem paratext8SavedLayoutsToolStripMenuItem;
        private ToolStripMenuItem sharedLayoutsToolStripMenuItem;
        private BinaryMenuItem fullMenusToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripSeparator toolStripMenuItem6;
        private RibbonWarningMessage rbnInformationMessage;
        private MaxWidthMenuItem windowToolStripMenuItem;
        private ToolStripMenuItem undoMoveToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem goToBookToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem moreWindowsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem closeAllToolStripMenuItem;
        private ToolStripMenuItem baseProjectPlansToolStripMenuItem;
        private ToolStripMenuItem advancedLoggingStatusMenuItem;
        private ToolStripMenuItem allowFirefoxMemoryManagementAtAllTimesToolStripMenuItem;
        private ToolStripMenuItem checkForLockedProjectsToolStripMenuItem;
        private ToolStripMenuItem consumeScriptureBurritoToolStripMenuItem;
        private ToolStripMenuItem uiHelpEditorMenuItem;
        private WindowLayoutMenuItem arrangeIntoColumnsToolStripMenuItem;
        private ToolStripMenuItem openTCMenuItem;
        private WindowLayoutMenuItem arrangeIntoRowsToolStripMenuItem;
        private ToolStripMenuItem testServerToolStripMenuItem;
        private ToolStripSeparator recentlyUsedSeparator;

        public bool VerseUpdateInProgress
        {
            get { return verseUpdateInProgress; }
            set { verseUpdateInProgress = value; }
        }

        public bool IgnoreNextMenuRequest
        {
            get 
            {
                var wasIgnoreMenu = ignoreMenuKeyUp;
                ignoreMenuKeyUp = false;
                return wasIgnoreMenu;
            }
        }

        /// <summary>
        /// Calls to set this property are cached by the window manager helper to prevent unnecessary spamming of events
        /// Note: this property is called regularly by updateState, so beware of calling updateState too often
        /// </summary>
        public ScrText Project
        {
            get { return windowHelper.Project; }
            set { windowHelper.Project = value; }
        }

        public string ActiveScriptureTextName
        {
            get
            {
                if (ActiveScriptureText == null)
                    return "";
                return ActiveScriptureText.Name;
            }
        }

        public virtual ScrText ActiveScriptureText
        {
            get { return ActiveWindow == null ? null : ActiveWindow.ScriptureText; }
        }

        private static bool AreSourceLanguageResourcesAvailable(bool includeBasicTier)
        {
            if (includeBasicTier)
            {
                return (ScrTextCollection.IsPresent("HEB", false) && ScrTextCollection.IsPresent("GRK", false)) ||
                    (ScrTextCollection.IsPresent("OHEB", false) && ScrTextCollection.IsPresent("OGRK", false));
            }
            return ScrTextCollection.IsPresent("HEB", false) && ScrTextCollection.IsPresent("GRK", false);
        }

        public event Action MenuMDIMergeFinished;

        public MainForm()
        {
            RightToLeftLayout = Localizer.RightToLeft;
            RightToLeft = RightToLeftLayout ? RightToLeft.Yes : RightToLeft.No;

            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();
            ParatextLocalizer.Ctrl(this);
            // ParatextBase.MainWindow is told at once: this form is not among the open forms until shown
            Current = this;
            global::ParatextBase.MainWindow.Current = this;

            HelpSystemAccess.HelpManager.WindowMenuProvider = this;
            HelpSystemAccess.HelpManager.ShowFeedbackFormCallback = showHelpFeedbackForm;

            dockPanel.DocumentStyle = DocumentStyle.DockingWindow;
            dockPanel.BackColor = Theme.Current.GetColor("line_darker_gray");

            Windows = new WindowCollection(this, dockPanel);
            Windows.ReferenceChanged += WindowsReferenceChanged;
            Windows.ActiveContentChanged += Windows_ActiveContentChanged;
          
            // titleBar.Customize() must follow all form initialization, and must precede SetCaption() call. 
            titleBar = CustomWindowTitleBar.Customize(this, addHelpControl: true, showGenericTitleBar: false);
            titleBar.SetMenu(menuStrip1);

            windowHelper = new Paratext.Base.ParatextWindows.WindowManagerHelper(this, uiScrollGroup, backToolStripSplitButton, forwardToolStripSplitButton, uiCurrentText, uiVerseControlHost);
            SetWindowCaption();

            FormAcceleratorFixer.Register(this); 

            Localizer.Default.SetIcon(Icon);
            HelpSystemAccess.HelpManager.FormIcon = Icon;

            FocusSharer.Instance.ReferenceReceived += FocusSharer_ReferenceReceived;
            ScrTextCollection.ScrTextChapterizationError += ScrTextCollection_ScrTextChapterizationError;
            ParatextCommentManagerUI.RequestVerseHistory += RequestVerseHistory;
            CommentListForm.RequestVerseHistory += RequestVerseHistory;

            PTLiveControlCentre.Default = new PTLiveControlCentre();
            PTLiveButtonActions.Default = new PTLiveButtonActions(uiPTLiveButton);

            // for a ctrl+alt+click, we need to ignore the next alt key up that is
            // going to fire. This prevents the menu from activating after the
            // ctrl+alt+click and key up.
            Application.AddMessageFilter(this);

            uiVerseControlHost.VerseControl.InvalidReferencePasted += ShowInvalidReferenceBanner;

            recentlyUsedLayouts = new RecentlyUsedLayouts(Settings.Default.RecentlyUsedLayouts ?? "");

            // done last, after all UI constructed, so that responses will all use initialized state
            UpdateState();
        }

        private readonly RecentlyUsedLayouts recentlyUsedLayouts;

        /// <summary>
        /// Processes WM_NCACTIVATE messages to allo the form to behave
        /// when using keyboard shortcuts. 
        /// </summary>
        /// <param name="m">Message To Process</param>
        protected override void WndProc(ref Message m)
        {
            // some window messages we do not want to see
            if (titleBar == null || !titleBar.HandleWndProc(ref m))
                base.WndProc(ref m);
        }

        protected override void OnSizeChanged(EventArgs e) {
            SuspendLayout();

            // Suspend the layout of the dock panel
            if (dockPanel.Theme != null) {
                dockPanel.SuspendLayout(true);
            }

            base.OnSizeChanged(e);

            // Resume the layout of the dock panel
            if (dockPanel.Theme != null) {
                dockPanel.ResumeLayout(true, true);
            }

            ResumeLayout(true);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (titleBar != null && msg.Msg == Win32.WM_KEYDOWN && keyData == Keys.F1 &&
                titleBar.MoveToHelpSearch())
            {
                return true;
            }
            if (ParatextBase.VerseShortCuts.ProcessVerseShortCuts(ref msg, keyData, this, VerseControl))
                return true;

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
        }

        public Paratext.Base.ParatextWindows.WindowCollectionBase BaseWindows => Windows;

        #region IActiveWindowProvider

        public IEnumerable<ParatextWindow> ParatextWindows => Windows.ParatextWindows;

        #endregion

        #region IWindowMenuProvider

        public bool IsVerseListEmpty => Windows.ListWindow?.IsVerseListEmpty ?? false;

        public static IEnumerable<ScrText> GetEditableProjects(IEnumerable<ParatextWindow> windows)
        {
            if (windows != null)
            {
                foreach (ParatextWindow window in windows)
                {
                    var scrText = window?.ScriptureText;
                    if (scrText != null && !scrText.IsResourceProject && window.ScriptureText.Permissions.HaveRoleNotObserver)
                    {
                        yield return scrText;
                    }
                }
            }
        }

        public IEnumerable<ScrText> OpenEditableProjects => GetEditableProjects(Windows.ParatextWindows).Distinct();

        public VerseRef Reference
        {
            get
            {
                if (VerseControl == null)
                    return new VerseRef("MAT 1:1", ScrVers.English);
                VerseRef vRef = VerseControl.VerseRef.ToVerseRef();
                if (vRef.IsDefault || !vRef.Valid)
                    vRef = new VerseRef("MAT 1:1", ScrVers.English);
                return vRef;
            }
        }

        public IEnumerable<ScrText> AvailableDictionaries => modSLT.GetAvailableDictionaries();

        public void SendVerseList(string headerStr, ListWindowLoadType loadType, List<ScriptureSelection> selections, ParatextWindow window)
        {
            IListWindow listWindow = Windows.FindOrCreateListWindow(true);
            var verseListItems = selections.Select(selection => new VerseListItem(selection, "", VerseListItemType.Default)).ToList();
            listWindow.LoadFindResults(new SendVerseListHandler(headerStr), verseListItems, loadType,
                window.ScriptureText, window, Settings.Default.List_UseQuickMode);
        }

        public void AddToProjectBiblicalTerms(ScrText scrText, string lemma, string transliteration, string gloss, List<string> categoryIds, List<VerseRef> references)
        {
            var term = new Term
                {
                    Id = lemma,
                    LocalGloss = gloss,
                    Transliteration = transliteration,
                    CategoryIds = categoryIds,
                };
            BiblicalTerms biblicalTermsList = BiblicalTerms.GetProjectBiblicalTerms(scrText);
            using (ITermEditWindow termEditWindow = BiblicalTermsAccess.CreateTermEditWindow(true, gloss, term, biblicalTermsList))
            {
                termEditWindow.References = references;
                termEditWindow.ShowModalWindow();
            }
        }

        public void DisplayReference(ParatextWindow callingWindow, ScrText scrText, VerseRef verseRef, bool makeScrolledWindowActive)
        {
            if (scrText.Settings.TranslationInfo.Type.IsScripture())
                Windows.FindOrCreateTextWindow(scrText, verseRef, true, makeScrolledWindowActive);
            Windows.GotoReference(verseRef, callingWindow, true);
        }

        public void MoveToHelpSearch() => titleBar?.MoveToHelpSearch();

        public void OpenNotesWindowFor(ScrText project, VerseRef desiredStartingRef) => Windows.FindOrCreateNotesWindow(project, desiredStartingRef);

        public ScrText FindDictionary(string name) => modSLT.FindDictionary(name);

        public void GoDictionary(string databaseName, string entry) => modSLT.GoDictionary(databaseName, entry, null);

        #endregion

        public void OpenProject()
        {
            openToolStripMenuItem_Click(null, EventArgs.Empty);
        }

        public void SaveAll()
        {
            if (saveAllInProgress)
                return;

            try
            {
                saveAllInProgress = true;
                Windows.SaveAllWindows();
                SaveState();
            }
            finally
            {
                saveAllInProgress = false;
            }
        }

        public void ShowCommentList(string dialogCaption, bool setUnresolvedConflictFlag = false)
        {
            // Only offer projects that have notes or that are not resources.
            List<ScrText> scrTexts = ScrTextCollection.ScrTexts(IncludeProjects.UnloadedAndResources)
                .Where(s => CommentManager.CommentFileNames(s).Count > 0 || !s.IsResourceProject).ToList();

            // Pick a project to display comments for


            using (var dlgGetScrText = new SelectScrTextsForm(dialogCaption, scrTexts, new List<ScrText>() { ActiveScriptureText }, 
                true, false))
            {
                dlgGetScrText.AllowMultipleSelections = true;
                dlgGetScrText.DisplayProjectFilters = false;
                if (dlgGetScrText.ShowDialog() == DialogResult.OK && dlgGetScrText.Selections.Count > 0)
                {
                    ProjectComments.CommentListForm w = Windows.OpenNotesWindow(dlgGetScrText.Selections);
                    if (setUnresolvedConflictFlag)
                    {
                        w.SetUnresolvedFilterWithTags(new List<CommentTag>
                        {
                            CommentTag.ConflictTag
                        });
                    }
                }
            }
        }

        public void ShowProjectProperties(ScrText scrText, int tabIndex = 0)
        {
            if (scrText == null)
                return;

            if (PTLiveControlCentre.Default.GetManager(scrText) != null)
            {
                Alert.Show(string.Format(Localizer.Str("MainForm_1", "You cannot edit the properties of the {0} project while it is being shared with Paratext Live."), scrText.Name), Localizer.Str("MainForm_2", "Project Properties"));
                return;
            }
            if (!scrText.PersistChanges(false))
                return;

            using (var projectPropertiesForm = new ProjectPropertiesForm(
                scrText.GetJoinedText(Reference.BookNum),
                ProjectPropertiesForm.InitialTab.Default,
                false))
            {
                projectPropertiesForm.IndexOfTabToShow = tabIndex;
                projectPropertiesForm.ShowDialog();
            }
        }

        public void DisplayLanguageSettingsTool(ScrText scrText, string displayTab)
        {
            string oldFontName = scrText.Language.FontName;
            int oldFontSize = scrText.Language.FontSize;
            ScrLanguage language;
            if ((scrText.Settings.DelegatedText && (scrText.Settings.TranslationInfo.BaseScrText != null)))
            {
                language = scrText.Settings.TranslationInfo.BaseScrText.Language;
            }
            else
            {
                int bookNum = Reference.BookNum;

                var book = scrText.GetJoinedText(bookNum);
                language = book.Language;
            }
            using (var form = new LanguageSettingsForm(language, scrText, true, null, null, false, true, null))
            {
                if (displayTab != null)
                    form.SetSelectedTabPage(displayTab);
                if (form.ShowDialog() == DialogResult.OK)
                {
                    // Don't want strange interactions between the LanguageSettingsForm opening dialogs and
                    // recovery while the user is dithering about details.
                    ProgressUtils.InvokeLaterOnUIThread(() =>
                    {
                        try
                        {
                            uiCrashRecoveryTimer.Enabled = false;
                            // Notify open windows of possible font change
                            if (!oldFontName.Equals(scrText.Language.FontName) || oldFontSize != scrText.Language.FontSize)
                            {
                                if (!scrText.IsResourceProject)
                                {
                                    // Reset our default zoom states
                                    DefaultZoomMemento.ResetZoom(scrText);

                                    // Automatically save to disk on admin machines
                                    if (scrText.Permissions.AmAdministrator)
                                    {
                                        scrText.Save();
                                        Settings.Default.SafeSave();
                                    }
                                }
                            }
                        }
                        finally
                        {
                            uiCrashRecoveryTimer.Enabled = true;
                        }
                    });
                }
            }
        }
    }
}

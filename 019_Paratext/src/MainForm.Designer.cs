namespace Paratext
{
    partial class MainForm
    {
        // Names that the Window and Layout menus give the items they build (see UpdateMenuStatus); never shown.
        private System.Windows.Forms.ToolStripMenuItem projectWindowName;
        private System.Windows.Forms.ToolStripMenuItem sharedTextCombinationMenuItem;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.uiToolStrip = new PtxUtils.UI.Winforms.FocusingToolStrip();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.advancedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.supportAndDevelopmentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.releaseStageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.diagnosticsSubMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.selectServerGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.dblOverridesGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.studyBible = new System.Windows.Forms.ToolStripMenuItem();
            this.layoutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.windowToolStripMenuItem = new Paratext.Base.MegaMenu.MaxWidthMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openTCMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uiFileOpenSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.saveAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.sendReceiveToolStripMenuItem = new Paratext.Base.MegaMenu.MenuItemWithPill();
            this.installResourcesToolStripMenuItem = new Paratext.Base.MegaMenu.MenuItemWithPill();
            this.importProjectFromURLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.consumeScriptureBurritoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.backupToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.restoreFromFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewBackupLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteEntireProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSepExport = new System.Windows.Forms.ToolStripSeparator();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fullMenusToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.listToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.regexPalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.localizationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.keyboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pluginManagerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.accessLogosResourcesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyGlossesToProjectToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createEncodedOfflineUserListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.baseProjectPlansToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForLockedProjectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
            this.importBTListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importTNENotesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importIntoGToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.publishAcceptedGlobalConsultantNotesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uiEnableDBLColumnSR = new System.Windows.Forms.ToolStripMenuItem();
            this.uiHelpEditorMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tsSepDebugTools = new System.Windows.Forms.ToolStripSeparator();
            this.advancedLoggingStatusMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.traceLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.traceMemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.debugConsoleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.getSystemInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uploadUsageDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uiToolsAdvancedDisplayUsage = new System.Windows.Forms.ToolStripMenuItem();
            this.enableGeckoDebugging = new System.Windows.Forms.ToolStripMenuItem();
            this.allowFirefoxMemoryManagementAtAllTimesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.uiReleaseStageNormal = new System.Windows.Forms.ToolStripMenuItem();
            this.uiReleaseStageBeta = new System.Windows.Forms.ToolStripMenuItem();
            this.validateProjectsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.verifyProjectRepositoriesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fixCaseFoldingProblemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkForPossibleGlossDataLossToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fixExtraHeadRevisionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fixMissingProgressRevisionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteAllConflictsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteAllDuplicatedNotesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.productionServerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.qualityAssuranceServerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.developmentServerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.testServerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dblOverrideServerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dblApiOverrideMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.studyBibleLog = new System.Windows.Forms.ToolStripMenuItem();
            this.studyBibleVerseLog = new System.Windows.Forms.ToolStripMenuItem();
            this.studyBibleRevert = new System.Windows.Forms.ToolStripMenuItem();
            this.studyBibleRemoveDuplicates = new System.Windows.Forms.ToolStripMenuItem();
            this.recentlyUsedSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.saveTextCombinationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moreCombinationsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.paratext8SavedLayoutsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sharedLayoutsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.manageLayoutsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripSeparator();
            this.arrangeIntoColumnsToolStripMenuItem = new Paratext.Base.MegaMenu.WindowLayoutMenuItem();
            this.arrangeIntoRowsToolStripMenuItem = new Paratext.Base.MegaMenu.WindowLayoutMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.undoMoveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.goToBookToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.moreWindowsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contentsIndexSearchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.reportAProblemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uiHelpCheckUpdates = new System.Windows.Forms.ToolStripMenuItem();
            this.enableAutomaticUpdatesToolStripMenuItem = new Paratext.Base.MegaMenu.BinaryMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.helpChangeRegistration = new System.Windows.Forms.ToolStripMenuItem();
            this.goXXXXToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem12 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutParatextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.backToolStripSplitButton = new System.Windows.Forms.ToolStripSplitButton();
            this.forwardToolStripSplitButton = new System.Windows.Forms.ToolStripSplitButton();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.openToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.uiScrollGroup = new System.Windows.Forms.ToolStripSplitButton();
            this.uiCurrentText = new System.Windows.Forms.ToolStripComboBox();
            this.uiVerseControlHost = new SIL.Windows.Forms.Scripture.ToolStripVerseControl();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.sltToolStripButton = new System.Windows.Forms.ToolStripButton();
            this.uiParallelPassagesButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.uiShareChangesToolbarButton = new System.Windows.Forms.ToolStripButton();
            this.uiPTLiveButton = new System.Windows.Forms.ToolStripSplitButton();
            this.rbnInformationMessage = new Paratext.Base.RibbonWarningMessage();
            this.uiCrashRecoveryTimer = new System.Windows.Forms.Timer(this.components);
            this.uiAutoupdateTimer = new System.Windows.Forms.Timer(this.components);
            this.uiUploadUsageDataTimer = new System.Windows.Forms.Timer(this.components);
            this.uiUserNotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.uiToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.theme = new Paratext.Base.Themes.ThemeExtender();
            this.paratextDockingTheme = new Paratext.Base.Themes.DockingTheme.ParatextDockingTheme();
            this.menuStrip1.SuspendLayout();
            this.uiToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.layoutToolStripMenuItem,
            this.windowToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1008, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            this.theme.SetThemeForeColor(this.menuStrip1, "text_normal");
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newProjectToolStripMenuItem,
            this.openToolStripMenuItem,
            this.openTCMenuItem,
            this.uiFileOpenSeparator,
            this.saveAllToolStripMenuItem,
            this.toolStripSeparator2,
            this.sendReceiveToolStripMenuItem,
            this.installResourcesToolStripMenuItem,
            this.importProjectFromURLToolStripMenuItem,
            this.consumeScriptureBurritoToolStripMenuItem,
            this.toolStripSeparator4,
            this.backupToFileToolStripMenuItem,
            this.restoreFromFileToolStripMenuItem,
            this.viewBackupLogToolStripMenuItem,
            this.deleteEntireProjectToolStripMenuItem,
            this.tsSepExport,
            this.optionsToolStripMenuItem,
            this.fullMenusToolStripMenuItem,
            this.advancedToolStripMenuItem,
            this.toolStripSeparator1,
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Text = "&Paratext";
            this.theme.SetThemeForeColor(this.fileToolStripMenuItem, "text_normal");
            // 
            // advancedToolStripMenuItem
            // 
            this.advancedToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.listToolStripMenuItem,
            this.regexPalToolStripMenuItem,
            this.localizationToolStripMenuItem,
            this.keyboardToolStripMenuItem,
            this.pluginManagerToolStripMenuItem,
            this.accessLogosResourcesToolStripMenuItem,
            this.copyGlossesToProjectToolStripMenuItem,
            this.createEncodedOfflineUserListToolStripMenuItem,
            this.baseProjectPlansToolStripMenuItem,
            this.checkForLockedProjectsToolStripMenuItem,
            this.toolStripSeparator18,
            this.importBTListToolStripMenuItem,
            this.importTNENotesToolStripMenuItem,
            this.importIntoGToolStripMenuItem,
            this.publishAcceptedGlobalConsultantNotesToolStripMenuItem,
            this.uiEnableDBLColumnSR,
            this.uiHelpEditorMenuItem,
            this.tsSepDebugTools,
            this.supportAndDevelopmentToolStripMenuItem});
            this.advancedToolStripMenuItem.Name = "advancedToolStripMenuItem";
            this.advancedToolStripMenuItem.Text = "Advanced";
            this.theme.SetThemeForeColor(this.advancedToolStripMenuItem, "text_normal");
            // 
            // supportAndDevelopmentToolStripMenuItem
            // 
            this.supportAndDevelopmentToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.releaseStageToolStripMenuItem,
            this.advancedLoggingStatusMenuItem,
            this.traceLogToolStripMenuItem,
            this.traceMemToolStripMenuItem,
            this.debugConsoleToolStripMenuItem,
            this.getSystemInformationToolStripMenuItem,
            this.uploadUsageDataToolStripMenuItem,
            this.uiToolsAdvancedDisplayUsage,
            this.enableGeckoDebugging,
            this.allowFirefoxMemoryManagementAtAllTimesToolStripMenuItem,
            this.toolStripSeparator14,
            this.diagnosticsSubMenu,
            this.selectServerGroup,
            this.dblOverridesGroup,
            this.studyBible});
            this.supportAndDevelopmentToolStripMenuItem.Name = "supportAndDevelopmentToolStripMenuItem";
            this.supportAndDevelopmentToolStripMenuItem.Text = "Support and development";
            this.theme.SetThemeForeColor(this.supportAndDevelopmentToolStripMenuItem, "text_normal");
            // 
            // releaseStageToolStripMenuItem
            // 
            this.releaseStageToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uiReleaseStageNormal,
            this.uiReleaseStageBeta});
            this.releaseStageToolStripMenuItem.Name = "releaseStageToolStripMenuItem";
            this.releaseStageToolStripMenuItem.Text = "Release stage";
            this.theme.SetThemeForeColor(this.releaseStageToolStripMenuItem, "text_normal");
            // 
            // diagnosticsSubMenu
            // 
            this.diagnosticsSubMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.validateProjectsToolStripMenuItem,
            this.verifyProjectRepositoriesToolStripMenuItem,
            this.fixCaseFoldingProblemToolStripMenuItem,
            this.checkForPossibleGlossDataLossToolStripMenuItem,
            this.fixExtraHeadRevisionsToolStripMenuItem,
            this.fixMissingProgressRevisionsToolStripMenuItem,
            this.deleteAllConflictsToolStripMenuItem,
            this.deleteAllDuplicatedNotesToolStripMenuItem});
            this.diagnosticsSubMenu.Name = "diagnosticsSubMenu";
            this.diagnosticsSubMenu.Text = "Diagnostics";
            this.theme.SetThemeForeColor(this.diagnosticsSubMenu, "text_normal");
            // 
            // selectServerGroup
            // 
            this.selectServerGroup.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.productionServerMenuItem,
            this.qualityAssuranceServerMenuItem,
            this.developmentServerMenuItem,
            this.testServerToolStripMenuItem});
            this.selectServerGroup.Name = "selectServerGroup";
            this.selectServerGroup.Text = "Servers";
            this.theme.SetThemeForeColor(this.selectServerGroup, "text_normal");
            // 
            // dblOverridesGroup
            // 
            this.dblOverridesGroup.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dblOverrideServerMenuItem,
            this.dblApiOverrideMenuItem});
            this.dblOverridesGroup.Name = "dblOverridesGroup";
            this.dblOverridesGroup.Text = "DBL overrides";
            this.theme.SetThemeForeColor(this.dblOverridesGroup, "text_normal");
            // 
            // studyBible
            // 
            this.studyBible.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.studyBibleLog,
            this.studyBibleVerseLog,
            this.studyBibleRevert,
            this.studyBibleRemoveDuplicates});
            this.studyBible.Name = "studyBible";
            this.studyBible.Text = "Study Bible";
            this.theme.SetThemeForeColor(this.studyBible, "text_normal");
            // 
            // layoutToolStripMenuItem
            // 
            this.layoutToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.recentlyUsedSeparator,
            this.saveTextCombinationToolStripMenuItem,
            this.moreCombinationsToolStripMenuItem,
            this.paratext8SavedLayoutsToolStripMenuItem,
            this.sharedLayoutsToolStripMenuItem,
            this.manageLayoutsToolStripMenuItem,
            this.toolStripMenuItem4,
            this.arrangeIntoColumnsToolStripMenuItem,
            this.arrangeIntoRowsToolStripMenuItem,
            this.toolStripMenuItem5,
            this.undoMoveToolStripMenuItem});
            this.layoutToolStripMenuItem.Name = "layoutToolStripMenuItem";
            this.layoutToolStripMenuItem.Text = "&Layout";
            this.theme.SetThemeForeColor(this.layoutToolStripMenuItem, "text_normal");
            // 
            // windowToolStripMenuItem
            // 
            this.windowToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.closeAllToolStripMenuItem,
            this.toolStripMenuItem1,
            this.goToBookToolStripMenuItem,
            this.toolStripMenuItem2,
            this.moreWindowsToolStripMenuItem});
            this.windowToolStripMenuItem.Name = "windowToolStripMenuItem";
            this.windowToolStripMenuItem.Text = "&Window";
            this.theme.SetThemeForeColor(this.windowToolStripMenuItem, "text_normal");
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contentsIndexSearchToolStripMenuItem,
            this.toolStripMenuItem3,
            this.reportAProblemToolStripMenuItem,
            this.uiHelpCheckUpdates,
            this.enableAutomaticUpdatesToolStripMenuItem,
            this.toolStripMenuItem6,
            this.helpChangeRegistration,
            this.goXXXXToolStripMenuItem,
            this.toolStripMenuItem12,
            this.aboutParatextToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Text = "&Help";
            this.theme.SetThemeForeColor(this.helpToolStripMenuItem, "text_normal");
            // 
            // uiToolStrip
            // 
            this.uiToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.backToolStripSplitButton,
            this.forwardToolStripSplitButton,
            this.toolStripSeparator7,
            this.openToolStripButton,
            this.saveToolStripButton,
            this.toolStripSeparator12,
            this.uiScrollGroup,
            this.uiCurrentText,
            this.uiVerseControlHost,
            this.toolStripSeparator11,
            this.sltToolStripButton,
            this.uiParallelPassagesButton,
            this.toolStripSeparator9,
            this.uiShareChangesToolbarButton,
            this.uiPTLiveButton});
            this.uiToolStrip.Location = new System.Drawing.Point(0, 24);
            this.uiToolStrip.Name = "uiToolStrip";
            this.uiToolStrip.Size = new System.Drawing.Size(1008, 25);
            this.uiToolStrip.TabIndex = 1;
            this.uiToolStrip.Text = "uiToolStrip";
            this.theme.SetThemeBackColor(this.uiToolStrip, "background_control");
            // 
            // newProjectToolStripMenuItem
            // 
            this.newProjectToolStripMenuItem.Name = "newProjectToolStripMenuItem";
            this.newProjectToolStripMenuItem.Text = "New project...";
            this.theme.SetThemeForeColor(this.newProjectToolStripMenuItem, "text_normal");
            this.newProjectToolStripMenuItem.Click += new System.EventHandler(this.newProjectToolStripMenuItem_Click);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Text = "Open...";
            this.theme.SetThemeForeColor(this.openToolStripMenuItem, "text_normal");
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // openTCMenuItem
            // 
            this.openTCMenuItem.Name = "openTCMenuItem";
            this.openTCMenuItem.Text = "Open text collection...";
            this.theme.SetThemeForeColor(this.openTCMenuItem, "text_normal");
            this.openTCMenuItem.Click += new System.EventHandler(this.openTCMenuItem_Click);
            // 
            // uiFileOpenSeparator
            // 
            this.uiFileOpenSeparator.Name = "uiFileOpenSeparator";
            // 
            // saveAllToolStripMenuItem
            // 
            this.saveAllToolStripMenuItem.Name = "saveAllToolStripMenuItem";
            this.saveAllToolStripMenuItem.Text = "Save all";
            this.theme.SetThemeForeColor(this.saveAllToolStripMenuItem, "text_normal");
            this.saveAllToolStripMenuItem.Click += new System.EventHandler(this.saveAllToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // sendReceiveToolStripMenuItem
            // 
            this.sendReceiveToolStripMenuItem.Name = "sendReceiveToolStripMenuItem";
            this.sendReceiveToolStripMenuItem.Text = "Send/Receive projects...";
            this.theme.SetThemeForeColor(this.sendReceiveToolStripMenuItem, "text_normal");
            this.sendReceiveToolStripMenuItem.Click += new System.EventHandler(this.sendReceiveToolStripMenuItem_Click);
            // 
            // installResourcesToolStripMenuItem
            // 
            this.installResourcesToolStripMenuItem.Name = "installResourcesToolStripMenuItem";
            this.installResourcesToolStripMenuItem.Text = "Download/Install resources...";
            this.theme.SetThemeForeColor(this.installResourcesToolStripMenuItem, "text_normal");
            this.installResourcesToolStripMenuItem.Click += new System.EventHandler(this.installResourcesToolStripMenuItem_Click);
            // 
            // importProjectFromURLToolStripMenuItem
            // 
            this.importProjectFromURLToolStripMenuItem.Name = "importProjectFromURLToolStripMenuItem";
            this.importProjectFromURLToolStripMenuItem.Text = "Import project from URL...";
            this.theme.SetThemeForeColor(this.importProjectFromURLToolStripMenuItem, "text_normal");
            // 
            // consumeScriptureBurritoToolStripMenuItem
            // 
            this.consumeScriptureBurritoToolStripMenuItem.Name = "consumeScriptureBurritoToolStripMenuItem";
            this.consumeScriptureBurritoToolStripMenuItem.Text = "Import Scripture Burrito...";
            this.theme.SetThemeForeColor(this.consumeScriptureBurritoToolStripMenuItem, "text_normal");
            this.consumeScriptureBurritoToolStripMenuItem.Click += new System.EventHandler(this.consumeScriptureBurritoToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            // 
            // backupToFileToolStripMenuItem
            // 
            this.backupToFileToolStripMenuItem.Name = "backupToFileToolStripMenuItem";
            this.backupToFileToolStripMenuItem.Text = "Backup project to file...";
            this.theme.SetThemeForeColor(this.backupToFileToolStripMenuItem, "text_normal");
            this.backupToFileToolStripMenuItem.Click += new System.EventHandler(this.backupToFileToolStripMenuItem_Click);
            // 
            // restoreFromFileToolStripMenuItem
            // 
            this.restoreFromFileToolStripMenuItem.Name = "restoreFromFileToolStripMenuItem";
            this.restoreFromFileToolStripMenuItem.Text = "Restore project from file...";
            this.theme.SetThemeForeColor(this.restoreFromFileToolStripMenuItem, "text_normal");
            this.restoreFromFileToolStripMenuItem.Click += new System.EventHandler(this.restoreFromFileToolStripMenuItem_Click);
            // 
            // viewBackupLogToolStripMenuItem
            // 
            this.viewBackupLogToolStripMenuItem.Name = "viewBackupLogToolStripMenuItem";
            this.viewBackupLogToolStripMenuItem.Text = "View backup log";
            this.theme.SetThemeForeColor(this.viewBackupLogToolStripMenuItem, "text_normal");
            this.viewBackupLogToolStripMenuItem.Click += new System.EventHandler(this.viewBackupLogToolStripMenuItem_Click);
            // 
            // deleteEntireProjectToolStripMenuItem
            // 
            this.deleteEntireProjectToolStripMenuItem.Name = "deleteEntireProjectToolStripMenuItem";
            this.deleteEntireProjectToolStripMenuItem.Text = "Delete project...";
            this.theme.SetThemeForeColor(this.deleteEntireProjectToolStripMenuItem, "text_normal");
            this.deleteEntireProjectToolStripMenuItem.Click += new System.EventHandler(this.deleteEntireProjectToolStripMenuItem_Click);
            // 
            // tsSepExport
            // 
            this.tsSepExport.Name = "tsSepExport";
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Text = "Settings...";
            this.theme.SetThemeForeColor(this.optionsToolStripMenuItem, "text_normal");
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
            // 
            // fullMenusToolStripMenuItem
            // 
            this.fullMenusToolStripMenuItem.Name = "fullMenusToolStripMenuItem";
            this.fullMenusToolStripMenuItem.Text = "Full menus";
            this.theme.SetThemeForeColor(this.fullMenusToolStripMenuItem, "text_normal");
            this.fullMenusToolStripMenuItem.Click += new System.EventHandler(this.fullMenusToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Text = "Exit";
            this.theme.SetThemeForeColor(this.exitToolStripMenuItem, "text_normal");
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // listToolStripMenuItem
            // 
            this.listToolStripMenuItem.Name = "listToolStripMenuItem";
            this.listToolStripMenuItem.Text = "List...";
            this.theme.SetThemeForeColor(this.listToolStripMenuItem, "text_normal");
            this.listToolStripMenuItem.Click += new System.EventHandler(this.listToolStripMenuItem_Click);
            // 
            // regexPalToolStripMenuItem
            // 
            this.regexPalToolStripMenuItem.Name = "regexPalToolStripMenuItem";
            this.regexPalToolStripMenuItem.Text = "RegEx Pal";
            this.theme.SetThemeForeColor(this.regexPalToolStripMenuItem, "text_normal");
            this.regexPalToolStripMenuItem.Click += new System.EventHandler(this.regexPalToolStripMenuItem_Click);
            // 
            // localizationToolStripMenuItem
            // 
            this.localizationToolStripMenuItem.Name = "localizationToolStripMenuItem";
            this.localizationToolStripMenuItem.Text = "Localization...";
            this.theme.SetThemeForeColor(this.localizationToolStripMenuItem, "text_normal");
            // 
            // keyboardToolStripMenuItem
            // 
            this.keyboardToolStripMenuItem.Name = "keyboardToolStripMenuItem";
            this.keyboardToolStripMenuItem.Text = "Keyboard...";
            this.theme.SetThemeForeColor(this.keyboardToolStripMenuItem, "text_normal");
            // 
            // pluginManagerToolStripMenuItem
            // 
            this.pluginManagerToolStripMenuItem.Name = "pluginManagerToolStripMenuItem";
            this.pluginManagerToolStripMenuItem.Text = "Plugin manager...";
            this.theme.SetThemeForeColor(this.pluginManagerToolStripMenuItem, "text_normal");
            this.pluginManagerToolStripMenuItem.Click += new System.EventHandler(this.pluginManagerToolStripMenuItem_Click);
            // 
            // accessLogosResourcesToolStripMenuItem
            // 
            this.accessLogosResourcesToolStripMenuItem.Name = "accessLogosResourcesToolStripMenuItem";
            this.accessLogosResourcesToolStripMenuItem.Text = "Access Logos resources...";
            this.theme.SetThemeForeColor(this.accessLogosResourcesToolStripMenuItem, "text_normal");
            // 
            // copyGlossesToProjectToolStripMenuItem
            // 
            this.copyGlossesToProjectToolStripMenuItem.Name = "copyGlossesToProjectToolStripMenuItem";
            this.copyGlossesToProjectToolStripMenuItem.Text = "Copy glosses to project...";
            this.theme.SetThemeForeColor(this.copyGlossesToProjectToolStripMenuItem, "text_normal");
            this.copyGlossesToProjectToolStripMenuItem.Click += new System.EventHandler(this.copyGlossesToProjectToolStripMenuItem_Click);
            // 
            // createEncodedOfflineUserListToolStripMenuItem
            // 
            this.createEncodedOfflineUserListToolStripMenuItem.Name = "createEncodedOfflineUserListToolStripMenuItem";
            this.createEncodedOfflineUserListToolStripMenuItem.Text = "Create encoded offline user list...";
            this.theme.SetThemeForeColor(this.createEncodedOfflineUserListToolStripMenuItem, "text_normal");
            // 
            // baseProjectPlansToolStripMenuItem
            // 
            this.baseProjectPlansToolStripMenuItem.Name = "baseProjectPlansToolStripMenuItem";
            this.baseProjectPlansToolStripMenuItem.Text = "Base project plans...";
            this.theme.SetThemeForeColor(this.baseProjectPlansToolStripMenuItem, "text_normal");
            // 
            // checkForLockedProjectsToolStripMenuItem
            // 
            this.checkForLockedProjectsToolStripMenuItem.Name = "checkForLockedProjectsToolStripMenuItem";
            this.checkForLockedProjectsToolStripMenuItem.Text = "Check for locked projects";
            this.theme.SetThemeForeColor(this.checkForLockedProjectsToolStripMenuItem, "text_normal");
            // 
            // toolStripSeparator18
            // 
            this.toolStripSeparator18.Name = "toolStripSeparator18";
            // 
            // importBTListToolStripMenuItem
            // 
            this.importBTListToolStripMenuItem.Name = "importBTListToolStripMenuItem";
            this.importBTListToolStripMenuItem.Text = "Import biblical terms list...";
            this.theme.SetThemeForeColor(this.importBTListToolStripMenuItem, "text_normal");
            this.importBTListToolStripMenuItem.Click += new System.EventHandler(this.importBTListToolStripMenuItem_Click);
            // 
            // importTNENotesToolStripMenuItem
            // 
            this.importTNENotesToolStripMenuItem.Name = "importTNENotesToolStripMenuItem";
            this.importTNENotesToolStripMenuItem.Text = "Import translator's notes...";
            this.theme.SetThemeForeColor(this.importTNENotesToolStripMenuItem, "text_normal");
            // 
            // importIntoGToolStripMenuItem
            // 
            this.importIntoGToolStripMenuItem.Name = "importIntoGToolStripMenuItem";
            this.importIntoGToolStripMenuItem.Text = "Import into global notes...";
            this.theme.SetThemeForeColor(this.importIntoGToolStripMenuItem, "text_normal");
            // 
            // publishAcceptedGlobalConsultantNotesToolStripMenuItem
            // 
            this.publishAcceptedGlobalConsultantNotesToolStripMenuItem.Name = "publishAcceptedGlobalConsultantNotesToolStripMenuItem";
            this.publishAcceptedGlobalConsultantNotesToolStripMenuItem.Text = "Publish accepted global consultant notes...";
            this.theme.SetThemeForeColor(this.publishAcceptedGlobalConsultantNotesToolStripMenuItem, "text_normal");
            // 
            // uiEnableDBLColumnSR
            // 
            this.uiEnableDBLColumnSR.CheckOnClick = true;
            this.uiEnableDBLColumnSR.Name = "uiEnableDBLColumnSR";
            this.uiEnableDBLColumnSR.Text = "Show DBL status in Send/Receive";
            this.theme.SetThemeForeColor(this.uiEnableDBLColumnSR, "text_normal");
            this.uiEnableDBLColumnSR.Click += new System.EventHandler(this.uiEnableDBLColumnSR_Click);
            // 
            // uiHelpEditorMenuItem
            // 
            this.uiHelpEditorMenuItem.Name = "uiHelpEditorMenuItem";
            this.uiHelpEditorMenuItem.Text = "Help editor";
            this.theme.SetThemeForeColor(this.uiHelpEditorMenuItem, "text_normal");
            this.uiHelpEditorMenuItem.Click += new System.EventHandler(this.uiHelpEditorMenuItem_Click);
            // 
            // tsSepDebugTools
            // 
            this.tsSepDebugTools.Name = "tsSepDebugTools";
            // 
            // advancedLoggingStatusMenuItem
            // 
            this.advancedLoggingStatusMenuItem.Name = "advancedLoggingStatusMenuItem";
            this.advancedLoggingStatusMenuItem.Text = "Advanced logging";
            this.theme.SetThemeForeColor(this.advancedLoggingStatusMenuItem, "text_normal");
            this.advancedLoggingStatusMenuItem.Click += new System.EventHandler(this.advancedLoggingStatusMenuItem_Click);
            // 
            // traceLogToolStripMenuItem
            // 
            this.traceLogToolStripMenuItem.Name = "traceLogToolStripMenuItem";
            this.traceLogToolStripMenuItem.Text = "Trace log";
            this.theme.SetThemeForeColor(this.traceLogToolStripMenuItem, "text_normal");
            this.traceLogToolStripMenuItem.Click += new System.EventHandler(this.traceLogToolStripMenuItem_Click);
            // 
            // traceMemToolStripMenuItem
            // 
            this.traceMemToolStripMenuItem.Name = "traceMemToolStripMenuItem";
            this.traceMemToolStripMenuItem.Text = "Trace memory";
            this.theme.SetThemeForeColor(this.traceMemToolStripMenuItem, "text_normal");
            this.traceMemToolStripMenuItem.Click += new System.EventHandler(this.traceMemToolStripMenuItem_Click);
            // 
            // debugConsoleToolStripMenuItem
            // 
            this.debugConsoleToolStripMenuItem.Name = "debugConsoleToolStripMenuItem";
            this.debugConsoleToolStripMenuItem.Text = "Debug console";
            this.theme.SetThemeForeColor(this.debugConsoleToolStripMenuItem, "text_normal");
            // 
            // getSystemInformationToolStripMenuItem
            // 
            this.getSystemInformationToolStripMenuItem.Name = "getSystemInformationToolStripMenuItem";
            this.getSystemInformationToolStripMenuItem.Text = "Get system information";
            this.theme.SetThemeForeColor(this.getSystemInformationToolStripMenuItem, "text_normal");
            // 
            // uploadUsageDataToolStripMenuItem
            // 
            this.uploadUsageDataToolStripMenuItem.Name = "uploadUsageDataToolStripMenuItem";
            this.uploadUsageDataToolStripMenuItem.Text = "Upload usage data";
            this.theme.SetThemeForeColor(this.uploadUsageDataToolStripMenuItem, "text_normal");
            // 
            // uiToolsAdvancedDisplayUsage
            // 
            this.uiToolsAdvancedDisplayUsage.Name = "uiToolsAdvancedDisplayUsage";
            this.uiToolsAdvancedDisplayUsage.Text = "Display usage";
            this.theme.SetThemeForeColor(this.uiToolsAdvancedDisplayUsage, "text_normal");
            this.uiToolsAdvancedDisplayUsage.Click += new System.EventHandler(this.uiToolsAdvancedDisplayUsage_Click);
            // 
            // enableGeckoDebugging
            // 
            this.enableGeckoDebugging.Name = "enableGeckoDebugging";
            this.enableGeckoDebugging.Text = "Enable HTML engine debugging";
            this.theme.SetThemeForeColor(this.enableGeckoDebugging, "text_normal");
            // 
            // allowFirefoxMemoryManagementAtAllTimesToolStripMenuItem
            // 
            this.allowFirefoxMemoryManagementAtAllTimesToolStripMenuItem.Name = "allowFirefoxMemoryManagementAtAllTimesToolStripMenuItem";
            this.allowFirefoxMemoryManagementAtAllTimesToolStripMenuItem.Text = "Allow unrestricted memory management";
            this.theme.SetThemeForeColor(this.allowFirefoxMemoryManagementAtAllTimesToolStripMenuItem, "text_normal");
            this.allowFirefoxMemoryManagementAtAllTimesToolStripMenuItem.Click += new System.EventHandler(this.allowFirefoxMemoryManagementAtAllTimesToolStripMenuItem_Click);
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            // 
            // uiReleaseStageNormal
            // 
            this.uiReleaseStageNormal.Name = "uiReleaseStageNormal";
            this.uiReleaseStageNormal.Text = "Normal";
            this.theme.SetThemeForeColor(this.uiReleaseStageNormal, "text_normal");
            this.uiReleaseStageNormal.Click += new System.EventHandler(this.uiReleaseStageNormal_Click);
            // 
            // uiReleaseStageBeta
            // 
            this.uiReleaseStageBeta.Name = "uiReleaseStageBeta";
            this.uiReleaseStageBeta.Text = "Beta";
            this.theme.SetThemeForeColor(this.uiReleaseStageBeta, "text_normal");
            this.uiReleaseStageBeta.Click += new System.EventHandler(this.uiReleaseStageBeta_Click);
            // 
            // validateProjectsToolStripMenuItem
            // 
            this.validateProjectsToolStripMenuItem.Name = "validateProjectsToolStripMenuItem";
            this.validateProjectsToolStripMenuItem.Text = "Validate projects";
            this.theme.SetThemeForeColor(this.validateProjectsToolStripMenuItem, "text_normal");
            // 
            // verifyProjectRepositoriesToolStripMenuItem
            // 
            this.verifyProjectRepositoriesToolStripMenuItem.Name = "verifyProjectRepositoriesToolStripMenuItem";
            this.verifyProjectRepositoriesToolStripMenuItem.Text = "Verify project repositories";
            this.theme.SetThemeForeColor(this.verifyProjectRepositoriesToolStripMenuItem, "text_normal");
            this.verifyProjectRepositoriesToolStripMenuItem.Click += new System.EventHandler(this.verifyProjectRepositoriesToolStripMenuItem_Click);
            // 
            // fixCaseFoldingProblemToolStripMenuItem
            // 
            this.fixCaseFoldingProblemToolStripMenuItem.Name = "fixCaseFoldingProblemToolStripMenuItem";
            this.fixCaseFoldingProblemToolStripMenuItem.Text = "Fix case folding problem";
            this.theme.SetThemeForeColor(this.fixCaseFoldingProblemToolStripMenuItem, "text_normal");
            // 
            // checkForPossibleGlossDataLossToolStripMenuItem
            // 
            this.checkForPossibleGlossDataLossToolStripMenuItem.Name = "checkForPossibleGlossDataLossToolStripMenuItem";
            this.checkForPossibleGlossDataLossToolStripMenuItem.Text = "Check for possible gloss data loss";
            this.theme.SetThemeForeColor(this.checkForPossibleGlossDataLossToolStripMenuItem, "text_normal");
            this.checkForPossibleGlossDataLossToolStripMenuItem.Click += new System.EventHandler(this.checkForPossibleGlossDataLossToolStripMenuItem_Click);
            // 
            // fixExtraHeadRevisionsToolStripMenuItem
            // 
            this.fixExtraHeadRevisionsToolStripMenuItem.Name = "fixExtraHeadRevisionsToolStripMenuItem";
            this.fixExtraHeadRevisionsToolStripMenuItem.Text = "Fix extra head revisions";
            this.theme.SetThemeForeColor(this.fixExtraHeadRevisionsToolStripMenuItem, "text_normal");
            this.fixExtraHeadRevisionsToolStripMenuItem.Click += new System.EventHandler(this.fixExtraHeadRevisionsToolStripMenuItem_Click);
            // 
            // fixMissingProgressRevisionsToolStripMenuItem
            // 
            this.fixMissingProgressRevisionsToolStripMenuItem.Name = "fixMissingProgressRevisionsToolStripMenuItem";
            this.fixMissingProgressRevisionsToolStripMenuItem.Text = "Fix missing progress revisions";
            this.theme.SetThemeForeColor(this.fixMissingProgressRevisionsToolStripMenuItem, "text_normal");
            this.fixMissingProgressRevisionsToolStripMenuItem.Click += new System.EventHandler(this.fixMissingProgressRevisionsToolStripMenuItem_Click);
            // 
            // deleteAllConflictsToolStripMenuItem
            // 
            this.deleteAllConflictsToolStripMenuItem.Name = "deleteAllConflictsToolStripMenuItem";
            this.deleteAllConflictsToolStripMenuItem.Text = "Delete all conflicts";
            this.theme.SetThemeForeColor(this.deleteAllConflictsToolStripMenuItem, "text_normal");
            this.deleteAllConflictsToolStripMenuItem.Click += new System.EventHandler(this.deleteAllConflictsToolStripMenuItem_Click);
            // 
            // deleteAllDuplicatedNotesToolStripMenuItem
            // 
            this.deleteAllDuplicatedNotesToolStripMenuItem.Name = "deleteAllDuplicatedNotesToolStripMenuItem";
            this.deleteAllDuplicatedNotesToolStripMenuItem.Text = "Delete all duplicated notes";
            this.theme.SetThemeForeColor(this.deleteAllDuplicatedNotesToolStripMenuItem, "text_normal");
            this.deleteAllDuplicatedNotesToolStripMenuItem.Click += new System.EventHandler(this.deleteAllDuplicatedNotesToolStripMenuItem_Click);
            // 
            // productionServerMenuItem
            // 
            this.productionServerMenuItem.Name = "productionServerMenuItem";
            this.productionServerMenuItem.Text = "Production";
            this.theme.SetThemeForeColor(this.productionServerMenuItem, "text_normal");
            this.productionServerMenuItem.Click += new System.EventHandler(this.productionServerMenuItem_Click);
            // 
            // qualityAssuranceServerMenuItem
            // 
            this.qualityAssuranceServerMenuItem.Name = "qualityAssuranceServerMenuItem";
            this.qualityAssuranceServerMenuItem.Text = "Quality assurance";
            this.theme.SetThemeForeColor(this.qualityAssuranceServerMenuItem, "text_normal");
            this.qualityAssuranceServerMenuItem.Click += new System.EventHandler(this.qualityAssuranceServerMenuItem_Click);
            // 
            // developmentServerMenuItem
            // 
            this.developmentServerMenuItem.Name = "developmentServerMenuItem";
            this.developmentServerMenuItem.Text = "Development";
            this.theme.SetThemeForeColor(this.developmentServerMenuItem, "text_normal");
            this.developmentServerMenuItem.Click += new System.EventHandler(this.developmentServerMenuItem_Click);
            // 
            // testServerToolStripMenuItem
            // 
            this.testServerToolStripMenuItem.Name = "testServerToolStripMenuItem";
            this.testServerToolStripMenuItem.Text = "Test server...";
            this.theme.SetThemeForeColor(this.testServerToolStripMenuItem, "text_normal");
            this.testServerToolStripMenuItem.Click += new System.EventHandler(this.testServerToolStripMenuItem_Click);
            // 
            // dblOverrideServerMenuItem
            // 
            this.dblOverrideServerMenuItem.Name = "dblOverrideServerMenuItem";
            this.dblOverrideServerMenuItem.Text = "DBL server...";
            this.theme.SetThemeForeColor(this.dblOverrideServerMenuItem, "text_normal");
            this.dblOverrideServerMenuItem.Click += new System.EventHandler(this.dblOverrideServerMenuItem_Click);
            // 
            // dblApiOverrideMenuItem
            // 
            this.dblApiOverrideMenuItem.Name = "dblApiOverrideMenuItem";
            this.dblApiOverrideMenuItem.Text = "DBL API server...";
            this.theme.SetThemeForeColor(this.dblApiOverrideMenuItem, "text_normal");
            this.dblApiOverrideMenuItem.Click += new System.EventHandler(this.dblApiOverrideMenuItem_Click);
            // 
            // studyBibleLog
            // 
            this.studyBibleLog.Name = "studyBibleLog";
            this.studyBibleLog.Text = "Log";
            this.theme.SetThemeForeColor(this.studyBibleLog, "text_normal");
            this.studyBibleLog.Click += new System.EventHandler(this.StudyBibleLog_Click);
            // 
            // studyBibleVerseLog
            // 
            this.studyBibleVerseLog.Name = "studyBibleVerseLog";
            this.studyBibleVerseLog.Text = "Verse log";
            this.theme.SetThemeForeColor(this.studyBibleVerseLog, "text_normal");
            this.studyBibleVerseLog.Click += new System.EventHandler(this.StudyBibleVerseLog_Click);
            // 
            // studyBibleRevert
            // 
            this.studyBibleRevert.Name = "studyBibleRevert";
            this.studyBibleRevert.Text = "Revert...";
            this.theme.SetThemeForeColor(this.studyBibleRevert, "text_normal");
            this.studyBibleRevert.Click += new System.EventHandler(this.StudyBibleRevert_Click);
            // 
            // studyBibleRemoveDuplicates
            // 
            this.studyBibleRemoveDuplicates.Name = "studyBibleRemoveDuplicates";
            this.studyBibleRemoveDuplicates.Text = "Remove duplicates";
            this.theme.SetThemeForeColor(this.studyBibleRemoveDuplicates, "text_normal");
            this.studyBibleRemoveDuplicates.Click += new System.EventHandler(this.StudyBibleRemoveDuplicates_Click);
            // 
            // recentlyUsedSeparator
            // 
            this.recentlyUsedSeparator.Name = "recentlyUsedSeparator";
            // 
            // saveTextCombinationToolStripMenuItem
            // 
            this.saveTextCombinationToolStripMenuItem.Name = "saveTextCombinationToolStripMenuItem";
            this.saveTextCombinationToolStripMenuItem.Text = "Save current layout...";
            this.theme.SetThemeForeColor(this.saveTextCombinationToolStripMenuItem, "text_normal");
            this.saveTextCombinationToolStripMenuItem.Click += new System.EventHandler(this.saveTextCombinationToolStripMenuItem_Click);
            // 
            // moreCombinationsToolStripMenuItem
            // 
            this.moreCombinationsToolStripMenuItem.Name = "moreCombinationsToolStripMenuItem";
            this.moreCombinationsToolStripMenuItem.Text = "More layouts";
            this.theme.SetThemeForeColor(this.moreCombinationsToolStripMenuItem, "text_normal");
            // 
            // paratext8SavedLayoutsToolStripMenuItem
            // 
            this.paratext8SavedLayoutsToolStripMenuItem.Name = "paratext8SavedLayoutsToolStripMenuItem";
            this.paratext8SavedLayoutsToolStripMenuItem.Text = "Older saved layouts";
            this.theme.SetThemeForeColor(this.paratext8SavedLayoutsToolStripMenuItem, "text_normal");
            // 
            // sharedLayoutsToolStripMenuItem
            // 
            this.sharedLayoutsToolStripMenuItem.Name = "sharedLayoutsToolStripMenuItem";
            this.sharedLayoutsToolStripMenuItem.Text = "Shared layouts";
            this.theme.SetThemeForeColor(this.sharedLayoutsToolStripMenuItem, "text_normal");
            // 
            // manageLayoutsToolStripMenuItem
            // 
            this.manageLayoutsToolStripMenuItem.Name = "manageLayoutsToolStripMenuItem";
            this.manageLayoutsToolStripMenuItem.Text = "Manage layouts...";
            this.theme.SetThemeForeColor(this.manageLayoutsToolStripMenuItem, "text_normal");
            this.manageLayoutsToolStripMenuItem.Click += new System.EventHandler(this.manageLayoutsToolStripMenuItem_Click);
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            // 
            // arrangeIntoColumnsToolStripMenuItem
            // 
            this.arrangeIntoColumnsToolStripMenuItem.Name = "arrangeIntoColumnsToolStripMenuItem";
            this.arrangeIntoColumnsToolStripMenuItem.Text = "Arrange into columns";
            this.theme.SetThemeForeColor(this.arrangeIntoColumnsToolStripMenuItem, "text_normal");
            this.arrangeIntoColumnsToolStripMenuItem.Orientation = Paratext.Base.MegaMenu.Orientation.Column;
            // 
            // arrangeIntoRowsToolStripMenuItem
            // 
            this.arrangeIntoRowsToolStripMenuItem.Name = "arrangeIntoRowsToolStripMenuItem";
            this.arrangeIntoRowsToolStripMenuItem.Text = "Arrange into rows";
            this.theme.SetThemeForeColor(this.arrangeIntoRowsToolStripMenuItem, "text_normal");
            this.arrangeIntoRowsToolStripMenuItem.Orientation = Paratext.Base.MegaMenu.Orientation.Row;
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            // 
            // undoMoveToolStripMenuItem
            // 
            this.undoMoveToolStripMenuItem.Name = "undoMoveToolStripMenuItem";
            this.undoMoveToolStripMenuItem.Text = "Undo move";
            this.theme.SetThemeForeColor(this.undoMoveToolStripMenuItem, "text_normal");
            this.undoMoveToolStripMenuItem.Click += new System.EventHandler(this.undoMoveToolStripMenuItem_Click);
            // 
            // closeAllToolStripMenuItem
            // 
            this.closeAllToolStripMenuItem.Name = "closeAllToolStripMenuItem";
            this.closeAllToolStripMenuItem.Text = "Close all";
            this.theme.SetThemeForeColor(this.closeAllToolStripMenuItem, "text_normal");
            this.closeAllToolStripMenuItem.Click += new System.EventHandler(this.closeAllToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            // 
            // goToBookToolStripMenuItem
            // 
            this.goToBookToolStripMenuItem.Name = "goToBookToolStripMenuItem";
            this.goToBookToolStripMenuItem.Text = "Go to book...";
            this.theme.SetThemeForeColor(this.goToBookToolStripMenuItem, "text_normal");
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            // 
            // moreWindowsToolStripMenuItem
            // 
            this.moreWindowsToolStripMenuItem.Name = "moreWindowsToolStripMenuItem";
            this.moreWindowsToolStripMenuItem.Text = "More windows";
            this.theme.SetThemeForeColor(this.moreWindowsToolStripMenuItem, "text_normal");
            // 
            // contentsIndexSearchToolStripMenuItem
            // 
            this.contentsIndexSearchToolStripMenuItem.Name = "contentsIndexSearchToolStripMenuItem";
            this.contentsIndexSearchToolStripMenuItem.Text = "Help contents";
            this.theme.SetThemeForeColor(this.contentsIndexSearchToolStripMenuItem, "text_normal");
            this.contentsIndexSearchToolStripMenuItem.Click += new System.EventHandler(this.contentsIndexSearchToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            // 
            // reportAProblemToolStripMenuItem
            // 
            this.reportAProblemToolStripMenuItem.Name = "reportAProblemToolStripMenuItem";
            this.reportAProblemToolStripMenuItem.Text = "Report a problem...";
            this.theme.SetThemeForeColor(this.reportAProblemToolStripMenuItem, "text_normal");
            this.reportAProblemToolStripMenuItem.Click += new System.EventHandler(this.reportAProblemToolStripMenuItem_Click);
            // 
            // uiHelpCheckUpdates
            // 
            this.uiHelpCheckUpdates.Name = "uiHelpCheckUpdates";
            this.uiHelpCheckUpdates.Text = "Check for updates";
            this.theme.SetThemeForeColor(this.uiHelpCheckUpdates, "text_normal");
            this.uiHelpCheckUpdates.Click += new System.EventHandler(this.uiHelpCheckUpdates_Click);
            // 
            // enableAutomaticUpdatesToolStripMenuItem
            // 
            this.enableAutomaticUpdatesToolStripMenuItem.Name = "enableAutomaticUpdatesToolStripMenuItem";
            this.enableAutomaticUpdatesToolStripMenuItem.Text = "Check for updates automatically";
            this.theme.SetThemeForeColor(this.enableAutomaticUpdatesToolStripMenuItem, "text_normal");
            this.enableAutomaticUpdatesToolStripMenuItem.Click += new System.EventHandler(this.enableAutomaticUpdatesToolStripMenuItem_Click);
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            // 
            // helpChangeRegistration
            // 
            this.helpChangeRegistration.Name = "helpChangeRegistration";
            this.helpChangeRegistration.Text = "Registration information...";
            this.theme.SetThemeForeColor(this.helpChangeRegistration, "text_normal");
            this.helpChangeRegistration.Click += new System.EventHandler(this.helpChangeRegistration_Click);
            // 
            // goXXXXToolStripMenuItem
            // 
            this.goXXXXToolStripMenuItem.Name = "goXXXXToolStripMenuItem";
            this.goXXXXToolStripMenuItem.Text = "Go";
            this.theme.SetThemeForeColor(this.goXXXXToolStripMenuItem, "text_normal");
            this.goXXXXToolStripMenuItem.Visible = false;
            // 
            // toolStripMenuItem12
            // 
            this.toolStripMenuItem12.Name = "toolStripMenuItem12";
            // 
            // aboutParatextToolStripMenuItem
            // 
            this.aboutParatextToolStripMenuItem.Name = "aboutParatextToolStripMenuItem";
            this.aboutParatextToolStripMenuItem.Text = "About Paratext";
            this.theme.SetThemeForeColor(this.aboutParatextToolStripMenuItem, "text_normal");
            this.aboutParatextToolStripMenuItem.Click += new System.EventHandler(this.aboutParatextToolStripMenuItem_Click);
            // 
            // backToolStripSplitButton
            // 
            this.backToolStripSplitButton.Name = "backToolStripSplitButton";
            this.backToolStripSplitButton.Text = "Back";
            this.backToolStripSplitButton.ToolTipText = "Back";
            this.backToolStripSplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            // 
            // forwardToolStripSplitButton
            // 
            this.forwardToolStripSplitButton.Name = "forwardToolStripSplitButton";
            this.forwardToolStripSplitButton.Text = "Forward";
            this.forwardToolStripSplitButton.ToolTipText = "Forward";
            this.forwardToolStripSplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            // 
            // openToolStripButton
            // 
            this.openToolStripButton.Name = "openToolStripButton";
            this.openToolStripButton.Text = "Open";
            this.openToolStripButton.ToolTipText = "Open";
            this.openToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openToolStripButton.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Text = "Save all";
            this.saveToolStripButton.ToolTipText = "Save all";
            this.saveToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolStripButton.Click += new System.EventHandler(this.saveAllToolStripMenuItem_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            // 
            // uiScrollGroup
            // 
            this.uiScrollGroup.Name = "uiScrollGroup";
            this.uiScrollGroup.Text = "Scroll group";
            this.uiScrollGroup.ToolTipText = "Scroll group";
            this.uiScrollGroup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            // 
            // uiCurrentText
            // 
            this.uiCurrentText.Name = "uiCurrentText";
            this.uiCurrentText.Text = "Current project";
            this.uiCurrentText.ToolTipText = "Current project";
            this.uiCurrentText.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uiCurrentText.Size = new System.Drawing.Size(150, 25);
            // 
            // uiVerseControlHost
            // 
            this.uiVerseControlHost.Name = "uiVerseControlHost";
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            // 
            // sltToolStripButton
            // 
            this.sltToolStripButton.Name = "sltToolStripButton";
            this.sltToolStripButton.Text = "Source language tools";
            this.sltToolStripButton.ToolTipText = "Source language tools";
            this.sltToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.sltToolStripButton.Click += new System.EventHandler(this.sltToolStripButton_Click);
            // 
            // uiParallelPassagesButton
            // 
            this.uiParallelPassagesButton.Name = "uiParallelPassagesButton";
            this.uiParallelPassagesButton.Text = "Parallel passages";
            this.uiParallelPassagesButton.ToolTipText = "Parallel passages";
            this.uiParallelPassagesButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.uiParallelPassagesButton.Click += new System.EventHandler(this.uiParallelPassagesButton_Click);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            // 
            // uiShareChangesToolbarButton
            // 
            this.uiShareChangesToolbarButton.Name = "uiShareChangesToolbarButton";
            this.uiShareChangesToolbarButton.Text = "Send/Receive";
            this.uiShareChangesToolbarButton.ToolTipText = "Send/Receive";
            this.uiShareChangesToolbarButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.uiShareChangesToolbarButton.Click += new System.EventHandler(this.uiShareChangesToolbarButton_Click);
            // 
            // uiPTLiveButton
            // 
            this.uiPTLiveButton.Name = "uiPTLiveButton";
            this.uiPTLiveButton.Text = "Live";
            this.uiPTLiveButton.ToolTipText = "Live";
            this.uiPTLiveButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            // 
            // dockPanel
            // 
            this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel.DockBackColor = System.Drawing.SystemColors.AppWorkspace;
            this.dockPanel.Location = new System.Drawing.Point(0, 49);
            this.dockPanel.Name = "dockPanel";
            this.dockPanel.ShowDocumentIcon = true;
            this.dockPanel.Size = new System.Drawing.Size(1008, 680);
            this.dockPanel.TabIndex = 2;
            this.dockPanel.Theme = this.paratextDockingTheme;
            // 
            // rbnInformationMessage
            // 
            this.rbnInformationMessage.Location = new System.Drawing.Point(0, 24);
            this.rbnInformationMessage.Name = "rbnInformationMessage";
            this.rbnInformationMessage.Size = new System.Drawing.Size(300, 25);
            this.rbnInformationMessage.TabIndex = 3;
            this.rbnInformationMessage.Visible = false;
            this.rbnInformationMessage.MessageDismissed += new System.EventHandler(this.rbnInformationMessage_MessageDismissed);
            // 
            // uiCrashRecoveryTimer
            // 
            this.uiCrashRecoveryTimer.Interval = 300000;
            this.uiCrashRecoveryTimer.Tick += new System.EventHandler(this.uiCrashRecoveryTimer_Tick);
            // 
            // uiAutoupdateTimer
            // 
            this.uiAutoupdateTimer.Enabled = true;
            this.uiAutoupdateTimer.Interval = 14400000;
            this.uiAutoupdateTimer.Tick += new System.EventHandler(this.uiAutoupdateTimer_Tick);
            // 
            // uiUploadUsageDataTimer
            // 
            this.uiUploadUsageDataTimer.Enabled = true;
            this.uiUploadUsageDataTimer.Interval = 3600000;
            this.uiUploadUsageDataTimer.Tick += new System.EventHandler(this.uiUploadUsageDataTimer_Tick);
            // 
            // uiUserNotifyIcon
            // 
            this.uiUserNotifyIcon.Text = "Paratext";
            this.uiUserNotifyIcon.BalloonTipClosed += new System.EventHandler(this.uiUploadUsageDataNotifyIcon_BalloonTipClosed);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 729);
            this.Controls.Add(this.rbnInformationMessage);
            this.Controls.Add(this.dockPanel);
            this.Controls.Add(this.uiToolStrip);
            this.Controls.Add(this.menuStrip1);
            this.Icon = global::Paratext.Properties.Resources.Icon;
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Text = "Paratext";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.uiToolStrip.ResumeLayout(false);
            this.uiToolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}

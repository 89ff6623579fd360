using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Runtime.Remoting;
using System.Security.Permissions;
using System.Windows.Forms;
using IronPython.Compiler;
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Base.MegaMenu;
using Paratext.Base.SafeMode;
using Paratext.Base.Themes.HtmlUI;
using Paratext.BackupRestore;
using Paratext.Data;
using Paratext.Data.Users;
using Paratext.FileMenu;
using Paratext.Marble;
using Paratext.PluginInterfaces;
using Paratext.ProjectMenu;
using Paratext.Repository;
using Paratext.SourceLanguageTools;
using Paratext.WindowMenu;
using Microsoft.CSharp.RuntimeBinder;
using Paratext.PTLive;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Progress;
using Paratext.SubsystemInterfaces;
using PtxUtils.UI.Winforms;
using SIL.Scripture;
using SIL.Windows.Forms.Scripture;
using SIL.WritingSystems;
using System.Web;
using SIL.IO;
using Paratext.Base.ParatextWindows;

using NetLoc;
using Paratext.LexicalContracts;
using Localizer = NetLoc.Localizer;
using System.Drawing;
using WeifenLuo.WinFormsUI.Docking;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml.Linq;
#if !__MonoCS__
using System.Management;
#endif
using TextStyle = Paratext.Base.Themes.HtmlUI.TextStyle;

namespace Paratext
{
    public partial class MainForm : ParatextSnappingForm, ParatextMainWindow, IMessageFilter, IUpdateMenus,
        IWindowMenuProvider, IActiveWindowProvider, IWindowLayoutHandler
    {
        public void DisplayInformationRibbonMessage(List<ILabelSpan> msgSpans)
        {
            rbnInformationMessage.MessageType = RibbonMessageType.Information;
            rbnInformationMessage.DisableBorder();
            rbnInformationMessage.SetMessage(msgSpans);
            rbnInformationMessage.Visible = true;
            rbnInformationMessage.Size = new Size(((uiToolStrip.Width < 600) ? 300 : uiToolStrip.Width / 2),
                uiToolStrip.Height);
            int x_msg = (uiToolStrip.Location.X + uiToolStrip.Width <= 300)
                ? 0
                : Convert.ToInt32((uiToolStrip.Width - rbnInformationMessage.Width) * 0.5);
            rbnInformationMessage.Location = new Point(x_msg, uiToolStrip.Location.Y);
            rbnInformationMessage.BringToFront();
        }

        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == NativeMethods.WM_SYSKEYDOWN || m.Msg == NativeMethods.WM_KEYDOWN ||
                m.Msg == NativeMethods.WM_SYSKEYUP || m.Msg == NativeMethods.WM_SYSCHAR) {
                Keys modifier = (Keys) m.WParam.ToInt32() | ControlExtensions.PortableModifierKeys;
                if (!this.ignoreMenuKeyUp && modifier.HasFlag(Keys.Alt))
                    this.ignoreMenuKeyUp = modifier != (Keys.RButton | Keys.ShiftKey | Keys.Alt);
            }
            else if (this.ignoreMenuKeyUp && m.Msg == NativeMethods.WM_KEYUP) {
                this.ignoreMenuKeyUp = false;
                Keys modifier = (Keys) m.WParam.ToInt32() | ControlExtensions.PortableModifierKeys;
                if (modifier == Keys.Menu) return true; // Swallows the event
            }
            else if (m.Msg == NativeMethods.WM_LBUTTONDOWN || m.Msg == NativeMethods.WM_RBUTTONDOWN) {
                // The pane clicked in (a tab or a window) makes its window the active one once the click has chosen it
                Control clicked = Control.FromChildHandle(m.HWnd);
                while (clicked != null && !(clicked is DockPane))
                    clicked = clicked.Parent;
                if (clicked is DockPane pane && pane.DockPanel == dockPanel)
                    BeginInvoke((Action)(() => Windows.WindowActivated(pane.ActiveContent as ParatextWindow)));
            }

            return false;
        }

        public void UpdateMenuStatus()
        {
            // Check for any new project window linkages available this run
            recentlyUsedLayouts.RefreshLayouts(Windows.Manager, SharedWindowCollectionManager.ActiveSharedCollections);

            List<KeyValuePair<string, WindowCollectionMemento>> moreCombinations = Windows.Manager.WindowCollections
                .Where(kvp => !recentlyUsedLayouts.Contains(kvp.Key, kvp.Value))
                .ToList();

            AddItemsToMenu(layoutToolStripMenuItem, null, null, 5, "recentlyUsedLayoutMenuItem",
                recentlyUsedLayouts.Layouts, windowCollectionToolStripMenuItem_Click,
                SetWindowCombinationShortcut,
                recentlyUsedSeparator
            );

            recentlyUsedSeparator.Visible = recentlyUsedLayouts.Count > 0;

            AddItemsToMenu(
                moreCombinationsToolStripMenuItem, null, null, Int32.MaxValue, "textCombinationMenuItem",
                moreCombinations, windowCollectionToolStripMenuItem_Click);

            IEnumerable<ParatextWindow> windows = Windows.ParatextWindows.OrderByDescending(x => x.Pane != null && x.Pane.IsFloat)
                .ThenByDescending(x => x.Pane != null && x.Pane.IsAutoHide)
                .ThenBy(x => x.WindowListText);

            AddItemsToMenu(windowToolStripMenuItem,
                toolStripMenuItem2,
                moreWindowsToolStripMenuItem,
                5, /* >5 will go into 'more' */ 
                nameof(projectWindowName),
                windows.Select(w => new KeyValuePair<string, WeakReference<ParatextWindow>>(
                    w.WindowListText, new WeakReference<ParatextWindow>(w))).ToList(),
                windowToolStripMenuItem_Click);

            List<KeyValuePair<string, WindowCollectionMemento>> paratext8Layouts = Windows.Manager.LegacyWindowCollections;
            paratext8SavedLayoutsToolStripMenuItem.Visible = paratext8Layouts.Count > 0;
            if (paratext8Layouts.Count > 0)
            {
                AddItemsToMenu(
                    paratext8SavedLayoutsToolStripMenuItem, null, null, Int32.MaxValue, "legacyTextCombinationMenuItem",
                    paratext8Layouts, windowCollectionToolStripMenuItem_Click);
            }

            List<KeyValuePair<string, SharedWindowCollection>> sharedLayouts = SharedWindowCollectionManager
                .ActiveSharedCollections.Select(sc => new KeyValuePair<string, SharedWindowCollection>(sc.DisplayName, sc))
                .ToList();

            if (sharedLayouts.Count > 0)
                AddItemsToMenu(sharedLayoutsToolStripMenuItem, null, null,
                    Int32.MaxValue, nameof(sharedTextCombinationMenuItem), sharedLayouts,
                    windowCollectionToolStripMenuItem_Click);

            string versionString = File.Exists(Program.ReleaseStagePath)
                ? RobustFile.ReadAllText(Program.ReleaseStagePath).Trim()
                : "";
            uiReleaseStageNormal.Checked = versionString == "";
            uiReleaseStageBeta.Checked = versionString == "Beta";

            productionServerMenuItem.Checked = InternetAccess.SelectedServers == ServerType.Production;
            qualityAssuranceServerMenuItem.Checked = InternetAccess.SelectedServers == ServerType.QualityAssurance;
            developmentServerMenuItem.Checked = InternetAccess.SelectedServers == ServerType.Development;
            allowFirefoxMemoryManagementAtAllTimesToolStripMenuItem.Checked = Properties.Settings.Default.AllowUnrestrictedGC;

            setDblOverrideStatus(dblOverrideServerMenuItem, InternetAccess.HasDBLServerOverride, InternetAccess.ParatextDBLServer);
            setDblOverrideStatus(dblApiOverrideMenuItem, InternetAccess.HasDBLApiServerOverride, InternetAccess.DBLApiServer);

            List<HexId> projectsWithRemoteChanges = SendReceiveScheduleManager.GetProjectsWithRemoteChanges();
            sendReceiveToolStripMenuItem.PillText = (projectsWithRemoteChanges.Count > 0) ? projectsWithRemoteChanges.Count.ToString() : "";

            int resourcesWithUpdatesAvailableCount = InstallResourcesScheduleManager.GetResourcesWithUpdatesAvailableCount();
            installResourcesToolStripMenuItem.PillText = (resourcesWithUpdatesAvailableCount > 0) ? resourcesWithUpdatesAvailableCount.ToString() : "";

            UpdateState();
        }

        /// <summary>
        /// Brings forward the window chosen from the list of open windows in the Window menu.
        /// </summary>
        private void windowToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var item = (KeyValuePair<string, WeakReference<ParatextWindow>>)((ToolStripItem)sender).Tag;
            if (item.Value.TryGetTarget(out ParatextWindow window) && !window.IsDisposed)
                Windows.ShowWindow(window);
        }

        /// <summary>
        /// Opens the layout (saved, legacy, shared or recently used) chosen from the Layout menu
        /// at the current reference, and makes it the most recently used one.
        /// </summary>
        private void windowCollectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            object tag = ((ToolStripItem)sender).Tag;
            WindowCollectionMemento memento;
            if (tag is KeyValuePair<string, RecentLayout> recent)
            {
                memento = recent.Value.Memento;
                recentlyUsedLayouts.Update(recent.Value);
            }
            else if (tag is KeyValuePair<string, SharedWindowCollection> shared)
            {
                memento = shared.Value.Memento;
                recentlyUsedLayouts.Update(shared.Value);
            }
            else
            {
                var saved = (KeyValuePair<string, WindowCollectionMemento>)tag;
                memento = saved.Value;
                recentlyUsedLayouts.Update(saved.Key, saved.Value);
            }

            Windows.SetState(memento, Reference, true);
            SaveState();
            UpdateMenuStatus();
        }

        public void SetAllMenus(bool enabled)
        {
            // Window updates all menu items via UpdateMenuStatus
        }

        public IEnumerable<WindowMenuItem> GetWindowMenuItems()
        {
            IParatextWindow activeWindow = Windows.GlobalActiveWindow;
            List<WindowMenuItem> result = new List<WindowMenuItem>();

            // Update the main menu, which propagates the updated enabled status of menu items
            ProgressUtils.InvokeOnUIThread(UpdateMenuStatus);
            GetMenuItems(null, null, null, this.menuStrip1.Items,
                result, "", activeWindow);
            foreach (ParatextWindow window in Windows.ParatextWindows)
            {
                if (window is IUpdateMenus updateWindow)
                {
                    // Set window specific items to enabled to capture the availability/enabled
                    // status of any given item, then set back to disabled after recording.
                    ProgressUtils.InvokeOnUIThread(() =>
                    {
                        if (window != activeWindow)
                            updateWindow.SetAllMenus(true);
                        updateWindow.UpdateMenuStatus();
                        if (window != activeWindow)
                            updateWindow.SetAllMenus(false);
                    });
                }

                foreach (MenuStrip menuStrip in window.Controls.OfType<MenuStrip>().Where(ms => !ms.Visible))
                {
                    GetMenuItems(window, window.ScriptureText?.Name,
                        window.ScriptureText?.Guid, menuStrip.Items, result, "", activeWindow);
                }
            }

            return result;
        }

        public void MenuItemToggled(string menuText, bool isChecked)
        {
            List<ILabelSpan> msgSpans = new List<ILabelSpan>();

            if (!isChecked) {
                msgSpans.Add(new LabelTextSpan(String.Format(Localizer.Str("MainForm_3", "\"{0}\" is now OFF"), menuText), null
                    , new TextStyle(false, false, false, null, TextAlign.Center)));
            }
            else {
                msgSpans.Add(new LabelTextSpan(String.Format(Localizer.Str("MainForm_4", "\"{0}\" is now ON"), menuText), null
                    , new TextStyle(false, false, false, null, TextAlign.Center)));
            }
            this.DisplayInformationRibbonMessage(msgSpans);
        }

        private void rbnInformationMessage_MessageDismissed(object sender, EventArgs e)
        {
            rbnInformationMessage.SetMessage(Array.Empty<ILabelSpan>());
        }

        /// <summary>
        /// Recursively get all menu items for the specified menu, with the initial prefix
        /// </summary>
        private void GetMenuItems(IParatextWindow window, string projectName, HexId projectId,
            ToolStripItemCollection menuItems,
            List<WindowMenuItem> result, string menuPrefix, IParatextWindow activeWindow)
        {
            foreach (ToolStripItem item in menuItems)
            {
                if (item is ToolStripMenuItem menu)
                {
                    if (menu.DropDownItems.Count > 0)
                    {
                        GetMenuItems(window, projectName, projectId , menu.DropDownItems, result,
                            menuPrefix != "" ? menuPrefix + " > " + menu.Text : menu.Text,
                            activeWindow);
                    }
                    else
                    {
                        result.Add(new WindowMenuItem(window, projectName, projectId,
                            new MenuItemWrapper(menu), menuPrefix, window == activeWindow));
                    }
                }
            }
        }

        public ParatextWindow ActiveWindow => windowHelper.ActiveWindow;

        /// <summary>
        /// Use this VerseControl for plugins that should tie into all Paratext VerseControls.
        /// Don't assume this is the active (last used) VerseControl.
        /// </summary>
        public VerseControl VerseControl => this.uiVerseControlHost.VerseControl;

        public void ReferenceHistoryBackward()
        {
            this.windowHelper.ReferenceHistoryBackward();
        }

        public void ReferenceHistoryForward()
        {
            this.windowHelper.ReferenceHistoryForward();
        }

        public void LayoutWindows(Paratext.Base.MegaMenu.Orientation orientation, Int32 number)
        {
            Windows.LayoutWindows(number, orientation);
        }

        public void CloseWindowsForProject(ScrText scrText)
        {
            foreach (ParatextWindow window in Windows.ParatextWindows.Where(window => window.ScriptureText == scrText).ToList())
            {
                window.Save();
                window.Close();
            }
        }

        public void InstallResources()
        {
            using (InstallResourcesForm frm = new InstallResourcesForm())
            {
                if( frm.ShowDialog(this) == DialogResult.OK )
                {
                    ProgressUtils.InvokeLaterOnUIThread(() =>
                    {
                        if (frm.LastInstalledResource != null)
                            Windows.OpenNewWindow(frm.LastInstalledResource, OpenAsType.Default, false);
                    });
                }
            }
        }

        /// <summary>
        /// Checks for updates
        /// </summary>
        public static void CheckForUpdates()
        {
            InternetAccess.VerifySafety();

            DownloadProgressBarForm.CloseProgressBar(false);
            UpdateStatusForm.Display();
        }

        public void NotifyUser(string title, string message)
        {
            try
            {
                uiUserNotifyIcon.Visible = true;
                uiUserNotifyIcon.ShowBalloonTip(60000, title, message, ToolTipIcon.Info);
            }
            catch (NullReferenceException)
            {
                Trace.TraceWarning(@"NotifyUser failed");
            }
        }

        internal void ToolstripMerge(ParatextWindow window)
        {
            if (this.uiToolStripMerged)
            {
                ToolStripManager.RevertMerge(this.uiToolStrip);
                this.uiToolStripMerged = false;
            }

            if (window == null)
                return;

            // Only merge while docked, if not a docked window it could hide docked windows if their toolstrips contain icons that are of the same size as top document window
            if (!window.IsFloat)
            {
                List<ToolStrip> toolStrips = window.Controls.OfType<ToolStrip>()
                    .Where(ts => ts.GetType() == typeof(ToolStrip) && ts.AllowMerge)
                    .ToList();
                // If there is more than one ToolStrip, we do not know how to merge it, so don't.
                if (toolStrips.Count == 1)
                {
                    ToolStripManager.Merge(toolStrips[0], this.uiToolStrip);
                    this.uiToolStripMerged = true;

                    SafeModeManager.Default.SetupControl(uiToolStrip);
                }
            }
        }

        public void RestoreRepositories(IEnumerable<ScrText> projectsToRestore)
        {
            // First, remember the state so we can restore that later
            WindowCollectionMemento memento = Windows.GetState(true);
            VerseRef verseRef = Reference;

            // Close windows so we delete the project fully
            Windows.CloseAllWindows();

            foreach (var projectToRestore in projectsToRestore)
            {
                bool allRestored = Data.Repository.VersionedText.RestoreProject(projectToRestore);

                if (!allRestored)
                {
                    Alert.Show(String.Format(Localizer.Str("MainForm_7", "Unable to restore {0} from local backups."),
                            projectToRestore.Name), Localizer.Str("MainForm_8", "Paratext"));
                    return;
                }
            }

            // Open the windows, and restore verse ref
            Windows.SetState(memento, verseRef, true);


            Alert.Show(String.Format(Localizer.Str("MainForm_9", "The following projects were restored from local backups:\n{0}"),
                String.Join(" ,", projectsToRestore.Select(x => x.Name))), Localizer.Str("MainForm_10", "Paratext"));
        }

        public void UpdateTitleBar()
        {
            titleBar.UpdateTitleBarStrip();
        }

        private void newProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (ProjectPropertiesForm frm = new ProjectPropertiesForm(null, ProjectPropertiesForm.InitialTab.Default, false))
            {
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    Windows.OpenNewWindow(frm.Project, OpenAsType.Default, false);
                }
            }
        }

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IEnumerable<ScrText> allScrTexts = ScrTextCollection.ScrTexts(IncludeProjects.Standard | IncludeProjects.Resources | IncludeProjects.NoInternetAccess);

            if (MarbleDataAccess.Default.HaveMarbleData)
                allScrTexts = allScrTexts.Union(MarbleDataAccess.Default.AvailableBibles);

            allScrTexts = allScrTexts.Union(modSLT.GetAvailableDictionaries());

            using (var frm = new SelectScrTextsForm(null, allScrTexts))
            {
                frm.OpenWindows = Windows.OpenNewWindows;
                frm.ShowDialog(this);
            }
        }

        private void openTCMenuItem_Click(object sender, EventArgs e)
        {
            IEnumerable<ScrText> allScrTexts =
                ScrTextCollection.ScrTexts(IncludeProjects.Collections).Where(scr => !scr.Settings.IsStudyBibleAdditions);
            using (ScrTextListSelectionForm frm =
                new ScrTextListSelectionForm(Localizer.Str("MainForm_11", "Open text collection"), allScrTexts, new List<ScrText>()))
            {
                string saveSelectionGhostText = frm.SaveSelectionGhostText;
                frm.SaveSelectionGhostText = Localizer.Str("MainForm_12", "Saved text collections");
                if (frm.ShowDialog() == DialogResult.OK && frm.Selections.Count > 0)
                {
                    var toOpen = new List<ItemToOpen>();
                    foreach (var tc in frm.Selections)
                    {
                        var item = new ItemToOpen
                        {
                            Project = tc,
                            AsResource = tc.IsSourceLanguageText
                        };
                        toOpen.Add(item);
                    }

                    Windows.OpenNewWindows(toOpen, OpenAsType.TextCollection, false);
                }

                frm.SaveSelectionGhostText = saveSelectionGhostText;
            }
        }

        private void saveAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveAll();
        }

        private void sendReceiveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!PrepareForSendReceive())
            {
                return;
            }

            IEnumerable<HexId> guids = null;
            if (MultipleProjectHandler.IsMultipleProjectOperation)
            {
                List<ScrText> projects = MultipleProjectHandler
                    .Projects(null, scr => scr.Permissions.GetRole(null) != UserRoles.TeamContributorAndNoteRequired)
                    ;
                if (projects == null)
                {
                    return;
                }

                guids = projects.Select(scr => scr.Guid);
            }

            using (var frm = new SendReceiveProjectsForm(new SRProjectSelectionOptions(guids, false, guids != null, false)))
            {
                frm.ShowDialog(this);
            }

            Windows.InvalidateAllWindows();
        }

        private void uiFileOpenSLT_Click(object sender, EventArgs e)
        {
            // If SLT resources aren't available
            if (!AreSourceLanguageResourcesAvailable(true))
            {
                // Before Paratext 9, if alias headers were corrupted, OHEB and OGRK would not exist. That would indicate a need for repair.
                // In Paratext 9, OHEB and OGRK are derived and so could never exist. HEB, GRK, OHEB and OGRK are required, so allow repair if those do not exist.
                bool resourcesExist = File.Exists(Path.Combine(ScrTextCollection.ResourcesDirectory, "HEB"))
                    && File.Exists(Path.Combine(ScrTextCollection.ResourcesDirectory, "GRK"))
                    && File.Exists(Path.Combine(ScrTextCollection.ResourcesDirectory, "OHEB"))
                    && File.Exists(Path.Combine(ScrTextCollection.ResourcesDirectory, "OGRK"));
                if (!resourcesExist)
                {
                    Program.HelpUserRepairParatext();

                    // No need to display message about unavailable resource if in middle of repair process
                    return;
                }

                ShowParatextResourcesNotAvailableMessage();
                return;
            }

            // Open HEB if available, otherwise the text - either is fine.
            if (ScrTextCollection.IsPresent("HEB"))
                Windows.OpenNewWindow(ScrTextCollection.Find("HEB"), OpenAsType.Default, false);
            else
                Windows.OpenNewWindow(ScrTextCollection.Find("OHEB"), OpenAsType.Default, false);
        }

        private void installResourcesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InstallResources();
        }

        private void deleteEntireProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ScrText scrText = ActiveScriptureText;
            if (scrText != null && PTLiveControlCentre.Default.GetManager(scrText) != null)
            {
                Alert.Show(String.Format(Localizer.Str("MainForm_13", "You cannot delete {0} while Paratext Live is running."), scrText.Name), Localizer.Str("MainForm_14", "Paratext Live"));
                return;
            }
            using (DeleteProjectForm frm = new DeleteProjectForm(null, false))
            {
                frm.ShowDialog();
            }
        }

        private void backupToFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ScrText scrText = ActiveScriptureText;
            if (scrText == null || !scrText.PersistChanges(false))
                return;

            using (BackupForm frm = new BackupForm(scrText))
                frm.ShowDialog();
        }

        private void restoreFromFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (RestoreForm rf = new RestoreForm())
            {
                if (rf.DialogResult == DialogResult.Cancel)
                    return;
                if (rf.ShowDialog(this) == DialogResult.Cancel)
                    return;

                if (rf.ScrTextDestination?.Guid != null)
                {
                    if (rf.ScrTextDestination.Settings.TranslationInfo.Type.IsNoteType())
                    {
                        Windows.FindOrCreateNotesWindow(rf.ScrTextDestination, new VerseRef());
                    }
                    else
                    {
                        Windows.FindOrCreateTextWindow(rf.ScrTextDestination, new VerseRef(), false, true);
                    }
                }
            }
        }

        private void viewBackupLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = BackupRestore.Backup.BackupLogFile;
                    p.EnableRaisingEvents = false;
                    p.Start();
                }
            }
            catch (Exception)
            {
                var errorString = String.Format(Localizer.Str("MainForm_15", @"Unable to start viewer for backup log. Backup log is available at: {0}"), BackupRestore.Backup.BackupLogFile);
                Alert.Show(errorString, Localizer.Str("MainForm_16", "Paratext"));
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void listToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Windows.FindOrCreateListWindow(true);
        }

        private void regexPalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RegExPal.RegexPalForm.Display(ActiveScriptureText);
        }

        private void saveTextCombinationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var form = new SaveTextCombinationsForm(Windows.Manager, Windows.GetState(true)))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
            }
            Windows.Manager.Save();
            UpdateMenuStatus();
        }

        private void manageLayoutsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var form = new LayoutManagerForm(Windows.Manager, recentlyUsedLayouts))
                form.ShowDialog(this);
            UpdateMenuStatus();
        }

        private void copyGlossesToProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var form = new ToolsMenu.CopyGlossesForm())
                form.ShowDialog(this);
        }

        private void enableAutomaticUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AutomaticUpdatesClick();
        }
        private void uiEnableDBLColumnSR_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.DBLStatusColumnSR = uiEnableDBLColumnSR.Checked;
        }

        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (var form = new InternetSettingsForm())
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
                InternetAccess.RawStatus = form.ChosenInternetUse;
            }
            if (!Program.SetupProxy())
                Alert.Show(Localizer.Str("MainForm_93", "The internet proxy settings appear to be invalid. Please check your proxy settings under 'Paratext > Paratext settings'."),
                    Localizer.Str("MainForm_94", "Paratext"), icon: AlertLevel.Warning);
            SetWindowCaption();
            UpdateState();
        }

        private void fullMenusToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // as at the start: the check mark is the inverse of SimplifiedUi, and safe mode follows it
            Properties.Settings.Default.SimplifiedUi = !Properties.Settings.Default.SimplifiedUi;
            Properties.Settings.Default.SafeSave();
            fullMenusToolStripMenuItem.Checked = !Properties.Settings.Default.SimplifiedUi;
            SafeModeManager.Default.SafeMode = Properties.Settings.Default.SimplifiedUi;
        }

        private void uiReleaseStageNormal_Click(object sender, EventArgs e)
        {
            RobustFile.WriteAllText(Program.ReleaseStagePath, "");
            UpdateMenuStatus();
        }

        private void uiReleaseStageBeta_Click(object sender, EventArgs e)
        {
            RobustFile.WriteAllText(Program.ReleaseStagePath, "Beta");
            UpdateMenuStatus();
        }

        private void advancedLoggingStatusMenuItem_Click(object sender, EventArgs e)
        {
            AdvancedLogging = !AdvancedLogging;
            advancedLoggingStatusMenuItem.Checked = AdvancedLogging;
        }

        private void traceLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Flush first so the opened log holds pending entries.
            Trace.Flush();
            try
            {
                Process.Start(Platform.IsWindows ? "notepad.exe" : "/usr/bin/gedit", Program.Logger.LogFilePath);
            }
            catch (Exception)
            {
                Alert.Show(string.Format(Localizer.Str("MainForm_95", "Unable to start viewer for the trace log. The trace log is available at: {0}"),
                    Program.Logger.LogFilePath), Localizer.Str("MainForm_96", "Paratext"));
            }
        }

        private void verifyProjectRepositoriesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<ScrText> toRestore = RepositoryVerifier.Verify(ScrTextCollection.ScrTexts(IncludeProjects.Everything).ToList());
            if (toRestore.Count > 0)
                RestoreRepositories(toRestore);
        }

        private void checkForPossibleGlossDataLossToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ScrText scrText = ActiveScriptureText;
            if (scrText == null || !Data.Repository.VersioningManager.IsTextVersioned(scrText))
                return;
            string problems = new CheckerForGlossDataLoss(scrText).CheckForProblems();
            Alert.Show(this, problems ?? string.Format(Localizer.Str("MainForm_97", "No possible gloss data loss found in {0}."), scrText.Name),
                Localizer.Str("MainForm_98", "Paratext"));
        }

        private void undoMoveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Windows.UndoLayoutChange();
            UpdateMenuStatus();
        }

        private void closeAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (Form form in GetOpenFormsNonParatextWindows())
                form.Close();
            Windows.CloseAllWindows();
            UpdateMenuStatus();
        }

        private void contentsIndexSearchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // as the title bar's help icon does with no search text
            HelpSystem.HelpSystemAccess.ShowHelp(this, "", "");
        }

        private void reportAProblemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ReportProblemForm.Display(this, Paratext.Data.Feedback.FeedbackType.UserSuppliedError, null);
        }

        private void uiHelpCheckUpdates_Click(object sender, EventArgs e)
        {
            CheckForUpdates();
        }

        private void helpChangeRegistration_Click(object sender, EventArgs e)
        {
            using (var registration = new RegistrationForm(true, false))
                registration.ShowDialog(this);
            SetWindowCaption();
        }

        private void importBTListToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // as the Biblical Terms window's own import, into the active project's list
            if (ActiveScriptureText == null)
                return;
            using (var frm = Terms.BiblicalTermsAccess.CreateListSelectionWindow(null, ActiveScriptureText, true, true, true))
                frm.ImportBiblicalTermsList(null);
        }

        private void aboutParatextToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Program.ShowSplashScreen(true, false);
        }
    }
}

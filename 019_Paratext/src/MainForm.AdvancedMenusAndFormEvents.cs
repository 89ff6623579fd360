/*
 * Runs the main window's advanced-menu commands and its lifecycle events. Several maintenance
 * tools repair project progress revision IDs, close extra heads, or delete conflict and duplicate
 * notes; the note deletions run under a whole-project write lock and then rewrite each user's
 * comments. Server menu items switch the selected server and clear cached registration state, and
 * the Study Bible tools all go through one shared project check. Load wires up the schedule
 * managers, restores the saved window layout later on the UI thread and initializes plugins, while
 * Shown hooks update-download events and loads the window manager. FormClosing runs a chain of
 * checks, and any one of them can cancel the close before plugins, keyboards and schedulers are
 * shut down and state is saved.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Base.MegaMenu;
using Paratext.Base.Keyboarding;
using Paratext.Base.LogosResources;
using Paratext.Base.Plugins;
using Paratext.Base.SafeMode;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using Paratext.FileMenu;
using Paratext.ParallelPassages;
using NetLoc;
using Paratext.Plugins.Legacy;
using Paratext.PTLive;
using Paratext.Repository;
using Paratext.ScriptureBurrito;
using Paratext.StudyBibleTools;
using Paratext.SubsystemInterfaces;
using Paratext.ToolsMenu;
using SIL.Scripture;
using WeifenLuo.WinFormsUI.Docking;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Progress;

namespace Paratext
{
    public partial class MainForm : ParatextSnappingForm, ParatextMainWindow, IMessageFilter, IUpdateMenus, IWindowMenuProvider, IActiveWindowProvider, IWindowLayoutHandler
    {
        /// <summary>
        /// Needs an active project. Yes resets missing progress revision IDs to the project's first
        /// revision, No resets them to the latest revision, and Cancel does nothing.
        /// </summary>
        private void fixMissingProgressRevisionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var scrText = ActiveScriptureText;
            if (scrText == null)
                return;

            var result = Alert.Show(this, Localizer.Str("This will fix project progress revision IDs that are missing.\n" +
                                                        "Revision IDs can be reset to the start of the project or to the latest revision.\n\n" +
                                                        "Do you want to reset to the start of the project?\n" +
                                                        "(Select 'No' to reset to the latest revision)"),
                                    Localizer.Str("Paratext"), AlertButtons.YesNoCancel);
            if (result == AlertResult.Cancel)
                return;

            // Cancel has already returned, so any answer other than Yes here is No, which selects
            // ToLatestRevision.
            ProjectProgressRevisionIdFixer.ResetType type = result == AlertResult.Yes
                ? ProjectProgressRevisionIdFixer.ResetType.ToFirstRevision
                : ProjectProgressRevisionIdFixer.ResetType.ToLatestRevision;
            // Captured by the delegate passed to ProgressUtils.Execute, which writes the fixed
            // count; it is read after Execute returns to build the report.
            int numFixed = 0;

            ProgressUtils.Execute(Localizer.Str("Fixing problems in project progress..."),
                delegate
                {
                    numFixed = ProjectProgressRevisionIdFixer.Fix(scrText, type);
                });

            Alert.Show($"Fixed {numFixed} problems in project progress for {scrText.Name}", Localizer.Str("Paratext"));
        }

        /// <summary>
        /// Acts only on a non-resource project whose user has a role other than observer. Whatever
        /// CloseExtraHeads returns is shown to the user as the message.
        /// </summary>
        private void fixExtraHeadRevisionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if ((ActiveScriptureText == null) || (ActiveScriptureText.IsResourceProject) ||
                (!ActiveScriptureText.Permissions.HaveRoleNotObserver))
                return;

            var project = VersioningManager.Get(ActiveScriptureText);

            var result = project.CloseExtraHeads();
            Alert.Show(this, result, Localizer.Str("Paratext"));
        }

        /// <summary>
        /// Counts conflict notes, asks for confirmation, then removes every comment in a conflict
        /// thread and rewrites each user's comments while holding a project-wide lock.
        /// </summary>
        private void deleteAllConflictsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ScrText final = ActiveScriptureText;
            if (final == null)
                return;

            var manager = CommentManager.Get(final);
            // Counted before anything else, so a project with no conflicts only gets a message and
            // never takes the lock or asks for confirmation.
            var numConflicts = manager.FindThreads().Count(thread => thread.Type == NoteType.Conflict);
            if (numConflicts == 0)
            {
                Alert.Show(this, String.Format(Localizer.Str("The {0} project does not have any conflict notes."), final.Name), Localizer.Str("Paratext"));
                return;
            }

            var message = string.Format(Localizer.Str("{0} conflict(s) in the {1} project will be deleted.\n\n" +
                "This is useful when you have an overwhelming number of conflict notes. " +
                "You will lose all record of where the conflicts occurred.\n\n" +
                "Are you sure you want to do this?"), numConflicts, final.Name);
            if (Alert.Show(this, message, Localizer.Str("Paratext"), AlertButtons.YesNo, AlertLevel.Warning) != AlertResult.Yes)
                return;

            // The lock covers the entire project, so the removal and the user rewrites happen as
            // one locked step. A null lock means it was not obtained, and nothing is changed.
            var writeLock = WriteLockManager.Default.ObtainLock(WriteScope.EntireProject(final), "");
            if (writeLock == null)
                return;

            // Get unique conflict Ids
            var conflicts = manager.FindThreads().Where(ct => ct.Comments[0].Type == NoteType.Conflict).ToDictionary(ct => ct.Id, ct => ct.Id);

            // These users will need to have their comments rewritten
            var users = manager.FindUniqueUsers();

            // Delete comments belonging to the conflicts
            manager.RemoveComments(c => conflicts.ContainsKey(c.Thread));

            // Save users
            foreach (var user in users)
                manager.SaveUser(user, true);

            // Released only after every user's comments have been saved, so the whole deletion
            // stays under the one lock.
            writeLock.ReleaseAndNotify();

            Alert.Show(this, string.Format(Localizer.Str("All conflict notes successfully deleted from the {0} project."), final.Name), Localizer.Str("Paratext"));
        }

        /// <summary>
        /// Treats comments as duplicates when their thread ID and date match. The first comment
        /// seen for a key is kept and later ones are removed, then each user's comments are
        /// rewritten under a project-wide lock.
        /// </summary>
        private void deleteAllDuplicatedNotesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ScrText final = ActiveScriptureText;
            if (final == null)
                return;

            var message = string.Format(Localizer.Str("All duplicated notes in the {0} project will be deleted.\r\n" +
                "This is useful when notes have been duplicated by having an extra notes file in the project folder.\r\n" +
                "Are you sure you want to do this?"), final.Name);
            if (Alert.Show(this, message, Localizer.Str("Paratext"), AlertButtons.YesNo, AlertLevel.Warning) != AlertResult.Yes)
                return;

            var writeLock = WriteLockManager.Default.ObtainLock(WriteScope.EntireProject(final), "");
            if (writeLock == null)
                return;

            // Taken after the lock is obtained, so the users and comments read below are the ones
            // the removal works on.
            var manager = CommentManager.Get(final);

            // These users will need to have their comments re-written
            var users = manager.FindUniqueUsers();

            // Key (thread ID + date) identifying each comment.
            var uniqueComments = new HashSet<string>();

            // Both counters are updated inside the removal predicate and reported once it
            // finishes.
            var keptComments = 0;
            var deletedComments = 0;
            // The predicate returns true to remove a comment. For example, two comments in thread
            // T1 with the same date: the first adds the key and is kept (kept 1), the second finds
            // the key and is removed (deleted 1).
            manager.RemoveComments(c => {
                // Concatenates the thread ID with the date's text; comments in the same thread
                // with different dates get different keys and are both kept.
                var key = $"{c.Thread}{c.Date}";
                if (uniqueComments.Contains(key))
                {
                    deletedComments++;
                    return true;
                }
                uniqueComments.Add(key);
                keptComments++;
                return false;
            });

            // Save users
            foreach (var user in users)
                manager.SaveUser(user, true);

            writeLock.ReleaseAndNotify();

            // Checked only after the users are saved and the lock is released, so the rewrite
            // happens even when nothing was removed.
            if (deletedComments == 0)
            {
                Alert.Show(this, Localizer.Str("No duplicate notes were found"), Localizer.Str("Paratext"));
                return;
            }

            Alert.Show(this, string.Format(Localizer.Str("{0} duplicates were removed and {1} notes remain"), deletedComments, keptComments), Localizer.Str("Paratext"));
        }

        /// <summary>
        /// Opens the memory trace form non-modally, without keeping a reference to it.
        /// </summary>
        private void traceMemToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TraceMemForm form = new TraceMemForm();
            form.Show();
        }

        /// <summary>
        /// Selects the production server, then resets the registry server and clears cached
        /// registration validity so later checks go to the new server. The caption is refreshed to
        /// show the choice; the three handlers below repeat these steps for their own server type.
        /// </summary>
        private void productionServerMenuItem_Click(object sender, System.EventArgs e)
        {
            InternetAccess.SelectedServers = ServerType.Production;

            RegistryServer.Default.ResetServer(null);

            // Set production as the select server
            RegistrationInfo.ClearCachedValidState();
            SetWindowCaption();
        }

        /// <summary>
        /// Same switch sequence as the production item, for the quality assurance server.
        /// </summary>
        private void qualityAssuranceServerMenuItem_Click(object sender, System.EventArgs e)
        {
            InternetAccess.SelectedServers = ServerType.QualityAssurance;

            RegistryServer.Default.ResetServer(null);

            // Set quality assurance as the selected server
            RegistrationInfo.ClearCachedValidState();
            SetWindowCaption();
        }

        /// <summary>
        /// Same switch sequence as the production item, for the development server.
        /// </summary>
        private void developmentServerMenuItem_Click(object sender, System.EventArgs e)
        {
            InternetAccess.SelectedServers = ServerType.Development;

            RegistryServer.Default.ResetServer(null);

            // set Development as the selected server
            RegistrationInfo.ClearCachedValidState();
            SetWindowCaption();
        }

        /// <summary>
        /// Same switch sequence as the production item, for the test server.
        /// </summary>
        private void testServerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InternetAccess.SelectedServers = ServerType.Test;

            RegistryServer.Default.ResetServer(null);

            // Set test server as the selected server
            RegistrationInfo.ClearCachedValidState();
            SetWindowCaption();
        }

        /// <summary>
        /// Shared by the four Study Bible handlers. It returns the active project only when its
        /// settings mark it as Study Bible Additions. With no active project it returns null
        /// silently; with a project of another kind it alerts and returns null.
        /// </summary>
        private ScrText GetStudyBibleAdditionsProject()
        {
            var sbaProject = ActiveScriptureText;
            if (sbaProject == null)
                return null;

            if (!sbaProject.Settings.IsStudyBibleAdditions)
            {
                Alert.Show(Localizer.Str("This tool is for Study Bible Additions projects only."));
                return null;
            }
            return sbaProject;
        }

        private void StudyBibleLog_Click(object sender, EventArgs e)
        {
            // The type pattern fails on null, so no form opens when the check above rejects the
            // project.
            if (GetStudyBibleAdditionsProject() is ScrText sbaProject)
                new StudyBibleLogForm(sbaProject).ShowDialog(this);
        }

        private void StudyBibleVerseLog_Click(object sender, EventArgs e)
        {
            if (GetStudyBibleAdditionsProject() is ScrText sbaProject)
                new StudyBibleVerseLogForm(sbaProject).ShowDialog(this);
        }

        /// <summary>
        /// Finds duplicates in a Study Bible Additions project and removes them after confirmation,
        /// committing a revision before and after the removal.
        /// </summary>
        private void StudyBibleRemoveDuplicates_Click(object sender, EventArgs e)
        {
            if (!(GetStudyBibleAdditionsProject() is ScrText sbaProject))
                return;

            // The array is taken once, so the count shown to the user and the set passed to
            // RemoveDuplicates are the same items.
            var duplicates = sbaProject.StudyBibleOperations.Duplicates.ToArray();
            if (!duplicates.Any())
            {
                Alert.Show($"No Duplicates found.");
                return;
            }

            var result = Alert.Show($"Found {duplicates.Length} Duplicates. Do you want to remove them?", Localizer.Str("Paratext"), AlertButtons.OkCancel);

            if (result == AlertResult.Yes)
            {
                var versionedText = VersioningManager.Get(sbaProject);
                // Committing before the removal keeps the pre-removal state as its own revision,
                // separate from the revision committed afterwards.
                versionedText.Commit(Localizer.Str("Before removing Study Bible Addition duplicates"), true, false);
                sbaProject.StudyBibleOperations.RemoveDuplicates(duplicates);
                versionedText.Commit(Localizer.Str("After removing Study Bible Addition duplicates"), true, false);
                Alert.Show("Duplicates removed.");
            }
        }

        private void StudyBibleRevert_Click(object sender, EventArgs e)
        {
            if (GetStudyBibleAdditionsProject() is ScrText sbaProject)
                new StudyBibleUndoForm(sbaProject).ShowDialog(this);
        }

        /// <summary>
        /// Prompts with the current server as the default, and whatever the prompt returns becomes
        /// the override.
        /// </summary>
        private void dblOverrideServerMenuItem_Click(object sender, EventArgs e)
        {
            InternetAccess.OverrideDBLServer = this.PromptForDBLOverride((ToolStripMenuItem)sender, InternetAccess.ParatextDBLServer);
        }

        private void dblApiOverrideMenuItem_Click(object sender, EventArgs e)
        {
            InternetAccess.OverrideDBLApiServer = this.PromptForDBLOverride((ToolStripMenuItem)sender, InternetAccess.DBLApiServer);
        }

        /// <summary>
        /// The item's Tag holds its base label. When status is true the item is checked and the
        /// server is appended; for example, Tag "X" with server "s" gives "X (s)". Text is assigned
        /// only when it differs from the current label.
        /// </summary>
        private void setDblOverrideStatus(ToolStripMenuItem tsmi, bool status, string server)
        {
            tsmi.Checked = status;
            var menuText = (string)tsmi.Tag;
            if (status)
                menuText += " (" + server + ")";
            if (tsmi.Text != menuText)
                tsmi.Text = menuText;
        }

        /// <summary>
        /// The caption is built from the item's Tag, for example "X Server Override", and the
        /// current server is passed to the input box as its initial text.
        /// </summary>
        private string PromptForDBLOverride(ToolStripMenuItem tsmi, string server)
        {
            var caption = string.Format(Localizer.Str("{0} Server Override"), tsmi.Tag);
            return InputBoxForm.Show(this,
                string.Format(Localizer.Str("Enter URL of {0}"), caption), caption,
                server);
        }

        /// <summary>
        /// The using block disposes the usage data dialog once it closes.
        /// </summary>
        private void uiToolsAdvancedDisplayUsage_Click(object sender, EventArgs e)
        {
            using (UsageDataForm usageDataForm = new UsageDataForm())
                usageDataForm.ShowDialog(this);
        }

        private void uiHelpEditorMenuItem_Click(object sender, EventArgs e)
        {
            // null when the user gives no database login
            (HelpEditor.HelpEditorAccess.CreateHelpEditorWindow(this) as Form)?.Show();
        }

        /// <summary>
        /// Flips the saved setting and saves it, then copies the saved value to both the check mark
        /// and GeckoRangeExtensions so all three agree.
        /// </summary>
        private void allowFirefoxMemoryManagementAtAllTimesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.AllowUnrestrictedGC = !Properties.Settings.Default.AllowUnrestrictedGC;
            Properties.Settings.Default.SafeSave();
            allowFirefoxMemoryManagementAtAllTimesToolStripMenuItem.Checked = Properties.Settings.Default.AllowUnrestrictedGC;
            Adaptor.GeckoExtensions.GeckoRangeExtensions.AllowUnrestrictedGC = Properties.Settings.Default.AllowUnrestrictedGC;
        }

        /// <summary>
        /// A window opens only when ProcessBurrito returns a project; a null result does nothing.
        /// </summary>
        private void consumeScriptureBurritoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var project = BurritoUtensils.ProcessBurrito();
            if (project != null)
                Windows.OpenNewWindow(project);
        }

        #region Event handlers

            #region Event handlers required by the classic infrastructure

        /// <summary>
        /// When the main window loses activation, switches back to the default keyboard for the
        /// active project, unless the form is being disposed.
        /// </summary>
        private void MainForm_Deactivate(object sender, EventArgs e)
        {
            if (this.Disposing)
                return;

            KeyboardHelper.ActivateDefaultKeyboard(ActiveScriptureText);
        }

        /// <summary>
        /// Runs the close checks in order, and each sets e.Cancel and returns at the first failure.
        /// Shutdown of plugins, keyboards and schedulers runs only after every check passes.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.IsDisposed)
                return;

            // Don't allow the user to close while we're loading
            if (Windows.LoadingMemento)
            {
                // Closing while a saved window layout is still loading is refused.
                e.Cancel = true;
                return;
            }

            // If we are closing via "windows X", then let's indicate it and avoid attempting
            // any additional commits.
            if (e.CloseReason != CloseReason.UserClosing)
                VersionedText.AllCommitsDisabled = true;

            // Starts uncancelled; each check below turns it back on only if it fails.
            e.Cancel = false;
            // The forms come from a copied array, so closing them does not change the collection
            // being looped over. A form that is still not disposed after Close has stayed open,
            // and that stops the whole close.
            foreach (Form form in GetOpenFormsNonParatextWindows())
            {
                form.Close();
                if (form.IsDisposed)
                    continue;

                e.Cancel = true;
                return;
            }

            // Gives the Paratext windows their chance to refuse the close.
            if (!Windows.PrepareToClose())
            {
                e.Cancel = true;
                return;
            }

            // Terminate invalid sessions. Backout and exit if we cannot do so.
            foreach (var session in ScrTextCollection.ScrTexts(IncludeProjects.Editable))
                if (!session.PersistChanges(false)) {
                    // Any editable project that cannot persist its changes keeps the application
                    // open.
                    e.Cancel = true;
                    return;
                }

            // Tell PTLive to shutdown. If it fails cancel out of Closing.
            if (PTLiveControlCentre.Default.IsRunning() && !PTLiveControlCentre.Default.Terminate())
            {
                // If PTLive is running and does not terminate, the close is cancelled.
                e.Cancel = true;
                return;
            }
            // Runs whether or not PTLive was running.
            PTLiveButtonActions.Default.Terminate();

            if (!e.Cancel)
            {
                // Both plugin systems are told about the shutdown.
                LegacyPluginManager.Default.RunPlugins("ProgramShutdown");
                Base.Plugins.PluginManager.Default.OnShuttingDown(e);
            }

            if (!e.Cancel)
            {
                // Send/receive scheduling is told whether the user started the close.
                KeyboardHelper.Shutdown();
                SendReceiveScheduleManager.Shutdown(e.CloseReason == CloseReason.UserClosing);
                InstallResourcesScheduleManager.Shutdown();
            }
            // Set before SaveState and the window close events below.
            ProgressUtils.IsMainFormClosing = true;
            SaveState();
            // Unsubscribed so reference updates from FocusSharer no longer reach this form while
            // it closes.
            FocusSharer.Instance.ReferenceReceived -= FocusSharer_ReferenceReceived;

            foreach (ParatextWindow window in ParatextWindows)
            {
                //WindowClosed is, in prinicple, handled by Windows_WindowClosed.
                //However, it seems some aspects of cleanup are unexpectedly delayed, so this explicit call to FireClosedEvent has been added as a fix.
                window.FireClosedEvent();
            }
        }

        /// <summary>
        /// Leaves out the main form, Paratext windows, floating dock windows, guide windows and
        /// non-modal windows, so only ordinary dialogs are returned for closing.
        /// </summary>
        private static Form[] GetOpenFormsNonParatextWindows()
        {
            return Application.OpenForms.Cast<Form>().Where(
                form => form != Current 
                    && !(form is ParatextWindow) 
                    && !(form is FloatWindow) 
                    && !(form is IGuideWindow) 
                    && !(form is INonModalWindow)).ToArray();
        }

        /// <summary>
        /// Once the form is visible, hooks update downloads and checks for updates when internet
        /// use is allowed, then loads the window manager, refreshes menus and shows the alpha,
        /// missing-resource and survey notices.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.Default;

            // Update and usage-data wiring is skipped entirely when internet use is Unnecessary.
            if (InternetAccess.Status != InternetUse.Unnecessary)
            {
                // Download events are marshalled to the UI thread before the progress bar form is
                // touched.
                UpdateManager.DownloadStarted += (o, args) => ProgressUtils.InvokeOnUIThread(() => DownloadProgressBarForm.Display());
                UpdateManager.DownloadCancelled += (o, args) => ProgressUtils.InvokeOnUIThread(() => DownloadProgressBarForm.CloseProgressBar(false));
                UpdateManager.DownloadCompleted += (o, args) =>
                    {
                        // The flag is set before the bar closes, so it records the completed
                        // download even though the close is queued to the UI thread.
                        paratextUpdateDownloaded = true;

                        ProgressUtils.InvokeOnUIThread(() => DownloadProgressBarForm.CloseProgressBar(true));
                    };

                CheckForUpdatesAsync();
                if (!Properties.Settings.Default.UsageDataWarningGiven &&
                    Properties.Settings.Default.UploadUsageData)
                {
                    // The balloon click handler is attached only when this usage-data notice is
                    // actually shown.
                    uiUserNotifyIcon.BalloonTipClicked += uiUploadUsageDataNotifyIcon_BalloonTipClicked;
                    NotifyUser(Localizer.Str("Paratext Usage Data"),
                        Localizer.Str("To improve Paratext, it reports how you use it to the developers."
                            + " See 'Paratext > Paratext settings' for more information."));
                }
            }

            // The crash recovery timer is started before the windows are loaded.
            uiCrashRecoveryTimer.Enabled = true;

            Windows.Manager.Load();

            UpdateMenuStatus();
            // Only alpha builds show this notice.
            if (ParatextInfo.VersionReleaseType == VersionReleaseType.Alpha)
                AlphaSoftwareMessage.ShowMessage(this);
            // Shows a notice when the data access layer reports that required projects are
            // missing.
            if (Marble.MarbleDataAccess.RequiredProjectsMissing)
                InstallResourcesForm.DisplayRequiredProjectsMissingMessage(this);

            // Called last, after the windows and the other notices.
            CheckForSurveyAsync();
        }

        /// <summary>
        /// Applies the saved simplified-menu setting to the check mark and safe mode, starts the
        /// schedule managers, queues the restore of the saved window layout, initializes menu
        /// plugins and warns guest users.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // The check mark is the inverse of SimplifiedUi, and safe mode follows SimplifiedUi
            // directly.
            fullMenusToolStripMenuItem.Checked = !Properties.Settings.Default.SimplifiedUi;
            SafeModeManager.Default.SafeMode = Properties.Settings.Default.SimplifiedUi;
            SafeModeManager.Default.SafeModeChanged += Default_SafeModeChanged;

            // Windows are redrawn later on the UI thread whenever a send/receive update arrives.
            SendReceiveScheduleManager.SendReceiveUpdateReceived += (s, a) =>
            {
                ProgressUtils.InvokeLaterOnUIThread(Windows.InvalidateAllWindows);
            };
            SendReceiveScheduleManager.Initialize();

            InstallResourcesScheduleManager.Initialize();

            // The layout restore is queued rather than run here. Redisplay is passed to SetState
            // only when a saved layout exists, so without one the MainFormShown plugins are not
            // run from this path.
            ProgressUtils.InvokeLaterOnUIThread(() =>
            {
                Action redisplay = () =>
                {
                    // Project is set only when the active window has a project.
                    if (ActiveWindow?.ScriptureText != null)
                        Project = ActiveWindow.ScriptureText;
                    LegacyPluginManager.Default.RunPlugins("MainFormShown");
                    Base.Plugins.PluginManager.Default.RunMainWindowPlugins();
                };
                if (Properties.Settings.Default.WindowCollectionMemento != null)
                {
                    Windows.SetState(
                        Properties.Settings.Default.WindowCollectionMemento,
                        default(VerseRef), false, true, false,
                        redisplay);
                }
            });

            if (Properties.Settings.Default.ContextToLogos)
                LogosComHelper.RegisterLogosComApiIfNeeded();

            // Initialize plugins that were loaded
            Base.Plugins.PluginManager.Default.InitializeMenuPlugins(new[] { menuStrip1 }, MenuType.Main);

            // Legacy plugins are given both the menu strip and the Advanced menu item.
            LegacyPluginManager.Default.InitializeMenuPlugins(menuStrip1, advancedToolStripMenuItem, false, true);

            // Guest users get a notice with a sign-up link that names the one project they can
            // edit offline.
            if (RegistrationInfo.DefaultUser.IsGuest)
            {
                var message = string.Format(Localizer.Str("You are using Paratext as an unregistered guest user."
                        + " You will only be able to edit the project that was shared with you offline ({0})"
                        + " and its derived projects.\n\nPlease register soon: "),
                    RegistrationInfo.DefaultUser.GuestProjectName);

                // This could share code with RedirectAlert
                HtmlAlert.Show(this, new ILabelSpan[] {
                    new LabelTextSpan(message),    // A space between text and URL is important for some renderers as they treat the URL as if it were an HTML tag.
                    new LabelLinkSpan("go:there", new LabelTextSpan("signup.example", null, new TextStyle("text_link"))),
                }, Localizer.Str("OK"), null, linkClickHandler: (string target) =>
                {
                    Process.Start("https://signup.example");
                });
            }
        }

        #endregion Classic infrastructure-required event handlers.

        /// <summary>
        /// Updates Project, merges the window's toolstrip and refreshes state when the active
        /// window changes. Windows whose parent is not this form are ignored, and so is everything
        /// once the form or its toolstrip is disposed.
        /// </summary>
        private void Windows_ActiveContentChanged(ParatextWindow newWindow, ParatextWindow prevWindow)
        {
            // Don't respond to childrens' events, and don't respond if we are closing all the windows.
            if (IsDisposed || uiToolStrip.IsDisposed || newWindow.ParentWindow != this)
                return;

            Project = newWindow.ScriptureText; // not to be confused with the WindowManagerHelper.ActiveScriptureText
            // The merge runs after Project is set and before MenuMDIMergeFinished subscribers are
            // told it is done.
            ToolstripMerge(newWindow);
            // Any open top-level drop-down is closed after the merge.
            foreach (var item in menuStrip1.Items.OfType<ToolStripMenuItem>())
                item.HideDropDown();
            MenuMDIMergeFinished?.Invoke();
            UpdateState();
            UpdateParallelPassageStatus();
        }

        /// <summary>
        /// Does exactly what the SLT item on the File menu does.
        /// </summary>
        private void sltToolStripButton_Click(object sender, EventArgs e)
        {
            uiFileOpenSLT_Click(sender, e);
        }

        /// <summary>
        /// Send/receive starts only if PrepareForSendReceive succeeds.
        /// </summary>
        private void uiShareChangesToolbarButton_Click(object sender, EventArgs e)
        {
            if (!PrepareForSendReceive())
                return;

            // A cancelled send/receive is not an error.
            try
            {
                SendReceiveProjectsForm.PerformDefaultSendReceive(this);
            }
            catch (ProgressCancelledException)
            {
                // ignore
            }
        }

        /// <summary>
        /// Opens the tool for the active project, its scrolling group and the current reference;
        /// without an active project it does nothing.
        /// </summary>
        private void uiParallelPassagesButton_Click(object sender, EventArgs e)
        {
            if (ActiveScriptureText == null)
                return;

            ParallelPassagesTool.Display(ActiveScriptureText, windowHelper.ActiveScrollingGroup, Reference);
        }

        /// <summary>
        /// Static, so it needs no form state. If the user ticked DoNotShowAgain, it disables
        /// surveys, stores the survey's ID and saves the settings.
        /// </summary>
        private static void surveyPrompt_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!(sender is SurveyPromptForm form))
                return;

            if (form.DoNotShowAgain)
            {
                Properties.Settings.Default.DisableSurvey = true;
                Properties.Settings.Default.DisabledSurveryId = form.SurveyId;
                Properties.Settings.Default.SafeSave();
            }
        }

        /// <summary>
        /// Unsaved changes must persist first; if they cannot, or the project has no versioned
        /// text, no history is shown.
        /// </summary>
        private void RequestVerseHistory(VerseRef verseRef, ScrText scrText)
        {
            if (!scrText.PersistChanges(false))
                return;

            VersionedText text = VersioningManager.Get(scrText);
            if (text == null)
                return;

            // The window found or created for the project is configured for this verse's history
            // and then shown.
            var form = (DifferencesToolForm)Windows.FindOrCreateDifferenceToolWindow(text.ScrText, true);
            form.Setup(DiffToolConfigurationInfo.ForVerseHistory(text.ScrText, verseRef, verseRef, verseRef), false);
            Windows.ShowWindow(form);
        }

        #endregion Event handlers

        /// <summary>
        /// When the reference changes, refreshes the general state and the parallel passage status.
        /// </summary>
        private void WindowsReferenceChanged(object sender, EventArgs e)
        {
            UpdateState();
            UpdateParallelPassageStatus();
        }

        /// <summary>
        /// Switching safe mode can change whether the parallel passage status applies, so it is
        /// refreshed.
        /// </summary>
        private void Default_SafeModeChanged(object sender, EventArgs e)
        {
            UpdateParallelPassageStatus();
        }
    }
}

/*
 * Shows a warning ribbon after a project's base plan has been updated. Its links dismiss the
 * ribbon, open the previous progress read-only, or restore the previous plan and progress. SetUp
 * must run before ShowMessage or any link click, because both read the stored project and
 * progress. Both of the last two actions load the newest backup file from the last 24 hours in the
 * project folder, and a missing or unreadable backup only raises an error alert.
 * ProgressMadeSinceUpgrade is only reset here; when it is true, the restore confirmation warns
 * that recorded progress will be reset.
 */
using NetLoc;
using Paratext.Data.ProjectProgress;
using Paratext.Base;
using System;
using System.IO;
using System.Windows.Forms;
using Paratext.Data;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using PtxUtils.UI;
using PtxUtils;
using Paratext.Base.ParatextWindows;
using SIL.Scripture;
using System.Globalization;

namespace Paratext.ProjectProgress
{
    public class UndoPlanUpdateRibbon : RibbonWarningMessage
    {
        /// <summary>
        /// Filled by SetUp; afterUndo is optional and runs only after a confirmed restore.
        /// </summary>
        private ProgressInfo progress;
        private ScrText scrText;
        private Action afterUndo;
        public UndoPlanUpdateRibbon()
        {
            // Starts hidden; only ShowMessage makes it visible.
            Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            Icon = RibbonIconType.LightBulb;
            MessageType = RibbonMessageType.MessageWarning;
            UnderlineLinksWhenHoverOverLabel = true;
            Visible = false;
            LinkClicked += rbnUndoUpdate_LinkClicked;
        }

        public bool ProgressMadeSinceUpgrade { get; set; }

        private void rbnUndoUpdate_LinkClicked(string target)
        {
            // Link targets have the form "plan:action", so the second segment picks the action;
            // for example, "plan:undoPlan" gives "undoPlan".
            string action = target.Split(':')[1];

            if (action == "close")
            {
                ProgressMadeSinceUpgrade = false;
                Visible = false;
                return;
            }

            string dateTime;

            var progressBackupFilename = GetLatestProjectProgressBackupFile(out dateTime); 
            // The verb "restore" or "display" is used only in the error text shown when the backup
            // cannot be read.
            var progressBackup = GetProjectProgressBackupFromFile(progressBackupFilename, action == "undoPlan" ? "restore" : "display");

            if (progressBackup is null)
                return;

            if (action == "viewPreviousVersion")
            {
                string title = Localizer.Str("UndoPlanUpdateRibbon_1", "Progress View: {0} ({1})");

                var form = FindForm() as ParatextWindow;

                // The backup is passed as read-only progress, so Display opens a new Overview
                // window instead of reusing the project's editable one.
                AssignmentsAndProgressViewsForm.Display(scrText, SubsystemInterfaces.ProgressViewType.Overview, MainForm.Current.Reference, form?.ScrollingGroup ?? SubsystemInterfaces.ScrollGroup.None,
                        progress: progressBackup, title: string.Format(title, scrText.Name, dateTime), date: dateTime);
            }
            else if (action == "undoPlan")
            {
                bool restore;
                // The stronger warning is used when progress was recorded after the upgrade,
                // because restoring discards it.
                if (ProgressMadeSinceUpgrade)
                {
                    restore = PtxUtils.UI.CustomDualButtonForm.Show(
                        Localizer.Str("UndoPlanUpdateRibbon_2", "WARNING: You have recorded progress with this new version of the plan.\n\nRestoring the previous version of the progress plan will reset recorded progress to the state prior to updating this plan."),
                        Localizer.Str("UndoPlanUpdateRibbon_3", "Paratext"),
                        Localizer.Str("UndoPlanUpdateRibbon_4", "Restore plan and reset progress"),
                        Localizer.Str("UndoPlanUpdateRibbon_5", "Cancel"),
                        AlertLevel.Warning) == DialogResult.Yes;
                }
                else
                {
                    restore = PtxUtils.UI.CustomDualButtonForm.Show(
                        string.Format(Localizer.Str("UndoPlanUpdateRibbon_6", "You are restoring both the previous version of your project plan and progress for {0}"), scrText.Name),
                        Localizer.Str("UndoPlanUpdateRibbon_7", "Paratext"),
                        Localizer.Str("UndoPlanUpdateRibbon_8", "Restore previous plan"),
                        Localizer.Str("UndoPlanUpdateRibbon_9", "Cancel"),
                        AlertLevel.Information) == DialogResult.Yes;
                }

                if (restore)
                {
                    // The backup's data replaces the live data and is saved, and only then is
                    // CancelChanges called.
                    progress.Data = progressBackup.Data;
                    progress.Save(null);
                    progress.CancelChanges();
                    Visible = false;
                    afterUndo?.Invoke();
                }
            }
        }

        public void SetUp(ScrText scrText, ProgressInfo progress, Action afterUndo = null)
        {
            this.scrText = scrText;
            this.progress = progress;
            this.afterUndo = afterUndo;
        }

        public void ShowMessage()
        {
            // Each target starts with "plan:" to match the split in rbnUndoUpdate_LinkClicked; the
            // five-space spans separate the three links.
            var labelSpans = new ILabelSpan[] {
                new LabelLinkSpan("plan:close",
                    new LabelTextSpan(Localizer.Str("UndoPlanUpdateRibbon_10", "Close this message"),
                        null, new TextStyle(true, false, false, null, TextAlign.Left, null, null))),
                new LabelTextSpan("     "),
                new LabelLinkSpan("plan:viewPreviousVersion",
                    new LabelTextSpan(Localizer.Str("UndoPlanUpdateRibbon_11", "View progress in previous version of plan"),
                        null, new TextStyle(true, false, false, null, TextAlign.Left, null, null))),
                new LabelTextSpan("     "),
                new LabelLinkSpan("plan:undoPlan",
                    new LabelTextSpan(Localizer.Str("UndoPlanUpdateRibbon_12", "Undo base plan update"),
                        null, new TextStyle(true, false, false, null, TextAlign.Left, null, null)))
            };

            // The plan name is shown with its version part removed.
            SetMessage(
                new LabelTextSpan(string.Format(Localizer.Str("UndoPlanUpdateRibbon_13", "You have updated to a new version of '{0}' plan."),
                    progress.BasePlanName.RemoveVersionFromFileName())),
                new LabelNewLineSpan(),
                new KeepTogetherSpan(labelSpans)
            );

            // A freshly shown message counts as having no progress since the upgrade, so a restore
            // gets the milder confirmation until the flag is set from outside.
            ProgressMadeSinceUpgrade = false;
            Visible = true;
        }

        private string GetLatestProjectProgressBackupFile(out string date)
        {
            string latestBackupFile = "";
            // Only files matching ProjectProgress.*.xml whose names yield a date are considered;
            // the newest qualifying one wins.
            var backupFiles = Directory.GetFiles(scrText.Directory, "ProjectProgress.*.xml");
            DateTime fileDate = DateTime.MinValue;
            foreach (var backupFile in backupFiles)
            {
                var match = ProjectProgressUtils.GetDateFromFileName(backupFile);

                if (match.Success)
                {
                    // The captured text must match yyyy-MM-dd-HHmm exactly, or ParseExact throws.
                    var fileDateTime = DateTime.ParseExact(match.Groups[1].Value, "yyyy-MM-dd-HHmm", CultureInfo.InvariantCulture);

                    // Backups dated more than 24 hours before now are skipped.
                    if (DateTime.Now.AddHours(-24) > fileDateTime)
                        continue;

                    if (fileDateTime > fileDate)
                    {
                        fileDate = fileDateTime;
                        latestBackupFile = backupFile;
                    }
                }
            }
            // With no qualifying file the path stays empty and date becomes DateTime.MinValue as
            // text; the empty path then makes the loader show its error.
            date = fileDate.ToString();

            return latestBackupFile;
        }

        private ReadOnlyProjectProgressInfo GetProjectProgressBackupFromFile(string fileName, string action)
        {
            // An empty name skips reading, and the read itself runs under IgnoreErrors; a null
            // result from either path leads to the error alert and a null return.
            var data = string.IsNullOrEmpty(fileName) ? null :
                PtxUtils.ErrorUtils.IgnoreErrors("May be corrupted", () => { return ProjectProgressData.ReadBackupFile(fileName); });

            if (data is null)
            {
                Alert.Show(string.Format(
                    Localizer.Str("UndoPlanUpdateRibbon_14", "Paratext was unable to {0} the previous version of progress for {1} because the progress data file could not be read.\n\nPlease contact your Paratext supporter, or use 'Main menu > Help > Give feedback' to report this problem."),
                    action, progress.BasePlanName.RemoveVersionFromFileName()),
                    Localizer.Str("UndoPlanUpdateRibbon_15", "Paratext"), AlertButtons.OK, AlertLevel.Error);
                return null;
            }
            // Wrapped as read-only progress, which the progress window treats as a backup view.
            return new ReadOnlyProjectProgressInfo(scrText, data);
        }
    }
}

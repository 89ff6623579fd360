/*
 * Downloads Paratext installer files in the background and later applies them through an external
 * elevated helper. Setup fixes the download folder and the path of the update-info file that later
 * steps share. CheckForUpdateAsync and GetAnUpdateAsync run Update on a background thread. Update
 * queries UpdateInfo, lazily creates the shared REST client, and saves one file per call through a
 * ".tmp" name. ApplyDownloadedUpdates reads and deletes the update-info XML, keeps the files that
 * apply to installed products, checks their MD5, asks the user, starts ProcRunner and exits the
 * process. On Linux almost every entry point returns at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NetLoc;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.RegistryServerAccess;
using PtxUtils;
using SIL.IO;
using static Paratext.Data.RESTClient;

namespace Paratext.Base
{
    /// <summary>
    /// Manages download and installation of Paratext updates
    /// </summary>
    [SuppressMessage("Gendarme.Rules.Design", "StaticHolderTypesShouldNotHaveConstructorsRule",
        Justification = "SFM - not worth refactoring to have no constructors")]
    public static class UpdateManager
    {
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// when no one has subscribed.
        /// </summary>
        public static event EventHandler DownloadStarted = (a, b) => { };
        public static event EventHandler DownloadCancelled = (a, b) => { };
        public static event EventHandler DownloadCompleted = (a, b) => { };
        /// <summary>
        /// Set by CancelCurrentDownload; nothing in this class clears it again.
        /// </summary>
        public static bool DownloadCanceledThisSession;
        /// <summary>
        /// This contains the full path to the downloaded file, and is useful when this program is used to show status
        /// about a download in progress, because it will be the path to the incomplete file in the updates folder.
        /// </summary>
        public static string DownloadPath { get; set; }

        /// <summary>
        /// Set only by Setup. The file-listing methods use it unchecked, so Setup must have run
        /// first on Windows.
        /// </summary>
        private static string downloadFolder;
        /// <summary>
        /// Stays null when internet use is restricted. File.Exists(null) returns false, so
        /// ApplyDownloadedUpdates then does nothing.
        /// </summary>
        private static string updateInfoPath;
        public static bool AutoUpdatesOn { get; set; }
        /// <summary>
        /// Created on the first Update call and reused afterwards. Until then, the progress, size
        /// and status methods return 0 or NotStarted.
        /// </summary>
        private static UpdateServerRESTClient updateClient;

        public static void Setup(string folder, bool autoUps)
        {
            // On Linux the folder and paths are never set, so methods that list downloadFolder
            // must not be reached there.
            if (Platform.IsLinux)
                return;

            AutoUpdatesOn = autoUps;
            downloadFolder = folder;
            try
            {
                if (!Directory.Exists(downloadFolder))
                {
                    Directory.CreateDirectory(downloadFolder);
                }
                // In restricted mode the download is cancelled and DownloadCanceledThisSession is
                // set, while updateInfoPath stays unset.
                if (InternetAccess.Status == InternetUse.Restricted)
                {
                    // Normally the DownloadCancelled event will do this. But no one is likely to be listening
                    // for that at startup.
                    CancelCurrentDownload();
                }
                else
                {
                    updateInfoPath = Path.Combine(downloadFolder, UpdateInfo.UpdateFileName);
                }
            }
            catch (Exception ex)
            {
                // Failures such as being unable to create the folder are only traced, so Setup
                // never throws.
                Trace.TraceError(ex.Message);
            }
        }

        /// <summary>
        /// Returns a double representing the percent progress. Eg: 0.34 == 34% downloaded.
        /// </summary>
        public static double GetProgress()
        {
            if (updateClient == null)
                return 0;

            return updateClient.GetCurrProgress();
        }

        /// <summary>
        /// Returns the size of the download in mb
        /// </summary>
        public static double DownloadSize()
        {
            if (updateClient == null)
                return 0;

            return updateClient.GetCurrFileSize();
        }

        /// <summary>
        /// Returns the DLStatus of the current update.
        /// </summary>
        public static DLStatus GetStatus()
        {
            if (updateClient == null)
                return DLStatus.NotStarted;

            return updateClient.GetCurrStatus();
        }

        /// <summary>
        /// Returns true if updates are ready to be installed.
        /// </summary>
        public static bool AreUpdatesAvailable()
        {
            if (Platform.IsLinux)
                return false;

            // Answers from the files in the folder alone, not from the update-info file.
            return AvailableUpdateFileNames().Any();
        }

        /// <summary>
        /// Returns the paths of the update files present in the download folder.
        /// </summary>
        private static string[] AvailableUpdateFileNames()
        {
            // The wildcard matches installer and patch extensions such as ".msi" and ".msp".
            // Executables are added next, so this list is wider than the one GetLatestUpdate uses.
            var availableUpdateFiles = new List<string>(Directory.GetFiles(downloadFolder, "*.ms?"));
            availableUpdateFiles.AddRange(Directory.GetFiles(downloadFolder, "*.exe"));
            return availableUpdateFiles.ToArray();
        }

        /// <summary>
        /// Check for an update and download it.
        /// </summary>
        public static void CheckForUpdateAsync()
        {
            if (Platform.IsLinux)
                return;

            // Runs only when automatic updates are on; GetAnUpdateAsync starts the same work
            // without this check.
            if (AutoUpdatesOn)
            {
                // This was running on the qthread, which is a different time quanta (not THREAD_PRIORITY_ABOVE_NORMAL)
                // than the UI thread, causing quite a scrolling lag for shortly after startup.
                // Update checking uses the same number of API calls whether running in the foreground or in background.
                Thread qThread = new Thread(() => ErrorUtils.IgnoreErrors("Updates are optional", Update, true))
                {
                    IsBackground = true
                };
                qThread.Start();
            }
        }

        public static void GetAnUpdateAsync()
        {
            if (Platform.IsLinux)
                return;

            Thread qThread = new Thread(() => ErrorUtils.IgnoreErrors("Updates are optional", Update, true))
            {
                IsBackground = true
            };
            qThread.Start();
        }

        /// <summary>
        /// Returns the newest downloaded update file by comparing timestamps.
        /// </summary>
        public static string GetLatestUpdate()
        {
            // Only ".ms?" files are considered here. For example, with a.msp written at 10:00 and
            // b.msp at 11:00, the loop keeps b.msp.
            string[] files = Directory.GetFiles(downloadFolder, "*.ms?");
            DateTime latestTime = default(DateTime);
            string latestFile = null;

            foreach (string file in files)
            {
                DateTime writeTime = File.GetLastWriteTime(file);
                if (latestFile == null || writeTime.CompareTo(latestTime) > 0)
                {
                    latestTime = writeTime;
                    latestFile = file;
                }
            }

            // With no files, latestFile stays null and Path.GetFileName returns null.
            return Path.GetFileName(latestFile);
        }

        public static string GetVersionOfAvailableUpdate()
        {
            List<UpdateInfo.Update> updates = UpdateInfo.GetUpdates(UpdateInfo.Priorities.Normal);
            // Returns null when the query failed or found nothing; otherwise FirstOrDefault cannot
            // be null, because the list has at least one entry.
            if (!UpdateInfo.LastQuerySuccessful || updates == null || updates.Count == 0)
                return null;

            UpdateInfo.Update firstImportantUpdate = updates.FirstOrDefault();
            return firstImportantUpdate.Version;
        }

        /// <summary>
        /// Cancels current download, if any.
        /// </summary>
        public static void CancelCurrentDownload()
        {
            // The event is raised first and the flag set last. This works even with no client yet,
            // as in the call from Setup.
            DownloadCancelled(null, EventArgs.Empty);
            if (updateClient != null)
                updateClient.CancelCurrentDownload();
            DownloadCanceledThisSession = true;
        }

        public static void DeleteUnappliedUpdates()
        {
            // Removes every ".ms?" and ".exe" file in the download folder, whatever update it came
            // from.
            if (AreUpdatesAvailable())
            {
                foreach (string updateFile in AvailableUpdateFileNames())
                {
                    RobustFile.Delete(updateFile);
                }
            }
        }

        public static void ApplyDownloadedUpdates()
        {
            // Nothing happens unless a download has left an update-info file behind.
            if (!File.Exists(updateInfoPath))
                return;
            try
            {
                // A false result means no updater was launched, for example the user declined or
                // validation failed, so Paratext keeps running.
                if (!ApplyDownloadedUpdatesInternal())
                    return;
            }
            catch (Exception ex)
            {
                // Any exception while reading or applying discards the downloaded files, so a
                // broken update is not retried from disk.
                DeleteUnappliedUpdates();
                Trace.TraceError("Error reading update file: {0}", ex.ToString());
                return;
            }
            Trace.TraceInformation("{0}", "Shutting down Paratext to apply updates.");
            Trace.Flush();
            // Reached only after the helper process has started; this process then ends with exit
            // code 0.
            Environment.Exit(0);
        }

        public static void RepairProduct(string productId)
        {
            // The file argument is the "repair_" name, not a path. isRepair skips the confirmation
            // prompt and passes "None" to the helper.
            if (ExecuteUpdateFile("repair_" + productId, true))
            {
                Trace.TraceInformation("{0}", "Shutting down Paratext to run repair.");
                Trace.Flush();
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// The return value comes from the last RunUpdate call only. An empty list gives false, and
        /// the caller then stays running.
        /// </summary>
        private static bool ApplyDownloadedUpdatesInternal()
        {
            bool launchedUpdater = false;
            List<UpdateInfo.UpdateFile> updateFiles = GetUpdateFilesFromDir();
            foreach (UpdateInfo.UpdateFile file in updateFiles)
            {
                launchedUpdater = RunUpdate(file);
            }
            return launchedUpdater;
        }

        private static List<UpdateInfo.UpdateFile> GetUpdateFilesFromDir()
        {
            // The info file is deleted right after it is read, so each downloaded set is processed
            // at most once, whether or not applying succeeds.
            var updateInfo = (UpdateInfo)Memento.GetXml<UpdateInfo>(updateInfoPath);
            var updateFiles = new List<UpdateInfo.UpdateFile>();

            RobustFile.Delete(updateInfoPath);

            // When the XML cannot be read, the method returns before the cleanup below, leaving
            // the downloaded files in place.
            if (updateInfo == null)
                return updateFiles;

            foreach (UpdateInfo.Product product in UpdateInfo.CurrentProducts)
            {
                // For each installed product, only the first listed update that applies is used,
                // and all of its files are queued.
                UpdateInfo.Update update = updateInfo.Updates.FirstOrDefault(u => UpdateInfo.DoesUpdateApply(u, product));
                if (update != null)
                {
                    foreach (UpdateInfo.UpdateFile file in update.UpdateFile)
                    {
                        updateFiles.Add(file);
                    }
                }
            }

            // If there were no updates specified, delete any lingering update files.
            if (updateFiles.Count == 0)
            {
                DeleteUnappliedUpdates();
            }
            return updateFiles;
        }

        private static bool RunUpdate(UpdateInfo.UpdateFile file)
        {
            var success = false;
            string updatePath = Path.Combine(downloadFolder, file.FileName);

            // A file whose checksum does not match is reported and deleted. False is returned
            // without starting any installer.
            if (!ValidDownloadFile(updatePath, file.Signature))
            {
                var caption = Localizer.Str("UpdateManager_1", "Paratext Update");
                Alert.Show(
                    Localizer.Str("UpdateManager_2",
                    "The automatic download for a Paratext update did not succeed.\r\n\r\nIf you want to prevent Paratext from retrying to download this update, turn off Automatically Update Paratext on the Help menu."),
                    caption, icon: AlertLevel.Error);
                RobustFile.Delete(updatePath);
                return success;
            }

            try
            {
                // ApplicationException messages select the handling. "Close all programs" gives a
                // warning, a "Failed update" prefix gives one more attempt, and anything else is
                // rethrown to ApplyDownloadedUpdates.
                success = ApplyElevatedUpdate(updatePath);
            }
            catch (ApplicationException e)
            {
                if (e.Message.Contains("Close all programs and retry patch"))
                {
                    // patch didn't show anything because we were in quiet mode for ProcRunner. This can occur if a user has opened a file from their download area (in Outlook typically) and
                    // then goes to launch a Paratext update from its temp folder. If they use IE to download as a temp file this error doesn't happen. Odd. Anyway here is the answer:
                    Trace.TraceError(e.Message);
                    Alert.Show(
                        Localizer.Str("UpdateManager_3",
                        "A file is in use so the Paratext auto-update cannot complete. Close other programs that may be accessing Paratext files. You should try rebooting if you see this warning a second time."),
                        Localizer.Str("UpdateManager_4", "Paratext"), icon: AlertLevel.Warning);
                    return success;
                }
                // ProcRunner4.exe should restart corrupted update.
                if (e.Message.StartsWith("Failed update", StringComparison.Ordinal))
                {
                    success = ApplyElevatedUpdate(updatePath);
                }
                else
                {
                    throw;
                }
            }
            return success;
        }

        /// <summary>
        /// Loops only to retry after the user cancels the elevation prompt. Each pass calls
        /// ExecuteUpdateFile again, which also asks again whether to install now.
        /// </summary>
        private static bool ApplyElevatedUpdate(string localPath)
        {
            var success = false;
            var caption = Localizer.Str("UpdateManager_5", "Paratext Update");

            while (true)
            {
                try
                {
                    success = ExecuteUpdateFile(localPath, isRepair: false);
                    break;
                }
                catch (System.ComponentModel.Win32Exception e)
                {
                    // Win32 error 1223 is handled as the user cancelling. Answering No ends the
                    // loop with success still false.
                    if (e.NativeErrorCode == 1223) // The operation was canceled by the user
                    {
                        var result = Alert.Show(Localizer.Str("UpdateManager_6",
                            "In order for the update to be successfully applied, you need to give permission.\r\nWould you like to try again?"),
                            caption, AlertButtons.YesNo);
                        if (result == AlertResult.No)
                        {
                            Alert.Show(Localizer.Str("UpdateManager_7",
                                "If you want to prevent Paratext from retrying to download this update, turn off Automatically Update Paratext on the Help menu."));
                            break;
                        }
                        continue;
                    }
                    if (e.NativeErrorCode == 5) // Access denied: when our elevated process cannot apply the update. For example: When we are in a virtualized environment on Windows 7.
                    {
                        Alert.Show(
                            Localizer.Str("UpdateManager_8",
                            "Update could not be applied. You will need to have an administrator update Paratext for you.  If you want to prevent Paratext from retrying to download this update, turn off Automatically Update Paratext on the Help menu."),
                            caption, icon: AlertLevel.Warning);
                        break;
                    }
                    // Other Win32 errors propagate to RunUpdate and ApplyDownloadedUpdates.
                    throw;
                }
            }
            return success;
        }

        private static bool ExecuteUpdateFile(string localFile, bool isRepair)
        {
            // For updates, declining with No or Cancel returns false before any process starts.
            if (!isRepair)
            {
                var alert = Alert.Show(Localizer.Str("UpdateManager_9",
                    "A Paratext update has been downloaded.\n\nDo you want to install it now? (You will need to grant permission to the installer.)"),
                    Localizer.Str("UpdateManager_10", "Update Paratext now?"), AlertButtons.YesNoCancel, icon: PtxUtils.AlertLevel.Question);
                if (alert.Equals(PtxUtils.AlertResult.Cancel) || alert.Equals(PtxUtils.AlertResult.No))
                {
                    return false;
                }
            }

            ProcessStartInfo updateInfo = new ProcessStartInfo();
            // Looks for the Paratext 9 helper under Common Program Files and falls back to the
            // Paratext 8 helper. If neither exists, the user sees the missing path and execution
            // still continues.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
                "Paratext 9", "ProcRunner4.exe");
            if (!File.Exists(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
                    "Paratext 8", "ProcRunner2.exe");
            }
            if (!File.Exists(path))
            {
                Alert.Show(string.Format(Localizer.Str("UpdateManager_11", "The update manager could not be found: {0}"), path));
            }
            path = path.Replace("\\", "\\\\");
            Trace.TraceInformation("path: " + path);
            updateInfo.FileName = path;
            updateInfo.UseShellExecute = false;
            updateInfo.CreateNoWindow = true;
            updateInfo.RedirectStandardError = true;
            updateInfo.RedirectStandardInput = true;
            updateInfo.RedirectStandardOutput = true;
            string app = isRepair ? "None" : "PT9";
            // The first argument is the quoted update path, followed by "PT9", or by "None" for a
            // repair.
            updateInfo.Arguments = "\"" + localFile + "\" " + app;
            try
            {
                // Returns true as soon as the helper starts, without waiting for it to finish; the
                // caller then exits the process.
                Process.Start(updateInfo);
            }
            catch (Exception ex)
            {
                // On Windows 7, 32-bit vs. 64-bit can still cause a Win32 exception up to managed code.
                // Just log details then rethrow exception.
                PtxUtils.ErrorUtils.LogException(ex);
                Trace.Flush();
                throw;
            }
            return true;
        }

        // This will be run in background, so no SPIncrementBusy calls!
        // Don't want background downloads causing error dialogs!
        private static DLStatus Update()
        {
            List<UpdateInfo.Update> updates = UpdateInfo.GetUpdates(UpdateInfo.Priorities.Normal);
            // The query is checked before the list is used, so a failed query yields Error instead
            // of touching the list.
            if (!UpdateInfo.LastQuerySuccessful)
                return DLStatus.Error;

            var updateFiles = updates.SelectMany(u => u.UpdateFile).ToList();
            if (updateFiles.Count == 0)
                return DLStatus.NotStarted;

            // NOTE: Caller must have saved the update info file such that this path will work.
            // Need to save this here so that when we are checking if the file exists or not
            // we are getting the right path.
            var uriPath = updateFiles[0].Url.Substring(0, updateFiles[0].Url.LastIndexOf('/') + 1);
            if (updateClient == null)
                updateClient = new UpdateServerRESTClient(uriPath, ApplicationProduct.DefaultVersion);

            // A download already running on the shared client is not started a second time.
            if (updateClient.GetCurrStatus() == DLStatus.Started)
                return DLStatus.Started;

            foreach (UpdateInfo.UpdateFile file in updateFiles)
            {
                DownloadPath = Path.Combine(downloadFolder, file.FileName);
                // A file already present under its final name counts as done. The ".tmp" step
                // below means only completed downloads reach that name.
                if (File.Exists(DownloadPath))
                {
                    return DLStatus.Cached;
                }
                DownloadStarted(null, EventArgs.Empty);

                // A failed download moves on to the next file. Failed is returned only when every
                // file fails.
                if (updateClient.GetFile(file.FileName, DownloadPath + ".tmp"))
                {
                    RobustFile.Move(DownloadPath + ".tmp", DownloadPath);
                    DownloadCompleted(null, EventArgs.Empty);
                    return DLStatus.Cached;
                }
            }

            return DLStatus.Failed;
        }

        private static bool ValidDownloadFile(string localPath, string signature)
        {
            // An empty signature is accepted without reading the file.
            if (string.IsNullOrEmpty(signature))
                return true;

            string md5Sig = FileUtils.CalculateFileMD5(localPath);
            // The file's MD5 is compared as text with the expected signature, ignoring case.
            return md5Sig.Equals(signature, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Passes the base URI and product version to RESTClient. Update uses this type for the
    /// progress, size, status and download calls.
    /// </summary>
    public class UpdateServerRESTClient : RESTClient
    {
        public UpdateServerRESTClient(string baseUri, string applicationProductVersion) : base(baseUri, applicationProductVersion)
        {
        }
    }
}

/*
 * Downloads application updates in the background through a BITS job on Windows, then installs
 * them on request. Setup must run first: it stores the configuration, creates the Manager and
 * subscribes to job changes. CheckForUpdateAsync, CheckForUpdateSync and the modification handler
 * all go through Update. Under syncHandle, Update queries the available updates and finds,
 * replaces or creates the one job named jobName. When that job is transferred, Update completes it
 * and writes UpdateInfo.xml, and the presence of that file marks updates as ready.
 * ApplyDownloadedUpdates reads that file back, checks each downloaded file's MD5, hands each file
 * to an external helper process and then exits the application.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.BITS;
using System.Security;
using System.Threading;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.ProblemReporter;
using PtxUtils;
using static System.Environment;
using File = System.IO.File;

namespace Paratext.Base
{
	/// <summary>
	/// All state is static and process-wide, so one job is tracked per process; Update, Cancel,
	/// GetProgress and GetJobStatus take syncHandle, while JobName, JobSize and the modification
	/// handler read fields without it.
	/// </summary>
	public static class BITSUpdater
	{
		/// <summary>
		/// Result of Update: CheckForUpdateSync shows an alert for Downloading, Error and None,
		/// prompts for Restart, and returns false with no alert for QueryFailed.
		/// </summary>
		public enum Status
		{
			None,
			Downloading,
			Restart,
			Error,
			QueryFailed,
			NoFiles
		}

		/// <summary>
		/// Update can run at the same time on the background thread from CheckForUpdateAsync and on
		/// the thread that calls CheckForUpdateSync, so every read or write of job goes through
		/// this lock.
		/// </summary>
		static readonly object syncHandle = new object();
		/// <summary>
		/// Stays null when Setup returned early or failed before creating it; Update then returns
		/// Error and CheckForUpdateSync returns false.
		/// </summary>
		static Manager manager;
		static string applicationName;
		/// <summary>
		/// The job is found again by DisplayName, so a job left queued by an earlier session is
		/// picked up rather than duplicated.
		/// </summary>
		static string jobName;
		static string downloadFolder;
		/// <summary>
		/// The existence of this file, not its contents, is what HasDownloadedUpdates reports and
		/// what ApplyDownloadedUpdates requires.
		/// </summary>
		static string updateInfoPath;
		/// <summary>
		/// Once true, every later Update returns Restart without querying again; only the creation
		/// of a new job clears it.
		/// </summary>
		static bool restartNeeded;
		/// <summary>
		/// Makes the modification handler react to the Transferred state only once per job, since
		/// BITS may raise further modifications while the job stays in that state.
		/// </summary>
		static bool transferCompleted;
		static Job job;
		/// <summary>
		/// Once set, Update returns Error instead of starting a new job until the process restarts.
		/// </summary>
		static bool downloadCanceledThisSession;

		private static string prxyHost;
		private static int prxyPort;
		private static string prxyUsername;
		private static string prxyPassword;

		public static event EventHandler DownloadStarted;
		public static event EventHandler DownloadCancelled;

		/// <summary>
		/// Returning early on Linux, or with a Socks proxy while online, leaves manager null, and
		/// that disables every later call.
		/// </summary>
		public static void Setup(string applicationName, string jobName, string downloadFolder, string proxyHost, int proxyPort, string proxyUsername, string proxyPassword)
		{
			if (Platform.IsLinux)
				return;

			if (RESTClient.ProxyMode == "Socks" && Data.InternetAccess.Status == InternetUse.Online)
				return; // Can't use BITSUpdater with Socks while online

			prxyHost = proxyHost;
			prxyPort = proxyPort;
			prxyUsername = proxyUsername;
			prxyPassword = proxyPassword;
			BITSUpdater.applicationName = applicationName;
			BITSUpdater.jobName = jobName;
			BITSUpdater.downloadFolder = downloadFolder;

			try
			{
				if (!Directory.Exists(downloadFolder))
					Directory.CreateDirectory(downloadFolder);

				updateInfoPath = Path.Combine(downloadFolder, "UpdateInfo.xml");

				manager = new Manager();
				manager.OnModification += Manager_OnModification;

				// Offline at startup cancels any persisted job, and Cancel also sets
				// downloadCanceledThisSession, so no download starts in this session.
				if (Data.InternetAccess.Status == InternetUse.Offline)
					Cancel();
			}
			catch (Exception e)
			{
				Trace.TraceError(e.Message);
			}
		}

		/// <summary>
		/// Runs for changes to any BITS job, so it filters on jobName. On the first Transferred
		/// state it runs CheckForUpdateSync, whose Update call completes the job and shows the
		/// restart prompt.
		/// </summary>
		static void Manager_OnModification(object sender, JobModificationEventArgs e)
		{
			if (e.Job != null && e.Job.DisplayName == jobName)
			{
				Trace.TraceInformation("Job {0}: {1} {2}/{3} {4}", e.Job.DisplayName, e.Job.State, e.Job.Progress.BytesTransferred, e.Job.Progress.BytesTotal, e.Error);
				if (e.Job.State == JobState.Transferred && !transferCompleted)
				{
					transferCompleted = true;
					CheckForUpdateSync();
				}
			}
		}

		/// <summary>
		/// Starts a background thread to query updates & start download, etc. Use this for periodic checks (e.g. at startup).
		/// If the query fails, e.g. offline, then it's silent.
		/// To see query/download progress, watch using IsDownloading.
		/// To download new updates and restart, call ApplyDownloadedUpdates().
		/// </summary>
		public static void CheckForUpdateAsync()
		{
			if (Platform.IsLinux)
				return;

			// The Status is discarded and non-critical exceptions are swallowed; the only visible
			// effects are the job state, UpdateInfo.xml and the DownloadStarted event.
			var thread = new Thread(() => ErrorUtils.IgnoreErrors("Updating is optional",
				() => Update(), rethrowCriticalExceptions:true));
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Non-performance-critical. Call on main thread to do blocking query for updates and inform
		/// user if something is downloading. Use this for manual checks (e.g. Help menu).
		/// </summary>
		public static bool CheckForUpdateSync()
		{
			if (manager == null)
				return false;

			try
			{
				// NoFiles has no case here and falls through to return true without an alert.
				switch (Update())
				{
					case Status.Downloading:
						Alert.Show(string.Format(NetLoc.Localizer.Str("BITSUpdater_1", "Software updates for {0} are downloading."), UpdateInfo.AppName),
							NetLoc.Localizer.Str("BITSUpdater_2", "Software Updates"), initialNotificationLevel: AlertLevel.Info);
						Trace.TraceInformation("~~~ {0}", "Software updates for " + UpdateInfo.AppName + " are downloading.");
						break;
					case Status.Error:
						Alert.Show(NetLoc.Localizer.Str("BITSUpdater_3", "Error downloading software updates. You could try restarting."),
							NetLoc.Localizer.Str("BITSUpdater_4", "Software Updates"), initialNotificationLevel: AlertLevel.Warning);
						Trace.TraceInformation("~~~ {0}", "Error downloading software updates.");
						break;
					case Status.None:
						Alert.Show(string.Format(NetLoc.Localizer.Str("BITSUpdater_5", "{0} is up-to-date."), UpdateInfo.AppName),
							NetLoc.Localizer.Str("BITSUpdater_6", "Software Updates"), initialNotificationLevel: AlertLevel.Info);
						Trace.TraceInformation("~~~ {0}", UpdateInfo.AppName + " is up-to-date.");
						break;
					case Status.Restart:
						PromptRestart();
						break;
					case Status.QueryFailed:
						return false;
				}
				return true;
			}
			catch (Exception e)
			{
				Trace.TraceWarning("BITSUpdater.CheckForUpdatesSync exception = {0}", e.Message);
				return false;
			}
		}

		private static void PromptRestart()
		{
			Alert.Show(string.Format(NetLoc.Localizer.Str("BITSUpdater_7", "Software updates for {0} are ready to install. Please restart the application at your convenience."), UpdateInfo.AppName),
				NetLoc.Localizer.Str("BITSUpdater_8", "Software Updates"), initialNotificationLevel: AlertLevel.Info); // Ready to restart and install new updates
		}

		/// <summary>
		/// The order of the steps matters: the restart check comes before the query, the file
		/// comparison can drop an outdated job before the empty-list check, and the session-cancel
		/// check comes before a new job is created. Returns Downloading while an existing or new
		/// job is still in progress.
		/// </summary>
		static Status Update()
		{
			bool startedDownload = false;
			lock (syncHandle)
			{
				if (manager == null)
					return Status.Error;

				if (restartNeeded)
					return Status.Restart; // waiting to restart and install new updates

				var updates = UpdateInfo.GetUpdates(UpdateInfo.Priorities.Normal);
				if (!UpdateInfo.LastQuerySuccessful)
					return Status.QueryFailed;
				// Flattened in update order; this order is compared with the job's file order
				// below.
				var files = updates.SelectMany(u => u.UpdateFile).ToList();

				if (job == null)
				{
					manager.Jobs.Update();
					job = manager.Jobs.Cast<Job>().FirstOrDefault(j => j.DisplayName == jobName);
				}

				if (job != null)
				{
					// If the job is changed, cancel it so a new one is downloaded.
					var jobFiles = job.Files.Cast<System.Net.BITS.File>().Select(f => f.RemoteFileName).ToArray();
					var updateFiles = files.Select(f => f.Url).ToArray();

					// SequenceEqual is order-sensitive, so the same URLs in a different order also
					// count as a change. Example: job [a, b] against updates [b] cancels the job,
					// and job is null afterwards, so a new job with [b] is built below.
					if (!jobFiles.SequenceEqual(updateFiles))
					{
						Trace.TraceInformation("Job files changed. \r\nWere:\r\n" + String.Join("\r\n", jobFiles) + "\r\nAre:\r\n" + String.Join("\r\n", updateFiles));
						// Cancel always sets the session flag, so it is restored: a job that is
						// replaced because its files changed must not block its replacement.
						bool wasCanceledThisSession = downloadCanceledThisSession;
						Cancel();
						downloadCanceledThisSession = wasCanceledThisSession;
					}
				}

				// If there is no Job & no files, there is no update needed.
				if (files.Count == 0)
					return Status.None;

				// If the last attempt to download the update didn't work, don't keep retrying.
				// Next session try again.
				if (downloadCanceledThisSession)
					return Status.Error;

				if (job == null)
				{
					job = new Job(jobName);
					if (!String.IsNullOrEmpty(prxyHost))
					{
						var proxySettings = new JobProxySettings
						{
							ProxyUsage = ProxyUsage.Override,
						};
						var proxyHost = prxyHost + ":" + prxyPort;
						var bitsProxyServers = "http=http://" + proxyHost;
						proxySettings.ProxyList = bitsProxyServers;
						proxySettings.ProxyBypassList = null;
						job.ProxySettings = proxySettings;
						if (!String.IsNullOrEmpty(prxyUsername))
						{
							var credentials = new Credentials();
							var secureUserName = new SecureString();
							foreach (var chr in prxyUsername)
								secureUserName.AppendChar(chr);
							credentials.UserName = secureUserName;
							if (!String.IsNullOrEmpty(prxyPassword))
							{
								var securePassword = new SecureString();
								foreach (var chr in prxyPassword)
									securePassword.AppendChar(chr);
								credentials.Password = securePassword;
							}
							credentials.Scheme = AuthScheme.Basic;
							credentials.Target = AuthTarget.Proxy;
							job.SetCredentials(credentials);
						}
					}
					job.AutoComplete = false;
					job.AutoCancelOnTransientError = false;
					job.AutoCancelOnError = true;
					job.NoProgressTimeout = 300; // 5 mins
					job.MinimumRetryDelay = 5;
					foreach (var file in files)
					{
						// Each file is saved under downloadFolder by its FileName, the same path
						// ApplyDownloadedUpdatesInternal rebuilds to check and install it.
						var filePath = Path.Combine(downloadFolder, file.FileName);
						job.Files.Add(file.Url, filePath);
						Trace.TraceInformation("Added update file {0} <= {1}", filePath, file.Url);
					}

					// Clears both flags for the new job so the modification handler can fire once
					// for it.
					restartNeeded = false;
					transferCompleted = false;
					manager.Jobs.Add(job);
					job.Resume();
					// The inactive job stays referenced and queued; the next Update reaches the
					// Error/Inactive branch and removes it.
					if (job.State == JobState.Inactive)
					{
						Trace.TraceError("Update job state is Inactive: {0}", job.Error.Description);
						return Status.Error;
					}

					startedDownload = true;
				}

				if (job == null)
					return Status.None;

				if (job.State == JobState.Transferred)
				{
					try
					{
						// If Complete throws, the job is cancelled and forgotten, but the session
						// flag is not set, so the next Update builds a fresh job.
						job.Complete();
					}
					catch (Exception e)
					{
						Trace.TraceError(e.Message);
						job.Cancel();
						manager.Jobs.Remove(job);
						job = null;
						return Status.Error;
					}

					try
					{
						// Saves the updates from this query, not the job's file list;
						// ApplyDownloadedUpdatesInternal later matches these against the current
						// products.
						var info = new UpdateInfo() { Updates = new List<UpdateInfo.Update>() };
						info.Updates.AddRange(updates);
						using (var outstream = new StreamWriter(updateInfoPath))
						{
							UpdateInfo.Serializer.Serialize(outstream, info);
							outstream.Flush();
							outstream.Close();
						}
					}
					catch (Exception e)
					{
						Trace.TraceError("Error occured writing {0} update {1} to {2}", job.State, jobName, updateInfoPath);
						Trace.TraceError(e.Message);
						job.Cancel();
						manager.Jobs.Remove(job);
						job = null;
						return Status.Error;
					}

					restartNeeded = true;
					job = null;
					return Status.Restart;
				}

				// A job cancelled outside this class raises DownloadCancelled and blocks new
				// downloads for the rest of the session.
				if (job.State == JobState.Cancelled)
				{
					manager.Jobs.Remove(job);
					job = null;
					DownloadCancelled?.Invoke(null, EventArgs.Empty);
					downloadCanceledThisSession = true;
					return Status.Error;
				}

				if (job.State == JobState.Error || job.State == JobState.Inactive)
				{
					Trace.TraceError("Job is in state {0} and is being removed from the queue.", job.State);
					manager.Jobs.Remove(job);
					job = null;
					return Status.Error;
				}
			}

			// Raised after the lock is released and only by the call that created the job, so a
			// job picked up from an earlier session raises nothing.
			if (DownloadStarted != null && startedDownload) // null check just is insurance since event could go null.
				DownloadStarted(null, EventArgs.Empty);

			return Status.Downloading;
		}

		/// <summary>
		/// Removes the job from the manager even when it cannot be cancelled, and marks the session
		/// so Update will not start another; exceptions are only traced.
		/// </summary>
		public static void Cancel()
		{
			lock (syncHandle)
			{
				try
				{
					if (manager == null)
						return;

					LoadJob();

					if (job == null)
						return;

					if (job.CanCancel)
						job.Cancel();

					manager.Jobs.Remove(job);
					manager.Jobs.Update();
					job = null;
					downloadCanceledThisSession = true;
				}
				catch (Exception ex)
				{
					Trace.TraceError("Error cancelling BITS: {0}", ex.Message);
				}
			}
		}

		/// <summary>Query download progress [0..1].</summary>
		public static double GetProgress()
		{
			lock (syncHandle)
			{
				try
				{
					LoadJob();
					if (job == null || job.Progress.BytesTotal == 0)
						return 1;

					return (double)job.Progress.BytesTransferred / job.Progress.BytesTotal;
				}
				catch (Exception)
				{
					return 0; // assume job is progress; maybe it's cancelled - have to deal with that later...
				}
			}
		}
		/// <summary>
		/// Returns Error both when no job exists and when the query throws, so callers cannot tell
		/// the two apart.
		/// </summary>
		public static JobState GetJobStatus()
		{
			lock (syncHandle)
			{
				try
				{
					LoadJob();
					if (job != null)
						return job.State;
					return JobState.Error;
				}
				catch (Exception)
				{
					return JobState.Error;
				}
			}
		}

		/// <summary>Non-performance critical. Check for downloaded updates without blocking thread.</summary>
		public static bool HasDownloadedUpdates
		{
			get
			{
				Trace.TraceInformation("BITSUpdater.HasDownloadedUpdates entry - returning {0}.", File.Exists(updateInfoPath));
				return File.Exists(updateInfoPath);
			}
		}

		private static void CancelDownloadedUpdates()
		{
			if (HasDownloadedUpdates)
			{
				SIL.IO.RobustFile.Delete(updateInfoPath);
			}
		}

		/// <summary>
		/// Once the info file exists, the process always exits with code 0, whether or not the
		/// install worked. On failure the info file is deleted, so the next start does not try
		/// again, and the exception is reported.
		/// </summary>
		public static void ApplyDownloadedUpdates()
		{
			if (!File.Exists(updateInfoPath))
				return;
			try
			{
				ApplyDownloadedUpdatesInternal();
				SIL.IO.RobustFile.Delete(updateInfoPath);
			}
			catch (Exception e)
			{
				CancelDownloadedUpdates();
				ErrorReporter.Default.ReportException(e, new FeedbackAttachment[] { } );
			}

			Environment.Exit(0);
		}

		/// <summary>
		/// The info file is deleted right after it is read, before anything is installed, so a
		/// failure part way through is not retried from this file. For each current product only
		/// the first applicable update is used.
		/// </summary>
		private static void ApplyDownloadedUpdatesInternal()
		{
			UpdateInfo updateInfo;
			// Apply updates
			using (var instream = new StreamReader(updateInfoPath))
				updateInfo = (UpdateInfo)UpdateInfo.Serializer.Deserialize(instream);

			SIL.IO.RobustFile.Delete(updateInfoPath);

			// This array is cached upon start so the downloaded updates should match what the app is using.
			// This is a sanity check.
			foreach (var product in UpdateInfo.CurrentProducts)
			{
				var update = updateInfo.Updates.FirstOrDefault(u => UpdateInfo.DoesUpdateApply(u, product));
				if (update != null)
				{
					foreach (var updateFile in update.UpdateFile)
					{
						var localPath = Path.Combine(downloadFolder, updateFile.FileName);
						// A mismatched file is deleted and the user warned; the remaining files
						// are still processed.
						if (!ValidDownloadFile(localPath, updateFile.Signature))
						{
							var title = string.Format(NetLoc.Localizer.Str("BITSUpdater_9","{0} Update"), applicationName);
							Alert.Show(string.Format(NetLoc.Localizer.Str("BITSUpdater_10","The automatic download for a {0} update did not succeed.\r\n\r\nIf you want to prevent {0} from retrying to download this update, turn off Automatically Update {0} on the Help menu."), applicationName),
								title, initialNotificationLevel: AlertLevel.Warning);
							SIL.IO.RobustFile.Delete(localPath);
						}
						else
						{
							// If the install fails because the file is in use, prompt the user to close all other programs the
							// using the source folder and try again.
							try
							{
								ApplyElevatedUpdate(localPath);
							}
							catch (ApplicationException ex)
							{
								// Exceptions are told apart by message text: a file-in-use message
								// shows a critical alert and stops, a "Failed update" prefix gets
								// exactly one more attempt whose failure propagates, and anything
								// else is rethrown to ApplyDownloadedUpdates.
								if (ex.Message.Contains("Close all programs and retry patch"))
								{
									Trace.TraceError(ex.Message);

									var title = string.Format(NetLoc.Localizer.Str("BITSUpdater_11","{0} Update"), applicationName);
									Alert.Show(string.Format(NetLoc.Localizer.Str("BITSUpdater_12","A file is in use so the {0} auto-update cannot complete. Close other programs that may be accessing {0} files. You should try rebooting if you see this warning a second time."), applicationName),
										title, initialNotificationLevel: AlertLevel.Critical);
								}
								else if (ex.Message.StartsWith("Failed update", StringComparison.Ordinal))
								{
									// Installs can fail if other .mspx are installed at the same time. Just try again so users don't have to reboot
									// after seeing a failed install.
									ApplyElevatedUpdate(localPath);
								}
								else
								{
									throw;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Loops only while the user keeps agreeing after native error 1223. Choosing No shows how
		/// to turn off automatic updates; error 5 shows an administrator-needed alert; both then
		/// stop. Other codes are rethrown. A declined .exe prompt in UpdateAsShell also counts as
		/// completed.
		/// </summary>
		private static void ApplyElevatedUpdate(string localPath)
		{
			bool updateCompleted = false;
			var title = String.Format(NetLoc.Localizer.Str("BITSUpdater_13", "{0} Update"), applicationName);
			while (!updateCompleted)
			{
				try
				{
					UpdateAsShell(localPath);
					updateCompleted = true;
				}
				catch (System.ComponentModel.Win32Exception ex)
				{
					if (ex.NativeErrorCode == 1223)
					{
						var result = Alert.Show(NetLoc.Localizer.Str("BITSUpdater_14", "In order for the update to be successfully applied, you need to give permission.\r\nWould you like to try again?"),
							title, AlertButtons.YesNo);
						if (result != AlertResult.No)
							continue;
						Alert.Show(String.Format(NetLoc.Localizer.Str("BITSUpdater_15", "If you want to prevent {0} from retrying to download this update, turn off Automatically Update {0} on the Help menu."), applicationName));
					}
					else if (ex.NativeErrorCode == 5)
					{ // No prompt since user is not admin. Should be rare...
						Alert.Show(String.Format(NetLoc.Localizer.Str("BITSUpdater_16", "Update could not be applied. You will need to have an administrator update {0} for you.  If you want to prevent {0} from retrying to download this update, turn off Automatically Update {0} on the Help menu."), applicationName),
							title, initialNotificationLevel: AlertLevel.Critical);
					}
					else
					{
						throw;
					}
					break;
				}
			}
		}

		/// <summary>
		/// Compares hex MD5 strings case-insensitively; an empty or null signature accepts any
		/// file.
		/// </summary>
		static bool ValidDownloadFile(string localPath, string signature)
		{
			if (String.IsNullOrEmpty(signature))
				return true; // no signature to compare to
			var actualSignature = FileUtils.CalculateFileMD5(localPath);
			return actualSignature.Equals(signature, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Asks for confirmation only for .exe files, and Cancel or No returns silently. The helper
		/// is looked for under the common program files folder, the x86 one for 64-bit
		/// architecture, with a fallback location. If neither location exists the user is told, but
		/// Process.Start still runs, and its exception is logged and rethrown.
		/// </summary>
		static void UpdateAsShell(string localFile)
		{
			if (localFile.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
			{
                var title = string.Format(NetLoc.Localizer.Str("BITSUpdater_17","{0} Update"), applicationName);
				var result = Alert.Show(string.Format(NetLoc.Localizer.Str("BITSUpdater_18","{0} is about to apply a major upgrade.\r\nThis upgrade may take several minutes.\r\n\r\nWould you like to continue with this upgrade?"), applicationName),
                    title, AlertButtons.OkCancel, initialNotificationLevel: AlertLevel.Warning);
				if (result.Equals(AlertResult.Cancel) || result.Equals(AlertResult.No))
					return;
			}
			var startInfo = new ProcessStartInfo();
			var appData = Platform.ApplicationArchitecture >= 64
				? SpecialFolder.CommonProgramFilesX86
				: SpecialFolder.CommonProgramFiles;
			var updateFilePath = Path.Combine(GetFolderPath(appData), "Paratext 9", @"ProcRunner4.exe");
			if (!File.Exists(updateFilePath))
			{
				// Old manifests use this location.
				updateFilePath = Path.Combine(GetFolderPath(appData), "Paratext 8", @"ProcRunner2.exe");
			}

			if (!File.Exists(updateFilePath))
			{
				Alert.Show(String.Format(NetLoc.Localizer.Str("BITSUpdater_19","The update manager could not be found: {0}"), updateFilePath));
			}
			Trace.TraceInformation("Updater path: {0}", updateFilePath);
			updateFilePath = updateFilePath.Replace("\\", "\\\\");

			Trace.TraceInformation("Updating with {0}", localFile);
			Trace.Flush();
			startInfo.FileName = updateFilePath;
			// The process is only started, not waited on, so this returns before the install
			// finishes; its output streams are redirected and never read here.
			startInfo.UseShellExecute = false;
			startInfo.CreateNoWindow = true;
			startInfo.RedirectStandardError = true;
			startInfo.RedirectStandardInput = true;
			startInfo.RedirectStandardOutput = true;

			// One specific applicationName gets an extra argument after the quoted file path.
			if (applicationName == "Publishing Assistant")
				startInfo.Arguments = $"\"{localFile}\" PA6";
			else
				startInfo.Arguments = $"\"{localFile}\"";
			try
			{
				Process.Start(startInfo);
			}
			catch (Exception e)
			{
				ErrorUtils.LogException(e);
				Trace.Flush();
				throw;
			}
		}

		/// <summary>
		/// Callers must hold syncHandle and have a non-null manager; Update repeats the same lookup
		/// inline.
		/// </summary>
		static void LoadJob()
		{
			if (job == null)
			{
				manager.Jobs.Update();
				job = manager.Jobs.Cast<Job>().FirstOrDefault(j => j.DisplayName == jobName);
			}
		}

		/// <summary>
		/// This is the one object in a job.
		/// </summary>
		public static string JobName
		{
			// Path of the job's first file, or the literal "error" when there is no job or the job
			// has no files.
			get
			{
				if (job != null && job.Files.Count > 0)
					return job.Files[0].LocalFileName;
				return "error";
			}
		}

		/// <summary>
		/// This is the one object in a job.
		/// </summary>
		public static ulong JobSize
		{
			get
			{
				if (job != null && job.Files.Count > 0)
					return job.Files[0].FileProgress.BytesTotal;
				return 0;
			}
		}

		/// <summary>
		/// Matches any extension starting with "ms" plus one character. Example: a.msp written at
		/// 10:00 and b.msi at 11:00 gives "b.msi". With no match, fileSelected stays null and
		/// Path.GetFileName returns null.
		/// </summary>
		public static string GetLatestUpdate()
		{
			var dir = Path.GetDirectoryName(updateInfoPath);
			// Deal with both .msi and .msp files. Not sure if msi's will happen again.
			var fileNames = Directory.GetFiles(dir, "*.ms?");
			DateTime lastTime = new DateTime(), time;
			string fileSelected = null;
			foreach (var file in fileNames)
			{
				time = File.GetLastWriteTime(file);
				// The null check makes the first file win over the default DateTime; on equal
				// times the file seen earlier is kept.
				if (fileSelected == null || time.CompareTo(lastTime) > 0)
				{
					lastTime = time;
					fileSelected = file;
				}
			}

			return Path.GetFileName(fileSelected);
		}
	}
}

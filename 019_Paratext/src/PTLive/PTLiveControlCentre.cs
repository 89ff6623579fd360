/*
 * Keeps the list of running live sessions, one manager per project, and turns their separate
 * status changes into one combined status that the main form hears through StatusChanged. Initiate
 * adds a manager after its session begins and subscribes to it. Each change then runs
 * OnStatusChanged, which drops managers that reached Off, takes the highest remaining status, and
 * switches the extra Hg, write-lock and progress tracing and a 20-second trace flusher on or off.
 * The first session opens a dedicated log listener and the Hg decorator, and the last one to stop
 * closes them. If auto-save was off, Initiate forces it on, and it is turned off again when the
 * status returns to Off or Terminate succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using Paratext.Properties;
using PtxUtils;
using PtxUtils.Progress;
using SIL.IO;
namespace Paratext.PTLive
{
	class PTLiveControlCentre
	{
		/// <summary>
		/// Shared instance used by BeforeSharingProject; while it is null, that check lets sharing
		/// go ahead.
		/// </summary>
		public static PTLiveControlCentre Default;
		public event EventHandler StatusChanged;		// event handler to let the main ParatextForm listen for status change events 

		public static readonly BooleanSwitch ThoroughPTLiveDebugging = new BooleanSwitch("TracePTLiveSwitch", "Detailed tracing");

		/// <summary>
		/// Guids of projects whose Initiate is still creating and beginning a session; a second
		/// Initiate for the same project during that time returns without starting another.
		/// </summary>
		private readonly List<HexId> alreadyInitiating = new List<HexId>();
		/// <summary>
		/// Set when Initiate switched auto-save on, so that the setting is switched back off once
		/// the combined status reaches Off or Terminate completes.
		/// </summary>
		private volatile bool resetAutoSaveOnExit;
		private volatile bool alreadyTerminating;
		private PTLiveSessionManager.StatusValues m_statusValue;

		protected readonly List<PTLiveSessionManager> sessionManagers = new List<PTLiveSessionManager>();
		/// <summary>
		/// Combined status of all sessions. Setting the same value does nothing; a new value raises
		/// StatusChanged and, when it is Off and auto-save was forced on, turns auto-save off
		/// again.
		/// </summary>
		public PTLiveSessionManager.StatusValues StatusValue
		{
			get { return m_statusValue; }
			private set
			{
				if (value == m_statusValue)
					return;
				m_statusValue = value;
				StatusChanged?.Invoke(this, EventArgs.Empty);

				if (value == PTLiveSessionManager.StatusValues.Off && resetAutoSaveOnExit)
					ResetAutoSave();
			}
		}

		private void ResetAutoSave()
		{
			resetAutoSaveOnExit = false;
			Settings.Default.TextForm_AutoSaveChanges = false;
		}

		/// <summary>
		/// Recomputes the combined status from every manager. Example: with one manager at Off and
		/// one at a higher status, the Off one is unsubscribed and removed, and the combined status
		/// takes the other's value. If every manager is Off, the log listener and Hg decorator are
		/// shut down and the status becomes Off. Runs under the sessionManagers lock, which
		/// Initiate already holds when it calls this on the same thread.
		/// </summary>
		private void OnStatusChanged()
		{
			var maxStatus = PTLiveSessionManager.StatusValues.Off;
			lock (sessionManagers)
			{
				foreach (var mgr in sessionManagers.ToArray())
				{
					if (mgr.StatusValue == PTLiveSessionManager.StatusValues.Off)
					{
						mgr.StatusChanged -= OnStatusChanged;

						// Checked against the whole list, including managers already visited, so
						// the shutdown runs only when no manager is left active.
						if (sessionManagers.All(m => m.StatusValue == PTLiveSessionManager.StatusValues.Off))
						{
							StatusValue = PTLiveSessionManager.StatusValues.Off;
							Trace.Listeners.Remove(PTLiveLogger);
							PTLiveLogger.Close();
							PTLiveHg.RemoveDecorator();
						}
					}
					else if (maxStatus < mgr.StatusValue)
					{
						maxStatus = mgr.StatusValue;
					}
				}
			}

			// The extra Hg, write-lock and progress tracing stays on only while at least one
			// session is not Off.
			Hg.ExhaustiveDebugging.Enabled = maxStatus != PTLiveSessionManager.StatusValues.Off;
			WriteLockManager.ExhaustiveDebugging = Hg.ExhaustiveDebugging.Enabled;
			Progress.ExhaustiveDebugging.Enabled = Hg.ExhaustiveDebugging.Enabled;
			if (Hg.ExhaustiveDebugging.Enabled)
			{
				// Only one flusher runs; it is created on the first active status and kept until
				// no session is active.
				if (traceFlusher == null)
				{
					traceFlusher = new BackgroundWorker();
					traceFlusher.DoWork += traceFlusher_DoWork;
					traceFlusher.RunWorkerAsync();
					traceFlusher.WorkerSupportsCancellation = true;
				}
			}
			else
			{
				if (traceFlusher != null)
				{
					// The flusher ends at its next check (every 20 s). Its end is not waited for:
					// it is reported on the thread that started it, which may be this one.
					traceFlusher.CancelAsync();
					traceFlusher = null;
				}
			}
			// Removing Off managers makes IsRunning false once every session has ended, which is
			// what Terminate polls for.
			sessionManagers.RemoveAll(mgr => mgr.StatusValue == PTLiveSessionManager.StatusValues.Off);
			// Set last, so StatusChanged listeners see the list without the managers that ended.
			StatusValue = maxStatus;
		}

		/// <summary>
		/// Registers the observer check below with SharingLogic the first time this class is used.
		/// </summary>
		static PTLiveControlCentre()
		{
			SharingLogic.BeforeSharingProject = BeforeSharingProject;
		}

		public static PtxUtils.LogTraceListener	PTLiveLogger;
		private static BackgroundWorker traceFlusher = null;
		/// <summary>
		/// Runs on a worker thread and flushes trace output every 20 s until cancelled;
		/// cancellation is only seen after a sleep, so stopping can take up to 20 s.
		/// </summary>
		private static void traceFlusher_DoWork(object sender, DoWorkEventArgs e)
		{
			while (!((BackgroundWorker)sender).CancellationPending)
			{
				Thread.Sleep(20000);
				Trace.Flush();
			}
		}


		/// <summary>
		/// Adapter that lets the parameterless recomputation be subscribed to each manager's
		/// StatusChanged event.
		/// </summary>
		private void OnStatusChanged(object sender, EventArgs e)
		{
			OnStatusChanged();
		}

		/// <summary>
		/// Gets the project drop down XML that is used by the toolbar drop down menu
		/// </summary>
		public string GetDropDownXML(ScrText scrText)
		{
			// Projects XML for the toolbar menu: the given project's entry first, then the status
			// of every other session.
			string xyzzy = "<Projects>"; //001
			var manager = sessionManagers.FirstOrDefault(s => s.ScrText == scrText);
			if (manager == null)
			{
				// A project without a session is offered only when it is shared, editable, of a
				// live-eligible translation type and under a Normal or Sample license; otherwise
				// it gets no entry.
				bool eligibleToStartPTLiveSession = scrText != null &&
					scrText.Settings.TranslationInfo.Type.IsEligibleForParatextLive() &&
					scrText.IsEditableText() &&
					scrText.IsProjectShared &&
					(scrText.Permissions.LicenseType == ProjectLicenseType.Normal ||
					scrText.Permissions.LicenseType == ProjectLicenseType.Sample);
				if (eligibleToStartPTLiveSession)
				{
					string server = Settings.Default.DefaultPTLiveServer;
					// The project Guid, URI-escaped, is the Href of both the New and the Select
					// entries.
					string host = Uri.EscapeDataString(scrText.Guid.ToString());
					var serverChoice = ServerChoiceFactory.CreateServerChoice(server);
					// The attribute is added only when the chosen server reports a compatibility
					// warning.
					string additionalWarning = serverChoice.CompatibilityWarning != null ? "CompatibilityWarning=\"" + serverChoice.CompatibilityWarning + "\"" : "";
					xyzzy += "<Project " + additionalWarning + "><New Href=\"" + host + "\" FirstTime=\"" + (server == "" ? "true" : "false") + "\" Server = \""+ serverChoice.ReadableName + "\">"
						+ scrText.Name + "</New>"; //002
					xyzzy += "<Select Href=\"" + host + "\">" + scrText.Name + "</Select></Project>"; //003
				}
			}
			else
				xyzzy += manager.StatusXML;

			// A copy of the list is walked; the given project's manager was already written above
			// and is skipped.
			foreach (var sessionManager in sessionManagers.ToArray())
			{
				if (sessionManager != manager)
					xyzzy += sessionManager.StatusXML;
			}
			return xyzzy + "</Projects>"; 
		}

		/// <summary>
		/// Is there a current local PT Live session?
		/// </summary>
		public bool IsRunning()
		{
			// True while any manager remains in the list; managers leave it only in
			// OnStatusChanged once they are Off.
			return sessionManagers.Count > 0;
		}

		/// <summary>
		/// Is there a current local PT Live session for a given project?
		/// </summary>
		public bool IsRunning(ScrText scrText)
		{
			return sessionManagers.Any(s => s.ScrText == scrText);
		}

		/// <summary>
		/// Shut down PTLive completely.
		/// </summary>
		public bool Terminate()
		{
			// Returns true once no session remains. Returns false when a termination is already in
			// progress, the user declines to end connected users' sessions, the wait for users to
			// leave returns false, or sessions are still running after closing. The pending
			// auto-save reset is held locally and the field is cleared, so sessions reaching Off
			// during shutdown do not reset auto-save through the StatusValue setter. The finally
			// block restores the field, so a failed attempt keeps the reset pending.
			bool resetAutoSaveOnExitLocal = resetAutoSaveOnExit;
			Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate (start) 3 (167)");
			if (alreadyTerminating)
				return false;
			try
			{
				Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate 8 (172)");
				alreadyTerminating = true;
				resetAutoSaveOnExit = false;
				if (LocalSyncServer.AlreadyServing)
				{
					Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate 14 (178)");
					if (!LocalSyncServer.IsEndingOkay(Localizer.Str("PTLiveControlCentre_1", "If you exit Paratext, their sessions will be terminated. Do you wish to do this?")))
						return false;
					Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate 17 (181)");
				}

				// Hosts of active sessions first wait for their users to leave; if that wait
				// returns false, shutdown stops.
				if (sessionManagers.Any(m => m.AmActiveSessionHost))
				{
					if (!WaitForUsersToLeaveForm.WaitForUsersToLeave(sessionManagers.Where(
						m => m.AmActiveSessionHost)))
					{
						return false;
					}
				}
				Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate 20 (184)");

				// Exit each session, allow each 500 ms to do so.
				ProgressUtils.Execute(Localizer.Str("PTLiveControlCentre_2", "Closing Paratext Live"),
					CancelModes.CancelChild,
					delegate
					{
						Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate 23 (187)");
						using (var progress = Progress.Mgr.StartIndefiniteTask())
						{
							// Each session is asked to end in turn; cancelling the progress stops
							// asking the rest.
							foreach (var mgr in sessionManagers.ToArray())
							{
								Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate 26 (190)");
								if (progress.Cancelled)
									break;
								progress.Incr();
								mgr.EndSession();
								Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate 31 (195)");
							}
							Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate 33 (197)");
							// Managers are removed by OnStatusChanged as their sessions report
							// Off, so this polls every 500 ms until the list is empty or the user
							// cancels.
							while ((IsRunning()) && (!progress.Cancelled))
							{
								Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate 36 (200)");
								progress.Incr();
								Thread.Sleep(500);
							}
						}
						Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate 40 (204)");
					},
					false);
				Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate 42 (206)");
				// Any session still listed, for example after a cancel, makes the shutdown fail.
				if (IsRunning())
				{
					Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate (stop) 45 (209)");
					return false;
				}
				Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate 48 (212)");

				// Reset Auto Save Changes
				if (resetAutoSaveOnExitLocal)
				{
					ResetAutoSave();
					resetAutoSaveOnExitLocal = false;
				}

				Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate (stop) 56 (220)");
				return true;
			}
			finally
			{
				resetAutoSaveOnExit = resetAutoSaveOnExitLocal;
				alreadyTerminating = false;
				Trace.TraceInformation("{0}", "PTLiveControlCentre Terminate (stop) 63 (227)");
			}
		}


		/// <summary>
		/// Starts PT Live session for the given project
		/// </summary>
		public virtual void Initiate(ScrText scrText, ServerChoice choice = null)
		{
			// Every call switches on the detailed live, Hg and write-lock tracing and turns off
			// the log listener's flush switch, even when no new session results.
			ThoroughPTLiveDebugging.Enabled = true;
			Hg.ExhaustiveDebugging.Enabled = true;
			WriteLockManager.ExhaustiveDebugging = true;
			LogTraceListener.flushSwitch.Enabled = false;
			// Sessions rely on auto-save, so if it is off it is turned on and marked to be turned
			// off again when sessions end. The explanatory dialog appears until the user chooses
			// not to see it again.
			if (!Settings.Default.TextForm_AutoSaveChanges)
			{
				// Explain to user that we are about to turn Auto-Save On
				// Only appropriate if this is the first time to PTLive on this machine
				if (!Settings.Default.PTLiveAutoSaveWarningSuppressed)
				{
					using (var dlg = new PTLiveAutoSaveWarningForm())
					{
						dlg.ShowDialog();
						Settings.Default.PTLiveAutoSaveWarningSuppressed = dlg.DontShowAgain;
					}
				}
				Settings.Default.TextForm_AutoSaveChanges = true;
				resetAutoSaveOnExit = true;
			}

			lock (sessionManagers)
			{
				// A project that already has a session, or whose Initiate is already under way, is
				// left alone.
				if (GetManager(scrText) != null)
					return;

				if (alreadyInitiating.Contains(scrText.Guid))
					return;

				// Recorded before the session is created and removed in finally, so a throwing
				// constructor or BeginSession does not block later attempts.
				alreadyInitiating.Add(scrText.Guid);
				try
				{
					var sessionManager = new PTLiveSessionManager(scrText, choice);
					// Connecting is shown before BeginSession. OnStatusChanged then recomputes the
					// status (the session's own changes came before it was listened to), so it does
					// not stay Connecting.
					StatusValue = PTLiveSessionManager.StatusValues.Connecting;
					// Only a session that began is kept and listened to. A failed one is dropped,
					// and the recomputation below settles the status from the remaining sessions.
					if (sessionManager.BeginSession())
					{
						// The shared log and the Hg decorator are set up only for the first
						// session, matching their teardown in OnStatusChanged when all sessions
						// are Off.
						if (!sessionManagers.Any())
						{
							// We're starting the FIRST PTLive session
							StartPTLiveLogger();
							PTLiveHg.AddDecorator();
						}

						sessionManagers.Add(sessionManager);
						sessionManager.StatusChanged += OnStatusChanged;
					}
					OnStatusChanged();
				}
				finally
				{
					alreadyInitiating.Remove(scrText.Guid);
				}
			}
		}

		/// <summary>
		/// Size cap passed to the log listener, in megabytes; 160 MB is 167,772,160 bytes.
		/// </summary>
		private const int cPTLiveLogSizeLimitInMB = 160;

		private static void StartPTLiveLogger()
		{
			string logFileName = Path.Combine(ParatextInfo.AppDataFolder, "PTLiveLog.txt");
			// An existing log is moved aside once it exceeds half the cap, 80 MB or 83,886,080
			// bytes. A 90 MB log counts as 180 MB and is moved; a 70 MB log stays.
			bool logFileIsOversized = File.Exists(logFileName) && new FileInfo(logFileName).Length * 2 > cPTLiveLogSizeLimitInMB * 1024 * 1024;
			if (logFileIsOversized)
			{
				// Only one previous log is kept, replacing any older one; a failure is logged and
				// the listener still opens the current file.
				try
				{
					string oldLogFileName = Path.Combine(ParatextInfo.AppDataFolder, "PTLiveLog.old.txt");
					if (File.Exists(oldLogFileName))
						RobustFile.Delete(oldLogFileName);
					RobustFile.Move(logFileName, oldLogFileName);
				}
				catch (Exception e)
				{
					ErrorUtils.LogException(e);
				}
			}
			PTLiveLogger = new LogTraceListener(logFileName, cPTLiveLogSizeLimitInMB * 1024 * 1024);
			Trace.Listeners.Add(PTLiveLogger);
		}

		/// <summary>
		/// Gets the session manager for a given scripture text
		/// </summary>
		public PTLiveSessionManager GetManager(ScrText scrText)
		{
			// Searches a copy of the list; null when the project has no session.
			return sessionManagers.ToArray().FirstOrDefault(sessionManager => sessionManager.ScrText == scrText);
		}

		/// <summary>
		/// Gets the session manager for a given scripture text location on disk (ScrText.Directory)
		/// </summary>
		/// <remarks>prefer to use GetManager(ScrText scrText) if you have the scr text object available</remarks>>
		public PTLiveSessionManager GetManager(string repository)
		{
			// Compares each session's project directory exactly with the given path; null when
			// none matches.
			return sessionManagers.ToArray().FirstOrDefault(sessionManager => sessionManager.ScrText.Directory == repository);
		}


		/// <summary>
		/// Logs up to 125 characters of data that follow the first "debug" marker, or from the
		/// start when there is none, with carriage returns turned into spaces and line feeds
		/// dropped. Example: in "xxdebugABC" the marker is at 2, so the text starts at 7 and "ABC"
		/// is logged.
		/// </summary>
		public static void PTLivePrintFileDebug(string project, string action, string name, string data)
		{
			var index = data.IndexOf("debug", StringComparison.Ordinal);
			index = index < 0 ? 0 : index + 5;
			var trimLength = data.Length > (index + 125) ? 125 : data.Length - index;
			data = data.Substring(index, trimLength).Replace("\r", " ").Replace("\n", "");
			PTLivePrintDebug(project, action, name + " = \"" + data + "\"");
		}

		private static void PTLivePrintDebug(string project, string action, string value)
		{
			// Project and action are padded to 6 and 9 characters so the trace lines form columns.
			Trace.TraceInformation("{0}", "          PTL-" + project.PadRight(6) + " " + action.PadRight(9) + " " + value);
		}

		public static void PTLivePrintDebug(ScrText scrText, string action, string value)
		{
			string project = scrText == null ?  "(null)" : scrText.Name;
			PTLivePrintDebug(project, action, value);
		}

		/// <summary>
		/// Reads the non-public instance field scrText by reflection. If the type has no such
		/// field, the project shows as "???"; a null value shows as "(null)".
		/// </summary>
		public static void PTLivePrintDebug(SyncWorkingDir syncWorkingDir, string action, string value)
		{
			var field = syncWorkingDir.GetType().GetField("scrText", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			if (field == null)
			{
				PTLivePrintDebug("???", action, value);
			}
			else
			{
				PTLivePrintDebug((ScrText)field.GetValue(syncWorkingDir), action, value);
			}
		}

		/// <summary>
		/// The project is the text before the first '+'. "ABC+12" gives "ABC", while an id without
		/// '+', or one starting with it, gives "???".
		/// </summary>
		public static void PTLivePrintDebugWithID(string id, string action, String value)
		{
			var index = id.IndexOf('+');
			var project = index > 0 ? id.Substring(0, index) : "???";
			PTLivePrintDebug(project, action, value);
		}

		/// <summary>
		/// Blocks Send/Receive, by returning false after an alert, only for an observer on a
		/// project with a running session; unknown projects and all other cases are allowed.
		/// </summary>
		private static bool BeforeSharingProject(HexId scrTextId, UserRoles currentUserRoleOnProject)
		{
			var scrText = ScrTextCollection.FindById(scrTextId);
			if (scrText == null)
				return true;
			if (currentUserRoleOnProject == UserRoles.Observer && Default?.GetManager(scrText) != null)
			{
				Alert.Show(string.Format(Localizer.Str("PTLiveControlCentre_3", "You are an observer on project {0}.  You cannot do a Send/Receive while Paratext Live is running."), scrText.Name), Localizer.Str("PTLiveControlCentre_4", "Paratext"));
				return false;
			}
			return true;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Repository;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.Repository
{
	/// <summary>
	/// Class to handle scheduling of automatic send/receives. Determines when a project needs to do a send/receive and maintains
	/// the updated times. ONLY SAVES THE TIMES IF SEND/RECEIVE SUCCEEDS!
	/// </summary>
	public static class SendReceiveScheduleManager
	{
		/// <summary>
		/// Timer period of 300000 ms, so schedules and update checks are evaluated every 5 minutes;
		/// an hourly interval can therefore fire up to 5 minutes late.
		/// </summary>
		private const int checkTimingInterval = 300000;
		/// <summary>
		/// Delay before the first tick, 10000 ms after Initialize, so the first check does not wait
		/// a full period.
		/// </summary>
		private const int firstCheckInterval = 10000;
		private static SendReceiveScheduleMemento scheduleMemento;
		private static System.Threading.Timer timer;
		private static bool lastSendReceiveSuccessful = true;
		private static bool sendReceiveInProgress;
		private static bool reminderDisplaying;

		/// <summary>
		/// Guarded by locking itself; filled on the timer thread and read and cleared on the UI
		/// thread.
		/// </summary>
		private static readonly HashSet<HexId> projectsToSendReceive = new HashSet<HexId>();
		/// <summary>
		/// Maps project id to the remote tip id seen; guarded by locking itself.
		/// </summary>
		private static readonly Dictionary<HexId, string> projectsWithRemoteUpdates = new Dictionary<HexId, string>();
		private static readonly Dictionary<HexId, string> reviewedProjectUpdates = new Dictionary<HexId, string>();
		/// <summary>
		/// Kept in memory only, so after a restart every project is checked on the first tick.
		/// </summary>
		private static readonly Dictionary<HexId, DateTimeOffset> lastProjectUpdateCheckTimes = new Dictionary<HexId, DateTimeOffset>();
		private static bool updatesSinceLastSendReceive;

		/// <summary>
		/// This will be fired anytime we finish checking for updates and at least one of the checked projects had updates to sr from.
		/// </summary>
		public static event EventHandler SendReceiveUpdateReceived;

		/// <summary>
		/// Initializes the report notification timer and load the settings from the last run.
		/// </summary>
		public static void Initialize()
		{
			// Called a second time, or with no internet, this returns before loading settings, so
			// scheduleMemento stays null and the members that read it without a null check would
			// throw.
			if (timer != null || InternetAccess.Status == InternetUse.Unavailable)
				return;

			scheduleMemento = Memento.Get<SendReceiveScheduleMemento>(typeof(SendReceiveScheduleManager));
			// Must run before the timer starts, so the first tick already sees projects keyed by
			// id.
			MigrateSettings();
			timer = new System.Threading.Timer(OnTimerExpired, null, firstCheckInterval, checkTimingInterval);

			// Auto performr any projects that are set with the specific interval of OnStartupShutdown
			var projectIds = scheduleMemento.ProjectSettingsById
				.Where(ps => ps.Value == SendReceiveScheduleType.OnStartupShutdown)
				.Select(ps => ps.Key)
				.ToList();

			if (projectIds.Count > 0)
			{
				// Only the startup run records success; its result decides how the first reminder
				// form is shown.
				lastSendReceiveSuccessful = SendReceiveProjectsForm.PerformSendReceive(
					null, false, true, new SRProjectSelectionOptions(projectIds, true, true, false));
			}
		}

		/// <summary>
		/// Gets and sets the system default for checking updates.
		/// </summary>
		public static SendReceiveScheduleType DefaultUpdateCheck
		{
			// Reads as Never until Initialize has loaded the settings; the setter has no such
			// guard.
			get { return scheduleMemento?.DefaultUpdateCheck ?? SendReceiveScheduleType.Never; }
			set { scheduleMemento.DefaultUpdateCheck = value; }
		}

		/// <summary>
		/// Reports whether update projects are available since the last time send/receive occurred. Reset when send/receive occurs.
		/// </summary>
		public static bool ProjectsUpdatesReceivedSinceLastSendReceive
		{
			get { return updatesSinceLastSendReceive; }
		}

		/// <summary>
		/// Stops the timer that monitors all the projects.
		/// </summary>
		public static void Shutdown(bool performSendReceive)
		{
			// Without a loaded memento there is nothing to save or run.
			if (scheduleMemento == null)
				return;

			// The timer is disposed before saving so no tick can change the schedule while it is
			// being written.
			timer?.Dispose();
			timer = null;
			Save();

			if (performSendReceive)
			{
				// Auto performr any projects that are set with the specific interval of OnStartupShutdown
				var projectIds = scheduleMemento.ProjectSettingsById
					.Where(ps => ps.Value == SendReceiveScheduleType.OnStartupShutdown)
					.Select(ps => ps.Key)
					.ToList();

				if (projectIds.Count > 0)
				{
					SendReceiveProjectsForm.PerformSendReceive(
						null, false, true, new SRProjectSelectionOptions(projectIds, true, true, false));
				}
			}
		}

		/// <summary>
		/// Determine if updates should be done. This is true if a default update is set not to Never, or we are using
		/// Custom and there are any non-never settings for any projects.
		/// </summary>
		/// <returns></returns>
		public static bool IsProjectUpdateCheckActive()
		{
			if (DefaultUpdateCheck == SendReceiveScheduleType.Never)
				return false;
			if (DefaultUpdateCheck == SendReceiveScheduleType.Custom)
			{
				// With Custom, checks are active only if at least one project has a setting other
				// than Never; an empty per-project map also means inactive.
				if (scheduleMemento == null || scheduleMemento.ProjectUpdateCheckById
						.All(kvp => kvp.Value == SendReceiveScheduleType.Never))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Gets the setting for a given project
		/// </summary>
		public static SendReceiveScheduleType GetProjectSettings(HexId projectId)
		{
			SendReceiveScheduleType setType;
			if (scheduleMemento.ProjectSettingsById.TryGetValue(projectId, out setType))
				return setType;
			return SendReceiveScheduleType.Never;
		}

		/// <summary>
		/// Gets the update setting for the given project
		/// </summary>
		public static SendReceiveScheduleType GetProjectUpdateSettings(HexId projectId)
		{
			if (DefaultUpdateCheck != SendReceiveScheduleType.Custom)
				return DefaultUpdateCheck;
			return GetCustomProjectUpdateSettings(projectId);
		}

		/// <summary>
		/// Gets the update setting for the given project
		/// </summary>
		public static SendReceiveScheduleType GetCustomProjectUpdateSettings(
			HexId projectId, SendReceiveScheduleType defaultSetting = SendReceiveScheduleType.Never)
		{
			SendReceiveScheduleType setType;
			if (scheduleMemento.ProjectUpdateCheckById.TryGetValue(projectId, out setType))
				return setType;
			return defaultSetting;
		}

		/// <summary>
		/// Clears the list of projects with updates
		/// </summary>
		public static void ClearProjectUpdateList()
		{
			// Clears the per-project update check settings, not the list of projects with detected
			// remote changes.
			scheduleMemento.ProjectUpdateCheckById.Clear();
		}

		/// <summary>
		/// Keep track of which project status has been shown to the user and indicate if updates have been shown since the send receive window has opened.
		/// </summary>
		public static void SendReceiveFormClosed()
		{
			lock (projectsWithRemoteUpdates)
			{
				// Records the tip id each project showed when the user saw it; the flag below is
				// reset even though the list itself is kept.
				foreach (var kvp in projectsWithRemoteUpdates)
					reviewedProjectUpdates[kvp.Key] = kvp.Value;
			}

			updatesSinceLastSendReceive = false;
		}

		/// <summary>
		/// Fake a send receive occurring to clear out any marking of remote changes available. This is used when a project is deleted.
		/// </summary>
		public static void ClearSendReceiveNotifications()
		{
			// The flag is reset and the reviewed map copied before the list is emptied; this Clear
			// takes no lock, unlike the other uses of the list.
			SendReceiveFormClosed();
			projectsWithRemoteUpdates.Clear();
		}


		/// <summary>
		/// Record current time that these projects auto sr'ed. Record time on the modified scrTexts
		/// so that we know which ones to save.
		/// </summary>
		public static void UpdateSendReceiveTime(List<HexId> projectIds)
		{
			if (projectIds == null || scheduleMemento == null)
				return;

			foreach (var projectId in projectIds)
			{
				// Stamps every listed project, whether or not it has a schedule entry, and drops
				// its pending remote-change marker.
				scheduleMemento.LastSendReceiveById[projectId] = DateTimeOffset.Now;

				lock (projectsWithRemoteUpdates)
				{
					projectsWithRemoteUpdates.Remove(projectId);
				}
			}

			Save();
		}

		/// <summary>
		/// Remove existing settings associated with this project id
		/// </summary>
		public static void RemoveFromSchedule(HexId projectId)
		{
			if (scheduleMemento == null)
				return;

			scheduleMemento.ProjectSettingsById.Remove(projectId);
			scheduleMemento.LastSendReceiveById.Remove(projectId);

			lock (projectsToSendReceive)
			{
				projectsToSendReceive.Remove(projectId);
			}

			Save();
		}

		/// <summary>
		/// Sets the interval (once per whatever) for the given projectID, if the interval is set to Never, the project is removed from the settings
		/// </summary>
		/// <param name="projectId">the project to set the setting for</param>
		/// <param name="sendReceiveScheduleType">Hourly, Daily, OnStartup, ect</param>
		public static void SetProjectSetting(HexId projectId, SendReceiveScheduleType sendReceiveScheduleType)
		{
			if (sendReceiveScheduleType == SendReceiveScheduleType.Never)
			{
				// Setting Never deletes both the schedule and its last time, so the project drops
				// out of the saved settings entirely.
				scheduleMemento.ProjectSettingsById.Remove(projectId);
				scheduleMemento.LastSendReceiveById.Remove(projectId);
			}
			else
			{
				scheduleMemento.ProjectSettingsById[projectId] = sendReceiveScheduleType;
				// Choosing a schedule restarts its clock, so the first automatic run comes one
				// full interval later, e.g. 4 hours for EveryFourHours.
				scheduleMemento.LastSendReceiveById[projectId] = DateTimeOffset.Now;
			}

			lock (projectsToSendReceive)
			{
				// A project already queued for the reminder is dequeued so the new setting takes
				// effect on the next tick.
				projectsToSendReceive.Remove(projectId);
			}
		}

		/// <summary>
		/// Set the update check interval for a given project.
		/// </summary>
		public static void SetAdvancedProjectUpdateSetting(HexId projectId, SendReceiveScheduleType sendReceiveScheduleType)
		{
			scheduleMemento.ProjectUpdateCheckById[projectId] = sendReceiveScheduleType;
		}

		/// <summary>
		/// Keep track of current source
		/// </summary>
		/// <param name="sourceType"></param>
		/// <param name="drive"></param>
		/// <param name="folder"></param>
		public static void SetSource(SRSourceTypes sourceType, string drive, string folder)
		{
			scheduleMemento.SourceType = sourceType;
			scheduleMemento.Drive = drive;
			scheduleMemento.Folder = folder;
		}

		/// <summary>
		/// Save the current scheduling information
		/// </summary>
		public static void Save()
		{
			// The only place the schedule is persisted; the setters above change memory only until
			// this runs.
			Memento.Set<SendReceiveScheduleMemento>(typeof(SendReceiveScheduleManager), scheduleMemento);
		}
		/// <summary>
		/// Checks if update sharing has detected remote changes for this project that have not been processed
		/// by a send/receive
		/// </summary>
		/// <param name="projectId"></param>
		/// <returns></returns>
		public static bool ProjectHasRemoteChanges(HexId projectId)
		{
			lock (projectsWithRemoteUpdates)
			{
				return projectsWithRemoteUpdates.ContainsKey(projectId);
			}
		}

		/// <summary>
		/// Gets a list of projects that have remote updates available. This list is reset anytime a send/receive occurs.
		/// </summary>
		public static List<HexId> GetProjectsWithRemoteChanges()
		{
			lock (projectsWithRemoteUpdates)
			{
				return new List<HexId>(projectsWithRemoteUpdates.Keys);
			}
		}

		/// <summary>
		/// Retrieves the localized name for the provided sendReceive intervalType
		/// </summary>
		/// <param name="scheduleType">send/receive or update check interval</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetLocalizedName(SendReceiveScheduleType scheduleType, bool startupOnly = false)
		{

			switch (scheduleType)
			{
				case SendReceiveScheduleType.Never:
					return Localizer.Str("AutoSendReceiveManager_1", "Never");
				case SendReceiveScheduleType.EveryDay:
					return Localizer.Str("AutoSendReceiveManager_2", "Daily");
				case SendReceiveScheduleType.EveryFourHours:
					return Localizer.Str("AutoSendReceiveManager_3", "Every 4 hours");
				case SendReceiveScheduleType.EveryHour:
					return Localizer.Str("AutoSendReceiveManager_4", "Hourly");
				case SendReceiveScheduleType.OnStartupShutdown:
					return startupOnly
						? Localizer.Str("AutoSendReceiveManager_5", "On startup")
						: Localizer.Str("AutoSendReceiveManager_6", "On startup/shutdown");
				case SendReceiveScheduleType.Custom:
					return Localizer.Str("AutoSendReceiveManager_7", "Custom...");
			}
			// Reached only for values not in the switch; this text is not localized.
			return "Unknown";
		}

		/// <summary>
		/// Checks if a send/receive or update check is needed.
		/// </summary>
		private static void OnTimerExpired(object obj)
		{
			if (InternetAccess.Status == InternetUse.Unavailable)
				return;
			// The send/receive check runs first so a reminder can be queued even when the update
			// check returns early.
			CheckIfSendReceiveNeeded();

			CheckIfNotificationUpdatesNeeded();

			// Update menu display
			ProgressUtils.InvokeOnUIThread(() =>
			{
				MainForm.Current?.UpdateTitleBar();
				MainForm.Current?.Refresh();
			});
		}

		private static void CheckIfSendReceiveNeeded()
		{
			// No new reminder while one is open or any send/receive is running; due projects are
			// picked up on a later tick.
			if (reminderDisplaying || sendReceiveInProgress || SendReceiveProjectsForm.SendReceiveInProgress)
				return;

			lock (projectsToSendReceive)
			{
				foreach (var projectId in scheduleMemento.ProjectSettingsById.Keys)
				{
					// Startup/shutdown and Never give -1 and are skipped here; they are handled by
					// Initialize and Shutdown.
					var timeInterval = TimeIntervalForType(scheduleMemento.ProjectSettingsById[projectId]);

					if (timeInterval >= 0)
					{
						SerializableDateTimeOffset lastUpdate;

						// A project with no recorded time gets stamped now instead of being
						// queued, so its first run is one interval away.
						if (!scheduleMemento.LastSendReceiveById.TryGetValue(projectId, out lastUpdate))
							scheduleMemento.LastSendReceiveById[projectId] = DateTimeOffset.Now;
						else if ((DateTimeOffset.Now - lastUpdate).TotalMilliseconds >= timeInterval)
							projectsToSendReceive.Add(projectId);
					}
				}
			}

			lock (projectsToSendReceive)
			{
				if (projectsToSendReceive.Count == 0)
					return;
			}

			// Invoke back on UI thread
			ProgressUtils.InvokeOnUIThread(() =>
										   {
											   List<HexId> projectsToSR;

											   lock (projectsToSendReceive)
											   {
												   projectsToSR = projectsToSendReceive.ToList();
											   }

											   // Projects no longer present are left out of the
											   // names shown, but stay in the list passed to the
											   // send/receive.
											   var projectNames = projectsToSR.Where(pid => ScrTextCollection.IsPresentById(pid))
												   .Select(pid => ScrTextCollection.GetById(pid).Name).ToList();

											   SendReceiveReminderForm form = new SendReceiveReminderForm(lastSendReceiveSuccessful,
												   projectNames, () =>
												   {
													   sendReceiveInProgress = true;
													   // Open windows are saved first so their edits are
													   // part of what gets shared.
													   MainForm.Current.Windows.SaveAllWindows();
													   try
													   {
														   lastSendReceiveSuccessful = SendReceiveProjectsForm.PerformSendReceive(
															null, false, true,
															new SRProjectSelectionOptions(projectsToSR, true, true, false));

														   // record that these are complete
														   lock (projectsToSendReceive)
														   {
															   // Every queued project is stamped even when
															   // PerformSendReceive reported failure; only the
															   // returned flag records the failure.
															   foreach (var projectId in projectsToSendReceive)
															   {
																   // This indicates success, so record the current time for SendReceive.
																   scheduleMemento.LastSendReceiveById[projectId] = DateTimeOffset.Now;
															   }

															   projectsToSendReceive.Clear();
														   }
													   }
													   finally
													   {
														   sendReceiveInProgress = false;
													   }
												   });

											   form.Closed += (sender, args) => reminderDisplaying = false;
											   form.Show();
											   // Set after Show; the timer check above reads it
											   // from another thread.
											   reminderDisplaying = true;
										   });
		}

		private static void CheckIfNotificationUpdatesNeeded()
		{
			if (!IsProjectUpdateCheckActive())
				return;

			var memento = SendReceiveProjectsForm.GetMemento();
			SourceStatus status;
			var source = SendReceiveProjectsForm.GetCurrentSource(memento, false, out status);
			// Without a reachable source there is nothing to compare against, so no check is made.
			if (source == null)
				return;
			var projectIds = ScrTextCollection.ScrTexts(IncludeProjects.Everything)
				.Where(p =>
					(p.Settings.TranslationInfo.Type.IsScripture() || p.Settings.TranslationInfo.Type.IsNoteType()) &&
					p.IsProjectShared && memento.IsProjectActive(p.Name, p.Guid) &&
					source.SendReceiveAllowedForProject(p, false) && p.Permissions.HaveAnyRole && ProjectShouldBeChecked(p.Guid))
				.Select(p => p.Guid)
				.ToList();

			if (projectIds.Count == 0) // Currently user is not in any projects, no point in checking
				return;

			List<SharedRepository> repos;
			try
			{
				// Any failure reaching the source ends this check quietly; it is retried on a
				// later tick.
				repos = source.GetRepositories(projectIds);
				if (repos == null)
					return;
			}
			catch
			{
				return;
			}

			var projList = SendReceiveProjectsForm.CreateSharedProjectList(source, memento,
				new SRProjectSelectionOptions(projectIds, true, true, false), out _);

			var modified = SendReceiveMementoUtils.GetModifiedStatusOfSharedProjects(
				projList, memento, source);

			lock (projectsWithRemoteUpdates)
			{
				var time = DateTimeOffset.Now;
				var newUpdateFound = false;
				foreach (var repo in repos)
				{
					// Matching is by project name ignoring case; a repo with no match gets the
					// default pair, whose Value is false.
					var modifiedStatus = modified.FirstOrDefault(projStatus =>
						string.Equals(projStatus.Key.ScrTextName, repo.ScrTextName, StringComparison.OrdinalIgnoreCase));
					if (modifiedStatus.Value)
					{
						newUpdateFound = updatesSinceLastSendReceive = true;
						projectsWithRemoteUpdates[repo.SendReceiveId] = repo.TipId;
						System.Diagnostics.Trace.TraceInformation($"S/R update received for: {repo.ScrTextName} {repo.SendReceiveId}");
					}

					// Each repo's check time is recorded whether or not it had changes, which
					// restarts its check interval.
					lastProjectUpdateCheckTimes[repo.SendReceiveId] = time;
				}

				if (newUpdateFound)
					SendReceiveUpdateReceived?.Invoke(null, EventArgs.Empty);
			}
		}

		private static bool ProjectShouldBeChecked(HexId projectId)
		{
			// Only works for projects that need notifications but are not doing an s/r for some reason
			// This will also wait for a proper interval for testing and updates if someone is currently doing the updates.
			var checkInterval = GetProjectUpdateSettings(projectId);

			if (checkInterval == SendReceiveScheduleType.Never)
				return false;

			DateTimeOffset lastChecked;
			// A project never checked in this run is checked at once, before its interval is
			// considered.
			if (!lastProjectUpdateCheckTimes.TryGetValue(projectId, out lastChecked))
				return true;

			var interval = TimeIntervalForType(checkInterval);
			// OnStartupShutdown has no interval, so after the first check it is never checked
			// again.
			if (interval < 0)
				return false;

			var timeSinceCheck = (DateTimeOffset.Now - lastChecked).TotalMilliseconds;
			return timeSinceCheck > interval;
		}

		/// <summary>
		/// Gets the interval in milliseconds for the send/receive type
		/// </summary>
		/// <param name="scheduleType">Hourly, Daily, OnStartup, ect</param>
		private static int TimeIntervalForType(SendReceiveScheduleType scheduleType)
		{
			switch (scheduleType)
			{
				case SendReceiveScheduleType.EveryHour:
					// 3600000 ms; the largest, one day, is 86400000 ms and fits in an int.
					return 1000 * 60 * 60;

				case SendReceiveScheduleType.EveryFourHours:
					return 1000 * 60 * 60 * 4;

				case SendReceiveScheduleType.EveryDay:
					return 1000 * 60 * 60 * 24;

				default: //Never or OnStartupShutdown
					return -1;
			}
		}

		/// <summary>
		/// Migrate the scrTexts id to the DB version
		/// </summary>
		private static void MigrateSettings()
		{
			//SR settings
			foreach (var kvp in scheduleMemento.ProjectSettings.ToList())
			{
				// Old entries are keyed by project name; an entry whose project cannot be found
				// stays under its name and is retried on the next start.
				var scrText = ScrTextCollection.Find(kvp.Key);
				if (scrText != null)
				{
					scheduleMemento.ProjectSettings.Remove(kvp.Key);
					scheduleMemento.ProjectSettingsById[scrText.Guid] = kvp.Value;
				}
			}

			foreach (var kvp in scheduleMemento.LastSendReceive.ToList())
			{
				var scrText = ScrTextCollection.Find(kvp.Key);
				if (scrText != null)
				{
					scheduleMemento.LastSendReceive.Remove(kvp.Key);
					scheduleMemento.LastSendReceiveById[scrText.Guid] = kvp.Value;
				}
			}
		}
	}
}

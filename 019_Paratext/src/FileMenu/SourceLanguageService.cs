using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Paratext.Archiving;
using Paratext.Base.ProjectFileAccess;
using Paratext.Data;
using Paratext.Data.Archiving;
using Paratext.Data.Users;
using Paratext.Marble;
using SIL.Extensions;
using PtxUtils;
using PtxUtils.Progress;
using Paratext.SourceLanguageTools;

namespace Paratext.FileMenu
{
	/// <summary>
	/// Singleton class to handle Installs (updates) for Paratext resources based on certain timing intervals.
	/// Maintains the state of the Schedule in a memento.
	/// </summary>
	public static class InstallResourcesScheduleManager
	{
		private const int checkTimingInterval = 1000 * 60 * 60 * 24; // 24 hours
		private const int firstCheckInterval = 1000 * 10; // 10 seconds
		private static InstallResourcesScheduleMemento scheduleMemento;
		private static readonly Dictionary<ScrText, InstallableResource> resourcesWithUpdates = new Dictionary<ScrText, InstallableResource>();
		private static Timer timer;

		/// <summary>
		/// A variable used to determine if there are updates available for any of the resources
		/// such as resources found from Help -> Check for Updates
		/// </summary>
		public static bool ResourcesHaveAvailableUpdates { get { lock (resourcesWithUpdates) return resourcesWithUpdates.Any(); } }

		/// <summary>
		/// A variable used to prevent a refresh -> main menu -> Update Avaiable notification
		/// in case the main menu items are refreshed before the resource update process is completed.
		/// </summary>
		public static bool HideUpdateNotificationForMainMenu = false;

		/// <summary>
		/// Initializes the InstallResourcesScheduleManager if not already initialized.
		/// </summary>
		public static void Initialize()
		{
			// Without internet access no timer is created, so later calls can still initialize
			// once access exists; a non-null timer means initialization has already happened.
			if (InternetAccess.Status == InternetUse.NoAccess || timer != null)
			{
				return;
			}

			scheduleMemento = Memento.Get<InstallResourcesScheduleMemento>(typeof(InstallResourcesScheduleMemento));

			// Run a callback method on expiration of each firstCheckInterval, disregarding any state object.
			// The methods is repeated on a certain interval.
			timer = new Timer(OnTimerExpired, null, firstCheckInterval, checkTimingInterval);
		}

		/// <summary>
		///  The current ScheduleType of the ScheduleManager. The value comes from the memento. If the memento is missing gets the Never schedule type
		///  by default</summary>
		public static InstallResourcesScheduleType ScheduleType {
			// If the memento was never loaded because of no internet access or before Initialize,
			// the schedule reads as Never.
			get => scheduleMemento?.ScheduleType ?? InstallResourcesScheduleType.Never;
			set {
				if (scheduleMemento == null)
				{
					// The setter loads the memento on demand so a choice made before Initialize is
					// still kept and saved.
					scheduleMemento = Memento.Get<InstallResourcesScheduleMemento>(typeof(InstallResourcesScheduleMemento));
				}

				scheduleMemento.ScheduleType = value;
			}
		}

		/// <summary>
		/// Shuts down this singleton. To be called (at most) once when the program ends.
		/// The method ensures that the memento is updated with the current values.
		/// </summary>
		public static void Shutdown()
		{
			// Shutdown does nothing unless a memento was loaded, so it never writes a null
			// memento.
			if (scheduleMemento == null)
			{
				return;
			}
			
			timer?.Dispose();
			timer = null;
			Save();
		}

		/// <summary>
		/// Clears ReourcesWithUpdates
		/// </summary>
		public static void ClearResources()
		{
			resourcesWithUpdates.Clear();
		}

		/// <summary>
		/// Saves the schedule state in the memento.
		/// </summary>
		public static void Save()
		{
			Memento.Set(typeof(InstallResourcesScheduleMemento), scheduleMemento);
		}

		// ReSharper disable once UnusedParameter.Local
		private static void OnTimerExpired(object obj)
		{
			// Access is checked again on each tick because it can change while the timer is
			// running.
			if (InternetAccess.Status == InternetUse.NoAccess)
			{
				return;
			}

			CheckIfNotificationUpdatesNeeded();
			// The check runs on the timer thread; only the title bar and refresh are moved to the
			// UI thread.
			ProgressUtils.InvokeOnUIThread(() =>
			{
				MainForm.Current?.UpdateTitleBar();
				MainForm.Current?.Refresh();
			});
		}

		/// <summary>
		/// Checks if resource updates are available for resources and retrieves their state
		/// </summary>
		private static void CheckIfNotificationUpdatesNeeded()
		{
			if (ScheduleType == InstallResourcesScheduleType.Never)
			{
				return;
			}

			List<InstallableResource> resources = new List<InstallableResource>();
			try
			{
				var resourceList = InstallableDBLResource.GetInstallableDBLResources(
					RegistrationInfo.DefaultUser, new DBLRESTClientFactory(),  new ParatextProjectDeleter(),
					new ParatextMigrationOperations(), new ParatextZippedResourcePasswordProvider(),
					true);

				if (resourceList != null)
				{
					resources.AddRange(resourceList);
				}

				MarbleManifest marbleManifest = MarbleManifest.GetMarbleManifest();
				// A missing manifest returns early, before the list of updates is rebuilt, so the
				// previous results stay in place.
				if (marbleManifest == null)
				{
					return;
				}

				foreach (var entry in marbleManifest.ManifestEntries)
				{
					var res = new InstallableRemoteResource(entry, ResourceType.OTHER_RES);
					res.DisplayName = res.Name;
					
					// Research-data entries are skipped when the project is required or optional.
					if (entry.ResearchData && MarbleDataAccess.Default.IsRequiredOrOptionalProject(entry.Name))
					{
						continue;
					}

					resources.Add(res);
				}

				XmlManifest xMarbleManifest = XmlManifest.GetXmlManifest();
				if (xMarbleManifest == null)
				{
					return;
				}

				foreach (var entry in xMarbleManifest.ManifestEntries)
				{
					var res = new InstallableRemoteResource(entry, ResourceType.RESERVE_RES);
					res.DisplayName = res.Name;
					resources.Add(res);
				}

				var dictionaries = modSLT.GetAvailableDictionaries();
				var sourceLanguageManifest = SourceLanguageManifest.GetSourceLanguageManifest();
				if (sourceLanguageManifest == null)
				{
					return;
				}

				foreach (var entry in sourceLanguageManifest.ManifestEntries)
				{
					var res = new InstallableRemoteResource(entry, ResourceType.SOURCE_LANGUAGE);
					res.DisplayName = res.Name;
					resources.Add(res);
				}

				// The dictionary is cleared and refilled here under the same lock that the
				// accessors below use.
				lock (resourcesWithUpdates)
				{
				resourcesWithUpdates.Clear();
				foreach (var resource in resources)
				{
					if (resource.Installed &&
						resource.IsNewerThanCurrentlyInstalled())
					{
						if (resource.ExistingScrText != null)
						{
							// Add throws on a duplicate key; the catch below then leaves the map
							// partly filled.
							resourcesWithUpdates.Add(resource.ExistingScrText, resource);
						}
						else if (resource.Type == ResourceType.SOURCE_LANGUAGE)
						{
							// Source-language resources without a ScrText are matched to an
							// available dictionary by name, ignoring case.
							var resourceDictionary = dictionaries.FirstOrDefault(dictionary =>
								string.Equals(dictionary.Name, resource.Name, StringComparison.OrdinalIgnoreCase));
							if (resourceDictionary != null)
							{
								resourcesWithUpdates.Add(resourceDictionary, resource);
							}
						}
					}
				}
				}
			} catch (Exception e)
			{
				Trace.TraceWarning("Error when downloading resources for the notification updats: " + e.Message);
			}
		}

		public static bool ResourceHasUpdates(ScrText scrText)
		{
			lock (resourcesWithUpdates)
			{
				return resourcesWithUpdates.ContainsKey(scrText);
			}
		}

		public static int GetResourcesWithUpdatesAvailableCount()
		{
			lock (resourcesWithUpdates)
			{
				return resourcesWithUpdates.Count;
			}
		}

		public static InstallableResource GetResourceByScrText(ScrText scrText)
		{
			lock (resourcesWithUpdates)
			{
				// Unlike ContainsKey, this matches by reference identity; a miss returns null from
				// the default pair.
				return resourcesWithUpdates.FirstOrDefault(resource => ReferenceEquals(resource.Key, scrText)).Value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetLocalizedName(InstallResourcesScheduleType scheduleType)
		{
			switch (scheduleType)
			{
				case InstallResourcesScheduleType.Never:
					return NetLoc.Localizer.Str("InstallResourcesScheduleManager_1", "Never");
				case InstallResourcesScheduleType.OnStartup:
					return NetLoc.Localizer.Str("InstallResourcesScheduleManager_2", "On startup");
				case InstallResourcesScheduleType.Daily:
					return NetLoc.Localizer.Str("InstallResourcesScheduleManager_3", "Daily");
				default:
					return "Unknown";
			}
		}

		/// <summary>
		/// Remove the notification updates for a resource.
		/// </summary>
		public static void RemoveResource(ScrText scrText)
		{
			lock (resourcesWithUpdates)
			{
				if (scrText != null)
				{
					// Removal matches by Guid, so every entry for that project is removed, even if
					// held through a different ScrText instance.
					resourcesWithUpdates.RemoveAll(resource => resource.Key.Guid == scrText.Guid);
				}
			}
		}
	}

	/// <summary>
	/// Class for responding if internet resources status change requests.
	/// </summary>
	public class InstallResourceStatus : SubsystemInterfaces.IResourceStatus
	{
		/// <summary>
		/// Gets if resource updates are available for resources.
		/// </summary>
		public bool ResourceUpdatesAvailable => InstallResourcesScheduleManager.ResourcesHaveAvailableUpdates;

		/// <summary>
		/// Gets if notifications updates are hidden for the main menu.
		/// </summary>
		public bool HideUpdateNotificationForMainMenu => InstallResourcesScheduleManager.HideUpdateNotificationForMainMenu;

		/// <summary>
		/// Determines if updates are available for a resource.
		/// </summary>
		/// <param name="scrText">the resource in request</param>
		/// <returns>true/false if updates are available or not</returns>
		public bool UpdateForResourceAvailable(ScrText scrText)
		{
			if (scrText == null)
			{
				return false;
			}

			var joinedScrText = scrText as JoinedScrText;
			if (joinedScrText != null)
			{
				// For a joined text, the component for the book currently shown in the main window
				// is the one checked.
				return InstallResourcesScheduleManager.ResourceHasUpdates(joinedScrText
					.GetJoinedText(MainForm.Current.Reference.BookNum));
			}

			return InstallResourcesScheduleManager.ResourceHasUpdates(scrText);
		}

		/// <summary>
		/// Get a resource based on a scrText.
		/// </summary>
		/// <param name="scrText"></param>
		/// <returns></returns>
		public InstallableResource GetResourceByScrText(ScrText scrText)
		{
			return InstallResourcesScheduleManager.GetResourceByScrText(scrText);
		}
	}

	public class InstallResourcesScheduleMemento
	{
		/// <summary>
		/// Schedule type that is persisted.
		/// </summary>
		public InstallResourcesScheduleType ScheduleType { get; set; }
	}
}

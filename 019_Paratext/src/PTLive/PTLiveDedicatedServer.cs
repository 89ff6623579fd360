/*
 * Runs a local sync server for a dedicated server window and reports its state through a status
 * delegate. StartProcess sets the transitioning flag and starts the server on a new thread, which
 * records whether it started and clears the flag. StopProcess closes the server on the calling
 * thread. The two volatile flags are shared between those threads. Status lazily builds a LAN
 * client when a WCF configuration was given, or an internet client otherwise, to query the running
 * server.
 */
using System.Threading;
using NetLoc;
using Paratext.Data.Users;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.PTLive
{
	class PTLiveDedicatedServer
	{
		private readonly StatusAction statusAction;
		public delegate void StatusAction(string message, bool enableRefresh);

		private volatile bool serverTransitioning;
		private volatile bool serverRunning;

		private LocalSyncServer localSyncServer;
		private SyncServer syncServer;

		private WCFServiceConfiguration wcfConfiguration;

		private PTLiveDedicatedServerForm callingForm;

		public PTLiveDedicatedServer(StatusAction statusAction, WCFServiceConfiguration wcfConfiguration, PTLiveDedicatedServerForm callingForm)
		{
			this.statusAction = statusAction;
			localSyncServer = new LocalSyncServer(UpdateStatus, wcfConfiguration);
			this.wcfConfiguration = wcfConfiguration;
			this.callingForm = callingForm;
		}
		private void UpdateStatus()
		{
			if (statusAction == null)
				return;

			// Transitioning while serverRunning is still true means stopping, and while it is
			// false means starting; refresh is enabled only while the server is running and
			// settled.
			if (serverTransitioning)
				statusAction(serverRunning ? Localizer.Str("PTLiveDedicatedServer_1", "Server stopping") : Localizer.Str("PTLiveDedicatedServer_2", "Server starting"), false);
			else if (serverRunning)
				statusAction(localSyncServer.IsDefaultServer
					? Localizer.Str("PTLiveDedicatedServer_3", "Server running (as default)")
					: Localizer.Str("PTLiveDedicatedServer_4", "Server running (not as default)"), true);
			else
				statusAction(Localizer.Str("PTLiveDedicatedServer_5", "Server not running"), false);
		}
		/// <summary>
		/// Ignored while the server runs or is already transitioning. With mustWait, the caller
		/// polls every second until the background start finishes, whether or not it succeeded.
		/// </summary>
		public void StartProcess(bool mustWait)
		{
			if (serverRunning || serverTransitioning)
				return;

			serverTransitioning = true;
			UpdateStatus();
			var bgWorker = new Thread(BackgroundStartServer);
			bgWorker.Start();
			if (mustWait)
			{
				while (serverTransitioning)
					Thread.Sleep(1000);
			}
		}

		public ServerStatusResponse Status()
		{
			// An empty response is returned while the server is starting, stopping or stopped; the
			// client built below is reused until StopProcess clears it.
			if (serverTransitioning || !serverRunning)
				return new ServerStatusResponse();
			if (syncServer == null)
			{
				if (wcfConfiguration != null)
				{
					syncServer = new LANSyncServer(localSyncServer.LocalServerURL, null,
						RegistrationInfo.DefaultUser.Name,
						localSyncServer.ServerAddress,
						localSyncServer.ServerDisplayName);
				}
				else
				{
					syncServer = new InternetSyncServer(localSyncServer.LocalServerURL, null,
						RegistrationInfo.DefaultUser.Name,
						localSyncServer.ServerAddress,
						localSyncServer.ServerDisplayName);
				}
			}
			return syncServer.Status();
		}
		private void BackgroundStartServer()
		{
			serverRunning = localSyncServer.InitiateWithSpecificServer(null);
			// In default mode, a failed start closes the calling form on the UI thread.
			if (wcfConfiguration != null && wcfConfiguration.defaultMode)
			{
				if (!serverRunning)  // any kind of failure
				{
					ProgressUtils.InvokeLaterOnUIThread(delegate { callingForm.Close(); });	// No server, so no point in staying around
				}
			}
			serverTransitioning = false;
			UpdateStatus();
		}
		public void StopProcess()
		{
			if (!serverRunning || serverTransitioning)
				return;

			serverTransitioning = true;
			UpdateStatus();
			// Stopping runs on the caller's thread, so the stopping status is shown only while
			// CloseServer runs.
			localSyncServer.CloseServer();
			serverRunning = false;
			serverTransitioning = false;
			syncServer = null; 
			UpdateStatus();
		}
	}
}

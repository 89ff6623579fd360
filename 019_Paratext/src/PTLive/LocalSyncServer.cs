using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Paratext.Data.Users;
using PtxUtils;
using PtxUtils.Progress;

namespace Paratext.PTLive;

/// <summary>
/// Represents buggy behavior on the server that makes continuing to talk
/// to the server unwise.
/// </summary>
[Serializable]
public class LostPrimaryEditorException : Exception
{
	/// <summary>
	/// Initializes a new instance of the <see cref="LostPrimaryEditorException" /> class.
	/// </summary>
	public LostPrimaryEditorException()
	{ }
}

/// <summary>
/// Notification that the communication pathway to the server has been lost.
/// </summary>
[Serializable]
public class ServerConnectionLost : Exception
{
	/// <summary>
	/// Initializes a new instance of the <see cref="ServerConnectionLost" /> class.
	/// </summary>
	public ServerConnectionLost()
	{ }
}

/// <summary>
/// Tell a potential client of a server about an unknown user
/// </summary>
[Serializable]
public class UnknownUserException : Exception
{
	/// <summary>
	/// Initializes the exception.
	/// </summary>
	public UnknownUserException(string name) : base(name)
	{
	}
}

/// <summary>
/// Manages the local PTLive service providing access to the local PT project for collaboration with
/// other PCs and restarting the server in the event of a crash.
/// </summary>
public class LocalSyncServer
{
	#region Member Variables

	/// <summary>
	/// Used (with static property and methods) to guarantee that multiple threads will correctly
	/// update the above variables as the server is stopped and restarted as the process exits.
	/// </summary>
	static readonly object codeLock = new object();

	/// <summary>
	/// Used (with static property and methods) to guarantee that there is no race condition for
	/// starting the only WCF server process per PC.
	/// </summary>
	static readonly Mutex serverMutex = new Mutex(false, "PTLiveWCFServer8");

	/// <summary>
	/// Whether the running local server was started while keeping serverMutex; changed only under
	/// codeLock.
	/// </summary>
	static bool selfServerHoldsMutex = false;

	/// <summary>
	/// Identifies whether the user of this particular Paratext chose to use a local default server or
	/// to use a specific server found at a specific server address.
	/// </summary>
	bool defaultServerInUse = false;

	/// <summary>
	/// The specific server address being used.
	/// </summary>
	string serverAddress;

	/// <summary>
	/// The host name or server name corresponding to the server address.
	/// </summary>
	string serverName;

	/// <summary>
	/// Count of local sessions using the in-process server; it is changed only under codeLock, and
	/// reaching zero in CloseSelfServer is what stops the host process.
	/// </summary>
	static volatile int selfUseCount = 0;

	/// <summary>
	/// What service is the default server offering
	/// </summary>
	protected static PTLiveServiceAdvertiser advertiser;

	/// <summary>
	/// Calculated address of the server on this same PC
	/// </summary>
	private const string selfAddress = "127.0.0.1";

	/// <summary>
	/// Static, so the configuration passed to the most recent constructor applies to every instance
	/// and to the static start and stop helpers.
	/// </summary>
	private static WCFServiceConfiguration wcfConfiguration;

	/// <summary>
	/// Static like wcfConfiguration, so the last constructor call wins; it is handed to an
	/// advertiser only when one is created.
	/// </summary>
	private static Action notification;

	#endregion

	#region Constructor

	/// <summary>
	/// Construct a local sync server that the user has requested.
	/// </summary>
	public LocalSyncServer(Action notification, WCFServiceConfiguration wcfConfiguration)
	{
		Trace.TraceInformation("{0}", "LocalSyncServer LocalSyncServer (start) 2 (38)");

		// These statics are set outside codeLock, so two instances constructed at once can leave
		// either caller's values in place.
		LocalSyncServer.wcfConfiguration = wcfConfiguration;
		LocalSyncServer.notification = notification;

		lock (codeLock)
		{
			Trace.TraceInformation("{0}", "LocalSyncServer LocalSyncServer 6 (42)");

			// One advertiser is shared by every instance; later constructors reuse it and ignore
			// their own notification callback.
			if (advertiser == null)
				advertiser = new PTLiveServiceAdvertiser(notification);
			Trace.TraceInformation("{0}", "LocalSyncServer LocalSyncServer 9 (45)");
		}

		Trace.TraceInformation("{0}", "LocalSyncServer LocalSyncServer (stop) 11 (47)");
	}

	#endregion

	#region Properties

	/// <summary>
	/// The role of this server in the local area network of servers.
	/// </summary>
	public bool IsDefaultServer
	{
		get
		{
			return IsSelfServing && advertiser != null && advertiser.IsDefaultServer;
		}
	}

	/// <summary>
	/// Is there already a local PTLive server providing access to this PC's PT project.
	/// </summary>
	public static bool AlreadyServing => selfUseCount > 0;

	/// <summary>
	/// Number of local PTL server clients
	/// </summary>
	public static int ServingCount => selfUseCount;

	/// <summary>
	/// Is the local PTL server serving on this PC?
	/// </summary>
	bool IsSelfServing
	{
		get { return serverAddress == selfAddress; }
	}

	/// <summary>
	/// The way that the PTLive server should be displayed to the user.  Based on the information
	/// that the server has about itself, the current default server (if any) and whether the user
	/// chose to use the local default or a specific server by address.
	/// </summary>
	public string ServerDisplayName
	{
		get
		{
			return MakeServerDisplayName();
		}
	}

	private string MakeServerDisplayName()
	{
		// A default server that is not self-serving is reached through another computer, and the
		// wording says so.
		if (defaultServerInUse)
		{
			if (IsSelfServing)
				return string.Format(NetLoc.Localizer.Str("LocalSyncServer_1", "Local default (this computer: {0})"),
					serverName);
			return string.Format(NetLoc.Localizer.Str("LocalSyncServer_2", "Local default (currently {0})"), serverName);
		}
		return string.Format(NetLoc.Localizer.Str("LocalSyncServer_3", "Other computer ({0})"), serverName);
	}

	/// <summary>
	/// The network address (IP address) of the server.
	/// </summary>
	public string ServerAddress
	{
		get
		{
			return serverAddress;
		}
	}

	/// <summary>
	/// Provides the URL that can be used to find the specified server.
	/// </summary>
	/// <param name="serverAddress">
	/// Server address.
	/// </param>
	/// <param name="wcf">
	/// Indicates whether the URL is going to be a WCF URL or an older HTTP URL.
	/// </param>
	/// <returns></returns>
	public static string CalculateLocalServerURL(string serverAddress, bool wcf)
	{
		Trace.TraceInformation("{0}", "LocalSyncServer CalculateLocalServerURL (start) 2 (116)");

		if (wcf)
		{
			if (serverAddress != null)
				return "net.tcp://" + serverAddress + ":9066/PTLS";
			return null;
		}
		if (serverAddress != null)
			return "http://" + serverAddress + ":8000/ptlive/service/";
		return null;
	}

	/// <summary>
	/// Provides the URL that can be used to find the server according to the member variable serverAddress.
	/// </summary>
	public string LocalServerURL
	{
		get
		{
			return CalculateLocalServerURL(serverAddress, true);
		}
	}
	#endregion

	#region Start up functions

	/// <summary>
	/// Finds or creates a PTLive service to be used by this Paratext.
	/// </summary>
	/// <returns>
	/// Whether a PTLive service could be found or created.
	/// </returns>
	public bool InitiateWithDefaultServer()
	{
		Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer (start) 2 (137)");

		lock (codeLock)
		{
			Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer 5 (140)");

			// In test mode no LAN discovery takes place; the first session starts the host process
			// and later sessions share it.
			if (wcfConfiguration.testMode)
			{
				Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer 8 (143)");

				// Only the first session starts anything, because a single host process can run
				// per machine.
				if (selfUseCount == 0)
				{
					// Create the default server or attach to the default server and use the one
					// that is actually the default server.
					defaultServerInUse = MaybeStartSelfServer(out serverAddress, out serverName);
				}
				else
				{
					Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer 13 (148)");

					// Since we are the default server, don't start up another server on this machine
					// since only one PTLS can be running on a machine.  Use self as the server.
					serverName = Dns.GetHostName();
					// selfUseCount is incremented below because the address is now 127.0.0.1.
					serverAddress = selfAddress;
					Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer 16 (151)");
				}
				Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer 18 (153)");
			}
			else
			{
				// Outside test mode the LAN is searched first, and a local server is started only
				// when nothing answered.
				Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer 22 (157)");

				// Find the default server or attach to the default server and use the one
				// that is actually the default server.
				defaultServerInUse = advertiser.FindDefaultServer(out serverAddress, out serverName);

				// If the server has never been found due to being set as not discoverable.
				if (serverAddress == null)
				{
					// Create the default server or attach to the default server and use the one
					// that is actually the default server.
					defaultServerInUse = MaybeStartSelfServer(out serverAddress, out serverName);
				}
				Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer 30 (165)");
			}

			Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer 32 (167)");

			// For performance improvement, if this server is serving then use self-reference.
			if (serverAddress == selfAddress)
				selfUseCount++;
			else if (selfUseCount > 0 &&
				Paratext.Data.Networking.PortEncapsulator.IsLocalAddress(serverAddress, serverName))
			{
				// Let's see if we did discover any of our own servers.  It is actually these
				// discovered servers that explain why multiple other PTLiveServices were sometimes
				// discovered instead of starting up a second local server here.
				serverAddress = selfAddress;
				// The rewrite only happens when selfUseCount > 0, meaning a host process is known
				// to be running here; otherwise a discovered local address is used as given and
				// not counted.
				selfUseCount++;
			}
			Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer 36 (171)");
		}
		Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer 38 (173)");

		// serverAddress is null only when neither discovery nor a local start produced a server.
		if (serverAddress != null)
		{
			Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer 42 (177)");
			Trace.TraceInformation("PTL-Default server = " + serverName + " (" + serverAddress + ")");
			Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer (stop) 44 (179)");

			return true;
		}

		Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer 48 (183)");
		Trace.TraceInformation("PTL-No default PTLive Server");
		// The alert is modal and is shown while the caller waits, but outside codeLock.
		Alert.Show(NetLoc.Localizer.Str("LocalSyncServer_4", "It was not possible to create a local Paratext " +
			"Live server on this computer.  Try restarting your computer or try using a local Paratext Live server" +
			" on another computer."),
			NetLoc.Localizer.Str("LocalSyncServer_5", "Paratext Live"));
		Trace.TraceInformation("~~~ It was not possible to create a local Paratext Live server on this computer.  " +
			"Try restarting your computer or try using a local Paratext Live server on another computer.");

		Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithDefaultServer (stop) 56 (191)");

		return false;
	}

	/// <summary>
	/// Finds or creates a PTLive service at a specific IP address and sets up to use that specific
	/// PTLive service.
	/// </summary>
	/// <param name="specificServerAddress">
	/// The address of the PTLiveService that this server is supposed to use.
	/// </param>
	/// <returns>
	/// Whether a PTLive service could be found or created at the specific server address.
	/// </returns>
	public bool InitiateWithSpecificServer(string specificServerAddress)
	{
		Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer (start) 2 (204)");

		lock (codeLock)
		{
			Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer 5 (207)");
			// A null address means the user asked for this computer to be the server.
			if (specificServerAddress == null)
			{
				Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer 11 (213)");
				// Then this server is requested to be the PTLive service
				if (selfUseCount == 0)
				{
					// In default mode, MaybeStartSelfServer may settle on another computer's
					// default server; that result is refused because this computer was requested.
					if (wcfConfiguration.defaultMode)
					{
						Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer 15 (217)");

						// Create the default PTLive service or attach to the default PTLive
						// service and this one or a remote (from the viewpoint of this PC)
						// PTLive server can be used.
						defaultServerInUse = MaybeStartSelfServer(out serverAddress, out serverName);
						// This also runs when MaybeStartSelfServer failed and serverAddress is
						// null, so IsLocalAddress decides that case.
						if (!Paratext.Data.Networking.PortEncapsulator.IsLocalAddress(serverAddress, serverName))
						{
							Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer 19 (221)");
							Trace.TraceInformation("PTL-No specific PTLive Server (self server requested)");
							Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer (stop) 21 (223)");
							return false;
						}
						Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer 25 (227)");
					}
					else
					{
						Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer 29 (231)");

						// Start a server here and only here to use for collaboration.
						if (!StartSelfServer())
						{
							Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer 32 (234)");

							Trace.TraceInformation("PTL-No specific PTLive Server (self server requested)");
							Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer (stop) 34 (236)");
							return false;
						}
						Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer 38 (240)");
					}
				}
				Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer 40 (242)");

				// Reached both when a new server was started and when one was already running
				// (selfUseCount > 0), and each path adds one use.
				this.serverAddress = selfAddress;
				this.serverName = Dns.GetHostName();
				selfUseCount++;
				Trace.TraceInformation("PTL-Specific server = {0} ({1})", serverName, serverAddress);
				Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer (stop) 45 (247)");
				return true;
			}

			Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer 49 (251)");

			// A SocketException while asking is treated as "no server there" and returns false
			// without any trace.
			string description;
			try
			{
				// Find the PTLiveService that the user has requested (otherwise there is no
				// PTLive service to serve this Paratext).
				description = advertiser.Ask(PTLiveServiceAdvertiser.SearchAlternateServerString,
					specificServerAddress, /*bufferLen*/1024);
			}
			catch (SocketException)
			{
				return false;
			}
			// Only a reply carrying this prefix counts as a live server. A null or different reply
			// fails. This path never touches selfUseCount, even when the address is local.
			if (description != null && description.StartsWith(PTLiveServiceAdvertiser.AlternateServerString,
				StringComparison.Ordinal))
			{
				Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer 54 (256)");

				// This description says that it is a response from the server
				serverAddress = specificServerAddress;
				serverName = Paratext.Data.Networking.PortEncapsulator.GetName(description);
				Trace.TraceInformation("PTL-Specific server = {0} ({1})", serverName, specificServerAddress);
				Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer (stop) 58 (260)");
				return true;
			}
			Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer 62 (264)");
			// Note that a successful specific-address session keeps its own address, so
			// CloseServer will not decrement selfUseCount for it unless the address is 127.0.0.1.
			Trace.TraceInformation("PTL-No specific PTLive Server ({0} requested)", specificServerAddress);
			Trace.TraceInformation("{0}", "LocalSyncServer InitiateWithSpecificServer (stop) 64 (266)");
			return false;
		}
	}

	/// <summary>
	/// Start a WCF server and either become the default server or
	/// register it for use as a backup server.
	/// </summary>
	private static bool MaybeStartSelfServer(out string serverAddress, out string serverName)
	{
		Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer (start) 2 (305)");

		// Test mode ignores the StartHostProcess result and always reports success with 127.0.0.1.
		if (wcfConfiguration.testMode)
		{
			Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 5 (308)");

			// Start a server here and only here to use for test collaboration.  However, since
			// this is test mode, we don't recommend or request mutex or default server status
			StartHostProcess();

			serverName = Dns.GetHostName();
			serverAddress = selfAddress;
			Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 9 (312)");
		}
		else if (wcfConfiguration.adHocMasterMode)
		{
			Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 13 (316)");

			// In ad hoc master mode the mutex and the negotiation are skipped, and a failed start
			// returns null for both outputs.
			if (!StartHostProcess())
			{
				Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 17 (320)");

				serverAddress = null;
				serverName = null;
				Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer (stop) 21 (324)");
				return false;
			}
			Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 25 (328)");

			// Since we are the default server, don't start up another server on this machine
			// since only one PTLS can be running on a machine.  Use self as the server.
			serverAddress = selfAddress;
			serverName = Dns.GetHostName();
			Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 29 (332)");
		}
		else
		{
			Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 33 (336)");

			// Find out if the default server is ours.  Even after the application is exited, the
			// connection to the PTLive service completes before the service is closed, so we have
			// to get the mutex to prevent asking them to find a default server before it can get
			// the default server address back on the PTLive response thread.
			if (!GetMutex())
			{
				Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 37 (340)");

				serverAddress = null;
				serverName = null;
				Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer (stop) 40 (343)");
				return false;
			}
			Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 44 (347)");

			// This can be reached before any constructor has created the advertiser, so it is
			// created here using the stored notification.
			if (advertiser == null)
				advertiser = new PTLiveServiceAdvertiser(notification);

			// The advertiser starts without claiming default status, and only
			// NegotiateToBeDefaultServer below decides the role.
			advertiser.StartProcess(/*wantToBeDefaultServer*/false);
			if (advertiser.NegotiateToBeDefaultServer())
			{
				Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 50 (353)");


				// On success the mutex stays held until CloseSelfServer releases it when the last
				// use ends.
				if (!StartHostProcess())
				{
					Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 54 (357)");

					// Every failure after GetMutex must abort the advertiser and release the
					// mutex, or the next start on this PC cannot get the mutex.
					advertiser.AbortProcess();
					serverAddress = null;
					serverName = null;
					// Release goes through the UI thread because GetMutex acquired there, and a
					// Mutex can only be released by its owning thread.
					ProgressUtils.InvokeOnUIThread(serverMutex.ReleaseMutex);
					Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer (stop) 60 (363)");
					return false;
				}
				Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 64 (367)");

				// Since we are the default server, don't start up another server on this machine
				// since only one PTLS can be running on a machine.  Use self as the server.
				serverAddress = selfAddress;
				serverName = Dns.GetHostName();
				Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 68 (371)");
				selfServerHoldsMutex = true;
			}
			else
			{
				Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 72 (375)");

				// Another machine won the negotiation, so this one stops advertising and frees the
				// mutex before searching.
				advertiser.AbortProcess();
				ProgressUtils.InvokeOnUIThread(serverMutex.ReleaseMutex);
				// The search runs up to 16 times with about 1 second between tries, roughly 15
				// seconds in total, to give the winner time to advertise. On timeout,
				// serverAddress stays null and the method returns false.
				var remainingTries = 15;
				while (!advertiser.FindDefaultServer(out serverAddress, out serverName)
					&& remainingTries-- > 0)
				{
					Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 81 (384)");

					Thread.Sleep(1000);
				}
				Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 84 (387)");
			}
			Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer 86 (389)");
		}

		Trace.TraceInformation("{0}", "LocalSyncServer MaybeStartSelfServer (stop) 88 (391)");
		return serverAddress != null;
	}

	/// <summary>
	/// Start the process that hosts the WCF host environment.  Do this such that the WCF process
	/// does not require administrative permission to create its WCF endpoints.
	/// </summary>
	/// <returns>
	/// returns true if the wcf host process was successfully used/started.  Otherwise false.
	/// </returns>
	private static bool StartHostProcess()
	{
		// Ad hoc master mode uses WCFProcess with the configuration; every other mode uses
		// WCFServer. CloseSelfServer must stop the matching one.
		if (!wcfConfiguration.adHocMasterMode)
			return (WCFServer.StartProcess());
		return (WCFProcess.StartProcess(wcfConfiguration));
	}

	/// <summary>
	/// Start the host process with the self-hosted WCF port (PTLS).
	/// Careful: This function has the assumption built-in that the caller has the mutex and
	/// everything is thread-safe.
	/// </summary>
	/// <returns>
	/// Was the service successfully started?
	/// </returns>
	private static bool StartSelfServer()
	{
		Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer (start) 2 (412)");

		// This branch returns true even when StartHostProcess fails, and it takes no mutex.
		if (wcfConfiguration.adHocMasterMode)
		{
			// In AdHocMasterMode, we want to make sure the PTLS gets shut down when the share is
			// closed, so we don't bother worrying about who should be the default server.  We just
			// fire up PTLS and PTLS will take care of the rest.
			StartHostProcess();
		}
		else
			if (wcfConfiguration.testMode)
		{
			Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer (start) 7 (417)");

			// Start a server here and only here to use for collaboration.
			if (!GetMutex())
			{
				Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer (stop) 10 (420)");
				return false;
			}
			Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer 14 (424)");

			if (!StartHostProcess())
			{
				Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer 17 (427)");

				ProgressUtils.InvokeOnUIThread(serverMutex.ReleaseMutex);

				Alert.Show(NetLoc.Localizer.Str("LocalSyncServer_6", "It was not possible to create a local Paratext" +
					" Live server on this computer.  Try restarting your computer or try using a local Paratext Live" +
					" server on another computer."),
					NetLoc.Localizer.Str("LocalSyncServer_7", "Paratext Live"));
				Trace.TraceInformation("~~~ It was not possible to create a local Paratext Live server " +
					"on this computer.  Try restarting your computer or try using a local Paratext Live server " +
					"on another computer.");

				Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer (stop) 24 (434)");
				return false;
			}
			Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer 28 (438)");
			selfServerHoldsMutex = true;
		}
		else
		{
			// Start a server here and only here to use for collaboration.
			if (!GetMutex())
			{
				Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer (stop) 34 (444)");
				return false;
			}

			// Always true here, since test mode was handled above; the test-mode checks in this
			// branch therefore never skip anything.
			if (!wcfConfiguration.testMode)
			{
				Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer 41 (451)");

				advertiser.StartProcess(/*wantToBeDefaultServer*/true);
				// The negotiation result is ignored: a server explicitly requested here is started
				// either way.
				advertiser.NegotiateToBeDefaultServer();
				Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer 44 (454)");
			}
			if (!StartHostProcess())
			{
				Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer 49 (459)");
				if (!wcfConfiguration.testMode)
				{
					advertiser.AbortProcess();
				}
				ProgressUtils.InvokeOnUIThread(serverMutex.ReleaseMutex);

				Alert.Show(NetLoc.Localizer.Str("LocalSyncServer_8", "It was not possible to create a local Paratext " +
					"Live server on this computer.  Try restarting your computer or try using a local Paratext Live " +
					"server on another computer."),
					NetLoc.Localizer.Str("LocalSyncServer_9", "Paratext Live"));
				Trace.TraceInformation("~~~ It was not possible to create a local Paratext Live server " +
					"on this computer.  Try restarting your computer or try using a local Paratext Live server " +
					"on another computer.");

				Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer (stop) 59 (469)");
				return false;
			}
			Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer 63 (473)");
			selfServerHoldsMutex = true;
		}
		Trace.TraceInformation("{0}", "LocalSyncServer StartSelfServer (stop) 65 (475)");

		return true;
	}

	/// <summary>
	/// Get the mutex.
	/// </summary>
	private static bool GetMutex()
	{
		Trace.TraceInformation("{0}", "LocalSyncServer GetMutex (start) 2 (485)");

		try
		{
			Trace.TraceInformation("{0}", "LocalSyncServer GetMutex 5 (488)");

			bool gotMutex = false;
			// WaitOne waits 1 ms, so this fails at once rather than blocking while another process
			// holds the mutex.
			ThreadStart hasMutex = () =>
			{
				Trace.TraceInformation("{0}", "LocalSyncServer GetMutex 9 (492)");
				if (serverMutex.WaitOne(1))
				{
					gotMutex = true;
				}
			};
			// The mutex is always acquired on the UI thread so that every ReleaseMutex, also made
			// on that thread, comes from the owning thread.
			ProgressUtils.InvokeOnUIThread(hasMutex);
			if (gotMutex)
			{
				Trace.TraceInformation("{0}", "LocalSyncServer GetMutex (stop) 14 (497)");
				return true;
			}
		}
		catch (AbandonedMutexException)
		{
			Trace.TraceInformation("{0}", "LocalSyncServer GetMutex 20 (503)");

			return true;
		}
		Trace.TraceInformation("{0}", "LocalSyncServer GetMutex (stop) 23 (506)");

		return false;
	}

	private static void CloseSelfServer()
	{
		Trace.TraceInformation("{0}", "LocalSyncServer CloseSelfServer (start) 2 (515)");

		// The caller must hold codeLock. Use-count calls must be balanced with the increments,
		// because a negative count never reaches zero and the process would never be stopped.
		selfUseCount--;
		if (selfUseCount == 0)
		{
			Trace.TraceInformation("{0}", "LocalSyncServer CloseSelfServer 6 (519)");

			// Stopping mirrors the start mode. The mutex is released only in the non-ad-hoc
			// branch, and only when the start kept it.
			advertiser.StopProcess();
			if (wcfConfiguration.adHocMasterMode)
			{
				WCFProcess.StopProcess();
			}
			else
			{
				WCFServer.StopProcess();
				if (selfServerHoldsMutex)
				{
					selfServerHoldsMutex = false;
					ProgressUtils.InvokeOnUIThread(serverMutex.ReleaseMutex);
				}
			}
			Trace.TraceInformation("{0}", "LocalSyncServer CloseSelfServer 17 (530)");
		}
		Trace.TraceInformation("{0}", "LocalSyncServer CloseSelfServer (stop) 19 (532)");
	}
	#endregion
	#region Cleanup Functions
	/// <summary>
	/// Close the server with this Paratext.
	/// </summary>
	public void CloseServer()
	{
		Trace.TraceInformation("{0}", "LocalSyncServer CloseServer (start) 2 (540)");

		lock (codeLock)
		{
			Trace.TraceInformation("{0}", "LocalSyncServer CloseServer 5 (543)");

			// Only sessions counted against the local server decrement it; remote sessions just
			// forget their address.
			if (IsSelfServing)
				CloseSelfServer();
			// Clearing the address makes a second CloseServer call do nothing instead of
			// decrementing the count twice.
			serverAddress = null;
			serverName = null;
			Trace.TraceInformation("{0}", "LocalSyncServer CloseServer 11 (549)");
		}
		Trace.TraceInformation("{0}", "LocalSyncServer CloseServer (stop) 13 (551)");
	}
	#endregion

	#region Server status functions

	/// <summary>
	/// Return the status of the PTLive service.
	/// </summary>
	private static ServerStatusResponse Status()
	{
		var syncServer = LANSyncServer.CreateSimpleServer();

		return syncServer.Status();
	}

	/// <summary>
	/// See whether the PTLive service has a primary (or only) user or client (other than the
	/// dummy user created to provide a way to communicate with the service).
	/// </summary>
	/// <param name="warningMessage"></param>
	/// <returns>
	/// return false if the client does not want to kill the server
	/// </returns>
	public static bool IsEndingOkay(string warningMessage)
	{
		// Must run on the UI thread, because it may show a modal dialog.
		ProgressUtils.AssertOnMainUiThread();

		var status = Status();

		// A null client list means the status could not be read, and shutdown proceeds without a
		// warning.
		if (status.Clients == null)
			return true;	// can't get PTL server status so no need to warn

		// go through the list of client status checking to see if there is a client on another
		//	PC.  If this is not so then be happy and close it, otherwise warn the user.
		if (status.Clients.Any(c => c.Active && c.User != RegistrationInfo.DefaultUser.Name))
		{
			using (var retFrm = new PTLiveLocalServerShutdownForm(status, warningMessage))
			{
				// Only an explicit No cancels. Closing the dialog any other way allows shutdown.
				if (DialogResult.No == retFrm.ShowDialog())
				{
					return false;
				}
			}
		}
		return true;
	}
	#endregion
}

/*
 * Lets one test machine drive others over broadcast messages on a fixed port. GetSlaves finds
 * peers running this class, and Say sends them numbered commands. On each peer, Response carries
 * out the command and says a numbered reply back to the sender; on the driving side, Response
 * stores those replies in LastAnswer, which WaitAnswer polls. The local sync server and dedicated
 * server a peer starts are held in static fields shared by every instance in the process.
 * Constructing, aborting or receiving a kill command tears them down along with any running
 * ParatextLiveServer process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Paratext.Data.Networking;
using PtxUtils;

namespace Paratext.PTLive
{
	public class TestCoordinator : PortEncapsulator
	{
		const int port = 9064;
		const string searchTestServerString = "Test Server search -- ";
		const string willingTestServerString = "Test Server offer -- ";

		/// <summary>
		/// Holds the latest numbered reply. Response writes it on the listener side, WaitAnswer
		/// reads it, and Say empties it before each command.
		/// </summary>
		volatile string LastAnswer = "";

		static PTLiveDedicatedServer dedicatedServer;
		static LocalSyncServer defaultServer;

		/// <summary>
		/// Derives from LocalSyncServer only so that a static method can reach its static
		/// advertiser member.
		/// </summary>
		class ReflectedLocalSyncServer : LocalSyncServer {
			public ReflectedLocalSyncServer() : base(null, null) { }

			internal static void RuthlesslyKillAdvertiser () {
				// Returns early when no advertiser exists, so repeated calls do nothing.
				if (advertiser == null) {
					return;
				}
				advertiser.AbortProcess ();
				advertiser = null;
			}
		}

		public TestCoordinator() : base(port, "PTL") {
			// Clears servers and processes left over from an earlier run before this coordinator
			// is started.
			RuthlesslyKillPreviousProcess();
		}

		/// <summary>
		/// Checks LastAnswer once a second, up to delayInSeconds times, and returns the first
		/// expected prefix it starts with. For example, 5 waits about five seconds, and 0 returns
		/// null without checking at all.
		/// </summary>
		public string WaitAnswer(string[] answers, int delayInSeconds) {
			for (int i = 0; i < delayInSeconds; i++) {
				// The loop body returns on its first item, so the first matching entry in the
				// order of answers wins.
				foreach (string answer in answers.Where(answer => LastAnswer.StartsWith(answer, StringComparison.Ordinal))) {
					return answer;
				}
				Thread.Sleep(1000);
			}
			return null;
		}

		public void Say (string message, string address) {
			// Clearing first keeps a reply to an earlier command from satisfying the next
			// WaitAnswer.
			LastAnswer = "";
			base.Say(message, address);
		}

		/// <summary>
		/// The #n# tag pairs each command with its responses; the kill command has no response.
		/// </summary>
		public const string CommandKillPreviousServers				= "#0#Kill Previous Servers -- ";
		public const string CommandFindLocalServer					= "#1#Find Local Server -- ";
		public const string ResponseLocalServerFound				= "#1#Local Server Found -- ";
		public const string ResponseLocalServerNotFound				= "#1#Local Server Not Found -- ";
		public const string CommandStopLocalServer					= "#2#Stop Local Server -- ";
		public const string ResponseLocalServerStopped				= "#2#Local Server Stopped -- ";
		public const string CommandStartDedicatedServer				= "#3#Start Dedicated Server -- ";
		public const string ResponseDedicatedServerStarted			= "#3#Dedicated Server Started -- ";
		public const string CommandStopDedicatedServer				= "#4#Stop Dedicated Server -- ";
		public const string ResponseDedicatedServerStopped			= "#4#Dedicated Server Stopped -- ";

		protected override string Response(string question, string address) {
			// This check is outside the else chain: the kill runs, then the chain below is tested,
			// and no other prefix matches a kill message.
			if (question.StartsWith(CommandKillPreviousServers, StringComparison.Ordinal)) {
				RuthlesslyKillPreviousProcess();
			}
			if (question.StartsWith(searchTestServerString, StringComparison.Ordinal)) {
				return willingTestServerString;
			} else if (question.StartsWith(CommandFindLocalServer, StringComparison.Ordinal)) {
				// The server is kept in a static field so that a later stop command or StopServers
				// can close it.
				defaultServer = new LocalSyncServer(null, null);
				var localServerFound = defaultServer.InitiateWithDefaultServer ();
				// The reply goes directly to the asking address instead of being broadcast.
				Say (localServerFound ? ResponseLocalServerFound : ResponseLocalServerNotFound, address);
			} else if (question.StartsWith (ResponseLocalServerFound, StringComparison.Ordinal) ||
				question.StartsWith (ResponseLocalServerNotFound, StringComparison.Ordinal) ||
				question.StartsWith (ResponseLocalServerStopped, StringComparison.Ordinal) ||
				question.StartsWith (ResponseDedicatedServerStarted, StringComparison.Ordinal) ||
				question.StartsWith (ResponseDedicatedServerStopped, StringComparison.Ordinal)) {
				// Reply prefixes arrive only on the driving side, and storing them here lets
				// WaitAnswer see them.
				LastAnswer = question;
			} else if (question.StartsWith(CommandStopLocalServer, StringComparison.Ordinal)) {
				defaultServer.CloseServer ();
				defaultServer = null;
				Say (ResponseLocalServerStopped, address);
			} else if (question.StartsWith(CommandStartDedicatedServer, StringComparison.Ordinal)) {
				// Stored statically so that a stop command or StopServers can reach it later.
				dedicatedServer = new PTLiveDedicatedServer(null, null, null);
				dedicatedServer.StartProcess(true);
				Say (ResponseDedicatedServerStarted, address);
			} else if (question.StartsWith (CommandStopDedicatedServer, StringComparison.Ordinal)) {
				dedicatedServer.StopProcess ();
				dedicatedServer = null;
				Say (ResponseDedicatedServerStopped, address);
			}
			// Commands and stored replies return null, because any reply to them has already been
			// sent by Say.
			return null;
		}

		public void StartProcess() {
			base.StartProcess();
		}

		public void StopProcess() {
			base.StopProcess();
		}

		/// <summary>
		/// The null checks let this run whether or not a server was started, and nulling the fields
		/// prevents a second stop.
		/// </summary>
		static void StopServers () {
			if (defaultServer != null) {
				defaultServer.CloseServer ();
				defaultServer = null;
			}
			if (dedicatedServer != null) {
				dedicatedServer.StopProcess ();
				dedicatedServer = null;
			}
		}

		/// <summary>
		/// Hides the base method so that aborting also stops the servers; a call made through a
		/// PortEncapsulator reference skips that step.
		/// </summary>
		public new void AbortProcess () {
			base.AbortProcess();
			StopServers ();
		}

		public List<string> GetSlaves()
		{
			List<string> servers, servernames, answers;
			Broadcast(searchTestServerString, out servers, out servernames, out answers);
			List<string> addresses = new List<string>();
			List<string> realservernames = new List<string>();
			// The three lists are read in step by index.
			for (int i = 0; i < servers.Count; i++) {
				// Keeps peers that offer themselves and drops this peer's own answer, recognised
				// by the id at its end.
				if (answers [i].StartsWith (willingTestServerString, StringComparison.Ordinal) && !answers[i].EndsWith(myUniqueId, StringComparison.Ordinal)) {
					addresses.Add (servers [i]);
					realservernames.Add (servernames [i]);
				}
			}

			return addresses;
		}

		/// <summary>
		/// Static so that both the constructor and the kill command can use it. Failures are logged
		/// rather than thrown, so a test can continue.
		/// </summary>
		public static void RuthlesslyKillPreviousProcess() {
			StopServers ();
			try {
				ReflectedLocalSyncServer.RuthlesslyKillAdvertiser ();	// really ruthless but The Right Thing To Do
				var processes = Process.GetProcessesByName("ParatextLiveServer");
				if (processes.Length != 0)
				{
					// Only the first process with that name is killed.
					var process = processes[0];
					process.Kill();
				}
			} catch (Exception ex) {
				ErrorUtils.LogException(ex);
			}
		}
	}
}

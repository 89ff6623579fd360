/*
 * Elects one machine on the local network as the default server by exchanging broadcast messages
 * on a fixed port. Each peer answers searches according to whether it is the default, still
 * negotiating, or neither. FindDefaultServer searches, and if nobody confirms, it broadcasts a
 * lost-server notice that makes every listening peer start a background negotiation through
 * Response. NegotiateToBeDefaultServer takes the role only when its last search gets no reply at
 * all. The default state is read and written from listener and negotiator threads, and every real
 * change of it calls the notification given to the constructor.
 */
using System;
using System.Net;
using System.Threading;
using Paratext.Data.Networking;

namespace Paratext.PTLive {
	public class PTLiveServiceAdvertiser : PortEncapsulator {

		/// <summary>
		/// Passed to the base together with the "PTL" tag, so every advertiser listens and
		/// broadcasts on this same port.
		/// </summary>
		const int wcfPort = 9063;

		#region Strings

		/// <summary>
		/// Message prefixes are matched with ordinal StartsWith, so any text after a prefix, such
		/// as a sender id, does not affect matching.
		/// </summary>
		public const string SearchDefaultServerString		= "Server search by ";
		public const string SearchAlternateServerString		= "Server search(a) -- ";
		public const string WillingServerString             = "Server offer by ";
		public const string DefaultServerString				= "Server confirmed as ";
		public const string AlternateServerString			= "Server alternate -- ";
		/// <summary>
		/// Private because only this class sends it, on stop or when a search gets no confirmation,
		/// and receiving it triggers a negotiation.
		/// </summary>
		const string lostServerString						= "Server default lost -- ";

		#endregion

		#region Attributes

		Bool3 DefaultServer {
			get { return defaultServer; }
			// Equal values return early, so the notification fires only on a real change, for
			// example FALSE to NEGOTIATING, and not on a repeated FALSE.
			set {
				if (defaultServer == value) {
					return;
				}
				defaultServer = value;
				if (notification != null) {
					notification ();
				}
			}
		}

		public bool IsDefaultServer {
			get {
				return DefaultServer == Bool3.TRUE;
			}
		}

		/// <summary>
		/// Three states: FALSE until a negotiation starts, NEGOTIATING while this peer competes,
		/// and TRUE once it has won.
		/// </summary>
		volatile Bool3 defaultServer = Bool3.FALSE;

		Thread negotiator;

		/// <summary>
		/// Set by StartProcess. It lets this peer answer alternate searches without being the
		/// default, and it is cleared when the peer wins the role.
		/// </summary>
		bool alternateServer;

		/// <summary>
		/// Guards StartNegotiator so that a second lost-server message arriving during a
		/// negotiation does not start another thread.
		/// </summary>
		volatile bool negotiating;

		readonly Action notification;

		#endregion

		public PTLiveServiceAdvertiser(Action notification) : base(wcfPort, "PTL") {
			this.notification = notification;
		}

		protected override string Response(string question, string address) {
			// Questions ending with this peer's own id are its own broadcasts heard again, and
			// they get no answer.
			if (!question.EndsWith(myUniqueId, StringComparison.Ordinal)) {
				if (question.StartsWith(SearchDefaultServerString, StringComparison.Ordinal)) {
					if (DefaultServer == Bool3.TRUE) {						
						return DefaultServerString;
					}
					// A peer that is still negotiating answers as willing, which keeps a searcher
					// in FindDefaultServer polling instead of giving up.
					if (DefaultServer == Bool3.NEGOTIATING) {
						return WillingServerString;
					}
				} 
				else if (question.StartsWith(SearchAlternateServerString, StringComparison.Ordinal)) {
					if (alternateServer || DefaultServer == Bool3.TRUE) {
						return AlternateServerString;
					}
				}
				else if (question.StartsWith(lostServerString, StringComparison.Ordinal)) {
					// Either we've lost the default, or this message is still in the system after the
					//	old default closed.  Jump into negotiation.
					StartNegotiator();
					return WillingServerString;
				}
			}
			// Null means no reply, so a peer that is neither default nor negotiating stays silent.
			return null;
		}

		/// <summary>
		/// Runs on the background thread. NegotiateToBeDefaultServer already sets the state; this
		/// method sets it again and then clears the flag so that a later lost message can start a
		/// new round.
		/// </summary>
		private void Negotiator() {
			if (NegotiateToBeDefaultServer())
			{
				DefaultServer = Bool3.TRUE;
				alternateServer = false;
			}
			else
			{
				DefaultServer = Bool3.FALSE;
			}
			negotiating = false;
		}

		void StartNegotiator() {
			if (negotiating)
				return;
			negotiating = true;
			// A background thread, so a pending negotiation does not keep the process alive when
			// it exits.
			negotiator = new Thread(Negotiator) { IsBackground = true };
			negotiator.Start();
		}

		public void StartProcess(bool becomeAlternateServer) {
			base.StartProcess();
			alternateServer = becomeAlternateServer;
		}

		public new void StopProcess() {
			base.StopProcess();

			// Only the current default announces its loss, so that peers hearing the notice start
			// negotiating for the role.
			if (DefaultServer == Bool3.TRUE) {
				Broadcast(lostServerString);
			}
			// Reset after the broadcast; the setter runs the notification only if the value was
			// not already FALSE.
			DefaultServer = Bool3.FALSE;
		}

		/// <summary>
		/// Gets machine name of default server.
		/// </summary>
		/// <param name="serverAddress">This may be an IP address or host name</param>
		/// <param name="serverName">A friendly name for this server</param>
		public bool FindDefaultServer(out string serverAddress, out string serverName) {
			// Refreshes myUniqueId before broadcasting; Response relies on that id to ignore this
			// peer's own messages.
			SetUniqueId ();

			// When this machine already holds the role, it returns the loopback address and its
			// own host name without searching.
			if (IsDefaultServer)
			{
				serverAddress = "127.0.0.1";
				serverName = Dns.GetHostName ();
				return true;
			}

			string answer;
			// Repeats while the reply is only a willing offer from a negotiating peer, and stops
			// on a confirmed reply or on silence (null).
			do {
				Broadcast(SearchDefaultServerString, out serverAddress, out serverName, out answer);
			} while (answer != null && answer.StartsWith(WillingServerString, StringComparison.Ordinal)) ;
			// On silence, the lost-server notice makes listening peers start negotiating and reply
			// as willing.
			if (answer == null) {
				// Nobody confirmed!  Kick off a new version of ourselves.
				Broadcast(lostServerString, out serverAddress, out serverName, out answer);
				if (IsDefaultServer)
				{
					serverAddress = "127.0.0.1";
					serverName = Dns.GetHostName ();
					return true;
				}
				// Gives up only when nobody replied and this peer is not negotiating. Otherwise it
				// searches again recursively, so the loop above waits until the negotiation
				// settles.
				if (answer == null && DefaultServer == Bool3.FALSE)
					return false;
				return FindDefaultServer(out serverAddress, out serverName);
			}
			// A negotiator thread may have won the role here in the meantime, in which case
			// loopback replaces whichever peer replied.
			if (IsDefaultServer)
			{
				serverAddress = "127.0.0.1";
				serverName = Dns.GetHostName ();
			}  // already set to confirmed server.  Otherwise, we'll just do with the negotiating server.
			return true;
		}

		/// <summary>
		/// Returns true if we won. False if we lost.
		/// </summary>
		public bool NegotiateToBeDefaultServer()
		{
			// Entering NEGOTIATING first makes this peer answer other peers' searches as willing
			// while it runs its own search.
			DefaultServer = Bool3.NEGOTIATING;

			// looks for existing default server and then sees if there are other servers negotiating
			string answer = null;
			string serverAddress, serverName;
			int delayFor = 0;
			do {
				// delayFor has to be a minimum of two while we operate in one process, and 1 in reality
				Broadcast(SearchDefaultServerString, out answer, out serverName, out serverAddress);
				if (answer != null) {
					// If there's a server out there, then we're set.
					if (serverAddress.StartsWith(DefaultServerString, StringComparison.Ordinal)) {
						// A confirmed default adds two, plus the increment below, so delayFor
						// reaches 3 and the loop ends with a non-null answer, which means this
						// peer loses.
						delayFor += 2;
					}
					else if (string.CompareOrdinal(serverAddress, WillingServerString + myUniqueId) > 0) {
						// negotiation has failed.  Another process is taking the role
						continue;
					}
				}
				// With no replies at all, delayFor goes from 0 to 1, the search is broadcast
				// again, it goes from 1 to 2, and the loop ends.
				delayFor++;
			} while (delayFor < 2);

			// Only silence on the last search wins the role; any reply, including a willing one
			// from an id sorting no later than ours, sends this peer back to FALSE.
			if (answer == null) {
				DefaultServer = Bool3.TRUE;
				alternateServer = false;
				return true;
			}

			DefaultServer = Bool3.FALSE;
			return false;
		}
	}
}

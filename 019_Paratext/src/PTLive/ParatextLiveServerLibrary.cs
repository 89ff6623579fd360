/*
 * Runs an in-memory sync server that clients reach over a WCF net.tcp endpoint, so that users of
 * the same project and revision can share change sets and key/value pairs, hand one edit lock back
 * and forth, and close a session. All session data sits in static lists guarded by dataLock, and
 * the shutdown schedule is guarded by shutdownLock. A client calls JoinSession to get a client id,
 * then calls Sync repeatedly with rising sequence numbers, may call ReleaseLock or CloseSession,
 * and ends with LeaveSession. Each call returns an empty string or a payload on success, or a
 * string starting with "Error" and a code. WCFSyncServiceHost opens and closes the listener.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Text.RegularExpressions;
using Paratext.Data;
using Paratext.Data.ProblemReporter;
using PtxUtils.Progress;
using PTLiveBase;
namespace Paratext.PTLive
{
	/// <summary>
	/// With Multiple concurrency, WCF can run calls at the same time, so every use of the shared
	/// static state below has to take dataLock or shutdownLock.
	/// </summary>
	[ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
	public class WCFSyncService : IWCFSyncService
	{
		private static readonly object shutdownLock = new object();
		private static readonly object dataLock = new object();
		/// <summary>
		/// DateTime.MaxValue means no shutdown is scheduled; BringUpServer sets that and
		/// BringDownLocalServer sets a real time.
		/// </summary>
		private static DateTime shutdownTime;
		/// <summary>
		/// These four lists are replaced wholesale by BringUpServer, and every shown method reads
		/// or changes them under dataLock.
		/// </summary>
		private static List<WCFSyncServiceSession> sessions;
		private static List<WCFSyncServiceUser> users;
		private static List<WCFSyncServiceKVP> kvps;
		private static List<WCFSyncServiceChangeSet> changeSets;

		/// <summary>
		/// Whether server was brought up
		/// We use this so there is only one instance of the server brought up
		/// </summary>
		private static bool serverBroughtUp;
		/// <summary>
		/// Silences only the per-call Sync In and Sync Out trace lines; the other traces still run.
		/// </summary>
		private static bool syncLoggingDisabled;

		/// <summary>
		/// Instances created after the first skip BringUpServer, so a new instance does not wipe
		/// the sessions already held.
		/// </summary>
		public WCFSyncService()
		{
			// If the server has already been brought up, return otherwise continue
			if (serverBroughtUp) return;
			// Set to true so that no other instance of this service does bring up the server,
			// when this method returns.
			serverBroughtUp = true;
			BringUpServer();
		}

		/// <summary>
		/// Turns off sync logging
		/// </summary>
		public static void TurnOffSyncLogging()
		{
			syncLoggingDisabled = true;
		}

		/// <summary>
		/// Returns the client id as XML. Near a shutdown it refuses all joins in the last 15
		/// seconds and, before that, joins to projects that have no session yet; for example, with
		/// 40 seconds left, a join to an unknown project gets 503.
		/// </summary>
		public string JoinSession(string project, string username, string hgRev, int sequenceNumber, string ptLiveVersion,
			string computer, string ptVersion)
		{
			try
			{
				Trace.TraceInformation("   Join User={0}, Project={1}, Computer={2}",
					                       username, project, computer);
				// Returns 0 when no shutdown is scheduled; otherwise the seconds left, never less
				// than 1.
				int secondsBeforeShutdown = CheckShutdownWarning();
				if (secondsBeforeShutdown > 0)
				{
					if (secondsBeforeShutdown < 15)
					{
						return "Error 503 offline";
					}
					lock (dataLock)
					{
						if (sessions.All(s => s.Project != project))
						  return "Error 503 offline";
					}
				}

				int clientId;
				lock (dataLock)
				{
					// Sessions are keyed by project and revision together, so clients on different
					// revisions of one project get separate sessions.
					var session = sessions.FirstOrDefault(s => s.Project == project && s.HgRev == hgRev);
					if (session == null)
					{
						session = new WCFSyncServiceSession { Project = project, HgRev = hgRev };
						sessions.Add(session);
					}
					// Removes an earlier entry for this user name in the project, even one in
					// another revision's session, so one name has one client id per project.
					users.RemoveAll(u => u.UserName == username && u.Session.Project == project); // Just in case.
					var user = new WCFSyncServiceUser { Session = session, UserName = username, Sequence = sequenceNumber, Computer = computer, PtVersion = ptVersion, LastActiveOn = DateTime.Now };
					users.Add(user);
					// A new user starts with Active false, so this call posts an "active:name" =
					// true pair that the project's other clients will receive.
					UpdateActivity(user);
					clientId = user.Id;
				}
				Trace.TraceInformation("   Join      ClientID={0}", clientId);
				return "<Join ClientId=\"" + clientId.ToString(CultureInfo.InvariantCulture) + "\" />";
			}
			catch (Exception e)
			{
				return "Error 501 " + e;
			}
		}

		/// <summary>
		/// Marks idle users inactive first, then marks this user active and posts a pair only when
		/// its state changes.
		/// </summary>
		private static void UpdateActivity(WCFSyncServiceUser user)
		{
			UpdateActivity();
			if (!user.Active)
			{
				// Let everybody know this user has just come online.
				user.Active = true;
				var kvp = new WCFSyncServiceKVP {
													Key = "active:" + user.UserName,
													Value = "true",
													Project = user.Session.Project,
												};
				kvps.Add(kvp);
			}
		}

		/// <summary>
		/// Example: a user last heard from 31 seconds ago is marked inactive, and a "false" pair is
		/// added to its project. Sync refreshes LastActiveOn at most every 5 seconds, which keeps a
		/// syncing client inside this window.
		/// </summary>
		private static void UpdateActivity()
		{
			// Users not heard from in the last 30 seconds are marked inactive.
			var deadline = DateTime.Now - new TimeSpan(0, 0, 30);
			foreach (var user in users)
			{
				if (user.Active && user.LastActiveOn < deadline)
				{
					// Let everybody know this user has just gone offline.
					user.Active = false;
					var kvp = new WCFSyncServiceKVP {
														Key = "active:" + user.UserName,
														Value = "false",
														Project = user.Session.Project,
													};
					kvps.Add(kvp);
				}
			}
		}

		/// <summary>
		/// Returns true only for a number above the stored one. An equal number means a resent
		/// packet: it returns false with an empty error. A lower number is an error. Nothing is
		/// recorded.
		/// </summary>
		private static bool VerifyPacket(int clientId, int sequenceNumber, out string error)
		{
			error = "";
			var user = users.FirstOrDefault(u => u.Id == clientId);
			if (user == null)
			{
				error = "Error 403 client not found";
				return false;
			}
			if (user.Sequence > sequenceNumber) { error = "Error 410 old packet"; return false; }
			return user.Sequence < sequenceNumber;
		}

		/// <summary>
		/// Works like VerifyPacket but stores a higher number, so a second call with the same
		/// number returns false.
		/// </summary>
		private static bool VerifyAndRecordPacket(int clientId, int sequenceNumber, out string error)
		{
			error = "";
			var user = users.FirstOrDefault(u => u.Id == clientId);
			if (user == null)
			{
				error = "Error 403 client not found";
				return false;
			}
			if (user.Sequence > sequenceNumber) { error = "Error 410 old packet"; return false; }
			if (user.Sequence < sequenceNumber)
			{
				user.Sequence = sequenceNumber;
				return true;
			}
			return false;
		}

		public string Ping(int version)
		{
			// Ignores the requested version.
			return "2";
		}

		public string Status()
		{
			try
			{
				Trace.TraceInformation("    Status");
				string statusString = "<X>";
				lock (dataLock)
				{
					// Users whose names begin with "Spoof" are left out of the report.
					foreach (WCFSyncServiceUser user in users.Where(u => !u.UserName.StartsWith("Spoof", StringComparison.Ordinal)))
					{
						// The regex is greedy, so <P> gets the project text before the last '+',
						// such as "A+B" from "A+B+C", and is empty when there is no '+'.
						statusString += "<C><U>" + user.UserName + "</U>" +
										"<P>" + Regex.Match(user.Session.Project, @"(.*)\+").Groups[1].Value + "</P>" +
										"<A>" + user.Active.ToString().ToLowerInvariant() + "</A>" +
										"<M>" + user.Computer + "</M>" +
										"<V>" + user.PtVersion + "</V></C>";
					}
				}
				statusString += "</X>";
				return statusString;
			}
			catch (Exception e)
			{
				return "Error 501 " + e;
			}
		}

		/// <summary>
		/// Only the lock holder can store the closing bundle and revision. Once CloseHgRev is set,
		/// Sync stops accepting change sets and lock requests and reports the session as Closed.
		/// </summary>
		public string CloseSession(int cid, int sequenceNumber, byte[] closeBundle, string closeHgRev)
		{
			try
			{
				Trace.TraceInformation("   Close session  ClientId={0}", cid);
				lock (dataLock)
				{
					var user = users.FirstOrDefault(u => u.Id == cid);
					string error;
					VerifyAndRecordPacket(cid, sequenceNumber, out error);
					// An unknown client gets error 403 here, before user is dereferenced.
					if (error != "") return error;
					if (user.Session.LockedBy != user) return "Error 409 not locked by you";
					user.Session.CloseBundle = closeBundle;
					user.Session.CloseHgRev = closeHgRev;
					return "";
				}
			}
			catch (Exception e)
			{
				return "Error 501 " + e;
			}
		}

		private static int CheckShutdownWarning()
		{
			lock (shutdownLock)
			{
				if (shutdownTime == DateTime.MaxValue) return 0;
				try
				{
					// Convert.ToInt32 rounds, so 59.4 seconds gives 59. A time already past gives
					// a negative count, which the clamp turns into 1, keeping 0 for no shutdown
					// and 1 for shutdown now.
					int secondsBeforeShutdown = Convert.ToInt32((shutdownTime - DateTime.Now).TotalSeconds);
					return secondsBeforeShutdown <= 1 ? 1 : secondsBeforeShutdown;
				}
				catch (OverflowException)
				{
					Trace.TraceWarning("Unexpected shut down time: {0}", shutdownTime);
					return 1;
				}
			}
		}

		/// <summary>
		/// Client wants to disconnect.
		/// </summary>
		public string LeaveSession(int cid, int sequenceNumber, bool shutdown)
		{
			// Leaving with an unknown id succeeds, so repeating the call is harmless. A leave
			// without shutdown frees only the lock; a leave with shutdown also takes the user out.
			try
			{
				Trace.TraceInformation("   Leave Session  ClientId={0}, Shutdown={1}", cid, shutdown);
				lock (dataLock)
				{
					var user = users.FirstOrDefault(u => u.Id == cid);
					if (user == null)
						return "";
					string error;
					VerifyAndRecordPacket(cid, sequenceNumber, out error);
					if (error != "") return error;
					if (user.Session.LockedBy == user) { user.Session.LockedBy = null; }
					if (shutdown)
					{
						if (user.Active)
						{
							// Let everybody know this user has just gone offline.
							user.Active = false;
							var kvp = new WCFSyncServiceKVP {
																Key = "active:" + user.UserName,
																Value = "false",
																Project = user.Session.Project,
															};
							kvps.Add(kvp);
						}
						// The user is removed before the count, so it is not counted among the
						// project's remaining active users.
						DeleteClientAndMaybeProject(user);
					}
					return "";
				}
			}
			catch (Exception leave)
			{
				return "Error 501 " + leave;
			}
		}

		private static void DeleteClientAndMaybeProject(WCFSyncServiceUser user)
		{
			users.Remove(user);
			MaybeDeleteProject(user.Session.Project);
		}

		/// <summary>
		/// Counts active users over every session of the project, whatever the revision; at zero it
		/// deletes all of the project's pairs, change sets, users and sessions.
		/// </summary>
		private static void MaybeDeleteProject(string project)
		{
			// if sessions are there, but there are no active users.
			int clientCount = sessions.Where(s => s.Project == project).Sum(wcfSyncServiceSession => users.Count(u => u.Session == wcfSyncServiceSession && u.Active));
			if (clientCount == 0)
			{
				kvps.RemoveAll(k => k.Project == project);
				changeSets.RemoveAll(c => c.Session.Project == project);
				users.RemoveAll(u => u.Session.Project == project);
				sessions.RemoveAll(s => s.Project == project);
			}
		}


		/// <summary>
		/// Exchanges change sets and key/value pairs with a client and reports the session's lock state.
		/// Change sets the client resends, which the server already holds, are detected and not applied again.
		/// </summary>
		public string Sync(out ServerSyncResponse response, int cid, int sequenceNumber, int baseOrdinal, int kvpState,
			bool obtainLock, ChangeSet[] newChangeSets, KVP[] newKVPs)
		{
			try
			{
				// Set first so that the out parameter is assigned on every early error return.
				response = null;
				if (!syncLoggingDisabled)
					Trace.TraceInformation("      Sync In  ClientId={0}, SN={1}, CS in Count={2}, BO={3}, KVPState={4}",
						cid, sequenceNumber, newChangeSets.Length, baseOrdinal, kvpState);
				lock (dataLock)
				{
					var user = users.FirstOrDefault(u => u.Id == cid);

					string error;

					// valid is false for a resent packet, and the recorded sequence number is only
					// updated further down.
					bool valid = VerifyPacket(cid, sequenceNumber, out error);
					if (error != "") return error;

					int boShutdown = CheckShutdownWarning();

					// A value of 1 means the shutdown is due now; any larger count is passed back
					// in the response as a warning.
					if (boShutdown == 1)
					{
						return "Error 503 offline";
					}
					if ((DateTime.Now - user.LastActiveOn).TotalSeconds > 5)
					{
						user.LastActiveOn = DateTime.Now;
						UpdateActivity(user);
						// A lock whose holder has gone inactive is released, except in a closing
						// session, where the holder's lock is kept.
						if (user.Session.LockedBy != null && user.Session.CloseHgRev == null)
						{
							if (!(user.Session.LockedBy.Active))
							{
								user.Session.LockedBy = null;
							}
						}
					}
					// These are the session's change sets that the client has not yet seen,
					// ordered by Ordinal because they are appended in rising order.
					List<WCFSyncServiceChangeSet> toSend =
						changeSets.Where(cs => cs.Session == user.Session && cs.Ordinal > baseOrdinal).ToList();
					int skipLen = 0;

					// A resent packet whose change sets the server already holds: skip them.
					if (!valid && newChangeSets.Any() && newChangeSets.Length <= toSend.Count)
					{
						bool duplications = true;
						for (int i = 0; i < newChangeSets.Length; i++)
						{
							if (!(toSend[i].changeSet.Equals(newChangeSets[i])))
							{
								duplications = false;
							}
						}
						if (duplications)
						{
							skipLen = newChangeSets.Length;
							newChangeSets = new ChangeSet[0];
						}
					}

					// Apply new kvps.
					var unsentKVPs = kvps.Where(kvp => kvp.Project == user.Session.Project && kvp.Id > kvpState);
					int newKVPState = kvpState;
					var kvpDictionary = new Dictionary<string, WCFSyncServiceKVP>();
					foreach (var kvp in unsentKVPs)
					{
						kvpDictionary[kvp.Key] = kvp;
						newKVPState = kvp.Id;
					}

					// Recording happens only after the resend check, so a resent packet leaves
					// valid false and its change sets are not stored again.
					valid = VerifyAndRecordPacket(cid, sequenceNumber, out error);

					foreach (KVP wcfSyncServiceKVP in newKVPs)
					{
						// The client's value is stored when the server has no unsent value for the
						// key, or when the unsent value was written at a lower state. Example:
						// stored Ordinal 5 and client state 7 means the client's value wins and
						// the older one is not sent back.
						if (!kvpDictionary.ContainsKey(wcfSyncServiceKVP.Key) ||
							kvpState > kvpDictionary[wcfSyncServiceKVP.Key].Ordinal)
						{
							var newKVP = new WCFSyncServiceKVP {
																   Project = user.Session.Project,
																   Key = wcfSyncServiceKVP.Key,
																   Value = wcfSyncServiceKVP.Value,
																   Ordinal = kvpState
															   };
							kvps.Add(newKVP);
							// The state moves to the client's own pair, so the client does not get
							// its own value back on the next sync.
							newKVPState = newKVP.Id;
							kvpDictionary.Remove(wcfSyncServiceKVP.Key);
						}
						// A pending server value equal to the client's is dropped from the reply.
						if (kvpDictionary.ContainsKey(wcfSyncServiceKVP.Key) &&
																 kvpDictionary[wcfSyncServiceKVP.Key].Value == wcfSyncServiceKVP.Value)
						{
							kvpDictionary.Remove(wcfSyncServiceKVP.Key);
						}
					}
					if (user.Session.CloseHgRev == null)
					{
						if (user.Session.LockedBy == null || (user.Session.LockedBy == user))
						{
							// Change sets are taken only from a client that is up to date, holds
							// the lock or finds it free, and sent a fresh packet; otherwise they
							// are dropped without error. Ordinals carry on from the client's base:
							// base 10 with two sets gives 11 and 12.
							if (newChangeSets.Any() && !toSend.Any())
							{
								if (valid)
								{
									foreach (ChangeSet changeSet in newChangeSets)
									{
										changeSets.Add(new WCFSyncServiceChangeSet { Session = user.Session, Ordinal = ++baseOrdinal, changeSet = changeSet });
									}
								}
							}
						}
						// The lock is granted only if it is free; if another user holds it there
						// is no error, and the LockStatus below shows the result.
						if (obtainLock)
						{
							if (user.Session.LockedBy == null)
							{
								user.Session.LockedBy = user;
							}
						}
					}
					// Drops the resent change sets found above from what is sent back.
					if (toSend.Count >= skipLen)
					{
						toSend = toSend.Skip(skipLen).ToList();
					}
					if (!syncLoggingDisabled) Trace.TraceInformation("      Sync Out ClientId={0}, SN={1}, toSend.Count={2}", cid, sequenceNumber, toSend.Count);
					response = new ServerSyncResponse {
														  Shutdown = boShutdown,
														  NewKVPState = newKVPState,
														  NewKVPs = kvpDictionary.Select(kvp => new KVP(kvp.Key, kvp.Value.Value)).
															  Reverse().ToArray(),
														  ChangeSets = toSend.Select(cs => cs.changeSet).ToArray()
													  };
					// Empty arrays are sent as null.
					if (!response.ChangeSets.Any())
						response.ChangeSets = null;
					if (!response.NewKVPs.Any())
						response.NewKVPs = null;
					// Closed takes priority over the lock states, then None, Yours and Other.
					if (user.Session.CloseHgRev != null)
					{
						response.CloseHgRev = user.Session.CloseHgRev;
						response.CloseBundle = user.Session.CloseBundle;
						response.LockStatus = ServerLockStatus.Closed;
					}
					else if (user.Session.LockedBy == null)
					{
						response.LockStatus = ServerLockStatus.None;
					}
					else if (user.Session.LockedBy == user)
					{
						response.LockStatus = ServerLockStatus.Yours;
					}
					else
					{
						response.LockStatus = ServerLockStatus.Other;
					}
					return "";
				}
			}
			catch (Exception sync)
			{
				response = null;
				return "Error 501 " + sync;
			}
		}

		public string ReleaseLock(int cid, int sequenceNumber)
		{
			try
			{
				Trace.TraceInformation("   Release lock ClientId={0}", cid);
				lock (dataLock)
				{
					var user = users.FirstOrDefault(u => u.Id == cid);
					string error;
					bool valid = VerifyAndRecordPacket(cid, sequenceNumber, out error);
					if (error != "") return error;
					var session = user.Session;
					// A resent release only frees a lock this user holds and never fails. A fresh
					// release fails with 409 if another user holds the lock.
					if (!valid)
					{
						if (session.LockedBy == user) session.LockedBy = null;
						return "";
					}
					if (session.LockedBy != null && session.LockedBy != user) return "Error 409 not locked by you";
					session.LockedBy = null;
					return "";
				}
			}
			catch (Exception releaseLock)
			{
				return "Error 501 " + releaseLock;
			}
		}

		public string BringDownLocalServer()
		{
			try
			{
				lock (shutdownLock)
				{
					// Schedules the shutdown 59 seconds out unless an earlier one is already set,
					// so repeated calls never delay it.
					if (shutdownTime == DateTime.MaxValue || (shutdownTime - DateTime.Now).TotalSeconds > 59)
					{ // no shutdown scheduled yet, or it is further away than 59 seconds
						shutdownTime = DateTime.Now + new TimeSpan(0, 0, 59); // We have 59 Seconds
					}
				}
				lock (dataLock)
				{
					UpdateActivity();
					// Counts active users after the idle sweep, so users silent for more than 30
					// seconds are not counted.
					var load = users.Count(u => u.Active);
					Trace.TraceInformation("      BringDownLocalServer  Load={0}, ShutdownTime={1}", load, shutdownTime);
					return $"<Load>{load}</Load>";
				}
			}
			catch (Exception bringDownResult)
			{
				return "Error 501 " + bringDownResult;
			}
		}

		/// <summary>
		/// Clears any scheduled shutdown and drops all sessions, users, pairs and change sets.
		/// </summary>
		public string BringUpServer()
		{
			try
			{
				lock (shutdownLock)
				{
					shutdownTime = DateTime.MaxValue;
				}
				lock (dataLock)
				{
					sessions = new List<WCFSyncServiceSession>();
					users = new List<WCFSyncServiceUser>();
					kvps = new List<WCFSyncServiceKVP>();
					changeSets = new List<WCFSyncServiceChangeSet>();
				}
				return "";
			}
			catch (Exception bringUpResult)
			{
				return "Error 501 " + bringUpResult;
			}
		}
	}

	/// <summary>
	/// Ordinal orders change sets within their session; clients pass the highest one they have seen
	/// back as baseOrdinal.
	/// </summary>
	internal class WCFSyncServiceChangeSet
	{
		public WCFSyncServiceSession Session;
		public int Ordinal;
		public ChangeSet changeSet;
	}

	internal class WCFSyncServiceKVP
	{
		/// <summary>
		/// Ids come from a static counter that BringUpServer does not reset, so they keep rising in
		/// list order, which the kvpState comparisons in Sync depend on.
		/// </summary>
		private static int nextId;
		public readonly int Id;
		public string Project;
		public string Key;
		public string Value;
		/// <summary>
		/// Holds the sending client's kvpState when a client wrote the pair, and 0 for activity
		/// pairs.
		/// </summary>
		public int Ordinal;

		public WCFSyncServiceKVP()
		{
			this.Id = nextId++;
		}
	}

	internal static class WCFSyncServiceHost
	{
		private static bool serverRunning;
		private static ServiceHost serviceHost;

		/// <summary>
		/// Calls made while the server is running return at once. The endpoint uses no transport
		/// security, limits messages to 6,000,000 bytes, and closes idle connections after 10
		/// minutes. Failures are reported on the UI thread and the host is aborted.
		/// </summary>
		public static void StartServer()
		{
			Uri baseAddress = new Uri(LocalSyncServer.CalculateLocalServerURL("localhost", true));
			try
			{
				if (serverRunning) return;
				serviceHost = new ServiceHost(typeof(WCFSyncService), baseAddress);
				NetTcpBinding binding = new NetTcpBinding() {
					SendTimeout = new TimeSpan(0, 0, 10),
					ReceiveTimeout = new TimeSpan(0, 10, 0),
					OpenTimeout = new TimeSpan(0, 0, 10),
					CloseTimeout = new TimeSpan(0, 0, 10),
					Security = new NetTcpSecurity() { Mode = SecurityMode.None },
					MaxReceivedMessageSize = 6 * 1000 * 1000,
					MaxBufferSize = 6 * 1000 * 1000
				};
				serviceHost.AddServiceEndpoint(typeof(IWCFSyncService), binding, baseAddress);
				serviceHost.Open();
				serverRunning = true;
			}
			catch (Exception error)
			{
				ProgressUtils.InvokeLaterOnUIThread(() => ErrorReporter.Default.ReportException(error));
				serviceHost.Abort();
			}
		}

		public static void StopServer()
		{
			try
			{
				if (serverRunning)
				{
					// The flag is cleared before Close, so if Close fails the host is aborted and
					// is still treated as stopped.
					serverRunning = false;
					serviceHost.Close();
				}
			}
			catch (Exception error)
			{
				ProgressUtils.InvokeLaterOnUIThread(() => ErrorReporter.Default.ReportException(error));
				serviceHost.Abort();
			}
		}
	}

	/// <summary>
	/// Id comes from a static counter and is handed to the client as its ClientId. Sequence holds
	/// the last recorded packet number. Active starts false.
	/// </summary>
	internal class WCFSyncServiceUser
	{
		private static int nextId;
		public readonly int Id;
		public string UserName;
		public WCFSyncServiceSession Session;
		public int Sequence;
		public string Computer;
		public string PtVersion;
		public DateTime LastActiveOn;
		public bool Active;

		public WCFSyncServiceUser()
		{
			Id = nextId++;
		}
	}

	/// <summary>
	/// LockedBy is the only user whose change sets Sync stores, and a non-null CloseHgRev marks the
	/// session as closed.
	/// </summary>
	internal class WCFSyncServiceSession
	{
		public string Project;
		public string HgRev;
		public WCFSyncServiceUser LockedBy;
		public byte[] CloseBundle;
		public string CloseHgRev;
	}
}

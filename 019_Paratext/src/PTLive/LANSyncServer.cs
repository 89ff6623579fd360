/*
 * Client-side proxy for a PTLive sync server, reached over a WCF channel that is NetTcp on the LAN
 * or HTTP for a remote server. A caller normally pings, then joins a session to get a client id,
 * then calls Sync repeatedly to exchange change sets and key/value pairs, and finally closes or
 * leaves the session. Every request carries a sequence number that keeps rising, and every string
 * reply goes through ThrowErrors, which turns server error texts into exceptions. Most calls share
 * one retry counter: after a failure they rebuild the channel with NewService and call themselves
 * again, and each finally block resets the counter.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProblemReporter;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using PtxUtils;
using PtxUtils.Progress;
using System.Windows.Forms;
using System.Diagnostics;
using PTLiveBase;

namespace Paratext.PTLive
{
	public class LANSyncServer : SyncServer
	{
		IWCFSyncService service;
		string serviceVersion;
		/// <summary>
		/// Sent with JoinSession as the ptlsv value.
		/// </summary>
		const string ptLiveServerVersion = "1";
		readonly string projectId;
		readonly string traceProjectName;
		/// <summary>
		/// Server-assigned id parsed from the JoinSession reply and sent with every later session
		/// call; it stays zero until a join succeeds.
		/// </summary>
		int clientId;
		readonly string username;
		readonly string url;
		/// <summary>
		/// Byte limit used for both received messages and buffers on either binding, so WCF rejects
		/// any reply larger than this.
		/// </summary>
		public const int MaxWCFMessageSize = 6000000;
		/// <summary>
		/// Selects the HTTP binding in NewService and Base64 encoding of change sets in Sync.
		/// </summary>
		bool remoteServer;
		/// <summary>
		/// Shared by JoinSession, Sync, CloseSession, LeaveSession and Status to count retries of
		/// the call in progress.
		/// </summary>
		int communicationExceptionRetryCount;
		const int maxCommunicationErrors = 2;
		/// <summary>
		/// Starts at 1 and is post-incremented by every session request, retried ones included, so
		/// no two requests from one instance carry the same number.
		/// </summary>
		protected int sequenceNumber = 1;

		public LANSyncServer(string url, string projectId, string username, string serverAddress, string serverDisplayName, bool remoteServer = false)
		{
			this.projectId = projectId;
			if (projectId == null)
				traceProjectName = "";
			else
			{
				// Trace lines show only the part of the id before the first plus sign, so
				// "ABC+1234" gives "ABC"; with no plus, or a plus at index 0, the whole id is
				// kept.
				int firstPlusSign = projectId.IndexOf("+", StringComparison.Ordinal);
				traceProjectName = firstPlusSign > 0 ? projectId.Substring(0, firstPlusSign) : projectId;
			}
			this.username = username;
			this.url = url;
			ServerAddress = serverAddress;
			ServerDisplayName = serverDisplayName;
			this.remoteServer = remoteServer;
			NewService();
		}

		private void NewService()
		{
			System.ServiceModel.Channels.Binding binding;
			// Both bindings use 10 second timeouts and the same size limits; the remote HTTP
			// binding uses transport security unless the url contains "localhost".
			if (!remoteServer)
			{
				// LAN (normal)
				binding = new NetTcpBinding {
					OpenTimeout = TimeSpan.FromSeconds(10),
					CloseTimeout = TimeSpan.FromSeconds(10),
					SendTimeout = TimeSpan.FromSeconds(10),
					ReceiveTimeout = TimeSpan.FromSeconds(10),
					Security = {Mode = SecurityMode.None},
					MaxReceivedMessageSize = MaxWCFMessageSize,
					MaxBufferSize = MaxWCFMessageSize
				};
			}
			else
			{
				// Remote Spoof User and Spoof Project (abnormal)
				binding = new BasicHttpBinding {
					OpenTimeout = TimeSpan.FromSeconds(10),
					CloseTimeout = TimeSpan.FromSeconds(10),
					SendTimeout = TimeSpan.FromSeconds(10),
					ReceiveTimeout = TimeSpan.FromSeconds(10),
					Security = {Mode = url.Contains("localhost") ? BasicHttpSecurityMode.None : BasicHttpSecurityMode.Transport},
					MaxReceivedMessageSize = MaxWCFMessageSize,
					MaxBufferSize = MaxWCFMessageSize
				};
			}
			// Replaces the proxy in service, which is how the retry paths recover after a failed
			// request.
			ChannelFactory<IWCFSyncService> channel = new ChannelFactory<IWCFSyncService>(binding);
			EndpointAddress address = new EndpointAddress(url);
			service = channel.CreateChannel(address);
		}

		
		/// <summary>
		/// Has no project or user, so traceProjectName is empty and a join would send null ids.
		/// </summary>
		public static LANSyncServer CreateSimpleServer()
		{
			Trace.TraceInformation("{0}", "LANSyncServer CreateSimpleServer (start) 2 (70)");
			return new LANSyncServer(LocalSyncServer.CalculateLocalServerURL("localhost", true), null, null, null, null);
		}

		public void JoinSession(string hgRev)
		{
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") JoinSession (start) 2 (80)");
			// Holds the request summary for the trace line written in finally, with the elapsed
			// time put in front once the call returns.
			string response = "";
			try
			{
				response =   String.Format("pid={0}, un={1}, hgr={2}, sn={3}, ptlsv={4}, cn={5}, pv={6}",
					projectId, username, hgRev, sequenceNumber, ptLiveServerVersion,
					Platform.ComputerName, Application.ProductVersion);
				var sw1 = Stopwatch.StartNew();
				var memento = ThrowErrors(service.JoinSession(
					projectId, username, hgRev,
					sequenceNumber++, ptLiveServerVersion, Platform.ComputerName, Application.ProductVersion));
						
				response = "(" + sw1.ElapsedMilliseconds.ToString() + " ms) " + response;
				var joinSessionResponse = Memento.FromXmlString<JoinSessionResponse>(memento);

				// SessionActive becomes true only after the XML reply has been parsed and its
				// ClientId converted.
				clientId = Convert.ToInt32(joinSessionResponse.ClientId);

				SessionActive = true;
			}
			catch (TimeoutException ex)
			{
				// A timeout is not retried.
				ErrorUtils.LogException(ex);
				throw new CannotConnectException();
			}
			catch (Exception ex)
			{
				// Any other failure, including exceptions from ThrowErrors, is retried: the first
				// failure raises the counter from 0 to 1 and the second from 1 to 2, and the third
				// finds 2 >= maxCommunicationErrors and throws CannotConnectException, so at most
				// three attempts are made.
				ErrorUtils.LogException(ex);
				if (communicationExceptionRetryCount >= maxCommunicationErrors)
					throw new CannotConnectException();
				communicationExceptionRetryCount++;
				NewService();
				JoinSession(hgRev);
			}
			finally
			{
				// Runs as each recursive attempt exits, so the counter is zero again after success
				// or after the final CannotConnectException.
				communicationExceptionRetryCount = 0;
				Trace.TraceInformation("WCF Join {0}", response);
			}
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") JoinSession (stop) 7 (85)");
		}
		
		public ServerSyncResponse Sync(ServerSyncRequest request)
		{
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") Sync (start) 2 (97)");
			
			if (PTLiveControlCentre.ThoroughPTLiveDebugging.Enabled)
			{
				foreach (ChangeSet cset in request.ChangeSets)
				{
					foreach (ChangeSetFile file in cset.Files)
						PTLiveControlCentre.PTLivePrintDebugWithID(projectId, "Sending", file.ToString());
				}
			}

			if (PTLiveControlCentre.ThoroughPTLiveDebugging.Enabled)
			{
				foreach (KVP kvp in request.NewKVPs)
					PTLiveControlCentre.PTLivePrintDebugWithID(projectId, "Sending", "KVP[" + kvp.Key + "] = " + kvp.Value);
			}
			
			// For a remote server the change sets are sent Base64 encoded, and the inserted diff
			// data in the reply is decoded further down.
			ChangeSet[] changeSets = remoteServer ? ChangeSet.ToBase64(request.ChangeSets) : request.ChangeSets;
			
			string response = "";
			ServerSyncResponse response_Obj = null;
			try
			{
				response =   String.Format("cid={0}, bo={1}, ks={2}, lr={3}, css={4}, kvps={5}",
					clientId, request.BaseOrdinal, request.LastKVPState, request.ObtainLock, request.ChangeSets.Length, request.NewKVPs.Length);
				var sw1 = Stopwatch.StartNew();
				ThrowErrors(service.Sync(out response_Obj ,
					clientId, sequenceNumber++, 
					request.BaseOrdinal, request.LastKVPState,
					request.ObtainLock, changeSets, request.NewKVPs));
				response = "(" + sw1.ElapsedMilliseconds.ToString() + " ms) " + response;
			}
			catch (Exception ex)
			{
				// Unlike JoinSession, timeouts and WCF communication errors fail at once with
				// CannotConnectException, and only other exceptions, such as those from
				// ThrowErrors, are retried; after two retries the original exception is rethrown.
				if (ex is TimeoutException || ex is CommunicationException)
				{
					ErrorUtils.LogException(ex);
					throw new CannotConnectException();
				}
				ErrorUtils.LogException(ex);
				if (communicationExceptionRetryCount >= maxCommunicationErrors)
					throw;
				communicationExceptionRetryCount++;
				NewService();
				// The retry re-encodes the request and sends it with a new sequence number.
				return Sync(request);
			}
			finally
			{
				communicationExceptionRetryCount = 0;
				Trace.TraceInformation("WCF Sync {0}", response);
			}

			// A reply with null ChangeSets has nothing to decode.
			if (remoteServer && response_Obj.ChangeSets != null)
			{
				foreach (ChangeSetFile file in response_Obj.ChangeSets.SelectMany(cs => cs.Files))
					file.DiffData.InsertedFromBase64();
			}

			if (PTLiveControlCentre.ThoroughPTLiveDebugging.Enabled)
			{
				if (response_Obj.ChangeSets != null)
					foreach (ChangeSet cset in response_Obj.ChangeSets)
					{
						foreach (ChangeSetFile file in cset.Files)
							PTLiveControlCentre.PTLivePrintDebugWithID(projectId, "Rcvd", file.ToString());
					}
				if (response_Obj.NewKVPs != null)
					foreach (KVP kvp in response_Obj.NewKVPs)
						PTLiveControlCentre.PTLivePrintDebugWithID(projectId, "Rcvd", "KVP[" + kvp.Key + "] = " + kvp.Value);
				if (response_Obj.Shutdown > 0)
					PTLiveControlCentre.PTLivePrintDebugWithID(projectId, "Rcvd", "Shutdown = " + response_Obj.Shutdown);
			}
			// Lock ownership is refreshed from every Sync reply, so a lock lost on the server
			// shows up here after the next sync.
			HaveSessionLock = response_Obj.LockStatus == ServerLockStatus.Yours;

			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") Sync (stop) 54 (149)"); 
			return response_Obj;
		}

		public void CloseSession(byte[] bundle, string updateHgRev)
		{
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") CloseSession (start) 2 (160)");
			try
			{
				// Retries the same way as JoinSession, sending bundle and updateHgRev again
				// unchanged.
				ThrowErrors(service.CloseSession(clientId, sequenceNumber++,
					bundle, updateHgRev));
			}
			catch (TimeoutException ex)
			{
				ErrorUtils.LogException(ex);
				throw new CannotConnectException();
			}
			catch (Exception ex)
			{
				ErrorUtils.LogException(ex);
				if (communicationExceptionRetryCount >= maxCommunicationErrors)
					throw new CannotConnectException();
				communicationExceptionRetryCount++;
				NewService();
				CloseSession(bundle, updateHgRev);
			}
			finally
			{
				communicationExceptionRetryCount = 0;
			}
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") CloseSession (stop) 4 (162)");
		}

		public void LeaveSession(bool userLeaving)
		{
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") LeaveSession (start) 2 (171)");
			try
			{
				ThrowErrors(service.LeaveSession(clientId, sequenceNumber++, userLeaving));

				// The local flags are cleared only after the server accepts the leave, so a
				// failure leaves them as they were.
				HaveSessionLock = false;
				SessionActive = false;
				Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") LeaveSession (stop) 6 (175)");
			}
			catch (TimeoutException ex)
			{
				ErrorUtils.LogException(ex);
				throw new CannotConnectException();
			}
			catch (Exception ex)
			{
				ErrorUtils.LogException(ex);
				if (communicationExceptionRetryCount >= maxCommunicationErrors)
					throw new CannotConnectException();
				communicationExceptionRetryCount++;
				NewService();
				LeaveSession(userLeaving);
			}
			finally
			{
				communicationExceptionRetryCount = 0;
			}
		}

		public void ReleaseLock()
		{
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") ReleaseLock (start) 2 (183)");
			try
			{
				// Only timeouts are handled here; other exceptions, including those from
				// ThrowErrors, reach the caller without a retry.
				ThrowErrors(service.ReleaseLock(clientId, sequenceNumber++));
				HaveSessionLock = false;
				Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") ReleaseLock (stop) 5 (186)");
			}
			catch (TimeoutException ex)
			{
				ErrorUtils.LogException(ex);
				throw new CannotConnectException();
			}
		}

		public string BringDownLocalServer()
		{
			// The channel is rebuilt before the call unless one exists and the platform is Linux.
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") BringDownLocalServer (start) 2 (195)");

			// Mono XmlRpc server is non-preemptive... need to wake up our socket.
			if(service == null || !Platform.IsLinux)
				NewService();
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") BringDownLocalServer (stop) 5 (198)");
			try
			{
				return ThrowErrors(service.BringDownLocalServer());
			}
			catch(System.Net.Sockets.SocketException)
			{
				// A socket error is returned as this XML reply instead of being thrown.
				return "<Load>0</Load>";
			}
		}

		public string BringUpServer()
		{
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") BringUpServer (start) 2 (208)");
			
			// Not retried; only ThrowErrors translates the reply.
			return ThrowErrors(service.BringUpServer());
		}

		public void AbortSession()
		{
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") AbortSession (start) 2 (217)");
			
			// Only the local flag changes: nothing is sent to the server, and clientId and
			// HaveSessionLock are kept.
			SessionActive = false;
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") AbortSession (stop) 4 (219)");
		}

		public bool HaveSessionLock { get; private set; }
		public void AssertSessionLock()
		{
			// Checks only the flag set by Sync, LeaveSession and ReleaseLock; the server is not
			// asked.
			Trace.Assert(HaveSessionLock, "This client does not have the server lock (but it should have!).");
		}


		public bool SessionActive { get; protected set; }
		
		public SyncServer CloneWithSpoofedUsername(string targetRevision)
		{
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") CloneWithSpoofedUsername (start) 2 (232)");
			// The clone keeps the url, project and server but joins under the username "Spoof
			// <username> <targetRevision>", with its own channel, client id and sequence numbers
			// starting at 1.
			return new LANSyncServer(url, projectId, "Spoof " + username + " " + targetRevision, ServerAddress, ServerDisplayName, remoteServer);
		}

		public string ServerDisplayName { get; }

		public string ServerAddress { get; }

		public bool SupportsKvpOnlySync => true;

		public bool Ping()
		{
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") Ping (start) 2 (245)");
			// Makes up to ten attempts. After each EndpointNotFoundException the wait doubles from
			// 10 ms (10, 20, 40 … 5120), about 10.2 seconds in all, and the channel is rebuilt
			// before the next try; other exceptions propagate.
			for (int newSleepTime = 10, waitCount = 0; waitCount < 10; waitCount++)
			{
				Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") Ping 6 (249)");
				try
				{
					Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") Ping 6 (249)");
					// The reply is kept for Version.
					serviceVersion = ThrowErrors(service.Ping(2));
					Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") Ping (stop) 22 (265)");
					return true;
				}
				catch (EndpointNotFoundException ex)
				{ErrorUtils.LogException(ex);}
				Thread.Sleep(newSleepTime);
				Trace.TraceInformation("Wait time = {0}", newSleepTime);
				newSleepTime *= 2;
				NewService(); // Needed in case the first try fails - The end point is not found exception gets stuck
				Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") Ping 32 (275)");
			}
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") Ping (stop) 34 (277)");
			return false;
		}

		public int Version
		{
			// Is 0 before a successful Ping, because Convert.ToInt32 of null gives 0; a
			// non-numeric reply throws FormatException.
			get	{return Convert.ToInt32(serviceVersion);}
		}

		public ServerStatusResponse Status()
		{
			Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") Status (start) 2 (277)");
			string memento = "";
			try
			{
				memento = ThrowErrors(service.Status());
				// Handle mono bug...
				memento = memento.Replace("<A>T</A>","<A>true</A>").Replace("<A>F</A>","<A>false</A>");

				// The T and F values are rewritten before deserializing. An empty reply becomes
				// null in ThrowErrors, so Replace throws and the call takes the retry path.
				return Memento.FromXmlString<ServerStatusResponse>(memento);
			}
			catch (Exception ex)
			{
				ErrorUtils.LogException(ex);
				if (communicationExceptionRetryCount >= maxCommunicationErrors)
					throw new CannotConnectException();
				communicationExceptionRetryCount++;
				NewService();
				return Status();
			}
			finally
			{
				communicationExceptionRetryCount = 0;
				Trace.TraceInformation("WCF Status {0}", memento);
				Trace.TraceInformation("{0}", "LANSyncServer (" + traceProjectName + ") Status (stop) 5 (280)");
			}
		}

		/// <summary>
		/// A null or empty reply gives null. Otherwise the prefixes are checked in order, specific
		/// ones before the catch-all "Error ", and any reply that does not start with "Error " is
		/// returned unchanged.
		/// </summary>
		public static string ThrowErrors(string response)
		{
			if (String.IsNullOrEmpty(response))
				return null;
			if (response.StartsWith("Error 403 client not found", StringComparison.Ordinal))
				throw new ClientNotFoundException();
			if (response.StartsWith("Error 403 client too old", StringComparison.Ordinal))
				throw new ClientTooOldException();
			if (response.StartsWith("Error 409 not locked by you", StringComparison.Ordinal))
				throw new DontHaveServerLockException();
			if (response.StartsWith("Error 410 old packet", StringComparison.Ordinal))
				throw new CannotConnectException();
			// A 501 is reported later on the UI thread and then, since it also starts with "Error
			// ", falls through to the RemotingException below.
			if (response.StartsWith("Error 501 ", StringComparison.Ordinal))
				// Server side crashes are still reported so they can be fixed.
				ProgressUtils.InvokeLaterOnUIThread(new ThreadStart(() => ErrorReporter.Default.ReportException(new System.Runtime.Remoting.ServerException(response))));
			if (response.StartsWith("Error 503 offline", StringComparison.Ordinal))
				throw new ServerOfflineException();
			if (response.StartsWith("Error 503 full", StringComparison.Ordinal))
				throw new ServerFullException();
			if (response.StartsWith("Error ", StringComparison.Ordinal))
				throw new System.Runtime.Remoting.RemotingException();
			return response;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Paratext.Data;
using Paratext.Properties;
using PTLiveBase;
using PtxUtils;

namespace Paratext.PTLive
{
	// ***********************************************************************************************
	/// <summary>
	/// This class supports the syncing process for a PT Live client when it is talking to
	/// a PT Live server on the internet. Start/JoinSession, CloseSession, and LeaveSession
	/// implement the session management tasks. Lock and ReleaseLock deal with locking
	/// and releasing the lock. Sync exchanges ChangeSets with the server. Finally, there's
	/// a method (and a property) about the state of this client's lock on the server.
	/// </summary>
	// ***********************************************************************************************
	internal class InternetSyncServer : SyncServer
	{
		#region protected fields
		/// <summary>
		/// Every request after the first increments sequenceNumber once, so each call to the server
		/// carries a distinct, rising "sn" value starting at 1.
		/// </summary>
		protected RobustRESTClient client;
		protected int sequenceNumber = 1;
		#endregion
		#region private fields
		private readonly string projectId;
		private string clientId;
		private readonly string username;
		#endregion
		#region public fields
		public const string ptLiveClientVersion = "3";
		public const string ptLiveClientMinorVersion = "3";
		#endregion
		#region public properties
		public static string BasePTLiveInternetURL
		{
			get
			{
				if (!string.IsNullOrEmpty(Paratext.Properties.Settings.Default.OverridePTLiveInternetURL))
					return Paratext.Properties.Settings.Default.OverridePTLiveInternetURL;
				return defaultPTLiveInternetURL;
			}
		}

		/// <summary>URL to PT Live Services JSON File</summary>
		[SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
		public static readonly string defaultPTLiveInternetURL = Paratext.Data.InternetAccess.ParatextLiveServer;
		/// <summary>
		/// Stays -1 until a ping succeeds with a parsed response; a ping answered with an empty
		/// "None" response also resets it to -1.
		/// </summary>
		public int Version { get; private set; } = -1;
		private static string DefaultServerDisplayName
		{
			get
			{
				if (!string.IsNullOrEmpty(Paratext.Properties.Settings.Default.OverridePTLiveInternetURL))
					return Paratext.Properties.Settings.Default.OverridePTLiveInternetURL;
				return NetLoc.Localizer.Str("InternetSyncServer_1", "Internet server");
			}
		}
		public string ServerAddress { get; }
		#endregion
		#region Constructor
		/// <summary>
		/// Set up the URL to use for connecting with the server,
		/// and store the projectId and username. Conditionally set up the ServerAddress and
		/// ServerDisplayName based on values, if any, provided for serverAddress. If serverAddress
		/// is empty or null, set ServerAddress to BasePTLiveInternetURL and ServerDisplayName to
		/// DefaultServerDisplayName.
		/// </summary>
		/// <param name="username"></param>
		/// <param name="serverAddress"></param>
		/// <param name="serverDisplayName"></param>
		/// <param name="baseUri">A URL, only specified for unit testing. Cannot be trusted with a staging
		/// URL obtained from the JSON file, because when we switch back to the production server that
		/// would get lost.</param>
		public InternetSyncServer(string baseUri, string projectId, string username, string serverAddress, string serverDisplayName)
		{
			// URL where cgi is to be found; allow for installations that might have modified this
			// to allow the server to be found elsewhere.

			// For the purposes of debugging, if the 'BasePTLiveInternetURL' starts with "192.168"
			// we connect with http:// on port 8000, so we can connect to live locally for development
			// purposes. Otherwise we use https://.
			var baseURL = BasePTLiveInternetURL;
            // An address starting with "192.168" gets plain http on port 8000; any other address
            // gets https with no port added.
            if (baseURL.StartsWith("192.168", StringComparison.Ordinal))
				baseURL = "http://" + baseURL + ":8000";
			else
				baseURL = "https://" + baseURL;
			// A non-null baseUri replaces the computed URL entirely, including the
			// "/ptlive/service/" suffix.
			client = new RobustRESTClient(baseUri ?? (baseURL + "/ptlive/service/"));

			this.projectId = projectId;
			this.username = username;
			// A display name passed alongside an empty address is ignored; both values come from
			// the defaults together.
			if (string.IsNullOrEmpty(serverAddress))
			{
				ServerAddress = BasePTLiveInternetURL;
				ServerDisplayName = DefaultServerDisplayName;
			}
			else
			{
				ServerAddress = serverAddress;
				ServerDisplayName = serverDisplayName;
			}
		}
		#endregion

		#region Public methods
		public void AssertSessionLock()
		{
			System.Diagnostics.Trace.Assert(HaveSessionLock, "This client does not have the server lock (but it should have!).");
		}

		public bool SessionActive { get; protected set; }

		/// <summary>
		/// The clone shares the base URI, project and server identity, but gets a new client with
		/// its own sequence number starting at 1 and no client id until it joins.
		/// </summary>
		public SyncServer CloneWithSpoofedUsername(string targetRevision)
		{
			return new InternetSyncServer(client.BaseUri, projectId,
				"Spoof " + username + " " + targetRevision,
				ServerAddress, ServerDisplayName);
		}

		public string ServerDisplayName { get; }

		/// <summary>
		/// Pings the server and records the server's version.
		/// </summary>
		/// <returns>True if the server answered. False if the server is not available.
		/// A ClientTooOldException is passed on to the caller.</returns>
		public bool Ping()
		{
			try
			{
				var data = GetOrPostWithRetries("ping", new string[] { "v", "1" });
				// The server may answer with an empty "None" response instead of a ping document,
				// so parsing is skipped in that case.
				if (data == "<Response Status=\"None\"></Response>")
				{
					Version = -1;
				}
				else
				{
					var serverResponse = Memento.FromXmlString<ServerPingResponse>(data);
					Version = serverResponse.Version;
				}
			}
			catch (ClientTooOldException)
			{
				throw;
			}
			catch (Exception)
			{
				// Could throw lots of things.
				return false;
			}
			return true;
		}

		[SuppressMessage("Gendarme.Rules.Maintainability",
			"AvoidExcessiveLocalsCheckRule", Justification = "BL-8972 don't refactor")]
		public ServerStatusResponse Status()
		{
			string data = GetOrPostWithRetries("status");
			// The server sends booleans as T and F, which XmlSerializer cannot read as bool, so
			// they are rewritten before parsing.
			data = data.Replace("<A>T</A>", "<A>true</A>");
			data = data.Replace("<A>F</A>", "<A>false</A>");
			return Memento.FromXmlString<ServerStatusResponse>(data);
		}

		/// <summary>
		/// This function tries to join a session. Most failures result in exceptions.
		/// </summary>
		/// <param name="hgRev"></param>
		public void JoinSession(string hgRev)
		{
			// Joining uses the single-thread request path, unlike every other call here. The
			// client id returned is needed by every later request in the session.
			var data = GetOrPostWithRetriesSingleThread("joinsession",
				"proj", projectId,
				"username", username,
				"hgrev", hgRev,
				"sn", sequenceNumber++.ToString(CultureInfo.InvariantCulture),
				"ptliveversion", ptLiveClientVersion,
				"computer", Platform.ComputerName,
				"ptversion", Application.ProductVersion);
			var res = Memento.FromXmlString<JoinSessionResponse>(data);
			clientId = res.ClientId;
			SessionActive = true;
		}

		/// <summary>
		/// The bundle must not be null, because Convert.ToBase64String throws on a null array.
		/// </summary>
		public void CloseSession(byte[] bundle, string updateHgRev)
		{
			var parameters = new List<string>
			{
				"cid", clientId,
				"sn", sequenceNumber++.ToString(CultureInfo.InvariantCulture),
				"closebundle", Convert.ToBase64String(bundle, Base64FormattingOptions.None),
				"closehgrev", updateHgRev
			};
			GetOrPostWithRetries("closesession", parameters.ToArray());
		}

		public void LeaveSession(bool userLeaving)
		{
			GetOrPostWithRetries("leavesession",
				"cid", clientId,
				"sn", sequenceNumber++.ToString(CultureInfo.InvariantCulture),
				"sd", userLeaving ? "T" : "F"
			);
			// The local lock and session flags are cleared only after the request returns, so a
			// failed request leaves them as they were.
			HaveSessionLock = false;
			SessionActive = false;
		}

		/// <summary>
		/// Does an exchange between the sender and server. Exchanges ChangeSets only.
		/// May take a while if there's a lot that the lagging one needs to hear from the
		/// (currently) leading one.
		/// </summary>
		/// <param name="request">The exchangeKVPs flag serves two purposes. It allows us to
		/// use the same class for either exchanging project data or exchanging KVPs, but it
		/// also provides a way to request an actual exchange of data without obtaining the
		/// lock.
		/// </param>
		public ServerSyncResponse Sync(ServerSyncRequest request)
		{
			var cgiCall = new List<string>
			{
				"cid", clientId,
				"sn", sequenceNumber++.ToString(CultureInfo.InvariantCulture),
				"bo", request.BaseOrdinal.ToString(CultureInfo.InvariantCulture),
				"kvs", request.LastKVPState.ToString(CultureInfo.InvariantCulture)
			};
			if (request.ObtainLock)
			{
				cgiCall.Add("lock");
				cgiCall.Add("true");
			}

			// Change sets are numbered from 1 in request order, as cs1, cs2, and so on, so the
			// server can rebuild their order.
			int cnt = 1;
			foreach (var changeSet in request.ChangeSets)
			{
				cgiCall.Add($"cs{cnt}");
				cgiCall.Add(Memento.ToXmlString(changeSet, false, true));
				cnt++;

				if (PTLiveControlCentre.ThoroughPTLiveDebugging.Enabled)
				{
					foreach (var onlyOne in changeSet.Files)
						PTLiveControlCentre.PTLivePrintDebugWithID(projectId, "Sending", onlyOne.ToString());
				}
			}

			foreach (var kvp in request.NewKVPs)
			{
				cgiCall.Add("kv_" + StringUtils.EscapeLongDataString(kvp.Key));
				// A null value is sent as an empty string, so the server cannot tell null from
				// empty.
				cgiCall.Add(kvp.Value ?? "");

				if (PTLiveControlCentre.ThoroughPTLiveDebugging.Enabled)
					PTLiveControlCentre.PTLivePrintDebugWithID(projectId, "Sending", "KVP[" + kvp.Key + "] = " + kvp.Value);
			}

			var data = GetOrPostWithRetries("sync", cgiCall.ToArray());
			ServerSyncResponse sRequest = Memento.FromXmlString<ServerSyncResponse>(data);
			if (PTLiveControlCentre.ThoroughPTLiveDebugging.Enabled)
			{
				if (sRequest.ChangeSets != null)
				{
					foreach (var changeSet in sRequest.ChangeSets)
					{
						if (changeSet?.Files != null)
						{
							foreach (var changeSetFile in changeSet.Files)
								PTLiveControlCentre.PTLivePrintDebugWithID(projectId, "Rcvd", changeSetFile.ToString());
						}
					}
				}
				if (sRequest.NewKVPs != null)
				{
					foreach (var kvp in sRequest.NewKVPs)
						PTLiveControlCentre.PTLivePrintDebugWithID(projectId, "Rcvd", "KVP[" + kvp.Key + "] = " + kvp.Value);
				}
			}
			// Lock ownership is taken from every sync response, so a sync that did not ask for the
			// lock can still report it lost.
			HaveSessionLock = sRequest.LockStatus == ServerLockStatus.Yours;
			return sRequest;
		}

		public void ReleaseLock()
		{
			GetOrPostWithRetries("releaselock",
				"cid", clientId,
				"sn", sequenceNumber++.ToString(CultureInfo.InvariantCulture)
			);
			HaveSessionLock = false;
		}

		public void AbortSession()
		{
			SessionActive = false;
		}

		public bool HaveSessionLock { get; private set; }
		public bool SupportsKvpOnlySync => true;
		#endregion

		#region Private Methods
		private string GetOrPostWithRetries(string cgiCall, params string[] queryVariables)
		{
			// 30 is passed to the REST client on every call; how it is used is up to
			// RobustRESTClient.
			return client.RobustGetOrPost(cgiCall, 30, queryVariables);
		}

		private string GetOrPostWithRetriesSingleThread(string cgiCall, params string[] queryVariables)
		{
			return client.RobustGetOrPostSingleThread(cgiCall, 30, queryVariables);
		}
		#endregion
	}

	#region Internet Data Exchange Memento serialization classes

	/// <summary>
	/// Used to represent the server's reply to Joining a session.
	/// </summary>
	[XmlRoot("Join")]
	public class JoinSessionResponse
	{
		[XmlAttribute]
		public string ClientId;
	}
	#endregion

}

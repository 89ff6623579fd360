using System;
using System.Diagnostics;
using System.Linq;
using System.Security;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using Paratext.Properties;
using PtxUtils;

namespace Paratext.PTLive
{
	/// <summary>
	/// One project's Paratext Live session: finds or starts the sync server the server choice names, joins the
	/// session at the project's tip revision and leaves it again.
	/// </summary>
	public class PTLiveSessionManager
	{
		/// <summary>In rising order: PTLiveControlCentre shows the highest status of its sessions.</summary>
		public enum StatusValues { Off, Connecting, Active }

		public event EventHandler StatusChanged;

		private readonly ServerChoice choice;
		private LocalSyncServer localServer;
		private SyncServer server;
		private StatusValues statusValue;

		public PTLiveSessionManager(ScrText scrText, ServerChoice choice)
		{
			ScrText = scrText;
			this.choice = choice ?? ServerChoiceFactory.CreateServerChoice(Settings.Default.DefaultPTLiveServer);
		}

		public ScrText ScrText { get; }

		public StatusValues StatusValue
		{
			get { return statusValue; }
			private set
			{
				if (value == statusValue)
					return;
				statusValue = value;
				StatusChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>This project's entry in the toolbar drop down (see PTLiveControlCentre.GetDropDownXML)</summary>
		public string StatusXML => "<Project><End Href=\"" + Uri.EscapeDataString(ScrText.Guid.ToString()) + "\" Status=\"" +
			StatusValue + "\" Server=\"" + SecurityElement.Escape(server?.ServerDisplayName ?? choice.ReadableName) + "\">" +
			SecurityElement.Escape(ScrText.Name) + "</End></Project>";

		/// <summary>True when this computer serves the session and other users are in it</summary>
		public bool AmActiveSessionHost => LocalSyncServer.AlreadyServing && server != null && server.SessionActive &&
			(server.Status()?.Clients ?? new ServerClientStatus[0]).Any(c => c.Active && c.User != ScrText.User.Name);

		/// <summary>Observers only read; their commits are not made under the session's user names.</summary>
		public bool AmObserver => ScrText.Permissions.GetRole(null) == UserRoles.Observer;

		/// <summary>The users active in the session, for commits made during it (null when none are known)</summary>
		public string UserList
		{
			get
			{
				var users = server?.Status()?.Clients?.Where(c => c.Active).Select(c => c.User).Distinct().ToList();
				return users == null || users.Count == 0 ? null : string.Join(", ", users);
			}
		}

		/// <summary>True when the user is an active client of the session (as the server's status lists its clients)</summary>
		public bool IsActive(string user) => StatusValue == StatusValues.Active &&
			(server?.Status()?.Clients?.Any(c => c.Active && c.User == user) ?? false);

		/// <summary>Starts (or finds) the server and joins the session.</summary>
		/// <returns>false when no session could be joined (the status is then Off)</returns>
		public bool BeginSession()
		{
			StatusValue = StatusValues.Connecting;
			try
			{
				localServer = new LocalSyncServer(null, new WCFServiceConfiguration { defaultMode = choice.IsDefault });
				if (choice.HasError || !choice.Initiate(localServer))
				{
					StatusValue = StatusValues.Off;
					return false;
				}
				// the tip first: a client made (its connection open) and never used holds up every later call to the server
				string tip = Hg.Default.GetTipId(ScrText.Directory);
				server = new LANSyncServer(localServer.LocalServerURL, ScrText.Guid + "+" + ScrText.Name, ScrText.User.Name,
					localServer.ServerAddress, localServer.ServerDisplayName);
				server.JoinSession(tip);
				StatusValue = StatusValues.Active;
				return true;
			}
			catch (Exception e)
			{
				ErrorUtils.LogException(e);
				Trace.TraceInformation("PTLive: session of {0} could not start: {1}", ScrText.Name, e.Message);
				localServer?.CloseServer();
				StatusValue = StatusValues.Off;
				return false;
			}
		}

		/// <summary>Leaves the session and lets the server go.</summary>
		public void EndSession()
		{
			try
			{
				if (server != null && server.SessionActive)
					server.LeaveSession(true);
			}
			catch (Exception e)
			{
				ErrorUtils.LogException(e);
			}
			localServer?.CloseServer();
			server = null;
			StatusValue = StatusValues.Off;
		}
	}
}

using System;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Net;
using NetLoc;

namespace Paratext.PTLive
{
	/// <summary>
	/// Base class for PTLive server choices
	/// </summary>
	public abstract class ServerChoice
	{
		/// <summary>
		/// Begin running the local sync server using this strategy.
		/// </summary>
		/// <param name="localSyncServer">local server to be initiated</param>
		/// <returns>true if the server began cleanly; false if there was a problem</returns>
		public abstract bool Initiate(LocalSyncServer localSyncServer);

		/// <summary>
		/// Gets a "value" to store in the settings file to restore this choice
		/// </summary>
		public abstract string SettingsId { get; }

		/// <summary>
		/// Gets a more human readable name for this choice
		/// </summary>
		public abstract string ReadableName { get; }

		/// <summary>
		/// Convenience method to check whether this server would be using the Internet (at all)
		/// </summary>
		public bool IsInternetAMQP
		{
			get { return (this is InternetServerChoice); }
		}

		/// <summary>
		/// Convenience method to check whether this server would be using the Internet (at all)
		/// </summary>
		public bool IsInternetWCF
		{
			get { return (this is InternetWCFServerChoice); }
		}

		/// <summary>
		/// Convenience method to check whether this is any of the Internet servers
		/// </summary>
		public bool UsesInternet
		{
			get { return (this is InternetServerChoice || this is InternetWCFServerChoice); }
		}

		/// <summary>
		/// Convenience method to check whether this is the default server choice
		/// </summary>
		public bool IsDefault
		{
			get { return (this is DefaultServerChoice); }
		}

		/// <summary>
		/// Convenience method to check whether this is this PC as the server
		/// </summary>
		public bool IsSelf
		{
			get { return (this is SelfServerChoice); }
		}

		/// <summary>
		/// Convenience method to check whether this is the solitary server
		/// </summary>
		public bool IsSolitary
		{
			get { return (this is SolitaryServerChoice); }
		}

		/// <summary>
		/// True only when a subclass overrides Error with a non-null message; the base Error always
		/// returns null.
		/// </summary>
		public bool HasError
		{
			get { return Error != null; }
		}

		/// <summary>
		/// Gets a message from a chosen server if it happens to have been discovered to have a problem,
		/// such as a name resolution failure, or an invalid address syntax.
		/// </summary>
		public virtual string Error
		{
			get { return null; }
		}

		public virtual string CompatibilityWarning => null;
	}

	/// <summary>
	/// Use the Internet AMQP server
	/// </summary>
	public class InternetServerChoice : ServerChoice
	{
		public override bool Initiate(LocalSyncServer localSyncServer)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// The leading space keeps this fixed id apart from host names and addresses, which
		/// SelfServerChoice and LocalServerChoice store in the same setting.
		/// </summary>
		public override string SettingsId
		{
			get { return " Internet"; }
		}

		public override string ReadableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Localizer.Str("ServerChoiceFactory_1", "Internet server (primary)"); }
		}

		public override string CompatibilityWarning
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Localizer.Str("ServerChoiceFactory_2", "Internet server (primary) is not compatible with Paratext 9.1 and earlier."); }
		}
	}

	/// <summary>
	/// Use the Internet WCF server
	/// </summary>
	public class InternetWCFServerChoice : ServerChoice
	{
		public override bool Initiate(LocalSyncServer localSyncServer)
		{
			throw new NotImplementedException();
		}

		public override string SettingsId
		{
			get { return " InternetWCF"; }
		}

		public override string ReadableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Localizer.Str("ServerChoiceFactory_3", "Internet server (secondary)"); }
		}

		public override string CompatibilityWarning
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Localizer.Str("ServerChoiceFactory_4", "Internet server (secondary) is not compatible with Paratext 9.2."); }
		}
	}

	/// <summary>
	/// Use the "default server" on the local network (which is whatever process won the race to create an instance of the
	/// Global Mutex defined in LocalSyncServer).
	/// </summary>
	class DefaultServerChoice : ServerChoice
	{
		public override bool Initiate(LocalSyncServer localSyncServer)
		{
			return localSyncServer.InitiateWithDefaultServer();
		}

		public override string SettingsId
		{
			get { return " Default"; }
		}

		public override string ReadableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Localizer.Str("ServerChoiceFactory_5", "Default Paratext Live server"); }
		}
	}

	/// <summary>
	/// Use the local machine as if it were a server
	/// </summary>
	class SelfServerChoice : ServerChoice
	{
		public override bool Initiate(LocalSyncServer localSyncServer)
		{
			// If we're already serving something up, provide the speicfics about what and to whom
			if (LocalSyncServer.AlreadyServing)
				return localSyncServer.InitiateWithSpecificServer(null);

			// If we're not acting as a server, then confirm that there isn't one available that we'd want
			// to talk to
			PTLiveServiceAdvertiser advertiser = new PTLiveServiceAdvertiser(null);
			// Asks the local advertiser whether another server process on this machine is
			// answering; an alternate reply means connecting to it over loopback instead of
			// serving.
			String reply = advertiser.Ask(PTLiveServiceAdvertiser.SearchAlternateServerString, "127.0.0.1", 1024);
			// A null reply, meaning no answer, and any other reply both fall through to serving
			// from this process.
			if (reply != null && reply.StartsWith(PTLiveServiceAdvertiser.AlternateServerString, StringComparison.Ordinal))
				return localSyncServer.InitiateWithSpecificServer("127.0.0.1");

			// If there's no alternate available, just go along with this
			return localSyncServer.InitiateWithSpecificServer(null);
		}

		public override string SettingsId
		{
			// Stored under the host name, so a setting saved on one machine will not read back as
			// this choice on another.
			get { return Dns.GetHostName(); } // Distinct machines have distinct names
		}

		public override string ReadableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Localizer.Str("ServerChoiceFactory_6", "Paratext Live server on this computer"); }
		}
	}

	/// <summary>
	/// Use the local machine as a "Solitary Server", which merely references the local file system
	/// </summary>
	class SolitaryServerChoice : ServerChoice
	{
		public override bool Initiate(LocalSyncServer localSyncServer)
		{
			throw new NotImplementedException();
		}

		public override string SettingsId
		{
			get { return " Solitary"; }
		}

		public override string ReadableName
		{
			get { return "The Solitary PTLive server"; }
		}
	}

	/// <summary>
	/// Use an IPv4 address
	/// </summary>
	class LocalServerChoice : ServerChoice
	{
		private readonly string errorMessage;
		private readonly string address;
		private readonly string id;

		/// <summary>
		/// The argument is a name or address typed by the user; the error from resolving it is kept
		/// and reported through Error rather than thrown.
		/// </summary>
		internal LocalServerChoice(string id) //NOT Settings identifier
		{
			this.id = id;
			address = SelectServerForm.ConvertNameToAddress(id, out errorMessage);
		}

		/// <summary>
		/// Used when name and address are already known, so no resolution is attempted and Error
		/// stays null.
		/// </summary>
		internal LocalServerChoice(string name, string address)
		{
			this.id = name;
			this.address = address;
		}

		public override string Error
		{
			get { return errorMessage; }
		}

		public override bool Initiate(LocalSyncServer localSyncServer)
		{
			return localSyncServer.InitiateWithSpecificServer(address);
		}

		public override string SettingsId
		{
			get { return id; }
		}

		public override string ReadableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				string name = id;
				// Loopback is shown under this computer's host name so the label names the machine
				// rather than 127.0.0.1.
				if (id == "127.0.0.1") name = Dns.GetHostName();

				// When the id already is the address, the address is shown once instead of twice.
				if (name != address)
				{
					return string.Format(Localizer.Str("ServerChoiceFactory_7", "Paratext Live server on {0} (IPv4 address = {1})"),
						name, address);
				}

				return string.Format(Localizer.Str("ServerChoiceFactory_8", "Paratext Live server on {0}"), address);
			}
		}
	}
}

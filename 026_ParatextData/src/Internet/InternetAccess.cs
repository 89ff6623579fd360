using System;
using System.IO;
using System.Xml.Linq;

namespace Paratext.Data
{
	/// <summary>
	/// The user's internet settings (InternetSettings.xml in the program's data folder): how the
	/// internet may be used, the proxy, which servers are used and where they are, and the DBL login.
	/// Every server address is made from the ServerBase setting, so the servers can be moved with
	/// one line of the settings file.
	/// </summary>
	public static class InternetAccess
	{
		/// <summary>Server base used when the settings file names none: the local servers</summary>
		public const string DefaultServerBase = "http://127.0.0.1:8086/";

		private const string settingsFileName = "InternetSettings.xml";
		private static readonly object lockObj = new object();
		private static XElement settings;

		/// <summary>The choice as the user made it (Unknown until one was made)</summary>
		public static InternetUse RawStatus
		{
			get { return GetEnum("InternetUse", InternetUse.Unknown); }
			set { Set("InternetUse", value.ToString()); }
		}

		/// <summary>How the internet may be used now: no choice yet means no internet use</summary>
		public static InternetUse Status
		{
			get
			{
				InternetUse status = RawStatus;
				return status == InternetUse.Unknown ? InternetUse.Never : status;
			}
		}

		public static ServerType SelectedServers
		{
			get { return GetEnum("SelectedServers", ServerType.Production); }
			set { Set("SelectedServers", value.ToString()); }
		}

		public static string ProxyHost => Get("ProxyHost") ?? "";
		public static int ProxyPort => int.TryParse(Get("ProxyPort"), out int port) ? port : 0;
		public static string ProxyUsername => Get("ProxyUsername") ?? "";
		public static string ProxyPassword => Get("ProxyPassword") ?? "";
		public static string ProxyMode => Get("ProxyMode");

		/// <summary>
		/// Sets the proxy through which the internet is used. A null host takes the proxy away and
		/// turns all internet use off.
		/// </summary>
		public static void SetProxy(string host, int port, string username, string password, string mode)
		{
			Set("ProxyHost", host);
			Set("ProxyPort", host == null ? null : port.ToString());
			Set("ProxyUsername", username);
			Set("ProxyPassword", password);
			Set("ProxyMode", mode);
			RawStatus = host == null ? InternetUse.Never : InternetUse.Manual;
		}

		/// <summary>Address all servers are found under (ends in "/")</summary>
		private static string ServerBase
		{
			get
			{
				string serverBase = Get("ServerBase") ?? DefaultServerBase;
				return serverBase.EndsWith("/") ? serverBase : serverBase + "/";
			}
		}

		/// <summary>Registry (registration and project licences) server, without final "/"</summary>
		public static string RegistryServer => ServerBase + "registry";

		/// <summary>Program update information server, ending in "/"</summary>
		public static string UpdateServer => ServerBase + "updates/";

		/// <summary>DBL server, ending in "/"</summary>
		public static string ParatextDBLServer => OverrideDBLServer ?? ServerBase + "dbl/";

		/// <summary>DBL API server, ending in "/"</summary>
		public static string DBLApiServer => OverrideDBLApiServer ?? ServerBase + "dblapi/";

		/// <summary>Global Bible catalogue server, ending in "/"</summary>
		public static string GBCServer => ServerBase + "gbc/";

		/// <summary>Media server (enhanced resources, their manifests and media, survey prompts), ending in "/"</summary>
		public static string MediaServer => ServerBase + "media/";

		/// <summary>Feedback (problem report) server, ending in "/"</summary>
		public static string FeedbackServer => ServerBase + "feedback/";

		/// <summary>Live sharing server, without final "/"</summary>
		public static string ParatextLiveServer => ServerBase + "live";

		/// <summary>Host (and path) of the newer DBL, without scheme</summary>
		public static string DBLNextBaseURL => new Uri(ServerBase).Authority + "/dblnext";

		/// <summary>
		/// Address of a service of the newer DBL ("auth", "upload"), without final "/". The DBL has each service on a
		/// host of its own (the service's name before DBLNextBaseURL); here they are folders of the DBL's address.
		/// </summary>
		public static string DBLNextServiceUrl(string service) => new Uri(ServerBase).Scheme + "://" + DBLNextBaseURL + "/" + service;

		public static string DBLEmail
		{
			get { return Get("DBLEmail") ?? ""; }
			set { Set("DBLEmail", value); }
		}

		public static string DBLPassword
		{
			get { return Get("DBLPassword") ?? ""; }
			set { Set("DBLPassword", value); }
		}

		/// <summary>DBL server used in place of the usual one (null or empty for none)</summary>
		public static string OverrideDBLServer
		{
			get { return NullIfEmpty(Get("OverrideDBLServer")); }
			set { Set("OverrideDBLServer", NullIfEmpty(value)); }
		}

		/// <summary>DBL API server used in place of the usual one (null or empty for none)</summary>
		public static string OverrideDBLApiServer
		{
			get { return NullIfEmpty(Get("OverrideDBLApiServer")); }
			set { Set("OverrideDBLApiServer", NullIfEmpty(value)); }
		}

		public static bool HasDBLServerOverride => OverrideDBLServer != null;
		public static bool HasDBLApiServerOverride => OverrideDBLApiServer != null;
		public static bool HasDBLOrGbcServerOverrides => HasDBLServerOverride || HasDBLApiServerOverride;

		/// <summary>
		/// The GBC server can't be overridden, so an overridden DBL server may hold entries the GBC
		/// server does not know.
		/// </summary>
		public static bool HasPotentiallyIncompatibleOverrideBetweenDBLAndGbcServers => HasDBLOrGbcServerOverrides;

		/// <summary>Added to the main window title when other than the production servers are used</summary>
		public static string WindowTitleServerStatusSuffix
		{
			get
			{
				string suffix = SelectedServers == ServerType.Production ? "" : " [" + SelectedServers + " servers]";
				if (HasDBLOrGbcServerOverrides)
					suffix += " [DBL override]";
				return suffix;
			}
		}

		/// <summary>
		/// Throws if the internet may not be used; called before anything that goes to a server.
		/// </summary>
		public static void VerifySafety()
		{
			if (Status == InternetUse.Never)
				throw new InvalidOperationException("Internet use is turned off in the Paratext settings.");
		}

		/// <summary>
		/// True if following a link can't reach the internet against the user's choice: links to
		/// local files and the like always, internet links only with unrestricted internet use.
		/// </summary>
		public static bool IsLinkSafe(string link)
		{
			if (!Uri.TryCreate(link, UriKind.Absolute, out Uri uri))
				return true;
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeFtp)
				return true;
			InternetUse status = Status;
			return status == InternetUse.Unrestricted || status == InternetUse.Manual;
		}

		#region Settings file
		private static string SettingsPath => Path.Combine(ParatextInfo.AppDataFolder, settingsFileName);

		private static XElement Settings
		{
			get
			{
				if (settings == null)
				{
					XElement loaded = null;
					try
					{
						if (File.Exists(SettingsPath))
							loaded = XElement.Load(SettingsPath);
					}
					catch (Exception e)
					{
						System.Diagnostics.Trace.TraceWarning("Internet settings could not be read: " + e.Message);
					}
					settings = loaded ?? new XElement("InternetSettings");
				}
				return settings;
			}
		}

		private static string Get(string name)
		{
			lock (lockObj)
				return Settings.Element(name)?.Value;
		}

		private static T GetEnum<T>(string name, T defaultValue) where T : struct
		{
			return Enum.TryParse(Get(name), out T value) ? value : defaultValue;
		}

		private static void Set(string name, string value)
		{
			lock (lockObj)
			{
				Settings.SetElementValue(name, value);
				Settings.Save(SettingsPath);
			}
		}

		private static string NullIfEmpty(string value)
		{
			return string.IsNullOrEmpty(value) ? null : value;
		}
		#endregion
	}
}

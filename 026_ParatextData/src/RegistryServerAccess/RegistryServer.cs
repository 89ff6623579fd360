using System;
using System.Collections.Generic;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using Paratext.Data.Users;

namespace Paratext.Data.RegistryServerAccess
{
	/// <summary>
	/// Client of the registry server, which checks registrations and keeps the projects' licences,
	/// users and metadata. A registration counts as valid only when the server says so.
	/// </summary>
	public partial class RegistryServer
	{
		private readonly RegistrationInfo user;
		private RESTClient client;

		private RegistryServer(RegistrationInfo user)
		{
			this.user = user;
			ResetServer(null);
		}

		/// <summary>The client set up by Initialize (null before)</summary>
		public static RegistryServer Default { get; private set; }

		/// <summary>
		/// Sets up the client for the given user. versionInfo (e.g. "9.5.0.1") is the version the
		/// program names itself by to the servers; null keeps the default.
		/// </summary>
		public static void Initialize(string versionInfo, RegistrationInfo user)
		{
			if (versionInfo != null)
				ApplicationProduct.DefaultVersion = ApplicationProduct.DefaultVersion.Split('/')[0] + "/" + versionInfo;
			Default = new RegistryServer(user);
			RegistrationInfo.ClearCachedValidState();
		}

		/// <summary>True if the registry server answers at all</summary>
		public static bool IsAvailable
		{
			get
			{
				if (Default == null || InternetAccess.Status == InternetUse.Never)
					return false;
				try
				{
					Default.client.Get("status");
					return true;
				}
				catch (HttpException)
				{
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		/// <summary>Talks to the given server from now on (null for the one in the internet settings)</summary>
		public void ResetServer(string server)
		{
			client = new RESTClient((server ?? InternetAccess.RegistryServer).TrimEnd('/') + "/api8/",
				ApplicationProduct.DefaultVersion);
			client.RetryOnFaillure = false;
		}

		/// <summary>
		/// Asks the server whether the user's registration is valid. Anything but the server's
		/// confirmation (a refusal, no answer, no registration) counts as invalid.
		/// </summary>
		public bool ValidateRegistration()
		{
			return ValidateRegistration(user);
		}

		internal bool ValidateRegistration(RegistrationInfo registration)
		{
			if (registration == null || !registration.HasRegistrationData)
				return false;
			try
			{
				string answer = client.Post(new RESTClient.CgiCallOptions { UnsafeTraceField = "code" }, "registration/validate",
					"name", registration.Name, "code", registration.Code);
				return (string)JObject.Parse(answer)["valid"] == "true";
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Registration not confirmed by the registry server: " + e.Message);
				return false;
			}
		}

		/// <summary>Names of the registered users whose name matches the given one, best match first</summary>
		/// <exception cref="NonexistentUserException">no registered user matches</exception>
		public IEnumerable<string> GetUsersMatching(string userName)
		{
			string answer = client.Get("users", "name", userName);
			var names = new List<string>();
			foreach (JToken name in JArray.Parse(answer))
				names.Add((string)name);
			if (names.Count == 0)
				throw new NonexistentUserException(userName);
			return names;
		}
	}
}

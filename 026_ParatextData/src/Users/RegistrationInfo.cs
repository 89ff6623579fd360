using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using Paratext.Data.RegistryServerAccess;

namespace Paratext.Data.Users
{
	/// <summary>
	/// The registration of the user of this computer (RegistrationInfo.xml in the program's data
	/// folder): name, registration code, email address. It is valid only when the registry server
	/// confirms it; the answer is kept until ClearCachedValidState.
	/// </summary>
	public class RegistrationInfo : ParatextUser
	{
		private const string fileName = "RegistrationInfo.xml";
		private static readonly object lockObj = new object();
		private static RegistrationInfo defaultUser;
		private static bool? cachedValidState;

		private RegistrationInfo(string name, string code, string emailAddress, string guestProjectName, bool analyticsAccess)
			: base(name, emailAddress)
		{
			Code = code ?? "";
			GuestProjectName = guestProjectName ?? "";
			HasAnalyticsAccess = analyticsAccess;
		}

		/// <summary>The registered user of this computer (empty when not registered)</summary>
		public static RegistrationInfo DefaultUser
		{
			get
			{
				lock (lockObj)
					return defaultUser ?? (defaultUser = Load());
			}
		}

		/// <summary>Registration code</summary>
		public string Code { get; }

		internal bool HasRegistrationData => Name.Length > 0 && Code.Length > 0;

		/// <summary>
		/// True only if there is a registration and the registry server confirmed it.
		/// </summary>
		public bool IsValid
		{
			get
			{
				if (!HasRegistrationData)
					return false;
				if (this != defaultUser)
					return RegistryServer.Default?.ValidateRegistration(this) ?? false;
				lock (lockObj)
				{
					if (cachedValidState == null)
						cachedValidState = RegistryServer.Default?.ValidateRegistration(this) ?? false;
					return cachedValidState.Value;
				}
			}
		}

		/// <summary>Makes the next IsValid ask the registry server again (e.g. after the servers changed)</summary>
		public static void ClearCachedValidState()
		{
			lock (lockObj)
				cachedValidState = null;
		}

		/// <summary>Removes the registration of this computer</summary>
		public static void DeleteRegistration()
		{
			lock (lockObj)
			{
				if (File.Exists(FilePath))
					File.Delete(FilePath);
				defaultUser = null;
				cachedValidState = null;
			}
		}

		/// <summary>
		/// Runs action with the default user's name replaced by userName (e.g. to commit changes in
		/// another user's name); a null userName runs it as the default user.
		/// </summary>
		public static void PerformAsUser(string userName, Action action)
		{
			if (userName == null)
			{
				action();
				return;
			}
			RegistrationInfo user = DefaultUser;
			string realName = user.Name;
			user.Name = userName;
			try
			{
				action();
			}
			finally
			{
				user.Name = realName;
			}
		}

		private static string FilePath => Path.Combine(ParatextInfo.AppDataFolder, fileName);

		private static RegistrationInfo Load()
		{
			try
			{
				if (File.Exists(FilePath))
				{
					XElement xml = XElement.Load(FilePath);
					return new RegistrationInfo((string)xml.Element("Name"), (string)xml.Element("Code"),
						(string)xml.Element("Email"), (string)xml.Element("GuestProject"), (bool?)xml.Element("AnalyticsAccess") ?? false);
				}
			}
			catch (Exception e)
			{
				Trace.TraceWarning("Registration could not be read: " + e.Message);
			}
			return new RegistrationInfo("", "", "", "", false);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;
using Paratext.Data.Languages;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.Users;

namespace Paratext.Data.Archiving
{
	/// <summary>
	/// A resource the DBL offers the registered user. The DBL server lists them ("resources": a JSON object
	/// whose "resources" array gives name, fullname, version, size and languageId of each) and gives each as a
	/// zipped resource file ("resource/" + name + ".p8z"), which is installed like any zipped resource.
	/// </summary>
	public class InstallableDBLResource : InstallableResource
	{
		private readonly IRESTClientFactory clientFactory;

		private InstallableDBLResource(JObject entry, IRESTClientFactory clientFactory, IProjectDeleter projectDeleter,
			IMigrationOperations migrationOperations, IZippedResourcePasswordProvider passwordProvider)
			: base(projectDeleter, migrationOperations, passwordProvider)
		{
			this.clientFactory = clientFactory;
			Name = (string)entry["name"];
			FullName = (string)entry["fullname"] ?? Name;
			DisplayName = Name;
			if (Version.TryParse((string)entry["version"], out Version version))
				ResourceVersion = version;
			Size = (long?)entry["size"] ?? 0;
			string languageId = (string)entry["languageId"];
			if (!string.IsNullOrEmpty(languageId))
				LanguageID = LanguageId.FromEthnologueCode(languageId);
		}

		/// <summary>The resources the DBL offers the user (who is named to the server with the registration).</summary>
		/// <param name="silent">true: a failure (no internet use, server unreachable or refusing) gives null and is
		/// only traced; false: it throws</param>
		public static List<InstallableDBLResource> GetInstallableDBLResources(RegistrationInfo user, IRESTClientFactory clientFactory,
			IProjectDeleter projectDeleter, IMigrationOperations migrationOperations, IZippedResourcePasswordProvider passwordProvider,
			bool silent)
		{
			try
			{
				InternetAccess.VerifySafety();
				string json = clientFactory.CreateRESTClient().Get(new RESTClient.CgiCallOptions { UnsafeTraceField = "code" },
					"resources", "user", user.Name, "code", user.Code ?? "");
				var resources = new List<InstallableDBLResource>();
				foreach (JObject entry in (JArray)JObject.Parse(json)["resources"] ?? new JArray())
					resources.Add(new InstallableDBLResource(entry, clientFactory, projectDeleter, migrationOperations, passwordProvider));
				return resources;
			}
			catch (Exception e) when (silent)
			{
				Trace.TraceWarning("DBL resources could not be listed: " + e.Message);
				return null;
			}
		}

		/// <summary>Downloads the resource file into a temporary folder and installs it from there.</summary>
		public override bool Install()
		{
			sourceDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(sourceDirectory);
			try
			{
				if (!clientFactory.CreateRESTClient().GetFile("resource/" + Name + ".p8z", Path.Combine(sourceDirectory, Name + ".p8z")))
					return false;
				return InternalInstall(".p8z");
			}
			finally
			{
				Directory.Delete(sourceDirectory, true);
			}
		}
	}
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Archiving;
using PtxUtils;
using PtxUtils.Progress;
using SIL.IO;

namespace Paratext.Marble
{
	public class InstallableLocalMarbleResource : InstallableResource
	{
		public InstallableLocalMarbleResource(string fullPath) :
			base(fullPath, null, null, new Paratext.Base.ProjectFileAccess.ParatextZippedResourcePasswordProvider())
		{
			// FileInfo.Length throws if the file at fullPath does not exist.
			Size = new System.IO.FileInfo(fullPath).Length;
		}

		protected InstallableLocalMarbleResource(Data.ProjectFileAccess.IZippedResourcePasswordProvider passwordProvider) : base(null, null, passwordProvider) {}

		public override ScrText ExistingScrText
		{
			get
			{
				if (MarbleResource)
					return MarbleResearchData ? MarbleDataAccess.Default.GetResearchProject(Name) : MarbleDataAccess.Default.GetBible(Name);
				return base.ExistingScrText;
			}
		}

		public override ScrText ExistingDictionary
		{
			get
			{
				// Entries not flagged as dictionaries never report an existing dictionary.
				return InstallAsDictionary ? SourceLanguageTools.modSLT.FindDictionary(Name) : null;
			}
		}

		public override bool Install()
		{
			return MarbleDataAccess.Default.UpdateResource(sourceDirectory, Name, this.MarbleResearchData);
		}
	}

	public class InstallableRemoteResource : InstallableLocalMarbleResource
	{
		public InstallableRemoteResource(ManifestEntry entry, ResourceType resourceType) :
			base(new Paratext.Base.ProjectFileAccess.ParatextZippedResourcePasswordProvider())
		{
			Name = entry.Name;
			FullName = entry.FullName;
			// new Version throws if the manifest entry's version string is not in a valid version
			// format.
			ResourceVersion = new Version(entry.Version);
			Size = entry.Size;
			// Only MarbleMd entries go through the MarbleDataAccess install path; all other types
			// use InternalInstall.
			MarbleResource = resourceType == ResourceType.MarbleMd;
			Type = resourceType;
			IsRequired = entry.Required;
			InstallAsDictionary = entry.InstallAsDictionary;
			MarbleResearchData = entry.ResearchData;
			LanguageID = Data.Languages.LanguageId.FromEthnologueCode(entry.LanguageId);
		}

		public override bool Install()
		{
			var client = ResourceManifest.GetMediaClient();
			string sourceFile, ext = String.Empty;
			if (MarbleResource)
				sourceFile = MarbleDataAccess.GetResourceFileName(Name, true);
			else
			{
				// Translation notes are stored on the server as ".xml1z" and everything else that
				// is not an enhanced resource as ".p8z"; the extension is also passed to
				// InternalInstall.
				ext = Type == ResourceType.TranslationNoteXml ? ".xml1z" : ".p8z";
				sourceFile = Name + ext;
			}
			var tempFolder = Data.Repository.Hg.TemporaryFolder;
			sourceDirectory = tempFolder;
			var tmpFilePath = System.IO.Path.Combine(sourceDirectory, sourceFile);
			// This needs to end up being sourceFile.  However, creating a temp file simplifies cleanup
			// in all cases.
			var downloadfilePath = sourceFile;
			// Source-language files live under a server subfolder split by dictionary or resource;
			// other types are fetched by bare file name from the server root.
			if (Type == ResourceType.SourceLanguageResource)
			{
				var resourceDir = InstallAsDictionary ? "_Dictionaries" : "_Resources";
				downloadfilePath = SourceLanguageManifest.serverFolderName + "/" + resourceDir + "/" + sourceFile;
			}

			// The download is written to a ".tmp" name first and only moved over the final name
			// once GetFile succeeds, so a failed or partial download never leaves a file under the
			// name the installer reads.
			if (!client.GetFile(downloadfilePath, tmpFilePath + ".tmp"))
				return false;
			// File.Move throws if the destination already exists, so any copy left from an earlier
			// run is removed first.
			RobustFile.Delete(tmpFilePath);
			System.IO.File.Move(tmpFilePath + ".tmp", tmpFilePath);

			// Both install paths read from sourceDirectory, which was pointed at the temporary
			// folder above; the downloaded file is deleted afterwards whether or not installation
			// succeeded.
			var fResult = MarbleResource ? base.Install() : InternalInstall(ext);
			RobustFile.Delete(tmpFilePath);
			return fResult;
		}
	}

	public class MarbleManifest : ResourceManifest
	{
		static MarbleManifest manifest;

		public const string marbleManifestFileName = "MarbleManifest_v3.xml";

		/// <summary>
		/// get the archive manifest from the server
		/// </summary>
		public static MarbleManifest GetMarbleManifest()
		{
			// we cached resources so we don't keep downloading the manifest all the time
			if (manifest != null)
				return manifest;

			var raw = GetMediaServerFile(marbleManifestFileName, Localizer.Str("InstallableRemoteResource_1", "Fetching Enhanced Resources list from server"));
			// When the fetch fails the static field is left as it was, so a later call will try
			// the server again.
			if (raw != null)
				manifest = Memento.GetXml<MarbleManifest>(raw);
			return manifest;
		}

		/// <summary>
		/// Return the cached archive manifest, if there is one.
		/// This will get the cached one if it is there and relatively recent,
		/// otherwise it will download a new one.
		/// </summary>
		/// <returns></returns>
		public static MarbleManifest GetCachedMarbleManifest()
		{
			// Unlike the XML and source-language variants, this returns the in-memory manifest
			// before looking at the disk cache at all.
			if (manifest != null)
				return manifest;
			return GetCachedManifest(marbleManifestFileName, GetMarbleManifest);
		}
	}

	public class XmlManifest : ResourceManifest
	{
		static XmlManifest manifest;

		public const string xmlManifestFileName = "XmlManifest_9-2.xml";

		/// <summary>
		/// Get a list of all of the XML resources available.
		/// </summary>
		public static XmlManifest GetXmlManifest()
		{
			// we cached resources so we don't keep downloading the manifest all the time
			if (manifest != null)
				return manifest;

			var raw = GetMediaServerFile(xmlManifestFileName, Localizer.Str("InstallableRemoteResource_2", "Fetching XML Resources list from server"));
			if (raw != null)
				manifest = Memento.GetXml<XmlManifest>(raw);
			return manifest;
		}

		/// <summary>
		/// Return the cached XML resource manifest, if there is one.
		/// This will get the cached one if it is there and relatively recent,
		/// otherwise it will download a new one.
		/// </summary>
		/// <returns></returns>
		public static XmlManifest GetCachedXmlManifest()
		{
			return GetCachedManifest(xmlManifestFileName, GetXmlManifest);
		}
	}

	public class SourceLanguageManifest : ResourceManifest
	{
		static SourceLanguageManifest manifest;

		public const string sourceLanguageManifestFileName = "SourceLanguageManifest_v1.xml";
		public const string serverFolderName = "SourceLanguageResources";

		/// <summary>
		/// get the archive manifest from the server
		/// </summary>
		public static SourceLanguageManifest GetSourceLanguageManifest()
		{
			// we cached resources so we don't keep downloading the manifest all the time
			if (manifest != null)
				return manifest;

			var raw = GetMediaServerFile(sourceLanguageManifestFileName, Localizer.Str("InstallableRemoteResource_3", "Fetching Source Language Resources list from server"));
			if (raw != null)
				manifest = Memento.GetXml<SourceLanguageManifest>(raw);
			return manifest;
		}

		/// <summary>
		/// Return the cached archive manifest, if there is one.
		/// This will get the cached one if it is there and relatively recent,
		/// otherwise it will download a new one.
		/// </summary>
		/// <returns></returns>
		public static SourceLanguageManifest GetCachedSourceLanguageManifest()
		{
			return GetCachedManifest(sourceLanguageManifestFileName, GetSourceLanguageManifest);
		}
	}

	public class ResourceManifest
	{
		private static string resourceDataServer => InternetAccess.MediaServer;

		/// <summary>
		/// The field has to stay public so the XML serializer used by Memento can read and write
		/// it.
		/// </summary>
		public List<ManifestEntry> ManifestEntries; //list of media items available to the client *must be PUBLIC*

		public ResourceManifest()
		{
			ManifestEntries = new List<ManifestEntry>();
		}

		/// <summary>
		/// 86400 seconds, i.e. one day.
		/// </summary>
		protected static int cacheTimeLimit = 24 * 60 * 60; // timeout on the cache in seconds

		/// <summary>
		/// Internal method used to get a file by name from the server.
		/// This also uses internal constants, which is why it can't be put in PtxUtils.
		/// </summary>
		public static byte[] GetMediaServerFile(string fileName, string processMessage)
		{
			try
			{
				var client = GetMediaClient();
				byte[] ba = null;
				ProgressUtils.ExecuteOnSameThread(processMessage, CancelModes.CanCancel, () => ba = client.GetStreaming(fileName));
				// An empty response is treated the same as no response, so callers only ever see
				// null or a non-empty array.
				return (ba == null || ba.Length == 0) ? null : ba;
			}
			catch (Exception ex)
			{
				ErrorUtils.LogException(ex, "Attempt to get " + fileName + " from media server failed");
				return null; // Look, failing downloads of the manifest is not actually a big deal it is just a resource list
			}
		}

		// administration of the manifest - used by the remote end

		public void AddResource(string resourcePath,
			string shortName,
			string longName,
			string resourceVersion,
			string resourceLanguageId,
			long resourceSize,
			bool isResearchData = false,
			bool isRequired = false)
		{
			var e = new ManifestEntry
				{
					Name = shortName,
					FullName = longName,
					Version = resourceVersion,
					ResearchData = isResearchData,
					Required = isRequired,
					InstallAsDictionary = resourcePath.Contains("_Dictionaries"),
					Size = resourceSize,
					LanguageId = resourceLanguageId
				};
			ManifestEntries.Add(e);
		}

		public void AddResource(ResourceScrText resource)
		{
			// The required flag is not passed here, so it falls back to its default of false.
			AddResource(resource.Directory, resource.Name, resource.Settings.FullName, resource.Settings.Version.ToString(),
				resource.Settings.LanguageID.Id,
				GetResourceSize(resource), resource.Settings.MarbleResearchData);
		}

		internal static RESTClient GetMediaClient()
		{
			var client = new RESTClient(resourceDataServer, Data.RegistryServerAccess.ApplicationProduct.DefaultVersion)
			{
				RetryOnFaillure = false,
			};
			client.SetAuthentication("<MEDIA_USER>", "<MEDIA_PASSWORD>");
			return client;
		}

		private long GetResourceSize(string resourceFolder, String resourceShortName)
		{
			var file = System.IO.Path.Combine(resourceFolder, resourceShortName);
			var finfo = new System.IO.FileInfo(file);
			return finfo.Length;
		}

		private long GetResourceSize(ResourceScrText resource)
		{
			// The size is read from the resource file inside the resource's directory, so it
			// throws if that file is missing.
			return GetResourceSize(resource.Directory, MarbleDataAccess.GetResourceFileName(resource.Name, false));
		}

		/// <summary>
		/// Return a file from the cache, unless it isn't there or is too old.
		/// </summary>
		/// <param name="manifestName"></param>
		/// <param name="downloadManifest"></param>
		/// <returns></returns>
		protected static T GetCachedManifest<T>(string manifestName, Func<T> downloadManifest) where T : class, new()
		{
			// The cache file sits in the shared temporary folder under the manifest's own file
			// name, so each manifest type keeps a separate cache.
			var cachePath = System.IO.Path.Combine(Data.Repository.Hg.TemporaryFolder, manifestName);
			// A cache file that exists and is fresh but fails to parse falls through to a fresh
			// download instead of returning null.
			if (IsCacheValid(cachePath))
			{
				var manifest = Memento.GetXml<T>(cachePath);
				if (manifest != null)
					return manifest;
			}

			// A failed download returns null and that result is still passed to SetXml; callers
			// must expect null when the server cannot be reached.
			var result = downloadManifest();
			Memento.SetXml(result, cachePath);
			return result;
		}

		/// <summary>
		/// Check if the file exists, and the time limit has not expired.
		/// </summary>
		public static bool IsCacheValid(string cachePath)
		{
			if (!System.IO.File.Exists(cachePath))
				return false;
			// Age is measured from the file's last write time against cacheTimeLimit, e.g. a file
			// written 23 hours ago (82800 s) is still valid, but one written 25 hours ago (90000
			// s) is not.
			return (DateTime.Now - System.IO.File.GetLastWriteTime(cachePath)).TotalSeconds < cacheTimeLimit;
		}
	}

	public class ManifestEntry
	{
		public string Name;
		public string FullName;
		public bool ResearchData;
		[DefaultValue(false)]
		public bool Required;
		[DefaultValue(false)]
		public bool InstallAsDictionary;
		public string Version;
		public long Size;
		public string LanguageId;
	}
}

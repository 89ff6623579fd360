using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Paratext.Data.Languages;
using Paratext.Data.ProjectFileAccess;

namespace Paratext.Data.Archiving
{
	/// <summary>Kinds of resources that can be installed. The second names are those the installers of each kind use.</summary>
	public enum ResourceType
	{
		OTHER_RES,
		RESERVE_RES,
		SOURCE_LANGUAGE,
		MarbleMd = OTHER_RES,
		TranslationNoteXml = RESERVE_RES,
		SourceLanguageResource = SOURCE_LANGUAGE
	}

	/// <summary>Migrates projects for the installers (the program's own migration).</summary>
	public interface IMigrationOperations
	{
		UnsupportedReason MigrateProjectIfNeeded(ScrText scrText);
		LanguageId DetermineBestLangIdToUseForResource(string languageIdLDML, string languageIdDBL);
	}

	/// <summary>Deletes projects for the installers (the program's own delete).</summary>
	public interface IProjectDeleter
	{
		void DeleteProject(ScrText scrText);
	}

	/// <summary>
	/// A resource that can be installed: a zipped resource file (Name + extension, e.g. ".p8z") in sourceDirectory,
	/// unpacked into its own folder of the resources folder.
	/// </summary>
	public class InstallableResource
	{
		protected string sourceDirectory;
		protected readonly IProjectDeleter projectDeleter;
		protected readonly IMigrationOperations migrationOperations;
		protected readonly IZippedResourcePasswordProvider passwordProvider;

		/// <param name="fullPath">the zipped resource file</param>
		public InstallableResource(string fullPath, IProjectDeleter projectDeleter, IMigrationOperations migrationOperations,
			IZippedResourcePasswordProvider passwordProvider) : this(projectDeleter, migrationOperations, passwordProvider)
		{
			sourceDirectory = Path.GetDirectoryName(fullPath);
			Name = Path.GetFileNameWithoutExtension(fullPath);
			DisplayName = Name;
			extension = Path.GetExtension(fullPath);
		}

		protected InstallableResource(IProjectDeleter projectDeleter, IMigrationOperations migrationOperations,
			IZippedResourcePasswordProvider passwordProvider)
		{
			this.projectDeleter = projectDeleter;
			this.migrationOperations = migrationOperations;
			this.passwordProvider = passwordProvider;
		}

		private readonly string extension = ".p8z";

		public string Name { get; set; }
		public string FullName { get; set; }
		public string DisplayName { get; set; }
		public Version ResourceVersion { get; set; }
		public long Size { get; set; }
		public ResourceType Type { get; set; }
		public bool IsRequired { get; set; }
		public bool InstallAsDictionary { get; set; }
		public bool MarbleResource { get; set; }
		public bool MarbleResearchData { get; set; }
		public LanguageId LanguageID { get; set; }

		/// <summary>The installed resource of this name (null when none is installed).</summary>
		public virtual ScrText ExistingScrText => ScrTextCollection.Find(Name);

		/// <summary>The installed dictionary of this name (null when none is installed).</summary>
		public virtual ScrText ExistingDictionary => null;

		public bool Installed => ExistingScrText != null || ExistingDictionary != null;

		/// <summary>True when this is a later version than the installed one (or the installed one names none).</summary>
		public bool IsNewerThanCurrentlyInstalled()
		{
			ScrText existing = ExistingScrText ?? ExistingDictionary;
			if (existing == null || ResourceVersion == null)
				return existing == null;
			Version installed;
			return !Version.TryParse(existing.Settings.GetSetting("ResourceVersion"), out installed) || ResourceVersion > installed;
		}

		public virtual bool Install()
		{
			return InternalInstall(extension);
		}

		/// <summary>Unpacks the resource file (Name + ext in sourceDirectory) into the resource's folder, replacing the
		/// installed version, and reads the resource again.</summary>
		/// <returns>false when the file holds no resource</returns>
		protected bool InternalInstall(string ext)
		{
			string destination = Path.Combine(ScrTextCollection.ResourcesDirectory, Name);
			string unpacked = destination + ".new";
			if (Directory.Exists(unpacked))
				Directory.Delete(unpacked, true);
			using (var zip = new ZipFile(Path.Combine(sourceDirectory, Name + ext)))
			{
				zip.Password = passwordProvider?.GetPassword();
				foreach (ZipEntry entry in zip)
				{
					if (!entry.IsFile)
						continue;
					string path = Path.GetFullPath(Path.Combine(unpacked, entry.Name));
					if (!path.StartsWith(Path.GetFullPath(unpacked) + Path.DirectorySeparatorChar, StringComparison.Ordinal))
						continue;
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					using (Stream input = zip.GetInputStream(entry))
					using (Stream output = File.Create(path))
						input.CopyTo(output);
				}
			}
			if (!File.Exists(Path.Combine(unpacked, ProjectSettingsAccess.ProjectSettings.SettingsFileName)))
			{
				if (Directory.Exists(unpacked))
					Directory.Delete(unpacked, true);
				return false;
			}
			if (Directory.Exists(destination))
				Directory.Delete(destination, true);
			Directory.Move(unpacked, destination);
			if (ResourceVersion != null)
				SetInstalledVersion(destination);
			// the projects (and a resource installed before) stay the objects the windows hold
			ScrText installed = ScrTextCollection.Find(Name, false);
			if (installed != null)
				installed.Reload();
			else
				ScrTextCollection.RefreshScrTexts();
			return true;
		}

		private void SetInstalledVersion(string folder)
		{
			var settings = System.Xml.Linq.XDocument.Load(Path.Combine(folder, ProjectSettingsAccess.ProjectSettings.SettingsFileName));
			settings.Root.SetElementValue("ResourceVersion", ResourceVersion.ToString());
			settings.Save(Path.Combine(folder, ProjectSettingsAccess.ProjectSettings.SettingsFileName));
		}
	}
}

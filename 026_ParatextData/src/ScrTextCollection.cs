using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Paratext.Data.Languages;
using PtxUtils;
using SIL.WritingSystems;

namespace Paratext.Data
{
	/// <summary>Thrown by <see cref="ScrTextCollection.Initialize"/> when the projects folder does not exist.</summary>
	public class ProjectsFolderMissingException : Exception
	{
		public ProjectsFolderMissingException(string folder)
			: base("The projects folder does not exist: " + folder)
		{
			Folder = folder;
		}

		public string Folder { get; }
	}

	/// <summary>Why a project name can't be used or a project can't be opened.</summary>
	public enum UnsupportedReason
	{
		/// <summary>Nothing stands in the way.</summary>
		Supported,
		/// <summary>The name is free: no project of that name exists.</summary>
		NewProject,
		/// <summary>The name is reserved for a folder of the projects folder.</summary>
		Projects,
		/// <summary>The project was written by a newer program version.</summary>
		UpgradeRequired,
		/// <summary>The project could not be loaded.</summary>
		CannotLoad
	}

	/// <summary>Arguments of <see cref="ScrTextCollection.ScrTextBooksPresentChangedEvent"/>.</summary>
	public class ScrTextBooksPresentChangedEventArgs : EventArgs
	{
		public ScrTextBooksPresentChangedEventArgs(ScrText scrText)
		{
			ScrText = scrText;
		}

		public ScrText ScrText { get; }
	}

	/// <summary>Arguments of <see cref="ScrTextCollection.ScrTextChapterizationError"/>: a book whose chapters are out of order.</summary>
	public class ScrTextChapterizationErrorEventArgs : EventArgs
	{
		public ScrTextChapterizationErrorEventArgs(ScrText scrText, int bookNum, string message)
		{
			ScrText = scrText;
			BookNum = bookNum;
			Message = message;
		}

		public ScrText ScrText { get; }

		public int BookNum { get; }

		public string Message { get; }
	}

	/// <summary>
	/// The projects folder and the projects in it: every sub-folder holding a settings file is a project; installed
	/// resources are in its "_Resources" folder. The program sets <see cref="Implementation"/> (to add its own
	/// behaviour) and calls <see cref="Initialize"/> once at start.
	/// </summary>
	public class ScrTextCollection
	{
		private const string resourcesFolderName = "_Resources";

		private static ScrTextCollection implementation = new ScrTextCollection();
		private static string settingsDirectory;
		private static readonly object sync = new object();
		private static readonly Dictionary<string, ScrText> scrTexts = new Dictionary<string, ScrText>(StringComparer.OrdinalIgnoreCase);
		private static readonly List<string> errorMessages = new List<string>();
		private static readonly Dictionary<string, UnsupportedReason> unsupportedByName = new Dictionary<string, UnsupportedReason>(StringComparer.OrdinalIgnoreCase);
		private static readonly Dictionary<HexId, UnsupportedReason> unsupportedById = new Dictionary<HexId, UnsupportedReason>();

		public static event EventHandler<ScrTextBooksPresentChangedEventArgs> ScrTextBooksPresentChangedEvent;
		public static event EventHandler<ScrTextChapterizationErrorEventArgs> ScrTextChapterizationError;

		public static ScrTextCollection Implementation
		{
			get { return implementation; }
			set { implementation = value ?? new ScrTextCollection(); }
		}

		#region Folders
		/// <summary>The projects folder.</summary>
		public static string SettingsDirectory
		{
			get { return settingsDirectory; }
		}

		/// <summary>Folder of the installed resources.</summary>
		public static string ResourcesDirectory
		{
			get { return settingsDirectory == null ? null : Path.Combine(settingsDirectory, resourcesFolderName); }
		}

		/// <summary>Folder of the checking scripts (CMS files).</summary>
		public static string CMSDirectory
		{
			get { return settingsDirectory == null ? null : Path.Combine(settingsDirectory, "cms"); }
		}

		/// <summary>Folder of the glossing (interlinear) data shared by all projects.</summary>
		public static string GlossingDirectory
		{
			get { return settingsDirectory == null ? null : Path.Combine(settingsDirectory, "_Glossing"); }
		}

		/// <summary>The projects folder used when Initialize is given none.</summary>
		protected virtual string DefaultSettingsDirectory
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "My Paratext Projects"); }
		}
		#endregion

		#region Loading
		/// <summary>
		/// Sets the projects folder (the default one when null) and loads every project in it. Projects that fail to
		/// load are left out and reported in <see cref="ErrorMessagesFormatted"/>.
		/// </summary>
		/// <exception cref="ProjectsFolderMissingException">the folder does not exist</exception>
		public static void Initialize(string projectsFolder = null, bool allowMigration = true)
		{
			string folder = Path.GetFullPath(projectsFolder ?? Implementation.DefaultSettingsDirectory);
			if (!Directory.Exists(folder))
				throw new ProjectsFolderMissingException(folder);
			if (!string.Equals(folder, settingsDirectory, StringComparison.OrdinalIgnoreCase))
				lock (sync)
					scrTexts.Clear();
			settingsDirectory = folder;
			Implementation.allowMigration = allowMigration;
			RefreshScrTexts(true);
		}

		private bool allowMigration = true;

		/// <summary>
		/// Loads the projects folder again: the new projects, and with reloadExisting the loaded ones too, which stay the same
		/// objects, read again (those whose folder has gone leave the collection).
		/// </summary>
		public static void RefreshScrTexts(bool reloadExisting = false)
		{
			if (settingsDirectory == null)
				return;
			if (reloadExisting)
			{
				List<ScrText> loaded;
				lock (sync)
				{
					errorMessages.Clear();
					unsupportedByName.Clear();
					unsupportedById.Clear();
					loaded = scrTexts.Values.ToList();
				}
				foreach (ScrText scrText in loaded)
					ReloadProject(scrText);
			}
			lock (sync)
			{
				LoadFolder(settingsDirectory);
				if (Directory.Exists(ResourcesDirectory))
					LoadFolder(ResourcesDirectory);
			}
		}

		private static void LoadFolder(string folder)
		{
			foreach (string dir in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
			{
				string name = Path.GetFileName(dir);
				if (name.StartsWith("_") || name.StartsWith(".") || scrTexts.ContainsKey(name))
					continue;
				if (!File.Exists(Path.Combine(dir, ProjectSettingsAccess.ProjectSettings.SettingsFileName)))
					continue;
				ScrText scrText = Implementation.LoadProject(dir);
				if (scrText != null)
					scrTexts[scrText.Name] = scrText;
			}
		}

		/// <summary>Reads a loaded project again; it leaves the collection when its folder has gone or it can't be read.</summary>
		private static void ReloadProject(ScrText scrText)
		{
			if (scrText.Directory == null || !File.Exists(Path.Combine(scrText.Directory, ProjectSettingsAccess.ProjectSettings.SettingsFileName)))
			{
				lock (sync)
					scrTexts.Remove(scrText.Name);
				return;
			}
			try
			{
				scrText.Reload(true, false);
			}
			catch (Exception e)
			{
				lock (sync)
				{
					scrTexts.Remove(scrText.Name);
					RecordLoadError(scrText.Name, e);
				}
			}
		}

		/// <summary>Opens the project in a folder; records an error message and gives null when it can't be opened.</summary>
		protected virtual ScrText LoadProject(string projectFolder)
		{
			string name = Path.GetFileName(projectFolder);
			try
			{
				ScrText scrText = CreateScrText(projectFolder);
				if (allowMigration)
					MigrateProjectIfNeeded(scrText);
				return scrText;
			}
			catch (Exception e)
			{
				RecordLoadError(name, e);
				return null;
			}
		}

		private static void RecordLoadError(string name, Exception e)
		{
			errorMessages.Add(string.Format("{0}: {1}", name, e.Message));
			var versionError = e as ProjectSettingsAccess.UnsupportedProjectVersionException;
			UnsupportedReason reason = versionError != null ? UnsupportedReason.UpgradeRequired : UnsupportedReason.CannotLoad;
			unsupportedByName[name] = reason;
			if (versionError?.ProjectId != null)
				unsupportedById[versionError.ProjectId] = reason;
		}

		/// <summary>Makes the project object for a project folder (the program makes its own kinds of project here).</summary>
		protected virtual ScrText CreateScrText(string projectFolder)
		{
			return new ScrText(projectFolder);
		}

		/// <summary>Brings a project written by an older version up to date (nothing to do here).</summary>
		protected virtual void MigrateProjectIfNeeded(ScrText scrText)
		{
		}

		/// <summary>The messages of the projects that failed to load, one per line; empty when all loaded.</summary>
		public static string ErrorMessagesFormatted
		{
			get
			{
				lock (sync)
				{
					if (errorMessages.Count == 0)
						return "";
					var sb = new StringBuilder("The following projects could not be loaded:");
					foreach (string message in errorMessages)
						sb.AppendLine().Append(message);
					return sb.ToString();
				}
			}
		}

		/// <summary>Puts the default English writing system into the writing system repository and saves it.</summary>
		public static void CreateDefaultEnglishLanguageFile()
		{
			var english = new WritingSystemDefinition("en");
			english.DefaultFont = new FontDefinition("Arial");
			english.DefaultFontSize = 10;
			WritingSystemRepository.Set(english);
			WritingSystemRepository.Save();
		}
		#endregion

		#region Adding and removing
		/// <summary>Adds a project (after it was created or received) to the collection.</summary>
		public static void Add(ScrText scrText)
		{
			lock (sync)
				scrTexts[scrText.Name] = scrText;
		}

		/// <summary>Deletes a project folder and removes the project from the collection.</summary>
		public static void DeleteProject(ScrText scrText)
		{
			lock (sync)
				scrTexts.Remove(scrText.Name);
			if (scrText.Directory != null && Directory.Exists(scrText.Directory))
				Directory.Delete(scrText.Directory, true);
		}

		/// <summary>Tells listeners that the books present in a project changed.</summary>
		public static void OnScrTextBooksPresentChanged(ScrText scrText)
		{
			ScrTextBooksPresentChangedEvent?.Invoke(null, new ScrTextBooksPresentChangedEventArgs(scrText));
		}

		/// <summary>Tells listeners that the chapters of a book are out of order.</summary>
		public static void OnScrTextChapterizationError(ScrText scrText, int bookNum, string message)
		{
			ScrTextChapterizationError?.Invoke(null, new ScrTextChapterizationErrorEventArgs(scrText, bookNum, message));
		}
		#endregion

		#region Finding
		/// <summary>The loaded projects of the kinds asked for, sorted by name.</summary>
		public static IEnumerable<ScrText> ScrTexts(IncludeProjects projectsSelected = IncludeProjects.All)
		{
			List<ScrText> all;
			lock (sync)
				all = scrTexts.Values.ToList();
			return all.Where(s => IsIncluded(s, projectsSelected)).OrderBy(s => s.Name, StringComparer.OrdinalIgnoreCase).ToList();
		}

		private static bool IsIncluded(ScrText scrText, IncludeProjects include)
		{
			const IncludeProjects kinds = IncludeProjects.ScriptureOnly | IncludeProjects.Resources | IncludeProjects.OnlyNotes | IncludeProjects.NonScripture;
			IncludeProjects kind;
			Enum<ProjectType> type = scrText.Settings.TranslationInfo.Type;
			if (scrText.IsResourceProject)
				kind = IncludeProjects.Resources;
			else if (type.IsNoteType())
				kind = IncludeProjects.OnlyNotes;
			else if (!type.IsScripture())
				kind = IncludeProjects.NonScripture;
			else
				kind = IncludeProjects.ScriptureOnly;
			if ((include & kinds) != 0 && (include & kind) == 0)
				return false;
			if ((include & IncludeProjects.OnlyEditable) != 0 && (!scrText.Settings.Editable || !scrText.FileManager.IsWritable))
				return false;
			if ((include & IncludeProjects.OnlyBackTranslations) != 0 && type != ProjectType.BackTranslation)
				return false;
			return true;
		}

		/// <summary>One project for each language (the first by name), optionally with resources.</summary>
		public static IEnumerable<ScrText> ScrTextsWithUniqueLanguages(bool includeResources)
		{
			return ScrTexts(includeResources ? IncludeProjects.Everything : IncludeProjects.ParatextProjects)
				.GroupBy(s => s.Settings.LanguageID?.Id ?? s.LanguageName, StringComparer.OrdinalIgnoreCase)
				.Select(g => g.First()).ToList();
		}

		/// <summary>
		/// The project of the given name, or null. When it is not loaded and refreshIfMissing is set, the projects folder
		/// is searched again first.
		/// </summary>
		public static ScrText Find(string name, bool refreshIfMissing = true, bool includeUnsupported = false)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			ScrText scrText;
			lock (sync)
				scrTexts.TryGetValue(name, out scrText);
			if (scrText == null && refreshIfMissing)
			{
				RefreshScrTexts();
				lock (sync)
					scrTexts.TryGetValue(name, out scrText);
			}
			return scrText;
		}

		/// <summary>The project with the given id, or null; when matchNameIfIdMissing is set a project of the given name
		/// is taken when none has the id.</summary>
		public static ScrText FindById(HexId id, string name = null, bool refreshIfMissing = true, bool includeUnsupported = false,
			bool matchNameIfIdMissing = false)
		{
			ScrText scrText = id == null ? null : ScrTexts(IncludeProjects.Everything).FirstOrDefault(s => s.Guid == id);
			if (scrText == null && id != null && refreshIfMissing)
			{
				RefreshScrTexts();
				scrText = ScrTexts(IncludeProjects.Everything).FirstOrDefault(s => s.Guid == id);
			}
			if (scrText == null && (matchNameIfIdMissing || id == null) && !string.IsNullOrEmpty(name))
				scrText = Find(name, refreshIfMissing, includeUnsupported);
			return scrText;
		}

		/// <summary>The project of the given name; throws when there is none.</summary>
		public static ScrText Get(string name, bool refreshIfMissing = true, bool includeUnsupported = false)
		{
			ScrText scrText = Find(name, refreshIfMissing, includeUnsupported);
			if (scrText == null)
				throw new ProjectNotFoundException(name);
			return scrText;
		}

		/// <summary>The project with the given id (or, if none has it, the given name); throws when there is none.</summary>
		public static ScrText GetById(HexId id, string name = null, bool refreshIfMissing = true)
		{
			ScrText scrText = FindById(id, name, refreshIfMissing, false, true);
			if (scrText == null)
				throw new ProjectNotFoundException(name ?? id?.ToString());
			return scrText;
		}

		public static ScrText GetById(HexId id, bool refreshIfMissing)
		{
			return GetById(id, null, refreshIfMissing);
		}

		public static bool IsPresent(string name)
		{
			return Find(name) != null;
		}

		public static bool IsPresent(string name, bool refreshIfMissing)
		{
			return Find(name, refreshIfMissing) != null;
		}

		public static bool IsPresent(ScrText scrText)
		{
			return scrText != null && Find(scrText.Name) == scrText;
		}

		/// <summary>
		/// The language of the given tag: the one of a loaded project of that language (when searchProjects is set), else
		/// the one of the writing system repository; when neither has it, a new language of that tag.
		/// </summary>
		public static ScrLanguage GetLanguage(string languageId, bool searchProjects = true, bool useRepository = true, ScrText scrText = null)
		{
			return FindLanguage(languageId, searchProjects, useRepository, scrText) ??
				new ScrLanguage(new WritingSystemDefinition(languageId), ProjectNormalization.NFC, scrText);
		}

		/// <summary>As GetLanguage, but null when no project and no writing system has the language.</summary>
		public static ScrLanguage FindLanguage(string languageId, bool searchProjects, bool useRepository = true, ScrText scrText = null)
		{
			if (searchProjects)
			{
				ScrText withLanguage = ScrTexts(IncludeProjects.Everything)
					.FirstOrDefault(s => string.Equals(s.Settings.LanguageID?.Id, languageId, StringComparison.OrdinalIgnoreCase));
				if (withLanguage != null)
					return withLanguage.Language;
			}
			WritingSystemDefinition writingSystem;
			if (useRepository && WritingSystemRepository.TryGet(languageId, out writingSystem))
				return new ScrLanguage(writingSystem, ProjectNormalization.NFC, scrText);
			return null;
		}

		public static bool IsPresentById(HexId id, string name = null, bool refreshIfMissing = true)
		{
			return FindById(id, name, refreshIfMissing) != null;
		}

		/// <summary>Whether a project name can be used for a new project, or why it can't.</summary>
		public static UnsupportedReason IsUnsupportedProject(string name)
		{
			if (string.IsNullOrEmpty(name) || name.StartsWith("_") || name.StartsWith("."))
				return UnsupportedReason.Projects;
			if (Find(name) != null)
				return UnsupportedReason.Supported;
			lock (sync)
			{
				if (unsupportedByName.TryGetValue(name, out UnsupportedReason reason))
					return reason;
			}
			if (settingsDirectory != null && Directory.Exists(Path.Combine(settingsDirectory, name)))
				return UnsupportedReason.CannotLoad;
			return UnsupportedReason.NewProject;
		}

		/// <summary>Why the project with the id can't be opened (Supported when it is loaded, NewProject when unknown).</summary>
		public static UnsupportedReason IsUnsupportedProjectById(HexId id)
		{
			if (FindById(id, null, false) != null)
				return UnsupportedReason.Supported;
			lock (sync)
				return id != null && unsupportedById.TryGetValue(id, out UnsupportedReason reason) ? reason : UnsupportedReason.NewProject;
		}
		#endregion
	}

	/// <summary>Thrown when a project asked for is not in the projects folder.</summary>
	public class ProjectNotFoundException : Exception
	{
		public ProjectNotFoundException(string name) : base("Project not found: " + name)
		{
		}
	}
}

using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Paratext.Data.Languages;

namespace Paratext.Data
{
	/// <summary>
	/// A project of an earlier version's (7) projects folder, not yet in this version's format: its settings file
	/// "&lt;ShortName&gt;.ssf" (root ScriptureText, as Settings.xml) lies beside its folder.
	/// </summary>
	public class Paratext7ProjectInfo
	{
		private readonly XElement settings;

		public Paratext7ProjectInfo(string ssfFilePath)
		{
			SettingsFilePath = ssfFilePath;
			settings = XDocument.Load(ssfFilePath).Root;
			ShortName = Setting("Name", Path.GetFileNameWithoutExtension(ssfFilePath));
			Directory = Path.Combine(Path.GetDirectoryName(ssfFilePath), ShortName);
		}

		private string Setting(string name, string defaultValue = "")
		{
			string value = settings?.Element(name)?.Value;
			return string.IsNullOrEmpty(value) ? defaultValue : value;
		}

		/// <summary>The version-7 settings file</summary>
		public string SettingsFilePath { get; }

		/// <summary>The project's folder (its files and history)</summary>
		public string Directory { get; }

		public string ShortName { get; }

		public string FullName => Setting("FullName");

		public HexId Guid => HexId.FromStrSafe(Setting("Guid"));

		/// <summary>Name of the project's language</summary>
		public string LanguageName => Setting("Language");

		/// <summary>The project's language identifier (null when the settings give none); "code:..." forms keep the code</summary>
		public LanguageId Language =>
			LanguageId.ConvertParatext7Id(LanguageId.FromEthnologueCode(Setting("LanguageID", Setting("LanguageIsoCode")).Split(':')[0]));

		public TranslationInformation TranslationInfo => TranslationInformation.Parse(Setting("TranslationInfo"));

		/// <summary>True when the project is shared by Send/Receive: its history has a repository to exchange with</summary>
		public bool IsSharedProject
		{
			get
			{
				string hgrc = Path.Combine(Directory, ".hg", "hgrc");
				return File.Exists(hgrc) && File.ReadAllLines(hgrc).SkipWhile(l => l.Trim() != "[paths]").Skip(1)
					.TakeWhile(l => !l.TrimStart().StartsWith("[", StringComparison.Ordinal))
					.Any(l => l.TrimStart().StartsWith("default", StringComparison.Ordinal));
			}
		}

		/// <summary>True for a project an old Project Convert tool made wrongly (its settings mark it so); it can't be
		/// migrated until converted again</summary>
		public bool Blacklisted => Setting("Blacklisted", "F").StartsWith("T", StringComparison.OrdinalIgnoreCase);

		/// <summary>True when the project is in this version's projects already (a project with its id)</summary>
		public bool UpgradeComplete => Guid != null && ScrTextCollection.FindById(Guid, null, false) != null;
	}

	/// <summary>Brings a project of the earlier version's projects folder into this version's.</summary>
	public static class ProjectUpgrader
	{
		/// <summary>
		/// Copies the project (files and history) into this version's projects folder with its settings as Settings.xml
		/// (language identifier languageId, when given), and leaves the old settings file in it so the migration steps run
		/// when it loads.
		/// </summary>
		/// <returns>false when a project of its name is there already or it could not be loaded</returns>
		public static bool UpgradeProject(Paratext7ProjectInfo projInfo, LanguageId languageId)
		{
			if (projInfo.UpgradeComplete)
				return true;
			string target = Path.Combine(ScrTextCollection.SettingsDirectory, projInfo.ShortName);
			if (System.IO.Directory.Exists(target))
				return false;
			CopyFolder(projInfo.Directory, target);
			XDocument settings = XDocument.Load(projInfo.SettingsFilePath);
			if (languageId != null)
				settings.Root.SetElementValue("LanguageID", languageId.Id);
			settings.Save(Path.Combine(target, ProjectSettingsAccess.ProjectSettings.SettingsFileName));
			File.Copy(projInfo.SettingsFilePath, Path.Combine(target, Path.GetFileName(projInfo.SettingsFilePath)));
			ScrTextCollection.RefreshScrTexts();
			return ScrTextCollection.IsPresent(projInfo.ShortName, false);
		}

		private static void CopyFolder(string source, string destination)
		{
			System.IO.Directory.CreateDirectory(destination);
			if (!System.IO.Directory.Exists(source))
				return;
			foreach (string file in System.IO.Directory.GetFiles(source))
				File.Copy(file, Path.Combine(destination, Path.GetFileName(file)));
			foreach (string folder in System.IO.Directory.GetDirectories(source))
				CopyFolder(folder, Path.Combine(destination, Path.GetFileName(folder)));
		}
	}
}

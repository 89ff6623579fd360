/*
 * Backs up and restores a user's Paratext settings through a per-user folder under the settings
 * directory. BackupSettings writes the values of both settings stores to UserSettings.xml, leaving
 * out ignored keys and resetting listed fields, and copies selected subfolders and single files
 * into that folder. CreateSettingsArchive zips the folder's files into a byte array, and
 * RestoreSettingsFromArchive unpacks such bytes into a newly created folder. RestoreSettings
 * copies files back and pushes each saved value into its store, then saves both stores. Three
 * static sets, filled once in the static constructor, decide what is skipped or reset.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.Users;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Files;
using SIL.IO;
using SharedSettings = Paratext.Base.SharedSettings.Settings;

namespace Paratext.Repository
{
	public class UserSettings
	{
		/// <summary>
		/// The {0} placeholder takes the registered default user's name in SettingsFolderForUser.
		/// </summary>
		private const string settingsFolderNameForUser = "UserSettings_{0}";
		/// <summary>
		/// Subfolder of the per-user folder that mirrors the copied directories, for example
		/// Settings/cms.
		/// </summary>
		private const string settingsSubfolder = "Settings";
		/// <summary>
		/// Holds the serialized setting values; it sits in the per-user folder root, not in the
		/// Settings subfolder.
		/// </summary>
		private const string configSettingsFile = "UserSettings.xml";

		/// <summary>
		/// Store property names skipped by GetSettings and memento keys removed by
		/// HandleMementoData. Matching is exact and case-sensitive.
		/// </summary>
		private static readonly HashSet<string> ignoredSettings;
		/// <summary>
		/// Public field names that CleanFieldValues resets to default or clears before an object is
		/// written as XML.
		/// </summary>
		private static readonly HashSet<string> fieldsToReset;
		/// <summary>
		/// CMS file names, relative to the CMS directory and in lower case, that the backup filter
		/// skips. The filter lower-cases each name before the lookup.
		/// </summary>
		private static readonly HashSet<string> ignoredCmsFiles;

		/// <summary>
		/// Shared instance. The constructor is protected, so only this class or a subclass can
		/// create others.
		/// </summary>
		public static readonly UserSettings Default = new UserSettings();

		/// <summary>
		/// Runs once, before any static member is first used, so the lookup sets are ready for
		/// every backup and restore.
		/// </summary>
		static UserSettings()
		{
			ignoredSettings = new HashSet<string>();
			fieldsToReset = new HashSet<string>();
			ignoredCmsFiles = new HashSet<string>();

			// These are settings which are known to be worthless or counterproductive to include in syncs
			ignoredSettings.UnionWith(new string[] {
				"CommitFormLocation",
				"CommitFormSize",
				"InterfaceLanguageId",
				"FixPTXWarningDate",
				"LastByChapterWarning",
				"LastHelpUpdate",
				"LastReleaseCheckTime",
				"LastUserSettingsToServerTime",
				"List_DesktopLocation",
				"List_Size",
				"MainForm_WindowState",
				"TNEDisplayForm_Location",
				"TNEDisplayForm_Size",
				"TNEDisplayForm_WindowState",
				"UpgradeNeeded",
				"formLocation",
				"formSize",
				"WindowCollectionMemento",
				"RegExPalFormLocation",
				"RegExPalFormSize",
				"Paratext.Checking.Reference.ScriptureReferenceSettingsMemento(AdditionalSettings)", // too specific information on "created using Paratext 6..."
				// This extensive list of font information shouldn't be duplicated on every
				// system just because the user chose a fairly setting from a pre-installed
				// list, but we don't want to ignore a specific font choice that might be
				// added to the list of user installed fonts, so just filter out fonts we
				// know about.
				"SLTGreekFont",
				"SLTHebrewFont",
				"SLTSyriacFont",
				"SLTStandardFont",
				"SLTTransFont",
				"SLTGreekLemmaFont",
				"SLTHebrewLemmaFont",
				"SLTSyriacLemmaFont"
			});

			// Both SplitterDistance spellings are listed because the set compares field names
			// case-sensitively.
			fieldsToReset.UnionWith(new[] {
				"ColumnWidths",
				"DesktopLocation",
				"Size",
				"SplitterDistance",
				"splitterDistance",
				"SplitterPosition",
				"SplitAlternateDistance",
				"FormWindowState",
				"HasCleanedLastTipIdFixFb32278AndFb32358",
				"LastTipId",
				"LastSendReceive",
				"LocalProjectsNeedingSendReceive"
			});

			// CMS Files - ignore files that are part of the factory set installed with Paratext to improve performance
			// - there at least 200 default files that don't need to be synced to the server.
			ignoredCmsFiles.UnionWith(new[] {
				"basicpunctuation.cms", "basicpunctuation.py", "booknames.txt", "capitalization.cms", "capitalization.py",
				"capturechecklist.py", "capturetest.py", "cc_repeated_words.cct", "cc_repeated_words.cms", "cc_repeated_words.txt",
				"cc_valid_verse_marker.cct", "cc_valid_verse_marker.cms", "cc_valid_verse_marker.txt", "cc_verse_space_digit.cct",
				"cc_verse_space_digit.cms", "cc_verse_space_digit.txt", "characterclassifier.py", "characterinventory.cms",
				"checking.py", "checkreferences.cms", "checkreferences.py", "cleanup.cms", "cleanup.py", "coe_a.lcf", "coe_b.lcf",
				"coe_c.lcf", "comparemarkers.cms", "comparemarkers.py", "compareprojects.cms", "compareprojects.py",
				"comparepunctuation-help.htm", "comparepunctuation.cms", "comparepunctuation.py", "comparethaiprojects.cms",
				"convertafr.cms", "convertafr.py", "convertstraightquotes.cms", "convertstraightquotes.py",
				"countcontrolcharacters.cms", "countexpression.cms", "countexpression.py", "countexpression.rtf", "countsfms.cms",
				"countsfms.py", "createcustomstylesheet.cms", "createcustomstylesheet.py", "createtemplate.py", "cv.cms", "cv.py",
				"diacriticsinventory.cms", "diffproject.py", "examplelectionary.lcf", "exportbiblicaltermsastsv.py",
				"exportedventuratemplate.vp", "exportventuratagged.cms", "exportventuratagged.py", "extractexpression.cms",
				"extractexpression.py", "extractexpression.rtf", "extractexpressionverse.cms", "extractexpressionverse.py",
				"extractlectionary.cms", "extractlectionary.py", "extractlectionary.rtf", "findexpression.cms", "findexpression.py",
				"findlongsectionheadings.cms", "findreplaceexpression.rtf", "insertcrossreferencesornotes.cms",
				"insertcrossreferencesornotes.py", "insertcrossreferencesornotes.py", "insertcrossreferencesornotes.rtf",
				"insertfootnotereferences.cms", "insertfootnotereferences.py", "lectionary.css", "lettersutf8.txt",
				"markdravidianhyphenatedwords.cms", "markdravidianhyphenatedwords.py", "markerdefinitions.py", "markers.cms",
				"markers.py", "matchedpairs.cms", "matchedpairs.py", "numbercheck.cms", "numbercheck.py", "odttosfm.py", "osisbp.py",
				"osisbpconverter.cms", "osisbpconverter.py", "osisconverter.py", "p6diff.py", "paragraphendingpunctuation.cms",
				"paragraphendingpunctuation.py", "paragraphendingpunctuation.rtf", "parallelpassages.py",
				"parallelpassagesfilereader.py", "patterns.py", "quotes.cms", "quotes.py", "rc_a.lcf", "rc_b.lcf", "rc_c.lcf",
				"reformatwst.cms", "reformatwst.py", "reformatwst.rtf", "regex.py", "renumbernotes.cms", "renumbernotes.py",
				"repeatedwords.cms", "repeatedwords.py", "replace.cms", "replace.py", "replaceexpression.cms", "replaceexpression.py",
				"runcheck.py", "runchecklists.bat", "runcheckp7.py", "runtest.py", "runtests.bat", "samplecheck.cms",
				"samplecheck.py", "samplecheck.rtf", "samplescript.cms", "samplescript.py", "samplescript.rtf", "sbmerger.py",
				"scripturechecksstorage.py", "scriptureobjects.py", "scriptureverses.py", "setupchecklist.py", "site.py",
				"styletree.cms", "styletree.py", "syllables.py", "thewordconv.cms", "thewordconv.py", "thewordconv.rtf",
				"thewordconvlineno.py", "thewordconvmarkup.py", "unusualpunctuation.cms", "unusualpunctuation.py",
				"updatestylesheet.cms", "updatestylesheet.py", "validatecharacters.cms", "validatecharacters.py",
				"validatefigs.cms", "validatefigs.py", "validatefigurelocation.cms", "validatefigurelocation.rtf",
				"validatefigures.py", "validatefiguresyntax.cms", "validatefiguresyntax.rtf", "verifychecklist.py",
				"wordboundaries.cms", "wordboundaries.py", "wordlist.py", "wordlistalmostalwayscapitalized.cms",
				"wordlistalmostalwayscapitalized.py", "wordlistignorediacritics.cms", "wordlistignorediacritics.py",
				"wordlistmissingspaces.cms", "wordlistmissingspaces.py", "wordlistsoundalike.cms", "wordlistsoundalike.py",
				"wordlistspellingtool.cms", "wordlistspellingtool.html", "wordlistspellingtool.py", "wordlistspellingtool.rtf",
				"wordlistspellingtoolanalyze.cms.hide", "wordlistspellingtoolanalyze.py",
				"wordlistspellingtoolanalyzereport.template", "wordlistspellingtoolanalyzewordlist.template",
				"wordlistspellingtoolparse.cms.hide", "wordlistspellingtoolparse.py", "wordlisttranspositions.cms",
				"wordlisttranspositions.py", "wordlistunusuallettercombinations.cms", "wordlistunusuallettercombinations.py",
				"wordparser.py", "xmltag.txt", "capitalization-help.htm", "checking.pyc", "comparemarkers-help.htm",
				"countsfms-help.htm", "cv-help.htm", "markerdefinitions.pyc", "markers-help.htm", "matchedpairs-help.htm",
				"numbercheck.txt", "osisbp.pyc", "patterns.pyc", "quotes-help.htm", "repeatedwords-help.htm", "repeatedwords.txt",
				"scriptureobjects.pyc", "site.pyc", "site.pyo", "tmp.py", "tmp.pyc", "unusualpunctuation-help.htm", "wordlist.pyc"
			});
		}

		protected UserSettings()
		{
		}

		/// <summary>
		/// Only checks that the folder exists. An empty folder still counts as existing.
		/// </summary>
		public static bool SettingsExist
		{
			get { return Directory.Exists(SettingsFolder); }
		}

		/// <summary>
		/// Counts the files an archive would hold, after .BAK and oversized files are removed.
		/// Returns 0 when the folder is absent.
		/// </summary>
		public static int NumberSettingsFiles
		{
			get
			{
				if (!SettingsExist)
				{
					return 0;
				}

				return SettingsFiles().Count;
			}
		}

		/// <summary>
		/// The name depends on the registered user, so each user gets a separate folder; a user
		/// name of abc gives UserSettings_abc.
		/// </summary>
		private static string SettingsFolderForUser
		{
			get { return string.Format(settingsFolderNameForUser, RegistrationInfo.DefaultUser.Name); }
		}

		/// <summary>
		/// Recomputed on each access, so it follows the current settings directory and default
		/// user.
		/// </summary>
		protected static string SettingsFolder
		{
			get { return Path.Combine(ScrTextCollection.SettingsDirectory, SettingsFolderForUser); }
		}

		/// <summary>
		/// Saves the user settings to UserSettings.xml in the settings folder,
		/// then copys all (or some) of the contents of the settings directory,
		/// to the UserSettings directory. Backs up some files individually from
		/// various locations.
		/// </summary>
		public void BackupSettings()
		{
			if (!Directory.Exists(SettingsFolder))
			{
				Directory.CreateDirectory(SettingsFolder);
			}

			// Skipped when no main form exists; otherwise the window manager saves before settings
			// are gathered and folders are copied.
			if (MainForm.Current != null)
			{
				MainForm.Current.Windows.Manager.Save();
			}

			// Each value is tagged with its store's location so that RestoreSettings can route it
			// back to the same store.
			SettingCollection settingsMemento = new SettingCollection();
			settingsMemento.Settings.AddRange(GetSettings(Paratext.Properties.Settings.Default, SettingLocationType.Paratext));
			settingsMemento.Settings.AddRange(GetSettings(SharedSettings.Default, SettingLocationType.ParatextBase));
			Memento.SetXml(settingsMemento, Path.Combine(SettingsFolder, configSettingsFile));

			// Each call copies the settings directory's subfolder into Settings/<name> under the
			// per-user folder. A missing source is skipped, and IO errors are swallowed inside
			// CopySettingsFolder.
			CopySettingsFolder(SettingsFolder, "_Cross References", true);
			CopySettingsFolder(SettingsFolder, "_Modules", true);
			CopySettingsFolder(SettingsFolder, "_pluginData", true);
			CopySettingsFolder(SettingsFolder, "_WindowCollections", true);

			// Backup files that are not in the main Paratext folder
			string appDataFolder = ParatextInfo.AppDataFolder;
			// This file lives in the app data folder, not the settings directory. RestoreSettings
			// copies it back there.
			string internetSettingsPath = Path.Combine(appDataFolder, "InternetSettings.xml");
			if (File.Exists(internetSettingsPath))
			{
				FileUtils.CopyFile(internetSettingsPath, Path.Combine(SettingsFolder, Path.GetFileName(internetSettingsPath)), true);
			}

			string settingsDir = ScrTextCollection.SettingsDirectory;
			string textListsPath = Path.Combine(settingsDir, "TextLists.config");
			if (File.Exists(textListsPath))
			{
				FileUtils.CopyFile(textListsPath, Path.Combine(SettingsFolder, Path.GetFileName(textListsPath)), true);
			}

			// Only the current user's thread status file is backed up, but RestoreSettings copies
			// back every ThreadStatus file it finds.
			string threadStatusPath = Path.Combine(settingsDir, string.Format("ThreadStatus_{0}.ths", RegistrationInfo.DefaultUser.Name));
			if (File.Exists(threadStatusPath))
			{
				FileUtils.CopyFile(threadStatusPath, Path.Combine(SettingsFolder, Path.GetFileName(threadStatusPath)), true);
			}

			// Used to strip the CMS directory and one separator from each full path before the
			// ignore lookup.
			int cmsDirLength = ScrTextCollection.CMSDirectory.Length;
			// The filter returns false to skip a file. It skips anything under the SpellingTool
			// subfolder (compared case-insensitively) and any factory file listed in
			// ignoredCmsFiles.
			CopySettingsFolder(SettingsFolder, "cms", true, file =>
			{
				// skip if it's in the spelling tool folder
				if (file.StartsWith(Path.Combine(ScrTextCollection.CMSDirectory, "SpellingTool"), StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}

				// Example: <CMSDirectory>\quotes.py becomes quotes.py and is skipped. A file in a
				// subfolder keeps its folder prefix, so it never matches the flat names in the
				// set.
				string shortFileName = file.Substring(cmsDirLength + 1);
				if (ignoredCmsFiles.Contains(shortFileName.ToLowerInvariant()))
				{
					return false;
				}
				else
				{
					return true;
				}
			});
		}

		/// <summary>
		/// Throws when no per-user folder exists. Otherwise it builds a temporary zip of
		/// SettingsFiles, reads it into memory and deletes the zip, so the caller gets only the
		/// bytes.
		/// </summary>
		public byte[] CreateSettingsArchive()
		{
			if (!SettingsExist)
			{
				throw new InvalidOperationException("No user settings exist");
			}

			List<string> files = SettingsFiles();
			string zipPath = Zip.MakeRandomlyNamedZipArchive(files, SettingsFolder);
			byte[] result = RobustFile.ReadAllBytes(zipPath);
			RobustFile.Delete(zipPath);

			return result;
		}

		/// <summary>
		/// Only allowed when no per-user folder exists; otherwise it throws. The method creates the
		/// folder, writes the bytes to a temp file and extracts the entries, returning false on any
		/// failure.
		/// </summary>
		public bool RestoreSettingsFromArchive(byte[] archive)
		{
			if (SettingsExist)
			{
				throw new InvalidOperationException("Should not be called when user settings exist");
			}

			Directory.CreateDirectory(SettingsFolder);
			Unzip unzip = new Unzip();
			string tempFile = Path.GetTempFileName();
			RobustFile.WriteAllBytes(tempFile, archive);

			try
			{
				unzip.Load(tempFile);
				// The predicate keeps only entries whose resolved path stays inside
				// SettingsFolder, so an entry such as ..\x is not extracted.
				unzip.Extract(
					delegate (string s) { return IsInsideFolder(SettingsFolder, s); },
					SettingsFolder);
				unzip.Dispose();
			}
			catch (Exception e)
			{
				Trace.TraceError(e.Message);
				// Deleting the partial folder makes SettingsExist false again, so a later call is
				// not refused by the guard above.
				Directory.Delete(SettingsFolder, true);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Reverses BackupSettings. It copies the subfolders and single files back, then writes
		/// each saved value into its store. It returns false when the folder is missing or any step
		/// throws, and in that case neither store is saved.
		/// </summary>
		public virtual bool RestoreSettings()
		{
			if (!Directory.Exists(SettingsFolder))
			{
				return false;
			}

			try
			{
				CopySettingsFolder(SettingsFolder, "_Cross References", false);
				CopySettingsFolder(SettingsFolder, "_Modules", false);
				CopySettingsFolder(SettingsFolder, "_pluginData", false);
				CopySettingsFolder(SettingsFolder, "_WindowCollections", false);
				CopySettingsFolder(SettingsFolder, "cms", false);

				// Restore files that are not in the main Paratext folder
				var threadStatusFiles = DirectoryExtensions.GetFiles(SettingsFolder, string.Format("ThreadStatus_{0}.ths", "*"));

				foreach (string threadStatus in threadStatusFiles)
				{
					FileUtils.CopyFile(threadStatus, Path.Combine(ScrTextCollection.SettingsDirectory, Path.GetFileName(threadStatus)), true);
				}

				string internatSettingsPath = Path.Combine(SettingsFolder, "InternetSettings.xml");
				if (File.Exists(internatSettingsPath))
				{
					FileUtils.CopyFile(internatSettingsPath, Path.Combine(ParatextInfo.AppDataFolder, "InternetSettings.xml"), true);
				}

				string textListsPath = Path.Combine(SettingsFolder, "TextLists.config");
				if (File.Exists(textListsPath))
				{
					FileUtils.CopyFile(textListsPath, Path.Combine(ScrTextCollection.SettingsDirectory, Path.GetFileName(textListsPath)), true);
				}

				string configPath = Path.Combine(SettingsFolder, configSettingsFile);

				SettingCollection settingsMemento = Memento.GetXml<SettingCollection>(configPath);
				// When no collection can be read, the copied files stay in place and the method
				// returns true without saving the stores.
				if (settingsMemento == null)
				{
					return true;
				}

				// Each value is routed by its recorded location. RegexPal values go into the
				// Paratext store. Values from other locations, such as Utilities or HelpSystem,
				// and keys the store no longer has leave target null and are skipped.
				foreach (UserSetting setting in settingsMemento.Settings)
				{
					SettingsPropertyValue target = null;
					if (setting.SettingLocation == SettingLocationType.Paratext)
					{
						target = Paratext.Properties.Settings.Default.PropertyValues[setting.Key];
					}
					else if (setting.SettingLocation == SettingLocationType.ParatextBase)
					{
						target = SharedSettings.Default.PropertyValues[setting.Key];
					}
					else if (setting.SettingLocation == SettingLocationType.RegexPal)
					{
						target = Paratext.Properties.Settings.Default.PropertyValues[setting.Key];
					}

					if (target != null)
					{
						object initialValue = target.SerializedValue;
						// Clearing Deserialized makes the store rebuild PropertyValue from the new
						// SerializedValue on its next read. IsDirty marks the value so that a save
						// writes it.
						target.Deserialized = false;
						target.SerializedValue = setting.Value;
						target.IsDirty = true;
					}
				}
			}
			catch (Exception e)
			{
				Trace.TraceError("Error restoring user settings");
				Trace.TraceError(e.ToString());
				return false;
			}

			// Reached only when every step above succeeded, so a failed restore leaves the stores
			// unsaved.
			Paratext.Properties.Settings.Default.SafeSave();
			SharedSettings.Default.SafeSave();
			return true;
		}

		/// <summary>
		/// Resolves the entry against the folder and checks, case-insensitively, that the result
		/// starts with the folder's full path plus a separator. The separator stops a sibling such
		/// as C:\a2 matching C:\a. Example: folder C:\a with entry ..\b resolves to C:\b and is
		/// rejected.
		/// </summary>
		private static bool IsInsideFolder(string folder, string entryName)
		{
			string baseFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) +
				Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(Path.Combine(folder, entryName));
			return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Lists every file under the per-user folder recursively. It drops .BAK files in any
		/// letter case and files of 2 MB or more. Both NumberSettingsFiles and
		/// CreateSettingsArchive use this list, so their counts agree.
		/// </summary>
		private static List<string> SettingsFiles()
		{
			List<string> files = new List<string>(Directory.GetFiles(SettingsFolder, "*", SearchOption.AllDirectories));
			files.RemoveAll(file => file.EndsWith(".BAK", StringComparison.OrdinalIgnoreCase));
			files.RemoveAll(IsTooLarge);
			return files;
		}

		private static bool IsTooLarge(string filePath)
		{
			FileInfo fileInfo = new FileInfo(filePath);
			const long maxFileSizeBytes = 2 * 1024 * 1024; // 2MB
			// A file of exactly 2,097,152 bytes already counts as too large.
			return fileInfo.Length >= maxFileSizeBytes;
		}

		/// <summary>
		/// Lazily yields one UserSetting per store property and skips ignored names. Any property
		/// whose conversion throws is dropped silently, so one bad value does not stop the backup.
		/// MementoData is a dictionary of per-object XML and gets cleaned entry by entry before it
		/// is written.
		/// </summary>
		private static IEnumerable<UserSetting> GetSettings(SettingsBase settings, Enum<SettingLocationType> location)
		{
			foreach (SettingsPropertyValue setting in settings.PropertyValues)
			{
				if (ignoredSettings.Contains(setting.Name))
				{
					continue;
				}

				string value;
				try
				{
					value = setting.Name == "MementoData" ?
						Memento.ToXmlString(HandleMementoData(setting), false, true) : CleanSetting(setting);
				}
				catch (Exception)
				{
					continue;
				}

				yield return new UserSetting(setting.Name, location, value);
			}
		}

		/// <summary>
		/// forBackup sets the direction. True copies &lt;settings directory&gt;/&lt;sub&gt; into
		/// &lt;settingsDirectory&gt;/Settings/&lt;sub&gt;, and false copies the other way. A
		/// missing source does nothing, and an IOException is swallowed so that one failing folder
		/// does not stop the others.
		/// </summary>
		private static void CopySettingsFolder(string settingsDirectory, string settingsSubdirectory, bool forBackup,
			Func<string, bool> acceptFile = null)
		{
			try
			{
				string paratextSettingsDir = Path.Combine(ScrTextCollection.SettingsDirectory, settingsSubdirectory);
				string userSettingsDir = Path.Combine(settingsDirectory, UserSettings.settingsSubfolder, settingsSubdirectory);
				string source = forBackup ? paratextSettingsDir : userSettingsDir;
				string target = forBackup ? userSettingsDir : paratextSettingsDir;
				if (Directory.Exists(source))
				{
					if (!Directory.Exists(target))
					{
						Directory.CreateDirectory(target);
					}
					FileUtils.CopyFolder(source, target, true, acceptFile, null);
				}
			}
			catch (IOException)
			{
				;   // ignore
			}
		}

		/// <summary>
		/// A null value gives null. Value types and strings return the store's own serialized text.
		/// Any other object has its listed fields cleaned in place on the live setting value and is
		/// then written as XML.
		/// </summary>
		private static string CleanSetting(SettingsPropertyValue setting)
		{
			object settingValue = setting.PropertyValue;
			if (settingValue == null)
			{
				return null;
			}

			Type valueObjType = settingValue.GetType();
			if ((valueObjType.IsValueType) || (valueObjType == typeof(string)))
			{
				return setting.SerializedValue as string;
			}

			// Clean the field values of the object if needed so that the setting is relatively clean
			CleanFieldValues(valueObjType, settingValue);

			// In this case, output the XML format
			return Memento.ToXmlString(valueObjType, settingValue, false, true);
		}

		/// <summary>
		/// Sets the value of each field that has a name in the fieldsToReset collection to its default
		/// value or calls Clear on it if the field is not a value type and it has a Clear method.
		/// </summary>
		private static void CleanFieldValues(Type valueObjType, object valueObj)
		{
			// GetFields with no flags returns public fields only, so properties with these names
			// are untouched. For example, an int SplitterDistance field becomes 0, and a list
			// field with a parameterless Clear is emptied.
			foreach (FieldInfo fi in valueObjType.GetFields().Where(f => fieldsToReset.Contains(f.Name)))
			{
				if (fi.FieldType.IsValueType)
				{
					fi.SetValue(valueObj, Activator.CreateInstance(fi.FieldType));
				}
				else
				{
					object fieldValue = fi.GetValue(valueObj);
					if (fieldValue != null)
					{
						MethodInfo methodInfo = fieldValue.GetType().GetMethod("Clear");
						if (methodInfo != null)
						{
							methodInfo.Invoke(fieldValue, null);
						}
					}
				}
			}
		}

		private static SerializableStringDictionary HandleMementoData(SettingsPropertyValue setting)
		{
			SerializableStringDictionary value = ((SerializableStringDictionary)setting.PropertyValue).Clone();

			// ToList takes a snapshot, so entries can be removed or replaced while the loop runs.
			foreach (KeyValuePair<string, string> mementoSetting in value.ToList())
			{
				// Here we filter out only known settings we don't care about syncing.
				if ((mementoSetting.Key.Contains("_SavedDialogState")) ||
					(ignoredSettings.Contains(mementoSetting.Key)))
				{
					value.Remove(mementoSetting.Key);
					continue;
				}

				// A null type name, for example when the key has no dot, leaves the entry
				// unchanged.
				string typeName = GetTypeName(mementoSetting);
				if (typeName == null)
				{
					continue;
				}

				// A bare name is looked up in the calling assembly and the core library first,
				// then in ParatextBase and ParatextData. An entry with no matching type is kept as
				// it is.
				Type tymp = Type.GetType(typeName);
				if (tymp == null)
				{
					tymp = Type.GetType(typeName + ", ParatextBase");
				}

				if (tymp == null)
				{
					tymp = Type.GetType(typeName + ", ParatextData");
				}

				if (tymp == null)
				{
					Trace.TraceWarning("Unable to find type for user setting: " + mementoSetting.Key);
					continue;
				}

				// Entries whose XML does not deserialize keep their original text.
				object memento = Memento.FromXmlString(tymp, mementoSetting.Value);
				if (memento != null)
				{
					// Clean up the field values of this object if it needs it
					CleanFieldValues(tymp, memento);

					value[mementoSetting.Key] = Memento.ToXmlString(tymp, memento, false, true);
					continue;
				}
			}

			return value;
		}

		/// <summary>
		/// Joins the key's namespace, up to and including its last dot, with the XML root element's
		/// name. Example: key A.B.Win with value &lt;?xml version="1.0"?&gt;&lt;WinMemento
		/// x="1"&gt; gives ns A.B. and typeName WinMemento, so the result is A.B.WinMemento.
		/// </summary>
		private static string GetTypeName(KeyValuePair<string, string> mementoSetting)
		{
			int nsIndex = mementoSetting.Key.LastIndexOf('.');
			if (nsIndex == -1)
			{
				return null;
			}

			string ns = mementoSetting.Key.Substring(0, nsIndex + 1);
			bool useXmlVersion = mementoSetting.Value.StartsWith("<?xml ", StringComparison.OrdinalIgnoreCase);
			// When the value begins with an XML declaration, the search starts after its opening
			// '<', so the next '<' found is the root element's.
			int typeNameIndex = mementoSetting.Value.IndexOf('<', useXmlVersion ? 1 : 0);
			if (typeNameIndex == -1)
			{
				return null;
			}

			// The element name ends at the first space or '>' after its '<'. When neither occurs,
			// the name cannot be isolated and null is returned.
			int lt = mementoSetting.Value.IndexOfAny(new[] { ' ', '>' }, typeNameIndex);
			if (lt == -1)
			{
				return null;
			}

			int ws = typeNameIndex + 1;
			string typeName = mementoSetting.Value.Substring(ws, lt - ws);
			// SendReceiveMemento always maps to Paratext.Data.Repository, whatever namespace the
			// key carries.
			if (typeName == "SendReceiveMemento") // should be in ParatextData namespace
			{
				return "Paratext.Data.Repository." + typeName;
			}
			return ns + typeName;
		}
	}
}

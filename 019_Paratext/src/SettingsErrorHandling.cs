using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Data;
using Paratext.Properties;
using PtxUtils;
using SIL.IO;
using static System.String;

namespace Paratext
{
	internal static class SettingsErrorHandling
	{
		/// <summary>
		/// Cached after the first lookup, so later calls reuse the same path even if the
		/// configuration becomes readable or unreadable afterwards.
		/// </summary>
		private static string _userconfigFilePath;
		public static string UserConfigFilePath
		{
			get
			{
				if (_userconfigFilePath != null)
				{
					return _userconfigFilePath;
				}
				try
				{
					// This throws ConfigurationErrorsException when the user configuration is
					// corrupt or empty.
					return _userconfigFilePath =
						ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
				}
				catch (ConfigurationErrorsException e)
				{
					// The exception's Filename still names the bad file, so restore and delete can
					// find it.
					return _userconfigFilePath = e.Filename;
				}
			}
		}

		/// <summary>
		/// The backup sits next to user.config with ".backup" appended.
		/// </summary>
		private static string UserConfigFileBackupPath => UserConfigFilePath + ".backup";

		/// <summary>
		/// Copies user.config to its backup location if it exists.
		/// </summary>
		public static void BackupUserConfig()
		{
			// Any failure, including the path lookup, is ignored and leaves the previous backup
			// untouched.
			ErrorUtils.IgnoreErrors("Getting user.config file is not critical", () =>
			{
				string userconfigFilePath = UserConfigFilePath;       // could throw
				string userconfigFileBackuPath = UserConfigFileBackupPath;

				//
				// Backup the file because XmlExceptionHandler can reset user.config.  We want the last good one not the
				// blank one so this is important.
				//
				if (File.Exists(userconfigFilePath))
				{
					// Overwrite is on, so the backup always holds the most recent copy taken.
					RobustFile.Copy(userconfigFilePath, userconfigFileBackuPath, true);
				}
			});
		}

		/// <summary>
		/// Restores user.config from its backup if requested and possible; otherwise deletes the program and user
		/// settings. Exits the program in both cases.
		/// </summary>
		public static void ResetSettingsAndExit(bool restoreUserConfigFromBackup)
		{
			Trace.TraceWarning("ResetSettingsAndExit deleting all settings = {0}", !restoreUserConfigFromBackup);
			//
			// If the user.config is empty or corrupt, then try restoring the previous one and then displaying a message
			// asking the user to restart so that will get picked up.
			//
			if (restoreUserConfigFromBackup && RestoreUserConfigFromBackup())
			{
				MessageBox.Show(
					"A problem was found and your Paratext settings were reset to a previous working version.\r\n\r\nThe help topic \"How do I reset Paratext?\" mentions some settings that might need to be reselected.",
					"Paratext", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Exit immediately so the restored file is read on the next start and the deletion
				// below never runs.
				Environment.Exit(0);
			}

			//
			// Otherwise, wipe out everything and show a message that the settings will be deleted.
			//
			MessageBox.Show(
				"A problem was found and your Paratext settings will be deleted.\r\n\r\nThe help topic \"How do I reset Paratext?\" mentions some settings that might need to be reselected.",
				"Paratext", MessageBoxButtons.OK, MessageBoxIcon.Error);

			// Forced deletion, because a corrupt user.config keeps throwing on the friendly Reset.
			ResetProgramSettings(forceDeleteProgramSettings: true);
			ResetUserSettings();
			Environment.Exit(0);
		}

		/// <summary>
		/// Resets the program and user settings. If that fails, the settings are deleted and the program exits.
		/// </summary>
		public static void ResetSettingsAndContinue(bool forceDeleteProgramSettings = false)
		{
			// Program settings are reset before user data. Any exception from either falls back to
			// deleting everything and exiting.
			try
			{
				ResetProgramSettings(forceDeleteProgramSettings);
				ResetUserSettings();
			}
			catch (Exception)
			{
				//
				// If we encounter an exception here, it's definately a problem we can't recover from so display a message
				// and exit.
				//
				ResetSettingsAndExit(false);
			}
		}

		/// <summary>
		/// Returns false if reading a single setting throws. The value read is discarded.
		/// </summary>
		public static bool CanUserSettingsBeRead()
		{
			try
			{
				// we don't care about the value, but simply reading the setting is all that is needed for reconciliation/upgrading
				var _ = Settings.Default.RegExPalFormSize;
			}
			catch (Exception e)
			{
				//
				// A common cause in this case is a ConfigurationException - user.config is empty
				//
				Trace.TraceError(e.Message);
				return false;
			}
			return true;
		}

		/// <summary>Paratext User setting data only.</summary>
		private static void ResetUserSettings()
		{
			DeleteSettingsDir(Path.Combine(ParatextInfo.AppDataFolder, "TNE"));

			//
			// Delete caches in case they were corrupted and doing so will bring some relief.
			//
			DeleteSettingsDir(Path.Combine(ParatextInfo.AppDataFolder, "ParatextUpdate"));
			// Moved aside with a 14-digit timestamp suffix instead of deleted. A second move
			// within the same second collides, and that error is ignored.
			BackupAndDeleteSettingsFileOrDir(Path.Combine(ParatextInfo.AppDataFolder, "LocData"));
			BackupAndDeleteSettingsFileOrDir(Path.Combine(ParatextInfo.AppDataFolder, "HelpData.xml"));
			DeleteSettingsFile(Path.Combine(ParatextInfo.AppDataFolder, "UsageData.xml"));

			//
			// Delete the SQLite caches.
			//
			foreach (string sqliteFile in Directory.EnumerateFiles(ParatextInfo.AppDataFolder, "*.sqlite"))
			{
				DeleteSettingsFile(sqliteFile);
			}

			//
			// Delete the files used by the Chromium browsing engine that we launch inside Paratext
			//
			foreach (string sqliteFile in Directory.EnumerateFiles(ParatextInfo.AppDataFolder, "cookies.*"))
			{
				DeleteSettingsFile(sqliteFile);
			}
			foreach (string sqliteFile in Directory.EnumerateFiles(ParatextInfo.AppDataFolder, "places.*"))
			{
				DeleteSettingsFile(sqliteFile);
			}
			foreach (string sqliteFile in Directory.EnumerateFiles(ParatextInfo.AppDataFolder, "webappsstore.*"))
			{
				DeleteSettingsFile(sqliteFile);
			}

			DeleteSettingsDir(Path.Combine(ParatextInfo.AppDataFolder, "Cache"));
			DeleteSettingsDir(Path.Combine(ParatextInfo.AppDataFolder, "startupCache"));
			// Recreate the localization folder after LocData was moved away.
			Program.InitializeLocalizationDir();
		}

		/// <summary>
		/// Try to copy the user.conf file from backup to output directory. It deletes the backup file too. If this is done
		/// properly then the program will be usable on next start.
		/// </summary>
		private static bool RestoreUserConfigFromBackup()
		{
			Trace.TraceWarning("RestoreUserConfigFromBackup");
			string userconfigFilePath = UserConfigFilePath;
			string userconfigFilePathBackup = UserConfigFileBackupPath;

			if (!File.Exists(userconfigFilePathBackup))
			{
				return false;
			}

			try
			{
				// Keep the current file as ".deleted" before overwriting it. If either copy
				// throws, for example because user.config is missing, this returns false and the
				// caller deletes all settings.
				RobustFile.Copy(userconfigFilePath, userconfigFilePath + ".deleted", true);
				RobustFile.Copy(userconfigFilePathBackup, userconfigFilePath, true);
			}
			catch
			{
				// Can't restore
				return false;
			}

			//
			// remove the backup userconfigFilePathBackup that we just copied.
			//
			ErrorUtils.IgnoreErrors("Deletion of backup file is not critical", () =>
				{
					// Reached only after both copies succeeded. A failed delete still reports
					// success.
					File.Delete(userconfigFilePathBackup);          // could throw
				});
			return true;
		}

		/// <summary>Called from ResetSettingsAndContinue and ResetSettingsAndExit.</summary>
		private static void ResetProgramSettings(bool forceDeleteProgramSettings)
		{
			if (!forceDeleteProgramSettings)
			{
				//
				// If the settings can't be read because the user.config file is empty then it will continue to
				// throw an exception.  That is why we need deleteProgramSettings to work; which takes it beyond the
				// if statement under here.
				//
				try
				{
					//
					// This is an effort to try the friendly way first. It can fail and then we delete the directory and try
					// again below.
					//
					Settings.Default.Reset();
					Base.SharedSettings.Settings.Default.Reset();
				}
				catch
				{
					// Fall through to deleting the settings directories.
					forceDeleteProgramSettings = true;
				}
			}

			if (forceDeleteProgramSettings)
			{
				// Two levels above user.config. Every subdirectory there is deleted, including the
				// one holding user.config. Files directly in it are kept.
				string settingsDir = Path.GetDirectoryName(Path.GetDirectoryName(UserConfigFilePath));
				foreach (var dir in Directory.EnumerateDirectories(settingsDir))
				{
					//
					// We don't care if some directories inside Paratext can't be deleted.
					//
					DeleteSettingsDir(dir);
				}

				//
				// If they delete the directory above, they likely will not be readable at this point, so we will try
				// resetting them again.
				//
				ErrorUtils.IgnoreErrors("Resetting Paratext settings is not critical", () =>
				{
					// Each Reset is wrapped separately so a failure in the first does not skip the
					// second.
					Settings.Default.Reset();
				});

				ErrorUtils.IgnoreErrors("Resetting Paratext settings is not critical", () =>
				{
					Base.SharedSettings.Settings.Default.Reset();
				});
			}
		}

		private static void BackupAndDeleteSettingsFileOrDir(string path)
		{
			ErrorUtils.IgnoreErrors("Backup up settings is not critical", () =>
				{
					if (File.Exists(path) || Directory.Exists(path))
					{
						Directory.Move(path, path + ".backup." + DateTime.Now.ToString("yyyyMMddHHmmss"));
					}
				});
		}

		private static void DeleteSettingsDir(string settingsDir)
		{
			ErrorUtils.IgnoreErrors("Deleting settings directory is not critical", () =>
				{
					if (Directory.Exists(settingsDir))
					{
						Directory.Delete(settingsDir, true);
					}
				});
		}

		private static void DeleteSettingsFile(string settingsFile)
		{
			try
			{
				// Unlike the other helpers, failures are logged. Flush is skipped when an
				// exception is thrown.
				Trace.TraceInformation("Deleting settings file {0}", settingsFile);
				if (File.Exists(settingsFile))
				{
					RobustFile.Delete(settingsFile);
				}
				Trace.Flush();
			}
			catch (Exception e)
			{
				// ignore errors
				Trace.TraceError(e.Message);
			}
		}
	}
}

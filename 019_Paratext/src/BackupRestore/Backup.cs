/*
 * Writes a project's files into a new zip archive, optionally with the encoding converter file,
 * and appends a summary to a shared backup log. BackupScrText saves pending changes, validates the
 * target, then opens one zip update that AddProjectFiles fills by walking the project folder. The
 * update is committed and the zip closed before any temporary files produced by the content
 * override are deleted. Resource projects get no project files and no log entry.
 */
using ICSharpCode.SharpZipLib.Zip;
using NetLoc;
using Paratext.Base;
using Paratext.Base.Encodings;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Repository;
using Paratext.FileMenu;
using PtxUtils;
using SIL.Scripture;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Text;

namespace Paratext.BackupRestore
{
	public static class Backup
	{
		/// <summary>
		/// Matched against the lowercased path relative to the project folder, so only these names
		/// at the project root are skipped, in any letter case.
		/// </summary>
		private static readonly List<string> filesToIgnore = new List<string>
		{
			"unique.id".ToLowerInvariant(),
			"license.json".ToLowerInvariant(),
		};

		/// <summary>
		/// Takes the first 16 characters of the round-trip format, which keep the date, hours and
		/// minutes and drop seconds and offset, then swaps the T separator for @.
		/// </summary>
		public static string DateStr => DateTime.Now.ToString("o").Substring(0, 16).Replace("T", "@");

		public static string BackupLogFile => Path.Combine(ScrTextCollection.SettingsDirectory, "Backup.txt");

		[Flags]
		public enum IncludeFiguresFlags
		{
			None = 0,
			LocalFigures = 1,
			Figures = 2,
		}

		public const string fileExtension = ".zip";

		public static void BackupScrText(ScrText scrText, string destFileSpec, string destFolder, BookSet selectedBooks,
			IncludeFiguresFlags includeFiguresFlags, string description, bool includeEncodingInfo,
			Func<ProjectFileClassifier, bool> filterWithProjectFileWhitelist = null,
			Func<ScrText, string, string> overrideFileContents = null)
		{
			// If pending changes can't be saved, nothing is written and the caller gets no error.
			var success = scrText.PersistChanges(false);
			if (!success)
			{
				return;
			}

			if (!destFileSpec.EndsWith(fileExtension, StringComparison.OrdinalIgnoreCase))
				destFileSpec += fileExtension;
			// May throw for a bad path or an unwritable folder; returns false only when the user
			// declines to overwrite an existing file.
			if (!ValidateDestFileAndFolder(destFileSpec, destFolder))
				return;

			var zipFile = ICSharpCode.SharpZipLib.Zip.ZipFile.Create(destFileSpec);

			zipFile.BeginUpdate();
			zipFile.SetComment(description);

			var tempFilesToRemove = new List<string>();

			var scriptureProject = !scrText.IsResourceProject;
			var backupLogEntryNeeded = scriptureProject && AddProjectFiles(scrText, selectedBooks, includeFiguresFlags, zipFile, filterWithProjectFileWhitelist,
				overrideFileContents, tempFilesToRemove);

			if (includeEncodingInfo &&
				scrText.Settings.TranslationInfo.Type == ProjectType.TransliterationWithEncoder)
			{
				var converter = new EncodingConverter { SelectedConverter = scrText.Settings.EncodingConverter };
				var converterFile = converter.ConverterFile;
				// The converter file is stored at the zip root under its bare name and is skipped
				// when an entry of that name already exists.
				if (File.Exists(converterFile) && zipFile.GetEntry(Path.GetFileName(converterFile)) == null)
				{
					zipFile.Add(converterFile, Path.GetFileName(converterFile));
				}
			}

			if (backupLogEntryNeeded)
				WriteBackupLogEntry(scrText, selectedBooks, destFileSpec, description);

			zipFile.CommitUpdate();
			zipFile.Close();

			// Overridden content comes as temporary paths that the zip reads while committing, so
			// they are removed only after Close; a failed delete is ignored.
			foreach (string tempFile in tempFilesToRemove)
				ErrorUtils.IgnoreErrors("Deleting temporary file isn't critical", () => File.Delete(tempFile));
		}

		private static bool AddProjectFiles(ScrText scrText, BookSet selectedBooks,
			IncludeFiguresFlags includeFiguresFlags,
			ICSharpCode.SharpZipLib.Zip.ZipFile zipFile,
			Func<ProjectFileClassifier, bool> filterWithProjectFileWhitelist,
			Func<ScrText, string, string> overrideFileContents, List<string> tempFilesToRemove)
		{
			bool filesAdded = false;

			foreach (var filePath in Directory.EnumerateFiles(scrText.Directory, "*.*", SearchOption.AllDirectories))
			{
				var relFilePath = FileUtils.RelativeFileName(scrText.Directory, filePath);
				var relFilePathLower = relFilePath.ToLowerInvariant();
				if (!filesToIgnore.Contains(relFilePathLower))
				{
					var info = ProjectFileClassifier.Get(relFilePath, scrText, false);
					// Book files go in when their book is selected; other project files go in when
					// no whitelist is given or it accepts them.
					var addFile = info.IsProjectFile && ((info.FileType != ProjectFileType.Book &&
						(filterWithProjectFileWhitelist == null || filterWithProjectFileWhitelist(info))) ||
						selectedBooks.IsSelected(info.BookNum));

					// Figure files are dropped here, and only the figure-flag check below can put
					// them back.
					if (includeFiguresFlags.HasFlag(IncludeFiguresFlags.None) &&
						info.FileType == ProjectFileType.Figure)
					{
						addFile = false;
					}

					// Figures adds every figure file; LocalFigures adds anything directly in
					// local/figures, even if it was filtered out above.
					if ((includeFiguresFlags.HasFlag(IncludeFiguresFlags.Figures) &&
						info.FileType == ProjectFileType.Figure) ||
						(includeFiguresFlags.HasFlag(IncludeFiguresFlags.LocalFigures) &&
						PathContainsLocalFiguresDirectory(relFilePathLower)))
					{
						addFile = true;
					}

					if (addFile)
					{
						string sourcePathToAddInZip = overrideFileContents != null? overrideFileContents(scrText, filePath): filePath;
						zipFile.Add(sourcePathToAddInZip, relFilePath);
						if (sourcePathToAddInZip != filePath)
							tempFilesToRemove.Add(sourcePathToAddInZip);
						filesAdded = true;
					}
				}
			}
			return filesAdded;
		}

		/// <summary>
		/// True only for a file sitting directly in local/figures; either slash style is accepted,
		/// but files in deeper subfolders don't match.
		/// </summary>
		private static bool PathContainsLocalFiguresDirectory(string relFilePath)
		{
			var filePathLower = relFilePath.ToLowerInvariant();
			return Path.GetDirectoryName(filePathLower)
				.Replace('\\', Path.DirectorySeparatorChar)
				.Replace('/', Path.DirectorySeparatorChar)
				.Equals(Path.Combine("local", "figures"));
		}

		private static bool ValidateDestFileAndFolder(string destFileSpec, string destFolder)
		{
			if (!FileUtils.FileSpecIsValid(destFileSpec))
				throw new Exception(string.Format(Localizer.Str("Backup_1", "Invalid folder or filename: {0}"), destFileSpec));

			// The existing file is deleted once the user confirms, before the folder is checked
			// for write access.
			if (File.Exists(destFileSpec))
			{
				bool doDelete =
					Alert.Show(string.Format(Localizer.Str("Backup_2", "The backup file already exists. OK to delete it: {0}?"),
					destFileSpec), Localizer.Str("Backup_3", "Overwrite Warning"), AlertButtons.OKCancel) != AlertResult.Cancel;

				if (!doDelete)
					return false;

				FileUtils.SHDeleteFile(destFileSpec);
			}

			if (!FileUtils.FolderIsWritable(destFolder))
			{
				throw new Exception(string.Format(
					Localizer.Str("Backup_4", "Cannot write to folder: {0}\nDo you have access rights to it?"), destFolder));
			}

			return true;
		}

		private static void WriteBackupLogEntry(ScrText scrText, BookSet selectedBooks, string destFileSpec, string description)
		{
			string info = "BACKUP: " + DateStr +
						"\r\n\tBackup Description: " + description +
						"\r\n\tBackup Project: " + scrText.Name +
						"\r\n\tBooks: " + BookSetX.Summary(selectedBooks) +
						"\r\n\tFilename: " + destFileSpec +
						"\r\n\r\n";

			File.AppendAllText(BackupLogFile, info, Encoding.UTF8);
		}
	}
}

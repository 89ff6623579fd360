/*
 * Reads a backup zip and restores its project files into a new or existing project. The
 * constructor loads the archive's settings and wraps every project-file entry as a source
 * RestoreZipMember. Setting ScrTextDestination pairs each one with a destination member read from
 * disk, so callers can compare files and pick them through RestoreThisFile before PerformRestore.
 * PerformRestore copies the selected files under a whole-project write lock, then migrates and
 * registers the project. The zip stays open until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using NetLoc;
using Paratext.Data;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Repository;
using Paratext.Data.Users;
using Paratext.FileMenu;
using Paratext.Migration;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.BackupRestore
{
	public class Restorer : IDisposable
	{
		private readonly ZipFile zipFile;
		private readonly bool isLegacyProjectBackup;

		private readonly List<RestoreFileInfo> filesInZip = new List<RestoreFileInfo>();
		private readonly ProjectSettings settings;

		private ScrText scrTextDestination;

		public Restorer(string filePath)
		{
			zipFile = new ZipFile(filePath, null);
			string tempFolder = Path.GetFileNameWithoutExtension(filePath);
			// The settings are read through a zip-backed file manager named after the archive
			// file, and must exist before the entries are classified, since each classifier is
			// built from them.
			using (var zipFileManager = new SimpleZipFileManager(zipFile, tempFolder))
			{
				settings = new ProjectSettings(zipFileManager, true);
			}

			foreach (var zipMemberFile in zipFile.Cast<ZipEntry>().Where(ze => !ze.IsDirectory))
			{
				var restoreFileInfo = new RestoreFileInfo();
				restoreFileInfo.SourceFile = RestoreZipMember.CreateSourceRestoreZipMember(zipFile, zipMemberFile, settings);
				if (restoreFileInfo.SourceFile.Classifier.IsProjectFile)
					filesInZip.Add(restoreFileInfo);

				// Set from every entry, including ones not kept as project files.
				isLegacyProjectBackup |= restoreFileInfo.SourceFile.Classifier.IsLegacyFile;
			}
		}

		/// <summary>
		/// When overwriting an existing project, its identity, language, version and file-naming
		/// settings stay as they are.
		/// </summary>
		private static readonly List<string> paramsNotToCopyWhenOverwriting = new List<string>
		{
			Setting.Name.ToString(),
			Setting.Guid.ToString(),
			Setting.Language.ToString(),
			Setting.LanguageID.ToString(),
			Setting.MajorVersion.ToString(),
			Setting.FileNamePrePart.ToString(),
			Setting.FileNamePostPart.ToString(),
			Setting.FileNameForm.ToString(),
			Setting.FileNameBookNameForm.ToString(),
			Setting.ChapterVerseSeparator.ToString(),
			"Directory",
		};

		/// <summary>
		/// A new project still takes the backup's name, GUID and language; only file naming, the
		/// chapter-verse separator and Directory are left out.
		/// </summary>
		private static readonly List<string> paramsNotToCopyWhenNew = new List<string>
		{
			Setting.FileNamePrePart.ToString(),
			Setting.FileNamePostPart.ToString(),
			Setting.FileNameForm.ToString(),
			Setting.FileNameBookNameForm.ToString(),
			Setting.ChapterVerseSeparator.ToString(),
			"Directory",
		};

		public void Dispose()
		{
			zipFile.Close();
		}

		public ProjectSettings SourceSettings => settings;

		public bool IsLegacyProjectBackup => isLegacyProjectBackup;

		public HexId ProjectGuid => settings.Guid;

		public string ProjectName => settings.Name;

		public string FilePath => zipFile.Name;

		public string Comment => zipFile.ZipFileComment;

		public List<RestoreFileInfo> AllFiles => filesInZip;

		public int SelectedCount => filesInZip.Count(zdf => zdf.RestoreThisFile);

		public ScrText ScrTextDestination
		{
			get => scrTextDestination;

			set
			{
				scrTextDestination = value;
				// Each assignment rebuilds every destination member, rereading the matching file
				// from the new project's folder; a null project gives members with no settings.
				foreach (RestoreFileInfo zipMember in filesInZip)
				{
					zipMember.DestinationFile =
						RestoreZipMember.CreateDestRestoreZipMember(zipMember.SourceFile, scrTextDestination);
				}
			}
		}

		public bool PerformRestore()
		{
			var paramsNotToCopy = paramsNotToCopyWhenOverwriting;
			// With no destination chosen, a new project folder is made from the backup's name.
			if (ScrTextDestination == null)
				ScrTextDestination = CreateScrTextDestination();
			else if (IsLegacyProjectBackup)
			{
				// Legacy backups cannot store the MinParatextDataVersion in Settings.xml because
				// it didn't exist then, so make sure it isn't already set from a previous edition
				// of the project.
				ScrTextDestination.Settings.MinParatextDataVersion = ParatextInfo.MinSupportedParatextDataVersion;
				// A copy is extended so the shared static list isn't changed.
				paramsNotToCopy = new List<string>(paramsNotToCopyWhenOverwriting);
				paramsNotToCopy.Add(Setting.MinParatextDataVersion.ToString());
				paramsNotToCopy.Add(Setting.TranslationType.ToString());
				paramsNotToCopy.Add(Setting.VersionInfoTranslationType.ToString());
			}

			var scope = WriteScope.EntireProject(ScrTextDestination);
			var writeLock = WriteLockManager.Default.ObtainLock(scope);
			// Throws when the project is locked elsewhere, before any file is touched.
			if (writeLock == null)
				throw new LockNotObtainedException(ScrTextDestination.Name);
			try
			{
				foreach (RestoreFileInfo restoreFileInfo in filesInZip.Where(rfi => rfi.RestoreThisFile))
				{
					// Settings are merged into the live settings object using the exclusion list
					// rather than written as a file, and are saved with the project below.
					if (restoreFileInfo.SourceFile.Classifier.FileType == ProjectFileType.ProjectSettings)
						settings.CopySettingsTo(ScrTextDestination.Settings, paramsNotToCopy);
					else
						restoreFileInfo.RestoreFile(IsLegacyProjectBackup);
				}

				ScrTextDestination.Save();
			}
			finally
			{
				writeLock.Release();
			}

			VersioningManager.EnsureHasGuid(ScrTextDestination);

			// A failed migration returns false after the files are already written, and the
			// project isn't added to the collection.
			if (ScrTextDestination.NeedsMigration && !PTMigration.MigrateWithErrorHandling(ScrTextDestination, true))
				return false;

			ScrTextCollection.Add(ScrTextDestination);

			// A second lock is taken only to release it with notification, so listeners learn of
			// the restored project; if it can't be obtained, no notification is sent.
			writeLock = WriteLockManager.Default.ObtainLock(scope);
			if (writeLock != null)
				writeLock.ReleaseAndNotify();

			return true;
		}

		private ScrText CreateScrTextDestination()
		{
			var projFolder = Path.Combine(ScrTextCollection.SettingsDirectory, ProjectName);
			// Rejects backup names that resolve outside the settings folder; for example, a name
			// of ..\Other under C:\PT gives C:\Other, which doesn't start with C:\PT\.
			if (!IsInsideFolder(ScrTextCollection.SettingsDirectory, projFolder))
				throw new Exception(Localizer.Str("Restorer_1", "Cannot create:") + " " + projFolder);
			if (!FileUtils.CreateFolder(projFolder))
				throw new Exception(Localizer.Str("Restorer_1", "Cannot create:") + " " + projFolder);
			if (!FileUtils.FolderIsWritable(projFolder))
				throw new Exception(string.Format(Localizer.Str("Restorer_2", "Cannot write to folder:") + " {0}.\n" + Localizer.Str("Restorer_3", "Do you have access rights to it?"), projFolder));

			var destScrText = new ScrText(RegistrationInfo.DefaultUser);
			destScrText.Name = ProjectName;
			settings.CopySettingsTo(destScrText.Settings, paramsNotToCopyWhenNew);
			return destScrText;
		}

		private static bool IsInsideFolder(string baseFolder, string path)
		{
			// The separator appended to the base keeps a sibling such as C:\PT2 from passing as
			// inside C:\PT; an empty base means the current directory.
			string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder)
				.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
		}
	}

	#region RestoreZipMember
	public class RestoreZipMember : IGetText
	{
		#region Data members
		private ProjectFileClassifier classifier;
		private ZipFile zipFile;
		private ZipEntry zipEntry;
		private uint crc;
		#endregion

		public static RestoreZipMember CreateSourceRestoreZipMember(ZipFile zipFile, ZipEntry zipEntry, ProjectSettings settings)
		{
			RestoreZipMember member = new RestoreZipMember();
			member.classifier = ProjectFileClassifier.Get(zipEntry.Name, settings, true);
			member.classifier.ModificationDateTime = zipEntry.DateTime;
			member.zipFile = zipFile;
			member.zipEntry = zipEntry;
			// The stored entry CRC is kept so the CRC property can answer without reading the
			// entry's data.
			member.crc = (uint)zipEntry.Crc;
			return member;
		}

		public static RestoreZipMember CreateDestRestoreZipMember(RestoreZipMember zmem, ScrText scrText)
		{
			RestoreZipMember member = new RestoreZipMember();
			member.classifier = ProjectFileClassifier.Get(zmem.FileName, zmem.BookNum, false);
			member.classifier.Settings = scrText?.Settings;
			member.classifier.Read();		// read in the file that is already on the disk (for display)
			return member;
		}

		#region Properties
		#region ModificationDateTime

		public DateTime ModificationDateTime => classifier.ModificationDateTime;
		#endregion

		#region CRC
		public uint CRC
		{
			get
			{
				// A zero CRC is treated as not yet known; evaluating Data loads the entry for
				// source members, while destination members use the file read from disk.
				if (crc == 0 && Data != null)
					crc = CalculateCRC.ByteArrayCRC(Data);
				return crc;
			}
		}
		#endregion

		#region Data
		public byte[] Data
		{
			get
			{
				EnsureDataLoadedFromZip();
				return classifier.Data;
			}
		}
		#endregion

		#region FileTitle
		public string FileTitle => classifier.FileTitle;
		#endregion

		#region FileVersion
		public FileVersion FileVersion => classifier.FileVersion;
		#endregion

		#region CanViewDifferences
		public bool CanViewDifferences => classifier.CanViewDifferences;

		#endregion

		#region BookNum
		public int BookNum => classifier.BookNum;
		#endregion

		#region Rank
		public int Rank => classifier.Rank;
		#endregion

		#region FileName
		public string FileName => classifier.FilePath;
		#endregion

		#region Classifier
		public ProjectFileClassifier Classifier => classifier;
		#endregion
		#endregion

		#region Implementation of IGetText
		public string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
		{
			EnsureDataLoadedFromZip();
			// Ignores the reference and flags and returns the whole file's text, or an empty
			// string when there is none.
			return classifier.Text ?? "";
		}

		public event EventHandler<TextChangedEventArgs> TextChanged
		{
			// Zip contents never change, so handlers are discarded.
			add { }
			remove { }
		}
		#endregion

		#region Methods
		public void EnsureDataLoadedFromZip()
		{
			// Destination members have no zip entry, and data already present is never reloaded.
			if (classifier.Data != null || zipEntry == null)
				return;
			// The buffer is sized from the entry's uncompressed size.
			byte[] data = new byte[zipEntry.Size];
			using (Stream zipEntryStream = zipFile.GetInputStream(zipEntry))
				zipEntryStream.Read(data, 0, (int)zipEntry.Size);
			classifier.Data = data;
		}
		#endregion

		#region Overrides
		public override string ToString()
		{
			return classifier.FilePath;
		}
		#endregion
	}
	#endregion
}

/*
 * Moves each SafeMode_*.xml file from the settings SafeMode folder into a SimplifiedUi folder,
 * renamed for the user its name holds, then deletes the old folder. Defining TRACE compiles in the
 * Trace calls.
 */
#define TRACE

using System.Diagnostics;
using System.IO;
using Paratext.Base.SafeMode;
using PtxUtils.Files;
using SIL.IO;

namespace Paratext.SimplifiedMenusMigrator
{
	public static class SafeModeToSimplifiedMenusMigrator
	{
		private const string oldSafeModeDirName = "SafeMode";
		private const string oldSafeModeUserFilePrefix = "SafeMode_";
		private const string oldSafeModeFileFilter = "SafeMode_*.xml";

		private static readonly string oldSafeModeDir = Path.Combine(Paratext.Data.ScrTextCollection.SettingsDirectory, oldSafeModeDirName);
		private static readonly string newSimplifiedMenusDir = Path.Combine(Paratext.Data.ScrTextCollection.SettingsDirectory, "SimplifiedUi");

		public static void Migrate()
		{
			// Once a run succeeds, the old folder is gone, so later calls return here.
			if (!Directory.Exists(oldSafeModeDir))
				return;

			Trace.TraceInformation("Migrating SafeMode files to SimplifiedMenus...");
			try
			{
				MoveFilesInMainFolder();

				Trace.TraceInformation("Finished migrating SafeMode files to SimplifiedMenus");
			}
			catch (IOException ex)
			{
				// An IOException stops the loop partway: files already moved stay moved, and the
				// old folder remains for the next call.
				Trace.TraceWarning(ex.ToString());
			}
		}

		private static void MoveFilesInMainFolder()
		{
			if (!Directory.Exists(newSimplifiedMenusDir))
				Directory.CreateDirectory(newSimplifiedMenusDir);

			foreach (var file in DirectoryExtensions.GetFiles(oldSafeModeDir, oldSafeModeFileFilter))
			{
				var englishName = SafeModeManager.GetUserNameFromFile(file, oldSafeModeUserFilePrefix);
				// A file that yields no user name is not moved and is removed with the folder
				// below.
				if (!string.IsNullOrEmpty(englishName))
				{
					var newFileName = Path.Combine(newSimplifiedMenusDir, Paratext.Data.SafeMode.SafeModeManagerBase.GetFileNameForUser(englishName));
					// An existing target is deleted first, so the moved file replaces it.
					if (File.Exists(newFileName))
						RobustFile.Delete(newFileName);

					RobustFile.Move(file, newFileName);
				}
			}

			// Delete everything in the old folder to get rid of any remaining files.
			if (Directory.Exists(oldSafeModeDir))
				Directory.Delete(oldSafeModeDir, true);
		}
	}
}

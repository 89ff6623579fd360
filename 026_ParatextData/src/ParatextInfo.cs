using System;
using System.IO;
using System.Reflection;

namespace Paratext.Data
{
	/// <summary>
	/// Kind of release of the running program (shown in the main window caption).
	/// </summary>
	public enum VersionReleaseType
	{
		Production,
		Beta,
		Beta_Candidate,
		Alpha
	}

	/// <summary>
	/// Information about the running program: where it is installed, where it keeps its data,
	/// its version and the project data versions it supports.
	/// </summary>
	public static class ParatextInfo
	{
		/// <summary>Project data version of projects that every supported program can read.</summary>
		public const int MinSupportedParatextDataVersion = 1;
		public const int MinParatextVersionSupportingUsfm3 = 2;
		public const int MinParatextVersionSupportingWhitespaceAndInvisibleChars = 3;
		public const int MinParatextVersionSupportingLeftToRightMarks = 4;
		public const int MinParatextVersionSupportingStageByChapter = 5;
		public const int MinParatextVersionSupportingAdjacentAdditionsOrdering = 6;
		public const int MinParatextVersionSupportingFirstTaskDependingOnPreviousStage = 7;
		/// <summary>Highest project data version this program reads.</summary>
		public const int MaxSupportedParatextDataVersion = 7;

		private static string appDataFolder;

		/// <summary>
		/// Folder holding the program files (the folder of the running assembly).
		/// </summary>
		public static string BaseFolder
		{
			get { return Path.GetDirectoryName(typeof(ParatextInfo).Assembly.Location); }
		}

		/// <summary>
		/// Folder where the program keeps its per-user data. Created when first asked for.
		/// </summary>
		public static string AppDataFolder
		{
			get
			{
				if (appDataFolder == null)
				{
					string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Paratext");
					if (!Directory.Exists(folder))
					{
						Directory.CreateDirectory(folder);
						AppDataCreated = true;
					}
					appDataFolder = folder;
				}
				return appDataFolder;
			}
		}

		/// <summary>True when this run created the app data folder (first run for this user).</summary>
		public static bool AppDataCreated { get; private set; }

		public static Version ParatextVersion
		{
			get { return Assembly.GetEntryAssembly()?.GetName().Version ?? typeof(ParatextInfo).Assembly.GetName().Version; }
		}

		public static VersionReleaseType VersionReleaseType
		{
			get { return VersionReleaseType.Production; }
		}

		public static string ParatextTitleWithVersion
		{
			get { return "Paratext " + ParatextVersion.ToString(2); }
		}

		public static string VersionInfoString
		{
			get { return "Paratext " + ParatextVersion.ToString(3); }
		}
	}
}

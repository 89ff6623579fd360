using System;
using System.IO;
using CBUtilities.Data;
using PtxUtils;

namespace CBUtilities
{
	/// <summary>
	/// Application-wide values of the Concordance Builder and the Names Index Tool.
	/// </summary>
	public static class CBGlobal
	{
		public static bool IsConcordanceBuilder;
		public static bool IsNamesIndexBuilder;
		public static string AppVersion = "";

		/// <summary>
		/// The index that was last opened or created.
		/// </summary>
		public static IndexData CurrentIndex;

		public static LogTraceListener Logger;

		public static string ApplicationName
		{
			get { return IsNamesIndexBuilder ? "Names Index Builder" : "Concordance Builder"; }
		}

		/// <summary>
		/// The folder of the user's own data of this program (logs, localization copies); created
		/// on first use.
		/// </summary>
		public static string WritableDataPath
		{
			get
			{
				string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
					ApplicationName.Replace(" ", ""));
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}

	/// <summary>
	/// Paths of the installed program.
	/// </summary>
	public static class CBPathUtilities
	{
		/// <summary>
		/// The folder the program runs from (where its data files are).
		/// </summary>
		public static string AppPath
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}
	}
}

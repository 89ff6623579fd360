using System;
using System.IO;
using System.Linq;

namespace Paratext.Data
{
	/// <summary>
	/// Finds the folder of the ICU libraries shipped with a program (its own folder, or its "port" folder) and puts it
	/// first on the process's search path so the libraries load from there.
	/// </summary>
	public static class ICUDllLocator
	{
		public static void Initialize(bool includePortFolder = true, bool addToPath = true)
		{
			string appFolder = AppDomain.CurrentDomain.BaseDirectory;
			var folders = includePortFolder ? new[] { appFolder, Path.Combine(appFolder, "port") } : new[] { appFolder };
			string icuFolder = folders.FirstOrDefault(f => Directory.Exists(f) &&
				(Directory.GetFiles(f, "icuuc*.dll").Length > 0 || Directory.GetFiles(f, "libicuuc.so*").Length > 0));
			if (icuFolder == null || !addToPath)
				return;
			string path = Environment.GetEnvironmentVariable("PATH") ?? "";
			if (!path.Split(Path.PathSeparator).Contains(icuFolder))
				Environment.SetEnvironmentVariable("PATH", icuFolder + Path.PathSeparator + path);
		}
	}
}

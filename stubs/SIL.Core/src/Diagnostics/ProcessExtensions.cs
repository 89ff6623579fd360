// Stand-in for the outside library's process helper (System.Diagnostics.ProcessExtensions), written from its callers:
// it hands a link or file to the system's browser and reads a process's /proc entry.
using System.IO;

namespace System.Diagnostics
{
	public static class ProcessExtensions
	{
		/// <summary>Opens the link (or file) in the system's default browser; on Linux through xdg-open.</summary>
		public static void OpenLinkInSystemBrowser(string url)
		{
			var startInfo = Path.DirectorySeparatorChar == '\\'
				? new ProcessStartInfo(url) { UseShellExecute = true }
				: new ProcessStartInfo("xdg-open", "\"" + url + "\"") { UseShellExecute = false };
			using (Process.Start(startInfo)) { }
		}

		/// <summary>The text of the process's /proc/&lt;pid&gt;/&lt;name&gt; entry (Linux), e.g. "statm".</summary>
		public static string GetProcInfo(this Process process, string name) =>
			File.ReadAllText(Path.Combine("/proc", process.Id.ToString(), name)).Trim();
	}
}

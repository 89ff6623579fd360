/*
 * Reports the Linux distribution and the machine type. LsbReleaseUtil reads /etc/lsb-release and
 * then /etc/os-release, once, into one shared dictionary of KEY=value pairs. Each property answers
 * with its lsb-release key first and its os-release key second. UnameUtil runs uname -m once and
 * keeps its output. Missing files or a failed process give empty strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Paratext.Data.ProblemReporter
{
	/// <summary>
	/// The Linux distribution, as /etc/lsb-release (or else /etc/os-release) tells it; empty
	/// values elsewhere.
	/// </summary>
	public static class LsbReleaseUtil
	{
		private static Dictionary<string, string> values;

		public static string DistributorID => Get("DISTRIB_ID", "ID");
		public static string Release => Get("DISTRIB_RELEASE", "VERSION_ID");
		public static string Codename => Get("DISTRIB_CODENAME", "VERSION_CODENAME");
		public static string Description => Get("DISTRIB_DESCRIPTION", "PRETTY_NAME");

		private static string Get(string lsbName, string osReleaseName)
		{
			if (values == null)
				values = Read("/etc/os-release", Read("/etc/lsb-release", new Dictionary<string, string>()));
			return values.TryGetValue(lsbName, out string value) || values.TryGetValue(osReleaseName, out value) ? value : "";
		}

		private static Dictionary<string, string> Read(string path, Dictionary<string, string> into)
		{
			try
			{
				if (File.Exists(path))
				{
					foreach (string line in File.ReadAllLines(path))
					{
						int equals = line.IndexOf('=');
						// Lines with no '=', or starting with one, are skipped. NAME="Example
						// Linux" gives key NAME and value Example Linux, with the quotes trimmed.
						if (equals > 0)
							into[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim().Trim('"');
					}
				}
			}
			catch (Exception e)
			{
				// A file that cannot be read is logged and skipped; pairs read before the failure
				// are kept.
				Trace.TraceWarning(path + " not read: " + e.Message);
			}
			return into;
		}
	}

	/// <summary>
	/// What uname tells of the computer.
	/// </summary>
	public static class UnameUtil
	{
		private static string machine;

		/// <summary>Hardware name (e.g. x86_64); empty where there is no uname</summary>
		public static string Machine => machine ?? (machine = Run("-m"));

		private static string Run(string option)
		{
			try
			{
				var startInfo = new ProcessStartInfo("uname", option)
				{
					UseShellExecute = false,
					RedirectStandardOutput = true,
					CreateNoWindow = true
				};
				using (Process process = Process.Start(startInfo))
				{
					string output = process.StandardOutput.ReadToEnd().Trim();
					// The output is read to the end before waiting, so the process cannot block on
					// a full output pipe.
					process.WaitForExit();
					return output;
				}
			}
			catch (Exception)
			{
				// A missing uname or any start failure gives an empty string, which Machine then
				// caches like a real answer.
				return "";
			}
		}
	}
}

using System.Diagnostics;

namespace PtxUtils
{
	/// <summary>Runs an executable with arguments and waits for it to end.</summary>
	public class ExeRunner
	{
		public string ExecutableName { get; set; }
		public string ExecutableFullPath { get; set; }

		/// <summary>Runs the executable and waits up to timeoutMs milliseconds (0: until it ends); returns its exit code,
		/// or -1 when it is still running.</summary>
		public int Run(string arguments, int timeoutMs)
		{
			using (var process = Process.Start(new ProcessStartInfo(ExecutableFullPath ?? ExecutableName, arguments) { UseShellExecute = false }))
				return process.WaitForExit(timeoutMs == 0 ? -1 : timeoutMs) ? process.ExitCode : -1;
		}
	}
}

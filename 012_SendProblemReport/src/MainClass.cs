using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Diagnostics.Runtime;
using Paratext.Base.Feedback;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.ProblemReporter;
using Paratext.Data.Users;
using NetLoc;
using PtxUtils;
using PtxUtils.Progress;
using PtxUtils.UI.CustomAlert;
using PtxUtils.UI.Progress;
using SIL.IO;

namespace SendProblemReport
{
	public class MainClass
	{
		public static void Main(string[] args)
		{
			if (args.Length != 2) throw new ArgumentException("args : Expected log file followed by (quoted) description");
			if (!File.Exists(args[0])) throw new ArgumentException("args[0] : File does not exist : ", args[0]);

			string log = RobustFile.ReadAllText(args[0]);

			SendProblemReport(log, args[1],
				new ParatextTrackerManager(),
				"Send Problem Report");
		}

		private static void SendProblemReport(string contents, string description, TrackerDetailsManager trackerManager, string productVersion)
		{
			// These lines allow us to use PtxUtils.Alert without instantiating from main paratext
			Alert.Implementation = new CustomAlert();
			// Sets up localization so the Localizer.Str message in the fallback alert can be
			// looked up.
			Localizer.Default = new ParatextLocalizer(Path.Combine(ParatextInfo.AppDataFolder, "LocData"), null, false, false);
			ProgressUtils.Implementation = new ProgressUtilsImpl();

            FeedbackManager.Initialize(trackerManager);

			FeedbackAttachment fa = new FeedbackAttachment("Stack.txt", StringUtils.ConvertToByteArray(contents));

			bool success = false;
			try
			{
				string errorMessage = description;
				StringBuilder additionalInfo = new StringBuilder();
				additionalInfo.AppendLine(description);
				additionalInfo.AppendFormat("User : {0}\n", RegistrationInfo.DefaultUser.Name);
				additionalInfo.AppendFormat("Email : {0}\n", RegistrationInfo.DefaultUser.EmailAddress);
				additionalInfo.AppendFormat("UserName : {0}\n", Environment.UserName);
				additionalInfo.AppendFormat("Version : {0}\n", productVersion);

				// Only unrestricted internet use sends the report; any other setting, or an
				// exception while building or sending it, leaves success false so the file
				// fallback below runs.
				if (InternetAccess.Status == InternetUse.Unrestricted)
				{
					ProblemReporter.ReportProblem(
						new ParatextSupportFeedbackData(trackerManager.ProjectIdForFeedbackType(FeedbackType.SupportQuestion),
							FeedbackType.SupportQuestion,
							errorMessage, additionalInfo.ToString(),
							RegistrationInfo.DefaultUser.EmailAddress, null, false, new[] { fa }));
					success = true;
				}
			}
			catch (Exception)
			{ }

			if (!success)
			{
				// The report goes to a ".txt" file named after the temp file GetTempFileName makes,
				// which is then removed so no empty file is left behind.
				string tempFile = Path.GetTempFileName();
				string path = tempFile + ".txt";
				File.WriteAllText(path, contents);
				File.Delete(tempFile);
				Alert.Show(String.Format(Localizer.Str("Program_2_1", "Please email the feedback report file {0} to \"{1}\""), path, trackerManager.SupportEmailAddress));
			}
		}

		/// <summary>
		/// Kill a process, and gather managed stack information.
		/// </summary>
		/// <param name="pid">The PID of the process to test and kill.</param>
		/// <returns>True if the process was killed.  False if the process is a 64 bit process (or there was another error). The 64 bit gather issues are probably not easily fixable - uncue MSCoree errors are encountered.</returns>
		public static bool ForceShutdown(int pid, TrackerDetailsManager trackerManager)
		{
			var info = new System.Collections.Generic.Dictionary<int, string[]>();

			DataTarget target;
			try
			{
				// Waits up to 5000 ms to attach; any failure here means no stacks, no kill and no
				// report, and the caller gets false.
				target = DataTarget.AttachToProcess(pid, 5000);
			}
			catch
			{
				return false; // Error attaching to process. Might be a 64 bit process. This doesn't seem to work with pgdiag.exe either.
			}
			using (target)
			{
				// Only the first CLR loaded in the target is read, and threads with an empty
				// managed stack are left out of the report.
				foreach (var t in target.ClrVersions[0].CreateRuntime().Threads)
					if (t.StackTrace.Any())
						info.Add(t.ManagedThreadId,
							t.StackTrace.Select(
								f => $"{f.DisplayString},{f.ModuleName},{f.Kind} {(f.Kind == ClrStackFrameType.Runtime ? f.Method?.ToString() : "")}")
								.ToArray());
			}

			StringBuilder additionalInfo = new StringBuilder();
			// Sorted by managed thread ID so the report is ordered; each frame goes on its own
			// indented line under its thread.
			foreach (var kvp in info.OrderBy(x => x.Key))
				additionalInfo.AppendLine(string.Format("Managed Thread ID: {0}. {1}", kvp.Key, kvp.Value.Aggregate("", (s, s1) => s + "\r\n  " + s1)));

			var version = "Unknown";
			try
			{
				// Read before the kill, since the process and its main module are no longer there
				// afterwards; on any failure the version stays "Unknown".
				FileVersionInfo pvi = Process.GetProcessById(pid).Modules[0].FileVersionInfo;
				version = pvi.ProductName + " " + pvi.ProductVersion;
			}
			catch
			{
				// ignored
			}

			try
			{
				Process.GetProcessById(pid).Kill(); // Might not get killed if we hit the break point while processing.
			}
			catch
			{
				// ignored
			}

			// The report is sent even if the kill failed, and true is returned as long as
			// attaching worked.
			SendProblemReport(additionalInfo.ToString(), "Forced Shutdown (Windows) - Normally only used to kill hung processes", trackerManager, version);

			return true;
		}
	}
}

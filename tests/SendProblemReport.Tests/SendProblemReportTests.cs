/*
 * Runs the SendProblemReport entry points with the app-data folder moved into a temp folder whose
 * internet settings say Never. RunClosingAlerts closes every open form on a 200 ms timer while an
 * action runs, and collects the Trace output so alert text can be matched. One test checks that
 * the report is saved to a file instead of sent. The other checks that a process that cannot be
 * attached to is left running and not reported.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using NUnit.Framework;
using Paratext.Base.Feedback;
using Paratext.Data;

namespace SendProblemReport.Tests
{
	[TestFixture, Apartment(System.Threading.ApartmentState.STA)]
	public class SendProblemReportTests
	{
		private string folder;

		[OneTimeSetUp]
		public void SetUp()
		{
			folder = Path.Combine(Path.GetTempPath(), "ReportTests" + Guid.NewGuid().ToString("N"));
			// Setting both XDG_CONFIG_HOME and APPDATA covers the Linux and Windows config
			// locations, so AppDataFolder lies under folder and is removed with it.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
			Environment.SetEnvironmentVariable("APPDATA", Path.Combine(folder, "config"));
			Directory.CreateDirectory(ParatextInfo.AppDataFolder);
			// InternetUse Never is what makes Main save the report to a file.
			new XElement("InternetSettings", new XElement("InternetUse", "Never"))
				.Save(Path.Combine(ParatextInfo.AppDataFolder, "InternetSettings.xml"));
		}

		[OneTimeTearDown]
		public void TearDown()
		{
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Runs the action, closing each message box it shows; gives the text of the alerts shown.
		/// </summary>
		private static string RunClosingAlerts(Action action)
		{
			var log = new StringWriter();
			// The alerts' text is read from the Trace output, so a listener writing to log is
			// added for as long as the action runs.
			var listener = new TextWriterTraceListener(log);
			Trace.Listeners.Add(listener);
			var timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				// ToList copies the collection first, because closing a form changes
				// Application.OpenForms.
				foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
					form.Close();
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				// Disposing the timer stops it, so no forms are closed after the action ends.
				timer.Dispose();
				Trace.Listeners.Remove(listener);
			}
			return log.ToString();
		}

		[Test]
		public void Main_InternetNotUnrestricted_SavesReportToFileAndTellsUser()
		{
			string log = Path.Combine(folder, "log.txt");
			File.WriteAllText(log, "stack of the hung program");

			string alerts = RunClosingAlerts(() => MainClass.Main(new[] { log, "It hangs" }));

			// The alert names the saved file; group 1 captures its path.
			Match match = Regex.Match(alerts, "report file (.*\\.txt) to");
			Assert.That(match.Success, alerts);
			string path = match.Groups[1].Value;
			Assert.That(File.ReadAllText(path), Is.EqualTo("stack of the hung program"));
			// The same path without .txt must not exist, so no empty temp file is left next to the
			// report.
			Assert.That(File.Exists(path.Substring(0, path.Length - ".txt".Length)), Is.False, "no empty temp file left");
			File.Delete(path);
		}
		[Test]
		public void ForceShutdown_ProcessThatCannotBeAttached_IsLeftRunningAndNoReport()
		{
			// The stack reader attaches through the Windows debugger engine, which Mono lacks, so
			// here every attach fails: the process is neither killed nor reported.
			Process child = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false });
			try
			{
				bool result = true;
				// ForceShutdown returns false when it cannot attach.
				string alerts = RunClosingAlerts(() => result = MainClass.ForceShutdown(child.Id, new ParatextTrackerManager()));

				Assert.That(result, Is.False);
				Assert.That(child.HasExited, Is.False);
				Assert.That(alerts, Does.Not.Contain("report file"));
			}
			finally
			{
				// Kill runs in finally, so the sleep child never outlives the test.
				child.Kill();
			}
		}
	}
}

using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Paratext.Base;
using Paratext.Data;
using Paratext.Data.ProblemReporter;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Users;
using PtxUtils;

namespace CBUtilities
{
	public static class StartupUtilities
	{
		public static bool NormalShutDown;

		// This method should be called as the first method in the main method of the Console app.
		public static void StartLogging()
		{
			var logFileName = CBGlobal.ApplicationName.Replace(" ", "") + ".log";
			// Clearing first drops the default listener, so trace output goes only to the log file
			// and is not written twice.
			Trace.Listeners.Clear();
			// The log file is capped at 1638400 bytes (1600 KB); spaces are stripped from the
			// application name, so "My App" logs to "MyApp.log".
			CBGlobal.Logger = new LogTraceListener(Path.Combine(CBGlobal.WritableDataPath, logFileName), 1638400);
			Trace.Listeners.Add(CBGlobal.Logger);
			// Two blank lines separate this run from earlier runs appended to the same file.
			Trace.WriteLine("");
			Trace.WriteLine("");
			Trace.TraceInformation("Starting {0} version {1}", CBGlobal.ApplicationName, CBGlobal.AppVersion);
			Trace.WriteLine("   WritableDataPath = " + CBGlobal.WritableDataPath);
			Trace.WriteLine("   App_Path = " + CBPathUtilities.AppPath);
			Trace.WriteLine("   Registration Info = " + Path.Combine(ParatextInfo.AppDataFolder, "RegistrationInfo.xml"));
			Trace.WriteLine("   Internet Settings = " + Path.Combine(ParatextInfo.AppDataFolder, "InternetSettings.xml"));

			PADeveloper.LogSupporterStatus();
			if (InternetAccess.Status != InternetUse.Never)
				Trace.TraceInformation("### Internet Access is " + InternetAccess.Status + ".");

			// Catch the Windows exit event and log whether the shutdown was expected
			Application.ApplicationExit += (e, g) =>
			{
				// NormalShutDown must be set to true before exit, or every exit, including a clean
				// one, is logged as unexpected.
				if (!NormalShutDown)
				{
					Trace.TraceInformation("### " + CBGlobal.ApplicationName + " unexpectedly shutting down");
				}
				else
				{
					Trace.TraceInformation(CBGlobal.ApplicationName + " shutting down.");
				}
				// Flush before Close so buffered lines, including the shutdown message, reach the
				// file.
				Trace.Flush();
				CBGlobal.Logger.Close();
			};
		}

		/// <summary>
		/// This method should be called once in the Main method of the program, typically after all preprocessing.
		/// It prepares the application in several ways:
		/// 1) sets the ErrorReporter's default (static) to a version that can handle various problems including pinpointing errors.
		/// 2) gives the error reporter a way to create an error report.
		/// 3) initializes the previously created error report to watch for thread or other unknown exceptions.
		/// </summary>
		public static void SetupErrorHandler()
		{
			// Have to avoid the Windows Error Reporting when a Debugger is attached to get stopping on exceptions.
			if (!Debugger.IsAttached)
			{
				// The handlers are installed only without a debugger, so while debugging the
				// debugger still breaks on unhandled exceptions.
				ErrorReporter.Default = new ParatextErrorReporter(ExceptionReporter.CBExceptionReporter);
				ErrorReporter.Default.InitializeExceptionHandlers();
				((ParatextErrorReporter)ErrorReporter.Default).ApplicationThreadExceptionThrown += ExceptionReporter.CBThreadExceptionHandler;
				ErrorReporter.Default.ApplicationUnknownExceptionThrown += ExceptionReporter.CBUnknownExceptionHandler;
			}
		}

		public static void CheckRegistration()
		{
			// An invalid local registration is rejected before any registry server call is made.
			if (!RegistrationInfo.DefaultUser.IsValid)
				throw new InvalidOperationException("There was a registration error. Make sure that Paratext 9.5 is properly installed and registered.");

			// The agent must be set before Initialize so server requests identify this tool.
			RESTClient.OverrideApplicationAgent = "CB/" + Application.ProductVersion;
			RegistryServer.Initialize(null, RegistrationInfo.DefaultUser);
			if (!RegistryServer.Default.ValidateRegistration())
				throw new InvalidOperationException("Your Paratext 9.5 registration is invalid. You should download it again and update " +
					"Paratext 9.5 with this new registration code.");

			Trace.WriteLine("   User Name = " + RegistrationInfo.DefaultUser.Name);
		}
	}
}

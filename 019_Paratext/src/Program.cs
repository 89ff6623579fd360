/*
 * Starts the desktop application in one of four modes chosen from the command-line arguments: the
 * normal main window, a live-session server, a standalone regular-expression tool, or a console
 * run that writes localization files. Main drives the sequence: CommonSetup (localization,
 * single-instance checks, logging, splash), then ParatextSetup or PTLiveServerSetup (registration,
 * project collection, plugins), then PostCommonSetup (proxy, updates, usage tracking), and finally
 * ApplicationRun, which blocks until the main form closes. Startup state lives in static fields,
 * including the mode flags, the program name, the progress session and the cross-process mutexes.
 * Each setup step relies on the ones before it, so the order of calls in Main matters. Failures
 * during setup go to HandleStartupException, and ExitApplication ends the process from anywhere.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using HelpSystem;
using NetLoc;
using Paratext.BackupRestore;
using Paratext.Base;
using Paratext.Base.Encodings;
using Paratext.Base.Feedback;
using Paratext.Base.Keyboarding;
using Paratext.Base.ParatextWindows;
using Paratext.Base.Plugins;
using Paratext.Base.ProjectComments;
using Paratext.Base.ProjectComments.TagIcons;
using Paratext.Base.SafeMode;
using Paratext.Base.ScriptureEditor.EditHandlers;
using Paratext.Base.ScriptureEditor.VerseHighlighting;
using Paratext.Base.SharedSettings;
using Paratext.Base.Themes;
using Paratext.Checking;
using Paratext.Checking.Reference;
using Paratext.Checks.Checks;
using Paratext.Checks.References;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.Find;
using Paratext.Data.Interlinear;
using Paratext.Data.Languages;
using Paratext.Data.Linguistics;
using Paratext.Data.Plugins;
using Paratext.Data.ProblemReporter;
using Paratext.Data.ProjectComments.TagIcons;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectProgress;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Repository;
using Paratext.Data.Terms;
using Paratext.Data.Themes;
using Paratext.Data.Users;
using Paratext.FileMenu;
using Paratext.InternalShared.ProjectComments;
using Paratext.Interlinear;
using Paratext.Marble;
using Paratext.Migration;
using Paratext.Permissions;
using Paratext.PluginInterfaces;
using Paratext.PTLive;
using Paratext.ProjectMenu;
using Paratext.ProjectComments;
using Paratext.ProjectProgress;
using Paratext.Linguistics;
using Paratext.Plugins;
using Paratext.Plugins.Legacy;
using Paratext.Properties;
using Paratext.Repository;
using Paratext.RegExPal;
using Paratext.ScriptureBurrito;
using Paratext.SourceLanguageTools;
using Paratext.StudyBibleTools;
using Paratext.SubsystemInterfaces;
using Paratext.Terms;
using Paratext.ToolsMenu;
using Paratext.WindowMenu;
using Paratext.WordList;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Progress;
using PtxUtils.UI.Winforms;
using SIL.Extensions;
using SIL.IO;
using SIL.Keyboarding;
using SIL.Scripture;
using ControlExtensions = PtxUtils.UI.Winforms.ControlExtensions;
using ProblemReporter = Paratext.Data.ProblemReporter.ProblemReporter;
using Settings = Paratext.Properties.Settings;

namespace Paratext
{
	static class Program
	{
		/// <summary>
		/// Writable copy of the localization folder under the application data folder; set by
		/// InitializeLocalizationDir and read by the Localizer constructor and by CopyLocData.
		/// </summary>
		private static string writableLocFolder;

		/// <summary>
		/// Log-file trace listener created in CommonSetup; it is closed by ApplicationRun after the
		/// main form exits.
		/// </summary>
		public static LogTraceListener Logger;
		/// <summary>
		/// Path of an optional text file whose trimmed contents are appended to the update-info
		/// file name in PostCommonSetup.
		/// </summary>
		public static string ReleaseStagePath;
		public static string ProductVersion = Application.ProductVersion;
		/// <summary>
		/// Restarted by Mark at each named startup step.
		/// </summary>
		readonly static Stopwatch sw = new Stopwatch();

		/// <summary>
		/// Set when the user chooses to continue although another copy already holds this mode's
		/// mutex; it suppresses the loc-data copy and the first-time settings sync, and it is
		/// written to the log.
		/// </summary>
		private static bool otherInstanceRunning = false;
		/// <summary>
		/// Set when the final one-millisecond probe of this mode's mutex fails; together with
		/// otherInstanceRunning it stops CopyLocData from replacing files.
		/// </summary>
		private static bool otherApplicationRunning = false;
		/// <summary>
		/// One named mutex per mode; CheckForOtherActiveParatextApps picks the one for the current
		/// mode, and the others are only probed briefly to detect a companion program.
		/// </summary>
		private static readonly CrossPlatformMutex paratextApplicationMutex = new CrossPlatformMutex(false, "Paratext8");
		private static readonly CrossPlatformMutex ptLiveServerApplicationMutex = new CrossPlatformMutex(false, "PTLiveServer7");
		private static readonly CrossPlatformMutex regexPalApplicationMutex = new CrossPlatformMutex(false, "RegexPal");
		/// <summary>
		/// Mode flags parsed from the arguments in CommonSetup; they are read before the setup path
		/// is chosen, so they must be set before anything else consults them.
		/// </summary>
		private static bool PTLiveServerMode = false;
		/// <summary>
		/// Stays null only if CommonSetup fails before parsing; after parsing it is always
		/// non-null, and its ad hoc flag suppresses the update check in PostCommonSetup.
		/// </summary>
		private static WCFServiceConfiguration wcfConfiguration = null;
		private static bool RegExPalMode = false;
		private static bool CreateXliffMode = false;

		private static string programName;
		private static readonly Icon programIcon = Resources.Icon;
		/// <summary>
		/// Pending idle callback for the delayed commit of new project files, guarded by
		/// commitNewFilesLock together with commitNewFilesScrTextId, which records the project it
		/// belongs to.
		/// </summary>
		private static EventHandler commitNewFilesHandler;
		private static readonly object commitNewFilesLock = new object();
		private static HexId commitNewFilesScrTextId;
		/// <summary>
		/// Splash-screen progress with three steps; it is null when no non-modal splash was shown
		/// or after the splash closes, which is why every Incr call uses the null-conditional
		/// operator.
		/// </summary>
		private static IProgressSession progressSession;

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// Runs before anything reads settings, because under Mono the registry emulation
			// location comes from this environment variable.
			SetLinuxEnvironmentVars();

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// The progress and alert implementations are installed before any dialog or progress
			// call, and background progress errors go to the error reporter.
			ProgressUtils.Implementation = new ProgressUtilsImpl();
			((ProgressUtilsImpl)ProgressUtils.Implementation).HandleError += ex => ErrorReporter.Default.ReportException(ex);
			PtxUtils.Alert.Implementation = new PtxUtils.UI.CustomAlert.CustomAlert();

			// Under a debugger the step is skipped; WinForms already turns the cross-thread check
			// on by default when a debugger is attached.
			EnabledCheckForIllegalCrossThreadCalls();

			// Linux cannot access registry, so settings may not be read; don't start up
			if (Platform.IsLinux && !SettingsErrorHandling.CanUserSettingsBeRead())
			{
				// Unreadable user settings on Linux are reset and the run ends here, so the user
				// has to start again with fresh settings.
				Alert.Show(Localizer.Str("A Paratext settings file is corrupt and will be reset. Please restart Paratext."));
				SettingsErrorHandling.ResetSettingsAndContinue(true);
				return;
			}
			// Any exception thrown by the setup steps ends in HandleStartupException, which always
			// terminates the process, so the code after the catch runs only after a successful
			// setup.
			try
			{
				CommonSetup(args);
				// First of the three progress increments; StaticInitialization adds the second and
				// the increment after PostCommonSetup adds the third, matching the count of 3
				// given to StartTask.
				progressSession?.Incr(1);
				// These two modes did all their work inside CommonSetup (the tool form ran to
				// completion or the XLIFF file was written), so nothing else is needed.
				if (RegExPalMode || CreateXliffMode)
					return;

				if (PTLiveServerMode)
					PTLiveServerSetup();
				else
					ParatextSetup();
				PostCommonSetup();
				progressSession?.Incr(1);
			}
			catch (Exception ex)
			{
				// The exception is not rethrown; HandleStartupException exits the process.
				HandleStartupException(ex);
			}
			// Backing up the user configuration happens only after a startup that did not exit.
			SettingsErrorHandling.BackupUserConfig();

			if (PTLiveServerMode)
				ApplicationRun(new PTLiveDedicatedServerForm(wcfConfiguration), ptLiveServerApplicationMutex);
			else
			{
				// PDNA-770
				var loggingStartDate = Settings.Default.AdvanceLoggingStartDate;
				// Advanced logging stays on for seven days after its start date; for example, a
				// date set three days ago gives date + 7 > now, so logging is enabled, while after
				// eight days it is not. The default date means it was never requested.
				if(loggingStartDate != default(DateTime) && loggingStartDate.AddDays(7) > DateTime.Now)
					MainForm.AdvancedLogging = true;

				// Blocks until the main form closes, so the next two lines record a clean shutdown
				// only when the message loop ends normally.
				ApplicationRun(new MainForm(), paratextApplicationMutex);

				Settings.Default.LastParatextShutdownSuccessful = true;
				Settings.Default.SafeSave();
			}
		}

		/// <summary>
		/// PDNA-860: If the user chose an option under an old version, switch to new option
		/// </summary>
		public static bool SetupProxy()
		{
			// A proxy host kept in the older application settings is moved into InternetAccess
			// with mode "Http" and then cleared and saved, so this migration happens only once.
			if(!string.IsNullOrEmpty(Settings.Default.ProxyHost))
			{
				InternetAccess.SetProxy(Settings.Default.ProxyHost, Settings.Default.ProxyPort,
					Settings.Default.ProxyUsername, Settings.Default.ProxyPassword, "Http");
				Settings.Default.ProxyHost = null;
				Settings.Default.SafeSave();
			}
			// The following two options are no longer available. DO NOT use the same value as an option that's available.
			if (InternetAccess.ProxyHost.Equals("https://relay-one.example/api71") ||
				 InternetAccess.ProxyHost.Equals("https://203.0.113.67/api71"))
			{
				// When the stored proxy matches one of the two retired options, the user is
				// warned, the proxy is cleared, and true is returned so that PostCommonSetup shows
				// no invalid-proxy warning.
				Alert.Show(Localizer.Str("The option to Send/Receive via a secular server has been removed. It provided some protection but still allowed a way to detect that Paratext was accessing the Northvale server. All internet use is now disabled for this computer."),
					"Paratext", icon: AlertLevel.Warning);
				InternetAccess.SetProxy(null, 0, null, null, null);
				return true;
			}

			// An Allowed status leaves the system proxy in place. Statuses other than Allowed and
			// Manual fall through to return true without changing anything.
			if (InternetAccess.Status == InternetUse.Allowed)
				return true;	// Use the IE Proxy settings

			try
			{
				// A proxy mode kept in the older settings is applied once through SetProxy
				// together with the current host, port and credentials, and is then cleared and
				// saved.
				if (InternetAccess.Status == InternetUse.Manual)
				{
					// PDNA-860: If the user chose an option under an old version, switch to new option
					if (!string.IsNullOrEmpty(Settings.Default.ProxyMode))
					{
						InternetAccess.SetProxy(InternetAccess.ProxyHost, InternetAccess.ProxyPort,
							InternetAccess.ProxyUsername, InternetAccess.ProxyPassword, Settings.Default.ProxyMode);
						Settings.Default.ProxyMode = null;
						Settings.Default.SafeSave();
					}
					// Any exception in this block, such as a WebProxy that cannot be built from
					// the stored host and port, makes SetupProxy return false, and the caller then
					// shows the invalid-proxy warning.
					WebProxy webProxy = new WebProxy(InternetAccess.ProxyHost, InternetAccess.ProxyPort);
					// Credentials are attached only when a user name is stored; with an empty name
					// the proxy is used without authentication.
					if (!string.IsNullOrEmpty(InternetAccess.ProxyUsername))
					{
						webProxy.Credentials = new NetworkCredential(InternetAccess.ProxyUsername,
							InternetAccess.ProxyPassword);
					}

					// Setting the process-wide default proxy makes later WebRequest-based calls
					// use it unless they set their own.
					WebRequest.DefaultWebProxy = webProxy;
				}

				return true;
			}
			catch
			{
				// Callers read false as invalid proxy settings, not as a failure of the program.
				return false;
			}
		}
		/// <summary>
		/// Returns null when the settings cannot be read; CommonSetup treats null or empty as no
		/// chosen language and asks the user for one.
		/// </summary>
		private static string GetInterfaceLanguage()
		{
			try	// we don't use DataSettings because we need this before it's initialized
			{
				return Settings.Default.InterfaceLanguageId;
			}
			catch
			{
				// ignore; permissions issue.
				return null;
			}
		}

		/// <summary>
		/// Always ends the process: XLIFF mode exits with code 1, a ConfigurationException anywhere
		/// in the inner-exception chain resets the settings and exits, and any other error is
		/// shown, reported and followed by ExitApplication.
		/// </summary>
		private static void HandleStartupException(Exception ex)
		{
			// In XLIFF mode there is no UI, so the exception goes to the console and the exit code
			// 1 signals failure to the calling script.
			if (CreateXliffMode)
			{
				Console.WriteLine(string.Format("Exception creating XLIFF file: {0}", ex));
				Environment.Exit(1);
			}

			SplashScreen.CloseSplashScreen();

			bool configurationExceptionFound = false;
			// Walks the InnerException chain and stops at the first ConfigurationException; for
			// example, an error that wraps a configuration error two levels down is still found.
			for (Exception exToLook = ex; exToLook != null && !configurationExceptionFound; exToLook = exToLook.InnerException)
			{
				configurationExceptionFound = exToLook is ConfigurationException;
			}

			if (configurationExceptionFound)
				SettingsErrorHandling.ResetSettingsAndExit(true);

			// The message combines the outer message, the first inner message when there is one,
			// and the stack trace.
			Alert.Show(ex.Message + " " + (ex.InnerException != null ? ex.InnerException.Message : "") + "\r\n" + ex.StackTrace,
				programName, icon: AlertLevel.Critical);
			ErrorReporter.Default.ReportException(ex);
			ExitApplication();
		}


		/// <summary>
		/// Builds the splash bitmap (the high-contrast image when the system is in high-contrast
		/// mode), stamps the version and registered user on it, and shows it. A non-modal splash
		/// also starts the three-step startup progress session.
		/// </summary>
		public static void ShowSplashScreen(bool modal, bool showAttributionInfo = false)
		{
			var isHighContrast = SystemInformation.HighContrast;
			var splashScreenImage = new Bitmap(isHighContrast ? Resources.SplashscreenHC : Resources.Splashscreen);
			SplashScreen.AddVersionAndUsername(
				splashScreenImage,
				ParatextInfo.VersionInfoString,
				string.Format(Localizer.Str("Registered to: {0}"), RegistrationInfo.DefaultUser.Name),
				isHighContrast, 0);
			// The dedication is drawn only on the plain startup splash, not when attribution
			// information is requested.
			if (!showAttributionInfo)
				SplashScreen.AddUnlinkedDedication(splashScreenImage, isHighContrast);
			var splashScreen = SplashScreen.ShowSplashScreen(
				splashScreenImage,
				ParatextInfo.ParatextTitleWithVersion,
				modal,
				isHighContrast,
				showAttributionInfo,
				!showAttributionInfo);

			// Only a non-modal splash gets a progress session; when the splash closes, the session
			// is disposed and nulled, so later Incr calls do nothing.
			if (splashScreen != null && !modal)
			{
				splashScreen.Closed += (s, a) =>
				{
					progressSession.Dispose();
					progressSession = null;
				};
				progressSession = Progress.Mgr.StartTask(ProgressType.Localization, 3, "Loading...");
			}
		}

		/// <summary>
		/// Turns on WinForms cross-thread checking for release runs, so that controls touched from
		/// a background thread throw instead of failing silently.
		/// </summary>
		private static void EnabledCheckForIllegalCrossThreadCalls()
		{
			if (System.Diagnostics.Debugger.IsAttached)
			{
				return;
			}
			// Reading Handle forces a native control to be created before the check is turned on.
			// The public property sets the private static field under .NET and Mono alike (their
			// field names differ).
			_ = new Control().Handle;
			Control.CheckForIllegalCrossThreadCalls = true;
		}

		/// <summary>
		/// Shared first phase for every mode; it ends early for the regular-expression and XLIFF
		/// modes, and ExitApplication may end the process inside it (second copy refused, language
		/// dialog cancelled, bad system date).
		/// </summary>
		private static void CommonSetup(string[] args)
		{
			Mark("start");
			// Localization must exist first because nearly every later step calls Localizer.Str,
			// including the single-instance warnings.
			InitializeLocalizationDir();
			Localizer.Default = new ParatextLocalizer(writableLocFolder,
				GetInterfaceLanguage());

			RegistryServer.Initialize(ParatextInfo.VersionInfoString, RegistrationInfo.DefaultUser);
			LexiconPluginManager.Default = new ParatextLexiconPluginManager();
			ParatextLexicalAnalyserUI.Initialize();

			// Passing null removes the environment variable, so turning a setting off also clears
			// a value inherited from the parent process.
			Environment.SetEnvironmentVariable("FIREFOX_DISABLE_HARDWARE_ACCELERATION", Settings.Default.DisableHardwareAcceleration ? "1" : null);
			Environment.SetEnvironmentVariable("UNISCRIBE_COMPLEX_LINE_BREAKING", Settings.Default.UniscribeComplexLineBreaking ? "1" : null);

			// -createxliff matches in any case; -regexpal matches only exactly. The live-server
			// switch matches "--paratextliveserver" exactly or "/paratextliveserver" in any case.
			CreateXliffMode = args.Any(x => x.Equals("-createxliff", StringComparison.OrdinalIgnoreCase));
			RegExPalMode = args.Any(x => x.Equals("-regexpal"));
			PTLiveServerMode = args.Any(x => x.Equals("--paratextliveserver") || x.ToLowerInvariant().Equals("/paratextliveserver"));
			// WCF options are read only in live-server mode with at least one argument starting
			// with --wcf or /wcf. Any argument starting with --wcfam sets adHocSlaveMode, so
			// "--wcfamdm" sets both defaultMode and adHocSlaveMode.
			if (PTLiveServerMode && args.Any(x => x.StartsWith("--wcf",StringComparison.Ordinal) || x.ToLowerInvariant().StartsWith("/wcf", StringComparison.Ordinal)))
			{
				wcfConfiguration = new WCFServiceConfiguration {
					defaultMode = args.Any(x => x.Equals("--wcfamdm") || x.Equals("/wcfamdm")),
					testMode = args.Any(x => x.Equals("--wcfamtm") || x.Equals("/wcfamtm")),
					adHocSlaveMode = args.Any(x => x.StartsWith("--wcfam",StringComparison.Ordinal) || x.StartsWith("/wcfam",StringComparison.Ordinal))
				};
			}
			else
			{
				//Default mode is the  Remoting service if no --wcf modes are given
				wcfConfiguration = new WCFServiceConfiguration {
					defaultMode = true,
					testMode = false,
					adHocSlaveMode = false
				};
			}

			// programName set here is reassigned by CheckForOtherActiveParatextApps, which also
			// distinguishes the regular-expression mode.
			ReleaseStagePath = Path.Combine(ParatextInfo.AppDataFolder, "ReleaseStage.txt");
			programName = PTLiveServerMode ? Localizer.Str("Paratext Live Server") : Localizer.Str("Paratext");

			quavitra.FirefoxHtmlControlCreator.ParatextAppDataFolder = ParatextInfo.AppDataFolder;

			Mark("localization");

			// The button labels are set after localization so that alerts in the single-instance
			// check are translated; ApplicationRun sets them again in case the language changed.
			InitializeAlertButtonLables();

			// Can end the process when another copy holds this mode's mutex and the user does not
			// continue.
			CheckForOtherActiveParatextApps();

			Mark("singleton");

			// Both utility modes need ICU and the default writing-system repository but none of
			// the registration, project or plugin setup, so they return here.
			if (RegExPalMode || CreateXliffMode)
			{
				ICUDllLocator.Initialize(includePortFolder: false);
				WritingSystemRepository.Initialize();	// Default repository
				if (RegExPalMode)
				{
					// running in RegEx Pal mode -- just show the RegEx Pal form and return.
					Application.Run(new RegexPalForm());
				}
				else
				{
					// running in Create .xlf file mode -- print the .xlf file and return
					CreateXliffFile();
				}
				return;
			}

			// The problem reporter gets its backup hook and a platform-specific details creator
			// before any problem report can be opened, including the one offered just below.
			ReportProblemForm.CreateBackup = CreateBackupForProblemReport;
			ProblemReporter.ProblemReportDetailsCreator =
				Platform.IsWindows ? (ProblemReportDetailsCreator) new WindowsProblemReportDetailsCreator() : new LinuxProblemReporterDetailsCreator();
			FeedbackManager.Initialize(new ParatextTrackerManager());
			RESTClient.Setup(InternetAccess.Status, InternetAccess.ProxyMode, InternetAccess.ProxyHost,
				InternetAccess.ProxyPort, InternetAccess.ProxyUsername, InternetAccess.ProxyPassword);
			// Shift key down when starting up brings up to the reset and send problem report dialog
			if (ControlExtensions.PortableModifierKeys == Keys.Shift)
			{
				// Holding only Shift at startup shows a top-most prompt; on Yes, the user may
				// report a problem first, and the settings are then reset whatever the answer to
				// that question.
				using (MessageBoxTopMost messageBoxTopMost = new MessageBoxTopMost())
				{
					if (messageBoxTopMost.ShowDialog() == DialogResult.Yes)
					{
						var result = Alert.Show(Localizer.Str("Do you wish to report a problem?"), programName,
							AlertButtons.YesNo);
						if (result == AlertResult.Yes)
						{
							try
							{
								ReportProblemForm.Display(null, FeedbackType.UserSuppliedError, null, true);
							}
							catch (Exception ex) // Shouldn't be a exception, but better safe than sorry!
							{
								Trace.TraceError(ex.Message);
							}
						}
						SettingsErrorHandling.ResetSettingsAndContinue(true);
					}
				}
			}

			Mark("resetsettings");

			// The theme is chosen from the shared highlight-colour setting: the value "Bright"
			// selects the other variant.
			WinformsTheme.Initialize(Base.SharedSettings.Settings.Default.HighlightColor == "Bright");

			// "-nosplashscreen" skips the splash, which also leaves progressSession null.
			if (!args.Any(x => x.Equals("-nosplashscreen")))
				ShowSplashScreen(false);
			Mark("splash");

			// The error reporter is replaced and its handlers installed only after the splash
			// exists, so errors before this point go through whatever reporter was already set.
			ErrorReporter.Default = new ParatextErrorReporter(ReportProblemForm.ReportException);
			ErrorReporter.Default.InitializeExceptionHandlers();

			Mark("errorrep");

			// Installed localization files are copied only when no other copy of any of these
			// programs is running, so files another running copy may be using are left alone.
			if (!otherInstanceRunning && !otherApplicationRunning)
				CopyLocData();

			// Each language change is written back to the settings, which is where
			// GetInterfaceLanguage reads it on the next start.
			Localizer.Default.LanguageChanged += (o, e) => Settings.Default.InterfaceLanguageId = Localizer.Default.LanguageId;

			// With no saved language (and not running with shadow-copied files), the language form
			// opens with the current culture's two-letter code, or "en" when the culture name is
			// empty (the invariant culture). Cancelling exits.
			if (String.IsNullOrEmpty(GetInterfaceLanguage()) && !AppDomain.CurrentDomain.ShadowCopyFiles)	// buildAPT doesn't use OLC for localizing. We want machine language used.
			{
				SplashScreen.HideSplashScreen();
				string code = String.IsNullOrEmpty(CultureInfo.CurrentCulture.Name) ? "en" : CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
				using (SelectLanguageForm form = new SelectLanguageForm(code))
				{
					if (form.ShowDialog() != DialogResult.OK)
						ExitApplication();
					else
						SplashScreen.UnHideSplashScreen();

					// Reached only when the dialog returned OK, because ExitApplication ends the
					// process otherwise.
					Localizer.Default.LanguageId = form.LanguageId;
				}
			}

			Localizer.Default.ControlLocalized += NetLoc_ControlLocalized;
			Mark("netloc");

			// Outside a debugger and on Windows the existing trace listeners are removed, so trace
			// output goes only to the log file and to the problem-report listener added below.
			if (!Debugger.IsAttached && !Platform.IsLinux)
				Trace.Listeners.Clear();
			// The live server and the main program write separate log files in the application
			// data folder.
			Logger = new LogTraceListener(Path.Combine(ParatextInfo.AppDataFolder,
				PTLiveServerMode ? "PTLiveServerLog.log" : "ParatextLog.log"), 1638400);
			Trace.Listeners.Add(Logger);
			if (!Debugger.IsAttached && !Platform.IsLinux)
				Trace.Listeners.Add(new Data.ProblemReporter.ReportProblemTraceListener());

			// Flushes the log on a normal exit so the final trace lines are written.
			Application.ApplicationExit += delegate(object a, EventArgs b)
			{
				Trace.TraceInformation("Paratext shutting down");
				Trace.Flush();
			};

			Trace.TraceInformation("Starting Paratext as {0} version {1}", RegistrationInfo.DefaultUser.Name, ParatextInfo.VersionInfoString);
			if (otherInstanceRunning)
				Trace.TraceWarning("### Another instance of Paratext is running");

			Mark("logger");
			UpdateUpdaterIfNeeded();
			Mark("waitingupdate");
			// A system clock that shows a year earlier than the fixed threshold stops startup with
			// a mandatory alert.
			if (DateTime.Now.Year < 2014)
			{
				SplashScreen.CloseSplashScreen();
				Alert.Show(Localizer.Str("Your computer date is set incorrectly. Please correct it and restart Paratext."), programName, icon: AlertLevel.Critical, mandatory: true);
				ExitApplication();
			}
			Mark("checkdate");
			// The help system uses InternetAccess to decide whether a link may be followed.
			HelpSystemAccess.SetSafeLinkResolver(InternetAccess.IsLinkSafe);
		}

		/// <summary>
		/// Copies the installed localization files to the writable localization folder when they are
		/// missing there or newer, keeping a backup of each file that gets replaced.
		/// </summary>
		private static void CopyLocData()
		{
			// Every file in the installed LocData folder is considered; a missing writable copy is
			// copied, and an older one is first saved as name.bak (replacing any earlier backup)
			// and then overwritten. For example, an installed en.xml newer than the writable
			// en.xml yields en.xml.bak plus a fresh en.xml, while an equal or newer writable file
			// is left as it is.
			string installedLDMLFilesFolder = Path.Combine(ParatextInfo.BaseFolder, "LocData");
			var familiarLDMLFiles = Directory.GetFiles(installedLDMLFilesFolder);

			foreach (var fileInInstalledLDMLFilesFolder in familiarLDMLFiles)
			{
				string toPath = Path.Combine(writableLocFolder, Path.GetFileName(fileInInstalledLDMLFilesFolder));
				if (!File.Exists(toPath) || (File.GetLastWriteTime(fileInInstalledLDMLFilesFolder) > File.GetLastWriteTime(toPath)))
				{
					if (File.Exists(toPath))
						RobustFile.Copy(toPath, toPath + ".bak", true);

					RobustFile.Copy(fileInInstalledLDMLFilesFolder, toPath, true);
				}
			}
		}

		/// <summary>
		/// Creates the writable localization folder if needed; it must run before the Localizer is
		/// built from writableLocFolder.
		/// </summary>
		internal static void InitializeLocalizationDir()
		{
			writableLocFolder = Path.Combine(ParatextInfo.AppDataFolder, "LocData");
			if (!Directory.Exists(writableLocFolder))
				Directory.CreateDirectory(writableLocFolder);
		}

		/// <summary>
		/// Gives the custom alert buttons translated captions in the current interface language.
		/// </summary>
		private static void InitializeAlertButtonLables()
		{
			PtxUtils.UI.CustomAlert.CustomAlert.SetLocalizedButtonLabels(
				ok: Localizer.Str("OK"),
				cancel: Localizer.Str("Cancel"),
				abort: Localizer.Str("Abort"),
				retry: Localizer.Str("Retry"),
				ignore: Localizer.Str("Ignore"),
				yes: Localizer.Str("Yes"),
				no: Localizer.Str("No"));
		}

		/// <summary>
		/// Chooses this mode's mutex and display name and waits up to one second for it. On timeout
		/// the user is warned: a second live server or a second copy under simplified menus always
		/// exits, while otherwise the user may continue, which sets otherInstanceRunning. An
		/// acquired mutex is held until ApplicationRun releases it.
		/// </summary>
		private static void CheckForOtherActiveParatextApps()
		{
			var mutex = paratextApplicationMutex;
			programName = Localizer.Str("Paratext");
			if (PTLiveServerMode)
			{
				mutex = ptLiveServerApplicationMutex;
				programName = Localizer.Str("Paratext Live Server");
			}
			else if (RegExPalMode)
			{
				mutex = regexPalApplicationMutex;
				programName = Localizer.Str("Paratext RegEx Pal");
			}
			// Starts as true so that an abandoned mutex, which makes WaitOne throw, counts as
			// acquired.
			bool b = true;
			try
			{
				b = mutex.WaitOne(1000, false);
			}
			catch (AbandonedMutexException)
			{
			}
			if (!b)
			{
				// True means the process ends after the alert; in the Yes/No cases any answer
				// other than Yes ends it.
				bool exitOnAlertResult;
				if (PTLiveServerMode)
				{
					Alert.Show(Localizer.Str("Another copy of Paratext Live Server is already running."), programName, icon: AlertLevel.Warning);
					exitOnAlertResult = true;
				}
				else if (RegExPalMode)
				{
					exitOnAlertResult = Alert.Show(Localizer.Str("Warning: Another copy of RegEx Pal is running.\r\n\r\n" +
						"If you edit the same project in both copies of RegEx Pal, you may lose your edits.\r\n\r\n" +
						"Continue anyway?"), programName, AlertButtons.YesNo, AlertLevel.Warning) != AlertResult.Yes;
				}
				else if (Settings.Default.SimplifiedUi)
				{
					Alert.Show(Localizer.Str("Another copy of Paratext is already running."), programName, icon: AlertLevel.Warning);
					exitOnAlertResult = true;
				}
				else
				{
					exitOnAlertResult = Alert.Show(Localizer.Str("Warning: Another copy of Paratext is running.\r\n\r\n" +
							"If you edit the same project in both copies of Paratext, you may lose your edits.\r\n\r\n" +
							"Continue anyway?"), programName, AlertButtons.YesNo, AlertLevel.Warning) != AlertResult.Yes;
				}
				if (exitOnAlertResult)
				{
					ExitApplication();
				}
				else
				{
					otherInstanceRunning = true;
				}
			}
			// The regular-expression tool refuses to run next to the main program: if the main
			// mutex is not free within one second it warns and exits; otherwise it releases the
			// brief hold at once.
			if (RegExPalMode)
			{
				ErrorUtils.IgnoreErrors("Checking for Paratext is not critical", () =>
				{
					if (!paratextApplicationMutex.WaitOne(1000, false))
					{
						Alert.Show(Localizer.Str("Paratext is currently running.\nTo use RegEx Pal while Paratext is running, click Paratext > Advanced > RegEx Pal"), programName, icon: AlertLevel.Warning);
						ExitApplication();
					}
					paratextApplicationMutex.ReleaseMutex();
				});
			}
			else if (!PTLiveServerMode)
			{
				// The main program only warns when the regular-expression tool is running and then
				// continues. Any exception inside, including from the release that follows, is
				// swallowed by IgnoreErrors.
				ErrorUtils.IgnoreErrors("Checking for RegExPal is not critical", () =>
				{
					if (!regexPalApplicationMutex.WaitOne(1000, false))
					{
						Alert.Show(Localizer.Str("RegEx Pal is currently running.\nTo see your RegEx Pal changes within Paratext, close RegEx Pal and restart it from the Paratext > Advanced > RegEx Pal menu."), programName, icon: AlertLevel.Warning);
					}
					regexPalApplicationMutex.ReleaseMutex();
				});
			}
			// A final one-millisecond probe of this mode's mutex: success is released immediately,
			// and a timeout flags otherApplicationRunning. An abandoned mutex is released in the
			// catch.
			try
			{
				if (mutex.WaitOne(1))
				{
					mutex.ReleaseMutex();
				}
				else
				{
					otherApplicationRunning = true;
				}
			}
			catch (AbandonedMutexException)
			{
				mutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// Only under Mono, and only when MONO_REGISTRY_PATH is unset, points the emulated registry
		/// at .config/paratext/registry under HOME. With neither variable set it throws before any
		/// setup has run.
		/// </summary>
		private static void SetLinuxEnvironmentVars()
		{
			if (!Platform.IsMono)
				return;

			if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") != null)
				return;	// Don't need to do it, and it's probably correct.

			string HOME = Environment.GetEnvironmentVariable("HOME");
			if (HOME == null)
				throw new Exception("Either HOME or MONO_REGISTRY_PATH environment variable must be set.");

			var monoRegPath = Path.Combine(HOME, ".config/paratext/registry");
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", monoRegPath);
		}

		/// <summary>
		/// Replaces the production updater with the signed copy when both files sit next to the
		/// executable and the production version is not reported as greater. The three steps run
		/// one after another through elevated cmd.exe processes; any failure, such as a declined
		/// elevation prompt, is only logged as a warning.
		/// </summary>
		private static void UpdateUpdaterIfNeeded()
		{
			try
			{
				string productionUpdaterPath = Path.Combine(Application.StartupPath, "Pt7Update.exe");
				string signedUpdaterPath = Path.Combine(Application.StartupPath, "Pt7UpdateB.exe");
				if (!File.Exists(signedUpdaterPath) || !File.Exists(productionUpdaterPath))
					return;

				// A positive comparison of the production version against the signed version
				// leaves both files untouched.
				if (UpdateInfo.CompareVersions(FileVersionInfo.GetVersionInfo(productionUpdaterPath).FileVersion, FileVersionInfo.GetVersionInfo(signedUpdaterPath).FileVersion) > 0)
					return;

				// Delete, copy and delete run strictly in this order, each waiting for its process
				// to end, so the signed file is removed only after the copy step has returned.
				RunCommandElevated("del", "\"" + productionUpdaterPath + "\"");
				RunCommandElevated("copy", string.Format("\"{0}\", \"{1}\"", signedUpdaterPath, productionUpdaterPath));
				RunCommandElevated("del", "\"" + signedUpdaterPath + "\"");

				Trace.TraceInformation("Successfully installed Pt7UpdateB.exe over existing Pt7Update.exe.");
			}
			catch (Exception ex)
			{
				Trace.TraceWarning("Problem installing new Pt7UpdateB.exe: {0}", ex.Message);
			}
		}

		/// <summary>
		/// Runs a single cmd.exe built-in command as "/C cmd args" with the runas verb, which asks
		/// for elevation, and waits for it to finish. Process.Start throws if the user declines the
		/// prompt.
		/// </summary>
		private static void RunCommandElevated(string cmd, string args)
		{
			string fullen = "/C " + cmd + " " + args;
			var proc = new Process();
			var startInfo = proc.StartInfo;
			startInfo.FileName = "cmd.exe";
			// UseShellExecute runs cmd.exe through the shell, which the "runas" verb needs.
			startInfo.UseShellExecute = true;
			startInfo.Verb = "runas";
			startInfo.Arguments = fullen;
			proc.Start();
			proc.WaitForExit();
		}

		/// <summary>
		/// Live-server setup asks for registration only when no e-mail address is stored, and exits
		/// if one is still missing after the form closes.
		/// </summary>
		static void PTLiveServerSetup()
		{
			StaticInitialization();
			//PDNA-2405 -- In the case where Paratext was not used previously with internet updates.
			if (String.IsNullOrEmpty(RegistrationInfo.DefaultUser.EmailAddress))
			{
				SplashScreen.CloseSplashScreen();
				using (RegistrationForm form = new RegistrationForm(false, true))
				{
					form.ShowDialog();
				}
			}
			if (String.IsNullOrEmpty(RegistrationInfo.DefaultUser.EmailAddress))
			{
				ExitApplication();
			}
			Settings.Default.SafeSave();
		}

		/// <summary>
		/// Main-program setup: help, static services, required-file check, registration and
		/// internet choice for a new user, project error display, first-time settings, versioning,
		/// environment checks, plugins, and theme colours for shared controls.
		/// </summary>
		static void ParatextSetup()
		{
			// Let user fix probem for missing help content by resolving internet access
			SetupHelpWithInternetUsageDisabled();
			// StaticInitialization loads the project collection and shared services that the
			// registration, sync and plugin steps below depend on.
			StaticInitialization();

			// A missing file only shows repair instructions; startup then continues.
			EnsureRequiredFilesExist();

			Mark("initalization");

			// Records whether the user was registered before this run; an unregistered start later
			// triggers the first-time sync of user settings.
			bool wasRegistered = RegistrationInfo.DefaultUser.IsValid;
			if (!wasRegistered)
			{
				SplashScreen.CloseSplashScreen();

				using (RegistrationForm form = new RegistrationForm(false, false))
				{
					form.StartPosition = FormStartPosition.CenterScreen;
					form.ShowDialog();
				}

				if (!RegistrationInfo.DefaultUser.IsValid)
				{
					ExitApplication();
				}
				// A new registration must be followed by an internet-use choice: OK stores the
				// chosen status, and Cancel deletes the registration and exits, so the next start
				// asks for both again.
				using (InternetSettingsForm settingsForm = new InternetSettingsForm())
				{
					if (settingsForm.ShowDialog() == DialogResult.OK)
					{
						InternetAccess.RawStatus = settingsForm.ChosenInternetUse;
					}
					else
					{
						RegistrationInfo.DeleteRegistration(); // Make sure user gets another chance to enter internet info
						ExitApplication();
					}
				}

				//make sure we have a default english language, just in case something weird happens to this in the registry
				try
				{
					// Makes sure an English writing-system entry exists: a failed lookup, or a
					// lookup that throws, creates the default English language file.
					if (!WritingSystemRepository.TryGet("en", out _))
						ScrTextCollection.CreateDefaultEnglishLanguageFile();
				}
				catch (Exception)
				{
					ScrTextCollection.CreateDefaultEnglishLanguageFile();
				}
			}

			Mark("regcheck");

			// Displays error resolving
			string errorMessage = ScrTextCollection.ErrorMessagesFormatted;
			// Project-loading problems collected by ScrTextCollection are shown once as a single
			// warning; an empty string means there were none.
			if (errorMessage != "")
			{
				SplashScreen.CloseSplashScreen();
				Alert.Show(errorMessage, Localizer.Str("Paratext Warning"), icon: AlertLevel.Warning);
			}

			Mark("loadprojects");

			// Settings are pulled from the server only on a first registration in the only running
			// copy with no local user settings; otherwise, when the application data folder was
			// just created, settings are copied from an earlier local version.
			if (!otherInstanceRunning && !wasRegistered && !UserSettings.SettingsExist)
			{
				SyncUserSettings();
			}
			else if (ParatextInfo.AppDataCreated)
			{
				CopySettingsFromOldVersion();
			}

			Mark("firsttimesetup");

			// Screen captures for localization go to a Doc folder under the projects settings
			// directory when the internal localizer is present.
			if (ParatextLocalizer.DefaultInternal != null)
				ParatextLocalizer.DefaultInternal.ScreenCapturePath = Path.Combine(ScrTextCollection.SettingsDirectory, "Doc");

			VersioningManager.Initialize();

			Mark("hg");

			// Versioning is initialized before the switched-user handling, which receives whether
			// this is the only running copy.
			UserSwitchingHelper.HandleSwitchedUser(!otherInstanceRunning);

			CheckIEAccesibilitySettings();
			CheckHebrewSupport();

			// Files of the older safe mode become the users' simplified menus files first.
			SimplifiedMenusMigrator.SafeModeToSimplifiedMenusMigrator.Migrate();
			// Set up the Safe Mode Manager (now that we know the user).
			SafeModeManager.Default = SafeModeManager.Get(RegistrationInfo.DefaultUser.Name);

			Mark("funclim");

			// Can end the process when the user declines to continue on a too-small screen.
			CheckSmallScreenSize();

			// Keyboard support is set up before plugins run, so plugins start with keyboarding
			// available.
			KeyboardHelper.Initialize();

			Mark("loadPlugins");
			InitializePlugins();

			Mark("createCrossReferenceFolder");
			// Create a cross-reference folder if it doesn't exist (PDNA-2122)
			var xrefProjDir = Path.Combine(ScrTextCollection.SettingsDirectory, "_Cross References");
			// Makes sure the cross-reference folder exists in the settings directory.
			if (!Directory.Exists(xrefProjDir))
				Directory.CreateDirectory(xrefProjDir);

			// From here on, new files in shared projects are queued for an automatic commit.
			ProjectFileManager.FileChanged += ProjectFileManager_FileChanged;

			// This should be one of the last operations before declaring victory.
			FeedbackManager.SendQueuedProblemReports();

			// Font names installed on this machine are registered as the known fonts for the CSS
			// default-language lookup.
			PtxUtils.CSS.DefaultLanguageFont.SetKnownFonts(FontFamily.Families.Select(f => f.Name));

			// Five highlight colour sets, each a light and a dark colour with a name. Four take
			// theme colours; the biblical-terms set uses fixed RGB values.
			PtxUtils.UI.Colors.ColorSets = new ColorSet[] {
				new ColorSet(Paratext.Data.Themes.Theme.Current.GetColor("background_light_yellow"), Paratext.Data.Themes.Theme.Current.GetColor("background_dark_yellow"), "default"),
				new ColorSet(Paratext.Data.Themes.Theme.Current.GetColor("background_light_yellow"), Paratext.Data.Themes.Theme.Current.GetColor("background_dark_yellow"), "VerseHighlight"),
				new ColorSet(Color.FromArgb(255, 223, 206), Color.FromArgb(255, 223, 40), "BiblicalTermHighlight"),
				new ColorSet(Paratext.Data.Themes.Theme.Current.GetColor("background_light_yellow"), Paratext.Data.Themes.Theme.Current.GetColor("background_dark_yellow"), "UnreadNotes"),
				new ColorSet(Paratext.Data.Themes.Theme.Current.GetColor("background_light_yellow"), Paratext.Data.Themes.Theme.Current.GetColor("background_dark_yellow"), "WordListHighlight")
			};

			// Progress-bar colours are taken from the current theme once, at startup.
			PtxUtils.UI.Progress.ProgressControl.IndefiniteStartColor = Paratext.Data.Themes.Theme.Current.GetColor("background_gray");
			PtxUtils.UI.Progress.ProgressControl.IndefiniteEndColor = Paratext.Data.Themes.Theme.Current.GetColor("background_gray");
			PtxUtils.UI.Progress.ProgressControl.IndefiniteGlowColor = Paratext.Data.Themes.Theme.Current.GetColor("progress");
			PtxUtils.UI.Progress.ProgressControl.StartColor = Paratext.Data.Themes.Theme.Current.GetColor("progress");
			PtxUtils.UI.Progress.ProgressControl.EndColor = Paratext.Data.Themes.Theme.Current.GetColor("progress");
			PtxUtils.UI.Progress.ProgressControl.GlowColor = Paratext.Data.Themes.Theme.Current.GetColor("line_darker_gray");
			PtxUtils.UI.Progress.ProgressControl.ControlColor = Paratext.Data.Themes.Theme.Current.GetColor("background_control");
			PtxUtils.UI.Progress.ProgressControl.TextColor = Paratext.Data.Themes.Theme.Current.GetColor("text_normal");
		}

		/// <summary>
		/// Triggers repair help when any of the three files is missing from the projects settings
		/// directory or when no Mercurial instance is available.
		/// </summary>
		private static void EnsureRequiredFilesExist()
		{
			string[] requiredFiles = new[]
			{
				"usfm.sty", "usfm_sb.sty",
				Path.Combine("cms", "regEx_utf8.py")
			};
			if (requiredFiles.Any(f => !File.Exists(Path.Combine(ScrTextCollection.SettingsDirectory, f))) || Hg.Default == null)
			{
				HelpUserRepairParatext();
			}
		}

		/// <summary>
		/// When the installation folder has a non-empty ProductId.txt, the installer repair is
		/// offered first (its errors are ignored). The manual repair instructions are shown in
		/// every case, even after an automatic repair.
		/// </summary>
		public static void HelpUserRepairParatext()
		{
			var productIdFile = Path.Combine(ParatextInfo.BaseFolder, "ProductId.txt");
			var productId = File.Exists(productIdFile) ? File.ReadAllText(productIdFile).Trim() : null;

			if (!string.IsNullOrEmpty(productId))
			{
				var msg = Localizer.Str("Some essential Paratext files are missing.\n\n" +
					"The Paratext installer can automatically restore these files. Please click \"repair\" to allow this.\n\n" +
					"You will need to restart Paratext when repair is complete.");
				if (CustomDualButtonForm.Show(msg, Localizer.Str("Paratext"), Localizer.Str("Repair"), Localizer.Str("Cancel"), AlertLevel.Critical) == DialogResult.Yes)
				{
					ErrorUtils.IgnoreErrors("User will be given manual repair steps if repair fails", () => UpdateManager.RepairProduct(productId));
				}
			}

			string shortVersion = ParatextInfo.ParatextVersion.ToString(3);

			string message = Localizer.Str("One or more necessary files are missing from your Paratext 9 installation.\n\n" +
				"Please click the Start menu and type \"Apps & features\".\nScroll to and click Paratext {0}.\nClick Modify." +
				"\nThen select the \"Repair\" option in the Paratext {0} installer.");
			Alert.Show(string.Format(message, shortVersion), Localizer.Str("Paratext"), icon: AlertLevel.Critical);
		}

		/// <summary>
		/// The plugin host is created with its settings, reference-list, biblical-terms and Marble
		/// access objects before the manager initializes. The legacy manager is registered in
		/// DependencyLookup before its "ProgramStart" plugins run, and the startup plugins of the
		/// newer manager run last.
		/// </summary>
		private static void InitializePlugins()
		{
			PluginManager.CreateHost(new ParatextUserSettings(), new ParatextReferenceListWindow(),
				new ParatextBiblicalTermsWindow(), MarbleDataAccess.Default);
			PluginManager.Initialize(new PluginManager());
			LegacyPluginManager.Default = new LegacyPluginManager();
			PtxUtils.DependencyLookup.Set<ILegacyPluginManager>(LegacyPluginManager.Default);
			LegacyPluginManager.Default.RunPlugins("ProgramStart");
			PluginManager.Default.RunStartupPlugins();
		}

		/// <summary>
		/// First-time sync for a newly registered user. The list of server projects is fetched
		/// first and used by both branches.
		/// </summary>
		static void SyncUserSettings()
		{
			List<HexId> projectsOnInternetServer = SendReceiveProjectsForm.GetProjectsOnInternetServer();
			// If no non-blank user settings, get settings from an old installation.
			// If we can't get online user settings, we might want to use what's there.
			if (!LoadUserSettings())
			{
				// Each pair maps a folder name in the older installation to its name here, for
				// example "Modules" to "_Modules".
				KeyValuePair<string, string>[] foldersToCopy = {
																										new KeyValuePair<string, string>("Cross References", "_Cross References"),
																										new KeyValuePair<string, string>("Modules", "_Modules"),
																										new KeyValuePair<string, string>("pluginData", "_pluginData"),
																										new KeyValuePair<string, string>("WindowCollections", "_WindowCollections")
																									};
				Paratext7ProjectLocator.Default.CopyUserSettings(foldersToCopy);
				// With server projects present, they are sent and received at once; a failure is
				// logged and reported through Trace.Fail, and startup continues.
				if (projectsOnInternetServer.Count > 0)
				{
					try
					{
						SendReceiveProjectsForm.PerformSendReceive(null, false, true, new SRProjectSelectionOptions(
							projectsOnInternetServer, true, true, false));
					}
					catch (Exception ex)
					{
						Trace.TraceError("Error during initial send/receive: {0}", ex);
						Trace.Fail("Initial send/receive for user failed");
					}
				}
			}
			else
			{
				// Always display Send/Receive settings, in case password is needed.
				SendReceiveScheduleManager.Initialize();
				// When settings were restored, the send/receive form is always shown so the user
				// can review what to download.
				using (SendReceiveProjectsForm form = new SendReceiveProjectsForm(new SRProjectSelectionOptions(
					projectsOnInternetServer)))
				{
					form.StartPosition = FormStartPosition.CenterScreen;
					form.ShowDialog();
				}
			}
		}

		/// <summary>
		/// Restores the user settings saved on the Internet server, offering to retry when the server cannot be reached.
		/// </summary>
		/// <returns>true if the settings were restored and applied</returns>
		private static bool LoadUserSettings()
		{
			// Tries to restore the user settings from the server until it succeeds or the user
			// stops. For example, an IOException on the first try followed by Yes repeats the
			// attempt; a success on the second try breaks out and then applies the settings. A
			// false return from the restore, a non-connection exception, or No all return false.
			AlertResult retry = AlertResult.No;
			do
			{
				try
				{
					if (!ParatextInternetSharedRepositorySource.RestoreUserSettings(RegistrationInfo.DefaultUser))
						return false;
				}
				catch (Exception ex)
				{
					// Only these exception types count as connection problems worth a retry; any
					// other error is logged and ends the attempt.
					bool connectionProblem = ex is CannotConnectException || ex is IOException ||
						ex is HgConnectionException || ex is ConnectionLostException || ex is HttpException;
					if (connectionProblem)
					{
						retry = Alert.Show(Localizer.Str("Paratext could not get your saved user settings from the Internet server.\n\nWould you like to try again?"),
							Localizer.Str("Paratext"), AlertButtons.YesNo, AlertLevel.Critical);
						if (retry == AlertResult.No)
							return false;
					}
					else
					{
						Trace.TraceError("Error restoring user settings: {0}", ex);
						return false;
					}
					// In a do-while, continue jumps to the loop condition, which repeats only when
					// the user answered Yes.
					continue;
				}
				break;
			}
			while (retry == AlertResult.Yes);

			// A restored set that cannot be applied resets the settings, copies the localization
			// files again, and tells the user that defaults are in use.
			if (!UserSettings.Default.RestoreSettings())
			{
				SettingsErrorHandling.ResetSettingsAndContinue(false);
				CopyLocData();
				Alert.Show(Localizer.Str("Paratext was unable to apply your user settings from the Internet server to this computer.\n\n" +
					"Paratext initialized the user settings to the default values."), Localizer.Str("Paratext"), icon: AlertLevel.Critical);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Static services shared by the main program and the live server. ICU must be located
		/// before writing systems load, and the project collection gets its migration and Marble
		/// Bible callbacks before Initialize reads the projects.
		/// </summary>
		private static void StaticInitialization()
		{
			ICUDllLocator.Initialize();
			WritingSystemRepository.Initialize();   // Default repository
			Trace.TraceInformation($"Encoding converters installed: {EncodingConverter.IsInstalled}");

			Paratext7ProjectLocator.Initialize();
			Paratext7ProjectLocator.Default.WindowsCollectionFolder = "_WindowCollections";

			// Each project passes through the migration callback as it loads, and Marble resources
			// are obtained through GetBible.
			ScrTextCollection.Implementation = new ParatextScrTextCollection(PTMigration.MigrateProjectIfNeeded,
				MarbleDataAccess.Default.GetBible);
			Versification.Table.Implementation = new ParatextVersificationTable();

			// Load settings object using a ConfigurationFile object that can read className attributes
			// and give us properly localized write-in values.
			DataSettings<IPtxUtilsSettings>.Initialize(new ConfigurationPersistedPtxUtilsSettings());

			// A missing projects folder shows a dialog whose "More help" opens the matching help
			// topic and then exits; other exceptions propagate to Main.
			try
			{
				ScrTextCollection.Initialize();
			}
			catch (ProjectsFolderMissingException e)
			{
				var options = new CustomDualButtonFormOptions();
				options.DisplayHelp = DisplayProjectsFolderMissingHelp;
				string msg = Localizer.Str("Your Paratext projects cannot be found in\n{0}\n\n" +
					"This could be because the Paratext projects folder was moved or deleted.\n\nIf you have just " +
					"moved your Paratext projects folder to a new location, you should move it back to the location " +
					"shown above if possible.\n\nOtherwise, click \"More help\" to find out how you can fix this problem.");
				msg = string.Format(msg, e.Folder);
				CustomDualButtonForm.Show(msg, Localizer.Str("Paratext"), Localizer.Str("OK"), null, AlertLevel.Critical, options);
				ExitApplication();
			}
			// Second of the three startup progress steps.
			progressSession?.Incr(1);
			MarbleDataAccess.Default.Initialize();
			Paratext.Base.ProjectComments.TagIcons.TagIcon.Initialize();
			TagIconManager.Initialize();
			CommentAnnotationUI.Initialize();
			ParatextCommentManagerUI.Initialize();
			// Both data-settings objects are initialized here; the PtxUtils settings were set up
			// once already so the project collection could read localized values while loading.
			DataSettings<IParatextDataSettings>.Initialize(new ConfigurationPersistedParatextDataSettings());
			DataSettings<IPtxUtilsSettings>.Initialize(new ConfigurationPersistedPtxUtilsSettings());
			StudyBibleEditHandler.OpenProjectPropertiesOnStudyBibleTab = OpenProjectPropertiesForCategories;
			// These delegates read Theme.Current at each call, so HTML text shown in these
			// controls uses the theme that is active at that time.
			quavitra.HtmlTextBox.ThemeReplaceTokens = (string text) => { return Paratext.Data.Themes.Theme.Current.ReplaceTokens(text, true); };
			quavitra.HtmlLabel.ThemeReplaceTokens = (string text) => { return Paratext.Data.Themes.Theme.Current.ReplaceTokens(text, true); };
			quavitra.HtmlDataGridView.ThemeReplaceTokens = (string text) => { return Paratext.Data.Themes.Theme.Current.ReplaceTokens(text, true); };
			quavitra.HtmlHighlightableReadonlyTextArea.ThemeReplaceTokens = (string text) => { return Paratext.Data.Themes.Theme.Current.ReplaceTokens(text, true); };

			// Services that lower layers resolve through DependencyLookup; some are single
			// instances and some are registered through a delegate that creates the object when
			// invoked.
			DependencyLookup.Set<IModSLT>(new ModSLTImpl());
			DependencyLookup.Set<ILexicalFunctions>(new LexicalFunctionsImpl());

			DependencyLookup.Set<IParatextUserSettings>(Settings.Default);
			DependencyLookup.Set<IParatextAccess>(new ParatextAccessImpl());
			DependencyLookup.Set<IBiblicalTermsAccess>(new BiblicalTermsAccessImpl());
			DependencyLookup.Set<IChecklistsTool>(() => new Checklists.ChecklistsTool());
			DependencyLookup.Set<IThemeExtender>(() => new ThemeExtender());
			DependencyLookup.Set<ISendReceiveStatus>(new SendReceiveStatus());
			DependencyLookup.Set<IResourceStatus>(new InstallResourceStatus());
			DependencyLookup.Set<IMarbleDataAccess>(MarbleDataAccess.Default);
			// The comment-manager lookup takes the project as an object and casts it to ScrText,
			// so callers must pass a ScrText.
			DependencyLookup.Set<ICommentManager>(scr => ParatextCommentManager.Get((ScrText) scr));
		}

		/// <summary>
		/// Opens the help topic that explains a missing projects folder.
		/// </summary>
		private static void DisplayProjectsFolderMissingHelp()
		{
			HelpSystemAccess.ShowHelp(null, "db8debceb15a");
		}

		/// <summary>
		/// Implements IParatextAccess by creating or opening the concrete forms and tools of this
		/// program; it is registered in StaticInitialization, so code that only sees the interface
		/// can open this UI.
		/// </summary>
		class ParatextAccessImpl : IParatextAccess
		{
			public string CrossReferenceFolderName
			{
				get { return "_Cross References"; }
			}

			public string CVCheckWarningMsg
			{
				get { return ChapterVerseCheck.WarningMsg; }
			}

			public IModalWindow CreateBibleModuleWindow(ScrText scrText)
			{
				return new CreateBibleModuleForm(scrText);
			}

			public IModalWindow CreateCanonsWindow(ScrText scrText)
			{
				return new CanonsForm(scrText);
			}

			public IModalWindow CreateConvertProjectWindow(ScrText scrText)
			{
				return new ConvertProjectForm(scrText);
			}

			public IModalWindow CreateInsertOriginReferencesWindow(ScrText scrText)
			{
				return new InsertOriginReferencesForm(scrText);
			}

			public IModalWindow CreateStudyBibleWindow(ScrText scrText)
			{
				return new StudyBibleForm(scrText);
			}

			public bool CVCheck(ScrText scrText, int bookNum, int chapter)
			{
				return ChapterVerseCheck.Check(scrText, bookNum, chapter);
			}

			public IModalWindow CreateMigrateStudyBibleWindow(ScrText scrText)
			{
				return new MigrateStudyBibleForm(scrText);
			}

			public IModalWindow CreateExportUsxWindow(ScrText scrText)
			{
				return new ExportUsxForm(scrText);
			}

			public bool PTLiveSessionManagerExists(ScrText scrText)
			{
				// A live session exists for the project when the control centre has a manager for
				// it.
				return PTLiveControlCentre.Default.GetManager(scrText) != null;
			}

			public void StartPTLiveSession(ScrText scrText)
			{
				PTLiveButtonActions.Default.StartLiveSession(scrText);
			}

			public IModalWindow CreateDeleteProjectWindow(ScrText scrText)
			{
				return new DeleteProjectForm(scrText, false);
			}

			public IModalWindow CreateProjectUsersWindow(ScrText scrText)
			{
				return new ProjectUsersForm(scrText);
			}

			public IKeyboardSelectionWindow CreateKeyboardSelectionWindow(ScrText scrText, IKeyboardDefinition initialKeyboard, IKeyboardDefinition initialNotesKeyboard)
			{
				return new KeyboardSelectionForm(scrText, initialKeyboard, initialNotesKeyboard);
			}

			public IModalWindow CreateNumberSettingsWindow(ScrText scrText)
			{
				return new NumberSettingsForm(scrText);
			}

			public IModalWindow CreateShareSavedLayoutWindow(ScrText scrText)
			{
				return new ShareSavedLayoutForm(scrText);
			}

			public IStudyBibleMergeProjectForm StudyBibleMergeProjectWindow(ScrText scrText)
			{
				return new StudyBibleMergeProjectForm(scrText);
			}

			public void OpenQuotationRulesForProject(ScrText scrText)
			{
				QuotationRulesForm.OpenQuotationRulesForProject(scrText);
			}

			public INonModalWindow CreateConverterWindow(ScrText scrTextFrom, ScrText scrTextTo, VerseRef verseRef)
			{
				return new ConverterForm(scrTextFrom, scrTextTo, verseRef);
			}

			public void ShowCommitChangesWindow(ScrText scrText)
			{
				CommitChangesForm.ShowForm(scrText);
			}

			public IInsertCrossReferencesWindow CreateInsertCrossReferencesWindow(ScrText scrText)
			{
				return new InsertCrossReferencesForm(scrText);
			}

			public IModalWindow CreateTextBundleWindow(ScrText scrText, string formTitle = null, TextBundleMode mode = TextBundleMode.MergeExisting)
			{
				return new Archiving.CreateTextBundleForm(scrText, formTitle, mode);
			}

			public CrossReferencesManager GetCrossReferencesManager(ScrText scrText, out List<VerseListItem> errors)
			{
				return CrossReferencesManager.Get(scrText, out errors);
			}

			public IParatextWindow DisplayParallelPassagesWindow(ScrText scrText, Enum<ScrollGroup> scrollGroup, VerseRef reference = new VerseRef())
			{
				return ParallelPassages.ParallelPassagesTool.Display(scrText, scrollGroup, reference);
			}

			public InterlinearSetup SetupInterlinear(IComponent owningForm, ScrText scrText, int activeBookNum)
			{
				// The owning component must be a Form or null; any other component makes the cast
				// throw.
				return InterlinearForm.Setup((Form)owningForm, scrText, activeBookNum);
			}

			public void DisplayWordlistWindow(ScrText scrText, VerseRef verse, Enum<ScrollGroup> scrollGroup, InitialFilterOption initialFilter = InitialFilterOption.None, BookPriority bookPortion = null)
			{
				WordListForm.Display(scrText, null, verse, scrollGroup, initialFilter, bookPortion);
			}

			public void DisplayBiblicalTermsWindow(string requestedTermId, VerseRef firstVerseRef, VerseRef lastVerseRef, VerseRef currentRef, ScrText scrText, Enum<ScrollGroup> scrollGroup, BiblicalTermsInfo termListOverride = null, bool clearFilters = false)
			{
				BiblicalTermsAccess.CreateToolWindow(requestedTermId, firstVerseRef, lastVerseRef, currentRef, scrText, scrollGroup, termListOverride, clearFilters);
			}

			public void DisplayInterlinearWindow(ScrText prjText, InterlinearSetup setup, VerseRef startRef, Enum<ScrollGroup> scrollGroup)
			{
				InterlinearForm.Display(prjText, setup, startRef, scrollGroup);
			}

			/// <summary>
			/// Created once per access object; NoBreakSpacerReplace below calls it through this
			/// property.
			/// </summary>
			public INoBreakSpaceReplacer NoBreakSpaceReplacer { get; } = new NoBreakSpaceReplacerImpl();

			public ICopyBooksWindow CreateCopyBooksWindow(ScrText scrText)
			{
				return new CopyBooksForm(scrText);
			}

			public IModalWindow CreateDeleteBooksWindow(ScrText scrText)
			{
				return new DeleteBooksForm(scrText);
			}

			public IModalWindow CreateShowBooksWindow(ScrText scrText)
			{
				return new ShowBooksForm(scrText);
			}

			public ICreateBooksWindow CreateCreateBooksWindow(ScrText scrText, int bookNum)
			{
				return new CreateBooksForm(scrText, bookNum);
			}

			public IModalWindow CreateImportBooksWindow(ScrText scrText)
			{
				return new ImportBooksForm(scrText);
			}

			public void StudyBibleMigrateAndConfirm(ScrText scrText)
			{
				StudyBibleAdditions2Migrator.MigrateAndConfirm(scrText);
			}

			public void DisplayAssignmentsAndProgressWindow(ScrText scrText, ProgressViewType viewType, VerseRef verse, Enum<ScrollGroup> scrollGroup)
			{
				AssignmentsAndProgressViewsForm.Display(scrText, viewType, verse, scrollGroup);
			}

			public void DisplayProgressChartsWindow(ScrText scrText, ProgressViewType viewType, VerseRef verse)
			{
				ProgressChartsViewsForm.Display(scrText, viewType, verse);
			}

			public void DisplayRegexPal(ScrText prjText)
			{
				RegexPalForm.Display(prjText);
			}

			public IModalWindow CreateBackupProjectWindow(ScrText scrText)
			{
				return new BackupForm(scrText);
			}

			public IModalWindow CreateWrapProjectInScriptureBurritoWindow(ScrText scrText)
			{
				return new ScriptureBurritoCreationForm(scrText);
			}

			public IModalWindow CreateRtfExportWindow(ScrText scrText, VerseRef reference)
			{
				return new RtfExportForm(scrText, reference);
			}

			public INonModalWindow CreateChecklistWindow(ScrText scrText, ChecklistType checklistType)
			{
				// Each call creates a new checklist tool, initialized for the project and type,
				// with morphological mapping of words or phrases turned off.
				var checklistTool = new Checklists.ChecklistsTool();
				checklistTool.Initialize(scrText, checklistType);
				// Set after Initialize, so initialization itself runs with the tool's default
				// value.
				checklistTool.DoMorphologicalMappingForWordsOrPhrases = false;
				return checklistTool;
			}

			public void PrintProjectHealthWindow(List<ScrText> scrTexts)
			{
				var form = new ProjectHealth(scrTexts);
				form.Print();
			}

			public IModalWindow CreateProgressPlanEditorWindow(ScrText scrText)
			{
				return new ProgressPlanEditorForm(scrText, ProgressPlanEditorForm.Phase.ReorderBooks);
			}

			public INonModalWindow CreateChangeListWindow(ScrText scrText)
			{
				// The change list is created with false and then shows the one given project.
				ChangeListForm form = new ChangeListForm(false);
				form.AddProject(scrText);
				return form;
			}

			/// <summary>Display the History Summary</summary>
			public void DisplayHistorySummaryWindow(ScrText scrText, VerseRef reference)
			{
				// The form is added to the main form's window list before Setup and is shown only
				// afterwards; it relies on MainForm.Current being set.
				HistorySummaryForm form = new HistorySummaryForm();
				MainForm.Current.Windows.AddWindow(form);
				form.Setup(scrText, reference, null, null, false);
				MainForm.Current.Windows.ShowWindow(form);
			}

			public void NoBreakSpacerReplace(ScrText scrText, bool keepTildes)
			{
				NoBreakSpaceReplacer.Replace(scrText, keepTildes);
			}

			public bool PerformSendReceive(IComponent owningWindow, bool openNewProjects, bool suppressChangeListForm, SRProjectSelectionOptions prss)
			{
				// Send/receive and resource download cast the owning component to Form, so a
				// non-Form owner throws.
				return SendReceiveProjectsForm.PerformSendReceive((Form)owningWindow, openNewProjects, suppressChangeListForm, prss);
			}

			public bool PerformDownloadResource(IComponent owningWindow, Data.Archiving.InstallableResource resource)
			{
				return InstallResourcesForm.PerformDownloadResource((Form) owningWindow, resource, false);
			}

			public void DisplayScriptureReferenceSettingsWindow(ScrText scrText, VerseRef reference, IComponent owner)
			{
				// Does nothing while a reference-updater form is open for the same project;
				// otherwise it opens the settings form on the joined text of the reference's book.
				if (ReferenceUpdaterForm.HasOpenForm(scrText))
					return;

				ScriptureReferenceSettingsForm.DisplayForm(scrText.GetJoinedText(reference.BookNum), owner);
			}
		}

		/// <summary>
		/// Passes each call to the static NoBreakSpaceReplacer class; inside this nested class the
		/// name refers to that type, not to the property of ParatextAccessImpl.
		/// </summary>
		private class NoBreakSpaceReplacerImpl : INoBreakSpaceReplacer
		{
			public void Replace(ScrText scrText, bool keepTildes)
			{
				NoBreakSpaceReplacer.Replace(scrText, keepTildes);
			}

			public Dictionary<char, int> GetCharsCount(ScrText scrText, IEnumerable<char> chars)
			{
				return NoBreakSpaceReplacer.GetCharsCount(scrText, chars);
			}

			public bool ReplaceChars(ScrText scrText, IEnumerable<char> chars, string progressTitle)
			{
				return NoBreakSpaceReplacer.ReplaceChars(scrText, chars, progressTitle);
			}
		}

		/// <summary>
		/// Hands out the biblical-terms renderings window through the static access class.
		/// </summary>
		private class BiblicalTermsAccessImpl: IBiblicalTermsAccess
		{
			public IBiblicalTermsRenderingsWindow CreateRenderingsWindow()
			{
				return BiblicalTermsAccess.CreateRenderingsWindow();
			}
		}

		/// <summary>
		/// Runs the main form's message loop. Alert labels are refreshed and the splash is closed
		/// first; after the loop ends, the log is closed and the mode mutex released, with any
		/// error from a mutex this process does not own ignored.
		/// </summary>
		static void ApplicationRun(Form main, CrossPlatformMutex applicationMutex)
		{
			InitializeAlertButtonLables();
			SplashScreen.CloseSplashScreen();
			Mark("splashclosed");
			Application.Run(main);
			Logger.Close();
			ErrorUtils.IgnoreErrors("Mutex may not be owned", applicationMutex.ReleaseMutex);
		}

		/// <summary>
		/// Ends the process at once with exit code 0 from any point in startup; finally blocks and
		/// the code after the call do not run.
		/// </summary>
		static void ExitApplication()
		{
			// Prevent application exit crash when PostMessage is called by HtmlControl above.
			quavitra.HtmlEditorAdaptor.Shutdown();
			Environment.Exit(0);
		}

		// For a new installation, Paratext startup was skipping the step where Paratext
		// copies user settings from PT 8 or 7, for lack of old registry values.
		// Called only when we have just started, and found AppDataFolder didn't exist.
		static void CopySettingsFromOldVersion()
		{
			try
			{
				// Only an existing user.config can be a target; otherwise nothing is copied.
				var targetPath = SettingsErrorHandling.UserConfigFilePath;
				if (String.IsNullOrEmpty(targetPath) || !File.Exists(targetPath))
					return;	// how can this be? Impossible in this scenario? Better safe than sorry.

				// Three levels up from user.config: version folder, the Paratext.exe_* folder,
				// then the folder that holds all Paratext.exe_* folders.
				var pathToAppDataFolders = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(targetPath)));
				if (String.IsNullOrEmpty(pathToAppDataFolders))
					return;

				// Find the latest previous version before this one
				var source = new Version();	// effectively zero, unless something better turns up
				string fileToCopy = null;
				foreach (var paratextConfigDir in Directory.GetDirectories(pathToAppDataFolders, "Paratext.exe_*"))
				{
					foreach (var paratextVersionDir in Directory.GetDirectories(paratextConfigDir))
					{
						// A subfolder name that is not a version makes Version.Parse throw, and
						// the catch below then abandons the whole copy.
						var s = Version.Parse(Path.GetFileName(paratextVersionDir));
						if (source < s && s < ParatextInfo.ParatextVersion)
						{
							source = s;
							fileToCopy = paratextVersionDir;
						}
					}
				}
				if (fileToCopy != null)
				{
					// Since we want to copy the settings to this version, we just copy what we find to user.config.
					RobustFile.Copy(Path.Combine(fileToCopy, Path.GetFileName(targetPath)), targetPath, true);
					// The copied file replaces this version's user.config, and Reload makes the
					// in-memory settings match it.
					Settings.Default.Reload();
				}
			}
			catch
			{
				// We don't have much to say to the user, and an error in this process is
				// definitely not fatal as to stopping this startup.
			}
		}

		#region Mark2
		/// <summary>
		/// Resets and restarts the shared stopwatch so timing begins again at each named startup
		/// step.
		/// </summary>
		private static void Mark(string str)
		{
			var restarting = sw.IsRunning;
			sw.Reset();
			sw.Start();
		}
		#endregion

		/// <summary>
		/// Console-only run that collects every localization key and writes en.xlf and the
		/// new-to-old key map. It needs a "My Paratext Projects" folder in the current directory,
		/// and it exits with code 1 when one key path has differing default values.
		/// </summary>
		private static void CreateXliffFile()
		{

			// English and the non-bright theme are fixed, so the default values collected are the
			// same whatever the machine's settings.
			Localizer.Default.LanguageId = "en";
			WinformsTheme.Initialize(false);

			Paratext7ProjectLocator.Initialize();
			Paratext7ProjectLocator.Default.WindowsCollectionFolder = "_WindowCollections";

			ScrTextCollection.Implementation = new ParatextScrTextCollection();
			Versification.Table.Implementation = new ParatextVersificationTable();
			if (!Directory.Exists("My Paratext Projects"))
				throw new ApplicationException("Needs to be run so that \"My Paratext Projects\" is available");
			// Projects are loaded from the relative folder checked just above, with false as the
			// second argument.
			ScrTextCollection.Initialize("My Paratext Projects", false);

			DataSettings<IParatextDataSettings>.Initialize(new ConfigurationPersistedParatextDataSettings());
			DataSettings<IPtxUtilsSettings>.Initialize(new ConfigurationPersistedPtxUtilsSettings());

			// A safe-mode manager for a fixed pseudo-user is installed so code that expects one
			// works without a registered user.
			SafeModeManager.Default = SafeModeManager.Get("Localization Process");

			// make sure important assemblies are loaded, in case the application fails to load some of them on startup
			Assembly.Load("BiblicalTerms");
			// The assemblies are loaded explicitly so that FindAllLocKeys sees their keys as well.
			Assembly.Load("FormattedEditor");
			Assembly.Load("HelpEditor");
			Assembly.Load("HelpSystem"); // contains resource strings for AboutForm
			Assembly.Load("PTLiveBase");
			Assembly.Load("PtxUtils.UI");
			Assembly.Load("ParatextInternalShared");
			Assembly.Load("ParatextChecks"); // loading Checks assembly so that isReferenceString will have all the refs it expects

			// Item1 holds the key entries written to the XLIFF file, and Item2 holds the
			// new-to-old key pairs.
			var allLocKeys = Localizer.FindAllLocKeys();

			// Detect multiple keys with same Path but different values (a bug) unless it's a .closeToolStripMenuItem.Text
			var badMenus = allLocKeys.Item1.GroupBy(k=>k.Path).Where(g=>g.Count() > 1).ToList();
			// Groups sharing a key path are reported only when their default values differ; for
			// example, "Open" and "Open..." under one path are printed, while two identical values
			// are not. Paths ending in .closeToolStripMenuItem.Text are always skipped.
			if (badMenus.Count > 0)
			{
				var firstTime = true;
				var closeKey = ".closeToolStripMenuItem.Text"; // too many tests need this. Just skip it.
				foreach (var group in badMenus)
				{
					if (group.Key.EndsWith(closeKey, StringComparison.OrdinalIgnoreCase))
						continue;	// ignore it; too many tests need it.
					string firstValue = group.First().DefaultValue;
					var diff = !group.All(l => l.DefaultValue == firstValue);
					if (diff)
					{
						if (firstTime)
						{
							firstTime = false;
							Console.WriteLine("Duplicate keys are used in the following localized values:");
						}
						Console.WriteLine(group.Key);
						foreach (var item in group)
							Console.WriteLine("   " + item.DefaultValue);
					}
				}

				// firstTime is false only after at least one conflicting group was printed, and
				// then the run exits with code 1 before writing anything.
				if (!firstTime)
				{
					Environment.Exit(1);
				}
			}

			// The English base file is read from Paratext/LocData/en.xml relative to the current
			// directory, and the output files are written to the current directory.
			LocLanguage baseLoc = LocLanguage.Load(Path.Combine("Paratext", "LocData", "en.xml"));
			XLiffFileUtils.SaveXLiffFile("en.xlf", baseLoc, allLocKeys.Item1, Application.ProductName,
				Application.ProductVersion);

			// Each pair from Item2 passes through CorrectedMapEntry before the map is saved to
			// newToOldLocKeys.xml.
			SerializableDictionary<string, string> newToOldMap = new SerializableDictionary<string, string>();
			newToOldMap.AddRange(allLocKeys.Item2.Select(CorrectedMapEntry));
			Memento.SetXml(newToOldMap, "newToOldLocKeys.xml");
		}

		/// <summary>
		/// Rewrites only the value: every occurrence of the Paratext.Checks.Checks. namespace
		/// prefix becomes Paratext.Checking.Checks., and the key is kept. For example,
		/// "Paratext.Checks.Checks.X.Text" becomes "Paratext.Checking.Checks.X.Text".
		/// </summary>
		private static KeyValuePair<string, string> CorrectedMapEntry(KeyValuePair<string, string> mapEntry)
		{
			if (mapEntry.Value.Contains("Paratext.Checks.Checks."))
			{
				return new KeyValuePair<string, string>(mapEntry.Key,
					mapEntry.Value.Replace("Paratext.Checks.Checks.", "Paratext.Checking.Checks."));
			}
			return mapEntry;
		}

		/// <summary>
		/// Runs for each localized control: a ParatextWindow gets the program icon only when
		/// UseDefaultIcon is set, any other Form always gets it, and non-form controls are left
		/// alone.
		/// </summary>
		static void NetLoc_ControlLocalized(object sender, ControlLocalizedEventArgs e)
		{
			var window = e.Control as ParatextWindow;
			if (window != null)
			{
				if (window.UseDefaultIcon)
					window.Icon = programIcon;
			}
			else
			{
				var form = e.Control as Form;
				if (form != null)
					form.Icon = programIcon;
			}
		}

		/// <summary>
		/// Keeps the help language in step with the interface language; subscribed in
		/// PostCommonSetup.
		/// </summary>
		private static void Default_LanguageChanged(object sender, EventArgs e)
		{
			HelpSystemAccess.HelpManager.Language = Localizer.Default.LanguageId;
		}

		/// <summary>
		/// Schedules an automatic commit when a file is added to a shared project and it counts as
		/// a project file. Changes other than AddAndDelete, the unique.id temp files, a null
		/// project and unshared projects are all ignored.
		/// </summary>
		private static void ProjectFileManager_FileChanged(ScrText scrText, string relFilePath, FileChangeType changeType)
		{
			// Within an hour before or after actually doing a commit, which is probably rare enough to ignore, we want to
			// commit any new project files that aren't ignored. We'll do the commit after a few seconds to give a chance for
			// the user to add more files before we do the commit. Adding a new file to a project will add up to quite a few
			// project files. At the very least, add/deselect check/synopsis/etc have created new files in the settings directory.
			// There's also backup.info. This way the user doesn't accidentally make a change that gets committed that they didn't
			// intend to commit, as long as they don't do a commit of their own in that window. Of course this doesn't prevent
			// athe user from doing an intentional commit that includes these new project files.
			if (changeType != FileChangeType.AddAndDelete)
				return;
			if (relFilePath == "unique.id")
				return;		// CopyFile creates temp files when copying the unique.id file. We don't want to commit them.
			if (scrText == null)
				return;
			if (!scrText.IsProjectShared)
				return;		// unshared projects can't be committed anyway, so skip this.

			ProjectFileClassifier classifier = ProjectFileClassifier.Get(relFilePath, scrText);
			if (!classifier.IsProjectFile)
				return;

			// The lock covers the project-switch check and the scheduling call. When files arrive
			// for a different project, the pending handler is dropped, so the earlier project's
			// handler is never passed on with the new one.
			lock (commitNewFilesLock)
			{
				if (commitNewFilesScrTextId != scrText.Guid)
				{
					commitNewFilesScrTextId = scrText.Guid;
					commitNewFilesHandler = null;
				}

				// The first deferral waits for the UI thread; the second waits for idle and
				// receives the previous handler, so a quick series of added files ends in a commit
				// once the application is idle.
				ProgressUtils.InvokeLaterOnUIThread(() =>	// Invoke later so that whatever operations happen in quick succession don't get broken up into half hg-committed partial operations.
				{
					commitNewFilesHandler = ProgressUtils.InvokeLaterOnIdle(() =>
					{
						// By the time the idle callback runs, the project may have been removed,
						// so it is checked again; the file title is looked up again for the commit
						// message.
						if (ScrTextCollection.IsPresent(scrText))
						{
							VersionedText text = VersioningManager.Get(scrText);
							var fileClassifier = ProjectFileClassifier.Get(relFilePath, scrText);
							text.Commit(string.Format(Localizer.Str("New file added: {0}. Paratext marked a point in project history."), fileClassifier.FileTitle), false, false);
						}
					}, commitNewFilesHandler);
				});
			}
		}

		/// <summary>
		/// Backs up the selected books into destinationPath without figures, using the
		/// destination's folder as the second path, for attaching to a problem report.
		/// </summary>
		private static void CreateBackupForProblemReport(ScrText scrText, string destinationPath, BookSet booksToInclude, string description)
		{
			Backup.BackupScrText(scrText, destinationPath, Path.GetDirectoryName(destinationPath), booksToInclude, Backup.IncludeFiguresFlags.None, description, true);
		}

		/// <summary>
		/// Opens project properties on the Study Bible tab, but only when there is an active window
		/// and it agrees to PrepareToClose; the dialog is modal and owned by that window.
		/// </summary>
		[SuppressMessage("Sonar", "S1066:Collapsible if statements should be merged", Justification = "<Pending>")]
		private static void OpenProjectPropertiesForCategories(ScrText scrText)
		{
			var mainForm = MainForm.Current;
			if (mainForm.ActiveWindow != null && mainForm.ActiveWindow.PrepareToClose())
			{
				using (ProjectPropertiesForm form = new ProjectPropertiesForm(scrText, ProjectPropertiesForm.InitialTab.StudyBible))
				{
					form.ShowDialog(mainForm.ActiveWindow);
				}
			}
		}

		/// <summary>
		/// Final shared setup for both the main program and the live server: highlight colours,
		/// proxy, update checks and usage tracking. It runs after the project collection and
		/// settings are in place.
		/// </summary>
		private static void PostCommonSetup()
		{
			VerseHighlighter.Enabled = Settings.Default.HighlightCurrentVerse;
			VerseHighlighter.HighlightColor = Base.SharedSettings.Settings.Default.HighlightColor.HighlightColorNameToColor("VerseHighlight");
			CommentListForm.HighlightColor = Base.SharedSettings.Settings.Default.HighlightColor.HighlightColorNameToColor("UnreadNotes");

			// The variable is set only when the setting is on; when the setting is off, nothing is
			// changed here.
			if (Settings.Default.AllowUnrestrictedGC)
			{
				// PDNA-944: If this flag is true, the GC will be happy to use up as much memory as needed
				// until the OS tells it to reduce, which we hope will reduce start up time.
				Environment.SetEnvironmentVariable("ALLOW_UNRESTRICTED_GC", "true");
			}

			// A false result from SetupProxy shows a mandatory warning, and startup continues.
			if (!SetupProxy())
			{
				Alert.Show(Localizer.Str("The internet proxy settings appear to be invalid. Please check your proxy settings under 'Paratext > Paratext settings'."),
					programName, icon: AlertLevel.Warning, mandatory: true);
			}

			// The trimmed contents of the release-stage file are appended to the update file name;
			// for example, "Beta" gives UpdateInfoBeta.xml, and a missing file gives
			// UpdateInfo.xml.
			string releaseStage = "";
			if (File.Exists(ReleaseStagePath))
				releaseStage = RobustFile.ReadAllText(ReleaseStagePath).Trim();
			var updateInfoUrl = string.Format(InternetAccess.UpdateServer + "Paratext/UpdateInfo{0}.xml", releaseStage);

			var updaterCacheFolder = Path.Combine(ParatextInfo.AppDataFolder, "ParatextUpdate");
			UpdateInfo.Setup(Localizer.Str("Paratext"), updateInfoUrl, updaterCacheFolder,
				new UpdateInfo.Product(Settings.Default.UpdateApplicationName, ParatextInfo.VersionInfoString));
			UpdateManager.Setup(updaterCacheFolder, Settings.Default.AutomaticUpdates);

			// Skipped for an ad hoc WCF live server; otherwise the check waits until finished, and
			// available updates close the splash and are applied.
			if (wcfConfiguration == null || !wcfConfiguration.adHocSlaveMode)
			{
				//PDNA-2208 -- Check for updates does not intefere with WCF adHocSlave.
				if (UpdateManager.AreUpdatesAvailable())   // checks for updates and waits until finished
				{
					SplashScreen.CloseSplashScreen();
					UpdateManager.ApplyDownloadedUpdates();
				}
			}

			Mark("BITS");
			// Subscribed only here, so language changes before this point do not reach the help
			// manager through this handler.
			Localizer.Default.LanguageChanged += Default_LanguageChanged;
			Mark("help");

			// The tracker name starts with the mode, and the data is kept in UsageData.xml in the
			// application data folder.
			UsageTracker.Default = new UsageTracker((PTLiveServerMode ? "PTLiveServer " : "Paratext ") + ParatextInfo.VersionInfoString,
				Localizer.Default, HelpSystemAccess.HelpManager, Path.Combine(ParatextInfo.AppDataFolder, "UsageData.xml"));
			UsageTracker.TrackUsage("Language", Localizer.Default.LanguageId, "Start");
			UsageTracker.TrackUsage("ReleaseStage", releaseStage, "Start");
			UsageTracker.TrackUsage("OSVersion", Platform.RealVersionString, "Start");
			UsageTracker.TrackUsage("FrameworkVersion", Environment.Version.ToString(), "Start");
			// Records the menu style as "Full=no" under simplified menus and "Full=yes" otherwise.
			UsageTracker.TrackUsage("Menus", "Full=" + (Settings.Default.SimplifiedUi ? "no" : "yes"), "Start");
			Mark("usagetracker");
		}

		[SuppressMessage("Sonar", "S2696: Instance members should not write to 'static' fields", Justification = "<Pending>")]
		private static void SetupHelpWithInternetUsageDisabled()
		{
			// Called first in ParatextSetup so help works before internet access or registration
			// is settled, using the current user name and interface language.
			HelpSystemAccess.Initialize("Paratext95", Path.Combine(ParatextInfo.BaseFolder, "HelpData.xml"));
			HelpSystemAccess.HelpManager.User = RegistrationInfo.DefaultUser.Name;
			HelpSystemAccess.HelpManager.Language = Localizer.Default.LanguageId;
			// PDNA-600: Enable 'Help guides' based on the setting, which will then determine use of Help Assistant for F1 help
			HelpSystemAccess.HelpManager.GuidesEnabled = Settings.Default.HelpGuidesEnabled;
		}

		/// <summary>
		/// Reads four Internet Explorer accessibility values under the current user. Any one equal
		/// to the boxed integer 1 counts as an issue, so a value stored as the string "1" does not.
		/// </summary>
		private static void CheckIEAccesibilitySettings()
		{
			// Check and fix: IE accessibility settings interfere with Paratext
			bool foundIssue =
				Equals(1, "HKEY_CURRENT_USER\\Software\\Microsoft\\Internet Explorer\\Settings\\Always Use My Colors".GetValIfExists()) ||
				Equals(1, "HKEY_CURRENT_USER\\Software\\Microsoft\\Internet Explorer\\Settings\\Always Use My Font Face".GetValIfExists()) ||
				Equals(1, "HKEY_CURRENT_USER\\Software\\Microsoft\\Internet Explorer\\Settings\\Always Use My Font Size".GetValIfExists()) ||
				Equals(1, "HKEY_CURRENT_USER\\Software\\Microsoft\\Internet Explorer\\Styles\\Use My Stylesheet".GetValIfExists());
			if (foundIssue)
			{
				SplashScreen.CloseSplashScreen();
				// Yes sets all four values to 0; No leaves them as they are, and the check runs
				// again on the next start.
				if (Alert.Show(
					Localizer.Str(
						"Internet Explorer Accessibility options are set which will interfere with Paratext. Reset them? (strongly recommended)"),
					programName, AlertButtons.YesNo, AlertLevel.Warning) == AlertResult.Yes)
				{
					"HKEY_CURRENT_USER\\Software\\Microsoft\\Internet Explorer\\Settings\\Always Use My Colors".SetVal(0);
					"HKEY_CURRENT_USER\\Software\\Microsoft\\Internet Explorer\\Settings\\Always Use My Font Face".SetVal(0);
					"HKEY_CURRENT_USER\\Software\\Microsoft\\Internet Explorer\\Settings\\Always Use My Font Size".SetVal(0);
					"HKEY_CURRENT_USER\\Software\\Microsoft\\Internet Explorer\\Styles\\Use My Stylesheet".SetVal(0);
				}
			}
		}

		// PDNA-1225
		/// <summary>Detect whether the Control Panel | Regional and Language Settings | Languages | Install files... for Complex script
		/// and right-to-left languages has been checked during installation.</summary>
		private static void CheckHebrewSupport()
		{
			// Complex-script support is taken as installed only when the language-group value
			// equals the string "1"; a missing value counts as not installed.
			bool foundComplexScriptSupport = Equals("1", (@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Nls\Language Groups\c").GetValIfExists());

			// The warning is shown once: the flag is saved right after the alert, so later starts
			// skip it even if support is still missing.
			if (!foundComplexScriptSupport && !Settings.Default.HebrewSupportWarned)
			{
				SplashScreen.CloseSplashScreen();
				Alert.Show(Localizer.Str("For Hebrew to display correctly, please go to Regional and Language Options in the Control Panel and enable \"Install files for complex script and right-to-left languages\"."),
					programName, icon: AlertLevel.Warning);
				// Warn the user only once, rather than at every start up
				Settings.Default.HebrewSupportWarned = true;
				Settings.Default.SafeSave();
			}
		}

		private static void CheckSmallScreenSize()
		{
			// PDNA-481 Check for screen resolution
			int screenheight = Screen.AllScreens.Select(s => s.WorkingArea.Height).Max();
			// A throwaway form supplies a Graphics object to read the vertical DPI.
			var dummyForm = new Form();
			var  g = dummyForm.CreateGraphics();
			// The tallest working area is converted to 96-DPI units; for example, 768 pixels at
			// 144 DPI gives 512, which passes, while 600 pixels at 144 DPI gives 400, which is
			// below 440 and triggers the warning.
			if (screenheight * 96 / g.DpiY < 440)
			{
				Trace.TraceWarning("System Dots/Inch = " + g.DpiY);
				Trace.TraceWarning("Maximum Screen Pixel Height = " + screenheight);
				// The DPI percentage shown is DpiY times 100 over 96, such as 150 for 144 DPI; any
				// answer other than Yes exits.
				if (Alert.Show(String.Format(Localizer.Str("Your computer cannot properly display some Paratext dialog boxes.  Your screen's available vertical resolution is small ({0} pixels) and your DPI setting is large ({1}%).  Do you wish to continue in spite of this problem?"),
							screenheight, (int)g.DpiY * 100 / 96), programName, AlertButtons.YesNo, AlertLevel.Warning) != AlertResult.Yes)
				{
					Trace.TraceError("Exiting (at the user's request) because of insufficient screen height.");
					ExitApplication();
				}
			}
		}
	}
}

/*
 * Starts the application and prepares everything the main window relies on. Main sets global
 * flags, the theme and feedback tracking, shows a non-modal splash screen, then runs Setup. If
 * Setup throws, the splash is closed, the message is shown and the process exits. Setup copies
 * newer localization and glossing files from the install folder to writable folders, then installs
 * the localizer, progress, alert, project collection, error handler and usage tracker. The main
 * window then opens on the most recent file, and the chosen interface language is saved once that
 * window closes.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Paratext.Data;
using NetLoc;
using Paratext.Data.Users;
using PtxUtils;
using PtxUtils.Progress;
using Paratext.Data.Languages;
using Paratext.Data.ProblemReporter;
using System.Drawing;
using Paratext.Base;
using SIL.WritingSystems;
using Paratext.Base.Themes;
using static Paratext.Data.Feedback.FeedbackManager;

namespace NamesIndexTool
{
	static class Program {
		/// <summary>
		/// Applied to every Form that the localizer reports through NetLoc_ControlLocalized, so
		/// localized windows carry the program icon.
		/// </summary>
		static readonly Icon programIcon = NamesIndexTool.Properties.Resources.Icon;

		/// <summary>
		/// Install folder, set in Main before Setup runs; it is the source of NILocData and of the
		/// glossing files.
		/// </summary>
		static string dataPath;
		/// <summary>
		/// Set in Setup only after ScrTextCollection is initialized; InstallGlossingFile depends on
		/// it being assigned first.
		/// </summary>
		static string glossingPath;

		[STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			CBUtilities.CBGlobal.IsNamesIndexBuilder = true;
			CBUtilities.CBGlobal.AppVersion = Application.ProductVersion;

			dataPath = AppDomain.CurrentDomain.BaseDirectory;

			WinformsTheme.Initialize(false);

            // This needs to be done before setting up the paratext communicator
            Initialize(new CBUtilities.CBTrackerManager());

            // The splash stays up while Setup runs; each path that shows a message box closes it
            // first so the box is not hidden behind it.
            ShowSplashScreen(false);


			try {
				Setup();
			} catch (Exception e) {
				SplashScreen.CloseSplashScreen();
				MessageBox.Show(e.Message, "Names Index Tool", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// A failed Setup ends the process before any main window exists; the exit code is
				// 0.
				Environment.Exit(0);
			}

			string initialFile = null;
			// Only the first most-recently-used entry is tried; if that file no longer exists, the
			// form opens with a null file.
			if (Properties.Settings.Default.MRUFiles != null && Properties.Settings.Default.MRUFiles.Count > 0) {
				if (System.IO.File.Exists(Properties.Settings.Default.MRUFiles[0])) {
					initialFile = Properties.Settings.Default.MRUFiles[0];
				}
			}

			Application.Run(new MainForm(initialFile));
			// Runs after Application.Run returns, when the main window has closed; the
			// LanguageChanged handler also keeps the setting current during the session.
			NamesIndexTool.Properties.Settings.Default.LanguageId = Localizer.Default.LanguageId;
			NamesIndexTool.Properties.Settings.Default.Save();
		}

		/// <summary>
		/// Performs all the setup tasks necessary to set up the program.
		/// </summary>
		static void Setup() {
			CBUtilities.StartupUtilities.StartLogging();

			#region Create NILocData folder if it does not exist

			// Ensure that the NILocData folder exists and
			// accurate up to date with new localization information.
			string appLocDataPath = Path.Combine(dataPath, "NILocData");
			string locDataPath = Path.Combine(CBUtilities.CBGlobal.WritableDataPath, "NILocData");


			if (!Directory.Exists(locDataPath)) {
				Directory.CreateDirectory(locDataPath);
			}

			// A file is copied when the target is missing or the installed copy is newer; for
			// example, an install file written today replaces a writable copy from last month.
			foreach (string file in Directory.GetFiles(appLocDataPath)) {
				string targetFile = Path.Combine(locDataPath, Path.GetFileName(file));
				if (!File.Exists(targetFile) || File.GetLastWriteTime(file) > File.GetLastWriteTime(targetFile)) {
					if (File.Exists(targetFile)) {
						// The old copy is kept as .bak, overwriting any earlier backup.
						File.Copy(targetFile, targetFile + ".bak", true);
					}
					File.Copy(file, targetFile, true);
				}
			}

			// Reads from the writable copy, not the install folder, using the saved language.
			Localizer.Default = new ParatextLocalizer(locDataPath, NamesIndexTool.Properties.Settings.Default.LanguageId, false, false);

			Localizer.Default.LanguageChanged += delegate(object sender, EventArgs e) {
				NamesIndexTool.Properties.Settings.Default.LanguageId = Localizer.Default.LanguageId;
			};

			Localizer.Default.ControlLocalized += NetLoc_ControlLocalized;
			#endregion


			CBUtilities.StartupUtilities.CheckRegistration();
			ICUDllLocator.Initialize(true, true);

			WritingSystemRepository.Initialize(null);
			ProgressUtils.Implementation = new PtxUtils.UI.Progress.ProgressUtilsImpl();
			((PtxUtils.UI.Progress.ProgressUtilsImpl)ProgressUtils.Implementation).HandleError += delegate(Exception ex) {
				ErrorReporter.Default.ReportException(ex);
			};

			Alert.Implementation = new PtxUtils.UI.CustomAlert.CustomAlert();

			ScrTextCollection.Implementation = new ParatextScrTextCollection(null, null);

			// Must follow setting Implementation, which Initialize uses.
			ScrTextCollection.Initialize(null, false);

			string errors = ScrTextCollection.ErrorMessagesFormatted;
			// Project load errors are only a warning; setup continues.
			if (errors != "") {
				SplashScreen.CloseSplashScreen();
				MessageBox.Show(errors, Localizer.Str("Program_2_1", "Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}


			// Now we can start the error logging (we have to wait until now because we need locations
			// from the ProjectLocations.xml that is created by ScrTextCollection.Init

			CBUtilities.StartupUtilities.SetupErrorHandler();

			// Needs SettingsDirectory, which is only known after ScrTextCollection.Initialize.
			glossingPath = Path.Combine(ScrTextCollection.SettingsDirectory, "Glossing");
			if (!Directory.Exists(glossingPath)) {
				Directory.CreateDirectory(glossingPath);
			}

			InstallGlossingFile("LemmaListEnglish.txt");
			InstallGlossingFile("LemmaListSpanish.txt");
			InstallGlossingFile("SemanticDB.xmz");


			Localizer.Default.LanguageChanged += new EventHandler(Default_LanguageChanged);
			UsageTracker.Default = new UsageTracker("NamesIndexBuilder " + CBUtilities.CBGlobal.AppVersion, Localizer.Default, HelpSystem.HelpSystemAccess.HelpManager, Path.Combine(CBUtilities.CBGlobal.WritableDataPath, "UsageData.xml"), true);
			UsageTracker.TrackUsage("Language", Localizer.Default.LanguageId, "Start", null);
			UsageTracker.TrackUsage("OSVersion", Environment.OSVersion.VersionString, "Start", null);
			UsageTracker.TrackUsage("FrameworkVersion", Environment.Version.ToString(), "Start", null);
		}

		static void InstallGlossingFile(string name) {
			// Same missing-or-newer rule as the localization files, but the replaced file is not
			// backed up.
			if (!File.Exists(Path.Combine(glossingPath, name)) || File.GetLastWriteTime(Path.Combine(dataPath, name)) > File.GetLastWriteTime(Path.Combine(glossingPath, name))) {
				File.Copy(Path.Combine(dataPath, name), Path.Combine(glossingPath, name), true);
			}
		}

		static void Default_LanguageChanged(object sender, EventArgs e) {
			// Skipped when no help manager exists.
			if (HelpSystem.HelpSystemAccess.HelpManager != null) {
				HelpSystem.HelpSystemAccess.HelpManager.Language = Localizer.Default.LanguageId;
			}
		}

		static void NetLoc_ControlLocalized(object sender, ControlLocalizedEventArgs e) {
			Form f = e.Control as Form;

			if (f != null)
				f.Icon = programIcon;
		}

		public static void ShowSplashScreen(bool modal) {
			Bitmap image = new Bitmap(Properties.Resources.Splashscreen);
			
			// The version and the default user's registered name are drawn onto the splash bitmap
			// before it is shown.
			SplashScreen.AddVersionAndUsername(image, CBUtilities.CBGlobal.AppVersion, "Registered to: " + Paratext.Data.Users.RegistrationInfo.DefaultUser.Name, false, 0);

			using (Font serifFont = new Font(FontFamily.GenericSerif, 9.0f, FontStyle.Regular)) {
				SplashScreen.AddRightTopText(image, "Powered by Linguistic Computing at the Northwind Texts Trust", serifFont, new SolidBrush(Color.LightGray), 50, 20);
			}
			
			SplashScreen.ShowSplashScreen(image, "Names Index Tool", modal, false, false, false);
		}
	}
}

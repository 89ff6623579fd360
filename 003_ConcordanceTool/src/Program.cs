/*
 * Starts the Concordance Builder Windows Forms application. It sets up rendering and global flags
 * and shows a splash screen. It then runs Setup, which prepares logging, updates, localization,
 * registration, the Paratext project collection and the glossing files. Finally it opens MainForm
 * on the most recently used file if that file still exists. If Setup throws, the splash is closed,
 * the message is shown and the process exits. Once the main form closes, the current UI language
 * is copied into the user settings and saved.
 */
using CBUtilities;
using ConcordanceTool.Properties;
using HelpSystem;
using NetLoc;
using Paratext.Base;
using Paratext.Base.SharedSettings;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.Languages;
using Paratext.Data.ProblemReporter;
using Paratext.Data.Users;
using PtxUtils;
using PtxUtils.Progress;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Settings = ConcordanceTool.Properties.Settings;

namespace ConcordanceTool
{
	public static class Program
	{
        /// <summary>
        /// Loaded once from resources and given to every form as it is localized, in
        /// NetLoc_ControlLocalized.
        /// </summary>
        private static readonly Icon programIcon = Resources.Icon;

        /// <summary>
        /// Where the program is installed (where all the resources are).
        /// </summary>
        public static string DataPath;

        /// <summary>
        /// Set in Setup to the Glossing folder under the project settings directory;
        /// InstallGlossingFile combines paths with it, so it must be assigned before any install
        /// call.
        /// </summary>
        static string glossingPath;

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Both visual-style calls must run before any window is created;
			// SetCompatibleTextRenderingDefault throws once a window exists.
			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

			CBGlobal.IsConcordanceBuilder = true;
			CBGlobal.AppVersion = System.Windows.Forms.Application.ProductVersion;
			// Setup reads the CBLocData folder and the glossing source files from here, so this
			// must be set before Setup runs.
			DataPath = AppDomain.CurrentDomain.BaseDirectory;

			Paratext.Base.Themes.WinformsTheme.Initialize(false);

			FeedbackManager.Initialize(new CBTrackerManager());

			// Non-modal, so startup continues behind it; each error or warning path closes it
			// before showing a message box.
			ShowSplashScreen(false);

			try
			{
				Setup();
			}
			catch (Exception ex)
			{
                Paratext.Base.SplashScreen.CloseSplashScreen();
                System.Windows.Forms.MessageBox.Show(
                    ex.Message, "Concordance Builder",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error);
				// Exits with code 0 even though startup failed.
				Environment.Exit(0);
			}

			string initialFile = null;
			// Null, empty and deleted-file cases all leave initialFile null, so MainForm is given
			// no file.
			if (Settings.Default.MRUFiles != null && Settings.Default.MRUFiles.Count > 0 && File.Exists(Settings.Default.MRUFiles[0]))
				initialFile = Settings.Default.MRUFiles[0];

			System.Windows.Forms.Application.Run(new MainForm(initialFile));

			// The LanguageChanged handler already tracks this; copying again just before Save
			// stores the final language even if no event fired.
			Settings.Default.LanguageId = Localizer.Default.LanguageId;
			Settings.Default.Save();
		}

		public static void ShowSplashScreen(bool modal)
        {
            Bitmap b = new Bitmap(Resources.Splashscreen);
            // Draws the version and registered user name onto a copy of the splash bitmap, so the
            // resource image itself is left unchanged.
            SplashScreen.AddVersionAndUsername(b, CBGlobal.AppVersion, "Registered to: " + RegistrationInfo.DefaultUser.Name, false, 0);
            using (Font f = new Font(System.Drawing.FontFamily.GenericSerif, 9, System.Drawing.FontStyle.Regular))
            {
                SplashScreen.AddRightTopText(b, "Powered by Sample Language Labs",
                    f, new System.Drawing.SolidBrush(Color.LightGray), 50, 20);
            }
            SplashScreen.ShowSplashScreen(b, "Concordance Builder", modal, false);
        }

		private static void Setup()
		{
			StartupUtilities.StartLogging();

			// Update downloads go to a folder under the writable data path, not the install
			// folder.
			string updateTempDir = Path.Combine(CBGlobal.WritableDataPath, "ConcordanceBuilderUpdate");
            UpdateInfo.Setup(Localizer.Str("Program_1", "Concordance Builder"), "https://update.vendor.example/ConcordanceBuilder/UpdateInfo.xml", updateTempDir,
                new UpdateInfo.Product("ConcordanceBuilder", CBGlobal.AppVersion));

			// Copy any localization files that don't exist or are older in the writable folder
			var source = Path.Combine(DataPath, "CBLocData");
			var dest = Path.Combine(CBGlobal.WritableDataPath, "CBLocData");
			// Copies a localization file only when the writable copy is missing or older. For
			// example, a source written at 10:00 over a copy from 09:00 is copied, but equal times
			// leave it alone. An existing copy is first saved as .bak, replacing any earlier
			// backup.
			if (!Directory.Exists(dest))
				Directory.CreateDirectory(dest);
			foreach (var file in Directory.GetFiles(source))
			{
				var destFile = Path.Combine(dest, Path.GetFileName(file));
				if (!File.Exists(destFile) || File.GetLastWriteTime(file) > File.GetLastWriteTime(destFile))
				{
					if (File.Exists(destFile))
						File.Copy(destFile, destFile + ".bak", true);
					File.Copy(file, destFile, true);
				}
			}

			// Any changes to the language in CB get saved in CB's local user settings
			Localizer.Default = new ParatextLocalizer(dest, Settings.Default.LanguageId, false, false);
			// Keeps the saved language in step with every change made while the program runs.
			Localizer.Default.LanguageChanged += (sender, e) => { Settings.Default.LanguageId = Localizer.Default.LanguageId; };
			Localizer.Default.ControlLocalized += NetLoc_ControlLocalized;

            // Setup licensing
            StartupUtilities.CheckRegistration();

            ICUDllLocator.Initialize(false, true);

			WritingSystemRepository.Initialize();
			ProgressUtils.Implementation = new PtxUtils.UI.Progress.ProgressUtilsImpl();
			((PtxUtils.UI.Progress.ProgressUtilsImpl)ProgressUtils.Implementation).HandleError += ex => ErrorReporter.Default.ReportException(ex);
			Alert.Implementation = new PtxUtils.UI.CustomAlert.CustomAlert();
			ScrTextCollection.Implementation = new Paratext.Base.ParatextScrTextCollection();
			// Implementation must be assigned before Initialize loads the projects.
			ScrTextCollection.Initialize();
            DataSettings<IPtxUtilsSettings>.Initialize(new ConfigurationPersistedPtxUtilsSettings());

			StartupUtilities.SetupErrorHandler();

			// A non-empty text from loading the projects is shown only as a warning; startup then
			// carries on.
			string crap = ScrTextCollection.ErrorMessagesFormatted;
			if (crap != "")
			{
                SplashScreen.CloseSplashScreen();
                System.Windows.Forms.MessageBox.Show(crap, Localizer.Str("Program_2", "Warning"),
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
			}

			glossingPath = Path.Combine(ScrTextCollection.SettingsDirectory, "Glossing");
			if (!Directory.Exists(glossingPath))
				Directory.CreateDirectory(glossingPath);
			// Each file is copied only when it is missing or the installed one is newer; a missing
			// source makes File.Copy throw, which reaches Main's handler.
			InstallGlossingFile("LemmaListEnglish.txt");
			InstallGlossingFile("LemmaListSpanish.txt");
			InstallGlossingFile("SemanticDB.xmz");

			// Registered after Localizer.Default is replaced, so it is attached to the localizer
			// actually in use.
			Localizer.Default.LanguageChanged += Default_LanguageChanged;
			UsageTracker.Default = new UsageTracker("ConcordanceBuilder " + CBGlobal.AppVersion, Localizer.Default, HelpSystemAccess.HelpManager, Path.Combine(CBGlobal.WritableDataPath, "UsageData.xml"), true);
			// Three start-up records are logged: UI language, OS version and runtime version.
			UsageTracker.TrackUsage("Language", Localizer.Default.LanguageId, "Start", null);
			UsageTracker.TrackUsage("OSVersion", Environment.OSVersion.VersionString, "Start", null);
			UsageTracker.TrackUsage("FrameworkVersion", Environment.Version.ToString(), "Start", null);
        }

        private static void NetLoc_ControlLocalized(object sender, NetLoc.ControlLocalizedEventArgs e)
        {
            // Only forms get the icon; other localized controls are ignored.
            var frm = e.Control as System.Windows.Forms.Form;
            if (frm != null)
                frm.Icon = programIcon;
        }

		static void InstallGlossingFile(string name)
		{
			// Compares write times of the installed and glossing copies; the same rule as the
			// CBLocData loop, but without a backup.
			if (!File.Exists(Path.Combine(glossingPath, name)) ||
				File.GetLastWriteTime(Path.Combine(DataPath, name)) > File.GetLastWriteTime(Path.Combine(glossingPath, name)))
			{
				File.Copy(Path.Combine(DataPath, name), Path.Combine(glossingPath, name), true);
			}
		}

		static void Default_LanguageChanged(object sender, EventArgs e)
		{
			// Until a help manager exists, language changes are not passed on to help.
			if (HelpSystemAccess.HelpManager != null)
				HelpSystemAccess.HelpManager.Language = NetLoc.Localizer.Default.LanguageId;
		}
	}
}

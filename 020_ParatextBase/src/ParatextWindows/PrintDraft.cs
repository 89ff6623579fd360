/*
 * Finds the PTXprint executable, checks a project's caller characters, and launches PTXprint for a
 * project. IsPTXPrintInstalled must succeed before StartPtxPrint, because StartPtxPrint runs
 * whatever path is cached in ptxPrintPath. The search order is: the cached path, the default
 * Program Files location, a path remembered in PTXprintPath.txt in the app data folder, and
 * finally a user prompt. ProvidePtxPrintLocation saves a folder the user confirms to that text
 * file, so later sessions find the executable without asking again. runningProcesses holds one
 * launched process per project so the same project is not opened twice.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using NetLoc;
using Paratext.Base.Plugins;
using Paratext.Data;
using PtxUtils;
using PtxUtils.UI;
using SIL.Extensions;
using SIL.IO;
using SIL.Scripture;
using static System.Diagnostics.ProcessExtensions;

namespace Paratext.Base.ParatextWindows
{
	public static class PrintDraft
	{
		/// <summary>
		/// Keyed by project Guid. Entries are never removed; an exited process is simply
		/// overwritten on the next launch for that project.
		/// </summary>
		private static readonly Dictionary<HexId, Process> runningProcesses = new Dictionary<HexId, Process>();
		/// <summary>
		/// Null until one of the lookup steps finds PTXprint.exe. Shared by the lookup, the browse
		/// prompt and the launch.
		/// </summary>
		private static string ptxPrintPath;

		/// <summary>
		/// Returns true, after alerting the user, when either the footnote or the cross reference
		/// callers contain characters CallerChecker rejects. The caller should then stop the
		/// export.
		/// </summary>
		public static bool HasInvalidCallers(ScrText scrText)
		{
			if (CallerChecker.ContainsInvalidCallers(scrText.Language.FootnoteCallers)
				|| CallerChecker.ContainsInvalidCallers(scrText.Language.CrossReferenceCallers))
			{
				string text = Localizer.Str("PrintDraft_1",
					"The {0} project uses one or more characters in the footnote or cross reference callers that are not supported by Export draft to PDF.\n\nThe following characters are not supported: {1}\n\nYou will need to change the caller settings on the Other Characters tab in Project > Project settings > Language settings.");
				text = string.Format(text, scrText.Name, CallerChecker.InvalidCallersToString);
				Alert.Show(text, Localizer.Str("PrintDraft_2", "Paratext"));
				return true;
			}
			return false;
		}

		public static bool IsPTXPrintInstalled()
		{
			// First try to find it in its default location
			if (ptxPrintPath != null && File.Exists(ptxPrintPath))
				return true;
			var defaultPtxPrintPath = Path.Combine(
				Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
				"PTXprint",
				"PTXprint.exe"
			);
			if (File.Exists(defaultPtxPrintPath))
			{
				ptxPrintPath = defaultPtxPrintPath;
				return true;
			}

			// ... then see if we have recorded any past location for it
			string previousPtxPrintLocation = null;
			var ptxPrintPathFile = Path.Combine(ParatextInfo.AppDataFolder, "PTXprintPath.txt");
			if (File.Exists(ptxPrintPathFile))
			{
				// Trimmed so surrounding whitespace in the saved file does not make the
				// File.Exists check fail.
				previousPtxPrintLocation = File.ReadAllText(ptxPrintPathFile).Trim();
				if (File.Exists(previousPtxPrintLocation))
				{
					ptxPrintPath = previousPtxPrintLocation;
					return true;
				}
				// Oops... it seems the PTXprint file moved, so our remembered location must be outdated
				RobustFile.Delete(ptxPrintPathFile);
				// Keeps only the folder of the stale path, so the browse dialog can start near
				// where PTXprint used to be.
				previousPtxPrintLocation = Path.GetDirectoryName(previousPtxPrintLocation);
			}

			// ... finally, let the user install it if necessary or tell us where it's installed
			var options = new CustomDualButtonFormOptions { ShowCancelButton = true };
			string message = Localizer.Str("PrintDraft_3", "Paratext uses PTXprint to export a draft PDF. However, it is not currently installed or is installed in a non-standard location.\n\nYou must either install PTXprint or indicate where it is installed.");
			string title = Localizer.Str("PrintDraft_4", "PTXprint could not be found");
			string option1 = Localizer.Str("PrintDraft_5", "Download PTXprint...");
			string option2 = Localizer.Str("PrintDraft_6", "Browse to installed location...");
			DialogResult userChoice = CustomDualButtonForm.Show(message, title, option1, option2, AlertLevel.Warning, options);

			// Yes comes from the first button (download) and No from the second (browse). Cancel
			// falls through to false. Download also returns false because nothing is installed
			// yet.
			if (userChoice == DialogResult.Yes)
			{
				OpenLinkInSystemBrowser("https://downloads.example/ptxprint/download/");
				return false;
			}
			if (userChoice == DialogResult.No)
				return ProvidePtxPrintLocation(previousPtxPrintLocation);

			return false;
		}

		public static void StartPtxPrint(ScrText scrText, VerseRef curRef)
		{
			// A process that has already exited does not block a new launch; it is replaced below.
			if (runningProcesses.TryGetValue(scrText.Guid, out Process ptxPrint) && !ptxPrint.HasExited)
			{
				string message = Localizer.Str("PrintDraft_7", "PTXprint is still running for {0}, you should use that window to create the draft PDF.");
				message = string.Format(message, scrText.Name);
				string title = Localizer.Str("PrintDraft_8", "PTXprint is still running for {0}");
				title = string.Format(title, scrText.Name);
				Alert.Show(message, title, icon: AlertLevel.Information);
			}
			else
			{
				// The arguments are "-b", the current book and the project name, for example "-b
				// GEN MyProj" when the reference is in GEN.
				ptxPrint = Process.Start(ptxPrintPath, "-b " + curRef.Book + " " + scrText.Name);
				runningProcesses[scrText.Guid] = ptxPrint;
			}
		}

		private static bool ProvidePtxPrintLocation(string previousLocation)
		{
			// If possible, start by browsing just above where we're currently recorded to be installed
			if (previousLocation == null)
				previousLocation = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			else
			{
				// Climbs toward the root until a folder exists. For example, a missing C:\A\B
				// becomes C:\A. If no ancestor exists, the value becomes null.
				while (previousLocation != null && !Directory.Exists(previousLocation))
					previousLocation = Path.GetDirectoryName(previousLocation);
			}

			using (var folderDialog = new FolderBrowserDialogAdapter() { ShowNewFolderButton = false })
			{
				folderDialog.Description = Localizer.Str("PrintDraft_9", "Select folder where PTXprint was installed");
				folderDialog.SelectedPath = previousLocation;
				if (folderDialog.ShowDialog() != DialogResult.OK)
					return false;

				var ptxPrintLocation = Path.Combine(folderDialog.SelectedPath, "PTXprint.exe");
				// The executable must sit directly in the chosen folder. Subfolders are not
				// searched.
				if (File.Exists(ptxPrintLocation))
				{
					ptxPrintPath = ptxPrintLocation;
					var ptxPrintPathFile = Path.Combine(ParatextInfo.AppDataFolder, "PTXprintPath.txt");
					File.WriteAllText(ptxPrintPathFile, ptxPrintPath);
					return true;
				}

				previousLocation = folderDialog.SelectedPath;
			}

			// Each Yes starts another dialog pass, beginning at the folder just rejected. No
			// returns false.
			if (Alert.Show(Localizer.Str("PrintDraft_10", "PTXprint could not be found in the selected folder.\n\nDo want to select a different folder?"),
				Localizer.Str("PrintDraft_11", "PTXprint not found"), AlertButtons.YesNo, AlertLevel.Warning) == AlertResult.Yes)
			{
				return ProvidePtxPrintLocation(previousLocation);
			}
			return false;
		}
	}
}

/*
 * Handles a range of main-window events and chores. Its timer ticks save the window layout for
 * crash recovery, look for program updates and upload usage data. It shows chapterization error
 * dialogs and an invalid-reference banner, and refreshes menu enablement and the parallel-passage
 * button from the active project and user. A background thread fetches a survey prompt, keeps a
 * copy of it for the day and hands it to the UI thread, which shows the prompt after a delay. Menu
 * rebuilding, send/receive preparation, the window caption and disposal are also here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using System.Xml.Linq;
using Newtonsoft.Json;
using Paratext.BackupRestore;
using Paratext.Base;
using Paratext.Base.CommonForms;
using Paratext.Base.Feedback;
using Paratext.Base.LogosResources;
using Paratext.Base.MegaMenu;
using Paratext.Base.SafeMode;
using Paratext.Base.Themes;
using Paratext.Base.Themes.HtmlUI;
using Paratext.Data.Themes;
using Paratext.Base.ParatextWindows;
using Paratext.Checks;
using Paratext.Data;
using Paratext.Data.Feedback;
using Paratext.Data.ProjectFileAccess;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.RegistryServerAccess;
using Paratext.Data.Repository;
using Paratext.Data.Terms;
using Paratext.Data.Users;
using Paratext.Data.Languages;
using Paratext.LexicalContracts;
using Paratext.Marble;
using Paratext.ParallelPassages;
using Paratext.SubsystemInterfaces;
using PtxUtils;
using PtxUtils.Extensions;
using PtxUtils.Progress;
using PtxUtils.UI;
using PtxUtils.UI.Winforms;
using SIL.Extensions;
using SIL.Linq;
using SIL.Scripture;
using SIL.Xml;
using HelpSystem;
using NetLoc;
using WeifenLuo.WinFormsUI.Docking;
using ControlExtensions = PtxUtils.UI.Winforms.ControlExtensions;

namespace Paratext
{

	/// <summary>
	/// The main container for the Paratext application
	/// </summary>
	public partial class MainForm : ParatextSnappingForm, ParatextMainWindow, IMessageFilter, IUpdateMenus, IWindowMenuProvider, IActiveWindowProvider, IWindowLayoutHandler
	{
		private void ScrTextCollection_ScrTextChapterizationError(object sender, ScrTextChapterizationErrorEventArgs e)
		{
			// The flag is set while the raw editor dialog is open, so chapterization errors raised
			// during the correction return here instead of stacking another dialog.
			if (correctingChapterization)
				return;
			ProgressUtils.InvokeOnUIThread(() =>
			{
				// A book the user cannot write to only gets a message; the editor is offered only
				// when the book is writable.
				if (!e.ScrText.Writable(e.BookNum))
				{
					Alert.Show(string.Format(Localizer.Str("MainForm_73", "{0}.\n\nPlease contact your administrator."), e.Message),
						Localizer.Str("MainForm_74", "Paratext"));
				}
				else
				{
					Alert.Show(string.Format(Localizer.Str("MainForm_75", "{0}.\n\nPlease correct them to continue."), e.Message),
						Localizer.Str("MainForm_76", "Paratext"));
					try
					{
						correctingChapterization = true;
						// The raw editor opens at chapter 1 verse 1 of the failing book, in the
						// project's own versification.
						using (RawScrTextEditorForm frm = new RawScrTextEditorForm(e.ScrText, new VerseRef(e.BookNum, 1, 1, e.ScrText.Settings.Versification), false))
						{
							if (frm.ShowDialog() == DialogResult.OK)
							{
								Alert.Show(Localizer.Str("MainForm_77", "Please restart Paratext before continuing"),
									Localizer.Str("MainForm_78", "Paratext"));
							}
							else
							{
								Alert.Show(Localizer.Str("MainForm_79", "Warning: If you do not fix chapter number problems, Paratext may behave erratically."),
									Localizer.Str("MainForm_80", "Paratext"));
							}
						}
					}
					finally
					{
						// Cleared in finally so an exception from the dialog cannot leave later
						// errors suppressed for the rest of the session.
						correctingChapterization = false;
					}
				}
			});
		}

		private void FocusSharer_ReferenceReceived(object sender, EventArgs e)
		{
			if (IsDisposed)
				return;
			// A default reference carries no location, so no window group is scrolled for it.
			if (FocusSharer.Instance.Reference.IsDefault)
				return;
			Windows.ScrollWindowGroup(FocusSharer.Instance.Reference, FocusSharer.Instance.ScrollingGroup, true, null);
		}

		private void uiCrashRecoveryTimer_Tick(object sender, EventArgs e)
		{
			if (IsDisposed)
				return;
			// Each tick persists the window layout, safe-mode flag and recent layouts through
			// SaveState, and any error is swallowed so the timer keeps running.
			ErrorUtils.IgnoreErrors("Ignore errors while downloading a DBL resource, especially when one is already open", SaveState);
		}

		/// <summary>
		/// Timer tick that checks for program updates when automatic updates are enabled.
		/// </summary>
		/// <param name="sender">ignored</param>
		/// <param name="e">ignored</param>
		private void uiAutoupdateTimer_Tick(object sender, EventArgs e)
		{
			// do not bother to check for updates if we know one is waiting to be installed at next restart.
			if (paratextUpdateDownloaded)
			{
				// Once an update is waiting for restart, the timer is switched off for good; no
				// later tick re-enables it.
				uiAutoupdateTimer.Enabled = false;
				return;
			}
			if (Properties.Settings.Default.AutomaticUpdates && InternetAccess.Status != InternetUse.Refused)
				Paratext.Base.UpdateManager.CheckForUpdateAsync();
		}

		private void uiUploadUsageDataTimer_Tick(object sender, EventArgs e)
		{
			// Send all usage data each time we refresh.
			if (Paratext.Properties.Settings.Default.UploadUsageData)
			{
				// The upload runs on a background thread so the UI thread is not blocked, and the
				// thread does not keep the process alive at exit.
				Thread updateUsageThread = new Thread(() =>
				{
					UsageTracker.Default.UploadData();
				});
				updateUsageThread.IsBackground = true;
				updateUsageThread.Start();
			}
		}

		private void uiUploadUsageDataNotifyIcon_BalloonTipClicked(object sender, EventArgs e)
		{
			Properties.Settings.Default.UsageDataWarningGiven = true;
		}

		private void uiUploadUsageDataNotifyIcon_BalloonTipClosed(object sender, EventArgs e)
		{
			uiUserNotifyIcon.Visible = false;
			// Unhooking the click handler stops a later balloon on the same icon from setting the
			// warning-given flag.
			uiUserNotifyIcon.BalloonTipClicked -= uiUploadUsageDataNotifyIcon_BalloonTipClicked;
		}

		private void ShowInvalidReferenceBanner(object s, EventArgs e)

		{
			string input = Clipboard.GetText();
			// Clipboard text of 12 or more characters is laid out as a book list, with the title
			// and the input on separate lines. Shorter text is joined to the title with a space on
			// one line.
			bool isBooklist = input.Length >= 12;

			string cr = isBooklist ? "\n" : " ";
			// Input is cut down to at most 50 characters so a long clipboard cannot make the
			// banner huge.
			string displayInput = StringUtils.LimitLength(input, 50);

			var title = "Unsupported reference:";
			string messageText = String.Format(Localizer.Str("MainForm_81", "{0}{1}{2}"), title, cr, displayInput);

			List<ILabelSpan> spans = new List<ILabelSpan>();
			spans.Add(new LabelTextSpan(messageText, null, new TextStyle(false)));

			rbnInformationMessage.MessageType = RibbonMessageType.EmbeddedFMG;
			rbnInformationMessage.SetMessage(spans);
			rbnInformationMessage.EnableBorder(ThemeEx.GetColor(Theme.Current, "border_bright_red"));
			rbnInformationMessage.BringToFront();

			int titleWidth = TextRenderer.MeasureText(title, rbnInformationMessage.Font, Size.Empty).Width;
			int pathWidth = TextRenderer.MeasureText(displayInput, rbnInformationMessage.Font, Size.Empty).Width;
			int messageWidth = TextRenderer.MeasureText(messageText, rbnInformationMessage.Font, Size.Empty).Width;
			// Example: with clipboard text "GEN 1:99" (8 characters), the message is the single
			// line "Unsupported reference: GEN 1:99" and the width is that line's width. In the
			// two-line case, the width is the wider of the title and the input.
			int bannerWidth = isBooklist ? Math.Max(titleWidth, pathWidth) : messageWidth;
			double lineCount = isBooklist ? 1.6 : 1;

			// The 80 pixels add margin beyond the measured text. The height is one toolbar height,
			// or 1.6 of them for the two-line case.
			rbnInformationMessage.Size = new Size(bannerWidth + 80, Convert.ToInt32(uiToolStrip.Height * lineCount));
			// The banner sits just below the toolbar, left-aligned with the verse control.
			rbnInformationMessage.Location = new Point(uiVerseControlHost.VerseControl.Location.X, uiToolStrip.Location.Y + uiToolStrip.Size.Height);
			rbnInformationMessage.Visible = true;

			UpdateState();
		}

		private static void AddItemsToMenu<T>(
			ToolStripMenuItem menu,
			ToolStripItem startItem,
			ToolStripMenuItem overflowItem,
			int maxDisplayedItems,
			string menuItemNamePrefix,
			List<KeyValuePair<string, T>> collectionList,
			EventHandler menuClickHandler,
			Action<ToolStripMenuItem, int> setupItem = null,
			ToolStripItem stopItem = null)
		{
			// With no start item, iMenu is -1, so new items are inserted from the top of the
			// drop-down.
			int iMenu = startItem != null ? menu.DropDownItems.IndexOf(startItem) : -1;
			int iMenuItem = iMenu + 1;

			// After the start menu items, make sure any old menu items have been removed.
			while (iMenuItem < menu.DropDownItems.Count && menu.DropDownItems[iMenuItem] != (overflowItem ?? stopItem))
				menu.DropDownItems.RemoveAt(iMenuItem);
			// The overflow submenu is shown only when there are more entries than
			// maxDisplayedItems, and it is emptied before being refilled.
			if (overflowItem != null)
			{
				overflowItem.Visible = collectionList.Count > maxDisplayedItems;
				overflowItem.DropDownItems.Clear();
			}
			int insertedCount = 0;
			for (int i = 0; i < collectionList.Count; i++)
			{
				ToolStripMenuItem item = new ToolStripMenuItem(collectionList[i].Key);
				// The hash code keeps each generated item name distinct within the prefix.
				item.Name = menuItemNamePrefix + "." + item.GetHashCode();
				item.Tag = collectionList[i];
				item.Click += menuClickHandler;
				// A blocked item is skipped but keeps its index i. Later items go in after the
				// items already inserted, so no gap is left.
				if (SafeModeManager.Default.IsControlBlocked(item))
					continue;

				if (setupItem != null)
					setupItem(item, i);
				// Example: maxDisplayedItems 3 and five entries with none blocked give three items
				// inserted after startItem and entries 3 and 4 in the overflow submenu. Without an
				// overflow item, all entries go into the menu itself.
				if (i < maxDisplayedItems || overflowItem == null)
					menu.DropDownItems.Insert(iMenu + 1 + insertedCount++, item);
				else
					overflowItem.DropDownItems.Add(item);
			}
		}

		private void UpdateParallelPassageStatus()
		{
			// The button is enabled only for a scripture project that is not a Marble resource or
			// dictionary, and only when source-language resources are available.
			if (ActiveScriptureText != null && ActiveScriptureText.Settings.TranslationInfo.Type.IsScripture() && ActiveScriptureText.Settings.IsMarbleResource == false &&
				ActiveScriptureText.IsDictionary == false && AreSourceLanguageResourcesAvailable(false))
			{
				var verseRef = ActiveWindow?.Reference ?? Reference;
				// The reference is put into the Original versification before it is compared with
				// the parallel-passage list.
				verseRef.ChangeVersification(ScrVers.Original);
				var projectBooks = ActiveScriptureText.GetJoinedText(verseRef.BookNum).Settings.BooksPresentSet;

				// A link counts when a passage in this book and chapter has a head range that
				// covers the current verse. It also needs another verse reference, not its own
				// head, in a book present in the project.
				bool linksFound = ParallelPassageAccessor.GetAllPassages().Any(p => p.Reference.BookNum == verseRef.BookNum
					&& p.Reference.ChapterNum == verseRef.ChapterNum
					&& p.FullHeadReference.AllVerses().Any(vref => vref.VerseNum == verseRef.VerseNum)
					&& p.Verses.Any(r => r.Equals(p.FullHeadReference) == false && projectBooks.IsSelected(r.BookNum)));

				uiParallelPassagesButton.Image = Theme.Current.GetImage(linksFound ? "parallel_passages_found" : "parallel_passages");
				uiParallelPassagesButton.Enabled = true;
			}
			else
				uiParallelPassagesButton.Enabled = false;
		}

		/// <summary>
		/// Saves the current state of the form for next time by serializing it in a file
		/// </summary>
		private void SaveState()
		{
			// Nothing is saved until the verse control exists.
			if (VerseControl == null)
				return;
			Properties.Settings.Default.WindowCollectionMemento = Windows.GetState(false);
			Properties.Settings.Default.SimplifiedUi = SafeModeManager.Default.SafeMode;
			Properties.Settings.Default.RecentlyUsedLayouts = recentlyUsedLayouts.ToString();
			Properties.Settings.Default.SafeSave();
		}

		private static void SetWindowCombinationShortcut(ToolStripMenuItem item, int i)
		{
			// Positions past the end of windowComboShortcuts get no shortcut; the others get their
			// entry combined with Shift.
			if (i >= windowComboShortcuts.Length)
				return;
			item.ShortcutKeys = windowComboShortcuts[i] | Keys.Shift;
		}

		private bool PrepareForSendReceive()
		{
			// Distinct makes each open project persist its changes once even when several windows
			// show it. All stops at the first project that refuses.
			bool canProceed = Windows.ParatextWindows
				.Select(form => form.ScriptureText)
				.Where(scrText => scrText != null)
				.Distinct()
				.All(scrText => scrText.PersistChanges(false));
			if (!canProceed)
				return false;

			// Non-Paratext windows that take part in send/receive are then asked in turn; any
			// refusal cancels the whole preparation.
			canProceed &= GetOpenFormsNonParatextWindows()
				.OfType<INotifySendReceive>()
				.All(form => form.PrepareForSendReceive());
			if (!canProceed)
				return false;

			// Windows are saved only after every project and participating window has agreed.
			Windows.ParatextWindows.ForEach(pw => pw.Save());
			return true;
		}

		/// <summary>
		/// Checks the Registry server for any updates.
		/// </summary>
		public static void CheckForUpdatesAsync()
		{
			// Unlike the menu toggle, this does not change the setting; it only starts a check or
			// cancels a running download to match it.
			if (Properties.Settings.Default.AutomaticUpdates)
				Paratext.Base.UpdateManager.CheckForUpdateAsync();
			else
				Paratext.Base.UpdateManager.CancelCurrentDownload();
		}

		private void AutomaticUpdatesClick()
		{
			// Internet safety is verified before the setting is flipped. The flipped value is
			// saved, mirrored into the menu check and the update manager, and then a check starts
			// or any download is cancelled.
			InternetAccess.VerifySafety();
			Properties.Settings.Default.AutomaticUpdates = !Properties.Settings.Default.AutomaticUpdates;
			Properties.Settings.Default.SafeSave();
			enableAutomaticUpdatesToolStripMenuItem.Checked = Properties.Settings.Default.AutomaticUpdates;
			Paratext.Base.UpdateManager.AutoUpdatesOn = Properties.Settings.Default.AutomaticUpdates;
			if (Properties.Settings.Default.AutomaticUpdates)
				Paratext.Base.UpdateManager.CheckForUpdateAsync();
			else
				Paratext.Base.UpdateManager.CancelCurrentDownload();
		}

		#region UI Controls
		/// <summary>
		/// Updates the state of the main form
		/// </summary>
		private void UpdateState()
		{
			var scrText = ActiveScriptureText;

			// There are some things we shouldn't allow a guest user to do
			var user = scrText?.User ?? RegistrationInfo.DefaultUser;
			// Guest status comes from the active project's user, or from the default registered
			// user when no project is active.
			bool guest = user.IsGuest;
			bool writable = scrText != null;
			bool unprotected = writable && !scrText.IsProtectedText;
			// Developer menus appear only when Shift is held at the moment this refresh runs.
			bool developerMenus = ControlExtensions.PortableModifierKeys == Keys.Shift;
			bool serversReachable = InternetAccess.Status != InternetUse.Refused;

			newProjectToolStripMenuItem.Enabled = !guest;

			saveAllToolStripMenuItem.Enabled = unprotected;
			deleteEntireProjectToolStripMenuItem.Enabled = ScrTextCollection.ScrTexts(IncludeProjects.All).Any();

			viewBackupLogToolStripMenuItem.Enabled = File.Exists(Backup.BackupLogFile);
			backupToFileToolStripMenuItem.Enabled = unprotected;
			restoreFromFileToolStripMenuItem.Enabled = !guest;
			supportAndDevelopmentToolStripMenuItem.Visible = developerMenus;
			baseProjectPlansToolStripMenuItem.Visible = developerMenus;
			advancedLoggingStatusMenuItem.Checked = advancedLogging;

			uploadUsageDataToolStripMenuItem.Enabled = serversReachable;

			accessLogosResourcesToolStripMenuItem.Enabled =
				LogosAccess.SingleInstance != null && LogosAccess.SingleInstance.GetLogosVersion() != 0;
			pluginManagerToolStripMenuItem.Visible = Plugins.Legacy.LegacyPluginManager.Default?.InstalledPlugins != null;
			uiEnableDBLColumnSR.Enabled = serversReachable;
			uiEnableDBLColumnSR.Checked = Properties.Settings.Default.DBLStatusColumnSR;

			//GNC items:
			int cntGlobalConsultantNoteTypes = ScrTextCollection.ScrTexts(IncludeProjects.OnlyNoteTypes).Count(scr => scr.Settings.TranslationInfo.Type == ProjectType.GlobalConsultantNotes);
			importIntoGToolStripMenuItem.Enabled = cntGlobalConsultantNoteTypes >= 1;
			importIntoGToolStripMenuItem.Visible = developerMenus;
			publishAcceptedGlobalConsultantNotesToolStripMenuItem.Enabled = cntGlobalConsultantNoteTypes >= 2;
			publishAcceptedGlobalConsultantNotesToolStripMenuItem.Visible = developerMenus;

			//imports
			int cntInterlinearNoteTypes = ScrTextCollection.ScrTexts(IncludeProjects.OnlyNotes).Count(scr => scr.Settings.TranslationInfo.Type.IsNoteType());

			importBTListToolStripMenuItem.Enabled = true;
			importTNENotesToolStripMenuItem.Enabled = cntInterlinearNoteTypes > 0;

			// Show Usage stats menu according to current user
			uiToolsAdvancedDisplayUsage.Visible = user.HasAnalyticsAccess;

			//Update maximum number of panes that can be arranged
			arrangeIntoColumnsToolStripMenuItem.MaxLayoutElements = Windows.MainWindowPanes.Count();
			arrangeIntoRowsToolStripMenuItem.MaxLayoutElements = Windows.MainWindowPanes.Count();
			// Close All is enabled when any Paratext window or any other open form besides this
			// one exists.
			closeAllToolStripMenuItem.Enabled = Windows.ParatextWindows.Any() || Application.OpenForms.OfType<Form>().Any(f => f != this);
			undoMoveToolStripMenuItem.Enabled = Windows.CanUndoLayoutChange;
			undoMoveToolStripMenuItem.Text = GetLayoutChangeText();
			dblOverridesGroup.Visible = Properties.Settings.Default.DBLShowOverrides || InternetAccess.HasDBLOrGbcServerOverrides;
			enableAutomaticUpdatesToolStripMenuItem.Checked = Properties.Settings.Default.AutomaticUpdates;
			uiHelpCheckUpdates.Enabled = serversReachable;
			enableAutomaticUpdatesToolStripMenuItem.Enabled = serversReachable;

			uiHelpEditorMenuItem.Visible = developerMenus;

			// LiSaFT
			LiSaFT.IsEnabled = Properties.Settings.Default.ContextToLogos;

			createEncodedOfflineUserListToolStripMenuItem.Visible = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutChangeText()
		{
			switch (Windows.LastLayoutChange)
			{
				case LayoutChangeType.MoveTab:
					return Localizer.Str("MainForm_83", "Undo tab move");
				case LayoutChangeType.CloseTab:
					return Localizer.Str("MainForm_84", "Undo tab close");
				case LayoutChangeType.OpenTab:
					return Localizer.Str("MainForm_85", "Undo tab open");
				default:
					return Localizer.Str("MainForm_82", "Undo layout change");
			}
		}

		/// <summary>
		/// Sets the main window caption
		/// </summary>
		private void SetWindowCaption()
		{
			string releaseType;
			// Example: a Beta build run by a guest gets the title with version, then " BETA", "
			// [GUEST USER]" and the server status suffix.
			switch (ParatextInfo.VersionReleaseType)
			{
				case VersionReleaseType.Alpha:
					releaseType = " ALPHA";
					break;
				case VersionReleaseType.Beta_Candidate:
					releaseType = " BETA Candidate";
					break;
				case VersionReleaseType.Beta:
					releaseType = " BETA";
					break;
				default:
					releaseType = "";
					break;
			}
			string caption = ParatextInfo.ParatextTitleWithVersion + releaseType;
			if (RegistrationInfo.DefaultUser.IsGuest)
				caption += Localizer.Str("MainForm_86", " [GUEST USER]");
			caption += InternetAccess.WindowTitleServerStatusSuffix;
			Text = caption;
			titleBar.ShowTitle = true;
		}
		#endregion

		private static void ShowParatextResourcesNotAvailableMessage()
		{
			string caption = Localizer.Str("MainForm_87", "Paratext");
			string msg = Localizer.Str("MainForm_88", "Access to the Source Language Tools is not authorized because {0} is not a verified member of an Organization in the Paratext Registry.");
			msg = string.Format(msg, RegistrationInfo.DefaultUser.Name);
			string requestButtonText = Localizer.Str("MainForm_89", "Request membership");
			string cancelButtonText = Localizer.Str("MainForm_90", "Cancel");
			using (var dlg = new CustomDualButtonForm(msg, caption, requestButtonText, cancelButtonText, AlertLevel.Info))
			{
				// Only the Yes result, from the request button, opens the user's Registry page in
				// the system browser.
				if (dlg.ShowDialog() == DialogResult.Yes)
					System.Diagnostics.ProcessExtensions.OpenLinkInSystemBrowser(InternetAccess.RegistryServer + "/users/me");
			}
		}

		private string GetTranslatedText(string appId, string fromLang, string toLang, string text)
		{
			// The REST client is created on first use and reused by later calls.
			if (translationClient == null)
				translationClient = new RESTClient("https://api.microsofttranslator.com/V2/Http.svc/");
			RESTClient.CgiCallOptions options = new RESTClient.CgiCallOptions();
			// The application code entered by the user is sent as the subscription key header.
			options.Headers["Ocp-Apim-Subscription-Key"] = appId;
			string response = translationClient.Get(options, "Translate", "from", fromLang, "to", toLang, "text", text);
			// The service replies with XML, and the translation is its inner text.
			XElement xml = XElement.Parse(response);
			return xml.GetInnerText();
		}

		private string RequestApplicationId()
		{
			// The prompt starts with an empty default value.
			return InputBoxForm.Show(ActiveForm, Localizer.Str("MainForm_91", "Translation application code:"),
				Localizer.Str("MainForm_92", "Enter assigned translation code"), "", null, null, null);
		}

		private void showHelpFeedbackForm(FeedbackType feedbackType, string contextDetails)
		{
			ReportProblemForm.Display(this, feedbackType, contextDetails, includeInfo: false);
		}

		/// <summary>
		/// Background thread that will update the latest survey from the Paratext website
		/// </summary>
		private void CheckForSurveyAsync()
		{
			// The survey is looked up only when internet use is not refused and the official
			// servers are selected.
			if (InternetAccess.Status == InternetUse.Refused || InternetAccess.SelectedServers != ServerType.Official)
				return;

			Thread surveyThread = new Thread(() =>
			{
				// Failures on the thread are swallowed because the survey is optional.
				ErrorUtils.IgnoreErrors("Checking for survey is not critical", CheckForSurvey);
			});
			surveyThread.Name = "SurveyThread";
			surveyThread.IsBackground = true;
			surveyThread.Start();
		}

		private void CheckForSurvey()
		{
			string outputDir = null,
					surveyId = null,
					content = null,
					title = null,
					link = null,
					loadJsonSurvey = "paratext_survey.json";
			Dictionary<string, string> resp = null;

			string outputPath = Path.Combine(ParatextInfo.AppDataFolder, "paratext_survey.json");

			// The local copy acts as a one-day cache: a file written today is read back, and
			// otherwise the prompt is downloaded again, which also rewrites the file.
			if (File.Exists(outputPath))
			{
				if (File.GetLastWriteTime(outputPath).Date == DateTime.Today)
				{
					string jsonString = File.ReadAllText(outputPath);
					ErrorUtils.IgnoreErrors("Paratext Survey data can be skipped",
						() => resp = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString), true);
				}
				else
				{
					// outputDir is still null here, so null goes in as the download's second
					// argument, and the JSON is written to outputPath.
					resp = DownloadSurveyPrompt(loadJsonSurvey, outputDir, outputPath);
				}
			}
			else
			{
				resp = DownloadSurveyPrompt(loadJsonSurvey, outputDir, outputPath);
			}

			// A response without an "id" entry ends the check with no prompt.
			if (resp == null || resp.Count == 0 || !resp.TryGetValue("id", out surveyId))
			{
				return;
			}

			// The first survey id seen is stored when none is recorded yet.
			if (string.IsNullOrEmpty(Paratext.Properties.Settings.Default.DisabledSurveryId))
			{
				Paratext.Properties.Settings.Default.DisabledSurveryId = surveyId;
				Paratext.Properties.Settings.Default.SafeSave();
			}

			// The prompt is skipped only when surveys are disabled and the stored id matches this
			// survey's id, so a survey with a new id is not blocked by this check.
			if (Paratext.Properties.Settings.Default.DisableSurvey && Paratext.Properties.Settings.Default.DisabledSurveryId == surveyId)
			{
				return;
			}

			// All three of prompt, title and link must be present; the form is then created later
			// on the UI thread, since this method runs on the survey thread.
			if (resp.TryGetValue("prompt", out content) && resp.TryGetValue("title", out title) && resp.TryGetValue("link", out link))
			{
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					ShowSurveyNotificationWithDelay(content, title, link, surveyId);
				});
			}
		}

		/// <summary>
		/// Invites the user to the survey a little after the call, so the windows of the start are open first.
		/// </summary>
		private void ShowSurveyNotificationWithDelay(string content, string title, string link, string surveyId)
		{
			// The timer fires once after 10 seconds. It disposes itself on that first tick and
			// does nothing if the main form has since been disposed.
			var timer = new System.Windows.Forms.Timer { Interval = 10000 };
			timer.Tick += (s, e) =>
			{
				timer.Dispose();
				if (IsDisposed)
					return;
				var form = new SurveyPromptForm(surveyId, title, content, link);
				form.FormClosing += surveyPrompt_FormClosing;
				form.Show(this);
			};
			timer.Start();
		}

		/// <summary>
		/// Method to download the survey json file from the Download Manager and Writes it to user directory.
		/// </summary>
		/// <param name="fileOnServer">Name of the file that needs to be downloaded</param>
		/// <param name="loadStr">Required ID of the codebase for downloading the json file</param>
		/// <param name="outputDirPrompt">Folder name containing the Survey Prompt</param>
		/// <returns></returns>
		private static Dictionary<string, string> DownloadSurveyPrompt(string fileOnServer, string loadStr, string outputDirPrompt)
		{
			// Download survey prompt text from resources
			byte[] promptBytes = ResourceManifest.GetMediaServerFile(fileOnServer, loadStr);
			// An empty dictionary is returned when nothing was downloaded or the JSON could not be
			// parsed. The caller then finds no "id" and stops.
			string promptJsonStr;
			Dictionary<string, string> promptDict = new Dictionary<string, string>();
			if (promptBytes != null)
			{
				promptJsonStr = Encoding.UTF8.GetString(promptBytes);
				ErrorUtils.IgnoreErrors("Paratext survey can be skipped", () =>
				{
					promptDict = (Dictionary<string, string>)JsonConvert.DeserializeObject(promptJsonStr, (typeof(Dictionary<string, string>)));
					// The file is written only after the JSON has deserialized, so an unparsable
					// download does not replace the cached copy.
					File.WriteAllText(outputDirPrompt, promptJsonStr);
				});
			}
			return promptDict;
		}

		private void pluginManagerToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// UpdateState shows this menu item only when the installed plugin list is non-null.
			using (var form = new Plugins.Legacy.LegacyPluginListForm(Plugins.Legacy.LegacyPluginManager.Default.InstalledPlugins))
				form.ShowDialog(this);
		}

		#region overrides

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				windowHelper?.Dispose();
				// The static Current reference is cleared only when it still points at this form.
				if (Current == this)
					Current = null;
				LiSaFT.Close();
				if (components != null)
					components.Dispose();
				// The crash-recovery timer is stopped so no further SaveState tick runs during
				// disposal.
				if (uiCrashRecoveryTimer != null)
					uiCrashRecoveryTimer.Enabled = false;
			}
			base.Dispose(disposing);
		}
		#endregion
	}
}

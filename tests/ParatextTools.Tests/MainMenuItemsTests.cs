/*
 * Starts the whole program once for the fixture and uses its main-window menu items through
 * ClickMenuItem, reflection on MainForm's private fields, and real mouse clicks. OneTimeSetUp
 * writes project MMI, starts the program with its error reporting redirected into errors, shows
 * MainForm and opens one text window. After each test, TearDown closes every other window, resets
 * that text window and fails if any exception was reported. Answer answers a dialog that a clicked
 * job shows modally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.ProblemReporter;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>The main window's menu as the user opens it (the title bar's menu button) and its items that had no job,
	/// started as MainWindowTests starts the main window (behind the registration check)</summary>
	[TestFixture]
	public partial class MainMenuItemsTests
	{
		private string projects;
		private MainForm main;
		private ScrText scrText;
		private TextForm textWindow;
		/// <summary>
		/// Collects exceptions from both the thread-exception event and the replacement reporter.
		/// TearDown empties it after every test.
		/// </summary>
		private readonly List<Exception> errors = new List<Exception>();
		/// <summary>
		/// The program's own reporter, put back when the fixture ends.
		/// </summary>
		private ErrorReporter programsReporter;

		[OneTimeSetUp]
		public void StartMainWindowOnAProject()
		{
			projects = ProgramStart.MakeProjectsFolder();	// removed at the end of the run
			Directory.CreateDirectory(Path.Combine(projects, "MMI"));
			File.WriteAllText(Path.Combine(projects, "MMI", "Settings.xml"),
				"<ScriptureText><Name>MMI</Name><Guid>0e5f</Guid><FileNamePostPart>MMI.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, "MMI", "41MATMMI.SFM"), "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n\\v 2 More.\r\n\\c 2\r\n\\p\r\n\\v 1 Two.\r\n");
			ProgramStart.Run(() =>
			{
				((ParatextErrorReporter)ErrorReporter.Default).ApplicationThreadExceptionThrown += (s, e) => errors.Add(e.Exception);
				// The program's reporter is kept before it is replaced, so it can be put back.
				programsReporter = ErrorReporter.Default;
				// The replacement adds every reported exception to errors instead of showing it.
				ErrorReporter.Default = new ParatextErrorReporter((e, attachments) => errors.Add(e));
			});
			main = new MainForm();
			main.Show();
			Application.DoEvents();
			scrText = ScrTextCollection.Get("MMI");
			// Versioning is set up for MMI before its window opens.
			Paratext.Data.Repository.VersioningManager.Get(scrText);
			// Opens one text window on MMI with the default placement; the tests use it as
			// textWindow.
			main.Windows.OpenNewWindows(new List<ItemToOpen> { new ItemToOpen { Project = scrText } }, OpenAsType.Default, false);
			Application.DoEvents();
			textWindow = main.Windows.ParatextWindows.OfType<TextForm>().Single();
		}

		[OneTimeTearDown]
		public void CloseMainWindow()
		{
			// If setup failed before the folder was made, there is nothing to undo.
			if (projects == null)
				return;
			main?.Close();
			main?.Dispose();
			// The reporter is restored before the program ends.
			ErrorReporter.Default = programsReporter;
			ProgramStart.End();
			Directory.Delete(projects, true);
		}

		[TearDown]
		public void CloseTheJobsWindows()
		{
			// A test such as Close All may have closed the text window, so it is reopened and the
			// field updated.
			textWindow = main.Windows.ParatextWindows.OfType<TextForm>().FirstOrDefault() ?? (TextForm)main.Windows.OpenNewWindow(scrText);
			foreach (ParatextWindow window in main.Windows.ParatextWindows.Where(w => w != textWindow).ToList())
				window.Close();
			// Scroll group A and an active text window give every test the same start.
			textWindow.ScrollingGroup = ScrollGroup.A;
			textWindow.MakeActive();
			Application.DoEvents();
			// The errors are copied and cleared before the assert, so one test's errors never fail
			// the next test.
			List<string> reported = errors.Select(e => e.ToString()).ToList();
			errors.Clear();
			Assert.That(reported, Is.Empty);
		}

		/// <summary>Runs the job; the window of type T it opens is answered as the user would</summary>
		private static void Answer<T>(Action job, Action<T> answer) where T : Form
		{
			bool answered = false;
			// Forms already open are excluded, so an older form of type T is not mistaken for the
			// new one.
			List<Form> before = Application.OpenForms.Cast<Form>().ToList();
			// job() blocks while its dialog is modal. The timer still ticks in the dialog's
			// message loop and looks every 100 ms for a new visible form of type T.
			using (var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true })
			{
				timer.Tick += (s, e) =>
				{
					T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && !before.Contains(f));
					if (form == null)
						return;
					// Stopping the timer first means the form is answered only once.
					timer.Stop();
					answered = true;
					answer(form);
				};
				job();
			}
			// If the job returned without showing a form of type T, the test fails by the form's
			// type name.
			Assert.That(answered, Is.True, typeof(T).Name + " did not open");
		}

		/// <summary>Opens the main menu with a mouse click on the title bar's menu button; gives the menu's page</summary>
		private Adaptor.FirefoxHtmlEditor OpenMainMenu()
		{
			Thread.Sleep(600);	// the button takes no second click within half a second
			MouseClick(Descendants(main).OfType<Paratext.Base.MegaMenu.MegaMenuButton>().Single(b => b.IsMainMenuIcon));
			Control menu = null;
			for (int i = 0; i < 100 && menu == null; i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
				// The open popup is read from MegaMenuButton's private static field. The loop
				// retries up to 100 times at 10 ms, about one second, until it holds a hosted
				// control.
				var popup = (ToolStripDropDown)typeof(Paratext.Base.MegaMenu.MegaMenuButton)
					.GetField("activePopup", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);	// the menu shown
				menu = popup?.Items.OfType<ToolStripControlHost>().Select(h => h.Control).FirstOrDefault();
			}
			Assert.That(menu, Is.Not.Null, "the menu did not open");
			// The menu's items are HTML in the single Firefox editor inside the popup.
			return Descendants(menu).OfType<Adaptor.FirefoxHtmlEditor>().Single();
		}

		/// <summary>Two windows in two panes, as the user makes them by dragging the list window's tab to a side</summary>
		private ParatextWindow ListBesideText(WeifenLuo.WinFormsUI.Docking.DockAlignment side = WeifenLuo.WinFormsUI.Docking.DockAlignment.Right)
		{
			Click("listToolStripMenuItem");
			var list = main.Windows.ParatextWindows.OfType<Paratext.EditMenu.ListForm>().Single();
			// Docks the list into the text window's pane on the given side at proportion 0.5,
			// making two panes.
			list.Show(textWindow.Pane, side, 0.5);
			Application.DoEvents();
			return list;
		}

		/// <summary>
		/// Reads a private MainForm field by name. A misspelled name gives a null field, and the
		/// GetValue call then throws.
		/// </summary>
		private ToolStripItem Item(string menuItem) =>
			(ToolStripItem)typeof(MainForm).GetField(menuItem, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);

		private void Click(string menuItem) => ClickMenuItem(main, menuItem);

		[Test]
		public void TitleBarMenuButtonShowsTheMainMenusItems()
		{
			string text = OpenMainMenu().GetDocument();
			Paratext.Base.MegaMenu.MegaMenuButton.ClosePopupMenu();
			Assert.That(text, Does.Contain("Send/Receive projects...").And.Contain("Exit").And.Contain("Help contents"));
		}

		[Test]
		public void ClickingInAWindowMakesItTheActiveOne()
		{
			ParatextWindow list = ListBesideText();
			// A click on the first visible control larger than 20 by 20 pixels reaches each window
			// as a user's click would.
			MouseClick(Descendants(list).First(c => c.Visible && c.Width > 20 && c.Height > 20));
			Application.DoEvents();
			Assert.That(main.ActiveWindow, Is.SameAs(list));
			Control inText = Descendants(textWindow).First(c => c.Visible && c.Width > 20 && c.Height > 20);
			MouseClick(inText);
			Application.DoEvents();
			Assert.That(main.ActiveWindow, Is.SameAs(textWindow));
			Assert.That(main.ActiveScriptureText, Is.SameAs(scrText));
		}

		[Test]
		public void BackReturnsTheWindowsGroupToTheReferenceTypedBefore()
		{
			// Moving through group B: 1:1, next verse 1:2, next chapter 2:1. Back returns to 1:2,
			// the reference before the last move.
			textWindow.ScrollingGroup = ScrollGroup.B;
			main.VerseControl.VerseRef = new VerseRef("MAT 1:1", scrText.Settings.Versification);
			main.VerseControl.NextVerse();	// the verse box's next verse and next chapter (Ctrl+Down, F8)
			main.VerseControl.NextChapter();
			Assert.That(textWindow.Reference.ChapterNum, Is.EqualTo(2));
			((ToolStripSplitButton)Item("backToolStripSplitButton")).PerformButtonClick();
			Assert.That(textWindow.Reference.ToString(), Is.EqualTo("MAT 1:2"));
		}

		[Test]
		public void SettingsKeepTheProxyChosen()
		{
			// The internet status and the process's default web proxy are kept and put back in
			// finally.
			InternetUse before = InternetAccess.RawStatus;
			System.Net.IWebProxy proxy = System.Net.WebRequest.DefaultWebProxy;
			try
			{
				Answer<Form>(() => Click("optionsToolStripMenuItem"), form =>
				{
					Descendants(form).OfType<RadioButton>().Single(r => r.Text.Contains("proxy")).Checked = true;
					Descendants(form).Single(c => c.Name == "uiProxyHost").Text = "127.0.0.1";
					Descendants(form).Single(c => c.Name == "uiProxyPort").Text = "3128";
					((Button)form.AcceptButton).PerformClick();
				});
				Assert.That(InternetAccess.RawStatus, Is.EqualTo(InternetUse.Manual));
				Assert.That(InternetAccess.ProxyHost + ":" + InternetAccess.ProxyPort, Is.EqualTo("127.0.0.1:3128"));
				// opened again, the proxy is the one option ticked: a click on another chooses it
				Answer<Form>(() => Click("optionsToolStripMenuItem"), form =>
				{
					Descendants(form).OfType<RadioButton>().Single(r => r.Text.StartsWith("Use the internet")).PerformClick();
					((Button)form.AcceptButton).PerformClick();
				});
				Assert.That(InternetAccess.RawStatus, Is.EqualTo(InternetUse.Unrestricted));
			}
			finally
			{
				// The proxy is cleared and the earlier status and default proxy restored, whatever
				// the test reached.
				InternetAccess.SetProxy(null, 0, null, null, null);
				InternetAccess.RawStatus = before;
				System.Net.WebRequest.DefaultWebProxy = proxy;
			}
		}

		[Test]
		public void FullMenusSwitchesTheSimplifiedMenus()
		{
			// Clicking twice must flip the check and then bring back the starting state.
			bool full = ((ToolStripMenuItem)Item("fullMenusToolStripMenuItem")).Checked;
			Click("fullMenusToolStripMenuItem");
			Assert.That(((ToolStripMenuItem)Item("fullMenusToolStripMenuItem")).Checked, Is.EqualTo(!full));
			Click("fullMenusToolStripMenuItem");
			Assert.That(((ToolStripMenuItem)Item("fullMenusToolStripMenuItem")).Checked, Is.EqualTo(full));
		}

		[Test]
		public void ReleaseStageBetaIsKeptForTheUpdates()
		{
			string path = Program.ReleaseStagePath;
			Program.ReleaseStagePath = Path.Combine(projects, "ReleaseStage.txt");	// one folder: mono's IOMAP may see the data folder twice
			try
			{
				Click("uiReleaseStageBeta");
				Assert.That(File.ReadAllText(Program.ReleaseStagePath), Is.EqualTo("Beta"));
				Assert.That(((ToolStripMenuItem)Item("uiReleaseStageBeta")).Checked, Is.True);
				Click("uiReleaseStageNormal");
				Assert.That(((ToolStripMenuItem)Item("uiReleaseStageNormal")).Checked, Is.True);
			}
			finally
			{
				Program.ReleaseStagePath = path;
			}
		}

		[Test]
		public void AdvancedLoggingSwitchesOnAndOff()
		{
			Click("advancedLoggingStatusMenuItem");
			Assert.That(MainForm.AdvancedLogging, Is.True);
			Click("advancedLoggingStatusMenuItem");
			Assert.That(MainForm.AdvancedLogging, Is.False);
		}

		[Test]
		public void TraceLogOpensInTheViewerOrTellsWhereTheLogIs()
		{
			List<string> alerts = Alerts(() => Click("traceLogToolStripMenuItem"));
			if (File.Exists("/usr/bin/gedit"))	// the text viewer the job starts on the log
				Assert.That(alerts, Is.Empty);
			else
				Assert.That(alerts, Has.Some.Contains(Program.Logger.LogFilePath));
		}

		[Test]
		public void VerifyProjectRepositoriesFindsNoErrors()
		{
			Assert.That(Alerts(() => Click("verifyProjectRepositoriesToolStripMenuItem")), Has.Some.Contains("No errors found"));
		}

		[Test]
		public void GlossDataLossCheckReportsOnTheProject()
		{
			Assert.That(Alerts(() => Click("checkForPossibleGlossDataLossToolStripMenuItem")), Has.Some.Contains("MMI"));
		}

		[Test]
		public void CloseAllClosesEveryWindow()
		{
			Click("listToolStripMenuItem");
			Click("closeAllToolStripMenuItem");
			Application.DoEvents();
			Assert.That(main.Windows.ParatextWindows, Is.Empty);
		}

		[Test]
		public void SavedLayoutOpensWithItsArrangement()
		{
			ListBesideText();
			Answer<Paratext.WindowMenu.SaveTextCombinationsForm>(() => Click("saveTextCombinationToolStripMenuItem"), form =>
			{
				form.Controls[0].Controls.OfType<TextBox>().Single().Text = "Side by side";
				((Button)form.AcceptButton).PerformClick();
			});
			// All windows are closed and the menus refreshed, so the layout menu lists the saved
			// layout. It is searched for in both the layout menu and its "more combinations"
			// submenu.
			main.Windows.CloseAllWindows();
			main.UpdateMenuStatus();
			var layouts = (ToolStripMenuItem)Item("layoutToolStripMenuItem");
			layouts.DropDownItems.OfType<ToolStripMenuItem>().Concat(((ToolStripMenuItem)Item("moreCombinationsToolStripMenuItem")).DropDownItems.OfType<ToolStripMenuItem>())
				.First(i => i.Text.Contains("Side by side")).PerformClick();
			Application.DoEvents();
			Assert.That(main.Windows.ParatextWindows.Count(), Is.EqualTo(2));
			// Two panes show that the layout restored the docking, not only the windows.
			Assert.That(main.Windows.MainWindowPanes.Count(), Is.EqualTo(2), "the windows come back side by side, not as tabs");
		}

		[Test]
		public void HelpContentsOpensTheHelpBrowser()
		{
			Assert.That(Opens<Form>(() => Click("contentsIndexSearchToolStripMenuItem")), Does.Contain("Help"));
		}

		[Test]
		public void ReportAProblemOpensTheReportWindow()
		{
			Opens<ReportProblemForm>(() => Click("reportAProblemToolStripMenuItem"));
		}

		[Test]
		public void RegistrationInformationOpensTheRegistration()
		{
			Opens<RegistrationForm>(() => Click("helpChangeRegistration"));
		}

		[Test]
		public void ImportBiblicalTermsListAsksForTheListFile()
		{
			Opens<Form>(() => Click("importBTListToolStripMenuItem"));
		}

		[Test]
		public void AboutShowsTheVersion()
		{
			Opens<Form>(() => Click("aboutParatextToolStripMenuItem"));
		}

		[Test]
		public void CheckForUpdatesAndTheDBLColumnWorkWhenTheInternetMayBeUsed()
		{
			InternetUse before = InternetAccess.RawStatus;
			// The update check runs only where the internet may be used, so the status is raised
			// here and restored in finally.
			InternetAccess.RawStatus = InternetUse.Unrestricted;
			try
			{
				Opens<UpdateStatusForm>(() => Click("uiHelpCheckUpdates"));
				bool shown = ((ToolStripMenuItem)Item("uiEnableDBLColumnSR")).Checked;
				Click("uiEnableDBLColumnSR");
				// The menu states are refreshed before the check mark is read. The second click
				// puts the column setting back.
				main.UpdateMenuStatus();
				Assert.That(((ToolStripMenuItem)Item("uiEnableDBLColumnSR")).Checked, Is.EqualTo(!shown));
				Click("uiEnableDBLColumnSR");
			}
			finally
			{
				InternetAccess.RawStatus = before;
			}
		}
	}
}

/*
 * Opens project windows through the running main window for Paratext Live sessions, the list
 * window, Find and replace, and the study Bible verse log. One-time setup writes TRY with a MAT
 * book and TWO with settings only. It redirects error reporting and progress as the program does,
 * shows MainForm and opens TRY's one text window, kept in textWindow. Until pumps messages while
 * waiting, Mouse fires DOM mouse events, and Answering answers or closes the windows a job opens.
 * Saved settings a test changes are restored in finally, and no reported error may remain after
 * any test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Gecko;
using NUnit.Framework;
using Paratext;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.ProblemReporter;
using Paratext.Data.Repository;
using Paratext.Data.StudyBible;
using Paratext.PTLive;
using Paratext.SubsystemInterfaces;
using PtxUtils.Progress;
using SIL.Scripture;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>Project windows opened as the running main program opens them, and the job done in each</summary>
	[TestFixture]
	public class ProjectWindowsBTests
	{
		private string projects;
		private MainForm main;
		private ScrText scrText;
		/// <summary>
		/// TRY's text window, shared by the tests; the verse-log test closes it and sets it again
		/// to the reopened window.
		/// </summary>
		private TextForm textWindow;
		private readonly List<Exception> errors = new List<Exception>();
		private ErrorReporter programsReporter;
		/// <summary>
		/// The progress implementation before setup, restored at the end of the run.
		/// </summary>
		private ProgressUtils programsProgress;

		[OneTimeSetUp]
		public void StartMainWindowOnAProject()
		{
			projects = ProgramStart.MakeProjectsFolder();	// removed at the end of the run
			foreach (string name in new[] { "TRY", "TWO" })
			{
				Directory.CreateDirectory(Path.Combine(projects, name));
				// The GUID is 0e plus the character code of the name's second letter: TRY gives
				// 0e82 and TWO gives 0e87, so the two differ.
				File.WriteAllText(Path.Combine(projects, name, "Settings.xml"), "<ScriptureText><Name>" + name + "</Name><Guid>0e" + (int)name[1] +
					"</Guid><FileNamePostPart>" + name + ".SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			}
			// Only TRY gets a book; TWO has none and is never given a history.
			File.WriteAllText(Path.Combine(projects, "TRY", "41MATTRY.SFM"), "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Text one.\r\n\\v 2 Text two.\r\n");
			ProgramStart.Run(() =>
			{
				programsReporter = ErrorReporter.Default;
				ErrorReporter.Default = new ParatextErrorReporter((e, attachments) => errors.Add(e));
			});
			programsProgress = ProgressUtils.Implementation;
			ProgressUtils.Implementation = new PtxUtils.UI.Progress.ProgressUtilsImpl();	// as Main sets it
			main = new MainForm();
			main.Show();
			Application.DoEvents();
			scrText = ScrTextCollection.Get("TRY");
			// Opened the way the program opens a project; Single then requires exactly one text
			// window.
			main.Windows.OpenNewWindows(new List<ItemToOpen> { new ItemToOpen { Project = scrText } }, OpenAsType.Default, false);
			Application.DoEvents();
			textWindow = main.Windows.ParatextWindows.OfType<TextForm>().Single();
		}

		[OneTimeTearDown]
		public void CloseMainWindow()
		{
			// Nothing to undo if setup failed before making the folder.
			if (projects == null)
				return;
			main?.Close();
			main?.Dispose();
			ErrorReporter.Default = programsReporter;
			ProgressUtils.Implementation = programsProgress;
			ProgramStart.End();
			Directory.Delete(projects, true);
		}

		[TearDown]
		public void NoErrorsReported()
		{
			// Kept as strings so the failure message shows each exception in full; cleared first
			// so the next test starts empty.
			List<string> reported = errors.Select(e => e.ToString()).ToList();
			errors.Clear();
			Assert.That(reported, Is.Empty);
		}

		/// <summary>Lets the main window do its later work until the condition holds (or 10 seconds have gone)</summary>
		private static bool Until(Func<bool> condition)
		{
			// Each round pumps pending messages, raises Idle for work queued for idle time, and
			// sleeps 10 ms, until the condition holds or 10000 ms pass. The condition is checked
			// once more for the result, so a timeout returns false rather than throwing; callers
			// that must fail on it assert afterwards.
			var watch = Stopwatch.StartNew();
			while (!condition() && watch.ElapsedMilliseconds < 10000)
			{
				Application.DoEvents();
				Application.RaiseIdle(EventArgs.Empty);
				Thread.Sleep(10);
			}
			return condition();
		}

		/// <summary>What the HTML engine does on the user's mouse (the stand-in has no input of its own)</summary>
		private static void Mouse(GeckoWebBrowser browser, string type, GeckoNode target)
		{
			// Calls GeckoWebBrowser's non-public RaiseDomEvent through reflection with a
			// left-button DomMouseEventArgs of the given type on target, so the page's handlers
			// for that event run. GetMethod returns null if that member is missing, and Invoke
			// then throws.
			typeof(GeckoWebBrowser).GetMethod("RaiseDomEvent", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(browser, new object[] { type, target, new DomMouseEventArgs(target, type, GeckoMouseButton.Left) });
		}

		/// <summary>Runs the job; each window it opens (the first of type T is answered by answer) is closed; the titles of
		/// the others are given back</summary>
		private static List<string> Answering<T>(Action job, Action<T> answer) where T : Form
		{
			// Each timer tick handles every visible form not seen before, adding it to before so
			// it is handled once. The first form of type T goes to answer, and answer is then set
			// to null; because the lambda shares the parameter, the method sees that change. Every
			// other form has its title recorded and is closed. When answer is null from the start,
			// all forms are closed and Until returns at once. After job returns, Until waits up to
			// 10 seconds for T to show.
			List<Form> before = Application.OpenForms.Cast<Form>().ToList();
			var others = new List<string>();
			Exception failure = null;
			using (var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true })
			{
				timer.Tick += (s, e) =>
				{
					// A list is taken since closing forms changes OpenForms while it is walked.
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !before.Contains(f) && f.Visible).ToList())
					{
						before.Add(form);
						if (form is T chooser && answer != null)
						{
							try
							{
								answer(chooser);
							}
							catch (Exception ex)
							{
								// The failing form is closed here, and the exception is rethrown
								// with its stack once the timer is gone.
								failure = ex;
								form.Close();
							}
							answer = null;
						}
						else
						{
							others.Add(form.Text);
							form.Close();
						}
					}
				};
				job();
				Until(() => answer == null);
			}
			if (failure != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
			// Still set only if no form of type T showed.
			Assert.That(answer, Is.Null, typeof(T).Name + " did not open");
			return others;
		}

		[Test]
		public void FirstLiveSessionAsksForTheServerAndEndsAtOnce()
		{
			// The saved settings are read first so finally can put them back; an empty server
			// makes the start ask for one.
			string server = Paratext.Properties.Settings.Default.DefaultPTLiveServer;
			bool autoSave = Paratext.Properties.Settings.Default.TextForm_AutoSaveChanges;
			Paratext.Properties.Settings.Default.DefaultPTLiveServer = "";	// no server chosen on this computer yet
			Paratext.Properties.Settings.Default.TextForm_AutoSaveChanges = true;
			// Gives TRY a history before the session starts.
			VersioningManager.Get(scrText);	// a project with history
			// The internet setting is kept and restored in finally.
			InternetUse internetUse = InternetAccess.RawStatus;
			try
			{
				// the Internet server, preselected where the internet may be used, can't start a session: the user is told, and the next start asks again
				InternetAccess.RawStatus = InternetUse.Unrestricted;
				// The chooser's OK is pressed with its preselection, and the only other window
				// expected is one titled Paratext Live.
				Assert.That(Answering<SelectServerForm>(() => ClickMenuItem(textWindow, "startLiveSessionToolStripMenuItem"),
					chooser => ((Button)chooser.Controls.Find("uiOK", true).Single()).PerformClick()), Is.EqualTo(new[] { "Paratext Live" }));	// could not be started

				// this computer chosen by its address (as the user types it)
				Assert.That(Answering<SelectServerForm>(() => ClickMenuItem(textWindow, "startLiveSessionToolStripMenuItem"), chooser =>
				{
					// The address is typed into the other-name box before OK.
					chooser.Controls.Find("uiOtherName", true).Single().Text = "127.0.0.1";
					((Button)chooser.Controls.Find("uiOK", true).Single()).PerformClick();
				}), Is.Empty);
				PTLiveSessionManager session = PTLiveControlCentre.Default.GetManager(scrText);
				Assert.That(session?.StatusValue, Is.EqualTo(PTLiveSessionManager.StatusValues.Active));
				// The main window's Live button is a private field, read by reflection.
				var button = (ToolStripSplitButton)typeof(MainForm).GetField("uiPTLiveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
				// The tooltip changes later than the status, so it is waited for.
				Until(() => button.ToolTipText == "Paratext Live: Active");
				Assert.That(button.ToolTipText, Is.EqualTo("Paratext Live: Active"));

				// ended from the Paratext Live button's drop down
				button.PerformButtonClick();
				Application.DoEvents();
				// Times the end of the session, which must take under 20 seconds.
				var watch = Stopwatch.StartNew();
				// The drop-down item names the project and its status; Single fails if it is
				// missing or doubled.
				button.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "End the Paratext Live session for TRY (Active)").PerformClick();
				Assert.That(session.StatusValue, Is.EqualTo(PTLiveSessionManager.StatusValues.Off));
				Assert.That(watch.Elapsed, Is.LessThan(TimeSpan.FromSeconds(20)));
			}
			finally
			{
				Paratext.Properties.Settings.Default.DefaultPTLiveServer = server;
				Paratext.Properties.Settings.Default.TextForm_AutoSaveChanges = autoSave;
				InternetAccess.RawStatus = internetUse;
				Paratext.Properties.Settings.Default.Save();
			}
		}

		[Test]
		public void LiveSessionOnTheLocalDefaultEndsOnceTheOtherUserHasLeft()
		{
			string server = Paratext.Properties.Settings.Default.DefaultPTLiveServer;
			bool autoSave = Paratext.Properties.Settings.Default.TextForm_AutoSaveChanges;
			Paratext.Properties.Settings.Default.DefaultPTLiveServer = "";	// none chosen yet, the internet not used
			Paratext.Properties.Settings.Default.TextForm_AutoSaveChanges = true;
			VersioningManager.Get(scrText);	// a project with history
			try
			{
				// the Local default (none running), preselected in the chooser: this computer starts it
				Assert.That(Answering<SelectServerForm>(() => ClickMenuItem(textWindow, "startLiveSessionToolStripMenuItem"), chooser =>
				{
					// The default choice must already be checked when the chooser opens.
					Assert.That(((RadioButton)chooser.Controls.Find("uiDefaultButton", true).Single()).Checked);
					((Button)chooser.Controls.Find("uiOK", true).Single()).PerformClick();
				}), Is.Empty);
				PTLiveSessionManager session = PTLiveControlCentre.Default.GetManager(scrText);
				Assert.That(session?.StatusValue, Is.EqualTo(PTLiveSessionManager.StatusValues.Active));

				// another user's Paratext joins the session; that user leaves 12 seconds after this one ended it
				var other = new LANSyncServer(LocalSyncServer.CalculateLocalServerURL("127.0.0.1", true), scrText.Guid + "+" + scrText.Name, "Other", null, null);
				other.JoinSession(Hg.Default.GetTipId(scrText.Directory));
				var button = (ToolStripSplitButton)typeof(MainForm).GetField("uiPTLiveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
				button.PerformButtonClick();
				Application.DoEvents();
				var watch = Stopwatch.StartNew();
				// Other leaves 12 seconds later on a background task while End is clicked, so the
				// end starts with Other still joined; the 30-second bound is wider than that
				// delay. leaving.Wait makes the leave finish before the later steps.
				var leaving = System.Threading.Tasks.Task.Delay(12000).ContinueWith(t => other.LeaveSession(true));
				button.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "End the Paratext Live session for TRY (Active)").PerformClick();
				Assert.That(session.StatusValue, Is.EqualTo(PTLiveSessionManager.StatusValues.Off));
				Assert.That(watch.Elapsed, Is.LessThan(TimeSpan.FromSeconds(30)));
				leaving.Wait();

				// the next start of the program reads the choice saved in the chooser: the session starts on it at once
				Paratext.Properties.Settings.Default.Save();
				Paratext.Properties.Settings.Default.Reload();
				Assert.That(Answering<Form>(() => ClickMenuItem(textWindow, "startLiveSessionToolStripMenuItem"), null), Is.Empty);
				Assert.That(PTLiveControlCentre.Default.GetManager(scrText)?.StatusValue, Is.EqualTo(PTLiveSessionManager.StatusValues.Active));
				// Ended so later tests start with no session.
				PTLiveControlCentre.Default.GetManager(scrText).EndSession();
			}
			finally
			{
				Paratext.Properties.Settings.Default.DefaultPTLiveServer = server;
				Paratext.Properties.Settings.Default.TextForm_AutoSaveChanges = autoSave;
				Paratext.Properties.Settings.Default.Save();
			}
		}

		[Test]
		public void LiveSessionOfAProjectWithoutHistoryGivesUpAtOnce()
		{
			string server = Paratext.Properties.Settings.Default.DefaultPTLiveServer;
			bool autoSave = Paratext.Properties.Settings.Default.TextForm_AutoSaveChanges;
			// The host name is saved as the server, so the start asks nothing.
			Paratext.Properties.Settings.Default.DefaultPTLiveServer = Dns.GetHostName();	// this computer, chosen before
			Paratext.Properties.Settings.Default.TextForm_AutoSaveChanges = true;
			ScrText two = ScrTextCollection.Get("TWO");
			// TWO's own window, so the job works on TWO, which has no history.
			var twoWindow = (TextForm)main.Windows.FindOrCreateTextWindow(two, new VerseRef("MAT 1:1"));
			try
			{
				var watch = Stopwatch.StartNew();
				List<string> shown = Answering<Form>(() => ClickMenuItem(twoWindow, "startLiveSessionToolStripMenuItem"), null);
				// Only the Paratext Live message shows, quickly, and no session manager is kept
				// for TWO.
				Assert.That(shown, Is.EqualTo(new[] { "Paratext Live" }));	// could not be started
				Assert.That(watch.Elapsed, Is.LessThan(TimeSpan.FromSeconds(30)));
				Assert.That(PTLiveControlCentre.Default.GetManager(two), Is.Null);
			}
			finally
			{
				// Closed so TRY's window stays the only text window for the other tests.
				twoWindow.Close();
				Paratext.Properties.Settings.Default.DefaultPTLiveServer = server;
				Paratext.Properties.Settings.Default.TextForm_AutoSaveChanges = autoSave;
				Paratext.Properties.Settings.Default.Save();
			}
		}

		[Test]
		public void LiveSessionStartedBeforeAConvertEndsFromTheLiveButton()
		{
			string server = Paratext.Properties.Settings.Default.DefaultPTLiveServer;
			bool autoSave = Paratext.Properties.Settings.Default.TextForm_AutoSaveChanges;
			Paratext.Properties.Settings.Default.DefaultPTLiveServer = Dns.GetHostName();	// this computer, chosen before
			Paratext.Properties.Settings.Default.TextForm_AutoSaveChanges = true;
			VersioningManager.Get(scrText);	// a project with history
			try
			{
				// With the host saved, the session starts without any window.
				Assert.That(Answering<Form>(() => ClickMenuItem(textWindow, "startLiveSessionToolStripMenuItem"), null), Is.Empty);
				PTLiveSessionManager session = PTLiveControlCentre.Default.GetManager(scrText);
				Assert.That(session?.StatusValue, Is.EqualTo(PTLiveSessionManager.StatusValues.Active));

				// Tools > Convert project, to a new project TRC
				Answering<Form>(() => ClickMenuItem(textWindow, "convertProjectToolStripMenuItem"), page =>
				{
					// Waits until the page has filled in the current name, then names the copy TRC
					// and presses Ok.
					Until(() => ((IHtmlHelpWindow)page).GetHtmlTextBoxValue("OldProjectName") == "TRY");	// the page is ready
					((IHtmlHelpWindow)page).SetHtmlTextBoxValue("NewProjectName", "TRC");
					GeckoWebBrowser browser = Descendants(page).OfType<GeckoWebBrowser>().Single();
					MouseDown(browser, browser.Document.GetElementById("Ok"));
				});
				// The converted copy exists while TRY's session is still running.
				Assert.That(ScrTextCollection.Find("TRC"), Is.Not.Null);

				var button = (ToolStripSplitButton)typeof(MainForm).GetField("uiPTLiveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
				button.PerformButtonClick();
				Application.DoEvents();
				// TRY's session still ends from the Live button after the convert.
				button.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "End the Paratext Live session for TRY (Active)").PerformClick();
				Assert.That(session.StatusValue, Is.EqualTo(PTLiveSessionManager.StatusValues.Off));
			}
			finally
			{
				Paratext.Properties.Settings.Default.DefaultPTLiveServer = server;
				Paratext.Properties.Settings.Default.TextForm_AutoSaveChanges = autoSave;
				Paratext.Properties.Settings.Default.Save();
			}
		}

		[Test]
		public void ListItemDoubleClickedMovesTheTextWindowToIt()
		{
			// Starts at verse 1 so that a move to verse 2 shows.
			textWindow.Reference = new VerseRef("MAT 1:1", scrText.Settings.Versification);
			// the verses a window sends to the list window (as the interlinear sends its search results)
			main.SendVerseList("Sent", ListWindowLoadType.Replace, new List<ScriptureSelection> { new ScriptureSelection(new VerseRef("MAT 1:2")) }, textWindow);
			// The list window made by SendVerseList, then its verse list and the browser showing
			// it.
			var list = main.Windows.ParatextWindows.OfType<Paratext.EditMenu.ListForm>().Single();
			var verses = Descendants(list).OfType<Paratext.EditMenu.VerseListControl>().Single();
			GeckoWebBrowser page = Descendants(verses).OfType<GeckoWebBrowser>().Single();
			try
			{
				// Once the one verse is listed and the page has a body, the verse is selected and
				// double-clicked; the test passes when the text window stands at verse 2.
				InMessageLoop(() => verses.Count == 1 && page.Document?.Body != null, () =>
				{
					verses.SelectedIndex = 0;
					Mouse(page, "dblclick", page.Document.Body);
					return true;
				}, () => textWindow.Reference.VerseNum == 2);
			}
			finally
			{
				// The list window is closed even on failure, leaving TRY's window for later tests.
				list.Close();
			}
		}

		[Test]
		public void WhitespaceButtonDropDownListsTheCharacters()
		{
			scrText.Settings.AllowInvisibleChars = true;	// the project's whitespace button is shown
			// Find and replace, opened from the list window (Find in project)
			main.SendVerseList("Sent", ListWindowLoadType.Replace, new List<ScriptureSelection> { new ScriptureSelection(new VerseRef("MAT 1:2")) }, textWindow);
			var list = main.Windows.ParatextWindows.OfType<Paratext.EditMenu.ListForm>().Single();
			// Its Find in project item is a private field, clicked through reflection.
			var find = (ToolStripItem)typeof(Paratext.EditMenu.ListForm).GetField("findInProjectToolStripMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
			string table = null;
			try
			{
				Answering<Paratext.EditMenu.FindReplaceForm>(() => find.PerformClick(), form =>
				{
					// the drop down of its whitespace button
					var button = Descendants(form).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<Paratext.Base.ToolStripSplitButtonCheckable>()).First(b => b.Available);
					button.ShowDropDown();
					// The drop-down hosts one control, a browser; its list element is waited for
					// before its text is read.
					var page = (GeckoWebBrowser)button.DropDown.Items.OfType<ToolStripControlHost>().Single().Control;
					Until(() => page.Document?.GetElementById("list") != null);
					table = page.Document?.GetElementById("list")?.TextContent;
					button.HideDropDown();
					// Cancel closes the form, since Answering leaves a form of type T to its
					// answer.
					form.CancelButton.PerformClick();
				});
			}
			finally
			{
				list.Close();
			}
			// The non-breaking space must be listed by its code.
			Assert.That(table, Does.Contain("U+00A0"));
		}

		[Test]
		public void VerseLogShowsTheChangesOfEveryRevisionUpToTheFirst()
		{
			ScrText additions;
			// A study Bible project TRYSB is made from TRY; the form is needed only to create it.
			using (var form = new Paratext.StudyBibleTools.StudyBibleForm(scrText))
				additions = form.CreateProject("TRYSB", "TRY Study Bible");
			additions.FileManager.WriteAllText("StudyBibleAdditions.xml", "<StudyBibleAdditions/>");	// the single additions file
			// A footnote attached to the word Text in MAT 1:1, saved into the additions file.
			var note = new UsfmModify { Type = ModificationType.AddUsfm };
			note.Attachment.Type = AttachmentType.Word;
			note.Attachment.VerseRefStr = "MAT 1:1";
			note.Attachment.SelectedText = "Text";
			note.SetUsfmContent("\\f + \\ft first note\\f*", null, 40, false);
			additions.StudyBibleOperations.AddAddition(note);
			additions.StudyBibleOperations.Save(-1, false);
			// History begins after the first save, so its first revision holds the first note. The
			// second note is committed as revision two, which gives the expected 2 of 2.
			VersionedText history = VersioningManager.Get(additions);	// its first revision holds the note
			additions.StudyBibleOperations.RemoveAddition(note);
			note.SetUsfmContent("\\f + \\ft second note\\f*", null, 40, false);
			additions.StudyBibleOperations.AddAddition(note);
			additions.StudyBibleOperations.Save(-1, false);
			Assert.That(history.Commit("Changed the note"), Is.True);
			// the additions' window, the only one (so the active one: the tool works on the active window's project)
			textWindow.Close();
			main.Windows.OpenNewWindows(new List<ItemToOpen> { new ItemToOpen { Project = additions } }, OpenAsType.Default, false);
			Application.DoEvents();
			ParatextWindow window = main.Windows.ParatextWindows.Single();
			string log = null;
			try
			{
				Assert.That(main.ActiveScriptureText, Is.SameAs(additions));
				InMessageLoop(() =>
				{
					// The verse log item is a private field of MainForm, clicked through
					// reflection; its window is answered inside InMessageLoop.
					Answering<Form>(() => ((ToolStripItem)typeof(MainForm).GetField("studyBibleVerseLog",
						BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main)).PerformClick(), form =>
					{
						GeckoWebBrowser page = Descendants(form).OfType<GeckoWebBrowser>().Single();
						// the verse and the number of changes typed, and Search clicked
						page.Document.GetElementById("verseref").SetAttribute("value", "MAT 1:1");
						page.Document.GetElementById("numberofrevs").SetAttribute("value", "10");
						Mouse(page, "mouseup", page.Document.GetElementById("search"));
						Until(() => page.Document.GetElementById("status").TextContent.Contains("DONE"));
						log = page.Document.GetElementById("status").TextContent + " " + page.Document.GetElementById("logcontainer").TextContent;
						form.Close();
					});
					return true;
				});
			}
			finally
			{
				// TRY's window is reopened and textWindow set again, so later tests find it.
				window.Close();
				main.Windows.OpenNewWindows(new List<ItemToOpen> { new ItemToOpen { Project = scrText } }, OpenAsType.Default, false);
				Application.DoEvents();
				textWindow = main.Windows.ParatextWindows.OfType<TextForm>().Single();
			}
			// Both revisions must be listed, the first as added.
			Assert.That(log, Does.Contain("Changes: 2 of 2. DONE.").And.Contain("Added: \\f + \\ft first note\\f*").And.Contain("second note"));
		}
	}
}

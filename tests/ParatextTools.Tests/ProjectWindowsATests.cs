/*
 * Drives jobs of a project's text window through the real main window, each on a throwaway project
 * made for it. One-time setup makes the projects folder and the PWA project, sends reported errors
 * into the errors list, and shows MainForm. Each test writes its project with MakeProject and
 * rescans with ScrTextCollection.Initialize so the project can be found. It then opens a text
 * window with TextWindowOn, clicks a menu item and answers the window that opens, often through
 * WhileShown. After each test every project window is closed, and the test fails if any error was
 * reported.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.Data.ProblemReporter;
using Paratext.Data.Repository;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>Jobs of a project's text window, opened from its menus in the running program on projects made for each job
	/// and done in the windows they open; needs Mercurial ("hg")</summary>
	[TestFixture]
	public class ProjectWindowsATests
	{
		/// <summary>
		/// Root of the made projects. It stays null if setup failed before making it, which tells
		/// one-time teardown there is nothing to undo.
		/// </summary>
		private string projects;
		private MainForm main;
		private ScrText scrText;
		/// <summary>
		/// Exceptions the program reported during the current test; asserted empty and cleared
		/// after each test.
		/// </summary>
		private readonly List<Exception> errors = new List<Exception>();
		/// <summary>
		/// The reporter in place before setup, put back at the end of the run.
		/// </summary>
		private ErrorReporter programsReporter;

		[OneTimeSetUp]
		public void StartMainWindowOnAProject()
		{
			projects = ProgramStart.MakeProjectsFolder();	// removed at the end of the run
			MakeProject("PWA", "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n");
			ProgramStart.Run(() =>
			{
				// The program's reporter is kept first, then replaced by one that only collects
				// each reported exception, so CloseTheJobsWindows can turn it into a test failure.
				programsReporter = ErrorReporter.Default;
				ErrorReporter.Default = new ParatextErrorReporter((e, attachments) => errors.Add(e));
			});
			PtxUtils.Progress.ProgressUtils.Implementation = new PtxUtils.UI.Progress.ProgressUtilsImpl();	// as Main sets it
			main = new MainForm();
			main.Show();
			// Lets the main window finish showing before the project is looked up.
			Application.DoEvents();
			scrText = ScrTextCollection.Get("PWA");
		}

		[OneTimeTearDown]
		public void CloseMainWindow()
		{
			if (projects == null)
				return;
			// Null-conditional because setup may have stopped before the main window was made.
			main?.Close();
			main?.Dispose();
			ErrorReporter.Default = programsReporter;
			PtxUtils.Progress.ProgressUtils.ResetImplementation();
			ProgramStart.End();
			Directory.Delete(projects, true);
		}

		[TearDown]
		public void CloseTheJobsWindows()
		{
			// A copy of the list is walked, since closing a window can change ParatextWindows
			// during the loop.
			foreach (ParatextWindow window in main.Windows.ParatextWindows.ToList())
				window.Close();
			// Lets closing windows finish their queued work, so errors they report still count
			// against this test.
			Application.DoEvents();
			List<string> reported = errors.Select(e => e.ToString()).ToList();
			// Cleared before the assert, so one test's errors do not fail the next one.
			errors.Clear();
			Assert.That(reported, Is.Empty);
		}

		/// <summary>
		/// Writes Settings.xml with the name, a new GUID in 32-digit form, and the extra settings
		/// XML inside ScriptureText. It also writes the MAT book as 41MAT{name}.SFM to match
		/// FileNamePostPart; e.g. name CPG gives CPG\41MATCPG.SFM. The project is not found until
		/// ScrTextCollection.Initialize rescans, and the folder path is returned.
		/// </summary>
		private string MakeProject(string name, string book, string settings = "")
		{
			string folder = Path.Combine(projects, name);
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), $"<ScriptureText><Name>{name}</Name><Guid>{Guid.NewGuid():N}</Guid>" +
				$"<FileNamePostPart>{name}.SFM</FileNamePostPart><LanguageID>eng</LanguageID>{settings}</ScriptureText>");
			File.WriteAllText(Path.Combine(folder, $"41MAT{name}.SFM"), book);
			return folder;
		}

		/// <summary>The project's text window, opened as the main window opens a project</summary>
		private TextForm TextWindowOn(ScrText project, string reference = "MAT 1:1") =>
			(TextForm)main.Windows.FindOrCreateTextWindow(project, new VerseRef(reference, project.Settings.Versification));

		/// <summary>Opens the modal window and gives it to the check while it is up; then closes it</summary>
		private static void WhileShown(Action open, Action<Form> check)
		{
			// The open call does not return until the modal window closes, so the check runs from
			// a timer ticking inside the modal's message loop. The timer picks the first visible
			// form not open before, stops itself so the check runs once, and closes the form
			// unless the check already did. A failure in the check is kept and rethrown with its
			// own stack after open returns. If no new form shows, the check never runs and nothing
			// fails here.
			Exception failure = null;
			List<Form> before = Application.OpenForms.Cast<Form>().ToList();
			using (var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true })
			{
				timer.Tick += (s, e) =>
				{
					Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible);
					if (form == null)
						return;
					timer.Stop();
					try
					{
						check(form);
					}
					catch (Exception ex)
					{
						failure = ex;
					}
					if (!form.IsDisposed)
						form.Close();
				};
				open();
			}
			if (failure != null)
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
		}

		[Test]
		public void ConvertProjectMakesAUtf8CopyOfACodePageProjectWithNoHistoryYet()
		{
			// Made with code page 1252 and an empty book, which is then rewritten in that encoding
			// so é is stored as one byte.
			string folder = MakeProject("CPG", "", "<Encoding>1252</Encoding>");
			File.WriteAllBytes(Path.Combine(folder, "41MATCPG.SFM"), System.Text.Encoding.GetEncoding(1252).GetBytes("\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 La généalogie.\r\n"));
			ScrTextCollection.Initialize();
			ScrText cpg = ScrTextCollection.Get("CPG");
			TextForm window = TextWindowOn(cpg);
			WhileShown(() => ClickMenuItem(window, "convertProjectToolStripMenuItem"), form =>
			{
				// the project's history begins while the window is up: two versions
				VersioningManager.Get(cpg);
				File.AppendAllText(Path.Combine(folder, "41MATCPG.SFM"), "\\v 2 Two.\r\n");
				VersioningManager.Get(cpg).Commit("verse 2", true);
				var page = (IHtmlHelpWindow)form;
				// The new project CPU is named, Unicode conversion is ticked in the page, and Ok
				// is pressed with a mouse-down event.
				page.SetHtmlTextBoxValue("NewProjectName", "CPU");
				Gecko.GeckoWebBrowser browser = Descendants(form).OfType<Gecko.GeckoWebBrowser>().Single();
				browser.Document.GetElementById("ConvertToUnicode").SetAttribute("checked", "checked");
				MouseDown(browser, browser.Document.GetElementById("Ok"));
			});

			ScrText converted = ScrTextCollection.Get("CPU");
			// The é must read back correctly in the converted copy.
			Assert.That(converted.GetText(40), Does.Contain("La généalogie."));
			string repository = converted.Directory;
			// Exactly one revision has no parents, so the copy's history is a single line.
			Assert.That(Hg.Default.GetLog(repository).Count(r => r.ParentRevNumbers.Count == 0), Is.EqualTo(1), "roots");
			// No file listed at any revision may start with .hg.
			Assert.That(Hg.Default.GetLog(repository).SelectMany(r => Hg.Default.GetFilesAvailableAtRevision(repository, r.Id)), Has.None.StartsWith(".hg"));
		}

		[Test]
		public void InsertCrossReferencesPutsTheReferencesOfAFileIntoTheBook()
		{
			string folder = MakeProject("XRF", "", "<ReferenceSettingsHaveBeenReviewed>T</ReferenceSettingsHaveBeenReviewed>");
			// Only a GEN book remains, and BookNames gives LUK the abbreviation Lk used in the
			// inserted text.
			File.Delete(Path.Combine(folder, "41MATXRF.SFM"));
			File.WriteAllText(Path.Combine(folder, "01GENXRF.SFM"), "\\id GEN\r\n\\c 5\r\n\\p\r\n\\v 1 Book of generations.\r\n\\v 2 Male and female.\r\n");
			File.WriteAllText(Path.Combine(folder, "BookNames.xml"), "<BookNames><book code=\"LUK\" abbr=\"Lk\" short=\"Luke\" long=\"Luke\" /></BookNames>");
			// The reference file is read from _Cross References in the projects folder.
			Directory.CreateDirectory(Path.Combine(projects, "_Cross References"));
			// dotted references, and a range within one chapter
			File.WriteAllText(Path.Combine(projects, "_Cross References", "gen.xrf"),
				"Versification=English\r\nVerseSegmentCount=1\r\nGEN.5.1 {LUK.3.23-38}\r\nGEN.5:2 {LUK.3:23--LUK.3:38}\r\n");
			ScrTextCollection.Initialize();
			ScrText xrf = ScrTextCollection.Get("XRF");
			TextForm window = TextWindowOn(xrf, "GEN 5:1");
			// The dialog's accept button is pressed with its defaults.
			WhileShown(() => ClickMenuItem(window, "insertCrossReferencesToolStripMenuItem"), form => ((Button)form.AcceptButton).PerformClick());
			// Both spellings give the same note: GEN.5.1 {LUK.3.23-38} becomes \xo 5:1: \xt Lk
			// 3:23-38. in verse 1, and GEN.5:2 with LUK.3:23--LUK.3:38 gives the same range in
			// verse 2.
			Assert.That(xrf.GetText(1), Does.StartWith("\\id GEN").And.Contain("\\v 1 \\x - \\xo 5:1: \\xt Lk 3:23-38.\\x*")
				.And.Contain("\\v 2 \\x - \\xo 5:2: \\xt Lk 3:23-38.\\x*"));
		}

		[Test]
		public void BookTitlesChecklistShowsTheTitlesBesideABookMadeByCreateBooks()
		{
			MakeProject("CLT", "\\id MAT\r\n\\mt Matthew\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n");
			ScrTextCollection.Initialize();
			ScrText clt = ScrTextCollection.Get("CLT");
			// Book 42 is added with no model, beside the MAT book that holds the \mt title.
			new Paratext.Base.ScriptureTemplate(null).CreateOneBook(clt, 42, true, true);	// what Create books does with no model
			ClickMenuItem(TextWindowOn(clt), "checklistBookTitlesToolStripMenuItem");	// Checking > Checklists > Book Titles
			// The checklist is not modal, so it is found among the open forms after the click and
			// disposed by using.
			using (Form checklist = Application.OpenForms.OfType<Paratext.Checklists.ChecklistsTool>().Single())
			{
				Gecko.GeckoWebBrowser page = Descendants(checklist).OfType<Gecko.GeckoWebBrowser>().Single();
				// The page fills later, so its body text is waited for before being read.
				InMessageLoop(() => !string.IsNullOrEmpty(page.Document.Body?.TextContent));
				Assert.That(page.Document.Body.TextContent, Does.Contain("Matthew"));
			}
		}

		[Test]
		public void ProjectHealthReportShowsTheProgressOfAProjectWithNoHistory()
		{
			MakeProject("PHR", "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n");
			ScrTextCollection.Initialize();
			ScrText phr = ScrTextCollection.Get("PHR");
			Paratext.Data.ProjectProgress.ProjectProgressInfo plan = phr.Progress;
			var draft = new Paratext.Data.ProjectProgress.Task(Paratext.Data.ProjectProgress.TaskType.ManualByChapter, "draft", "Draft", "en");
			// MAT is planned with one Drafting stage holding a by-chapter task, changed under the
			// plan's update lock; chapter 1 of book 40 is then marked complete.
			using (plan.UpdateLock())
			{
				plan.PlannedBooks.Add(40);
				plan.AddStage("Drafting", 0).AddTask(draft);
			}
			draft.SetCompleteStatus(40, 1, true, "Ann", DateTimeOffset.Now);
			// the chapters complete at each stage recorded, as the progress views do when progress is marked
			Paratext.ProjectProgress.TaskAndCheckProgressManager.Get(phr).RecordCompletedChaptersForAllBooks();
			string report = null;
			TextForm window = TextWindowOn(phr);
			// The report text is read from the window's browser while it is up; WhileShown closes
			// the window afterwards.
			WhileShown(() => ClickMenuItem(window, "projectHealthToolStripMenuItem"),
				form => report = Descendants(form).OfType<Gecko.GeckoWebBrowser>().Single().Document.Body.TextContent);
			Assert.That(report, Does.Contain("PHR").And.Contain("Drafting"));
		}
	}
}

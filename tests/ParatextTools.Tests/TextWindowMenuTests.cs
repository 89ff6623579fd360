/*
 * Starts the full program once for the whole fixture with two projects, opens the first in a text
 * window, and drives that window's menu as a user would. Each test checks that a menu item opens
 * or docks its window on that project, or that the job it runs changes the project. Errors raised
 * on the UI thread and errors reported through the error reporter all go into one shared list.
 * After each test, every window but the text window is closed, and the test fails if anything was
 * reported. Tests that change project files or settings put them back in finally blocks, because
 * all tests share the same program state.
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
using Paratext.Repository;
using SIL.Scripture;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	/// <summary>The jobs of a project's text window, each run as the user does: main window, project opened in its text
	/// window, the window's menu item clicked, the job's window (set-up as MainWindowTests does it)</summary>
	[TestFixture]
	public partial class TextWindowMenuTests
	{
		/// <summary>
		/// Stays null if set-up fails before creating the folder; the tear-down then has nothing to
		/// undo.
		/// </summary>
		private string projects;
		private MainForm main;
		private ScrText scrText;
		private TextForm textWindow;
		/// <summary>
		/// Filled by the thread-exception handler and by the replacement reporter, and emptied
		/// after every test.
		/// </summary>
		private readonly List<Exception> errors = new List<Exception>();
		/// <summary>
		/// The program's own reporter, saved so it can be put back before the program ends.
		/// </summary>
		private ErrorReporter programsReporter;

		[OneTimeSetUp]
		public void StartMainWindowOnAProject()
		{
			projects = ProgramStart.MakeProjectsFolder();	// removed at the end of the run
			foreach (string name in new[] { "TWM", "TWM2" })	// TWM2: the project the converter writes into
			{
				Directory.CreateDirectory(Path.Combine(projects, name));
				File.WriteAllText(Path.Combine(projects, name, "Settings.xml"), "<ScriptureText><Name>" + name + "</Name><Guid>0e5" +
					name.Length + "</Guid><FileNamePostPart>" + name + ".SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
				File.WriteAllText(Path.Combine(projects, name, "41MAT" + name + ".SFM"), "\\id MAT\r\n\\toc1 Book of Matthew\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n");
			}
			// the book's long name in its \toc1 differs from the project's book names
			File.WriteAllText(Path.Combine(projects, "TWM", "BookNames.xml"), "<BookNames><book code=\"MAT\" abbr=\"Mt\" short=\"Matthew\" long=\"Matthew\" /></BookNames>");
			// The hooks are installed inside ProgramStart.Run, once the program's reporter exists.
			// The cast reaches that reporter's thread-exception event, and the reporter is saved
			// before being replaced.
			ProgramStart.Run(() =>
			{
				((ParatextErrorReporter)ErrorReporter.Default).ApplicationThreadExceptionThrown += (s, e) => errors.Add(e.Exception);
				programsReporter = ErrorReporter.Default;
				// From here on, every report goes into errors instead of through the program's own
				// reporting path.
				ErrorReporter.Default = new ParatextErrorReporter((e, attachments) => errors.Add(e));
			});
			main = new MainForm();
			main.Show();
			Application.DoEvents();
			scrText = ScrTextCollection.Get("TWM");
			VersioningManager.Get(scrText);	// its history
			using (scrText.Progress.UpdateLock())	// its plan
			{
				scrText.Progress.PlannedBooks.Add(40);
				scrText.Progress.AddStage("Drafting", 0);
			}
			scrText.Progress.Save();
			main.Windows.OpenNewWindows(new List<ItemToOpen> { new ItemToOpen { Project = scrText } }, OpenAsType.Default, false);
			Application.DoEvents();
			// Single throws if opening the project produced no text window or more than one.
			textWindow = main.Windows.ParatextWindows.OfType<TextForm>().Single();
			textWindow.Reference = new VerseRef("MAT 1:1");
		}

		[OneTimeTearDown]
		public void CloseMainWindow()
		{
			// Set-up never got as far as creating the projects folder, so there is nothing to
			// close or delete.
			if (projects == null)
				return;
			main?.Close();
			main?.Dispose();
			ErrorReporter.Default = programsReporter;
			ProgramStart.End();
			Directory.Delete(projects, true);
		}

		[TearDown]
		public void CloseTheJobsWindows()
		{
			// ToList takes a copy first, because closing a window changes the collection being
			// enumerated.
			foreach (ParatextWindow window in main.Windows.ParatextWindows.Where(w => w != textWindow).ToList())
				window.Close();
			// The text window becomes active again for the next test's clicks.
			textWindow.MakeActive();
			Application.DoEvents();
			// Errors are turned into full strings and the list is cleared before asserting, so a
			// failure shows the traces and does not carry over to fail the next test.
			List<string> reported = errors.Select(e => e.ToString()).ToList();
			errors.Clear();
			Assert.That(reported, Is.Empty);
		}

		/// <summary>
		/// Clicks go to the fixture's text window unless another window is given, as for the
		/// study-bible additions window.
		/// </summary>
		private void Click(string menuItem, TextForm window = null) => ClickMenuItem(window ?? textWindow, menuItem);

		/// <summary>What the window shows: its title, its controls' texts, the rows chosen in its lists, its grids' cells</summary>
		private static string Shown(Form window) => window.Text + "|" + string.Join("|", Descendants(window).SelectMany(c =>
			c is ListView list ? list.SelectedItems.Cast<ListViewItem>().SelectMany(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))
			: c is DataGridView grid ? grid.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>().Select(cell => cell.FormattedValue as string))
			: new[] { c.Text }));

		/// <summary>
		/// Waits for a docked window whose type name matches. It runs up to 50 rounds of queued
		/// messages and idle handlers until one exists, then Single throws if there is none or more
		/// than one.
		/// </summary>
		private ParatextWindow Docked(string windowType)
		{
			for (int i = 0; i < 50 && !main.Windows.ParatextWindows.Any(w => w.GetType().Name == windowType); i++)
			{
				Application.DoEvents();
				Application.RaiseIdle(EventArgs.Empty);
			}
			return main.Windows.ParatextWindows.Single(w => w.GetType().Name == windowType);
		}

		/// <summary>
		/// Each row names a menu item and the form it should open. By default the opened window's
		/// title or controls must show "TWM", the project's name. The scripture-reference conflicts
		/// row expects the book's \toc1 text instead.
		/// </summary>
		[TestCase("findToolStripMenuItem", "FindReplaceForm")]
		[TestCase("projectPropertiesToolStripMenuItem", "ProjectPropertiesForm")]
		[TestCase("projectUsersToolStripMenuItem", "ProjectUsersForm")]
		[TestCase("canonsToolStripMenuItem", "CanonsForm")]
		[TestCase("numberSettingsToolStripMenuItem", "NumberSettingsForm")]
		[TestCase("showBooksToolStripMenuItem", "ShowBooksForm")]
		[TestCase("createBooksToolStripMenuItem", "CreateBooksForm")]
		[TestCase("copyBooksToolStripMenuItem", "CopyBooksForm")]
		[TestCase("importBooksToolStripMenuItem", "ImportBooksForm")]
		[TestCase("deleteBooksToolStripMenuItem", "DeleteBooksForm")]
		[TestCase("backupToolStripMenuItem", "BackupForm")]
		[TestCase("exportUsxToolStripMenuItem", "ExportUsxForm")]
		[TestCase("exportRtfToolStripMenuItem", "RtfExportForm")]
		[TestCase("exportHtmlToolStripMenuItem", "ExportHtmlForm")]
		[TestCase("wrapInScriptureBurritoToolStripMenuItem", "ScriptureBurritoCreationForm")]
		[TestCase("createTextBundleToolStripMenuItem", "CreateTextBundleForm")]
		[TestCase("markPointInHistoryToolStripMenuItem", "CommitChangesForm")]
		[TestCase("recentChangesToolStripMenuItem", "ChangeListForm")]
		[TestCase("progressPlanToolStripMenuItem", "ProgressPlanEditorForm")]
		[TestCase("notesListToolStripMenuItem", "SelectScrTextsForm")]
		[TestCase("shareSavedLayoutsToolStripMenuItem", "ShareSavedLayoutForm")]
		[TestCase("createStudyBibleToolStripMenuItem", "StudyBibleForm")]
		[TestCase("deleteProjectToolStripMenuItem", "DeleteProjectForm")]
		[TestCase("interlinearizerToolStripMenuItem", "InterlinearSetupForm")]
		[TestCase("regexPalToolStripMenuItem", "RegexPalForm")]
		[TestCase("quotationRulesToolStripMenuItem", "QuotationRulesForm")]
		[TestCase("scriptureReferenceSettingsToolStripMenuItem", "ScriptureReferenceSettingsForm")]
		[TestCase("insertOriginReferencesToolStripMenuItem", "InsertOriginReferencesForm")]
		[TestCase("createBibleModuleToolStripMenuItem", "CreateBibleModuleForm")]
		[TestCase("runBasicChecksToolStripMenuItem", "RunBasicChecksForm")]
		[TestCase("scriptureReferenceConflictsToolStripMenuItem", "SyncTocMarkersForm", "Book of Matthew")]	// its \toc1
		public void MenuItemOpensItsWindowOnTheProject(string menuItem, string window, string shows = "TWM")
		{
			// Opens clicks the item and hands the window that appears to Shown, which joins its
			// title, control texts, selected list rows and grid cells with "|"; the assert
			// searches that joined string.
			Assert.That(Opens(window, () => Click(menuItem), Shown), Does.Contain(shows));
		}

		[Test]
		public void ConverterConvertsTheBookIntoTheSisterProject()
		{
			// The rules go in the project's shared folder. The assert after the conversion expects
			// "Text" to be rewritten as "Texte".
			string rules = Path.Combine(scrText.Directory, "shared", "converterRules.txt");
			Directory.CreateDirectory(Path.GetDirectoryName(rules));
			File.WriteAllText(rules, "Text Texte\r\n");
			try
			{
				Opens("ConverterForm", () => Click("converterToolStripMenuItem"), form =>
				{
					// Looks for "Convert Book" only one level down, among the drop-down items of
					// the converter's top menu entries, and clicks it. Returning null tells Opens
					// that nothing needs to be read from the form.
					form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripItem>())
						.Single(i => i.Text == "Convert Book").PerformClick();
					return null;
				});
				// TWM2 is the project the converter writes into, so the converted verse is read
				// from there.
				Assert.That(ScrTextCollection.Get("TWM2").GetText(40), Does.Contain("\\v 1 Texte."));
			}
			finally
			{
				File.Delete(rules);
				// TWM2's book is put back to its set-up text so later tests see it unchanged.
				ScrTextCollection.Get("TWM2").PutText(40, 0, false, "\\id MAT\r\n\\toc1 Book of Matthew\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n", null);
			}
		}

		[TestCase("projectHistoryToolStripMenuItem", "HistorySummaryForm")]
		[TestCase("assignmentsAndProgressToolStripMenuItem", "AssignmentsAndProgressViewsForm")]
		[TestCase("progressChartsToolStripMenuItem", "ProgressChartsViewsForm")]
		[TestCase("wordListToolStripMenuItem", "WordListForm")]
		[TestCase("biblicalTermsToolStripMenuItem", "BiblicalTermsForm")]
		[TestCase("parallelPassagesToolStripMenuItem", "ParallelPassagesTool")]
		public void MenuItemDocksItsWindowOnTheProject(string menuItem, string window)
		{
			Click(menuItem);
			// SameAs requires the very ScrText instance the fixture opened, not an equal copy.
			Assert.That(Docked(window).ScriptureText, Is.SameAs(scrText));
		}
	
		[Test]
		public void BibleModuleCheckListsTheVersesTheBookLacks()
		{
			// The module file has verses 1 and 2, while the project's MAT has only verse 1, so the
			// check must report exactly MAT 1:2 as missing.
			File.WriteAllText(Path.Combine(scrText.Directory, "mat.sfm"), "\\id MAT\n\\c 1\n\\v 1 Text.\n\\v 2 More.\n");
			// This maps the book code MAT to the module file written above; it is cleared again in
			// the finally block.
			scrText.Settings.SetSetting("BibleModuleAssociations", "MAT=mat.sfm");
			try
			{
				Paratext.EditMenu.ListForm list = null;
				// Clicks the check, then keeps the message loop running until a list window with a
				// non-empty verse list appears, and keeps that window.
				InMessageLoop(() =>
				{
					Click("moduleSpecificationCheckToolStripMenuItem");
					return true;
				}, () => (list = main.Windows.ParatextWindows.OfType<Paratext.EditMenu.ListForm>().FirstOrDefault(l => !l.IsVerseListEmpty)) != null);
				Assert.That(list.Items.Select(i => i.Selection.VerseRef + " " + i.Message), Is.EqualTo(new[] { "MAT 1:2 Verse of the module missing" }));
			}
			finally
			{
				scrText.Settings.SetSetting("BibleModuleAssociations", "");
			}
		}

		[TestCase("updateStudyBibleToolStripMenuItem", "MigrateStudyBibleForm")]
		[TestCase("mergeStudyBibleToolStripMenuItem", "StudyBibleMergeProjectForm")]
		public void StudyBibleAdditionsWindowOpensItsStudyBibleJobs(string menuItem, string window)
		{
			// Find returns null when the additions project does not exist yet. Whichever case runs
			// first creates it, and the other reuses it.
			ScrText additions = ScrTextCollection.Find("TWMSB", false, false);
			if (additions == null)
			{
				using (var form = new Paratext.StudyBibleTools.StudyBibleForm(scrText))
					additions = form.CreateProject("TWMSB", "TWM Study Bible");
			}
			// The study-bible menu items are clicked on a text window opened on the additions
			// project, not on TWM's window.
			var additionsWindow = (TextForm)main.Windows.FindOrCreateTextWindow(additions, new VerseRef("MAT 1:1"));
			try
			{
				Opens(window, () => Click(menuItem, additionsWindow));
			}
			finally
			{
				additionsWindow.Close();
			}
		}

		[Test]
		public void TextWindowShowsTheChapterSendReceiveReceived()
		{
			// The server is a local folder path used as the Send/Receive address; other is a
			// second clone standing for another user.
			string server = Path.Combine(Path.GetTempPath(), "twm-server-" + Guid.NewGuid().ToString("N"));
			string other = server + "-other";
			SendReceiveProjectsForm.ServerAddress = server;
			var options = new SRProjectSelectionOptions(new[] { scrText.Guid }, true, true);
			try
			{
				InMessageLoop(() =>
				{
					// The first Send/Receive sends the project, creating the repository named
					// after the project and its guid in the server folder.
					Assert.That(SendReceiveProjectsForm.PerformSendReceive(null, false, true, options), Is.True);
					// another user changes the verse and sends it
					Hg.Default.Clone(Path.Combine(server, "TWM." + scrText.Guid), other);
					string book = File.ReadAllText(Path.Combine(other, "41MATTWM.SFM"));
					File.WriteAllText(Path.Combine(other, "41MATTWM.SFM"), book.Replace("Text.", "Received text."));
					Hg.Default.Commit(other, "Bob", "verse 1");
					Hg.Default.Push(other, Path.Combine(server, "TWM." + scrText.Guid));

					// The second Send/Receive receives the pushed change. The loop keeps running
					// until the open window's USFM shows the received verse.
					Assert.That(SendReceiveProjectsForm.PerformSendReceive(null, false, true, options), Is.True);
					return true;
				}, () => textWindow.Editor.UsfmPane.Usfm.ToString().Contains("Received text."));
				// what the window shows, and so what its next save writes, is the text received
				Assert.That(textWindow.Editor.UsfmPane.Usfm.ToString(), Does.Contain("Received text."));
			}
			finally
			{
				// The book file is restored and the project reloaded, so the open text window and
				// the later tests see the set-up text again.
				File.WriteAllText(Path.Combine(scrText.Directory, "41MATTWM.SFM"), "\\id MAT\r\n\\toc1 Book of Matthew\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n");
				scrText.Reload();
				Application.DoEvents();
				foreach (string folder in new[] { server, other }.Where(Directory.Exists))
					Directory.Delete(folder, true);
			}
		}
	}
}

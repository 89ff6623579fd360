using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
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
		private string projects;
		private MainForm main;
		private ScrText scrText;
		private TextForm textWindow;
		private readonly List<Exception> errors = new List<Exception>();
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
			ProgramStart.Run(() =>
			{
				((ParatextErrorReporter)ErrorReporter.Default).ApplicationThreadExceptionThrown += (s, e) => errors.Add(e.Exception);
				programsReporter = ErrorReporter.Default;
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
			textWindow = main.Windows.ParatextWindows.OfType<TextForm>().Single();
			textWindow.Reference = new VerseRef("MAT 1:1");
		}

		[OneTimeTearDown]
		public void CloseMainWindow()
		{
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
			foreach (ParatextWindow window in main.Windows.ParatextWindows.Where(w => w != textWindow).ToList())
				window.Close();
			textWindow.MakeActive();
			Application.DoEvents();
			List<string> reported = errors.Select(e => e.ToString()).ToList();
			errors.Clear();
			Assert.That(reported, Is.Empty);
		}

		/// <summary>Clicks the text window's menu item as the user does: the menus are brought up to date as the window's menu
		/// button does before showing them</summary>
		private void Click(string menuItem, TextForm window = null)
		{
			window = window ?? textWindow;
			window.SetAllMenus(true);
			window.UpdateMenuStatus();
			Func<ToolStripItemCollection, IEnumerable<ToolStripItem>> all = null;
			all = items => items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem d ? all(d.DropDownItems) : new ToolStripItem[0]));
			ToolStripItem item = window.Menus.SelectMany(m => all(m.Items)).Single(i => i.Name == menuItem);
			Assert.That(item.Enabled, Is.True, menuItem + " is disabled");
			item.PerformClick();
		}

		/// <summary>Runs the job; the first window of the type (or title) named it opens (modal or not) is closed, with the
		/// windows it opened, and its title given back</summary>
		private static string Opens(string formType, Action job)
		{
			List<Form> before = Application.OpenForms.Cast<Form>().ToList();
			Form found = null;
			string title = null;
			int ticks = 0;
			using (var timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true })
			{
				timer.Tick += (s, e) =>
				{
					found = found ?? Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible && (f.GetType().Name == formType || f.Text == formType));
					if (found == null && ++ticks < 100)
						return;
					timer.Stop();
					title = found?.Text;
					foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => !before.Contains(f)).Reverse().ToList())
					{
						form.CancelButton?.PerformClick();	// closes without asking about changes
						if (!form.IsDisposed && form.Visible)
							form.Close();
					}
				};
				job();
				while (timer.Enabled)
				{
					Application.DoEvents();
					Thread.Sleep(10);
				}
			}
			Assert.That(found, Is.Not.Null, formType + " did not open");
			return title;
		}

		private ParatextWindow Docked(string windowType)
		{
			for (int i = 0; i < 50 && !main.Windows.ParatextWindows.Any(w => w.GetType().Name == windowType); i++)
			{
				Application.DoEvents();
				Application.RaiseIdle(EventArgs.Empty);
			}
			return main.Windows.ParatextWindows.Single(w => w.GetType().Name == windowType);
		}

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
		[TestCase("projectHealthToolStripMenuItem", "HtmlReportForm")]
		[TestCase("notesListToolStripMenuItem", "SelectScrTextsForm")]
		[TestCase("shareSavedLayoutsToolStripMenuItem", "ShareSavedLayoutForm")]
		[TestCase("createStudyBibleToolStripMenuItem", "StudyBibleForm")]
		[TestCase("deleteProjectToolStripMenuItem", "DeleteProjectForm")]
		[TestCase("interlinearizerToolStripMenuItem", "InterlinearSetupForm")]
		[TestCase("regexPalToolStripMenuItem", "RegexPalForm")]
		[TestCase("quotationRulesToolStripMenuItem", "QuotationRulesForm")]
		[TestCase("scriptureReferenceSettingsToolStripMenuItem", "ScriptureReferenceSettingsForm")]
		[TestCase("insertCrossReferencesToolStripMenuItem", "InsertCrossReferencesForm")]
		[TestCase("insertOriginReferencesToolStripMenuItem", "InsertOriginReferencesForm")]
		[TestCase("convertProjectToolStripMenuItem", "Convert Project")]
		[TestCase("converterToolStripMenuItem", "ConverterForm")]
		[TestCase("createBibleModuleToolStripMenuItem", "CreateBibleModuleForm")]
		[TestCase("runBasicChecksToolStripMenuItem", "RunBasicChecksForm")]
		[TestCase("checklistVerseTextToolStripMenuItem", "ChecklistsTool")]
		[TestCase("scriptureReferenceConflictsToolStripMenuItem", "SyncTocMarkersForm")]
		public void MenuItemOpensItsWindowOnTheProject(string menuItem, string window)
		{
			Opens(window, () => Click(menuItem));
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
			Assert.That(Docked(window).ScriptureText, Is.SameAs(scrText));
		}
	
		[Test]
		public void BibleModuleCheckListsTheVersesTheBookLacks()
		{
			File.WriteAllText(Path.Combine(scrText.Directory, "mat.sfm"), "\\id MAT\n\\c 1\n\\v 1 Text.\n\\v 2 More.\n");
			scrText.Settings.SetSetting("BibleModuleAssociations", "MAT=mat.sfm");
			try
			{
				Paratext.EditMenu.ListForm list = null;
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

		[Test]
		public void LiveSessionFirstStartAsksForTheServer()
		{
			Paratext.Properties.Settings.Default.DefaultPTLiveServer = "";	// no server chosen on this computer yet
			Opens("SelectServerForm", () => Click("startLiveSessionToolStripMenuItem"));
		}

		[TestCase("updateStudyBibleToolStripMenuItem", "MigrateStudyBibleForm")]
		[TestCase("mergeStudyBibleToolStripMenuItem", "StudyBibleMergeProjectForm")]
		public void StudyBibleAdditionsWindowOpensItsStudyBibleJobs(string menuItem, string window)
		{
			ScrText additions = ScrTextCollection.Find("TWMSB", false, false);
			if (additions == null)
			{
				using (var form = new Paratext.StudyBibleTools.StudyBibleForm(scrText))
					additions = form.CreateProject("TWMSB", "TWM Study Bible");
			}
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
			string server = Path.Combine(Path.GetTempPath(), "twm-server-" + Guid.NewGuid().ToString("N"));
			string other = server + "-other";
			SendReceiveProjectsForm.ServerAddress = server;
			var options = new SRProjectSelectionOptions(new[] { scrText.Guid }, true, true);
			try
			{
				InMessageLoop(() =>
				{
					Assert.That(SendReceiveProjectsForm.PerformSendReceive(null, false, true, options), Is.True);
					// another user changes the verse and sends it
					Hg.Default.Clone(Path.Combine(server, "TWM." + scrText.Guid), other);
					string book = File.ReadAllText(Path.Combine(other, "41MATTWM.SFM"));
					File.WriteAllText(Path.Combine(other, "41MATTWM.SFM"), book.Replace("Text.", "Received text."));
					Hg.Default.Commit(other, "Bob", "verse 1");
					Hg.Default.Push(other, Path.Combine(server, "TWM." + scrText.Guid));

					Assert.That(SendReceiveProjectsForm.PerformSendReceive(null, false, true, options), Is.True);
					return true;
				}, () => textWindow.Editor.UsfmPane.Usfm.ToString().Contains("Received text."));
				// what the window shows, and so what its next save writes, is the text received
				Assert.That(textWindow.Editor.UsfmPane.Usfm.ToString(), Does.Contain("Received text."));
			}
			finally
			{
				File.WriteAllText(Path.Combine(scrText.Directory, "41MATTWM.SFM"), "\\id MAT\r\n\\toc1 Book of Matthew\r\n\\c 1\r\n\\p\r\n\\v 1 Text.\r\n");
				scrText.Reload();
				Application.DoEvents();
				foreach (string folder in new[] { server, other }.Where(Directory.Exists))
					Directory.Delete(folder, true);
			}
		}
	}
}

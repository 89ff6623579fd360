/*
 * Opens each project-menu dialog on a one-book project, sets its fields, presses OK and then
 * checks the project on disk or in memory. SetUp writes a project that holds only Matthew and
 * loads it through ScrTextCollection; TearDown deletes the temporary folder. Dialogs are shown
 * without a message loop, controls are found by name with Find, and buttons are pressed with
 * PerformClick. Where a dialog would ask for confirmation, Alert.Implementation is swapped for
 * YesAlert for the length of the test.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base.Filters;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Users;
using Paratext.ProjectMenu;
using PtxUtils;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class ProjectBookFormsTests
	{
		private string folder;
		private ScrText scrText;

		/// <summary>
		/// Answers Yes to every alert without showing anything, so confirmation prompts do not
		/// block a test.
		/// </summary>
		private class YesAlert : AlertImpl
		{
			protected override AlertResult ShowInternal(IComponent owner, string text, string caption, AlertButtons alertButtons,
				AlertLevel alertLevel, AlertDefaultButton defaultButton, bool showInTaskbar) => AlertResult.Yes;
		}

		[SetUp]
		public void CreateProject()
		{
			folder = Path.Combine(Path.GetTempPath(), "BookForms" + Guid.NewGuid().ToString("N"));
			string project = Path.Combine(folder, "ABC");
			Directory.CreateDirectory(project);
			File.WriteAllText(Path.Combine(project, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00fa</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			// The file named 41MAT holds the book whose number is 40; the tests below count books
			// by number, so 41 is Mark.
			File.WriteAllText(Path.Combine(project, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 One\n");
			ScrTextCollection.Initialize(folder, false);
			scrText = ScrTextCollection.Get("ABC");
		}

		[TearDown]
		public void DeleteProject() => Directory.Delete(folder, true);

		/// <summary>
		/// Searches the whole control tree by name and takes the first match; it throws if no
		/// control has that name.
		/// </summary>
		private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

		[Test]
		public void CreateBooks_CreatesTheChosenBookWithChapters()
		{
			// Asks the dialog to create book 41, which is Mark.
			using (var form = new CreateBooksForm(scrText, 41))
			{
				form.Show();
				Find<Button>(form, "cmdOK").PerformClick();
			}
			Assert.That(scrText.BooksPresentSet.SelectedBookIds, Is.EqualTo(new[] { "MAT", "MRK" }));
			// The new book must start with its \id line and already contain chapter markers up to
			// \c 16.
			Assert.That(scrText.GetText(41), Does.StartWith("\\id MRK").And.Contains("\\c 16"));
		}

		[Test]
		public void DeleteBooks_DeletesTheChosenBook()
		{
			// The previous implementation is kept so it can be put back after the dialog closes.
			AlertImpl alerts = Alert.Implementation;
			Alert.Implementation = new YesAlert();
			using (var form = new DeleteBooksForm(scrText))
			{
				form.Show();
				// The chooser is given the books present and a selection of book 40, Matthew, the
				// only book in the project.
				Find<BookChooserControl>(form, "bookChooser").Setup(scrText.BooksPresentSet, new BookSet(40));
				Find<Button>(form, "cmdOK").PerformClick();
			}
			Alert.Implementation = alerts;
			// With Matthew deleted, the project has no books left.
			Assert.That(scrText.BooksPresentSet.IsEmpty);
		}

		[Test]
		public void NumberSettings_AreSavedWithTheProject()
		{
			using (var form = new NumberSettingsForm(scrText))
			{
				form.Show();
				Find<TextBox>(form, "txtThousands").Text = ".";
				Find<ComboBox>(form, "cmbOrdinalType").SelectedItem = NumberOrdinalType.Suffix;
				Find<Button>(form, "cmdOK").PerformClick();
			}
			// Reload rereads the settings, so the assertions prove the values were saved and not
			// only set in memory.
			scrText.Reload();
			Assert.That(scrText.Settings.NumberThousandsSeparator, Is.EqualTo("."));
			Assert.That(scrText.Settings.NumberOrdinalType, Is.EqualTo(NumberOrdinalType.Suffix));
		}
	
		[Test]
		public void ProjectUsers_SavesTheUsersPermissions()
		{
			// The permission file is replaced so Ann is the only user, which makes her the first
			// grid row.
			File.WriteAllText(Path.Combine(scrText.Directory, PermissionManager.FileName),
				"<ProjectUserAccess><User UserName='Ann' Role='Translator' /></ProjectUserAccess>");
			using (var form = new ProjectUsersForm(scrText))
			{
				form.Show();
				// Ticking the third column of Ann's row is expected to grant her the TermsList
				// permission.
				Find<DataGridView>(form, "dgvUsers").Rows[0].Cells[2].Value = true;
				Find<Button>(form, "cmdOK").PerformClick();
			}
			// A new ProjectPermissionManager reads the permission file again, so this checks what
			// was saved.
			Assert.That(new ProjectPermissionManager(scrText).CanEdit(PermissionType.TermsList, "Ann"));
		}
	
		[Test]
		public void ProjectProperties_CreatesANewProject()
		{
			// The help system is initialized with a file path inside the test folder, so TearDown
			// removes whatever it writes.
			HelpSystem.HelpSystemAccess.Initialize("Paratext", Path.Combine(folder, "HelpData.xml"));
			// A MainForm exists for the length of the dialog; the finally below clears
			// ParatextBase.MainWindow.Current so later tests do not see it.
			using (new Paratext.MainForm())
			using (var form = new ProjectPropertiesForm(null))
			{
				form.Show();
				// Sets the full name and the short name; the short name "NEW" becomes the project
				// folder and key.
				form.SetProjectName("New Project", "NEW");
				Find<TextBox>(form, "txtLanguageId").Text = "en";
				try { Find<Button>(form, "cmdOK").PerformClick(); }
				finally { ParatextBase.MainWindow.Current = null; }
			}
			ScrText created = ScrTextCollection.Get("NEW");
			Assert.That(created.Settings.FullName, Is.EqualTo("New Project"));
			Assert.That(created.Settings.LanguageID.Id, Is.EqualTo("en"));
			Assert.That(File.Exists(Path.Combine(folder, "NEW", "Settings.xml")));
		}
	
		[Test]
		public void ImportBooks_ImportsTheFilesOfTheFolder()
		{
			string import = Path.Combine(folder, "import");
			Directory.CreateDirectory(import);
			// The import folder holds one lower-case file whose \id line names MRK; the import
			// must place it as book 41 with its text unchanged.
			File.WriteAllText(Path.Combine(import, "mrk.sfm"), "\\id MRK\n\\c 1\n\\v 1 Imported\n");
			using (var form = new Paratext.ToolsMenu.ImportBooksForm(scrText))
			{
				form.Show();
				Find<TextBox>(form, "txtFolder").Text = import;
				Find<Button>(form, "cmdOK").PerformClick();
			}
			Assert.That(scrText.GetText(41), Is.EqualTo("\\id MRK\n\\c 1\n\\v 1 Imported\n"));
		}
	}
}

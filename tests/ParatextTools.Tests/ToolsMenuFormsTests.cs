/*
 * Drives several Tools-menu dialogs the way a user would, against a small project. SetUp runs
 * before every test: it writes the ABC project into a new temp folder, re-initializes
 * ScrTextCollection on that folder, and TearDown deletes the folder, so no test sees another's
 * edits. Each test opens a form on the project and shows it so its load code fills the controls.
 * It then sets controls found by name with Find, clicks cmdOK, and lets using dispose the form.
 * Only after that does it read back the book text, the reloaded settings or the exported file.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.ToolsMenu;

// One STA thread runs every test, as the program runs its windows on one: listeners that shared helpers register
// for that thread (e.g. 021 ReferenceRegexHelper, ScannedCheckSettingsCache) stay callable for later tests.
[assembly: Apartment(System.Threading.ApartmentState.STA)]

namespace ParatextTools.Tests
{
	[TestFixture]
	public class ToolsMenuFormsTests
	{
		/// <summary>
		/// Root of the per-test project folder; the GUID in its name keeps runs apart, and TearDown
		/// removes it recursively.
		/// </summary>
		private string folder;
		private ScrText scrText;

		[SetUp]
		public void CreateProject()
		{
			folder = Path.Combine(Path.GetTempPath(), "ToolsForms" + Guid.NewGuid().ToString("N"));
			string project = Path.Combine(folder, "ABC");
			Directory.CreateDirectory(project);
			// The settings name the project ABC with the file post part ABC.SFM, which the book
			// file written next is named to match.
			File.WriteAllText(Path.Combine(project, "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00fb</Guid>" +
				"<FileNamePostPart>ABC.SFM</FileNamePostPart><ReferenceSettingsHaveBeenReviewed>T</ReferenceSettingsHaveBeenReviewed></ScriptureText>");
			// Matthew, book number 40 with file prefix 41, holding two verses; most tests read
			// this book back through GetText(40).
			File.WriteAllText(Path.Combine(project, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 One\n\\v 2 Two\n");
			// Initialize runs after the files exist, so the collection finds ABC in the folder and
			// Get can return it by name.
			ScrTextCollection.Initialize(folder, false);
			scrText = ScrTextCollection.Get("ABC");
		}

		[TearDown]
		public void DeleteProject() => Directory.Delete(folder, true);

		/// <summary>
		/// Searches the whole control tree, not only top-level controls, and takes the first match;
		/// a missing name throws from [0], which fails the test.
		/// </summary>
		private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

		[Test]
		public void InsertCrossReferences_InsertsTheFilesReferences()
		{
			// Book 40 gets the abbreviation Mt and is saved, so the inserted reference can be
			// written as Mt 1:2.
			scrText.BookNames.SetAbbreviation(40, "Mt");
			scrText.BookNames.Save();
			string xrefs = Path.Combine(folder, "_Cross References");
			Directory.CreateDirectory(xrefs);
			// The cross-reference file links MAT 1:1 to MAT 1:2; pressing OK must insert that link
			// as an \x note written with the abbreviation.
			File.WriteAllText(Path.Combine(xrefs, "test.txt"), "Versification=4\nVerseSegmentCount=1\nMAT.1:1 {MAT.1:2}\n");
			using (var form = new InsertCrossReferencesForm(scrText))
			{
				form.Show();
				Find<Button>(form, "cmdOK").PerformClick();
			}
			Assert.That(scrText.GetText(40), Does.Contain("\\x ").And.Contains("Mt 1:2"));
		}
	
		[Test]
		public void InsertOriginReferences_AddsTheMissingOrigins()
		{
			// Verse 1's footnote has no \fr origin and verse 2's already has 1:2; the assertion
			// expects only the missing one added, as 1:1, and the existing one unchanged.
			scrText.PutText(40, 0, false, "\\id MAT\n\\c 1\n\\p\n\\v 1 One\\f + \\ft a\\f*\n\\v 2 Two\\f + \\fr 1:2 \\ft b\\f*\n", null);
			using (var form = new InsertOriginReferencesForm(scrText))
			{
				form.Show();
				Find<Button>(form, "cmdOK").PerformClick();
			}
			Assert.That(scrText.GetText(40), Does.Contain("One\\f + \\fr 1:1 \\ft a").And.Contains("Two\\f + \\fr 1:2 \\ft b"));
		}
	
		[Test]
		public void RawScrTextEditor_WritesTheEditedBook()
		{
			using (var form = new Paratext.RawScrTextEditorForm(scrText, new SIL.Scripture.VerseRef(40, 1, 1), false))
			{
				form.Show();
				// Replaces the whole book text; the assertion expects GetText to return exactly
				// this, so verse 2 is gone.
				Find<TextBox>(form, "txtUsfm").Text = "\\id MAT\n\\c 1\n\\p\n\\v 1 Uno\n";
				Find<Button>(form, "cmdOK").PerformClick();
			}
			Assert.That(scrText.GetText(40), Is.EqualTo("\\id MAT\n\\c 1\n\\p\n\\v 1 Uno\n"));
		}
	
		[Test]
		public void RtfExport_WritesTheBookToTheFile()
		{
			string rtf = Path.Combine(folder, "out.rtf");
			using (var form = new RtfExportForm(scrText, new SIL.Scripture.VerseRef(40, 1, 1)))
			{
				form.Show();
				Find<TextBox>(form, "txtFile").Text = rtf;
				Find<Button>(form, "cmdOK").PerformClick();
			}
			// RTF output begins with the {\rtf1 header, and Two shows that verse 2's text was
			// written.
			Assert.That(File.ReadAllText(rtf), Does.StartWith("{\\rtf1").And.Contains("Two"));
		}
	
		[Test]
		public void ScriptureReferenceSettings_SavesPunctuationAndBookNames()
		{
			using (var form = new Paratext.Checking.Reference.ScriptureReferenceSettingsForm(scrText))
			{
				form.Show();
				var xtSource = Find<ComboBox>(form, "cmbXtSource");
				// GetItemText compares the displayed text of the first two entries: Abbreviation,
				// then Short name.
				Assert.That(new[] { xtSource.GetItemText(xtSource.Items[0]), xtSource.GetItemText(xtSource.Items[1]) }, Is.EqualTo(new[] { "Abbreviation", "Short name" }));
				Find<TextBox>(form, "txtChapterVerseSeparator").Text = ".";
				// The assertion reads the abbreviation of book 40, so row 0, column 1 must be that
				// book's abbreviation cell.
				Find<DataGridView>(form, "dgvBookNames").Rows[0].Cells[1].Value = "Mt";
				Find<Button>(form, "cmdOK").PerformClick();
			}
			// Reload rereads the project from disk, so the asserts check what OK saved rather than
			// the in-memory state.
			scrText.Reload();
			Assert.That(scrText.Settings.ChapterVerseSeparator, Is.EqualTo("."));
			Assert.That(new BookNames(scrText).GetName(40, BookNameSource.Abbreviation), Is.EqualTo("Mt"));
		}
	
		[Test]
		public void LanguageSettings_SavesTheLanguage()
		{
			using (var form = new LanguageSettingsForm(scrText.Language, scrText, true, null, null, false, true, null))
			{
				form.Show();
				Find<NumericUpDown>(form, "numFontSize").Value = 17;
				// Space-separated text, saved as the list { a, b }.
				Find<TextBox>(form, "txtVerseSegments").Text = "a b";
				Find<Button>(form, "cmdOK").PerformClick();
			}
			scrText.Reload();
			Assert.That(scrText.Language.FontSize, Is.EqualTo(17));
			Assert.That(scrText.Language.VerseSegmentList, Is.EqualTo(new[] { "a", "b" }));
		}
	
		[Test]
		public void CreateBibleModule_CreatesTheBookAndAssociatesTheModule()
		{
			string module = Path.Combine(folder, "module.sfm");
			File.WriteAllText(module, "\\id XXA\n\\c 1\n\\v 1 Text\n");
			using (var form = new CreateBibleModuleForm(scrText))
			{
				form.Show();
				Find<TextBox>(form, "txtModule").Text = module;
				// XXB is chosen as the target book; the module's own \id XXA is rewritten as \id
				// XXB, as the first assertion expects.
				Find<ComboBox>(form, "cmbBook").SelectedItem = "XXB";
				Find<Button>(form, "cmdOK").PerformClick();
			}
			Assert.That(scrText.GetText(SIL.Scripture.Canon.BookIdToNumber("XXB")), Does.StartWith("\\id XXB\n\\c 1"));
			// The association keeps the module path exactly as it was typed in txtModule.
			Assert.That(scrText.Settings.BibleModuleAssociations.GetAssociatedModule(SIL.Scripture.Canon.BookIdToNumber("XXB")), Is.EqualTo(module));
		}
	
		[Test]
		public void ExportUsx_WritesEachBookAsUsx()
		{
			string usx = Path.Combine(folder, "usx");
			using (var form = new ExportUsxForm(scrText))
			{
				form.Show();
				Find<TextBox>(form, "uiExportFolder").Text = usx;
				// Cleared, so the export does not go on to open the file location.
				Find<CheckBox>(form, "cbOpenFileLocation").Checked = false;
				Find<Button>(form, "cmdOK").PerformClick();
			}
			// USX files use a three-digit book number, 040 for MAT, unlike the 41 prefix of the
			// source file.
			Assert.That(File.ReadAllText(Path.Combine(usx, "040MAT.usx")), Does.Contain("<usx").And.Contains("Two"));
		}

		[Test]
		public void ExportHtml_WritesTheCurrentBookAsHtml()
		{
			string html = Path.Combine(folder, "html");
			var verseRef = new SIL.Scripture.VerseRef(40, 1, 1, scrText.Settings.Versification);
			// The HTML export needs a scripture view; the default view for this project and
			// reference comes from the shared ScriptureViewSource.
			var view = Paratext.InternalShared.ScriptureEditor.ScriptureViewSource.Instance.GetDefaultScriptureView(scrText, verseRef);
			using (var form = new ExportHtmlForm(scrText, view, verseRef))
			{
				form.Show();
				Find<TextBox>(form, "uiExportFolder").Text = html;
				Find<CheckBox>(form, "cbOpenFileLocation").Checked = false;
				Find<Button>(form, "cmdOK").PerformClick();
			}
			// The HTML file name joins the project name, the 41 file number and the book code; a
			// paragraph comes out as a div with class usfm_p.
			Assert.That(File.ReadAllText(Path.Combine(html, "ABC-41-MAT.htm")), Does.Contain("<div class=\"usfm_p\">").And.Contains("Two</div>"));
		}
	}
}

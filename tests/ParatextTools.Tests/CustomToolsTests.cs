/*
 * Exercises several Tools-menu parts against one project ABC whose Matthew has chapters 1 and 2.
 * The parts are a Python script run by CMSRunner, BibleModuleManager comparing a module file with
 * the book, restoring XmlResourceWindow from a memento, and ProjectPropertiesUtils.UpdateScrText.
 * SetUp builds the project and the script directory in a fresh temporary folder, and TearDown
 * deletes that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using SIL.Scripture;
using Paratext.Checking.Checks;
using Paratext;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.ProjectComments;
using Paratext.Data.Find;
using Paratext.ToolsMenu;
using Paratext.XmlResource;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class CustomToolsTests
	{
		private string folder;

		[SetUp]
		public void CreateProject()
		{
			folder = Path.Combine(Path.GetTempPath(), "CustomTools" + Guid.NewGuid().ToString("N"));
			string project = Path.Combine(folder, "ABC");
			Directory.CreateDirectory(project);
			File.WriteAllText(Path.Combine(project, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00fd</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart><LanguageID>en</LanguageID></ScriptureText>");
			File.WriteAllText(Path.Combine(project, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 One\n\\c 2\n\\v 1 Two\n");
			ScrTextCollection.Initialize(folder, false);
			// The script folder is made here because the script test writes its .py file into it.
			Directory.CreateDirectory(ScrTextCollection.CMSDirectory);
		}

		[TearDown]
		public void DeleteProject() => Directory.Delete(folder, true);

		[Test]
		public void CMSRunner_ScriptLinesBecomeVerseResults()
		{
			// The script prints a reference, a tab and a message. The message joins Parameter1
			// with the last word of MAT 2:1: with "Found" and verse text "Two" it prints "MAT
			// 2:1\tFound Two".
			File.WriteAllText(Path.Combine(ScrTextCollection.CMSDirectory, "Echo.py"),
				"from Paratext.Python import ScrTextPy, VerseRefPy\n" +
				"print('MAT 2:1\\t' + Parameter1 + ' ' + ScrTextPy(Project).GetText(VerseRefPy(40, 2, 1), 0, 0).split()[-1])\n");
			var item = new CMSItem { ScriptFileName = "Echo.py", Parameter1Caption = "Word" };
			var results = new List<VerseListItem>();
			ScrText scrText = ScrTextCollection.Get("ABC");
			// "Found" is the value given for the first parameter. Each printed line becomes one
			// VerseListItem in results.
			new CMSRunner(item).Run(null, "Found", null, scrText, null, null, results);
			Assert.That(results[0].Message, Is.EqualTo("Found Two"));
			Assert.That(results[0].Selection.VerseRef.ToString(), Is.EqualTo("MAT 2:1"));
		}
	
		[Test]
		public void BibleModuleManager_ReportsVersesMissingFromOrAddedToTheModule()
		{
			ScrText scrText = ScrTextCollection.Get("ABC");
			// The module has MAT 1:1 and 1:2 but no chapter 2, while the book has 1:1 and 2:1. So
			// 1:2 is reported as a module verse missing from the book, and 2:1 as a book verse not
			// in the module.
			File.WriteAllText(Path.Combine(scrText.Directory, "mat.sfm"), "\\id MAT\n\\c 1\n\\v 1 One\n\\v 2 More\n");
			// The association maps the book code MAT to the module file in the project folder.
			scrText.Settings.SetSetting("BibleModuleAssociations", "MAT=mat.sfm");
			var errors = new List<string>();
			BibleModuleManager.Get(scrText).GetErrors(40, (selection, message) => errors.Add(selection.VerseRef + " " + message));
			Assert.That(errors, Is.EqualTo(new[] { "MAT 1:2 Verse of the module missing", "MAT 2:1 Verse not in the module" }));
		}
	
		[Test]
		public void XmlResourceWindow_RestoresItsResourceFile()
		{
			ScrText scrText = ScrTextCollection.Get("ABC");
			File.WriteAllText(Path.Combine(scrText.Directory, "res.xml"), "<div><p>Entry</p></div>");
			using (var window = new XmlResourceWindow())
			{
				// After the restore, the window title is the project name and the memento it
				// creates names the same file.
				window.RestoreMemento(new ResourceEditorMemento { ScrTextName = "ABC", LoadedFileName = "res.xml" }, default);
				Assert.That(window.Text, Is.EqualTo("ABC"));
				Assert.That(((ResourceEditorMemento)window.CreateMemento()).LoadedFileName, Is.EqualTo("res.xml"));
			}
		}
	
		[Test]
		public void ProjectPropertiesUtils_UpdatesSettingsAndNoteTags()
		{
			ScrText scrText = ScrTextCollection.Get("ABC");
			HelpSystem.HelpSystemAccess.Initialize("Paratext", Path.Combine(folder, "HelpData.xml"));
			using (new MainForm())
			{
				try
				{
					// Most arguments pass the project's current settings back unchanged. What
					// changes is allowReadAccess set to true and one note tag with id 5 named
					// "Check", which the asserts read back.
					ProjectPropertiesUtils.UpdateScrText(scrText, false, "ABC", "Long", "", LanguageId.FromEthnologueCode("en"), "English",
						scrText.Settings.Encoder, ScrVers.English, new TranslationInformation(ProjectType.Standard), "41MAT",
						scrText.Settings.FlexIntegration, "", "ABC.SFM", btInfo: scrText.Settings.BiblicalTermsListInfo, allowReadAccess: true,
						noteTagList: new[] { new CommentTag(5, "Check", "x") });
				}
				finally
				{
					// Clears the current main window before the form is disposed, so it is not
					// left pointing at a closed form.
					ParatextBase.MainWindow.Current = null;
				}
			}
			Assert.That(scrText.Settings.AllowReadAccess, Is.True);
			Assert.That(CommentTags.Get(scrText).Get(5).Name, Is.EqualTo("Check"));
		}
	}
}

/*
 * Drives the Copy Books and Copy Glosses forms as a user would. Before each test, projects ABC
 * (with Matthew) and XYZ (with no books) are written to a fresh folder and loaded. After each test
 * the folder is deleted. Each test finds controls by name, sets them and clicks OK inside Alerts,
 * then compares the target project's text or lexicon with the source.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base;
using System.Linq;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using Paratext.ToolsMenu;
using PtxUtils;
using PtxUtils.UI;
using static ParatextTools.Tests.WindowSteps;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class CopyBooksTests
	{
		private string folder;

		/// <summary>
		/// Writes a Settings.xml with the name, English as language and the guid. A null book
		/// leaves the project with no book file at all.
		/// </summary>
		private void CreateProject(string name, string guid, string book)
		{
			string project = Path.Combine(folder, name);
			Directory.CreateDirectory(project);
			File.WriteAllText(Path.Combine(project, "Settings.xml"), "<ScriptureText><Name>" + name + "</Name><LanguageID>en</LanguageID><Guid>" + guid +
				"</Guid><FileNamePostPart>" + name + ".SFM</FileNamePostPart></ScriptureText>");
			if (book != null)
				File.WriteAllText(Path.Combine(project, "40MAT" + name + ".SFM"), book);
		}

		[SetUp]
		public void CreateProjects()
		{
			folder = Path.Combine(Path.GetTempPath(), "CopyBooks" + Guid.NewGuid().ToString("N"));
			CreateProject("ABC", "00fa", "\\id MAT\n\\c 1\n\\v 1 One\n");
			CreateProject("XYZ", "00fb", null);
			ScrTextCollection.Initialize(folder, false);
		}

		[TearDown]
		public void DeleteProjects() => Directory.Delete(folder, true);

		/// <summary>
		/// The search includes nested controls and takes the first match. If no control has that
		/// name, indexing the empty result throws.
		/// </summary>
		private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

		[Test]
		public void CopyBooks_CopiesTheCheckedBookToTheOtherProject()
		{
			ScrText from = ScrTextCollection.Get("ABC");
			ScrText to = ScrTextCollection.Get("XYZ");
			Alerts(() =>
			{
				using (var form = new CopyBooksForm(null))
				{
					form.Show();
					Find<ScrTextComboBox>(form, "scrTextComboBoxFromProject").ScrText = from;
					// The target is picked in a SeparatorComboBox by the project's annotated name,
					// not by setting a ScrText.
					Find<SeparatorComboBox>(form, "scrTextComboBoxToProject").SelectedItem = to.Settings.AnnotatedName;
					// Select All checks every book the source has, here only Matthew, before OK
					// starts the copy.
					Find<Button>(form, "cmdSelectAll").PerformClick();
					Find<Button>(form, "cmdOK").PerformClick();
				}
			});
			// The whole of book 40 in the target must equal the source's, not just contain it.
			Assert.That(to.GetText(40), Is.EqualTo(from.GetText(40)));
		}

		[Test]
		public void CopyGlosses_AddsTheLexemesGlossedInTheChosenLanguage()
		{
			ScrText from = ScrTextCollection.Get("ABC");
			ScrText to = ScrTextCollection.Get("XYZ");
			// The lexeme goes into the source's file lexicon with one sense glossed "first" in
			// "en", the projects' LanguageID.
			var fromLexicon = LexiconManager.GetFileLexicon(from);
			Lexeme lexeme = fromLexicon.CreateLexeme(LexemeType.Word, "one");
			fromLexicon.AddLexeme(lexeme);
			lexeme.AddSense().AddGloss("en", "first");
			Alerts(() =>
			{
				using (var form = new CopyGlossesForm())
				{
					form.Show();
					Find<ScrTextComboBox>(form, "scrTextComboBoxFrom").ScrText = from;
					Find<ScrTextComboBox>(form, "scrTextComboBoxTo").ScrText = to;
					Find<Button>(form, "cmdOk").PerformClick();
				}
			});
			// Each Single fails unless exactly one lexeme, one sense and one gloss reached the
			// target lexicon.
			Assert.That(LexiconManager.GetFileLexicon(to).Lexemes.Single().Senses.Single().Glosses.Single().Text, Is.EqualTo("first"));
		}
	}
}

/*
 * Tests interlinear setup, lexeme creation and export on projects written by Projects. PRJ is
 * Spanish ("spa") and the others are English, each with Matthew 1:1 and 1:2 holding the given
 * text. The export test stores verse data linking a text range of PRJ's MAT 1:1 to a lexeme sense,
 * and builds the standard interlinear verse creator. It then checks that ExportVerse writes only
 * that verse, with the gloss in place, into OUT.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Interlinear;
using Paratext.Data.Linguistics;
using Paratext.Interlinear;
using Paratext.LexicalContracts;
using Paratext.Linguistics;
using PtxUtils;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class InterlinearExportTests
	{
		[Test]
		public void SetupWindowKeepsTheChosenModelText()
		{
			string projects = Projects(("PRJ", "01aa", "el rey habla"), ("MDL", "01bb", "the king speaks"));
			try
			{
				ScrText prj = ScrTextCollection.Get("PRJ");
				using (var form = new InterlinearSetupForm(prj, 40))
				{
					form.Show();
					form.AcceptButton.PerformClick();
					Assert.That(form.DialogResult, Is.EqualTo(System.Windows.Forms.DialogResult.OK));
					// With no changes, OK keeps a model text that has book 40, here MDL.
					Assert.That(form.Setup.MdlScrTextName, Is.EqualTo("MDL"), "a text that has the book is offered");
				}
				// The saved setup is found again by the model's language "eng". It has the dynamic
				// type and MDL's guid.
				InterlinearSetup saved = new InterlinearSetups(prj).FindByLanguage("eng");
				Assert.That(saved.Type, Is.EqualTo(InterlinearType.Dynamic));
				Assert.That(saved.MdlScrTextId, Is.EqualTo(ScrTextCollection.Get("MDL").Guid));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void CreateLexemeFormOffersTheLexiconsGlossLanguages()
		{
			string projects = Projects(("PRJ", "01aa", "el rey habla"), ("MDL", "01bb", "the king speaks"));
			try
			{
				ScrText prj = ScrTextCollection.Get("PRJ");
				XmlLexicon lexicon = XmlLexicon.Get(prj);
				// Giving "habla" an English gloss makes "eng" the language the form offers for
				// glosses.
				lexicon.FindOrCreateLexeme(LexemeType.Stem, "habla").AddSense().AddGloss("eng", "speaks");
				using (var form = new CreateLexemeForm("rey", prj, lexicon))
				{
					Assert.That(form.LexemeForm, Is.EqualTo("rey"));
					Assert.That(form.GlossLangComboBox, Is.EqualTo("eng"), "the language of a project glossing in it");
				}
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		/// <summary>
		/// Writes each project with language "spa" for PRJ and "eng" otherwise, and two verses that
		/// both hold its text. It loads the collection and returns the folder so the caller can
		/// delete it.
		/// </summary>
		private static string Projects(params (string name, string guid, string text)[] texts)
		{
			string projects = Path.Combine(Path.GetTempPath(), "il019-" + Guid.NewGuid().ToString("N"));
			foreach (var (name, guid, text) in texts)
			{
				Directory.CreateDirectory(Path.Combine(projects, name));
				File.WriteAllText(Path.Combine(projects, name, "Settings.xml"),
					$"<ScriptureText><Name>{name}</Name><Guid>{guid}</Guid><FileNamePostPart>{name}.SFM</FileNamePostPart><LanguageID>{(name == "PRJ" ? "spa" : "eng")}</LanguageID></ScriptureText>");
				File.WriteAllText(Path.Combine(projects, name, $"41MAT{name}.SFM"), $"\\id MAT\n\\c 1\n\\p\n\\v 1 {text}\n\\v 2 {text}\n");
			}
			ScrTextCollection.Initialize(projects, false);
			return projects;
		}

		[Test]
		public void ExportWritesTheGlossedVerseToTheOutputProject()
		{
			string projects = Projects(("PRJ", "01aa", "el rey habla"), ("MDL", "01bb", "the king speaks"), ("OUT", "01cc", "old"));
			try
			{
				ScrText prj = ScrTextCollection.Get("PRJ"), mdl = ScrTextCollection.Get("MDL"), output = ScrTextCollection.Get("OUT");
				XmlLexicon lexicon = XmlLexicon.Get(prj);
				Lexeme rey = lexicon.FindOrCreateLexeme(LexemeType.Stem, "rey");
				LexiconSense sense = rey.AddSense();
				sense.AddGloss("en", "king");
				var vref = new VerseRef("MAT 1:1", prj.Settings.Versification);
				var storage = new ScrTextVerseDataStorage(prj, "en");
				var verseData = new VerseData();
				// The range counts from the start of the verse text "\v 1 el rey habla". The 8
				// characters "\v 1 el " come first, so (8, 3) covers "rey", linked to its "king"
				// sense.
				verseData.Clusters.Add(new ClusterData { TextRange = new StringRange(8, 3), Lexemes = { new LexemeData { LexemeId = rey.Id, SenseId = sense.Id } } });
				storage.SetVerseData(vref, verseData);

				// "en" is the gloss language, and the guesser takes a lexeme's first sense for
				// words with no verse data.
				var creator = InterlinearUtils.CreateStandardInterlinearVerseCreator(prj, mdl, lexicon, ParatextLexicalAnalyser.Get(prj, true),
					LexemeGlossingEngine.Get(prj, mdl), new FirstLexemeSenseGuesser("en"), "en", new List<Lexeme>(), false);
				// The exporter reads PRJ and writes USFM built from the stored verse data into
				// OUT.
				var exporter = new InterlinearExporter(prj, output, new ExportableUsfmCreator(output, prj.DefaultStylesheet, creator, storage));

				Assert.That(exporter.ExportVerse(vref), Is.True);
				string text = output.GetText(vref, true);
				// "rey" is replaced by its gloss and the unglossed words stay, while OUT's verse 2
				// keeps its old text.
				Assert.That(text, Does.Contain("\\v 1 el king habla"));
				Assert.That(text, Does.Contain("\\v 2 old"), "only the verse is output");
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}

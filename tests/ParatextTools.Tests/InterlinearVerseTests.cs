/*
 * Builds projects ABC (Spanish "el rey habla") and XYZ (the English model), and links "rey" to a
 * sense glossed "king" through verse data. It runs the standard interlinear verse creator over
 * verse 1 and checks the chosen gloss and the lexemes found. It then types a gloss for a guessed
 * word and approves the verse through InterlinearController.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Interlinear;
using Paratext.Data.Linguistics;
using Paratext.Interlinear;
using Paratext.LexicalContracts;
using Paratext.Linguistics;
using PtxUtils;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class InterlinearVerseTests
	{
		[Test]
		public void VerseIsGlossedFromTheApprovedSense()
		{
			string projects = Path.Combine(Path.GetTempPath(), "ck019-" + Guid.NewGuid().ToString("N"));
			foreach (var (name, guid, text) in new[] { ("ABC", "00aa", "el rey habla"), ("XYZ", "00bb", "the king speaks") })
			{
				Directory.CreateDirectory(Path.Combine(projects, name));
				File.WriteAllText(Path.Combine(projects, name, "Settings.xml"),
					$"<ScriptureText><Name>{name}</Name><Guid>{guid}</Guid><FileNamePostPart>{name}.SFM</FileNamePostPart><LanguageID>{(name == "ABC" ? "spa" : "eng")}</LanguageID></ScriptureText>");
				File.WriteAllText(Path.Combine(projects, name, $"41MAT{name}.SFM"), $"\\id MAT\n\\c 1\n\\p\n\\v 1 {text}\n");
			}
			try
			{
				ScrTextCollection.Initialize(projects, false);
				ScrText prj = ScrTextCollection.Get("ABC");
				ScrText mdl = ScrTextCollection.Get("XYZ");
				XmlLexicon lexicon = XmlLexicon.Get(prj);
				Lexeme rey = lexicon.FindOrCreateLexeme(LexemeType.Stem, "rey");
				LexiconSense sense = rey.AddSense();
				sense.AddGloss("en", "king");
				var verseData = new VerseData();
				// "\v 1 el " is 8 characters, so the range (8, 3) covers "rey" in the text given
				// to DoVerse below.
				verseData.Clusters.Add(new ClusterData { TextRange = new StringRange(8, 3), Lexemes = { new LexemeData { LexemeId = rey.Id, SenseId = sense.Id } } });

				var analyser = ParatextLexicalAnalyser.Get(prj, true);
				var creator = InterlinearUtils.CreateStandardInterlinearVerseCreator(prj, mdl, lexicon, analyser,
					LexemeGlossingEngine.Get(prj, mdl), new FirstLexemeSenseGuesser("en"), "en", new List<Lexeme>(), false);
				// The verse text must match the one the cluster range was measured on.
				InterlinearVerse verse = creator.DoVerse("\\v 1 el rey habla", prj, prj.DefaultStylesheet, verseData);

				var lexemes = verse.UsedInterlinearLexemeClusters.SelectMany(c => c.Lexemes).ToList();
				var king = lexemes.First(l => l.Lexeme.Id == rey.Id);
				Assert.That(king.GlossText, Is.EqualTo("king"));
				// The gloss is Specific because the verse data names this very sense.
				Assert.That(king.GlossState, Is.EqualTo(GlossStates.Specific));
				// Every word of the verse has a lexeme, listed in text order.
				Assert.That(lexemes.Select(l => l.Lexeme.LexicalForm).Distinct(), Is.EqualTo(new[] { "el", "rey", "habla" }));

				// Approving the verse saves the gloss typed for a guessed word as a sense of its lexeme
				var habla = lexemes.First(l => l.Lexeme.LexicalForm == "habla");
				// "habla" had no verse data, so its gloss was only guessed until this one is
				// typed.
				habla.GlossText = "speaks";
				new InterlinearController(lexicon, verseData, analyser, "en", new List<Lexeme>()).ApproveVerse(verse, false);
				Assert.That(habla.Lexeme.Senses.SelectMany(s => s.Glosses).Select(g => g.Text), Does.Contain("speaks"));
				// Approval leaves the verse data with a hash.
				Assert.That(verseData.Hash, Is.Not.Null);
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}

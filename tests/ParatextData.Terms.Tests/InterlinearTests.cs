/*
 * Round-trips an approved interlinear gloss. The lexeme "rey" gets a sense glossed "king", and a
 * cluster for it is recorded in MAT 2:2 together with the hash of the verse text. The interlinear
 * data and the lexicon are saved, the projects folder is loaded afresh, and both are read back
 * through the new ScrText.
 */
using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Interlinear;
using Paratext.Data.Linguistics;
using Paratext.LexicalContracts;
using PtxUtils;
using SIL.Scripture;

namespace ParatextData.Terms.Tests
{
	[TestFixture]
	public class InterlinearTests
	{
		private string projectsFolder;

		[SetUp]
		public void CreateProject()
		{
			projectsFolder = Path.Combine(Path.GetTempPath(), "InterlinearTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projectsFolder, "ABC"));
			File.WriteAllText(Path.Combine(projectsFolder, "ABC", "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00ff</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			ScrTextCollection.Initialize(projectsFolder, false);
		}

		[TearDown]
		public void DeleteProject()
		{
			Directory.Delete(projectsFolder, true);
		}

		[Test]
		public void ApprovedGlossIsWrittenBackAndReadAgain()
		{
			const string text = "el rey habla";
			var verse = new VerseRef("MAT 2:2");
			ScrText scrText = ScrTextCollection.Get("ABC");
			XmlLexicon lexicon = XmlLexicon.Get(scrText);
			LanguageText added = null;
			// The handler keeps the gloss passed with LexiconGlossAdded so the test can confirm
			// that the event reported "king".
			lexicon.LexiconGlossAdded += (sender, e) => added = e.Gloss;

			// approve "rey" glossed "king": the lexeme gets a sense, the verse records it
			Lexeme rey = lexicon.FindOrCreateLexeme(LexemeType.Word, "rey");
			LexiconSense sense = rey.AddSense();
			sense.AddGloss("en", "king");
			// The range 3, 3 covers "rey", which starts at index 3 of "el rey habla" and is three
			// characters long.
			var cluster = new LexemeCluster(lexicon.CreateWordAnalysis("rey", new[] { rey }), new StringRange(3, 3));
			InterlinearDataFile book = InterlinearDataFile.Get(scrText, "en", "MAT");
			VerseData verseData = book.GetVerseData(verse);
			verseData.Clusters.Add(new ClusterData { TextRange = cluster.TextRange, Lexemes = { new LexemeData { LexemeId = rey.Id, SenseId = sense.Id } } });
			// The hash ties the saved analysis to this exact verse text; the check after reloading
			// shows that one extra character gives a different hash.
			verseData.Hash = VerseData.ComputeHash(text);
			book.Save();
			lexicon.Save();
			Assert.That(added.Text, Is.EqualTo("king"));

			// the projects folder loaded afresh, as at the next start (another folder in between)
			ScrTextCollection.Initialize(Directory.CreateDirectory(Path.Combine(projectsFolder, "_other")).FullName, false);
			ScrTextCollection.Initialize(projectsFolder, false);
			ScrText reloaded = ScrTextCollection.Get("ABC");
			Assert.That(reloaded, Is.Not.SameAs(scrText));
			VerseData readBack = InterlinearDataFile.Get(reloaded, "en", "MAT").GetVerseData(verse);
			ClusterData clusterData = readBack.Clusters.Single();
			Assert.That(clusterData.Matches(cluster));
			Assert.That(readBack.Hash, Is.EqualTo(VerseData.ComputeHash(text)).And.Not.EqualTo(VerseData.ComputeHash(text + ".")));
			// The lexeme is found by the saved lexeme id and the sense by the saved sense id, so
			// both ids must survive saving.
			Lexeme readLexeme = XmlLexicon.Get(reloaded)[clusterData.Lexemes[0].LexemeId];
			Assert.That(readLexeme.Senses.Single(s => s.Id == clusterData.Lexemes[0].SenseId).Glosses.Single().Text, Is.EqualTo("king"));
		}
	}
}

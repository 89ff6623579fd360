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
		public void ExportWritesTheGlossedVerseToTheOutputProject()
		{
			string projects = Path.Combine(Path.GetTempPath(), "il019-" + Guid.NewGuid().ToString("N"));
			foreach (var (name, guid, text) in new[] { ("DEF", "00dd", "el rey habla"), ("UVW", "00ee", "the king speaks"), ("OUT", "00cc", "old") })
			{
				Directory.CreateDirectory(Path.Combine(projects, name));
				File.WriteAllText(Path.Combine(projects, name, "Settings.xml"),
					$"<ScriptureText><Name>{name}</Name><Guid>{guid}</Guid><FileNamePostPart>{name}.SFM</FileNamePostPart><LanguageID>{(name == "DEF" ? "spa" : "eng")}</LanguageID></ScriptureText>");
				File.WriteAllText(Path.Combine(projects, name, $"41MAT{name}.SFM"), $"\\id MAT\n\\c 1\n\\p\n\\v 1 {text}\n\\v 2 {text}\n");
			}
			try
			{
				ScrTextCollection.Initialize(projects, false);
				ScrText prj = ScrTextCollection.Get("DEF"), mdl = ScrTextCollection.Get("UVW"), output = ScrTextCollection.Get("OUT");
				XmlLexicon lexicon = XmlLexicon.Get(prj);
				Lexeme rey = lexicon.FindOrCreateLexeme(LexemeType.Stem, "rey");
				LexiconSense sense = rey.AddSense();
				sense.AddGloss("en", "king");
				var vref = new VerseRef("MAT 1:1", prj.Settings.Versification);
				var storage = new ScrTextVerseDataStorage(prj, "en");
				var verseData = new VerseData();
				verseData.Clusters.Add(new ClusterData { TextRange = new StringRange(8, 3), Lexemes = { new LexemeData { LexemeId = rey.Id, SenseId = sense.Id } } });
				storage.SetVerseData(vref, verseData);

				var creator = InterlinearUtils.CreateStandardInterlinearVerseCreator(prj, mdl, lexicon, ParatextLexicalAnalyser.Get(prj, true),
					LexemeGlossingEngine.Get(prj, mdl), new FirstLexemeSenseGuesser("en"), "en", new List<Lexeme>(), false);
				var exporter = new InterlinearExporter(prj, output, new ExportableUsfmCreator(output, prj.DefaultStylesheet, creator, storage));

				Assert.That(exporter.ExportVerse(vref), Is.True);
				string text = output.GetText(vref, true);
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

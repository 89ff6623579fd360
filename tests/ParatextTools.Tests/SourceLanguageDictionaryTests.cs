using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.SourceLanguageTools;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class SourceLanguageDictionaryTests
	{
		[Test]
		public void InstalledDictionaryHasEntryForLemmaAndItsAlternateForm()
		{
			string projects = Path.Combine(Path.GetTempPath(), "slt019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "_Resources", "SDBGX");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>SDBGX</Name><FullName>Greek dictionary</FullName>" +
				"<TranslationInfo>XmlDictionary::</TranslationInfo></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, DatabaseInfo.SettingsFileName), "<DictionaryInfo FileName=\"SDBGX.sfm\" KeyMarker=\"\\lem\" " +
				"KeyLanguage=\"greek\" ScriptureText=\"GRK\" LevelMarker=\"\\frm \\num\" DomainMarker=\"\\lex \\con\" />");
			File.WriteAllText(Path.Combine(folder, "SDBGX.sfm"), "\\lem λόγος\n\\alt [λογίζομαι]\n\\gls word\n\\lem Ἀβραάμ\n\\gls Abraham\n");
			ScrTextCollection.Implementation = null;
			try
			{
				ScrTextCollection.Initialize(projects, false);
				Assert.That(modSLT.GetDictionariesWithEntry("λογίζομαι").Single(), Is.EqualTo(Tuple.Create("SDBGX", "λογίζομαι")));
				Assert.That(modSLT.GetDictionariesWithEntry("ἀγάπη"), Is.Null);
				var dbInfo = new DatabaseInfo();
				Assert.That(dbInfo.LoadSettings("SDBGX"), Is.True);
				SLTDictionary dictionary = SLTDictionary.Get(dbInfo);
				Assert.That(dictionary.GetLinesForEntryIndex(dictionary.FindFirstMatchingSimplifiedEntryIndex("αβρααμ")), Is.EqualTo(new[] { "\\lem Ἀβραάμ", "\\gls Abraham" }));
			}
			finally
			{
				ScrTextCollection.Implementation = null;
				Directory.Delete(projects, true);
			}
		}
	}
}

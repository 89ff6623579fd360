using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.Marble;
using Paratext.SourceLanguageTools;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class HubsTests
	{
		private string projects;

		private void AddResource(string name, string type, string extra = "")
		{
			string folder = Path.Combine(projects, "_Resources", name);
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>" + name +
				"</Name><TranslationInfo>" + type + "::</TranslationInfo>" + extra + "</ScriptureText>");
		}

		[SetUp]
		public void SetUp()
		{
			projects = Path.Combine(Path.GetTempPath(), "hb019-" + Guid.NewGuid().ToString("N"));
			AddResource("ESVMB", "MarbleResource");
			AddResource("SDBG", "MarbleResource", "<MarbleResearchData>T</MarbleResearchData>");
			File.WriteAllText(Path.Combine(projects, "_Resources", "SDBG", "SDBG.xml"), "<Lexicon><Lexicon_Entry><Lemma>λόγος</Lemma>" +
				"<Sense LanguageCode=\"fr\"><Glosses><Gloss>parole</Gloss></Glosses></Sense></Lexicon_Entry></Lexicon>");
			AddResource("GRKD", "XmlDictionary");
			ScrTextCollection.Initialize(projects, false);
		}

		[TearDown]
		public void TearDown() => Directory.Delete(projects, true);

		[Test]
		public void InstalledMarbleBibleAndLexiconGlossesAreFound()
		{
			MarbleDataAccess.Default.Initialize();
			Assert.That(MarbleDataAccess.Default.AvailableBibles.Select(s => s.Name), Is.EqualTo(new[] { "ESVMB" }));
			Assert.That(MarbleDataAccess.Default.GetBible("esvmb")?.Name, Is.EqualTo("ESVMB"));
			Assert.That(MarbleDataAccess.RequiredProjectsMissing, Is.False);
			Assert.That(MarbleDataAccess.Default.FindLocalizedGlossesForTerm(new Term { Id = "λόγος" }, "fr"), Is.EqualTo(new[] { "parole" }));
		}

		[Test]
		public void InstalledDictionaryIsFoundByName()
		{
			Assert.That(modSLT.FindDictionary("grkd")?.Name, Is.EqualTo("GRKD"));
			Assert.That(modSLT.FindDictionary("ESVMB"), Is.Null);
		}
	}
}

/*
 * Tests two source-language features: Hebrew transliteration and a Greek lexicon resource
 * installed on disk. The first test transliterates one Hebrew word in decomposed form, with and
 * without an accent mark, and expects equal, non-empty output and a fixed romanized string. The
 * second builds a throwaway projects folder holding a Marble resource and points the global
 * ScrTextCollection at it. It then checks that the manifest entry copies the resource's settings
 * and file size, and that the lemma is found both by its transliteration and by its entry id.
 */
using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Base;
using Paratext.Data;
using Paratext.Marble;
using Paratext.SourceLanguageTools;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class MarbleLexiconTests
	{
		[Test]
		public void EtcbcHebrewLemmaTransliteratesWithoutItsAccents()
		{
			// Both strings are normalized to FormD so that vowel points and the accent are
			// separate combining characters; the two inputs then differ only by the accent mark.
			string plain = "בְּרֵאשִׁית".Normalize(System.Text.NormalizationForm.FormD);
			string accented = "בְּרֵאשִׁ֖ית".Normalize(System.Text.NormalizationForm.FormD);
			Assert.That(modTransliteration.HebrewTrans(accented, true), Is.EqualTo(modTransliteration.HebrewTrans(plain, true)).And.Not.Empty);
			Assert.That(modTransliteration.HebrewTrans(plain, true), Is.EqualTo("bǝrēʾšît"));
		}

		[Test]
		public void InstalledDictionaryGoesIntoTheManifestAndItsLemmaIsFound()
		{
			// A GUID in the folder name gives each run its own folder, and the finally block
			// deletes the whole tree.
			string projects = Path.Combine(Path.GetTempPath(), "mb019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "_Resources", "SDBG");
			Directory.CreateDirectory(folder);
			// These settings mark the folder as a Marble resource with research data; the manifest
			// entry is expected to echo Name, FullName, ResourceVersion and LanguageID.
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>SDBG</Name><FullName>Greek dictionary</FullName>" +
				"<TranslationInfo>MarbleResource::</TranslationInfo><MarbleResearchData>T</MarbleResearchData><LanguageID>grc</LanguageID>" +
				"<ResourceVersion>2.1</ResourceVersion></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "SDBG.xml"), "<Lexicon><Lexicon_Entry Lemma=\"λόγος\"><BaseForms><BaseForm><LEXMeanings><LEXMeaning>" +
				"<LEXReferences><LEXReference>04000100100002</LEXReference></LEXReferences></LEXMeaning></LEXMeanings></BaseForm></BaseForms></Lexicon_Entry></Lexicon>");
			// ScrTextCollection.Implementation is static, so the finally block resets it to null
			// to keep this collection out of later tests.
			ScrTextCollection.Implementation = new ParatextScrTextCollection(null, MarbleDataAccess.Default.GetBible);
			try
			{
				ScrTextCollection.Initialize(projects, false);
				var dictionary = MarbleDataAccess.Default.GetResearchProject("SDBG");
				var manifest = new MarbleManifest();
				manifest.AddResource(dictionary);
				ManifestEntry entry = manifest.ManifestEntries.Single();
				Assert.That(new[] { entry.Name, entry.FullName, entry.Version, entry.LanguageId }, Is.EqualTo(new[] { "SDBG", "Greek dictionary", "2.1", "grc" }));
				// Size must equal the byte length of the lexicon file written above.
				Assert.That(entry.ResearchData && entry.Size == new FileInfo(Path.Combine(folder, "SDBG.xml")).Length, Is.True);
				Assert.That(MarbleDataAccess.Default.FindMatchingEntries(40, "logos", true).Select(e => e.Lemma), Is.EqualTo(new[] { "λόγος" }));
				// The entry id joins the resource name, the lemma and a numeric suffix with
				// colons; the references come back exactly as they were written in the XML.
				Assert.That(MarbleDataAccess.Default.GetEntry("SDBG:λόγος:000000").BaseForms[0].LEXMeanings[0].LEXReferences, Is.EqualTo(new[] { "04000100100002" }));
			}
			finally
			{
				ScrTextCollection.Implementation = null;
				Directory.Delete(projects, true);
			}
		}
	}
}

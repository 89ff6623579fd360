/*
 * Writes a projects folder holding one English project with no book files, so the lemma list can
 * only come from the built-in list for its LanguageID, and checks lookups through the indexer; the
 * folder is removed in finally.
 */
using System;
using System.IO;
using NUnit.Framework;
using Paratext.Data;

namespace Linguistics.Tests
{
	[TestFixture]
	public class LemmaListTests
	{
		[Test]
		public void BuiltInListOfTheProjectLanguageIsLoaded()
		{
			string projectsFolder = Path.Combine(Path.GetTempPath(), "LemmaListTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projectsFolder, "ENG"));
			File.WriteAllText(Path.Combine(projectsFolder, "ENG", "Settings.xml"),
				"<ScriptureText><Name>ENG</Name><Guid>0e0e</Guid><LanguageID>en</LanguageID></ScriptureText>");
			try
			{
				ScrTextCollection.Initialize(projectsFolder, false);
				LemmaList lemmas = LemmaList.LoadLemmaList(ScrTextCollection.Get("ENG"));

				Assert.That(lemmas["went"], Is.EqualTo("go"));
				Assert.That(lemmas["children"], Is.EqualTo("child"));
				// The indexer returns null for a word the list does not hold.
				Assert.That(lemmas["walked"], Is.Null);
			}
			finally
			{
				Directory.Delete(projectsFolder, true);
			}
		}
	}
}

/*
 * Checks that old error-message denial files are migrated into ErrorDenials.xml when a project
 * loads, and how a resource's language id is chosen. Each migration test builds a minimal project
 * in a throwaway folder. It then sets a project collection that runs
 * PTMigration.MigrateProjectIfNeeded and initializes it on that folder. Finally it reads the
 * migrated file back.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NUnit.Framework;
using Paratext.Base;
using Paratext.Data;
using Paratext.Migration;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class MigrationTests
	{
		[Test]
		public void OldMessageDenialsAreMigratedWhenTheProjectLoads()
		{
			// A new folder under the temp path for each test, so runs never share projects; the
			// finally block deletes it whatever the asserts do.
			string projects = Path.Combine(Path.GetTempPath(), "ck019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			try
			{
				File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00ff</Guid></ScriptureText>");
				File.WriteAllText(Path.Combine(folder, "ABC.ssf"), "");
				// Two identical denials and one with an unparsable reference: the asserts below
				// expect exactly one denial to come out.
				File.WriteAllText(Path.Combine(folder, "DenialsABC.xml"), "<ErrorMessageDenialsList><Denials>" +
					"<ErrorMessageDenial><Message>Unexpected book after chapter separator</Message><VerseRef>GEN 1:3</VerseRef><SelectedText>and</SelectedText></ErrorMessageDenial>" +
					"<ErrorMessageDenial><Message>Unexpected book after chapter separator</Message><VerseRef>GEN 1:3</VerseRef><SelectedText>and</SelectedText></ErrorMessageDenial>" +
					"<ErrorMessageDenial><Message>Something else</Message><VerseRef>not a ref</VerseRef></ErrorMessageDenial>" +
					"</Denials></ErrorMessageDenialsList>");

				// The collection's migration callback must be in place before Initialize, since
				// migration happens as the projects folder is read.
				ScrTextCollection.Implementation = new ParatextScrTextCollection(PTMigration.MigrateProjectIfNeeded);
				ScrTextCollection.Initialize(projects, true);

				// The old per-project file is removed once its denials are moved.
				Assert.That(File.Exists(Path.Combine(folder, "DenialsABC.xml")), Is.False);
				var denials = XDocument.Load(Path.Combine(folder, "ErrorDenials.xml")).Root;
				Assert.That(denials.Name.LocalName, Is.EqualTo("Denials"));
				Assert.That(denials.Elements(), Has.Exactly(1).Items);
				var denial = (XElement)denials.FirstNode;
				// The old message text is stored as a key, not as text.
				Assert.That(denial.Attribute("key").Value, Is.EqualTo("Ref_BookAfterChapSepUnexpected"));
				// Reference and selected text joined into one string, so both are checked in a
				// single assert: "GEN 1:3" + "and".
				Assert.That(denial.Attribute("ref").Value + denial.Attribute("text").Value, Is.EqualTo("GEN 1:3and"));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void DenialsOfTheProjectFileAndTheSharedFileAreBothMigrated()
		{
			string projects = Path.Combine(Path.GetTempPath(), "ck019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			try
			{
				File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00ff</Guid></ScriptureText>");
				File.WriteAllText(Path.Combine(folder, "ABC.ssf"), "");
				File.WriteAllText(Path.Combine(folder, "DenialsABC.xml"), "<ErrorMessageDenialsList><Denials>" +
					"<ErrorMessageDenial><Message>Empty verse</Message><VerseRef>GEN 1:3</VerseRef></ErrorMessageDenial>" +
					"</Denials></ErrorMessageDenialsList>");
				// Denials.xml holds a second set of denials next to the project's own
				// DenialsABC.xml.
				File.WriteAllText(Path.Combine(folder, "Denials.xml"), "<ErrorMessageDenialsList><Denials>" +
					"<ErrorMessageDenial><Message>Duplicated verse</Message><VerseRef>GEN 1:4</VerseRef></ErrorMessageDenial>" +
					"</Denials></ErrorMessageDenialsList>");

				ScrTextCollection.Implementation = new ParatextScrTextCollection(PTMigration.MigrateProjectIfNeeded);
				ScrTextCollection.Initialize(projects, true);

				Assert.That(File.Exists(Path.Combine(folder, "Denials.xml")), Is.False);
				var denials = XDocument.Load(Path.Combine(folder, "ErrorDenials.xml")).Root.Elements();
				// The project file's denial comes first, then the one from Denials.xml.
				Assert.That(denials.Select(d => d.Attribute("key").Value + " " + d.Attribute("ref").Value),
					Is.EqualTo(new[] { "CV_VerseEmpty GEN 1:3", "CV_VerseDuplicated GEN 1:4" }));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void ResourceKeepsItsLdmlLanguageWhenTheDblLanguageIsUndetermined()
		{
			// With the DBL id "und" the LDML id is kept; with any other DBL id, as "abc" in the
			// next line, the DBL id is used.
			Assert.That(MigrateLanguage.DetermineBestLangIdToUseForResource("xyz", "und").Id, Is.EqualTo("xyz"));
			Assert.That(MigrateLanguage.DetermineBestLangIdToUseForResource("xyz", "abc").Id, Is.EqualTo("abc"));
		}
	}
}

/*
 * Checks the lexicon chosen when a project names an associated lexical project that does not
 * exist. While the project is set to read from that project, it is reported as required but
 * unavailable, and GetLexicon falls back to the project's own XmlLexicon. Once the setting is
 * ParatextOnly, nothing is reported missing.
 */
using System;
using System.IO;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Linguistics;

namespace ParatextInternalShared.Tests
{
	[TestFixture]
	public class IntegratedLexiconTests
	{
		[Test]
		public void FieldWorksProjectThatCantBeOpened_IsReportedAndTheProjectsOwnLexiconServes()
		{
			string folder = Path.Combine(Path.GetTempPath(), "IntegratedLexicon-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "LEX"));
			File.WriteAllText(Path.Combine(folder, "LEX", "Settings.xml"),
				"<ScriptureText><Name>LEX</Name><Guid>0c1d</Guid><LanguageID>eng</LanguageID><FileNamePostPart>LEX.SFM</FileNamePostPart></ScriptureText>");
			try
			{
				ScrTextCollection.Initialize(folder, false);
				ScrText scrText = ScrTextCollection.Get("LEX");
				// No folder holds a project named "Missing", which is what makes the associated
				// project unavailable.
				scrText.Settings.AssociatedLexicalProject = new AssociatedLexicalProject("FieldWorks", "Missing");
				scrText.Settings.FlexIntegration = FlexIntegrationMode.FlexRead;

				Assert.That(IntegratedLexicalProvider.RequiredFieldWorksProjectNotAvailable(scrText), Is.True);
				// Is.SameAs checks identity: the fallback must be the very instance XmlLexicon.Get
				// returns for this project.
				Assert.That(IntegratedLexicalProvider.GetLexicon(scrText, true), Is.SameAs(XmlLexicon.Get(scrText)));
				scrText.Settings.FlexIntegration = FlexIntegrationMode.ParatextOnly;
				// The unavailability check depends on the integration mode, not only on the
				// missing project.
				Assert.That(IntegratedLexicalProvider.RequiredFieldWorksProjectNotAvailable(scrText), Is.False);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}

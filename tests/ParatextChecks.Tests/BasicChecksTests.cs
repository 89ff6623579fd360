using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetLoc;
using NUnit.Framework;
using Paratext.Checks;
using Paratext.Checks.Checks;
using Paratext.Data;
using SIL.Scripture;

namespace ParatextChecks.Tests
{
	/// <summary>The basic checks run over a small project through RunBasicChecks, as the checks window runs them.</summary>
	[TestFixture]
	public partial class BasicChecksTests
	{
		private const string matthew = "\\id MAT\n\\c 1\n\\s Heading\n\\p\n\\v 1 In the the beginning (was the wOrd.\n" +
			"\\v 3 \\zz strange\\zz* text \u00A7.\n";
		private string projectsFolder;
		private ScrText scrText;

		[SetUp]
		public void CreateProject()
		{
			projectsFolder = Path.Combine(Path.GetTempPath(), "ParatextChecksTests-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projectsFolder, "CHK");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>CHK</Name><Guid>0c0c</Guid>" +
				"<FileNamePostPart>CHK.SFM</FileNamePostPart><punctuationPairs>() []</punctuationPairs>" +
				"<InvalidCharacters>\u00A7</InvalidCharacters></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MATCHK.SFM"), matthew);
			if (Localizer.Default == null)
				Localizer.Default = new ParatextLocalizer(projectsFolder, "en");
			ScrTextCollection.Initialize(projectsFolder, false);
			scrText = ScrTextCollection.Get("CHK");
		}

		[TearDown]
		public void DeleteProject()
		{
			Directory.Delete(projectsFolder, true);
		}

		/// <summary>The results of a check, as "reference message" (setup notices left out)</summary>
		private List<string> Run(ScriptureCheckBase check)
		{
			return RunBasicChecks.Run(new List<ScriptureCheckBase> { check }, scrText, new BookSet(40), false)
				.Where(item => item.ValidVerseRef).Select(item => item.ToString()).ToList();
		}

		[Test]
		public void ChapterVerseCheckReportsAMissingVerse()
		{
			Assert.That(Run(new ChapterVerseCheck()), Is.EqualTo(new[] { "MAT 1:1 #Verse missing: 1:2", "MAT 1:3 #Verses missing: 1:4 - 28:20" }));
		}

		[Test]
		public void InventoryChecksReportWhatTheInventoryDoesNotAllow()
		{
			Assert.That(Run(new MarkerCheck()), Is.EqualTo(new[] { "MAT 1:3 Invalid marker: ||\\zz||" }));
			Assert.That(Run(new RepeatedWordsCheck()), Is.EqualTo(new[] { "MAT 1:1 Repeated word: ||the||" }));
			Assert.That(Run(new MixedCapitalizationCheck()), Is.EqualTo(new[] { "MAT 1:1 Mixed capitalization: ||wOrd||" }));
		}

		[Test]
		public void MatchedPairsCheckReportsAnUnclosedPair()
		{
			Assert.That(Run(new MatchedPairsCheck()), Has.One.StartsWith("MAT 1:1").And.Contain("("));
		}
	}
}

/*
 * Tests for the cross-reference, number and USX schema checks, run over a throwaway project called
 * REF in a new temporary folder. REF's BookNames file gives Mark the abbreviation "Mk" and the
 * name "Mark", which the references in the test text use. Run writes the verses into Matthew and
 * runs one check through RunBasicChecks, keeping only the messages tied to a verse. Two tests call
 * CrossReferenceScanner directly, and the last one converts USFM to USX and validates it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Checks;
using Paratext.Checks.Archiving;
using Paratext.Checks.Checks;
using Paratext.Checks.References;
using Paratext.Data;
using SIL.Scripture;

namespace ParatextChecks.Tests
{
	/// <summary>The reference, number and USX schema checks run over a small project through RunBasicChecks.</summary>
	[TestFixture]
	public class ReferenceChecksTests
	{
		private string projectsFolder;
		private ScrText scrText;

		[SetUp]
		public void CreateProject()
		{
			projectsFolder = Path.Combine(Path.GetTempPath(), "ReferenceChecksTests-" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projectsFolder, "REF"));
			File.WriteAllText(Path.Combine(projectsFolder, "REF", "Settings.xml"), "<ScriptureText><Name>REF</Name><Guid>0d0d</Guid>" +
				"<FileNamePostPart>REF.SFM</FileNamePostPart><ReferenceSettingsHaveBeenReviewed>T</ReferenceSettingsHaveBeenReviewed></ScriptureText>");
			// Without these book names, references such as "Mk 1:2" or "(Mark 1:2)" in the test
			// text would not be recognized as Mark.
			File.WriteAllText(Path.Combine(projectsFolder, "REF", "BookNames.xml"),
				"<BookNames><book code=\"MAT\" abbr=\"Mt\" short=\"Matthew\" long=\"Matthew\" /><book code=\"MRK\" abbr=\"Mk\" short=\"Mark\" long=\"Mark\" /></BookNames>");
			if (NetLoc.Localizer.Default == null)
				NetLoc.Localizer.Default = new NetLoc.ParatextLocalizer(projectsFolder, "en");
			ScrTextCollection.Initialize(projectsFolder, false);
			scrText = ScrTextCollection.Get("REF");
		}

		[TearDown]
		public void DeleteProject()
		{
			Directory.Delete(projectsFolder, true);
		}

		private List<string> Run(ScriptureCheckBase check, string verses)
		{
			// Each call rewrites Matthew completely, so a test's verses never mix with another
			// test's.
			File.WriteAllText(Path.Combine(scrText.Directory, "41MATREF.SFM"), "\\id MAT\n\\c 1\n\\p\n" + verses);
			return RunBasicChecks.Run(new List<ScriptureCheckBase> { check }, scrText, new BookSet(40), false)
				.Where(item => item.ValidVerseRef).Select(item => item.ToString()).ToList();
		}

		[Test]
		public void CrossReferencesCheckReportsABadTarget()
		{
			// (a parallel passage reference and a footnote origin that are right give no message)
			List<string> results = Run(new CrossReferencesCheck(), "\\v 1 Text\\x - \\xo 1:1 \\xt Mk 1:2; Mk 1:4.\\x*\\f + \\fr 1:1 \\ft Note.\\f*\n" +
				"\\v 2 Text\\x - \\xo 1:2 \\xt Mk 99:2.\\x*\n\\v 3 See \\xt Mk 99:1; Mk 98:1\\xt*.\n\\s Heading\n\\r (Mark 1:2)\n\\p\n\\v 4 Text.\n");
			Assert.That(results, Has.Count.EqualTo(2));
			Assert.That(results[0], Does.StartWith("MAT 1:2 ").And.Contain("99"));
			// (a stand-alone \xt reports its first bad reference)
			Assert.That(results[1], Does.StartWith("MAT 1:3 ").And.Contain("||Mk 99:1||"));
		}

		[Test]
		public void CrossReferenceInASectionHeadingExpectsTheVerseAfterTheHeading()
		{
			// The \xo 1:3 in the heading matches verse 3, the verse that follows the heading, so
			// nothing is reported.
			List<string> results = Run(new CrossReferencesCheck(), "\\v 1 Text.\n\\v 2 Text.\n\\s Heading\\x - \\xo 1:3 \\xt Mk 1:2.\\x*\n\\p\n\\v 3 Text.\n");
			Assert.That(results, Is.Empty);
		}

		[Test]
		public void CrossReferenceChecklistReadsTheTargetsOfAReferenceWithoutFinalPunctuation()
		{
			var scanner = new CrossReferenceScanner(scrText) { CurrentRef = new VerseRef("MAT 1:1") };
			// The reference has no closing full stop after "Mk 1:2", and it still yields MRK 1:2
			// with no error.
			Assert.That(scanner.GetScrRefListFromRef("- \\xo 1:1 \\xt Mk 1:2", out ReferenceError error), Is.EqualTo(new[] { new VerseRef("MRK 1:2") }));
			Assert.That(error, Is.Null);
		}

		[Test]
		public void CrossReferenceWithTwoOriginsGroupsEachTargetUnderItsOwnOrigin()
		{
			// With this origin option, the origin "1:1-2" is accepted at current reference 1:2.
			// Its target stays grouped under it, separate from the second \xo's target.
			scrText.Settings.OriginRangeSetting = Paratext.Data.ProjectSettingsAccess.OriginRangeOption.SpecifiedVerseInCallerRange;
			var scanner = new CrossReferenceScanner(scrText) { CurrentRef = new VerseRef("MAT 1:2") };
			CrossReference xref = scanner.GetXrefFromUsfm("- \\xo 1:1-2 \\xt Mk 1:2; \\xo 1:2 \\xt Mk 1:4.", scanner.CurrentRef, out ReferenceError error);
			Assert.That(error, Is.Null);
			Assert.That(xref.Parts.Select(p => p.Origin.ChapterNum + ":" + p.Origin.Verse + " " + p.Targets[0].Start), Is.EqualTo(new[] { "1:1-2 MRK 1:2", "1:2 MRK 1:4" }));
		}

		[Test]
		public void NumberCheckReportsABadNumber()
		{
			// "1,000" is a correct three-digit group. "10,00" has only two digits after the
			// separator and is the one reported.
			List<string> results = Run(new NumberCheck(), "\\v 1 They were 1,000 men.\n\\v 2 They were 10,00 men.\n");
			Assert.That(results, Is.EqualTo(new[] { "MAT 1:2 Invalid use of thousands separator: ||10,00||" }));
		}

		[Test]
		public void NumberCheckReportsAnOverlongGroupAfterAThousandsSeparator()
		{
			// (a text direction mark that may end a word in a character style is no digit)
			List<string> results = Run(new NumberCheck(), "\\v 1 They were 10,0000 men.\n\\v 2 They were \\w 1,000\u200F\\w* men.\n");
			Assert.That(results, Is.EqualTo(new[] { "MAT 1:1 Missing thousands separator: ||10,0000||" }));
		}

		[Test]
		public void UsxSchemaCheckReportsAnUnknownStyle()
		{
			// \zz has no style in the stylesheet, so the generated USX carries style 'zz', which
			// the schema rejects as an attribute value.
			List<string> results = Run(new UsxSchemaCheck(), "\\v 1 Text.\n\\v 2 Text \\zz odd\\zz*.\n");
			Assert.That(results, Is.EqualTo(new[] { "MAT 1:2 #Invalid attribute value is found. Value = 'zz'" }));
		}

		[Test]
		public void UploadUsxValidatorUsesTheShippedDblSchema()
		{
			// The book's stylesheet is used to convert both USFM samples to USX for the validator.
			ScrStylesheet ss = scrText.ScrStylesheet(40);
			var validator = new UsxValidator();
			Assert.That(validator.Validate(UsfmToUsx.ConvertToXmlString(scrText, ss, "\\id MAT\n\\c 1\n\\p\n\\v 1 Text.\n", true)), Is.True);
			// The text with \zz fails validation, and the validator keeps the reasons in Errors.
			Assert.That(validator.Validate(UsfmToUsx.ConvertToXmlString(scrText, ss, "\\id MAT\n\\c 1\n\\p\n\\v 1 Text \\zz odd\\zz*.\n", true)), Is.False);
			Assert.That(validator.Errors, Is.Not.Empty);
		}
	}
}

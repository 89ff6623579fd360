/*
 * Tests that run single scripture checks over a throwaway project called CHK, built in a new
 * temporary folder for each test. The project's settings make () and [] punctuation pairs and mark
 * § as an invalid character. Each test runs one check through Run, the same RunBasicChecks path
 * the checks window uses, and compares the "reference message" strings. Tests that need other text
 * first overwrite the Matthew file with WriteMatthew, and the check reads it from disk when it
 * runs. TearDown deletes the whole folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetLoc;
using NUnit.Framework;
using Paratext.Checks;
using Paratext.Checks.Checks;
using Paratext.Data;
using Paratext.Data.Filters;
using SIL.Scripture;

namespace ParatextChecks.Tests
{
	/// <summary>The basic checks run over a small project through RunBasicChecks, as the checks window runs them.</summary>
	[TestFixture]
	public class BasicChecksTests
	{
		/// <summary>
		/// The default Matthew text carries one fault for each of several checks: "the the", an
		/// unclosed "(", "wOrd", the unknown \zz marker and § in verse 3. Verse 2 is also missing.
		/// </summary>
		private const string matthew = "\\id MAT\n\\c 1\n\\s Heading\n\\p\n\\v 1 In the the beginning (was the wOrd.\n" +
			"\\v 3 \\zz strange\\zz* text \u00A7.\n";
		private string projectsFolder;
		private ScrText scrText;

		[SetUp]
		public void CreateProject()
		{
			// The GUID suffix gives each test its own folder, so a leftover project from an
			// earlier run cannot be picked up.
			projectsFolder = Path.Combine(Path.GetTempPath(), "ParatextChecksTests-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projectsFolder, "CHK");
			Directory.CreateDirectory(folder);
			// The punctuationPairs and InvalidCharacters settings are what MatchedPairsCheck and
			// CharactersCheck report against in the tests below.
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>CHK</Name><Guid>0c0c</Guid>" +
				"<FileNamePostPart>CHK.SFM</FileNamePostPart><punctuationPairs>() []</punctuationPairs>" +
				"<InvalidCharacters>\u00A7</InvalidCharacters></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MATCHK.SFM"), matthew);
			// The localizer is created only when none is set yet, and it then stays in place for
			// later tests.
			if (Localizer.Default == null)
				Localizer.Default = new ParatextLocalizer(projectsFolder, "en");
			// The collection is initialized from the new folder, where CHK is the only project,
			// and CHK is then fetched by its name.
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
			// BookSet(40) limits the run to Matthew. Items without a valid verse reference are the
			// setup notices, and the filter drops them; the capitalization notice test keeps only
			// those instead.
			return RunBasicChecks.Run(new List<ScriptureCheckBase> { check }, scrText, new BookSet(40), false)
				.Where(item => item.ValidVerseRef).Select(item => item.ToString()).ToList();
		}

		[Test]
		public void ChapterVerseCheckReportsAMissingVerse()
		{
			// Verse 2 is reported at 1:1, the verse before the gap. Everything from 1:4 to the end
			// of the book is reported at 1:3, because the file ends there.
			Assert.That(Run(new ChapterVerseCheck()), Is.EqualTo(new[] { "MAT 1:1 #Verse missing: 1:2", "MAT 1:3 #Verses missing: 1:4 - 28:20" }));
		}

		[Test]
		public void ChapterVerseCheckReportsVerseSegmentsOutOfOrder()
		{
			// The custom versification line gives 1:1 the segments a and b. Writing 1b before 1a
			// is then reported at 1:1a as out of order.
			File.WriteAllText(Path.Combine(scrText.Directory, "custom.vrs"), "*MAT 1:1,a,b\n");
			WriteMatthew("\\v 1b One\n\\v 1a Two\n\\v 2 Three\n");
			Assert.That(Run(new ChapterVerseCheck()), Is.EqualTo(new[] { "MAT 1:1a #Verse segment out of order: a", "MAT 1:2 #Verses missing: 1:3 - 28:20" }));
		}

		[Test]
		public void MarkerCheckOfTextBundlesReportsOnlyAMajorTitleInsideAChapter()
		{
			// BookFilePath(40) is the same Matthew file. \mt1 before the first chapter is
			// accepted, but \mt2 after verse 1 is reported once Forbidden is set.
			File.WriteAllText(scrText.BookFilePath(40), "\\id MAT\n\\mt1 Matthew\n\\c 1\n\\p\n\\v 1 One\n\\mt2 Late\n");
			var check = new MarkerCheck { MajorTitleLevel = MarkerCheck.MajorTitleCheckingLevel.Forbidden };
			Assert.That(Run(check), Is.EqualTo(new[] { "MAT 1:1 Marker cannot occur here: ||\\mt2||" }));
		}

		[Test]
		public void InventoryChecksReportWhatTheInventoryDoesNotAllow()
		{
			// Each check reports only its own fault in the default text: \zz at 1:3, "the" at 1:1
			// and "wOrd" at 1:1.
			Assert.That(Run(new MarkerCheck()), Is.EqualTo(new[] { "MAT 1:3 Unknown marker: ||\\zz||" }));
			Assert.That(Run(new RepeatedWordsCheck()), Is.EqualTo(new[] { "MAT 1:1 Repeated word: ||the||" }));
			Assert.That(Run(new MixedCapitalizationCheck()), Is.EqualTo(new[] { "MAT 1:1 Word has mixed capitalization: ||wOrd||" }));
		}

		[Test]
		public void MarkerInventoryWithCombinationsFindsAParagraphMarkerAfterTheOneBefore()
		{
			WriteMatthew("\\v 1 One\n\\q Two\n");
			// With combinations shown, an inventory entry names a marker together with the marker
			// before it. Here "\q \p" is \q following \p, which matches the text written above.
			var source = new ChecksDataSource(scrText) { MarkerShowCombinations = true };
			var check = new MarkerCheck();
			check.Initialize(source);
			var item = new TextInventoryItem { Text = "\\q \\p" };
			item.AddReference(new VerseRef("MAT 1:1"));
			var finder = new TextInventoryItemInstanceFinder(scrText, source, check, InventoryTextType.AllText,
				new AllBooksFilter<TextInventoryItem>(new FactoryLocationFilter(), i => null, ""));
			// Exactly one occurrence is expected, the \q at MAT 1:1.
			Assert.That(finder.Find(item, 0, out _, () => false, found => { }), Has.Count.EqualTo(1));
		}

		[Test]
		public void MatchedPairsCheckReportsAnUnclosedPair()
		{
			// Only the "(" opened in 1:1 and never closed is reported.
			Assert.That(Run(new MatchedPairsCheck()), Has.One.StartsWith("MAT 1:1").And.Contain("("));
		}

		[Test]
		public void CharactersCheckReportsAnInvalidCharacter()
		{
			Assert.That(Run(new CharactersCheck()), Has.One.StartsWith("MAT 1:3").And.Contain("\u00A7"));
		}

		[Test]
		public void QuotationCheckReportsUnclosedAndUnopenedQuotes()
		{
			// Verse 1 opens ‘ inside “ and never closes it. Verse 3 ends with a ” that has nothing
			// to close. These are the two results expected below.
			WriteMatthew("\\v 1 He said, \u201CGo \u2018now.\u201D\n\\v 2 She said \u201Cyes.\n\\p\n\\v 3 Done.\u201D \u201D\n");
			List<string> results = Run(new QuotationCheck());
			Assert.That(results, Has.Count.EqualTo(2));
			Assert.That(results[0], Does.StartWith("MAT 1:1").And.Contain("||\u2018||"));
			Assert.That(results[1], Does.StartWith("MAT 1:3").And.Contain("||\u201D||"));
		}

		[Test]
		public void TextChecksReportQuotesCapitalsAndPunctuation()
		{
			// The note's \fq "zebra" appears in none of the verses its \fr names, so it is
			// reported. "the end." gives a small letter after a full stop, and the \fq text itself
			// starts small. ", ," and the missing full stop before \p are punctuation faults in
			// 1:2.
			WriteMatthew("\\v 1 In the beginning\\f + \\fr 1:2-3 \\fq zebra\\f* was the word. the end.\n" +
				"\\v 2 He came, ,to them\n\\p\n\\v 3 Done.\n");
			Assert.That(Run(new QuotedTextCheck()), Is.EqualTo(new[] { "MAT 1:1 Quoted text not found in verse: ||zebra||" }));
			List<string> capitals = Run(new CapitalizationCheck());
			Assert.That(capitals, Does.Contain("MAT 1:1 Missing capital after sentence final punctuation: ||.||"));
			Assert.That(capitals, Does.Contain("MAT 1:1 Text of marker/style does not begin with a capital: ||fq||"));
			Assert.That(Run(new PunctuationCheck()), Is.EqualTo(new[] { "MAT 1:2 Invalid or unknown punctuation: ||,_||",
				"MAT 1:2 Invalid or unknown punctuation: ||_,||", "MAT 1:2 #Punctuation missing at end of paragraph" }));
		}

		[Test]
		public void ParagraphBeforeASectionHeadingIsCheckedForFinalPunctuation()
		{
			// The paragraph ends at the \s heading without final punctuation, so it is reported at
			// 1:1. The \q1 paragraph ends with a full stop and adds nothing.
			WriteMatthew("\\v 1 He came\n\\s Heading\n\\q1\n\\v 2 Done.\n");
			Assert.That(Run(new PunctuationCheck()), Has.One.EqualTo("MAT 1:1 #Punctuation missing at end of paragraph"));
		}

		[Test]
		public void QuotedTextCheckSeeksTheQuoteInTheChapterTheNoteNames()
		{
			// \fr 2:1-2 points into chapter 2, where the bridged verse contains "zebra", so no
			// message is expected.
			WriteMatthew("\\v 1 In the beginning\\f + \\fr 2:1-2 \\fq zebra\\f* was the word.\n\\c 2\n\\p\n\\v 1-2 The zebra came.\n");
			Assert.That(Run(new QuotedTextCheck()), Is.Empty);
		}

		[Test]
		public void CapitalizationCheckSetupNoticeNamesOnlyTheInventoriesNotSetUp()
		{
			WriteMatthew("\\v 1 The wOrd came.\n");
			// The filter is the opposite of Run's: it keeps only the items without a verse
			// reference, the setup notices.
			var notices = RunBasicChecks.Run(new List<ScriptureCheckBase> { new CapitalizationCheck() }, scrText, new BookSet(40), false)
				.Where(item => !item.ValidVerseRef).Select(item => item.ToString()).ToList();
			// Exactly one notice names the mixed capitalization inventory, and none names the
			// "followed by lowercase" one.
			Assert.That(notices, Has.One.Contain("Mixed capitalization'"));
			Assert.That(notices, Has.None.Contain("followed by lowercase"));
		}

		[Test]
		public void QuotationTypesCheckReportsUnexpectedAndMissingQuotes()
		{
			// The character data has a speaker in MAT 1:20-21 only
			scrText.Settings.ExpectedQuoteTypes = "Normal";
			// The quote in 1:1 is unexpected there. 1:20 is reported as lacking a [Normal] quote.
			// 1:21 has its quote and gives no message.
			WriteMatthew("\\v 1 He said, \u201CGo now.\u201D\n\\v 20 An angel came.\n\\v 21 \u201CYou will call him Jesus.\u201D\n");
			List<string> results = Run(new QuotationTypesCheck());
			Assert.That(results, Has.Count.EqualTo(2));
			Assert.That(results[0], Does.StartWith("MAT 1:1 ").And.Contain("||\u201C||"));
			Assert.That(results[1], Does.StartWith("MAT 1:20 ").And.Contain("[Normal]"));
		}

		/// <summary>Replaces Matthew chapter 1's paragraph and verses</summary>
		private void WriteMatthew(string verses)
		{
			// This overwrites the file SetUp wrote, so the new text always starts with chapter 1
			// and a \p paragraph.
			File.WriteAllText(Path.Combine(scrText.Directory, "41MATCHK.SFM"), "\\id MAT\n\\c 1\n\\p\n" + verses);
		}
	}
}

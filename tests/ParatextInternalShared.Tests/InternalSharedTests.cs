/*
 * Holds independent tests of shared editor and terms helpers. They cover the paragraph validator's
 * stack of open tags and USFM carried inside an HTML comment. They also cover post-processing of
 * edited USFM (normalization and a trailing zero-width no-break space), stem matching with a
 * wildcard, and analysis of text with a medial apostrophe. The rest cover scripture-reference
 * filters on terms across versifications and book portions, and the style sheet of the terms
 * window's renderings pane. Tests that need a project on disk create one in a temporary folder and
 * delete it in finally; the others build a ScrText in memory.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Linguistics;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using Paratext.Data.Users;
using Paratext.InternalShared;
using Paratext.InternalShared.ScriptureEditor;
using Paratext.InternalShared.Terms;
using SIL.Scripture;

namespace ParatextInternalShared.Tests
{
	[TestFixture]
	public class InternalSharedTests
	{
		[Test]
		public void TagValidator_RejectsIntroductionParagraphAfterChapter()
		{
			// usfm.sty is read from the test output folder, so it must be copied there along with
			// the test assembly.
			var stylesheet = new ScrStylesheet(Path.Combine(TestContext.CurrentContext.TestDirectory, "usfm.sty"));
			// The validator keeps the open paragraph tags in this list and changes it on each
			// accepted call, so the asserts depend on the order of the calls.
			var stack = new List<ScrTag>();
			Assert.That(TagValidator.IsParagraphTagValid(stack, stylesheet.GetTag("id"), true), Is.True);
			Assert.That(TagValidator.IsParagraphTagValid(stack, stylesheet.GetTag("c"), true), Is.True);
			Assert.That(TagValidator.IsParagraphTagValid(stack, stylesheet.GetTag("s1"), true), Is.True);

			// \ip belongs to the book introduction: once a chapter has begun it may no longer come
			Assert.That(TagValidator.IsParagraphTagValid(stack, stylesheet.GetTag("ip"), false), Is.False);
			// \p closes the section heading and goes under the chapter
			Assert.That(TagValidator.IsParagraphTagValid(stack, stylesheet.GetTag("p"), true), Is.True);
			// The stack ends as id, c, p: the p replaced s1, and the rejected ip left nothing
			// behind.
			Assert.That(stack.ConvertAll(t => t.Marker), Is.EqualTo(new[] { "id", "c", "p" }));
		}

		[Test]
		public void UsfmKeptInHtmlComment_ReadBackByEditor()
		{
			// EscapeComment removes every backslash so the USFM can sit inside an HTML comment;
			// the "usfm:" prefix marks the comment as carrying USFM.
			string comment = "usfm:" + "\n\\v 12 ".EscapeComment();
			Assert.That(comment, Does.Not.Contain("\\"));

			// Reading it back restores the backslash; with the legacy post-processor the leading
			// newline comes out as a space, giving " \v 12 ".
			string usfm = UsfmHtmlUtilities.ExtractEncodedUsfmComment(comment, true, UsfmHtmlUtilities.LegacyPostprocessUsfm);

			Assert.That(usfm, Is.EqualTo(" \\v 12 "));
			// A comment without the "usfm:" prefix yields an empty string rather than null.
			Assert.That(UsfmHtmlUtilities.ExtractEncodedUsfmComment("note", true, s => s), Is.Empty);
		}

		[Test]
		public void EditedUsfm_IsInTheProjectsNormalizationForm()
		{
			var scrText = new ScrText(new ParatextUser("Ann"));
			scrText.Settings.AllowInvisibleChars = true;
			scrText.Settings.NormalizationForm = ProjectNormalization.NFD;
			var stylesheet = new ScrStylesheet(Path.Combine(TestContext.CurrentContext.TestDirectory, "usfm.sty"));

			// With NFD, the precomposed é (U+00E9) is split into e followed by the combining acute
			// U+0301.
			Assert.That(UsfmHtmlUtilities.PostprocessUsfm("\\v 1 caf\u00e9", scrText, stylesheet, true), Is.EqualTo("\\v 1 cafe\u0301"));
		}

		[Test]
		public void EditedUsfm_WithOnlyAZeroWidthNoBreakSpaceAfterAMarker_IsReadBack()
		{
			var scrText = new ScrText(new ParatextUser("Ann"));
			scrText.Settings.AllowInvisibleChars = true;
			var stylesheet = new ScrStylesheet(Path.Combine(TestContext.CurrentContext.TestDirectory, "usfm.sty"));

			// The U+FEFF after the closing \nd* is dropped, and the rest of the text comes back
			// unchanged.
			Assert.That(UsfmHtmlUtilities.PostprocessUsfm("\\v 1 a \\nd b\\nd*\ufeff", scrText, stylesheet, true), Is.EqualTo("\\v 1 a \\nd b\\nd*"));
		}

		[Test]
		public void StemSearchEndingInAWildcard_TakesTheLastWordAfterTheRoot()
		{
			string projectsFolder = Path.Combine(Path.GetTempPath(), "InternalSharedTests-" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projectsFolder, "MOR"));
			File.WriteAllText(Path.Combine(projectsFolder, "MOR", "Settings.xml"), "<ScriptureText><Name>MOR</Name><Guid>00d1</Guid><LanguageID>en</LanguageID></ScriptureText>");
			try
			{
				ScrTextCollection.Initialize(projectsFolder, false);
				ScrText scrText = ScrTextCollection.Get("MOR");
				ParatextLexicalAnalyser analyser = ParatextLexicalAnalyser.Get(scrText);

				// The pattern "love *" asks for "love" followed by one more word.
				var matches = new MorphologicalMatcher("love *", scrText, analyser, true).GetMatches(new MorphologicalMatcher.Phrase("we love them", analyser));

				// The only match is at Index 3 with Length 9 in "we love them": "we " takes three
				// characters and "love them" nine.
				Assert.That(matches.Select(m => "we love them".Substring(m.Index, m.Length)), Is.EqualTo(new[] { "love them" }));
			}
			finally
			{
				Directory.Delete(projectsFolder, true);
			}
		}

		[Test]
		public void InterlinearAnalysis_OfAVerseWithAnApostropheWord_IsSkippedNotCrashed()
		{
			string projectsFolder = Path.Combine(Path.GetTempPath(), "InternalSharedTests-" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projectsFolder, "APO"));
			File.WriteAllText(Path.Combine(projectsFolder, "APO", "Settings.xml"),
				"<ScriptureText><Name>APO</Name><Guid>00d2</Guid><LanguageID>en</LanguageID><MedialPunctuation>'</MedialPunctuation></ScriptureText>");
			try
			{
				ScrTextCollection.Initialize(projectsFolder, false);
				ScrText scrText = ScrTextCollection.Get("APO");
				// a phrase of more than three words in the project's lexicon
				LexiconManager.GetInternal(scrText).FindOrCreateLexeme(Paratext.LexicalContracts.LexemeType.PhraseGroup, "in the name of");
				ParatextLexicalAnalyser analyser = ParatextLexicalAnalyser.Get(scrText);

				// "don't" is one word of the text, but two once its apostrophe is taken as a gap
				Assert.That(analyser.AnalyseText("don't come in the name of God", true), Is.Empty);
			}
			finally
			{
				Directory.Delete(projectsFolder, true);
			}
		}

		[Test]
		public void TermsReferenceSearch_TakesTheTypedVerseInTheProjectsVersification()
		{
			// the terms list gives GEN 32:1 in the original numbering: GEN 31:55 in the project's English numbering
			var kiss = new Term { References = { new Verse(new VerseRef(1032001, ScrVers.Original)) } };
			var scrText = new ScrText(new ParatextUser("Ann"));

			// The typed reference is read in the project's versification, so GEN 31:55 meets the
			// term's GEN 32:1, while chapter 32 of the project does not.
			Assert.That(new FindTextFilter("GEN 31:55", TextFilterType.ScriptureReference, scrText).Accept(kiss), Is.True);
			Assert.That(new FindTextFilter("GEN 32", TextFilterType.ScriptureReference, scrText).Accept(kiss), Is.False);
		}

		[Test]
		public void TermsOfABookPortion_AreThoseOfItsChaptersAlone()
		{
			var scrText = new ScrText(new ParatextUser("Ann"));
			using (var adapter = new TermFilterSelectionAdapter(scrText, null))
			{
				// Book 40 with chapters "1-3,7" covers chapters 1, 2, 3 and 7 only.
				adapter.UpdateBookPortionFilter(new Paratext.Data.ProjectProgress.BookPriority(40, "1-3,7"), scrText.Settings.Versification);

				// MAT 7:1 lies in chapter 7 and passes; MAT 5:1 lies outside the portion and is
				// rejected.
				Assert.That(adapter.CurrentLocationFilter.Accept(new Term { References = { new Verse(new VerseRef(40007001, ScrVers.Original)) } }), Is.True);
				Assert.That(adapter.CurrentLocationFilter.Accept(new Term { References = { new Verse(new VerseRef(40005001, ScrVers.Original)) } }), Is.False);
			}
		}

		[Test]
		public void TermsWindowRenderingsPane_IsStyledByItsStyleSheet()
		{
			string projectsFolder = Path.Combine(Path.GetTempPath(), "InternalSharedTests-" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projectsFolder, "ABC"));
			File.WriteAllText(Path.Combine(projectsFolder, "ABC", "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00cf</Guid><LanguageID>es</LanguageID></ScriptureText>");
			try
			{
				ScrTextCollection.Initialize(projectsFolder, false);
				var builder = new BiblicalTermsHTMLBuilder(new[] { ScrTextCollection.Get("ABC") }, new[] { "Arial" });

				// The pane's HTML must include the span.found rule even though this project has no
				// renderings entered.
				Assert.That(builder.BuildRenderingsPane("βασιλεύς", false), Does.Contain("span.found {"));
			}
			finally
			{
				Directory.Delete(projectsFolder, true);
			}
		}
	}
}

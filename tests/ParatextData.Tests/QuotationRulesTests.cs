/*
 * Checks how a project's quotation mark settings become a QuotationMarkInfo. The test writes a
 * project whose settings give level 1 two opening marks, and gives levels 2 and 3 one pair each.
 * It then checks mark levels, alternates, the match pattern and continuer rules. Last, it clears
 * the outer marks and checks that both ways of building the info throw.
 */
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.ProjectSettingsAccess;

namespace ParatextData.Tests
{
	[TestFixture]
	public class QuotationRulesTests : ProjectFolderTestBase
	{
		[Test]
		public void QuotationRulesAreReadFromTheSettings()
		{
			WriteProject("ABC", "<ScriptureText><Name>ABC</Name><Guid>00ff</Guid>" +
				"<Quotes>\u00AB \u2014\t\u00BB</Quotes><InnerQuotes>\u2039\t\u203A</InnerQuotes><InnerInnerQuotes>\u00AB\t\u00BB</InnerInnerQuotes>" +
				"<Continuer>\u00BB</Continuer><ContinueAt>p b/q1</ContinueAt></ScriptureText>");
			ScrTextCollection.Initialize(projectsFolder, false);
			ScrText scrText = ScrTextCollection.Get("ABC");

			QuotationMarkInfo info = scrText.QuotationMarkInfo;
			Assert.That(info.Level("\u00AB"), Is.EqualTo(new[] { 1, 3 }));
			// A closing mark is reported as a negative level, so the level-2 closer gives -2.
			Assert.That(info.Level("\u203A"), Is.EqualTo(new[] { -2 }));
			Assert.That(info.IsBeginQuote("\u2014") && !info.IsEndQuote("\u2014"), Is.True);
			Assert.That(info.AltCanBeClosedByParagraph && info.LevelHasAlternate(1) && !info.LevelHasAlternate(2), Is.True);
			// The pattern finds all four marks in the sample: the outer opener, the inner pair and
			// the outer closer.
			Assert.That(System.Text.RegularExpressions.Regex.Matches("\u00AB a \u2039 b \u203A\u00BB", info.Pattern).Count, Is.EqualTo(4));
			Assert.That(info.IsContinuerRequired("p", "q1"), Is.True);
			Assert.That(info.IsContinuerRequired("q1", "b"), Is.True);
			Assert.That(info.IsContinuerRequired("q1", "p"), Is.False);

			// Inner marks without outer ones, and no marks at all
			scrText.Settings.Quotes = new QuoteMarks("", "");
			// Called with these flags, the constructor reports inner marks without outer ones, so
			// QuotesNotInUse is false; the property on the same settings reports it true.
			var e = Assert.Throws<InvalidQuoteSettingsException>(() => new QuotationMarkInfo(scrText.Settings, true, false));
			Assert.That(e.QuotesNotInUse, Is.False);
			e = Assert.Throws<InvalidQuoteSettingsException>(() => { var unused = scrText.QuotationMarkInfo; });
			Assert.That(e.QuotesNotInUse, Is.True);
		}
	}
}

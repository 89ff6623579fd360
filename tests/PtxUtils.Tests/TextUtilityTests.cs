/*
 * Tests for a rule engine that learns character changes from word pairs, a collator that orders
 * strings by weights it is given and a searcher built on it, a search in a StringBuilder that
 * skips direction marks and halts at stop characters, link parsing, and localizing text written as
 * key and English. Each test builds its own objects, except the last, which sets a shared static
 * default.
 */
using System.Linq;
using System.Text;
using NUnit.Framework;

namespace PtxUtils.Tests
{
	[TestFixture]
	public class TextUtilityTests
	{
		[Test]
		public void RuleEngineLearnsAChangeFromExamplesAndAppliesItToNewText()
		{
			var engine = new StringChangeRuleEngine();
			foreach (var word in new[] { "kaba", "tako", "paka", "kilo", "sika", "koro", "akan", "nuka" })
				engine.Train(word, word.Replace('k', 'g'));
			engine.FinishTraining();
			Assert.That(engine.ApplyRules("kaba"), Is.EqualTo("gaba"));     // a trained case
			// "loka" was never trained, so the k to g change must come from a learned rule rather
			// than a stored pair.
			Assert.That(engine.ApplyRules("loka"), Is.EqualTo("loga"));     // a new word
		}

		[Test]
		public void RuleEngineAppliesAChangeLearnedFromOneExample()
		{
			var engine = new StringChangeRuleEngine();
			engine.Train("kaba", "gaba");
			engine.FinishTraining();
			Assert.That(engine.ApplyRules("loka"), Is.EqualTo("loga"));
			Assert.That(engine.EstimateSuccessRate(), Is.EqualTo(1.0));
			// without its rules the engine gets no case right
			engine.FilterRules(rule => false);
			// Filtering with a predicate that is always false drops every rule.
			Assert.That(engine.EstimateSuccessRate(), Is.EqualTo(0.0));
		}

		[Test]
		public void CollatorOrdersByItsWeightsAndSearcherFindsByPrefix()
		{
			var collator = new StringCollator(1);
			// A custom order where 'c' sorts before 'b'.
			collator.AddEntry("a", 10);
			collator.AddEntry("c", 20);
			collator.AddEntry("b", 30);
			// By the weights a=10, c=20, b=30, "ab" sorts first, then "ca", then "ba".
			Assert.That(new[] { "ba", "ab", "ca" }.OrderBy(s => s, collator), Is.EqualTo(new[] { "ab", "ca", "ba" }));

			var searcher = new StringSearcher<int>(SearchType.AnyPart, collator);
			searcher.Add(1, "cab");
			searcher.Add(2, "cabba");
			searcher.Add(3, "bac");
			// "bac" holds no "cab" in any part, so only 1 and 2 match.
			Assert.That(searcher.Search("cab"), Is.EquivalentTo(new[] { 1, 2 }));
		}

		[Test]
		public void SearchIgnoresDirectionMarksAndStopsAtStopCharacters()
		{
			var text = new StringBuilder("\\v 1 Gen\u200F 1:2 \\ref x|y\\ref* Gen 3:4");
			int index = text.IndexOfIgnoringDirectionMarks("Gen 1:2", 0, new[] { '|', '\\' }, out int length);
			Assert.That(index, Is.EqualTo(-1), "the marker at the start stops the search");
			index = text.IndexOfIgnoringDirectionMarks("Gen 1:2", 4, new[] { '|', '\\' }, out length);
			Assert.That(index, Is.EqualTo(5));
			// The match runs from 'G' at 5 through "Gen", the mark and " 1:2": 3 + 1 + 4 = 8
			// characters, one more than the pattern.
			Assert.That(length, Is.EqualTo(8));
			// The backslash of the first \ref comes before "Gen 3:4" and stops the search.
			Assert.That(text.IndexOfIgnoringDirectionMarks("Gen 3:4", 4, new[] { '|', '\\' }, out length), Is.EqualTo(-1));
		}

		/// <summary>The value of the made-up pages the HTML views link to, in the forms the program writes them.</summary>
		[Test]
		public void FakePageLinkGivesTheValueAfterThePage()
		{
			// The link says "editAutoReplace" and the page "editautoreplace", so the page is
			// matched without regard to case.
			Assert.That("editAutoReplace:nbsp".ParseUrl("editautoreplace", out string value) && value == "nbsp", value);
			Assert.That("http://somehost.com/checkbox.php?name=a&state=checked".ParseUrl("checkbox.php", out value) &&
				value == "name=a&state=checked", value);
			Assert.That("goto:GEN 1:1".ParseUrl("close.php", out value), Is.False);
		}

		[Test]
		public void TextWrittenAsKeyBarEnglishShowsTheEnglish()
		{
			// As the Biblical Terms window writes its captions: "BiblicalTermsForm_16|Copy Biblical Terms?".Localize()
			NetLoc.Localizer.Default = null;
			Assert.That(NetLoc.LocalizeExtensions.Localize("BiblicalTermsForm_16|Copy Biblical Terms?"), Is.EqualTo("Copy Biblical Terms?"));
		}
	}
}

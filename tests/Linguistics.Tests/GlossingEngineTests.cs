/*
 * Checks the glossing engine against a small in-memory corpus, and checks that the score function
 * is symmetric. Load turns verse strings into a sealed corpus whose word ranges are the \w+ regex
 * matches. It itemizes the corpus into catalogs and builds each catalog's reverse index. The
 * engine is then asked which word in each chosen verse answers to the model word.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Linguistics;
using NUnit.Framework;
using Paratext.Data;
using PtxUtils;

namespace Linguistics.Tests
{
	[TestFixture]
	public class GlossingEngineTests
	{
		private static CatalogSet Load(params string[] verses)
		{
			var corpus = new Corpus(HexId.CreateNew(), "TST", "en", "Arial", 10, DateTime.Now);
			for (int i = 0; i < verses.Length; i++)
			{
				// Each \w+ match becomes a StringRange of its start index and length; for example,
				// "el rey" gives (0,2) and (3,3).
				StringRange[] words = Regex.Matches(verses[i], @"\w+").Cast<Match>()
					.Select(m => new StringRange(m.Index, m.Length)).ToArray();
				corpus.AddVerse("GEN 1:" + (i + 1), verses[i], words);
			}
			// The corpus is sealed after its last verse and before a catalog set is built on it;
			// reverse indexes are generated only once WordItemizer has filled the catalogs.
			corpus.Seal();
			var catalogSet = new CatalogSet(corpus);
			new WordItemizer().Itemize(catalogSet);
			foreach (Catalog catalog in catalogSet.Catalogs)
				catalog.GenerateReverse();
			return catalogSet;
		}

		[Test]
		public void GlossVerses_SuggestsTheWordThatFollowsTheModelWord()
		{
			// The model word "king" stands in verses 1, 3, 5 and 7; the project says "rey" there.
			CatalogSet prj = Load("el rey come pan", "el pan es grande", "el rey bebe agua",
				"el perro corre", "el rey duerme", "la mujer canta", "el rey habla", "el hombre camina");
			var engine = new GlossingEngine(prj, new ReverseScorer(new BetaInvScorer()));
			engine.Algorithm = GlossingEngine.Algorithms.Quota;

			// Only the verses holding the model word are glossed, and each result's Instance must
			// cover "rey" in its own verse text.
			List<VerseResult> results = engine.GlossVerses(new List<object> { "GEN 1:1", "GEN 1:3", "GEN 1:5", "GEN 1:7" });

			Assert.That(results.Count, Is.EqualTo(4));
			foreach (VerseResult result in results)
			{
				Assert.That(result.Instance, Is.Not.Null, result.Verse.VerseRef.ToString());
				Assert.That(result.Verse.Text.Substring(result.Instance.Index, result.Instance.Length), Is.EqualTo("rey"));
			}
		}

		[Test]
		public void Scorer_RatesALemmaOnOneSideBelowLemmasOnBothSides_WhicheverSideItIs()
		{
			var scorer = new BetaInvScorer();
			// Every score uses the same counts 1000, 20, 20 and 15, so only the item kinds differ
			// between the calls.
			Func<Item, Item, double> score = (src, trgt) => scorer.Score(src, trgt, 1000, 20, 20, 15);
			Item word = new WordItem("rey"), lemma = new LemmaItem("rey");

			Assert.That(score(word, lemma), Is.EqualTo(score(lemma, word)));
			Assert.That(score(word, lemma), Is.LessThan(score(lemma, lemma)));
		}
	}
}

/*
 * Reads the word list of Matthew from WordOccurrencesCache, then rewrites the chapter and checks
 * that the cache follows the new text.
 */
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Words;

namespace ParatextData.Checking.Tests
{
	[TestFixture]
	public class WordOccurrencesTests : CheckingTestBase
	{
		[Test]
		public void WordsOfABookWithTheirVersesAndForms()
		{
			ScrText scrText = ScrTextCollection.Get("CHK");
			var words = WordOccurrencesCache.Get(scrText).GetOccurrences(40);

			// Keys are lower-cased, so Then is counted under then.
			Assert.That(words.Keys, Is.EquivalentTo(new[] { "in", "the", "beginning", "was", "other", "word", "then", "end" }));
			Assert.That(words["the"].AllVerseCounts.Select(v => v.Key + "=" + v.Value), Is.EqualTo(new[] { "MAT 1:1=2", "MAT 1:2=1" }));
			Assert.That(words["then"].CaseForms, Is.EqualTo(new[] { "Then" }));

			// After the chapter is replaced only then is left, and its Display is the capitalised
			// form Then.
			scrText.PutText(40, 1, false, "\\c 1\n\\p\n\\v 1 Then then.\n", null);
			Assert.That(WordOccurrencesCache.Get(scrText).GetOccurrences().Keys, Is.EquivalentTo(new[] { "then" }));
			Assert.That(WordOccurrencesCache.Get(scrText).GetOccurrences()["then"].Display, Is.EqualTo("Then"));
		}
	}
}

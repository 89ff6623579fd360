/*
 * Records correct, incorrect and unknown spellings in a project's statuses, saves them and reads
 * them back from a reloaded project.
 */
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Checking.Spelling;

namespace ParatextData.Checking.Tests
{
	[TestFixture]
	public class SpellingStatusTests : CheckingTestBase
	{
		[Test]
		public void StatusesAreSavedAndReadBack()
		{
			SpellingStatuses statuses = SpellingStatuses.Get(ScrTextCollection.Get("CHK"));
			statuses.RecordSpellingCorrect("abraham", "Abraham");
			statuses.RecordSpellingIncorrect("teh", "the");
			// begining is first marked correct and then unknown; the later call decides, so only
			// abraham and teh are counted as known entries.
			statuses.RecordSpellingCorrect("begining", null);
			statuses.RecordSpellingUnknown("begining");
			statuses.Save();

			ISpellingStatuses reread = SpellingStatuses.Get(ReloadedProject());
			Assert.That(reread.KnownSpellingEntries, Has.Exactly(2).Items);
			SpellingStatus abraham = reread.GetSpellingStatus("abraham");
			Assert.That(abraham.State, Is.EqualTo(SpellingStates.Correct));
			// the similar and joined words list hides the words marked correct as "Approved"
			Assert.That(abraham.State == SpellingStates.Approved, Is.True);
			// SpecificCase keeps the capitalised form recorded with the lower-case word.
			Assert.That(abraham.SpecificCase, Is.EqualTo("Abraham"));
			SpellingStatus teh = reread.GetSpellingStatus("teh");
			Assert.That(teh.State, Is.EqualTo(SpellingStates.Incorrect));
			// An incorrect spelling keeps the correction it was recorded with.
			Assert.That(teh.Correction, Is.EqualTo("the"));
			Assert.That(reread.GetSpellingStatus("begining").State, Is.EqualTo(SpellingStates.Unknown));
		}
	}
}

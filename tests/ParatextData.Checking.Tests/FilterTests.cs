/*
 * Builds a word filter on the generic filter framework. MinCountFilter is a condition on
 * WordOccurrences, and WordsAdapter ties conditions and a location filter to a project, maps each
 * word to its verses and turns saved custom filters back into compound filters. The tests check
 * that a condition and a book or verse-range location combine when words are accepted. They also
 * check that a custom filter added through the adapter's manager is saved and offered again by a
 * new adapter on a reloaded project.
 */
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Words;
using SIL.Scripture;

namespace ParatextData.Checking.Tests
{
	[TestFixture]
	public class FilterTests : CheckingTestBase
	{
		/// <summary>Words occurring at least a number of times (saved as the setting "MinCount")</summary>
		private class MinCountFilter : FilterComponent<WordOccurrences>
		{
			public readonly int MinCount;

			public MinCountFilter(int minCount)
			{
				MinCount = minCount;
			}

			/// <summary>
			/// Clone copies the threshold only, as the filter holds no other state.
			/// </summary>
			public override FilterComponent<WordOccurrences> Clone() => new MinCountFilter(MinCount);
			public override int Priority => 1;
			public override bool Accept(WordOccurrences item) => item.Count >= MinCount;
			public override string Description => "At least " + MinCount;
			protected override bool Equals(FilterComponent<WordOccurrences> other) => ((MinCountFilter)other).MinCount == MinCount;
		}

		private class WordsAdapter : FilterSelectionAdapter<WordOccurrences>
		{
			public WordsAdapter(ScrText scrText) : base(scrText) { }

			protected override string CompoundFilterAdapterKey => "TestWords";
			public override string CompoundFiltersTooltip => "Words filter";
			public override string AllItemsDescription => "All words";
			public override LocationFilterHelpText HelpText => new LocationFilterHelpText();
			/// <summary>
			/// The test shows a word passes a location filter when at least one of its verses lies
			/// inside it.
			/// </summary>
			protected override IEnumerable<VerseRef> GetRefForItem(WordOccurrences item) => item.Verses;
			/// <summary>
			/// Every word is credited to the first project of the adapter.
			/// </summary>
			protected override HexId GetScrTextIdForItem(WordOccurrences item) => scrTexts[0].Guid;
			protected override IEnumerable<CompoundFilter<WordOccurrences>> GetFactoryFilters()
			{
				// One built-in filter with no conditions and an empty description; the test
				// expects it to be offered under AllItemsDescription.
				yield return new CompoundFilter<WordOccurrences>(true, null, "");
			}

			/// <summary>
			/// Each saved MinCount setting becomes one MinCountFilter and other settings are
			/// ignored; a non-numeric value makes int.Parse throw.
			/// </summary>
			public override CompoundFilter<WordOccurrences> ConvertToFilter(CustomCompoundFilter filter) =>
				new CompoundFilter<WordOccurrences>(false, null, filter.Description,
					filter.Settings.Where(s => s.Name == "MinCount").Select(s => new MinCountFilter(int.Parse(s.Value))));
		}

		/// <summary>
		/// Each verse adds one occurrence, so Count equals the number of verses passed: Word("in",
		/// "GEN 1:1", "MAT 1:1") has a count of 2.
		/// </summary>
		private static WordOccurrences Word(string word, params string[] verses)
		{
			var occurrences = new WordOccurrences(word);
			foreach (string verse in verses)
				occurrences.AddOccurrence(new VerseRef(verse), word, word);
			return occurrences;
		}

		[Test]
		public void ConditionsAndLocationTogetherSelectWords()
		{
			var words = new[] { Word("in", "GEN 1:1", "MAT 1:1"), Word("end", "MAT 1:2"), Word("light", "GEN 1:3", "GEN 1:4") };
			var adapter = new WordsAdapter(ScrTextCollection.Get("CHK"));
			// With no condition and no location set, every word passes.
			Assert.That(words.Where(adapter.Accept), Is.EqualTo(words));

			adapter.CustomCompoundFilter = new CustomCompoundFilter { Settings = { new FilterSetting("MinCount", "2") } };
			adapter.SetLocationFilter(adapter.ConvertToLocationFilter(new CustomBookFilter(false, new BookSet("MAT"), "")));
			// in has two verses, one of them in MAT; end is in MAT but occurs once; light has two
			// verses but none in MAT.
			Assert.That(words.Where(adapter.Accept).Select(w => w.Word), Is.EqualTo(new[] { "in" }));

			adapter.SetLocationFilter(adapter.ConvertToLocationFilter(
				new CustomVerseRangeFilter(false, new VerseRef("GEN 1:2").BBBCCCVVV, new VerseRef("GEN 1:31").BBBCCCVVV, "")));
			// The new location takes the book's place while MinCount 2 still holds, and only light
			// has verses in GEN 1:2 to 1:31.
			Assert.That(words.Where(adapter.Accept).Select(w => w.Word), Is.EqualTo(new[] { "light" }));
			Assert.That(adapter.FilterBackStack, Has.Count.EqualTo(3));
		}

		[Test]
		public void SavedFiltersAreOfferedAgain()
		{
			var adapter = new WordsAdapter(ScrTextCollection.Get("CHK"));
			adapter.compoundFilterManagers[0].AddFilter(new CustomCompoundFilter
			{
				Description = "Frequent words", Settings = { new FilterSetting("MinCount", "5") }
			});

			var offered = new List<string>();
			var reloaded = new WordsAdapter(ReloadedProject());
			// The event fires once for each filter offered; the handler records only the
			// descriptions.
			reloaded.CompoundFilterAdded += (description, filter, unsaved) => offered.Add(description);
			reloaded.ReloadCompoundFilters();
			Assert.That(offered, Is.EqualTo(new[] { "All words", "Frequent words" }));
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Checking.Spelling;
using Paratext.Data;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.Linguistics;
using Paratext.Data.Words;

namespace Paratext.WordList
{
	/// <summary>
	/// List of spelling differences
	/// </summary>
	public class SpellingWordListSource : WordListSource
	{
		private SpellingEngine spellingEngine;
		private Dictionary<string, SpellingResult> spellingResults;
		private bool hasMoreResults;
		private readonly string engineType;
		private readonly CreateSpellingEngineDelegate createDelegate;

		/// <summary>
		/// Initializes a new instance running all spelling checks.
		/// </summary>
		public SpellingWordListSource() : this(SpellingEngine.EngineTypes.AllChecks)
		{
		}

		/// <summary>
		/// Initializes a new instance running the given kind of spelling check.
		/// </summary>
		/// <param name="type"></param>
		public SpellingWordListSource(SpellingEngine.EngineTypes type)
		{
			// Each engine kind pairs a factory with its display name; an unlisted kind falls back
			// to all checks.
			switch (type)
			{
				case SpellingEngine.EngineTypes.AllChecks:
					createDelegate = SpellingEngine.CreateDefaultSpellingEngine;
					engineType = Localizer.Str("WordListSource_2", "All Checks");
					return;
				case SpellingEngine.EngineTypes.CommonTypos:
					createDelegate = SpellingEngine.CreateCommonTyposSpellingEngine;
					engineType = Localizer.Str("WordListSource_3", "Common Typos");
					return;
				case SpellingEngine.EngineTypes.DiacriticErrors:
					createDelegate = SpellingEngine.CreateDiacriticErrorsSpellingEngine;
					engineType = Localizer.Str("WordListSource_4", "Diacritic Errors");
					return;
				case SpellingEngine.EngineTypes.MissingCapitals:
					createDelegate = SpellingEngine.CreateMissingCapitalsSpellingEngine;
					engineType = Localizer.Str("WordListSource_5", "Missing Capitals");
					return;
				case SpellingEngine.EngineTypes.SingleCharacterTypos:
					createDelegate = SpellingEngine.CreateSingleCharacterTypoSpellingEngine;
					engineType = Localizer.Str("WordListSource_6", "Single Character Typos");
					return;
				case SpellingEngine.EngineTypes.UnknownMorphology:
					createDelegate = SpellingEngine.CreateUnknownMorphologySpellingEngine;
					engineType = Localizer.Str("WordListSource_7", "Unknown Morphology");
					return;
				case SpellingEngine.EngineTypes.UnusualLetterCombinations:
					createDelegate = SpellingEngine.CreateUnusualLetterComboSpellingEngine;
					engineType = Localizer.Str("WordListSource_8", "Unusual Letter Combinations");
					return;
				default:
					createDelegate = SpellingEngine.CreateDefaultSpellingEngine;
					engineType = Localizer.Str("WordListSource_9", "All Checks");
					return;
			}
		}

		/// <summary>
		/// Loads the initial results and the first batch of further results.
		/// </summary>
		public override Dictionary<string, WordOccurrences> Load(ScrText scrText,
			Dictionary<string, WordOccurrences> wordOccs, bool appendWords = false)
		{
			if (LoadWithoutInitial(scrText, wordOccs))
			{
				// Initial results go in before the first batch so a word found by both keeps the
				// later result while holding its first place in the list.
				AddSpellingResults(spellingEngine.GetInitialResults());
				GetMoreResults(null);
			}
			return wordOccs;
		}

		/// <summary>
		/// Creates the spelling engine without collecting any results.
		/// </summary>
		public bool LoadWithoutInitial(ScrText scrText, Dictionary<string, WordOccurrences> wordOccs)
		{
			// The dictionary is replaced on every load, so results from an earlier project or
			// engine never carry over.
			spellingResults = new Dictionary<string, SpellingResult>();
			ISpellingStatuses statuses = SpellingStatuses.Get(scrText);
			spellingEngine = createDelegate(scrText, wordOccs, ParatextLexicalAnalyser.Get(scrText, false), statuses);
			spellingResults.Clear();
			words.Clear();
			return true;
		}

		private void AddSpellingResults(IEnumerable<SpellingResult> results)
		{
			foreach (SpellingResult result in results)
			{
				// A word already present is not added again to the list, but its result is
				// replaced by the newer one.
				if (!spellingResults.ContainsKey(result.Word))
					words.Add(result.Word);
				spellingResults[result.Word] = result;
			}
		}

		/// <summary>
		/// Whether the engine may have more results to give.
		/// </summary>
		public override bool HasMoreResults
		{
			get { return hasMoreResults; }
		}

		/// <summary>
		/// The list can be sorted only once all results are in.
		/// </summary>
		public override bool Sortable
		{
			get { return !hasMoreResults; }
		}

		/// <summary>
		/// Gets the spelling statuses.
		/// </summary>
		public override ISpellingStatuses GetSpellingStatuses(bool baseStatuses)
		{
			// The engine itself serves as the statuses, so baseStatuses has no effect here.
			return spellingEngine;
		}

		/// <summary>
		/// Gets all known words
		/// </summary>
		/// <returns></returns>
		public HashSet<string> GetAllKnownWords()
		{
			return spellingEngine.GetAllKnownWords();
		}

		/// <summary>
		/// Gets the next batch of results and returns their words.
		/// </summary>
		public override List<string> GetMoreResults(Func<string, bool> acceptWord = null)
		{
			List<SpellingResult> results = spellingEngine.GetMoreResults(8, acceptWord);
			// A batch smaller than the requested 8 means the engine has run out; a full batch of
			// exactly 8 still reports more, so one later call may return nothing.
			hasMoreResults = results.Count >= 8;
			AddSpellingResults(results);
			return results.Select(sr => sr.Word).ToList();
		}

		/// <summary>
		/// Gets the title.
		/// </summary>
		public override string Title
		{
			// The engine name is already localized, so only the surrounding format needs a
			// translation.
			get { return string.Format(Localizer.Str("WordListSource_10", "Spell check ({0})"), engineType); }
		}

		/// <summary>
		/// Gets the spelling results by word.
		/// </summary>
		public override Dictionary<string, SpellingResult> SpellingResults
		{
			get { return spellingResults; }
		}

		private delegate SpellingEngine CreateSpellingEngineDelegate(ScrText scrText,
			Dictionary<string, WordOccurrences> wordOccs, ParatextLexicalAnalyser lexicalAnalyser,
			ISpellingStatuses spellingStatuses);
	}
}

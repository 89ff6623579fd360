using System;
using System.Collections.Generic;
using System.Linq;
using PtxUtils;
using Paratext.Data;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.Words;
using NetLoc;

namespace Paratext.WordList
{
	/// <summary>
	/// Source for similar words
	/// </summary>
	public class SimilarWordListSource : WordListSource, GroupedWordListSource
	{
		private ScrText scrText;
		private readonly string sameLetters;
		private readonly string ignoreLetters;
		private readonly bool ignoreDiacritics;
		private List<string> keys;
		private GroupedWordListHelper groupedListHelper;

		/// <summary>
		/// Initializes a new instance of the <see cref="SimilarWordListSource"/> class.
		/// </summary>
		/// <param name="sameLetters"></param>
		/// <param name="ignoreLetters"></param>
		/// <param name="ignoreDiacritics"></param>
		public SimilarWordListSource(string sameLetters, string ignoreLetters, bool ignoreDiacritics)
		{
			this.sameLetters = sameLetters;
			this.ignoreLetters = ignoreLetters;
			this.ignoreDiacritics = ignoreDiacritics;
		}

		/// <summary>
		/// Loads the words that share a key with at least one other word.
		/// </summary>
		public override Dictionary<string, WordOccurrences> Load(ScrText scrText,
			Dictionary<string, WordOccurrences> wordOccs, bool appendWords = false)
		{
			this.scrText = scrText;
			// Words are sorted first so that keys stays index-aligned with words through every
			// rewrite below.
			words = wordOccs.Keys.OrderBy(w => w).ToList();
			keys = new List<string>(words);
			if (ignoreDiacritics)
			{
				for (int i = 0; i < keys.Count; i++)
					keys[i] = StringUtils.RemoveDiacritics(keys[i]);
			}
			// Letters to ignore are space-separated and removed after diacritics, so an ignored
			// letter given without accents also matches accented forms.
			foreach (string letter in ignoreLetters.Split(new[] { ' ' },
				StringSplitOptions.RemoveEmptyEntries))
			{
				for (int i = 0; i < keys.Count; i++)
					keys[i] = keys[i].Replace(letter, "");
			}
			foreach (string letters in sameLetters.Split(new[] { ' ' },
				StringSplitOptions.RemoveEmptyEntries))
			{
				// Each group such as "ph/f" maps every alternative onto the last one after sorting
				// by length, longest first. For "ph/f", "ph" becomes "f". Replacing longer strings
				// first stops a shorter one from breaking them apart.
				string[] stringsToReplace = letters.Split(new[] { '/' },
					StringSplitOptions.RemoveEmptyEntries)
					.OrderByDescending(str => str.Length).ToArray();
				for (int i = 0; i < keys.Count; i++)
				{
					// The last string is the target and is never replaced by itself, so a group
					// with one entry changes nothing.
					for (int j = 0; j < stringsToReplace.Length - 1; j++)
						keys[i] = keys[i]
							.Replace(stringsToReplace[j], stringsToReplace.Last());
				}
			}
			// Only keys shared by two or more words are kept, and each group's words are ordered.
			// For example, "colour" and "color" with "u" ignored both give "color" and form one
			// group.
			var allOfEachKey = Enumerable.Range(0, keys.Count)
				.Select(i => new KeyValuePair<string, string>(keys[i], words[i]))
				.GroupBy(kvp => kvp.Key).Where(g => g.Count() > 1)
				.SelectMany(g => g.OrderBy(kvp => kvp.Value)).ToList();
			keys = allOfEachKey.Select(kvp => kvp.Key).ToList();
			words = allOfEachKey.Select(kvp => kvp.Value).ToList();
			groupedListHelper = new GroupedWordListHelper(words, keys);
			return wordOccs;
		}

		/// <summary>
		/// Gets the spelling statuses.
		/// </summary>
		/// <param name="baseStatuses"></param>
		/// <returns></returns>
		public override ISpellingStatuses GetSpellingStatuses(bool baseStatuses)
		{
			// scrText is set only by Load, so this must not be called before loading.
			ScrText scr = baseStatuses ? scrText.SettingsScrText : scrText;
			return SpellingStatuses.Get(scr);
		}

		/// <summary>
		/// Gets the title.
		/// </summary>
		public override string Title
		{
			get { return Localizer.Str("WordListSource_11", "Similar Words"); }
		}

		#region GroupedWordList methods
		/// <summary>
		/// Delegate to GroupedWordListHelper
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public bool IsGroupStart(int index) => groupedListHelper?.IsGroupStart(index) ?? false;

		/// <summary>
		/// Sets filtered words
		/// </summary>
		/// <param name="filteredWords"></param>
		/// <returns></returns>
		public List<string> SetFilteredWords(List<string> filteredWords) => groupedListHelper?.SetFilteredWords(filteredWords) ?? new List<string>();

		/// <summary>
		/// Checks to see whether words match the filter
		/// </summary>
		/// <param name="word"></param>
		/// <returns></returns>
		public bool MatchesFilter(string word) => groupedListHelper?.MatchesFilter(word) ?? false;
		#endregion
	}
}

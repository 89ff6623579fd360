using System.Collections.Generic;
using System.Linq;
using PtxUtils;

namespace Paratext.WordList
{
	/// <summary>
	/// Helper class for word lists whose words are shown in groups sharing a key.
	/// </summary>
	public class GroupedWordListHelper : GroupedWordListSource
	{
		private readonly List<string> words;
		private readonly List<string> keys;
		private HashSet<string> userFilteredWords;
		private List<string> filteredWordsWholeGroups;
		private List<string> filteredKeysWholeGroups;

		/// <summary>
		/// Initializes a new instance of the <see cref="GroupedWordListHelper"/> class.
		/// </summary>
		public GroupedWordListHelper(List<string> words, List<string> keys)
		{
			this.words = words;
			this.keys = keys;
			filteredKeysWholeGroups = keys;
		}

		/// <summary>
		/// Whether the word at the given index is the first in a group
		/// </summary>
		public bool IsGroupStart(int index)
		{
			// Index 0 is always a group start, even when the filtered list is empty.
			if (index == 0)
				return true;
			if (index < 0 || index >= filteredKeysWholeGroups.Count)
				return false;
			// Group boundaries come from the filtered keys, so indices refer to the list returned
			// by SetFilteredWords.
			return filteredKeysWholeGroups[index - 1] != filteredKeysWholeGroups[index];
		}

		/// <summary>
		/// Sets the words that user wants to see. Returns a modified list
		/// with any words that should be shown because of other words that
		/// the user wants to see.
		/// </summary>
		public List<string> SetFilteredWords(List<string> filteredWords)
		{
			// Only the count is compared: a list as long as all words is treated as no filter at
			// all.
			if (filteredWords.Count == words.Count)
			{
				userFilteredWords = null;
				filteredKeysWholeGroups = keys;
				return words;
			}

			userFilteredWords = new HashSet<string>(filteredWords);
			var keysOfFilteredWords = new HashSet<string>();
			// The first pass collects the keys of the chosen words. The second pass adds back
			// every word sharing those keys, so groups are shown whole.
			for (int i = 0; i < words.Count; i++)
			{
				if (userFilteredWords.Contains(words[i]))
					keysOfFilteredWords.Add(keys[i]);
			}

			filteredKeysWholeGroups = new List<string>();
			filteredWordsWholeGroups = new List<string>();

			for (int i = 0; i < words.Count; i++)
			{
				if (keysOfFilteredWords.Contains(keys[i]))
				{
					filteredKeysWholeGroups.Add(keys[i]);
					filteredWordsWholeGroups.Add(words[i]);
				}
			}

			return filteredWordsWholeGroups;
		}

		/// <summary>
		/// Checks to see whether the word matches the current filter
		/// </summary>
		public bool MatchesFilter(string word)
		{
			if (userFilteredWords == null)
				return true;
			// Words pulled in only for their group are shown but do not match the filter.
			return userFilteredWords.Contains(word);
		}
	}
}

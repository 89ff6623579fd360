using System;
using System.Collections.Generic;
using System.Linq;
using SIL.Scripture;

namespace Paratext.Data.Words
{
	/// <summary>
	/// A word of a project's text (in lower case) with the verses it occurs in and the forms it is written in
	/// there (e.g. "In", "in").
	/// </summary>
	public class WordOccurrences
	{
		private readonly List<KeyValuePair<VerseRef, string>> occurrences = new List<KeyValuePair<VerseRef, string>>();

		public WordOccurrences(string word)
		{
			Word = word;
		}

		/// <summary>The word in lower case</summary>
		public string Word { get; }

		/// <summary>Number of occurrences</summary>
		public int Count => occurrences.Count;

		/// <summary>The verse of each occurrence, in the order they were added</summary>
		public IEnumerable<VerseRef> Verses => occurrences.Select(o => o.Key);

		/// <summary>Each verse the word occurs in, with the number of times it occurs there</summary>
		public IEnumerable<KeyValuePair<VerseRef, int>> AllVerseCounts =>
			occurrences.GroupBy(o => o.Key).Select(g => new KeyValuePair<VerseRef, int>(g.Key, g.Count()));

		/// <summary>The forms the word is written in</summary>
		public IEnumerable<string> CaseForms => occurrences.Select(o => o.Value).Distinct();

		/// <summary>Each occurrence: its verse and the form the word is written in there</summary>
		internal IEnumerable<KeyValuePair<VerseRef, string>> Occurrences => occurrences;

		/// <summary>
		/// The one form the word is always written in when it is never written in lower case (e.g. a name:
		/// "Abraham"); null otherwise
		/// </summary>
		public string SpecificCase
		{
			get
			{
				var forms = CaseForms.Take(2).ToList();
				return forms.Count == 1 && forms[0] != Word ? forms[0] : null;
			}
		}

		/// <summary>The word as it is most often written</summary>
		public string Display => occurrences.Count == 0 ? Word : occurrences.GroupBy(o => o.Value)
			.OrderByDescending(g => g.Count()).ThenBy(g => g.Key, StringComparer.Ordinal).First().Key;

		/// <summary>Adds an occurrence in the given verse, of the word written as given</summary>
		public void AddOccurrence(VerseRef verseRef, string writtenForm, string lowerWord)
		{
			if (lowerWord != Word)
				throw new ArgumentException("Occurrence of '" + lowerWord + "' added to the occurrences of '" + Word + "'");
			occurrences.Add(new KeyValuePair<VerseRef, string>(verseRef, writtenForm));
		}

		/// <summary>Adds an occurrence of a word to the occurrences of each word (keyed by the word in lower case)</summary>
		public static void AddWordOccurrence(Dictionary<string, WordOccurrences> occurrences, string lowerWord,
			string writtenForm, VerseRef verseRef)
		{
			if (!occurrences.TryGetValue(lowerWord, out WordOccurrences wordOccurrences))
				occurrences[lowerWord] = wordOccurrences = new WordOccurrences(lowerWord);
			wordOccurrences.AddOccurrence(verseRef, writtenForm, lowerWord);
		}

		public override string ToString()
		{
			return Word + " (" + Count + ")";
		}
	}
}

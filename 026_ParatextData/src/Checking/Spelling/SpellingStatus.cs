using System.Linq;
using Paratext.Data.Words;

namespace Paratext.Data.Checking.Spelling
{
	/// <summary>
	/// Spelling status of one word: whether it is spelled correctly, the case it is spelled in when correct
	/// (e.g. a name), and its correction when not.
	/// </summary>
	public class SpellingStatus
	{
		public SpellingStatus(string word, SpellingStates state, string specificCase = null, string correction = null)
		{
			Word = word;
			State = state;
			SpecificCase = specificCase;
			Correction = correction;
		}

		public string Word { get; }

		public SpellingStates State { get; }

		/// <summary>The word as it is spelled when correct (e.g. "Abraham" for "abraham"), or null</summary>
		public string SpecificCase { get; }

		/// <summary>The correct spelling of an incorrect word, or null</summary>
		public string Correction { get; }

		/// <summary>
		/// True when the word's status is only about its case (it is correct in the case given as its specific case, or
		/// as the correction of an incorrect word) and every occurrence is written in that case (or in capitals)
		/// </summary>
		public bool IsCorrectCase(WordOccurrences occurrences, CharacterCategorizer categorizer)
		{
			string correctCase = State == SpellingStates.Incorrect ? Correction : SpecificCase;
			if (string.IsNullOrEmpty(correctCase) || categorizer.ToLower(correctCase) != categorizer.ToLower(Word))
				return false;
			string capitals = categorizer.ToUpper(correctCase);
			return occurrences.CaseForms.All(form => form == correctCase || form == capitals);
		}
	}
}

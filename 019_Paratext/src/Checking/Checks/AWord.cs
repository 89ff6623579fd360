using Paratext.Data;

namespace Paratext.Checking.Checks
{
	/// <summary>
	/// A substring with a simple prefix and a simple suffix (i.e., at most one-level of affixing).
	/// Will not allow two prefixes and two suffixes (e.g., "(prefix1-prefix2-base-suffix1-suffix2)")
	/// </summary>
	public class AWord
	{
		private readonly CharacterCategorizer categorizer;
		private readonly string text;
		private int upperCaseLetters;
		private int lowerCaseLetters;
		private string prefix = "";
		private string suffix = "";

		public AWord(string text, CharacterCategorizer categorizer)
		{
			this.text = text;
			this.categorizer = categorizer;
			// The field keeps the text as given, so ToString shows it with punctuation, while
			// prefix and suffix come from the stripped copy.
			text = CountLettersAndReturnWordWithOnlyWordFormingCharacters(text);
			// Only mixed-case words are split; all-lower or all-upper words keep an empty prefix
			// and suffix.
			if (lowerCaseLetters > 0 && upperCaseLetters > 0)
				FindPrefixAndSuffixIfAny(text);
		}

		/// <summary>
		/// Removes any punctuation from the word (i.e, ?'"), since they may
		/// cause the check to be misled, and counts the upper case letters
		/// and the lower case letters in the word.
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		private string CountLettersAndReturnWordWithOnlyWordFormingCharacters(string text)
		{
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (categorizer.IsUpper(c))
					upperCaseLetters++;
				if (categorizer.IsLower(c))
					lowerCaseLetters++;
				// A title-case letter counts as both cases, so one alone makes a word mixed-case.
				if (categorizer.IsTitle(c))
				{
					upperCaseLetters++;
					lowerCaseLetters++;
				}

				if (!categorizer.IsWordFormingCharacter(c))
				{
					text = text.Remove(i, 1);
					// Step back because Remove shifts the next character into index i.
					i--;
				}
			}
			return text;
		}

		/// <summary>
		/// Finds the index of the first later upper case or title letter, which
		/// would be the start of the string after the prefix.
		/// </summary>
		/// <param name="word"></param>
		private void FindPrefixAndSuffixIfAny(string word)
		{
			// Starting past the first letter keeps a leading capital from giving an empty prefix,
			// e.g. "preBase" splits into "pre" and "Base". A caseless or title-case first
			// character moves the start one further.
			int startOfNonPrefix = 1;
			if (word.Length > 0 && !categorizer.IsUpper(word[0]) && !categorizer.IsLower(word[0]))
				startOfNonPrefix = 2;

			for (; startOfNonPrefix < word.Length; startOfNonPrefix++)
			{
				char letter = word[startOfNonPrefix];
				if (categorizer.IsUpper(letter) || categorizer.IsTitle(letter))
				{
					prefix = word.Substring(0, startOfNonPrefix);
					suffix = word.Substring(startOfNonPrefix);
					break;
				}
			}
		}

		public string Prefix => prefix;

		public string Suffix => suffix;

	    public override string ToString()
		{
			return "(" + prefix + ")" + text + "(" + suffix + ")";
		}
	}
}

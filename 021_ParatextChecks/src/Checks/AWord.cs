using System.Collections.Generic;
using Paratext.Data;
using Paratext.Data.Languages;
using Paratext.Data.ProjectSettingsAccess;
using SIL.Scripture;
using UnicodeHelper;
// ReSharper disable LocalizableElement
// ReSharper disable StringLiteralTypo

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// This class will find and represent the prefix and suffix parts (if any) of a word.
	/// Note: here we use the term "word", but the input parameter might really contain just a part of a word (for example
	/// between detached quoted).
	/// For example:
	/// 'IsraeliteThe' we look at 'T' to see if we have a Prefix and what is the remaining suffix.
	/// </summary>
	public class AWord
	{
		// PRIVATE OBJECT MEMBERS SECTION
		private readonly CharacterCategorizer categorizer;
		private readonly LanguageCharacters characters;
		private readonly UString text;
		private UString prefix;
		private UString suffix;
		private int upperCaseLetters;
		private int lowerCaseLetters;

		public AWord(string text, CharacterCategorizer categorizer, LanguageCharacters characters)
		{
			this.text = new UString(text);
			this.categorizer = categorizer;
			this.characters = characters;
			var wordString = CountLettersAndReturnWordWithOnlyWordFormingCharacters();
			// IF words are only capitalized or in all caps we don't want to find prefix or suffix
			if (lowerCaseLetters == 0 || upperCaseLetters == 0)
				return;
			FindPrefixAndSuffixIfAny(wordString);
		}
		private UString CountLettersAndReturnWordWithOnlyWordFormingCharacters()
		{
			var sb = new List<UCodepoint>(text.Length);
			for (var i = 0; i < text.Length; i++)
			{
				var mg = characters.GetMultigraph(text, i);
				if (mg != null)
				{
					if (characters.IsUpperMultigraph(mg))
					{
						upperCaseLetters += mg.Length;
					}

					if (characters.IsLowerMultigraph(mg))
					{
						lowerCaseLetters += mg.Length;
					}
					// Skips the rest of the multigraph; the loop's own increment then lands on the
					// next character, e.g. a 2-letter multigraph at 3 moves on to 5.
					i += mg.Length - 1;
					sb.AddRange(mg);
				}
				else
				{
					var chr = text[i];
					if (categorizer.IsUpper(chr))
					{
						upperCaseLetters++;
					}

					if (categorizer.IsLower(chr))
					{
						lowerCaseLetters++;
					}

					// A title-case letter counts as both cases, so a word holding one is never
					// treated as single-case.
					if (categorizer.IsTitle(chr))
					{
						upperCaseLetters++;
						lowerCaseLetters++;
					}
					// Should also skip symbols
					if (categorizer.IsWordFormingCharacter(chr, true))
						sb.Add(chr);
				}
			}
			// Holds only multigraphs and word-forming characters, so it can be shorter than the
			// input.
			return new UString(sb);
		}
		private void FindPrefixAndSuffixIfAny(UString word)
		{
			if (UString.IsNullOrEmpty(text))
				return;
			// Starting at 1 keeps a capital first letter from being taken as a split with an empty
			// prefix.
			var i = 1;
			var mg = characters.GetMultigraph(word, 0);
			if (mg != null)
			{
				i = mg.Length;
			}
			else if (!(categorizer.IsUpper(word[0]) || categorizer.IsLower(word[0])))
			{
				// handle leading numbers:
				// eg: '123World', corresponding to: 'NLLLLL'
				i = 2;
			}
			for ( ; i < word.Length; i++)
			{
				mg = characters.GetMultigraph(word, i);
				if (mg != null && characters.IsCasedMultigraph(mg))
				{
					if (characters.IsUpperMultigraph(mg))
					{
						prefix = word.SubString(0, i);
						suffix = word.SubString(i);
					}
					i += mg.Length - 1;
				}
				else
				{
					var current = word[i];
					// The path will be found based on the top character property
					if (categorizer.IsUpper(current) || categorizer.IsTitle(current))
					{
						prefix = word.SubString(0, i);
						suffix = word.SubString(i);
						// The first upper or title-case character ends the search.
						return;
					}
				}
			}
		}
		/// <summary>
		/// Empty when no split was found, e.g. an all-caps word.
		/// </summary>
		public string Prefix => prefix?.ToString() ?? "";
		public string Suffix => suffix?.ToString() ?? "";
		public override string ToString()
		{
			return $"({prefix}){text}({suffix})";
		}
	}
}

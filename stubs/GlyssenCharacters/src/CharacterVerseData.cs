// Stand-in for GlyssenCharacters.CharacterVerseData (Glyssen character data library): the kinds
// of standard (non-biblical) characters, told apart by the name's prefix.
using System;

namespace GlyssenCharacters
{
	public abstract class CharacterVerseData
	{
		public enum StandardCharacter
		{
			Narrator,
		}

		private const string NarratorPrefix = "narrator-";

		/// <summary>True when the character name is one of the given kind of standard character.</summary>
		public static bool IsCharacterOfType(string character, StandardCharacter type)
		{
			return type == StandardCharacter.Narrator && character != null && character.StartsWith(NarratorPrefix, StringComparison.Ordinal);
		}
	}
}

// Stand-in for GlyssenCharacters.CharacterSpeakingMode (Glyssen character data library): a
// character expected to speak, with the kind of quote. Two are equal when character and quote
// type are.
using System;

namespace GlyssenCharacters
{
	public class CharacterSpeakingMode : IEquatable<CharacterSpeakingMode>
	{
		public CharacterSpeakingMode(string character, QuoteType quoteType, QuotePosition expectedPosition)
		{
			Character = character;
			QuoteType = quoteType;
			ExpectedPosition = expectedPosition;
		}

		public string Character { get; }

		public QuoteType QuoteType { get; }

		public QuotePosition ExpectedPosition { get; }

		public bool Equals(CharacterSpeakingMode other)
		{
			return other != null && Character == other.Character && QuoteType == other.QuoteType;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as CharacterSpeakingMode);
		}

		public override int GetHashCode()
		{
			return ((Character?.GetHashCode() ?? 0) * 397) ^ (int)QuoteType;
		}
	}
}

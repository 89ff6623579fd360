// Stand-in for GlyssenCharacters.ControlCharacterVerseData (Glyssen character data library): the
// character control data, read from GlyssenCharacters/CharacterVerse.txt beside this assembly
// (format described at the top of that file), with verses in the English versification.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Glyssen.Shared;
using SIL.Scripture;

namespace GlyssenCharacters
{
	public class ControlCharacterVerseData : CharacterVerseData
	{
		private static ControlCharacterVerseData singleton;
		private readonly List<CharacterVerse> entries;
		private readonly ILookup<int, CharacterVerse> entriesByVerse;

		private ControlCharacterVerseData(string path)
		{
			entries = File.Exists(path) ? File.ReadLines(path).Select(ParseLine).Where(e => e != null).ToList()
				: new List<CharacterVerse>();
			entriesByVerse = entries.ToLookup(e => VerseRef.GetBBBCCCVVV(e.Book, e.Chapter, e.Verse));
		}

		public static ControlCharacterVerseData Singleton
		{
			get
			{
				if (singleton == null)
				{
					string folder = Path.GetDirectoryName(typeof(ControlCharacterVerseData).Assembly.Location);
					singleton = new ControlCharacterVerseData(Path.Combine(folder, "GlyssenCharacters", "CharacterVerse.txt"));
				}
				return singleton;
			}
		}

		/// <summary>Every entry of the control data.</summary>
		public IEnumerable<CharacterVerse> GetAllQuoteInfo()
		{
			return entries;
		}

		/// <summary>
		/// The characters expected to speak in the verse (all verses of a bridge), given in the
		/// versification of the text. Alternate speakers are left out unless asked for.
		/// </summary>
		public HashSet<CharacterSpeakingMode> GetCharacters(int bookNum, int chapter, Verse verse,
			ScrVers versification, bool includeAlternatesAndRareQuotes = false)
		{
			var result = new HashSet<CharacterSpeakingMode>();
			for (int v = verse.StartVerse; v <= verse.EndVerse; v++)
			{
				var verseRef = new VerseRef(bookNum, chapter, v, versification);
				verseRef.ChangeVersification(ScrVers.English);
				foreach (CharacterVerse entry in entriesByVerse[VerseRef.GetBBBCCCVVV(verseRef.BookNum, verseRef.ChapterNum, verseRef.VerseNum)])
				{
					if (includeAlternatesAndRareQuotes || entry.QuoteType != QuoteType.Alternate)
						result.Add(new CharacterSpeakingMode(entry.Character, entry.QuoteType, entry.ExpectedPosition));
				}
			}
			return result;
		}

		private static CharacterVerse ParseLine(string line)
		{
			if (string.IsNullOrWhiteSpace(line) || line.StartsWith("#", StringComparison.Ordinal))
				return null;
			string[] fields = line.Split('\t');
			if (fields.Length < 5)
				throw new FormatException("Character control data line has too few fields: " + line);
			QuotePosition position = fields.Length > 5 && fields[5].Length > 0
				? (QuotePosition)Enum.Parse(typeof(QuotePosition), fields[5]) : QuotePosition.Unspecified;
			return new CharacterVerse(Canon.BookIdToNumber(fields[0]), int.Parse(fields[1]), int.Parse(fields[2]),
				fields[3], (QuoteType)Enum.Parse(typeof(QuoteType), fields[4]), position);
		}
	}
}

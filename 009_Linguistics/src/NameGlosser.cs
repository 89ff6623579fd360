using System;
using System.Collections.Generic;
using System.Text;

using SIL.Scripture;
using PtxUtils;

namespace Linguistics
{
	/// <summary>
	/// Provides methods for generating the gloss of a proper name.
	/// </summary>
	public static class NameGlosser
	{
		/// <summary>
		/// Determines the best gloss for the name indicated by the specified verse references.
		/// </summary>
		/// <param name="trgtCatSet">Catalog Set of target text</param>
		/// <param name="scorer">The scorer.</param>
		/// <param name="verseRefs">The verse refs.</param>
		/// <param name="modelName">The name to model the translation on.</param>
		/// <param name="glossScore">The gloss score.</param>
		/// <returns>
		/// Item for the gloss of the proper name.
		/// </returns>
		public static Item GlossName(CatalogSet trgtCatSet, Scorer scorer, List<VerseRef> verseRefs, string modelName, out double glossScore)
		{
			return GlossName(trgtCatSet, scorer, GlossingEngine.VerseRefsToVerseCollection(verseRefs), modelName, out glossScore);
		}

		/// <summary>
		/// Determines the best gloss for the name indicated by the specified verse references.
		/// </summary>
		/// <param name="trgtCatSet">Catalog Set of target text</param>
		/// <param name="scorer">The scorer.</param>
		/// <param name="verserefs">The verse refs.</param>
		/// <param name="modelName">The name to model the translation on.</param>
		/// <param name="glossScore">The gloss score.</param>
		/// <returns>
		/// Item for the gloss of the proper name.
		/// </returns>
		public static Item GlossName(CatalogSet trgtCatSet, Scorer scorer, List<object> verserefs, string modelName, out double glossScore)
		{
			glossScore = 0;
			// With no verses there is nothing to gloss; the score stays 0 and null is returned.
			if (verserefs.Count == 0)
				return null;

			CatalogSet versesCatSet = GlossingEngine.CreateVersesCatalogSet(trgtCatSet, verserefs);
			JunctureFinder jctFinder = new JunctureFinder(versesCatSet, trgtCatSet, scorer);

			Item glossItem = null;
			// A single verse gives too little data for junctures, so every word in that verse is
			// scored by resemblance to the model name and by capitalization alone.
			if (verserefs.Count == 1)
			{
				Verse verse = trgtCatSet.Corpus.LookupVerse(verserefs[0]);
				var catalog = trgtCatSet[typeof(WordItem)];
				foreach (Instance instance in catalog.GetVerseInstances(verse))
				{
					// Words occurring 200 or more times in the corpus are treated as too common to
					// be a name.
					if (instance.Entry.Count < 200)
					{
						string trgtStr = verse.Text.Substring(instance.Index, (int)instance.Length);
						double score = 0;
						if (modelName != null)
							score += (ScoreSoundSimilarity(trgtStr, modelName) + ScoreSimilarity(trgtStr, modelName)) / 2.0;
						// Any uppercase letter adds 0.5, favoring capitalized words as names.
						if (trgtStr != trgtStr.ToLowerInvariant())
							score += 0.5;
						if (score > glossScore)
						{
							glossItem = instance.Entry.Item;
							glossScore = score;
						}
					}
					// If nothing scored above 0 yet, a word that occurs only once in the corpus
					// serves as a fallback gloss.
					if (instance.Entry.Count == 1 && glossItem == null)
						glossItem = instance.Entry.Item;
				}
			}
			else
			{
				List<int> seqIds = new List<int>(verserefs.Count);
				// Treats each verse reference as a string; this overload has to be given string
				// references.
				foreach (string vref in verserefs)
					seqIds.Add(trgtCatSet.Corpus.LookupVerseSeqId(vref));
				List<Juncture> junctures = jctFinder.FindJunctures(null, null, seqIds.ToArray());
				foreach (Juncture jct in junctures)
				{
					string trgtStr = jct.TrgtItem.ToString();
					double score = scorer.Score(jct);
					// Name resemblance, from 0 to 1, is added on top of the alignment score.
					if (modelName != null)
						score += (ScoreSoundSimilarity(trgtStr, modelName) + ScoreSimilarity(trgtStr, modelName)) / 2.0;
					if (score > glossScore)
					{
						glossScore = score;
						glossItem = jct.TrgtItem;
					}
				}
			}

			return glossItem;
		}

		/// <summary>
		/// Scores the sound similarity.
		/// </summary>
		/// <param name="a">First string.</param>
		/// <param name="b">Second string.</param>
		/// <returns></returns>
		private static double ScoreSoundSimilarity(string a, string b)
		{
			return ScoreSimilarity(FindSoundsOfString(a), FindSoundsOfString(b));
		}

		/// <summary>
		/// Scores the difference between two strings.
		/// </summary>
		/// <param name="a">First string.</param>
		/// <param name="b">Second string.</param>
		/// <returns>Score between 0 and 1.</returns>
		private static double ScoreSimilarity(string a, string b)
		{
			// An empty string resembles nothing, which also avoids dividing by zero below.
			if (a.Length == 0 || b.Length == 0)
				return 0.0;

			int distance = StringUtils.LevenshteinDistance(a, b);
			// Divides by the shorter length, so a long word against a short one goes negative and
			// is clamped. Example: "Maria" against "Marya" has distance 1 over length 5, scoring
			// 0.8.
			double score = 1.0 - (double)distance / (double)Math.Min(a.Length, b.Length);
			if (score > 1.0)
				score = 1.0;
			if (score < 0.0)
				score = 0.0;
			return score;
		}

		/// <summary>
		/// Finds the voiced consonants and vowels of the string.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns></returns>
		private static string FindSoundsOfString(string str)
		{
			str = str.ToLowerInvariant();
			str = str.Replace("x", "cs");
			str = str.Replace("ph", "f");
			str = str.Replace("aia", "aya");
			StringBuilder builder = new StringBuilder(str.Length);
			for (int i = 0; i < str.Length; i++)
			{
				char c = str[i];
				// A letter equal to the next one is skipped, so doubled letters count once.
				if (i < str.Length - 1 && c == str[i + 1])
					continue;
				if (!Char.IsLetter(c))
					continue;
				// Vowels and 'h' are dropped. The other cases fold similar-sounding consonants
				// into one letter, so "Peter" and "Pedro" both become "fdl".
				switch (c)
				{
					case 'à':
					case 'á':
					case 'ä':
					case 'è':
					case 'é':
					case 'ë':
					case 'ì':
					case 'í':
					case 'ï':
					case 'ò':
					case 'ó':
					case 'ö':
					case 'ù':
					case 'ú':
					case 'ü':
					case 'ɑ':
					case 'ɒ':
					case 'ɔ':
					case 'ɘ':
					case 'ə':
					case 'ɚ':
					case 'ɛ':
					case 'ɜ':
					case 'ɝ':
					case 'a':
					case 'e':
					case 'i':
					case 'o':
					case 'u':
					case 'h':
						continue;
					case 'r':
						builder.Append('l');
						break;
					case 'j':
					case 'y':
						builder.Append('g');
						break;
					case 'v':
					case 'w':
					case 'k':
					case 'q':
						builder.Append('c');
						break;
					case 't':
						builder.Append('d');
						break;
					case 'p':
						builder.Append('f');
						break;
					case 'z':
						builder.Append('s');
						break;
					case 'b':
					case 'd':
					case 'f':
					case 'g':
					case 'c':
					case 's':
					case 'x':
					case 'l':
					case 'm':
					case 'n':
					case 'â':
					case 'ã':
					case 'å':
					case 'æ':
					case 'ç':
					case 'ê':
					case 'î':
					case 'ð':
					case 'ñ':
					case 'ô':
					case 'õ':
					case '÷':
					case 'ø':
					case 'û':
					case 'ɓ':
					case 'ɕ':
					case 'ɖ':
					case 'ɗ':
					default:
						builder.Append(c);
						break;
				}
			}
			return builder.ToString();
		}
	}
}

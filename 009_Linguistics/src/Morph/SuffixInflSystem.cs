using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using PtxUtils;

namespace Linguistics.Morph
{
	public class SuffixInflSystem : InflSystem
	{
		const int minStemLen = 3;
		private HashSet<string> suffixes;
		private HashSet<string> stems;

		public List<ParsedWord> ParseWord(string baseWord)
		{
			var parsedWords = new List<ParsedWord>();
			// The word is indexed as a UnicodeString, so cuts follow its units rather than raw
			// UTF-16 chars.
			var word = UnicodeString.Create(baseWord);
			// The name suffixLen is really the stem length. The stem keeps at least three units,
			// and the full word gives an empty suffix.
			for (int suffixLen = minStemLen; suffixLen <= word.Length; suffixLen++)
			{
				// For "walked", the stem lengths 3 to 6 give "ked", "ed", "d" and "" as suffixes.
				string suffix = (string) word.Substring(suffixLen);
				if (suffixes != null && !suffixes.Contains(suffix))
					continue;
				string stem = (string) word.Substring(0, suffixLen);
				if (stems != null && !stems.Contains(stem))
					continue;
				parsedWords.Add(new ParsedWord(baseWord, new StemRoot(stem), new InflSet(new SuffixInfl(suffix))));
			}
			return parsedWords;
		}

		/// <summary>
		/// Call this function to limit the infls to a certain set. When limited, only
		/// admissible set of morphologically equivalent words will be returned by ParseWord
		/// </summary>
		/// <param name="infls"></param>
		public void LimitInfls(IEnumerable<Infl> infls)
		{
			if (infls == null)
			{
				suffixes = null;
				return;
			}
			suffixes = new HashSet<string>();
			// Each item is cast to SuffixInfl, so passing a prefix inflection here throws.
			foreach (SuffixInfl suffix in infls)
				suffixes.Add(suffix.Suffix);
		}

		/// <summary>
		/// Call this function to limit the roots to a certain set. When limited, only
		/// admissible set of morphologically equivalent words will be returned by ParseWord
		/// </summary>
		/// <param name="roots"></param>
		public void LimitRoots(IEnumerable<Root> roots)
		{
			if (roots == null)
			{
				stems = null;
				return;
			}
			stems = new HashSet<string>();
			foreach (StemRoot root in roots)
				stems.Add(root.Stem);
		}

		public int MinRootConnectivity
		{
			get { return 2; }
		}

		public int MinInflConnectivity
		{
			get { return 5; }
		}
	}
}

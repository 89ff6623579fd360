/*
 * Splits a word into every prefix, stem and suffix combination the length limits allow. When
 * LimitInfls or LimitRoots has installed a set, only parts found in that set are kept; a null set
 * leaves that part unrestricted.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace Linguistics.Morph
{
	public class AffixInflSystem : InflSystem
	{
		const int minStemLen = 4;
		const int maxPrefixLen = 6;
		const int maxSuffixLen = 6;
		private HashSet<string> prefixes;
		private HashSet<string> suffixes;
		private HashSet<string> stems;

		public List<ParsedWord> ParseWord(string word)
		{
			var parsedWords = new List<ParsedWord>();
			// Stem length runs from 4 upward, and iSuffix is the stem's start index, so it is also
			// the prefix length. For "unmaking", stem length 4 at iSuffix 2 gives prefix "un",
			// stem "maki" and suffix "ng". Words under 4 characters yield an empty list.
			for (int stemLen = minStemLen; stemLen <= word.Length; stemLen++)
			{
				for (int iSuffix = 0; iSuffix <= word.Length - stemLen; iSuffix++)
				{
					if (word.Length - stemLen - iSuffix > maxSuffixLen ||
						iSuffix > maxPrefixLen)
						continue;
					string stem = word.Substring(iSuffix, stemLen);
					if (stems != null && !stems.Contains(stem))
						continue;
					string suffix = word.Substring(stemLen + iSuffix);
					if (suffixes != null && !suffixes.Contains(suffix))
						continue;
					string prefix = word.Substring(0, iSuffix);
					if (prefixes != null && !prefixes.Contains(prefix))
						continue;
					parsedWords.Add(new ParsedWord(word, new StemRoot(stem), new InflSet(new PrefixInfl(prefix), new SuffixInfl(suffix))));
				}
			}
			return parsedWords;
		}

		public void LimitInfls(IEnumerable<Infl> infls)
		{
			if (infls == null)
			{
				prefixes = null;
				suffixes = null;
				return;
			}
			// A non-null list rebuilds both sets, so a word with no prefix only parses if
			// PrefixInfl("") is listed. Infl kinds other than prefix and suffix are ignored.
			prefixes = new HashSet<string>();
			suffixes = new HashSet<string>();
			foreach (Infl infl in infls)
			{
				if (infl is SuffixInfl)
					suffixes.Add(((SuffixInfl)infl).Suffix);
				if (infl is PrefixInfl)
					prefixes.Add(((PrefixInfl)infl).Prefix);
			}
		}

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

		public int MinInflConnectivity
		{
			get { return 10; }
		}

		public int MinRootConnectivity
		{
			get { return 3; }
		}
	}
}

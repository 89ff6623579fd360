using System;
using System.Collections.Generic;
using System.Linq;
using PtxUtils;
using PtxUtils.Progress;

namespace Linguistics.Morph
{
	public class PrefixInflSystem : InflSystem
	{
		private HashSet<string> prefixes;
		private HashSet<string> stems;
		private int minStemLen = 3;

		public List<ParsedWord> ParseWord(string word)
		{
			var parsedWords = new List<ParsedWord>();
			// The name prefixLen is really the stem length, taken from the end of the word. For
			// "unmake", the prefixes are "unm", "un", "u" and "".
			for (int prefixLen = minStemLen; prefixLen <= word.Length; prefixLen++)
			{
				string prefix = word.Substring(0, word.Length - prefixLen);
				// A null set places no limit. An empty prefix must be listed to be accepted once
				// the set is limited.
				if (prefixes != null && !prefixes.Contains(prefix))
					continue;
				string stem = word.Substring(word.Length - prefixLen);
				if (stems != null && !stems.Contains(stem))
					continue;
				parsedWords.Add(new ParsedWord(word, new StemRoot(stem), new InflSet(new PrefixInfl(prefix))));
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
				prefixes = null;
				return;
			}
			prefixes = new HashSet<string>();
			// Each item is cast to PrefixInfl, so passing a suffix inflection here throws.
			foreach (PrefixInfl prefix in infls)
				prefixes.Add(prefix.Prefix);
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

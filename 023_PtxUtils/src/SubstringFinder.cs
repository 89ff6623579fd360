/*
 * Finds every occurrence of a fixed set of substrings inside a string, recording where each
 * occurrence starts and ends, and reports whether those occurrences cover every character. The
 * constructor maps each substring and each keep-together string to its list index and collects
 * their distinct lengths. Parse first marks the character boundaries that fall inside
 * keep-together matches. It then slides a window of each substring length across the string and
 * keeps only those matches whose two ends both land on unmarked boundaries.
 */
using System.Collections.Generic;
using System.Linq;

namespace PtxUtils
{
	public class SubstringFinder
	{
		// The key is the substring and the value is an index, like a word ID. Each substring can have only one index.
		private readonly Dictionary<string, int> substrmap = new Dictionary<string, int>();
		private readonly List<int> substrlens;

		// No substring may start or end inside an occurrence of a string in this map.
		private readonly Dictionary<string, int> keeptogethermap = new Dictionary<string, int>();
		private readonly List<int> keeptogetherlens;

		public SubstringFinder(List<string> substrs, List<string> keeptogethers)
		{
			// If a string appears twice in the list, it keeps the index of its last occurrence,
			// because later assignments overwrite earlier ones.
			for (int i = 0; i < substrs.Count; ++i)
				substrmap[substrs[i]] = i;
			// Parse makes one pass per distinct length rather than one pass per substring, so each
			// length is listed only once.
			this.substrlens = substrs.Select(s => s.Length).Distinct().OrderBy(l => l).ToList();

			for (int i = 0; i < keeptogethers.Count; ++i)
				keeptogethermap[keeptogethers[i]] = i;
			this.keeptogetherlens = keeptogethers.Select(s => s.Length).Distinct().OrderBy(l => l).ToList();
		}

		public bool Parse(string str, out IReadOnlyList<int>[] substrStarts, out IReadOnlyList<int>[] substrEnds)
		{
			var starts = new List<int>[str.Length];
			var ends = new List<int>[str.Length];
			var coveredpos = new bool[str.Length];
			for (var i = 0; i < str.Length; ++i)
			{
				starts[i] = new List<int>();
				ends[i] = new List<int>();
			}

			// Marks the boundaries (between characters) that lie inside a keep-together string; a substring may not begin or end there.
			var stopanysubstr = new bool[str.Length + 1];

			foreach (var substrlen in keeptogetherlens)
			{
				var count = str.Length - substrlen + 1;
				for (var i = 0; i < count; ++i)
				{
					var strsub = str.Substring(i, substrlen);
					int id;
					if (keeptogethermap.TryGetValue(strsub, out id))
					{
						// Only the interior boundaries are marked. For "ab" at i=3, boundary 4 is
						// set, while boundaries 3 and 5 stay open.
						for (var j = i + 1; j < i + substrlen; ++j)
						{
							stopanysubstr[j] = true;
						}
					}
				}
			}

			foreach (var substrlen in substrlens)
			{
				var count = str.Length - substrlen + 1;
				for (var i = 0; i < count; ++i)
				{
					var strsub = str.Substring(i, substrlen);
					int id;
					if (substrmap.TryGetValue(strsub, out id))
					{
						// Boundary i lies before the match's first character, and boundary
						// i+substrlen lies after its last character.
						if (!stopanysubstr[i] && !stopanysubstr[i + substrlen])
						{
							starts[i].Add(id);
							ends[i + substrlen - 1].Add(id);
							for (var j = i; j < i + substrlen; ++j)
								coveredpos[j] = true;
						}
					}
				}
			}
			substrStarts = starts;
			substrEnds = ends;
			// For an empty input this is true, since All over no elements returns true.
			return coveredpos.All(x => x);
		}
	}
}

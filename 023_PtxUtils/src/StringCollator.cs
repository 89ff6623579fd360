using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace PtxUtils
{
	/// ------------------------------------------------------------------------------------
	/// <summary>
	/// Sorts and compares strings based on a number of different levels.
	/// </summary>
	/// ------------------------------------------------------------------------------------
	public class StringCollator : IComparer<string>
	{
		/// <summary>
		/// Compares level by level across the whole string: every primary weight is checked before
		/// any secondary one. Within a level the first differing weight decides; if all shared
		/// positions tie, the shorter entry list sorts first.
		/// </summary>
		public int Compare(string x, string y)
		{
			List<Entry> xlist = GenerateSortEntries(x);
			List<Entry> ylist = GenerateSortEntries(y);
			int minLength = Math.Min(xlist.Count, ylist.Count);
			for (int level = 0; level < levels; level++)
			{
				for (int i = 0; i < minLength; i++)
				{
					int dif = xlist[i].Weights[level] - ylist[i].Weights[level];
					if (dif != 0)
						return dif;
				}
				// The length check repeats at each level, so a longer list with equal weights
				// always sorts after a shorter one.
				if (xlist.Count != ylist.Count)
					return xlist.Count - ylist.Count;
			}
			return 0;
		}

		#region Entry class definition
		/// <summary>
		/// One collation element: the text it matched and one weight per level.
		/// </summary>
		private sealed class Entry
		{
			public readonly string Str;
			public readonly UInt16[] Weights;

			public Entry(string str, UInt16[] weights)
			{
				Str = str;
				Weights = weights;
			}

			public override string ToString()
			{
				StringBuilder strBldr = new StringBuilder();
				strBldr.Append(Str).Append(" - ");
				for (int i = 0; i < Weights.Length; i++)
				{
					if (i > 0)
						strBldr.Append(", ");
					strBldr.Append(Weights[i]);
				}
				return strBldr.ToString();
			}
		}
		#endregion

		private readonly int levels;
		private readonly Dictionary<string, Entry> entryMap;
		private int longestEntry;
		private string ignoreChars;
		private Entry whitespaceEntry;
		private Entry defaultEntry;

		/// <summary>
		/// Entry lists are cached per input string and never evicted, so memory grows with every
		/// distinct string compared.
		/// </summary>
		private readonly Dictionary<string, List<Entry>> cachedWordCollation =
			new Dictionary<string, List<Entry>>(20000);//like a word cache
		#region Constructor
		/// --------------------------------------------------------------------------------
		/// <summary>
		/// Initializes a new instance of the <see cref="StringCollator"/> class.
		/// </summary>
		/// --------------------------------------------------------------------------------
		public StringCollator(int levels)
		{
			if (levels <= 0)
				throw new ArgumentException("levels");

			this.levels = levels;
			entryMap = new Dictionary<string, Entry>();
			longestEntry = 0;
			ignoreChars = "";
			// Three weights regardless of the level count; Compare reads one weight per level, so
			// more than three levels needs WhitespaceWeights set first.
			whitespaceEntry = new Entry(null, new UInt16[] { 1, 1, 1 });
			defaultEntry = new Entry(null, new UInt16[] { 1, 1, 1 });
		}
		#endregion

		#region Properties
		/// --------------------------------------------------------------------------------
		/// <summary>
		/// Sets the weights of char.IsWhiteSpace characters. The default is 1, 1, 1.
		/// </summary>
		/// --------------------------------------------------------------------------------
		public UInt16[] WhitespaceWeights
		{
			set { whitespaceEntry = new Entry(null, value); }
		}

		/// --------------------------------------------------------------------------------
		/// <summary>
		/// Sets the weights of characters that aren't in the collator.
		/// </summary>
		/// --------------------------------------------------------------------------------
		public UInt16[] DefaultWeights
		{
			set { defaultEntry = new Entry(null, value); }
		}
		#endregion

		#region Public methods
		/// --------------------------------------------------------------------------------
		/// <summary>
		/// Adds an entry to the collator.
		/// </summary>
		/// <param name="str">The string that gets added.</param>
		/// <param name="weights">The weights of the added character.</param>
		/// --------------------------------------------------------------------------------
		public void AddEntry(string str, params UInt16[] weights)
		{
			// Every entry must have exactly one weight per level so Compare can index any level.
			if (weights.Length != levels)
				throw new ArgumentException("Incorrect # of levels");

			// Don't let somebody add duplicate strings.
			if (!entryMap.ContainsKey(str))
			{
				entryMap.Add(str, new Entry(str, weights));
				// longestEntry caps how long a substring FindBestEntry tries, so it must track the
				// longest added string.
				if (str.Length > longestEntry)
					longestEntry = str.Length;
			}
		}

		/// --------------------------------------------------------------------------------
		/// <summary>
		/// Adds a character to ignore during the sorting process.
		/// </summary>
		/// --------------------------------------------------------------------------------
		public void AddIgnore(char c)
		{
			// Cached entry lists are not cleared here, so strings already compared keep their old
			// entries.
			ignoreChars += c.ToString();
		}

		/// --------------------------------------------------------------------------------
		/// <summary>
		/// Given a particular string, gets the entry string that has the same primary
		/// weight as the start of the given string and the lowest weights of all such
		/// entries.
		/// </summary>
		/// <param name="str">The string.</param>
		/// ------------------------------------------------------------------------
		public string GetIndexer(string str)
		{
			if (str.Length == 0)
				return "";

			// Preparing may remove every character, leaving nothing to index.
			str = PrepareString(str);
			if (str.Length == 0)
				return "";
			int index = 0;
			Entry firstEntry = FindBestEntry(str, ref index);

			// walk through all the entries looking for the best one.
			Entry best = firstEntry;
			foreach (Entry entry in entryMap.Values)
			{
				// Only entries with the same primary weight compete; the whole weight arrays are
				// compared to pick the lowest.
				if (entry.Weights[0] == firstEntry.Weights[0] &&
					Compare(entry.Weights, best.Weights) < 0)
				{
					best = entry;
				}
			}

			return best.Str;
		}
		#endregion

		public override string ToString()
		{
			StringBuilder strBldr = new StringBuilder();

			strBldr.AppendLine(base.ToString());
			foreach (KeyValuePair<string, Entry> kvp in entryMap)
			{
				strBldr.AppendLine(string.Format("{0} :{1}",
						kvp.Key, kvp.Value.Weights.Aggregate("", (s, arg2) => s + " " + arg2)));
			}

			return strBldr.ToString();
		}

		#region Private helper methods
		/// --------------------------------------------------------------------------------
		/// <summary>
		/// Helper function to compare arrays of equal length.
		/// </summary>
		/// <param name="x">The first array.</param>
		/// <param name="y">The second array.</param>
		/// --------------------------------------------------------------------------------
		private static int Compare(UInt16[] x, UInt16[] y)
		{
			// A shorter array sorts first regardless of contents.
			if (x.Length < y.Length)
				return -1;

			if (x.Length > y.Length)
				return 1;

			for (int i = 0; i < x.Length; i++)
			{
				int dif = x[i] - y[i];
				if (dif != 0)
					return dif;
			}
			return 0;
		}

		/// --------------------------------------------------------------------------------
		/// <summary>
		/// Generates the sort entries for the given string, caching the result.
		/// </summary>
		/// <param name="str">The string</param>
		/// <returns>The sort entries of the string</returns>
		/// --------------------------------------------------------------------------------
		private List<Entry> GenerateSortEntries(string str)
		{
			List<Entry> entries;
			if (cachedWordCollation.TryGetValue(str, out entries))
			{
				return entries;
			}

			string cpy = PrepareString(str);
			entries = new List<Entry>(cpy.Length);
			// FindBestEntry advances i by the length of each match, so the loop has no increment
			// of its own.
			for (int i = 0; i < cpy.Length;)
				entries.Add(FindBestEntry(cpy, ref i));

			cachedWordCollation.Add(str, entries);
			return entries;
		}

		/// --------------------------------------------------------------------------------
		/// <summary>
		/// Handles the ligature.
		/// </summary>
		/// <param name="str">The original string.</param>
		/// <param name="ligature">The ligature.</param>
		/// <param name="expansion">The expansion.</param>
		/// <returns>String with ligature replaced with expansion</returns>
		/// --------------------------------------------------------------------------------
		private string HandleLigature(string str, char ligature, string expansion)
		{
			// A ligature added as an entry keeps its own weight instead of being expanded.
			if (str.IndexOf(ligature) >= 0)
			{
				string sLigatureString = ligature.ToString();
				// Only make the expansion if they haven't supplied a string with the
				// ligature character as an entry.
				if (!entryMap.ContainsKey(sLigatureString))
				{
					return str.Replace(sLigatureString, expansion);
				}
			}

			return str;
		}

		/// --------------------------------------------------------------------------------
		/// <summary>
		/// Expands ligatures and handles the ignore characters.
		/// </summary>
		/// <param name="str">The string.</param>
		/// <returns>The string with all ignore characters removed.</returns>
		/// --------------------------------------------------------------------------------
		private string PrepareString(string str)
		{
			// Expansion runs before ignore-character removal, so an ignored 'E' also strips the E
			// that came from 'Æ'.
			str = HandleLigature(str, 'Æ', "AE");
			str = HandleLigature(str, 'æ', "ae");
			str = HandleLigature(str, 'Œ', "OE");
			str = HandleLigature(str, 'œ', "oe");
			str = HandleLigature(str, 'Ĳ', "IJ");
			str = HandleLigature(str, 'ĳ', "ij");
			str = HandleLigature(str, 'ß', "ss");
			str = HandleLigature(str, 'ᵫ', "ue");

			// Remove characters to ignore.
			for (int i = 0; i < ignoreChars.Length; i++)
			{
				if (str.IndexOf(ignoreChars[i]) >= 0)
					str = str.Replace(ignoreChars.Substring(i, 1), "");
			}
			return str;
		}

		/// --------------------------------------------------------------------------------
		/// <summary>
		/// Finds the longest entry matching the string at the index and moves the index
		/// past it.
		/// </summary>
		/// <param name="str">The string to process</param>
		/// <param name="index">The current index of the string.</param>
		/// <returns>The best entry matched.</returns>
		/// --------------------------------------------------------------------------------
		private Entry FindBestEntry(string str, ref int index)
		{
			// Every whitespace character gets the same entry, whether or not it was added.
			if (char.IsWhiteSpace(str[index]))
			{
				index++;
				return whitespaceEntry;
			}

			Entry entry = null;
			// Tries the longest possible substring first, so "ch" wins over "c" when both are
			// entries.
			for (int length = Math.Min(longestEntry, str.Length - index);
				length > 0 && !entryMap.TryGetValue(str.Substring(index, length), out entry);
				length--)
			{
			}

			// If we didn't find a weight to match, create one
			if (entry == null)
			{
				// An unknown character sorts after the default primary weight by its code value,
				// clamped to 65535. For example, 'a' (97) with default primary 1 gets 98.
				entry = new Entry(str.Substring(index, 1), new UInt16[levels]);
				entry.Weights[0] = (UInt16)Math.Min(defaultEntry.Weights[0] + (int)str[index], 65535);
				for (int i = 1; i < levels; i++)
					entry.Weights[i] = defaultEntry.Weights[i];
				index++;
				return entry;
			}
			// Advances past the whole matched entry, not just one character.
			index += entry.Str.Length;
			return entry;
		}
		#endregion
	}
}

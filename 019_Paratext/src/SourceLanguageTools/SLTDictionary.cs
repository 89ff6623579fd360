/*
 * Reads a backslash-marker dictionary file into memory and answers lookups and searches over its
 * entries. SLTDictionaryReader streams the file in 1 MiB UTF-8 chunks and yields trimmed,
 * non-blank lines. Load keeps the marker lines and builds parallel indexes from entry index to
 * starting line, headword and simplified headword. Instances come only through the static Get,
 * which reuses a cached instance per database name. The query methods then walk fLines between the
 * bounds those indexes give, numbering sense levels as two-digit codes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.IO;
using PtxUtils;

namespace Paratext.SourceLanguageTools
{
	public class SLTDictionary
	{
		/// <summary>
		/// Keyed by dbInfo.Name, so two DatabaseInfo objects with the same Name share one loaded
		/// dictionary.
		/// </summary>
		private static readonly WeakMRUCache<string, SLTDictionary> dictionaryCache = new WeakMRUCache<string, SLTDictionary>(20);

		private readonly DatabaseInfo dbInfo;
		/// <summary>
		/// Only lines that start with a backslash and contain a space, in file order; every line
		/// index below refers to this list.
		/// </summary>
		private readonly List<string> fLines = new List<string>();
		/// <summary>
		/// Indexed by entry index, the value is the fLines index where that entry's main definition
		/// starts; alternate forms store the line of the preceding main entry.
		/// </summary>
		private readonly List<int> fPositions = new List<int>();
		/// <summary>
		/// Headword to entry indexes; a headword that appears more than once accumulates every
		/// index in file order.
		/// </summary>
		private readonly Dictionary<string, List<int>> entryToPositionIndex = new Dictionary<string, List<int>>();
		/// <summary>
		/// Same as entryToPositionIndex but keyed by the Simplify.SimplifyText form of the
		/// headword, so several spellings can share one key.
		/// </summary>
		private readonly Dictionary<string, List<int>> simpleEntryToPositionIndex = new Dictionary<string, List<int>>();
		/// <summary>
		/// Sorted by entry index, so its values come out in file order.
		/// </summary>
		private readonly SortedDictionary<int, string> positionIndexToEntry = new SortedDictionary<int, string>();

		private SLTDictionary(DatabaseInfo dbInfo)
		{
			this.dbInfo = dbInfo;
			Load();
		}

		/// <summary>
		/// Includes alternate forms, so it can yield more items than EntryCount, and a repeated
		/// headword appears once per occurrence.
		/// </summary>
		public IEnumerable<string> Entries
		{
			get { return positionIndexToEntry.Values; }
		}

		/// <summary>
		/// Counts distinct headwords, not entries: duplicates and alternates equal to a headword
		/// collapse into one key.
		/// </summary>
		public int EntryCount => entryToPositionIndex.Count;

		public DatabaseInfo DbInfo
		{
			get { return dbInfo; }
		}

		public static SLTDictionary Get(DatabaseInfo dbInfo)
		{
			return dictionaryCache.Get(dbInfo.Name, name => new SLTDictionary(dbInfo));
		}

		/// <summary>
		/// This is an iterator, so the file check and the read happen only when enumeration starts,
		/// and it rereads the file rather than using a cached instance. Unlike Load, it does not
		/// skip lines that lack a leading backslash or a space.
		/// </summary>
		public static IEnumerable<string> GetWordsInDictionary(DatabaseInfo dbInfo)
		{
			// Access the dictionary and get all of the entries from each dictionary

			if (!dbInfo.ScrText.FileManager.Exists(dbInfo.FileName))
			{
				throw new FileNotFoundException(string.Format("Could not open SLT Dictionary {0}({1})",
					dbInfo.Name, dbInfo.FileName));
			}

			var dictionaryStream = new SLTDictionaryReader(dbInfo.ScrText.FileManager.OpenFileForByteRead(dbInfo.FileName));

			foreach (string line in dictionaryStream.GetDictionaryLines())
			{
				string word;
				if (IsStartDefinition(dbInfo, line, out word) || IsStartAlternateDefinition(line, out word))
				{
					yield return word;
				}
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for an index outside 0..count-1, unlike
		/// GetLinesForEntryIndex, which returns an empty sequence.
		/// </summary>
		public string GetEntryAt(int index)
		{
			return positionIndexToEntry[index];
		}

		/// <summary>
		/// For an alternate form this starts at its main entry's line, so both return the same
		/// block.
		/// </summary>
		public IEnumerable<string> GetLinesForEntryIndex(int entryIndex)
		{
			if (entryIndex < 0 || entryIndex >= fPositions.Count)
				return Enumerable.Empty<string>();

			return GetEntryLines(fPositions[entryIndex]);
		}

		/// <summary>
		/// No bounds check here; lineIndexInEntry is added straight to the entry's start line.
		/// </summary>
		public IEnumerable<string> GetEntryLinesStartingFrom(int entryIndex, int lineIndexInEntry)
		{
			return GetEntryLines(fPositions[entryIndex] + lineIndexInEntry);
		}

		/// <summary>
		/// Returns "" when no reference fields are configured; otherwise each matching line adds a
		/// space and the text after the marker and two further characters.
		/// </summary>
		public string GetReferencesForEntryIndex(int entryIndex)
		{
			if (string.IsNullOrEmpty(dbInfo.ReferenceFields))
				return "";

			int startIndex, endIndex;
			GetEntryBounds(entryIndex, out startIndex, out endIndex);

			// ReferenceFields holds space-separated markers, and each line is tested against every
			// marker, so a line can be appended once for each marker it starts with.
			string[] refMarkers = dbInfo.ReferenceFields.Split(new[] { ' ' },
				StringSplitOptions.RemoveEmptyEntries);

			var references = new StringBuilder();

			for (int curIndex = startIndex; curIndex <= endIndex; curIndex++)
			{
				// Create list of references

				foreach (string marker in refMarkers)
				{
					if (fLines[curIndex].StartsWith(marker, StringComparison.Ordinal))
					{
						references.Append(" ").Append(fLines[curIndex].Substring(marker.Length + 2));
					}
				}
			}
			return references.ToString();
		}

		/// <summary>
		/// A \frm or \num line counts only when at least one character follows the marker and its
		/// space.
		/// </summary>
		public void GetLevelInfoForEntry(int entryIndex, out int level1Count, out int level2Count)
		{
			int startIndex, endIndex;
			GetEntryBounds(entryIndex, out startIndex, out endIndex);

			level1Count = 0;
			level2Count = 0;

			for (int curIndex = startIndex; curIndex <= endIndex; curIndex++)
			{
				if (fLines[curIndex].StartsWith("\\frm ") && fLines[curIndex].Length >= 6)
					level1Count++;

				else if (fLines[curIndex].StartsWith("\\num ") && fLines[curIndex].Length >= 6)
					level2Count++;
			}
		}

		/// <summary>
		/// tReference holds three-digit book, chapter and verse fields, plus an optional two-digit
		/// field at position 9 that is passed on incremented by one. Returns space-separated level
		/// codes of the places in the entry where the encoded reference occurs.
		/// </summary>
		public string GetSubentryFromReference(int entryIndex, string tReference)
		{
			string subentries = "";
			// Convert refs.
			string tRef = "";
			int curBook = int.Parse(tReference.Substring(0, 3));
			int curChapter = int.Parse(tReference.Substring(3, 3));
			int curVerse = int.Parse(tReference.Substring(6, 3));
			int curS;
			if (tReference.Length > 9)
				curS = int.Parse(tReference.Substring(9, 2)) + 1;
			else
				curS = 0;
			modReferences.Encode(dbInfo.ScriptureText, ref tRef, curBook, curChapter, curVerse, 1, curS, 0);
			if ((dbInfo.ScriptureText == "HEB") || (dbInfo.ScriptureText == "ARM"))
			{
				tRef = tRef.Substring(0, 6);
			}

			int startIndex, endIndex;
			GetEntryBounds(entryIndex, out startIndex, out endIndex);

			int count1 = 0;
			int count2 = 0;
			int count3 = 0;

			// Search
			for (int curIndex = startIndex; curIndex <= endIndex; curIndex++)
			{
				// Each level marker restarts the counters below it; a lower level seen first
				// forces the higher counters to 1, so numbering starts at 01.
				if (!string.IsNullOrEmpty(dbInfo.LevelMarker[0]) && fLines[curIndex].StartsWith(dbInfo.LevelMarker[0] + " "))
				{
					// If this is a level one marker
					count1++;
					count2 = 0;
					count3 = 0;
					continue;
				}

				// Check if this is a level two marker
				if (!string.IsNullOrEmpty(dbInfo.LevelMarker[1]) && fLines[curIndex].StartsWith(dbInfo.LevelMarker[1] + " "))
				{
					// Numbering always starts at 01, so if this is level 1 of level 2,
					// then there was not a level 1.
					if (count1 == 0)
						count1 = 1;

					count2++;
					count3 = 0;
					continue;
				}

				// Check if this is a level three marker
				if (!string.IsNullOrEmpty(dbInfo.LevelMarker[2]) && fLines[curIndex].StartsWith(dbInfo.LevelMarker[2] + " "))
				{
					// Numbering always starts at 01, so if this is level 1 and 2,
					// then there was not a level 1.
					if (count1 == 0)
						count1 = 1;

					// Numbering always starts at 01, so if this is level 1 of level 2,
					// then there was not a level 1.
					if (count2 == 0)
						count2 = 1;

					count3++;
					continue;
				}

				// The reference must follow a space in the line, so it will not match text glued
				// to a preceding character.
				if (fLines[curIndex].StartsWith("\\ref "))
				{
					if (fLines[curIndex].Contains(" " + tRef))
					{
						// Example: after one level-one marker and two level-two markers, a
						// matching \ref line yields "0102", while a \crf line under a level-three
						// marker yields a six-digit code such as "010201".
						string tLine = string.Format("{0:00}", count1) + string.Format("{0:00}", count2);
						subentries = subentries + " " + tLine;
					}
				}

				else if (fLines[curIndex].StartsWith("\\crf "))
				{
					if (fLines[curIndex].Contains(" " + tRef))
					{
						string tLine = string.Format("{0:00}", count1) + string.Format("{0:00}", count2) +
							string.Format("{0:00}", count3);
						subentries = subentries + " " + tLine;
					}
				}
			}
			return subentries.Trim();
		}

		/// <summary>
		/// An exact match returns at once; otherwise the result is the last prefix match in
		/// dictionary enumeration order, or -1 if there is none. An empty text is a prefix of every
		/// key.
		/// </summary>
		public int FindFirstMatchingSimplifiedEntryIndex(string text)
		{
			int indexOfPartialMatch = -1;
			foreach (var kvp in simpleEntryToPositionIndex)
			{
				if (kvp.Key.Equals(text))
					return kvp.Value.First();
				if (kvp.Key.StartsWith(text))
					indexOfPartialMatch = kvp.Value.First();
			}
			return indexOfPartialMatch;
		}

		/// <summary>
		/// Same matching as the simplified version, but against the unsimplified headwords.
		/// </summary>
		public int FindMatchingEntryIndex(string text)
		{
			int indexOfPartialMatch = -1;
			foreach (var kvp in entryToPositionIndex)
			{
				if (kvp.Key.Equals(text))
					return kvp.Value.First();
				if (kvp.Key.StartsWith(text))
					indexOfPartialMatch = kvp.Value.First();
			}
			return indexOfPartialMatch;
		}

		/// <summary>
		/// Returns the stored index list itself, not a copy.
		/// </summary>
		public IEnumerable<int> FindMatchingEntryIndexes(string text)
		{
			if (entryToPositionIndex.TryGetValue(text, out var matchingEntries))
			{
				return matchingEntries;
			}
			return Enumerable.Empty<int>();
		}

		/// <summary>
		/// Looks up the simplified key but returns the original headwords of all entries filed
		/// under it.
		/// </summary>
		public IEnumerable<string> FindMatchingEntries(string text)
		{
			if (simpleEntryToPositionIndex.TryGetValue(text, out var matchingEntries))
			{
				return matchingEntries.Select(GetEntryAt);
			}
			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// Scans every line once, gathering level codes for the current entry, and emits that
		/// entry's result when the next key-marker line starts or the input ends. tLEX and tCON are
		/// matched against domain lines, and tSearchString against line text, optionally limited to
		/// one field.
		/// </summary>
		public IEnumerable<SearchResult> SearchDictionary(string tLEX, string tCON, string tSearchString,
			string tField)
		{
			string tWord = string.Empty;
			int curMain = 0;
			int curSub = 0;
			int curSub2 = 0;
			bool tLEXMatch = false;
			var tDomainCodeList = new List<string>();
			var tStringCodeList = new List<string>();
			SearchResult searchResult;

			// FieldLabel and FieldMarker are parallel arrays, so a label is replaced by the marker
			// at the same position; an unknown label is kept and used as a marker.
			if (tField != null && Array.IndexOf(dbInfo.FieldLabel, tField) > -1)
			{
				int index = Array.IndexOf(dbInfo.FieldLabel, tField);
				tField = dbInfo.FieldMarker[index];
			}

			foreach (string line in fLines)
			{
				if (line.StartsWith(dbInfo.KeyMarker + " ", StringComparison.Ordinal))
				{
					// At the first key line the lists are empty, so GetSearchResult returns null
					// and nothing is yielded for the text before the first entry.
					searchResult = GetSearchResult(tLEX, tCON, tSearchString, tWord,
						tDomainCodeList, tStringCodeList);

					if (searchResult != null)
					{
						yield return searchResult;
					}

					tDomainCodeList = new List<string>();
					tStringCodeList = new List<string>();
					// The headword is taken after the first five characters, which assumes a key
					// marker four characters long.
					tWord = line.Substring(5);
					curMain = 0;
					curSub = 0;
					curSub2 = 0;
				}
				else if (!string.IsNullOrEmpty(dbInfo.LevelMarker[0]) && line.StartsWith(dbInfo.LevelMarker[0] + " "))
				{
					curMain++;
					curSub = 0;
					curSub2 = 0;
				}
				else if (!string.IsNullOrEmpty(dbInfo.LevelMarker[1]) && line.StartsWith(dbInfo.LevelMarker[1] + " "))
				{
					if (curMain == 0)
						curMain = 1;
					curSub++;
					curSub2 = 0;
				}
				else if (!string.IsNullOrEmpty(dbInfo.LevelMarker[2]) && line.StartsWith(dbInfo.LevelMarker[2] + " "))
				{
					if (curMain == 0)
						curMain = 1;
					if (curSub == 0)
						curSub = 1;
					curSub2++;
				}

				// This second chain runs on every line, key and level lines included, after the
				// level counters have been updated for that line.
				if (line.StartsWith(dbInfo.DomainMarker[0] + " "))
				{
					// tLEXMatch is reset at each primary domain line, not at new entries, so it
					// gates only the concept lines that follow the last primary domain line.
					tLEXMatch = false;
					if (!string.IsNullOrEmpty(tLEX))
					{
						string tLine = string.Format("{0:00}", curMain) + string.Format("{0:00}", curSub) + string.Format("{0:00}", curSub2);
						if (CheckDomain(line.Substring(5), tLEX))
						{
							if (string.IsNullOrEmpty(tCON))
								tDomainCodeList.Add(tLine);
							else
								tLEXMatch = true;
						}
					}
				}
				else
				{
					// The database named "SDBH" checks \ccn and \con lines against tCON; other
					// databases use DomainMarker[1].
					if (dbInfo.Name == "SDBH" && line.StartsWith("\\ccn "))
					{
						if ((string.IsNullOrEmpty(tLEX) && !string.IsNullOrEmpty(tCON)) ||
							(!string.IsNullOrEmpty(tLEX) && !string.IsNullOrEmpty(tCON) && tLEXMatch))
						{
							string tLine = string.Format("{0:00}", curMain) + string.Format("{0:00}", curSub) + string.Format("{0:00}", curSub2);
							if (CheckDomain(line.Substring(5), tCON))
							{
								tDomainCodeList.Add(tLine);
							}
						}
					}
					else if (dbInfo.Name == "SDBH" && line.StartsWith("\\con "))
					{
						if ((string.IsNullOrEmpty(tLEX) && !string.IsNullOrEmpty(tCON)) ||
							(!string.IsNullOrEmpty(tLEX) && !string.IsNullOrEmpty(tCON) && tLEXMatch))
						{
							string tLine = string.Format("{0:00}", curMain) + string.Format("{0:00}", curSub) + string.Format("{0:00}", curSub2);
							if (CheckDomain(line.Substring(5), tCON))
							{
								tDomainCodeList.Add(tLine);
							}
						}
					}
					else if (dbInfo.Name != "SDBH" && line.StartsWith(dbInfo.DomainMarker[1] + " "))
					{
						if ((string.IsNullOrEmpty(tLEX) && !string.IsNullOrEmpty(tCON)) ||
							(!string.IsNullOrEmpty(tLEX) && !string.IsNullOrEmpty(tCON) && tLEXMatch))
						{
							string tLine = string.Format("{0:00}", curMain) + string.Format("{0:00}", curSub) + string.Format("{0:00}", curSub2);
							if (CheckDomain(line.Substring(5), tCON))
							{
								tDomainCodeList.Add(tLine);
							}
						}
					}
					else if (!line.StartsWith("\\not"))
					{
						// Search for matching strings
						if (tField != null && !string.IsNullOrEmpty(tSearchString))
						{
							// Check if field matches.
							if (line.StartsWith(tField + " ") && line.Contains(tSearchString))
							{
								string tLine = string.Format("{0:00}", curMain) + string.Format("{0:00}", curSub) + string.Format("{0:00}", curSub2);
								tStringCodeList.Add(tLine);
							}
						}
						else if (tField == null && !string.IsNullOrEmpty(tSearchString))
						{
							if (line.Contains(tSearchString))
							{
								string tLine = string.Format("{0:00}", curMain) + string.Format("{0:00}", curSub) + string.Format("{0:00}", curSub2);
								tStringCodeList.Add(tLine);
							}
						}
					}
				}
			}

			searchResult = GetSearchResult(tLEX, tCON, tSearchString, tWord,
				tDomainCodeList, tStringCodeList);

			if (searchResult != null)
			{
				yield return searchResult;
			}
		}

		private void Load()
		{
			if (!dbInfo.ScrText.FileManager.Exists(dbInfo.FileName))
			{
				throw new FileNotFoundException(string.Format("Could not open SLT Dictionary {0}({1})",
					dbInfo.Name, dbInfo.FileName));
			}

			var dictionaryStream = new SLTDictionaryReader(dbInfo.ScrText.FileManager.OpenFileForByteRead(dbInfo.FileName));
			int lastMainEntryIndex = 0;
			entryToPositionIndex.Clear();
			simpleEntryToPositionIndex.Clear();
			fPositions.Clear();

			foreach (string line in dictionaryStream.GetDictionaryLines())
			{
				// Substring(0, 1) is valid because the reader never yields empty lines.
				if (line.Substring(0, 1) == @"\" && line.Contains(" "))
				{
					if (IsStartDefinition(dbInfo, line, out var word))
					{
						positionIndexToEntry.Add(fPositions.Count, word);
						entryToPositionIndex.AddToList(word, fPositions.Count);
						word = Simplify.SimplifyText(dbInfo.KeyLanguage, word);
						simpleEntryToPositionIndex.AddToList(word, fPositions.Count);
						// Recorded before the line is appended, so the value is that key line's
						// own index in fLines.
						fPositions.Add(fLines.Count);
						lastMainEntryIndex = fLines.Count;
					}
					else if (IsStartAlternateDefinition(line, out word))
					{
						positionIndexToEntry.Add(fPositions.Count, word);
						entryToPositionIndex.AddToList(word, fPositions.Count);
						word = Simplify.SimplifyText(dbInfo.KeyLanguage, word);
						simpleEntryToPositionIndex.AddToList(word, fPositions.Count);
						fPositions.Add(lastMainEntryIndex);
					}

					fLines.Add(line);
				}
			}
		}

		/// <summary>
		/// The prefix test uses KeyMarker without a following space, and brackets around the parsed
		/// word are removed.
		/// </summary>
		private static bool IsStartDefinition(DatabaseInfo dbInfo, string tLine, out string tWord)
		{
			tWord = null;
			if (tLine.StartsWith(dbInfo.KeyMarker, StringComparison.Ordinal))
			{
				tWord = SearchModule.ParseSFMLine(tLine, out _);
				if (StringUtils.IsEnclosedInBrackets(tWord))
					tWord = tWord.Substring(1, tWord.Length - 2);
				return true;
			}
			return false;
		}

		private static bool IsStartAlternateDefinition(string tLine, out string tWord)
		{
			tWord = null;
			if (tLine.StartsWith("\\alt ", StringComparison.Ordinal))
			{
				tWord = SearchModule.ParseSFMLine(tLine, out _);
				if (StringUtils.IsEnclosedInBrackets(tWord))
					tWord = tWord.Substring(1, tWord.Length - 2);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Stops at the next key-marker line but not at \alt lines; the first line is always
		/// yielded, even when it is a key line.
		/// </summary>
		private IEnumerable<string> GetEntryLines(int startIndex)
		{
			for (int curIndex = startIndex; curIndex < fLines.Count; curIndex++)
			{
				if (curIndex > startIndex && fLines[curIndex].StartsWith(dbInfo.KeyMarker + " ", StringComparison.Ordinal))
				{
					yield break;
				}

				yield return fLines[curIndex];
			}
		}

		/// <summary>
		/// Skips later entries that share this start line, such as alternates, so the end is the
		/// start of the next distinct block. For example, with fPositions [0, 0, 2], entry 0 gives
		/// start 0 and end 2. The last block ends at the final line.
		/// </summary>
		private void GetEntryBounds(int entryIndex, out int startIndex, out int endIndex)
		{
			startIndex = fPositions[entryIndex];
			int nextIndex = entryIndex + 1;
			while (nextIndex < fPositions.Count && fPositions[nextIndex] == startIndex)
				nextIndex++;
			if (nextIndex < fPositions.Count)
			{
				endIndex = fPositions[nextIndex];
				return;
			}

			endIndex = fLines.Count - 1;
		}

		/// <summary>
		/// The comparison ignores surrounding whitespace and case, using ordinal rules.
		/// </summary>
		private bool CheckDomain(string tLine, string tDomain)
		{
			return tLine.Trim().Equals(tDomain.Trim(), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// With a domain query and a text search, only codes present in both lists count; with only
		/// a domain query, the domain codes; with only a text search, the string codes. Any other
		/// combination returns null.
		/// </summary>
		private SearchResult GetSearchResult(string tLEX, string tCON, string tSearchString,
			string tWord, List<string> tDomainCodeList, List<string> tStringCodeList)
		{
			string tSubentry = "";
			if (!string.IsNullOrEmpty(tLEX) || !string.IsNullOrEmpty(tCON))
			{
				if (tDomainCodeList.Count > 0 && !string.IsNullOrEmpty(tSearchString) && tStringCodeList.Count > 0)
				{
					// they both have results, so we need to check for matches
					List<string> tComparison = CompareCodeLists(tDomainCodeList, tStringCodeList);
					foreach (string tLine in tComparison)
					{
						tSubentry = tSubentry + " " + tLine;
					}

					if (!string.IsNullOrEmpty(tSubentry))
					{
						return new SearchResult(tWord, tSubentry);
					}
				}
			}

			if ((!string.IsNullOrEmpty(tLEX) || !string.IsNullOrEmpty(tCON))
				&& tDomainCodeList.Count > 0 && string.IsNullOrEmpty(tSearchString))
			{
				// they don't have results, so just put what results there are
				foreach (string tLine in tDomainCodeList)
				{
					tSubentry = tSubentry + " " + tLine;
				}

				if (!string.IsNullOrEmpty(tSubentry))
				{
					return new SearchResult(tWord, tSubentry);
				}
			}

			if (string.IsNullOrEmpty(tLEX) && string.IsNullOrEmpty(tCON)
				&& !string.IsNullOrEmpty(tSearchString) && tStringCodeList.Count > 0)
			{
				// they don't have results, so just put what results there are
				foreach (string tLine in tStringCodeList)
				{
					tSubentry = tSubentry + " " + tLine;
				}

				if (!string.IsNullOrEmpty(tSubentry))
				{
					return new SearchResult(tWord, tSubentry);
				}
			}

			return null;
		}

		/// <summary>
		/// Keeps string codes that also occur among the domain codes, in string-list order,
		/// duplicates included.
		/// </summary>
		private static List<string> CompareCodeLists(List<string> tDomainCodeList, List<string> tStringCodeList)
		{
			// Run both coding lists and compare.
			return tStringCodeList.Where(tDomainCodeList.Contains).ToList();
		}
	}

	public sealed class SearchResult
	{
		public readonly string Entry;
		public readonly string Subentry;

		public SearchResult(string entry, string subentry)
		{
			Entry = entry;
			// Trimmed because callers build the subentry with a leading space.
			Subentry = subentry.Trim();
		}
	}

	public static class DictionaryExtensions
	{
		/// <summary>
		/// Adds the item to the key's existing list, or creates a one-item list for a new key.
		/// </summary>
		public static void AddToList<TKey, TValue>(this Dictionary<TKey, List<TValue>> dictionary, TKey key, TValue item)
		{
			if (dictionary.TryGetValue(key, out var list))
			{
				list.Add(item);
				return;
			}
			dictionary[key] = new List<TValue> { item };
		}
	}

	internal class SLTDictionaryReader
	{
		/// <summary>
		/// 1 MiB read per chunk.
		/// </summary>
		private const int kByteBufferLength = 1048576;

		private BinaryReader dictionaryReader;
		private readonly byte[] byteBuffer = new byte[kByteBufferLength];
		/// <summary>
		/// A single decoder is reused across chunks, so a multi-byte character split between two
		/// reads is completed on the next call.
		/// </summary>
		private Decoder utf8Decoder = Encoding.UTF8.GetDecoder();

		internal SLTDictionaryReader(BinaryReader dictionaryReader)
		{
			this.dictionaryReader = dictionaryReader;
		}

		internal IEnumerable<string> GetDictionaryLines()
		{
			// Get lines from the dictionary file
			int curPos = 0;
			string charBuffer = ReadNextChars();
			// The loop continues while unread characters remain or the underlying reader is still
			// open.
			while (curPos < charBuffer.Length || !AllRead)
			{
				// When fewer than half a buffer's length of characters (524,288) remain, the
				// unconsumed tail is kept and the next chunk is appended, so the line scan below
				// sees more text.
				if (charBuffer.Length - curPos < byteBuffer.Length / 2 && !AllRead)
				{
					charBuffer = charBuffer.Substring(curPos) + ReadNextChars();
					curPos = 0;
				}

				// Skip any leading whitespace or UTF-8 BOM
				while (curPos < charBuffer.Length && (char.IsWhiteSpace(charBuffer[curPos]) || charBuffer[curPos] == '\uFEFF'))
					curPos++;
				int lineStartPos = curPos;
				while (curPos < charBuffer.Length && charBuffer[curPos] != '\r' && charBuffer[curPos] != '\n')
					curPos++;

				string nextLine = charBuffer.Substring(lineStartPos, curPos - lineStartPos).TrimEnd();
				if (nextLine != "")
					yield return nextLine;
			}
		}

		private string ReadNextChars()
		{
			int readCount = dictionaryReader.Read(byteBuffer, 0, kByteBufferLength);
			bool allRead = false;
			// A read shorter than the buffer is treated as the end: the reader is closed and the
			// decoder is told to flush any pending bytes.
			if (readCount != kByteBufferLength)
			{
				dictionaryReader.Close();
				dictionaryReader = null;
				allRead = true;
			}
			int charCount = utf8Decoder.GetCharCount(byteBuffer, 0, readCount, allRead);
			char[] charBuffer = new char[charCount];
			utf8Decoder.GetChars(byteBuffer, 0, readCount, charBuffer, 0, allRead);

			return new string(charBuffer);
		}

		/// <summary>
		/// True once ReadNextChars has closed and released the reader.
		/// </summary>
		private bool AllRead => dictionaryReader == null;
	}
}

using System;
using System.Collections.Generic;
using ConcordanceTool.Data;
using CBUtilities;
using CBUtilities.Data;
using System.Drawing;
using System.IO;

namespace ConcordanceTool.CutStrings
{
	internal class CutWordAnalyzer
	{
		private Concordance conc;
		private TextSource textSource;
		Dictionary<String, WordCutCounts> wordDataDict;

		/// <summary>
		/// Constructor.
		/// </summary>
		public CutWordAnalyzer(Concordance conc, TextSource textSource)
		{
			this.conc = conc;
			this.textSource = textSource;
			wordDataDict = new Dictionary<string, WordCutCounts>();
		}

		/// <summary>
		/// Generate a CutWordData file that can be used to analyze topics.
		/// </summary>
		public CutWordData GenerateCutWordData()
		{
			CutWordData cwData = new CutWordData();
			foreach (WordCutCounts data in wordDataDict.Values)
			{
				// Use beta distribution to get an estimnate of the expected values.
				double sb = ((double)data.SB + 1) / ((double)data.SA + (double)data.SB + 2);
				double sa = ((double)data.SA + 1) / ((double)data.SA + (double)data.SB + 2);
				double eb = ((double)data.EB + 1) / ((double)data.EA + (double)data.EB + 2);
				double ea = ((double)data.EA + 1) / ((double)data.EA + (double)data.EB + 2);
				cwData.CutWords.Add(data.Word, new CutWord(data.Word, sb, sa, eb, ea));
			}
			return cwData;
		}

		/// <summary>
		/// Report all data to the given text file.
		/// </summary>
		public void DumpData(String path)
		{
			StreamWriter writer = new StreamWriter(path);
			writer.WriteLine("Word,SB,SA,EB,EA");
			foreach (WordCutCounts data in wordDataDict.Values)
			{
				writer.WriteLine("{0},{1},{2},{3},{4}", data.Word, data.SB, data.SA, data.EB, data.EA);
			}
			writer.Close();
		}

		/// <summary>
		/// Include this entry in statistical analysis of cut word data.
		/// </summary>
		public void AnalyzeEntry(ConcEntry entry)
		{
			// Only entries that have a cut add to the statistics.
			if (entry.CutStart == ConcEntry.None)
				return;

			String verse = textSource.GetVerse(entry.VerseRef);
			CharacterRange[] ranges = textSource.GetWordRanges(entry.VerseRef);

			String word;
			WordCutCounts wordData;

			// Look before start break and include that.
			word = FindWordBefore(verse, ranges, entry.CutStart);
			if (word != null)
			{
				if (!wordDataDict.TryGetValue(word, out wordData))
				{
					wordData = new WordCutCounts(word);
					wordDataDict.Add(word, wordData);
				}
				// The word before the start break lies outside the cut, so it counts toward SA,
				// which the cutter reads as the word before a start break.
				wordData.SA++;
			}

			// Look after start break and include that.
			word = FindWordAfter(verse, ranges, entry.CutStart);
			if (word != null)
			{
				if (!wordDataDict.TryGetValue(word, out wordData))
				{
					wordData = new WordCutCounts(word);
					wordDataDict.Add(word, wordData);
				}
				// The word after the start break opens the cut and counts toward SB.
				wordData.SB++;
			}

			// Look before end break and include that.
			word = FindWordBefore(verse, ranges, entry.CutStart + entry.CutLen); 
			if (word != null)
			{
				if (!wordDataDict.TryGetValue(word, out wordData))
				{
					wordData = new WordCutCounts(word);
					wordDataDict.Add(word, wordData);
				}
				// The word before the end break closes the cut and counts toward EA.
				wordData.EA++;
			}

			// Look after end break and include that.
			word = FindWordAfter(verse, ranges, entry.CutStart + entry.CutLen);
			if (word != null)
			{
				if (!wordDataDict.TryGetValue(word, out wordData))
				{
					wordData = new WordCutCounts(word);
					wordDataDict.Add(word, wordData);
				}
				// The word after the end break lies outside the cut and counts toward EB.
				wordData.EB++;
			}
		}

		/// <summary>
		/// Find the word before the given index.
		/// </summary>
		private String FindWordBefore(String verseStr, CharacterRange[] wordRanges, int index)
		{
			for (int i = wordRanges.Length - 1; i >= 0; i--)
			{
				// Picks the last word starting before the index, even if it runs past it. Word
				// ranges must be sorted ascending.
				if (wordRanges[i].First < index)
					return verseStr.Substring(wordRanges[i].First, wordRanges[i].Length).ToLower(IndexData.CultureInfo);
			}
			return null;
		}
		/// <summary>
		/// Find the word after the given index.
		/// </summary>
		private String FindWordAfter(String verseStr, CharacterRange[] wordRanges, int index)
		{
			for (int i = 0; i < wordRanges.Length; i++)
			{
				// Uses >=, so a word starting exactly at the index is included.
				if (wordRanges[i].First >= index)
					return verseStr.Substring(wordRanges[i].First, wordRanges[i].Length).ToLower(IndexData.CultureInfo);
			}
			return null;
		}
	}

	internal class WordCutCounts
	{
		/// <summary>
		/// The word string.
		/// </summary>
		public String Word;
		/// <summary>
		/// The frequency that the first break (in a cut string) occurs before this string.
		/// </summary>
		public int SB;
		/// <summary>
		/// The frequency that the first break (in a cut string) occurs after this string.
		/// </summary>
		public int SA;
		/// <summary>
		/// The frequency that the last break (in a cut string) occurs before this string.
		/// </summary>
		public int EB;
		/// <summary>
		/// The frequency that the last break (in a cut string) occurs after this string.
		/// </summary>
		public int EA;

		public WordCutCounts(String word)
		{
			this.Word = word;
		}
	}
}

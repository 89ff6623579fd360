using System;
using System.Collections.Generic;
using System.Drawing;
using ConcordanceTool.Data;
using CBUtilities;
using CBUtilities.Data;

namespace ConcordanceTool.CutStrings
{
	/// <summary>
	/// Find the ideal cut string from the cut word data.
	/// </summary>
	internal class AutoStringCutter
	{
		private Concordance conc;
		private UniscribeMeasurer measurer;
		private TextSource textSource;
		private Font entrySelectionFont;
		private Font entryContextFont;
		private PunctuationData puncData;
		private CutWordData cutWordData;

		/// <summary>
		/// Constructor.
		/// </summary>
		public AutoStringCutter(Concordance conc, TextSource textSource, PunctuationData puncData)
		{
			this.conc = conc;
			this.textSource = textSource;
			this.puncData = puncData;
			this.cutWordData = null;
			this.measurer = new UniscribeMeasurer();
			this.entrySelectionFont = conc.Format.EntrySelectionFont;
			this.entryContextFont = conc.Format.EntryContextFont;
		}

		public CutWordData CutWordData
		{
			get { return cutWordData; }
			set { cutWordData = value; }
		}

		/// <summary>
		/// Find the ideal cut string for the given entry.
		/// </summary>
		public bool CutEntry(ConcEntry entry, double minScore)
		{
			// An entry with no selection (SelStart of -1) is never cut, and its cut fields are
			// left as they were.
			if (entry.SelStart == ConcEntry.None)
				return false;

			string verseStr = textSource.GetVerse(entry.VerseRef);
			List<Breakpoint> breaksBefore = new List<Breakpoint>();
			List<Breakpoint> breaksAfter = new List<Breakpoint>();

			// Adds the "outside" break at the first non-space character, so leading spaces are
			// never part of a cut. If the verse is all spaces up to the selection, the break lands
			// at SelStart.
			for (int i = 0; i < verseStr.Length; i++)
			{
				if (!Char.IsWhiteSpace(verseStr[i]) || i >= entry.SelStart)
				{
					breaksBefore.Add(new Breakpoint(i, 1.0, true));
					break;
				}
			}
			// Mirror of the loop above: the end break goes just past the last non-space character,
			// but never before the end of the selection.
			for (int i = verseStr.Length; i > 0; i--)
			{
				if (!Char.IsWhiteSpace(verseStr[i - 1]) || i <= entry.SelStart + entry.SelLen)
				{
					breaksAfter.Add(new Breakpoint(i, 1.0, true));
					break;
				}
			}

			// Punctuation is searched only outside the selection, so no break can fall inside the
			// selected word.
			string verseBefore = verseStr.Substring(0, entry.SelStart);
			string verseAfter = verseStr.Substring(entry.SelStart + entry.SelLen);
			foreach (PunctuationMark mark in puncData.Marks)
			{
				breaksBefore.AddRange(FindBreakpointsInString(verseBefore, 0, mark, true));
				// After-text indices are relative to verseAfter, so the selection end is passed as
				// the offset to turn them back into verse indices.
				breaksAfter.AddRange(FindBreakpointsInString(verseAfter, entry.SelStart + entry.SelLen, mark, false));
			}

			if (cutWordData != null)
			{
				CharacterRange[] wordRanges = textSource.GetWordRanges(entry.VerseRef);
				// Word breaks get a weight of 0.625 and a default score of 0.5. That makes them
				// worth at most 0.625, always below a whole-sentence mark (1.0) or the outside
				// breaks.
				AddCutWordBreakpoints(entry, verseStr, wordRanges, 0.625, 0.5, breaksBefore, breaksAfter);
			}

			// FindBestCut walks these lists outward from the selection, so they must be sorted by
			// index first.
			breaksBefore.Sort();
			breaksAfter.Sort();

			return FindBestCut(entry, verseStr, minScore, breaksBefore, breaksAfter);
		}

		/// <summary>
		/// Break the input string into strings, then add breakpoints between every word.
		/// </summary>
		private void AddCutWordBreakpoints(ConcEntry entry, string entryStr, CharacterRange[] wordRanges,
			double wordPenalty, double wordDefaultScore, List<Breakpoint> breaksBefore, List<Breakpoint> breaksAfter)
		{
			for (int i = 0; i < wordRanges.Length; i++)
			{
				// Only words starting at or before the selection get a start break. The selected
				// word itself gets one at SelStart.
				if (wordRanges[i].First > entry.SelStart)
					break;

				double scoreA = wordDefaultScore, scoreB = wordDefaultScore;
				if (i > 0)
				{
					string prevWord = entryStr.Substring(wordRanges[i - 1].First, wordRanges[i - 1].Length).ToLower(IndexData.CultureInfo);
					CutWord word;
					if (cutWordData.CutWords.TryGetValue(prevWord, out word))
						scoreA = word.SA;
				}

				{
					string word = entryStr.Substring(wordRanges[i].First, wordRanges[i].Length).ToLower(IndexData.CultureInfo);
					CutWord cutWord;
					if (cutWordData.CutWords.TryGetValue(word, out cutWord))
						scoreB = cutWord.SB;
				}

				// The word after the break counts three times as much as the word before it. For
				// example, SA 0.2 and SB 0.6 give (0.2 + 1.8) / 4 * 0.625 = 0.3125.
				breaksBefore.Add(new Breakpoint(wordRanges[i].First, Limit((scoreA + scoreB * 3) / 4 * wordPenalty), false));
			}

			// And the same thing reversed...
			for (int i = wordRanges.Length - 1; i >= 0; i--)
			{
				// Only words ending at or after the selection end get an end break.
				if (wordRanges[i].First + wordRanges[i].Length < entry.SelStart + entry.SelLen)
					break;

				double scoreA = wordDefaultScore, scoreB = wordDefaultScore;
				string word = entryStr.Substring(wordRanges[i].First, wordRanges[i].Length).ToLower(IndexData.CultureInfo);
				CutWord cutWord;
				if (cutWordData.CutWords.TryGetValue(word, out cutWord))
					scoreA = cutWord.EA;

				if (i < wordRanges.Length - 1)
				{
					string nextWord = entryStr.Substring(wordRanges[i + 1].First, wordRanges[i + 1].Length).ToLower(IndexData.CultureInfo);
					if (cutWordData.CutWords.TryGetValue(nextWord, out cutWord))
						scoreB = cutWord.EB;
				}

				// Here the word before the break counts three times, mirroring the start-break
				// formula.
				breaksAfter.Add(new Breakpoint(wordRanges[i].First + wordRanges[i].Length, Limit((scoreA * 3 + scoreB) / 4 * wordPenalty), false));
			}
		}

		/// <summary>
		/// Clamps a score to the range 0 to 1.
		/// </summary>
		private double Limit(double x)
		{
			if (x > 1.0)
				return 1.0;
			if (x < 0.0)
				return 0.0;
			return x;
		}

		/// <summary>
		/// Search for the "best" cut in this entry.
		/// </summary>
		private bool FindBestCut(ConcEntry entry, string entryStr, double minScore, List<Breakpoint> breaksBefore,
			List<Breakpoint> breaksAfter)
		{
			// Measure the selection length.
			double selLength = measurer.MeasureString(
				entryStr.Substring(entry.SelStart, entry.SelLen), entrySelectionFont);
			// The length available for context stuff.
			double lengthLeft = conc.Format.CutStringWidth - selLength;

			// RULE #2: Shrink a line to add new text. Here, I take (as many) breakpoints as possible at the beginning of the selection.
			// (as many as possible while conforming to RULE #1 - contiguous)
			List<Breakpoint> goodBeforeBreaks = new List<Breakpoint>();
			// Walks from the break nearest the selection outward and stops at the first one that
			// is too wide. Farther breaks can only be wider, so the accepted breaks stay
			// contiguous.
			for (int i = breaksBefore.Count - 1; i >= 0; i--)
			{
				// Check that the distance works.
				double distance = measurer.MeasureString(
					entryStr.Substring(breaksBefore[i].Index, entry.SelStart - breaksBefore[i].Index), entryContextFont);
				if (distance > lengthLeft)
					break;
				// The distance is stored on the shared Breakpoint object, so it holds the value
				// from the last measurement.
				breaksBefore[i].Distance = distance;
				goodBeforeBreaks.Add(breaksBefore[i]);
			}

			// RULE #2
			// Go to the end of the selection, and take as many breakpoints as possible at the end of the line.
			List<Breakpoint> goodAfterBreaks = new List<Breakpoint>();
			for (int i = 0; i < breaksAfter.Count; i++)
			{
				// Check that the distance works.
				double distance = measurer.MeasureString(
					entryStr.Substring(entry.SelStart + entry.SelLen, breaksAfter[i].Index - (entry.SelStart + entry.SelLen)), entryContextFont);
				if (distance > lengthLeft)
					break;
				breaksAfter[i].Distance = distance;
				goodAfterBreaks.Add(breaksAfter[i]);
			}				

			// Find the combination of breaks that result in the smallest skew.
			// Skew is the length of the line (selection and before and after context) divided by the max width
			// of the line.  The skew is a multiplier to the breakpoint scores.
			Breakpoint bestBefore = null, bestAfter = null;
			double bestGoodness = 0.0;
			foreach (Breakpoint before in goodBeforeBreaks)
			{
				foreach (Breakpoint after in goodAfterBreaks)
				{
					// Skew is the fraction of the target width that is filled. For example, 200 +
					// 100 + 150 against a width of 600 gives 0.75.
					double skew = (selLength + before.Distance + after.Distance) / conc.Format.CutStringWidth;
					if (skew > 1.0)		// Is this combination too wide? Skip it.
						continue;
					// RULE set #2: these two rules improve typical results, although the strings are no
					// longer as justified.
					if (before.Outside && after.Outside)
						// Both breakpoints are actually selection (or word) beakpoints, so this gets the
						// max score.
						skew = 1.0;
					// Combinations filling under half the width are skipped outright, unless both
					// breaks are outside breaks, which set skew to 1 just above.
					if (skew < 0.5)		// Below 1/2 of the possible width, the line width score decreases.
						continue;
					double goodness = before.Goodness * after.Goodness * skew;
					if (goodness > bestGoodness)
					{
						bestGoodness = goodness;
						bestBefore = before;
						bestAfter = after;
					}
				}
			}

			// bestAfter is still null when every combination was too wide, too narrow, or scored
			// 0.
			if (bestAfter == null)
				return false;

			// Apply the changes for this result.
			if (bestGoodness > minScore)
			{
				entry.CutStart = bestBefore.Index;
				entry.CutLen = bestAfter.Index - bestBefore.Index;
				entry.CutQuality = bestGoodness;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Find all of the instances of the given punctuation mark in the given string.
		/// </summary>
		private List<Breakpoint> FindBreakpointsInString(string str, int startIndex, PunctuationMark mark, bool before)
		{
			// Find indices of instances.
			List<Breakpoint> markInstances = new List<Breakpoint>();
			int prevIndex = 0, index = 0;
			while (prevIndex < str.Length && index > -1)
			{
				index = str.IndexOf(mark.Mark, prevIndex);
				if (index == -1)
					break;
				int pos;
				// Depending on the mark type and which side of the selection it is on, the break
				// goes after the whole mark (spaces included) or at the mark's start.
				if ((before && (mark.Type == PuncType.Inside || mark.Type == PuncType.After))
					|| (!before && (mark.Type == PuncType.Outside || mark.Type == PuncType.After)))
				{
					pos = index + startIndex + mark.Mark.Length;
				}
				else
				{
					pos = index + startIndex;
				}
				// Breaks are snapped to word edges: forward past spaces on the start side, back
				// before spaces on the end side.
				if (before)
				{
					// Move to the beginning of the next word.
					while (pos - startIndex < str.Length && Char.IsWhiteSpace(str[pos - startIndex]))
						pos++;
				}
				else
				{
					// Move to the end of the prev word.
					while (pos - startIndex > 0 && Char.IsWhiteSpace(str[pos - startIndex - 1]))
						pos--;
				}
				markInstances.Add(new Breakpoint(pos, mark.Goodness, false));
				// The search resumes after the mark, so overlapping matches are not found. A mark
				// with an empty string would keep finding index 0 and never advance.
				prevIndex = index + mark.Mark.Length;
			}

			return markInstances;
		}

		/// <summary>
		/// Breakpoint of some sort.
		/// </summary>
		private class Breakpoint : IComparable
		{
			/// <summary>
			/// The index in the string in which to Break.
			/// </summary>
			public int Index;
			/// <summary>
			/// The relative quality of this breakpoint.  Is it punctuation? or whitespace?  Where did
			/// it occur?
			/// </summary>
			public double Goodness;
			/// <summary>
			/// The total distance from the selection start to the other end of the cut string.
			/// </summary>
			public double Distance;
			/// <summary>
			/// true if this break is just outside of the selection that should be around the cut string.
			/// false if this break is in the middle somewhere.
			/// </summary>
			public bool Outside;

			public Breakpoint(int index, double goodness, bool outside)
			{
				this.Index = index;
				this.Goodness = goodness;
				this.Outside = outside;
			}

			/// <summary>
			/// Necesary for the sort function to work.
			/// </summary>
			public int CompareTo(object obj)
			{
				// Breakpoints sort by index only. Ties keep no defined order, since List.Sort is
				// not stable.
				if (obj is Breakpoint)
					return this.Index.CompareTo(((Breakpoint)obj).Index);
				else
					throw new ArgumentException();
			}
		}
	}
}

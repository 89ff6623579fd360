using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace PtxUtils
{
	/// <summary>
	/// This class is passed all the necessary information to make evaluations of potential positions to put
	/// text. This information would include the before and after context, the selection, the current text,
	/// and where the text is to be inserted. The return is either the found position, or if can't find a
	/// match one of two well denoted values.
	/// </summary>
	internal class DataBoundContextMatcher
	{
		#region Data Members

		/// <summary>
		/// Hold on to these values only for debugging purposes. It isn't clean to have to hold these values
		/// when they are really copies of the mutable values of currentText, etc.
		/// </summary>
		private readonly string debugCurrentText;
		private readonly string debugContextBefore;
		private readonly string debugSelection;
		private readonly string debugContextAfter;
		private readonly int debugPositionBefore;
		bool[] debugOkay;

		protected string currentText;
		protected string contextBefore;
		protected string selection;
		protected string contextAfter;
		protected bool[] okay;
		protected readonly bool maintainWordBoundaries;
		protected readonly bool adjustForDuplicateSpaces;
		protected readonly bool allowAtEndOfEditableText;
		protected int positionBefore;
		int positionAfter;

		protected int margin;
		int normalizeAdjustment;
		protected int[] reverseIndex;
		const int idealContextLength = 10;
		int textLength;
		int[] scoresBefore;
		int[] scoresBeforeContext;
		int[] scoresAfter;
		int[] scoresAfterContext;
		int[] scores;
		int bestScore;
		int neededMatchScore;
		int[,] matchingScoreMemory;

		const int contextBeforeWeight = 1 * 10000;
		const int contextAfterWeight = 2 * 10000;
		const int selectionWeight = 4 * 10000;
		const int perfectMatch = (contextBeforeWeight + contextAfterWeight + selectionWeight) * 50;
		const int halfPerfectMatch = perfectMatch / 2;
		#endregion // Data Members

		#region Constructor
		public DataBoundContextMatcher(string currentText, string contextBefore, string selection, string contextAfter,
			bool[] okay, bool maintainWordBoundaries, bool adjustForDuplicateSpaces, bool allowAtEndOfEditableText, int positionBefore)
		{
			debugCurrentText = this.currentText = currentText;
			debugContextBefore = this.contextBefore = contextBefore;
			debugSelection = this.selection = selection;
			debugContextAfter = this.contextAfter = contextAfter;
			debugOkay = this.okay = okay;
			debugPositionBefore = this.positionBefore = positionBefore;
			this.maintainWordBoundaries = maintainWordBoundaries;
			this.adjustForDuplicateSpaces = adjustForDuplicateSpaces;
			this.allowAtEndOfEditableText = allowAtEndOfEditableText;
		}
		#endregion // Constructor

		#region Methods

		internal string DebugInformation
		{
			get
			{
				return "Current = " + debugCurrentText +
					"; Before = " + debugContextBefore +
					"; Selection = " + debugSelection +
					"; After = " + debugContextAfter +
					"; Position = " + debugPositionBefore +
					"; Okay = " + (debugOkay == null ? "null" : String.Join("", debugOkay.Select(b => b ? "T" : "F"))) +
					"; MaintainWordBoundaries = " + maintainWordBoundaries;
			}
		}

		private void MatchingScoreCalculations(string context, string current)
		{
#if DEBUG
			int startTicks = Environment.TickCount;
#endif
			int cMatching = context.Length;
			int cCurrent = current.Length;

			if (matchingScoreMemory == null)
			{
				matchingScoreMemory = new int[2, Math.Max(Math.Max(2 * (contextBefore.Length + 1), 3 * selection.Length),
					2 * (contextAfter.Length + 1))];
			}

			// Set up the trivial values:
			for (int i = 0; i <= cCurrent; i++)
				matchingScoreMemory[0, i] = 2 * (cMatching - i);

			for (int i = 1; i <= cMatching; i++)
			{
				int iCur = i % 2;	// 0 or 1
				int iPrev = 1 - iCur;   // 1 or 0
				matchingScoreMemory[iCur, 0] = 2 * (cMatching - i);
				char contextChar = context[i - 1];
				for (int j = 1; j <= cCurrent; j++)
				{
					if (contextChar == current[j - 1])
						matchingScoreMemory[iCur, j] = matchingScoreMemory[iPrev, j-1];
					else
						matchingScoreMemory[iCur, j] = Math.Max(Math.Max(matchingScoreMemory[iCur, j - 1] - 2, matchingScoreMemory[iPrev, j - 1] - 3),
							matchingScoreMemory[iPrev, j] - 2);
				}
			}
#if DEBUG
			int totalTicks = Environment.TickCount - startTicks;
			Debug.WriteLine("ContextMatcher.MatchingScoreCalculations took " + totalTicks + " for matching |" + context +
				"| in |" + current + "|");
#endif
		}

		/// <summary>
		/// Calculate a matching score for the specified context and current string. Based on the "edit distance" algorithm.
		/// Find the shortest distance between the context and current strings. The matching score is the negation of this distance.
		/// But to make things more interesting, we will give 2 penalty points for either insertions or deletions, and 3 penalty
		/// points for substitutions. Also we will scale the result so that a perfect match among the min(context.Length, current.Length)
		/// will return a score of 50 (the max match score possible). A perfect match would have a shortest distance of zero.
		/// </summary>
		protected int MatchingScore(string context, string current)
		{
			if (context.Length == 0)
				return 0;
			int cMatching = context.Length;
			int cCurrent = current.Length;

			MatchingScoreCalculations(context, current);
			int bestScore = matchingScoreMemory[cMatching % 2, cCurrent];
			return 50 * bestScore / cMatching;
		}

		protected int RangeMatchingScore(string context, string current)
		{
			if (context.Length == 0)
				return 0;
			int cMatching = context.Length;
			int cCurrent = current.Length;

			MatchingScoreCalculations(context, current);
			int bestScore = matchingScoreMemory[cMatching % 2, cCurrent];
			for (int i = 0; i < cCurrent; i++)
				if (bestScore < matchingScoreMemory[cMatching % 2, i])
					bestScore = matchingScoreMemory[cMatching % 2, i];
			return 50 * bestScore / cMatching;
		}

		/// <summary>
		/// Calculates the maximum matching score of two strings by comparing (contextLength - |contextLength - currentLength|)
		/// to contextLength. More or less this means that if currentLength is greater than contextLength, the wrong characters
		/// could be deleted at the end. If currentLength is less than contextLength the wrong characters could be inserted at
		/// the end.
		/// </summary>
		protected static int MaxMatchingScore(int contextLength, int currentLength)
		{
			if (contextLength == 0)
				return 0;
			return 100 * (contextLength - Math.Abs(contextLength - currentLength)) / contextLength;
		}

		private void CalculatePositionScores()
		{
			// Start the score at 1 million.
			int score = perfectMatch / 7;	// 1000000;
			int scoreLoss = score;
			bool done = false;
			for (int i = 0; !done; i++)
			{
				done = true;
				if (positionBefore - i >= 0)
				{
					done = false;
					scoresBefore[positionBefore - i] = score - scoreLoss;
				}
				if (positionBefore + i <= textLength)
				{
					done = false;
					scoresBefore[positionBefore + i] = score - scoreLoss;
				}
				if (positionAfter - i >= 0)
				{
					done = false;
					scoresAfter[positionAfter - i] = score - scoreLoss;
				}
				if (positionAfter + i <= textLength)
				{
					done = false;
					scoresAfter[positionAfter + i] = score - scoreLoss;
				}
				// Each step away from the positions posits a score that is 63/64ths of the previous score.
				score -= score >> 6;
			}
			for (int i = 0; i <= textLength; i++)
				scores[i] = 0;
		}

		private void CalculateContextBeforeScores()
		{
			if (contextBefore.Length > 0)
			{
#if DEBUG
				int totalTicks = Environment.TickCount;
#endif
				// Try all the possibilities of where to match the context before.
				int last = textLength;
				// Optimization to only try ending of the contextBeforeSubstring one character past the trailing padding.
				if (contextBefore[0] == '\0')
					for (; last > 0 && currentText[last - 1] == '\0'; last--)
						;
				string searchString = new string(Enumerable.Reverse(contextBefore.ToCharArray()).ToArray());
				StringBuilder current = new StringBuilder(new string(Enumerable.Reverse(currentText.Substring(0, contextBefore.Length - 1).ToCharArray()).ToArray()));
				for (int i = contextBefore.Length; i <= last; i++)
				{
					if (scoresBefore[i] + halfPerfectMatch > 0)
					{
						current.Insert(0, currentText[i - 1]);
						if (current.Length > 2 * contextBefore.Length)
							current.Remove(2 * contextBefore.Length, 1);
						scores[i] = Math.Max(scores[i], contextBeforeWeight * RangeMatchingScore(searchString, current.ToString()));
					}
				}
#if DEBUG
				totalTicks = Environment.TickCount - totalTicks;
				Debug.WriteLine("ContextMatcher.CalculateContextBeforeScores() took " + totalTicks +
					" for matching |" + searchString + "| for |" + currentText + "| for |" + current + "|");
#endif
			}
		}

		private void SlurScoresRight() // move matches into "empty space" between contextBefore and selection
		{
			int slurScore = 0;
			for (int i = 0; i <= textLength; i++)
			{
				if (slurScore < scores[i])
					slurScore = scores[i];
				scoresBefore[i] += slurScore;
				scoresBeforeContext[i] = slurScore;
				scores[i] = 0;
				slurScore = slurScore * 2 / 3;
			}
		}

		private void CalculateContextAfterScores()
		{
			if (contextAfter.Length > 0)
			{
				int first = 0;
				// Optimization to only try starting of the contextBeforeSubstring one character before the leading padding.
				if (contextAfter[contextAfter.Length - 1] == '\0')
					for (; first < textLength && currentText[first] == '\0'; first++)
						;
#if DEBUG
				int totalTicks = Environment.TickCount;
#endif
				for (int i = first; i <= textLength; i++)
				{
					if (scoresAfter[i] + halfPerfectMatch > 0)
					{
						int after = 2 * contextAfter.Length;
						if (after + i > textLength)
							after = textLength - i;
						scores[i] = Math.Max(scores[i], contextAfterWeight * RangeMatchingScore(contextAfter, currentText.Substring(i, after)));
					}
				}
#if DEBUG
				totalTicks = Environment.TickCount - totalTicks;
				Debug.WriteLine("ContextMatcher.CalculateContextAfterScores() took " + totalTicks + " for matching |" +
					contextAfter + "| for |" + currentText);
#endif
			}
		}

		private void SlurScoresLeft() // move matches into "empty space" between selection and contextAfter
		{
			int slurScore = 0;
			for (int i = textLength; i >= 0; i--)
			{
				if (selection == "")
				{
					scoresAfter[i] += scores[i];
					scoresAfterContext[i] = scores[i];
				}
				else
				{
					if (slurScore < scores[i])
						slurScore = scores[i];
					scoresAfter[i] += slurScore;
					scoresAfterContext[i] = slurScore;
					slurScore = slurScore * 2 / 3;
				}
			}
		}

		private void KeepIfBetter(int potentialPositionBefore, int potentialPositionAfter)
		{
			int cActual = potentialPositionAfter - potentialPositionBefore;
			// If we got an actual something like "melons" in for an expected "melon", then we won't try to find this as a possible match.
			// It wasn't a large enough gousty to think that it would be such a close match. 3 is a random guess at this point, and could
			// be adjusted up or down.
			if (cActual > 3 * selection.Length)
				return;
			int currentScore = selectionWeight * MaxMatchingScore(selection.Length, cActual);
			// See if the current score could possibly be larger than the best score.
			if (scoresBefore[potentialPositionBefore] + scoresAfter[potentialPositionAfter] + currentScore > bestScore &&
				scoresBeforeContext[potentialPositionBefore] + scoresAfterContext[potentialPositionAfter] + currentScore >= neededMatchScore)
			{
				// The best possible score is good enough to do the following more time consuming detailed score:
				currentScore = selectionWeight * MatchingScore(selection, currentText.Substring(potentialPositionBefore, cActual));
				int score = currentScore + scoresBefore[potentialPositionBefore] + scoresAfter[potentialPositionAfter];
				if (score > bestScore &&
					scoresBeforeContext[potentialPositionBefore] + scoresAfterContext[potentialPositionAfter] + currentScore >= neededMatchScore)
				{
					bestScore = score;
					positionBefore = potentialPositionBefore;
					positionAfter = potentialPositionAfter;
				}
			}
		}

		private void LookForExactSelectionMatches()
		{
			// If the selection is not empty see if we can find an exact match with the current text:
			if (selection != "")
			{
				// Look for all places that the selection occurs.
				int indexOf = currentText.IndexOf(selection, StringComparison.Ordinal);
				while (indexOf >= 0)
				{
					if (okay[indexOf] && okay[indexOf + selection.Length])
					{
						KeepIfBetter(indexOf, indexOf + selection.Length);
					}

					indexOf = currentText.IndexOf(selection, indexOf + 1, StringComparison.Ordinal);
				}
			}
		}

		private void LookForEqualLengthSelectionMatches()
		{
			// For all the possible positions where the selection might be inserted:
			for (int before = 0; before <= textLength - selection.Length; before++)
			{
				// With the selection the same length as the current, we really don't need to worry if that is a
				// viable option, since the scores are dependent primarily on the length of the selection. But we
				// will place the selection on "okay" boundaries, which is reasonable.
				if (!okay[before])
					continue;

				int after = before + selection.Length;
				while (!okay[after])
				{
					after--;
				}
				KeepIfBetter(before, after);
			}
		}

		private void LookForEqualLengthSelectionMatches(int[] sweetSpotsBefore, int[] sweetSpotsAfter)
		{
			for (int i = 0; i < sweetSpotsBefore.Length; i++)
			{
				int before = sweetSpotsBefore[i];
				int after = before + selection.Length;
				// If the selection is placed just before the selection match, then find the first okay location after the selection.
				if (okay[before])
				{
					while (after > textLength || !okay[after])
					{
						after--;
					}
					KeepIfBetter(before, after);
				}

				after = sweetSpotsAfter[i];
				before = after - selection.Length;
				// If the selection is placed just after the selection match, then find the first okay location before the selection.
				if (okay[after])
				{
					while (before < 0 || !okay[before])
					{
						before++;
					}
					KeepIfBetter(before, after);
				}
			}
		}

		private void LookForAnyLengthSelectionMatches()
		{
			for (int before = 0; before <= textLength; before++)
			{
				if (!okay[before])
					continue;
				for (int i = 0; i < 2 * selection.Length; i++)
				{
					if (before + i > textLength)
						break;
					if (okay[before + i])
					{
						KeepIfBetter(before, before + i);
					}
				}
			}
		}

		private void LookForAnyLengthSelectionMatches(int[] sweetSpotsBefore, int[] sweetSpotsAfter)
		{
			for (int i = 0; i < sweetSpotsBefore.Length; i++)
			{
				int maxCeiling = sweetSpotsBefore[i] + 2 * selection.Length;

				for (int j = 0; j < sweetSpotsAfter.Length; j++)
				{
					if (sweetSpotsBefore[i] <= sweetSpotsAfter[j] && sweetSpotsAfter[j] <= maxCeiling)
					{
						KeepIfBetter(sweetSpotsBefore[i], sweetSpotsAfter[j]);
					}
				}
			}
		}

		int[] SweetSpots(int[] selectionScores, int[] contextScores, int textLength)
		{
			Dictionary<int, int> spots = new Dictionary<int, int>();
			for (int i = 0; i <= textLength; i++)
			{
				if (okay[i])
					spots.Add(i, selectionScores[i] + contextScores[i]);
			}
			return spots.OrderByDescending(x => x.Value).Take(idealContextLength).Select(x => x.Key).ToArray();
		}

		int[] LookForSweetSpotsBefore()
		{
			// First deal with the possible equal length selection matches (which is an exact match).
			int[] selectionScoresBefore = new int[textLength + 1];
			// The size of the sweet spots we will look for depends upon the size of the selection. We'll just look at the
			// first 10 characters of the selection, which have been found to be enough and gives good performance.
			string startOfSelection = selection.Substring(0, Math.Min(idealContextLength, selection.Length));
			// For all the possible positions where the selection might be inserted:
			for (int after = 0; after <= textLength; after++)
			{
				// If the location we are trying is okay, and the first character of the selection start is contained
				// in the text at that location, and we have enough length of the start of the selection to compare with,
				// record the selection match score:
				if (okay[after] && after < textLength - startOfSelection.Length && startOfSelection.Contains(currentText.Substring(after, 1)))
				{
					selectionScoresBefore[after] = selectionWeight * MatchingScore(startOfSelection, currentText.Substring(after, startOfSelection.Length));
				}
				else // if we didn't record the selection match score discourage this possibility:
				{
					selectionScoresBefore[after] = -8000000;
				}
			}
			return SweetSpots(selectionScoresBefore, scoresBeforeContext, textLength);
		}

		int[] LookForSweetSpotsAfter()
		{
			int[] selectionScoresAfter = new int[textLength + 1];
			// The size of the sweet spots we will look for depends upon the size of the selection. We'll just look at the last
			// 10 characters of the selection, which have been found to be enough and gives good performance.
			string endOfSelection = selection.Substring(selection.Length - Math.Min(idealContextLength, selection.Length));
			// For all the possible positions where the selection might be inserted:
			for (int before = 0; before <= textLength; before++)
			{
				// If the location we are trying is okay, and the last character of the selection end is contained
				// in the text at that location, and we have enough length of the end of the selection to compare with,
				// record the selection match score:
				if (okay[before] && before >= endOfSelection.Length && endOfSelection.Contains(currentText.Substring(before - 1, 1)))
				{
					selectionScoresAfter[before] = selectionWeight *
						MatchingScore(endOfSelection, currentText.Substring(before - endOfSelection.Length, endOfSelection.Length));
				}
				else // if we didn't record the selection match score discourage this possibility:
				{
					selectionScoresAfter[before] = -8000000;
				}
			}
			return SweetSpots(selectionScoresAfter, scoresAfterContext, textLength);
		}

		/// <summary>
		/// Try all the possibilities of where to match the data.
		/// </summary>
		/// <returns>bestScore</returns>
		internal int ThoroughMatch()
		{
			scoresBefore = new int[textLength + 1];
			scoresBeforeContext = new int[textLength + 1];
			scoresAfter = new int[textLength + 1];
			scoresAfterContext = new int[textLength + 1];
			scores = new int[textLength + 1];
			positionAfter = positionBefore + selection.Length;

			CalculatePositionScores();

			CalculateContextBeforeScores();
			SlurScoresRight();

			CalculateContextAfterScores();
			SlurScoresLeft();

			neededMatchScore = (contextBefore == "" ? 0 : contextBeforeWeight * 50) +
				(contextAfter == "" ? 0 : contextAfterWeight * 50) + (selection == "" ? 0 : selectionWeight * 50);

			bestScore = int.MinValue;			// Force at least some result to be found below

			LookForExactSelectionMatches();

			// If the selection is empty,
			// or it is small enough, we can search for all the possible places to put the stuff in the
			// text very quickly:
			if (selection.Length <= 20)
			{
				LookForEqualLengthSelectionMatches();

				LookForAnyLengthSelectionMatches();
			}
			else
			{
				// Look for the intermediate context matches before and after the edit:
				var sweetSpotsBefore = LookForSweetSpotsBefore();
				var sweetSpotsAfter = LookForSweetSpotsAfter();

				// Look for equal length selections between the sweet spots:
				LookForEqualLengthSelectionMatches(sweetSpotsBefore, sweetSpotsAfter);

				// Look for unequal length selections between the sweet spots:
				LookForAnyLengthSelectionMatches(sweetSpotsBefore, sweetSpotsAfter);
			}

			// We didn't find a match, just go go use the first possible okay place.
			if (bestScore == int.MinValue)
			{
				positionBefore = 0;
				while (!okay[positionBefore])
					positionBefore++;
				positionAfter = positionBefore;
			}

			return bestScore;
		}

		/// <summary>
		/// Adjust for padding which was necessary prior to going through this pass. Then adjust for cases where currentText
		/// contained newline characters (\r\n), which get converted in the normalization process to just return characters
		/// (\r). Return the two position that are the result of the match.
		/// </summary>
		/// <param name="returnedPositionBefore"></param>
		/// <param name="returnedPositionAfter"></param>
		internal void ExtractResults(out int returnedPositionBefore, out int returnedPositionAfter)
		{
			returnedPositionBefore = positionBefore - normalizeAdjustment;
			returnedPositionAfter = positionAfter - normalizeAdjustment;
			if (reverseIndex != null)
			{
				returnedPositionBefore = reverseIndex[returnedPositionBefore];
				returnedPositionAfter = reverseIndex[returnedPositionAfter];
			}
		}

		private static bool IsWhiteSpaceOrZero(char c)
		{
			return c == '\0' || Char.IsWhiteSpace(c);
		}

		/// <summary>
		/// Normalize the currentText, contextBefore, contextAfter variables to adjust for trailing/leading characters, as
		/// well as embedded \r\n occurrences. It is easier to deal with this problem first so that in subsequent efforts
		/// everything is as planned (so to speak).
		/// </summary>
		internal void NormalizeContexts()
		{
			textLength = currentText.Length;
			// Normalize the okay variable.
			if (okay == null)
			{
				okay = new bool[textLength + 1];
				for (int i = 0; i <= textLength; i++)
					okay[i] = true;
			}
			debugOkay = new bool[okay.Length];
			Array.Copy(okay, debugOkay, okay.Length);
			// Make sure that the stated position is within the current text:
			positionBefore = Math.Max(0, Math.Min(textLength, positionBefore));

			// Convert all end of lines to a single character.
			contextBefore = (contextBefore ?? "").Replace("\r\n", "\r");
			contextAfter = (contextAfter ?? "").Replace("\r\n", "\r");
			selection = (selection ?? "").Replace("\r\n", "\r");
			if (currentText.IndexOf("\r\n", StringComparison.Ordinal) >= 0)
			{
				// If currentText contains any "\r\n" replace them with "\r", and record in a "reverseIndex" variable.
				// Later we will use that variable to make the correct conversion to get back to the original currentText
				// prior to this operation. When matching the replace \r formatted strings, it otherwise makes it more
				// difficult to find the correct matching location.
				int newLinesPrior = 0;
				for (int i = 0; i < textLength - 1; i++)
				{
					if (currentText[i] == '\r' && currentText[i + 1] == '\n')
						newLinesPrior++;
				}
				var okayWithoutLineFeeds = new bool[textLength - newLinesPrior + 1];
				reverseIndex = new int[textLength - newLinesPrior + 1];
				newLinesPrior = 0;
				// The first letter is easy. We know it can't be preceded by '\n'.
				okayWithoutLineFeeds[0] = okay[0];
				reverseIndex[0] = 0;
				for (int i = 1; i < textLength; i++)
				{
					okayWithoutLineFeeds[i - newLinesPrior] = okay[i];
					reverseIndex[i - newLinesPrior] = i;
					if (currentText[i - 1] == '\r' && currentText[i] == '\n')
						newLinesPrior++;
				}
				okayWithoutLineFeeds[textLength - newLinesPrior] = okay[textLength];
				reverseIndex[textLength - newLinesPrior] = textLength;
				okay = okayWithoutLineFeeds;
				// Convert all "\r\n" to "\r":
				var currentTextBefore = currentText.Substring(0, positionBefore).Replace("\r\n", "\r");
				currentText = currentTextBefore + currentText.Substring(positionBefore).Replace("\r\n", "\r");
				positionBefore = currentTextBefore.Length;
				textLength -= newLinesPrior;
			}
			else
				reverseIndex = null;

			// For sanity's sake, cut back the contexts if they are too large:
			if (contextBefore.Length > idealContextLength)
				contextBefore = contextBefore.Substring(contextBefore.Length - idealContextLength);
			if (contextAfter.Length > idealContextLength)
				contextAfter = contextAfter.Substring(0, idealContextLength);

			// Try to get the context contexts as close to the same length as possible:
			if (contextBefore.Length < contextAfter.Length)
				contextBefore = contextBefore.PadLeft(Math.Min(contextBefore.Length + 5, contextAfter.Length), '\0');
			else if (contextAfter.Length < contextBefore.Length)
				contextAfter = contextAfter.PadRight(Math.Min(contextAfter.Length + 5, contextBefore.Length), '\0');

			// We need to stick some stuff in the current text before and after, so that all the analysis doesn't go
			// awry when it gets to the end or beginning of the current text.
			margin = 5 + Math.Max(contextBefore.Length, contextAfter.Length);

			// Always be able to backup from positionBefore to margin or as far as can,
			// so that slurring right works:
			normalizeAdjustment = Math.Max(margin, selection.Length + Math.Max(contextBefore.Length, contextAfter.Length));

			currentText = currentText.PadLeft(textLength + normalizeAdjustment, '\0');
			currentText = currentText.PadRight(textLength + 2 * normalizeAdjustment + Math.Max(0,
				positionBefore + selection.Length - textLength), '\0');
			positionBefore += normalizeAdjustment;
			var tempOkay = new bool[currentText.Length + 1];
			// Align the okay buffer with the adjusted currentText buffer:
			for (int i = 0; i <= textLength; i++)
				tempOkay[i + normalizeAdjustment] = okay[i];
			okay = tempOkay;

			textLength = currentText.Length;

			if (maintainWordBoundaries)
			{
				// If the context of the selection consists of whitespace or zeros (padding at the edges of the text)
				// in both activeContexts, we may have to be careful about where we are allowed to insert stuff
				// depending on the current property.
				if (contextBefore.Length <= 0 || IsWhiteSpaceOrZero(contextBefore[contextBefore.Length - 1]))
				{
					if (contextAfter.Length <= 0 || IsWhiteSpaceOrZero(contextAfter[0]))
					{
						// Look at each character to see if both before and after end of edits characters are non-white space, and
						// make sure that is disallowed when the word boundaries need to be maintained.
						// Note: the primary selection of potential match locations occurs by the algorithms that try based
						// on the context. There may be a flaw with the current algorithm in the situation where the
						// maintainWordBoundaries flags is set to true AND there is no available context. (This shouldn't be a likely
						// occurrence, though.)
						for (int i = 1; i < textLength; i++)
						{
							if (!IsWhiteSpaceOrZero(currentText[i - 1]) && !IsWhiteSpaceOrZero(currentText[i]))
								okay[i] = false;
						}
					}
				}
			}

		}

		/// <summary>
		/// This method should cheaply test if the provided before and after contexts exist in the current text. Return something in the
		/// highly probable case that they do so the calling code will get a good (non-random in relation) position to match.
		/// </summary>
		/// <param name="returnedPositionBefore"></param>
		/// <param name="returnedPositionAfter"></param>
		/// <returns>true if a position is found</returns>
		internal bool VeryQuickMatch(out int returnedPositionBefore, out int returnedPositionAfter)
		{
			// Check that everything is defined, and that positionBefore doesn't lead to exception first:
			if (currentText != null && contextBefore != null && selection != null && contextAfter != null && // string values are defined
				positionBefore >= contextBefore.Length && positionBefore + selection.Length <= currentText.Length && // positionBefore makes sense
				(okay == null || (okay[positionBefore] && okay[positionBefore + (allowAtEndOfEditableText && selection.Length > 0 ? selection.Length - 1 : selection.Length)])))
			{
				int position = positionBefore - contextBefore.Length;
				int lengthNeeded = Math.Min(contextBefore.Length + selection.Length + contextAfter.Length, currentText.Length - position);
				if (string.Compare((contextBefore + selection + contextAfter).Substring(0, lengthNeeded),
					currentText.Substring(position, lengthNeeded), StringComparison.Ordinal) == 0)
				{
					returnedPositionBefore = positionBefore;
					returnedPositionAfter = returnedPositionBefore + selection.Length;
					return true;
				}
			}
			returnedPositionBefore = -1;
			returnedPositionAfter = -1;
			return false;
		}

		/// <summary>
		/// Try to quickly match the before, selection, and after contexts in the current text. Use a reasonable margin for
		/// context length, as well as accounting for duplicate spaces if necessary.
		/// </summary>
		/// <returns>true if the match was found (within certain bounds),
		/// but it may be okay to keep trying with the original normalized contexts.</returns>
		internal bool QuickMatch()
		{
			// We COULD change the correct positionBefore due to the presence of duplicate spaces, which would presumably
			// would cause the two following way more expensive algorithms to run much more slowly than they have to.
			int spaceAdjustment = 0;
			if (adjustForDuplicateSpaces)
			{
				// Just in case we can improve the very quick match (above) by taking a look at the spaces. But a duplicate
				// space situation is more likely to have shown up in the very quick match.
				int lastSpace = -2;
				int margin2 = positionBefore + (margin / 2) + contextBefore.Length;
				for (int i = 0; i < currentText.Length; i++)
				{
					if (currentText[i] == ' ')
					{
						if (lastSpace == i - 1)
							spaceAdjustment++;
						lastSpace = i;
					}
					if (margin2 + spaceAdjustment < i)
						break;
				}
			}
			int first = positionBefore - margin - spaceAdjustment;
			if (first < 0)
				first = 0;
			int lengthNeeded = 2 * (margin + spaceAdjustment) + selection.Length;
			if (first + lengthNeeded > currentText.Length)
				lengthNeeded = currentText.Length - first;
			// Find the substring of currentText that the new stuff must be found in for the match to work.
			string currentTextSubstring = currentText.Substring(first, lengthNeeded);
			// Also check that contextBefore + selection + contextAfter only occurs once in currentTextSubstring.
			// if not we have to give up on this method and go try the more time consuming methods.
			int index = currentTextSubstring.IndexOf(contextBefore + selection + contextAfter, StringComparison.Ordinal);
			if (-1 != index && index == currentTextSubstring.LastIndexOf(contextBefore + selection + contextAfter, StringComparison.Ordinal))
			{
				// If string is determined to have the contexts in it, then positionBefore can be established:
				positionBefore = index + contextBefore.Length + first;
				// check that the presence of duplicate spaces didn't move the positionBefore into a bad position:
				if (okay[positionBefore])
				{
					// Also, make sure the position After is in an okay position:
					positionAfter = positionBefore + (allowAtEndOfEditableText && selection.Length > 0 ? selection.Length - 1 : selection.Length);
					return okay[positionAfter];
				}
			}
			return false;
		}

		bool AddSpaceWithinContextAfter()
		{
			for (int i = contextAfter.Length - 2; i >= 0; i--)
			{
				// If no earlier space in the context, and there was a space elsewhere in the context but not ony the last letter:
				if (contextAfter[i] != ' ' && contextAfter[i] != '\0' && contextAfter[i + 1] == '\0')
				{
					contextAfter = contextAfter.Substring(0, i + 1) + " " + contextAfter.Substring(i + 1);
					return true;
				}
			}
			return false;
		}

		bool RemoveMultipleSpacesFromContextAfter()
		{
			return RemoveDuplicateSpacesFromSting(ref contextAfter);
		}

		bool RemoveMultipleSpacesFromContextBefore()
		{
			return RemoveDuplicateSpacesFromSting(ref contextBefore);
		}

		private static bool RemoveDuplicateSpacesFromSting(ref string str)
		{
			if (!str.Contains("  "))
				return false;
			str = new System.Text.RegularExpressions.Regex(@"\s+").Replace(str, " ");
			return true;
		}

		bool AddOrRemoveSpacesToContextAfter()
		{
			string combination = contextBefore + selection;
			// If the contextAfter begins with a character that if we were to insert a space at the line beginning would
			// correct things, then just add a space at the line beginning:
			if (contextAfter != "" && combination != "" &&
				(contextAfter[0] == '\0' || contextAfter[0] == '\r' || contextAfter[0] == '\\') &&
				combination[combination.Length - 1] != ' ')
			{
				this.contextAfter = " " + this.contextAfter;
				return true;
			}
			else if (contextAfter != "" && combination != "" &&
				contextAfter[0] == ' ' && combination[combination.Length - 1] == ' ')
			{
				this.contextAfter = this.contextAfter.Substring(1);
				return true;
			}
			return false;
		}

		bool AddOrRemoveSpacesToContextBefore()
		{
			string combination = selection + contextAfter;
			// If the contextBefore ends with a character that if we were to insert a space at the line beginning would
			// correct things, then just add a space at the line beginning:
			if (contextBefore != "" && combination != "" &&
				(combination[0] == '\0' || combination[0] == '\r' || combination[0] == '\\') &&
				contextBefore[contextBefore.Length - 1] != ' ')
			{
				this.contextBefore = this.contextBefore + " ";
				return true;
			}
			else if (contextBefore != "" && combination != "" &&
				combination[0] == ' ' && contextBefore[contextBefore.Length - 1] == ' ')
			{
				this.contextBefore = this.contextBefore.TrimEnd(' ');
				return true;
			}
			return false;
		}

		/// <summary>
		/// Create a new DataBoundContextMatcher and apply any space modification (multiple spaces handling, moving spaces,
		/// and possibly adding space within contextAfter) for use in subsequent ContextMatcher passes. Currently checks whether
		/// the given text can change, and then performs all the possible space handling. Any changes that have to be forced in
		/// one of the contexts have to be changed in the other contexts too, so tread carefully.
		/// </summary>
		/// <returns>DataBoundContextMatcher|null</returns>
		internal DataBoundContextMatcher SpaceModify()
		{
			var result = (DataBoundContextMatcher)MemberwiseClone();
			// Would be nice to change return types to void for the following methods, but these methods have to presume that
			// changes might have been made in one to block future changes in the other (beware when changing order):
			bool rBefore = result.RemoveMultipleSpacesFromContextBefore();
			rBefore |= result.RemoveMultipleSpacesFromContextAfter();
			rBefore |= result.AddOrRemoveSpacesToContextAfter();
			rBefore |= result.AddOrRemoveSpacesToContextBefore();
			rBefore |= result.AddSpaceWithinContextAfter();
			if (rBefore)
			{
				// I have already observed that this works in practice for the before case. It is presumed
				// that this also works for the after case of AddSpaceWithinContextAfter. But we might
				// verify this better than I have earlier, since the AddSpaceWithinContextAfter was harder
				// to test for a before positioned location.
				result.positionBefore += result.contextBefore.Length - contextBefore.Length;
			}
			if (rBefore)
				return result;
			return null;
		}

		#endregion
	}
}

using System;
using System.Collections.Generic;
using System.Text;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;
using UnicodeHelper;

namespace Paratext.Checklists
{
	#region CLLongSentencesDataSource class
	/// --------------------------------------------------------------------------------------------
	/// <summary>
	/// This class is used to get the longest sentences
	/// </summary>
	/// --------------------------------------------------------------------------------------------
	internal class CLLongSentencesDataSource : CLParagraphCellsDataSource
	{
		#region Constructors
		/// --------------------------------------------------------------------------------------------
		/// <summary>
		/// Constructor for the data source for the given scripture text.
		/// </summary>
		/// <param name="scrText">The Scripture Text instance.</param>
		/// --------------------------------------------------------------------------------------------
		internal CLLongSentencesDataSource(ScrText scrText, ChecklistType checklistType) :
			base(scrText, checklistType)
		{
		}
		#endregion

		#region Overrides
		/// --------------------------------------------------------------------------------------------
		/// <summary>
		/// Get the High Scores value.
		/// </summary>
		/// --------------------------------------------------------------------------------------------
		protected override bool HighScoresOnly
		{
			// Only the top-scoring rows are kept, and SetRowScore gives the longest sentences the
			// highest score.
			get { return true; }
		}

		/// --------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the markers of the desired tokens for a particular book. For this check, all tokens
		/// except for headings and section headings are desired.
		/// </summary>
		/// <param name="bookNum">The book number</param>
		/// <returns>Set of markers</returns>
		/// --------------------------------------------------------------------------------------------
		protected override HashSet<string> GetDesiredMarkers(int bookNum)
		{
			return NonHeadingParagraphMarkers(bookNum);
		}

		/// --------------------------------------------------------------------------------------------
		/// <summary>
		/// Gets the tokens to search.
		/// </summary>
		/// <param name="vref">The verse reference indicating the book.</param>
		/// <returns>list of tokens</returns>
		/// --------------------------------------------------------------------------------------------
		protected override List<CLParagraphTokens> GetTokensForBook(VerseRef vref)
		{
			// Paragraph tokens from the base class are split again, so each returned entry holds
			// one sentence, not one paragraph.
			var originalTokens = base.GetTokensForBook(vref);
			return SplitIntoSentences(originalTokens, vref);
		}

		/// --------------------------------------------------------------------------------------------
		/// <summary>
		/// Takes a list of tokens organized by paragraphs and splits them up into sentences.
		/// </summary>
		/// <param name="tokens">List of tokens organized by paragraphs</param>
		/// <param name="vref">Starting verseRef of tokens</param>
		/// <returns>List of paragraph tokens where each paragraph is a sentence </returns>
		/// --------------------------------------------------------------------------------------------
		private List<CLParagraphTokens> SplitIntoSentences(List<CLParagraphTokens> tokens, VerseRef vref)
		{
			List<CLParagraphTokens> sentenceTokens = new List<CLParagraphTokens>();
			StringBuilder sentenceText = new StringBuilder();
			ScrParserState state = new ScrParserState(scrText, vref);
			VerseRef? startVerseRef = null;
			foreach (CLParagraphTokens paraTokens in tokens)
			{
				// The parser state is started once for the whole book, so its chapter is moved to
				// match each paragraph before its tokens update the verse number.
				state.VerseRef = state.VerseRef.UpdateChapter(paraTokens.VerseRefStart.ChapterNum);
				for (int i = 0; i < paraTokens.Tokens.Count; i++)
				{
					var token = paraTokens.Tokens[i];

					// Keep track of the state in case a sentence spans a verse
					state.UpdateState(paraTokens.Tokens, i, false);

					// The state is updated before empty tokens are skipped, so verse and chapter
					// markers with no text still move the verse reference.
					if (string.IsNullOrEmpty(token.Text)) { continue; }
					// A sentence begins at the first token with non-whitespace text, so leading
					// whitespace does not pull the start back into an earlier verse.
					if (!startVerseRef.HasValue && token.Text.Trim().Length > 0)
					{
						startVerseRef = state.VerseRef.Clone();
					}

					// Go through token text and look for sentence final punctuation
					for (int j = 0; j < token.Text.Length; j++)
					{
						sentenceText.Append(token.Text[j]);

						if (CharacterCategorizer.IsSentenceFinalPunctuation(token.Text[j]))
						{
							// If no start was recorded, for instance when punctuation is the first
							// text seen, the sentence starts and ends at the current verse.
							CLSentenceTokens newSentence = new CLSentenceTokens(startVerseRef ?? state.VerseRef.Clone(),
								state.VerseRef.Clone(),
								paraTokens.Marker);

							// Closing quotes, brackets and whitespace after the final mark stay
							// with the sentence that just ended. Skipping them with j keeps them
							// out of the next sentence.
							string nextSentenceChars = GetCharsToNextSentence(token.Text, j + 1);
							sentenceText.Append(nextSentenceChars);
							j += nextSentenceChars.Length;

							// Each sentence is one token built from the joined characters, so a
							// sentence that spans several tokens or verses becomes a single token
							// with the type of its last token.
							newSentence.Tokens.Add(new UsfmToken(token.Type, null, sentenceText.ToString()));
							sentenceTokens.Add(newSentence);
							// Text after the last sentence-final mark in the book never forms a
							// sentence and is dropped.
							sentenceText.Remove(0, sentenceText.Length);

							// Reset startVerseRef if we are at the end of this token
							startVerseRef = j < token.Text.Length - 1 ? state.VerseRef.Clone() : null;
						}
					}
				}
			}
			return sentenceTokens;
		}

		/// --------------------------------------------------------------------------------------------
		/// <summary>
		/// Looks through the string given, starting from index given to see if there's a new
		/// sentence start and gets the characters in between that aren't part of a sentence.
		/// </summary>
		/// <param name="text">from text to get the next sentence</param>
		/// <param name="startingIndex">index to start looking for new sentence</param>
		/// <returns>string where the last sentence ended to the new sentence start</returns>
		/// --------------------------------------------------------------------------------------------
		private string GetCharsToNextSentence(string text, int startingIndex)
		{
			// An empty string means the punctuation was the last character of the token.
			if (startingIndex >= text.Length)
				return string.Empty;

			int nextSentenceStart = startingIndex;

			// Look for the next character that's a letter or whitespace
			for (int i = startingIndex; i < text.Length; i++)
			{
				if (char.IsLetter(text[i]) || char.IsWhiteSpace(text[i]))
					break;

				nextSentenceStart++;
			}

			// Go through the whitespace at the beginning of the sentence
			for (int i = nextSentenceStart; i < text.Length; i++)
			{
				if (!char.IsWhiteSpace(text[i]))
					break;
				nextSentenceStart++;
			}

			return text.Substring(startingIndex, nextSentenceStart - startingIndex);
		}

		/// <inheritdoc/>
		protected override bool AddContentToCurrentCell(List<CLCell> cells, CLCell cellValue)
		{
			// Returning false keeps each sentence in its own cell instead of merging it into the
			// previous one.
			return false;
		}

		/// <inheritdoc/>
		protected override void SetRowScore(CLRow row)
		{
			// A negative length makes longer sentences score higher. For example, 120 characters
			// scores -120 and beats 40 characters at -40.
			row.Score = -row.Cells[0].CalculateTextLength();
		}
		#endregion
	}
	#endregion
}

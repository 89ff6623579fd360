using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectSettingsAccess;

namespace Paratext.Checking
{
	/// ----------------------------------------------------------------------------------------
	internal abstract class ProcessQuotationRelatedTokens : QuoteMessages
	{
		#region Other Abstract Classes
		/// ------------------------------------------------------------------------------------
		private class TextToken : QuotationRelatedToken
		{
			public TextToken(TextTokenSubstring tts) : base(tts)
			{}
		}

		/// ------------------------------------------------------------------------------------
		private class MarkerToken : QuotationRelatedToken
		{
			public readonly string StyleName;

			public MarkerToken(TextTokenSubstring tts, string styleName) : base(tts)
			{
				StyleName = styleName;
			}

			public override string ToString()
			{
				return StyleName + " " + Tts.Text;
			}
		}
		#endregion // Other Abstract Classes

		/// <summary>
		/// Tokens in these character styles are dropped before any quotation or marker processing.
		/// </summary>
		private readonly string[] ignoredCharacterStyles = new string[] { "rq", "xt", "ior" };
		private readonly List<QuotationRelatedToken> quotationRelatedTokens = new List<QuotationRelatedToken>();

		protected readonly CharacterCategorizer characterCategorizer;
		protected readonly QuotationMarkInfo quotationCategorizer;
		/// <summary>
		/// Built once from the configured pattern, so a change to the quotation settings needs a
		/// new instance.
		/// </summary>
		private readonly Regex rxQuotes;
		/// <summary>
		/// Each level holds the opening mark token that is currently open at that nesting depth, or
		/// null when that depth is closed.
		/// </summary>
		private QuotationMarkToken level1;
		private QuotationMarkToken level2;
		private QuotationMarkToken level3;
		private bool hadConsistencyError;
		private bool couldResetLevels;
		private string oldMarker = "";
		private string marker = "";
		private string lastMarker;
		/// <summary>
		/// Index into quotationRelatedTokens where ProcessCurrentResults resumes, so tokens added
		/// between calls are processed only once.
		/// </summary>
		private int currentToken;

		protected abstract void PrintError(QuotationRelatedToken qrTok, InventoryMessage message);
		protected abstract void PrintTrace(QuotationRelatedToken qmTok, ContinuerLevels message);
		protected abstract void PrintTrace(QuotationRelatedToken qmTok, Msg message);

		/// ------------------------------------------------------------------------------------
		protected ProcessQuotationRelatedTokens(CharacterCategorizer characterCategorizer, QuotationMarkInfo quotationCategorizer)
		{
			this.characterCategorizer = characterCategorizer;
			this.quotationCategorizer = quotationCategorizer;
			rxQuotes = new Regex(quotationCategorizer.Pattern);
		}

		/// ------------------------------------------------------------------------------------
		public void ProcessToken(ITextToken tok)
		{
			// An ignored style also skips CreateMarkerToken, so no paragraph marker is recorded
			// for such a token.
			if (ignoredCharacterStyles.Contains(tok.StyleName))
			{
				return;
			}

			if (tok.IsParagraphStart)
			{
				// The marker is created before AddTextToMarkerTokens so that this same token can
				// fill its empty substring.
				CreateMarkerToken(tok);
			}

			AddTextToMarkerTokens(tok);

			MatchCollection matches = rxQuotes.Matches(tok.Text);
			int offset = 0;

			foreach (Match match in matches)
			{
				// Holds the text between the previous quote match and this one; for the first
				// match it runs from the start of the token.
				string text = tok.Text.Substring(offset, match.Index - offset);

				// Check for text AND punctuation (the chars in between are just whitespace).
				if (characterCategorizer.WordAndPuncts(text, true, true).Any(wap => wap.Word.Length > 0))
				{
					// Recorded only when a word occurs before the mark; punctuation or whitespace
					// alone between marks adds no token.
					quotationRelatedTokens.Add(new TextToken(new TextTokenSubstring(tok, offset, 1)));
				}

				CreateQuotationMarkToken(tok, match);
				// Moves past the whole match, so quote marks made of several characters are not
				// matched again.
				offset = match.Index + match.Length;
			}
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Create a marker token with an empty TTS. This will be pumped with the first
		/// WordAndPunct that shows up after it.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		internal void CreateMarkerToken(ITextToken tok)
		{
			var tts = new TextTokenSubstring(tok, 0, 0);
			string styleName;

			// Chapter and verse tokens have their own marker names, and they do not change
			// lastMarker, so a verse is judged by the last real paragraph style.
			if (tok.TextType == Data.TextType.chapterNumber)
			{
				styleName = "c";
			}
			else if (tok.TextType == Data.TextType.verseNumber)
			{
				// Verses only get a marker token when the last paragraph marker requires a
				// continuer at a verse.
				if (lastMarker == null || !quotationCategorizer.IsContinuerRequired("v", lastMarker))
					return;

				styleName = "v";
			}
			else
			{
				styleName = tok.StyleName;
				// Only paragraph styles update lastMarker, which later decides whether a verse
				// marker is needed.
				lastMarker = styleName;
			}

			quotationRelatedTokens.Add(new MarkerToken(tts, styleName));
		}

		/// ------------------------------------------------------------------------------------
		private void AddTextToMarkerTokens(ITextToken tok)
		{
			// Skip empty tokens and paragraphs that only hold an opening bracket.
			if (tok.Text.Length == 0 || (tok.IsParagraphStart && tok.Text.Trim() == "["))
			{
				return;
			}

			int offset = 0;
			int length = 0;

			// Example: for "“Then he" the first word is "Then", so the marker gets the offset of
			// "Then" and length 4, not the quote mark.
			foreach (WordAndPunct wap in characterCategorizer.WordAndPuncts(tok.Text, true, true))
			{
				if (wap.Word.Length > 0)
				{
					// Stop on the first occurrence of a word.
					offset = wap.Offset;
					length = wap.Word.Length;
					break;
				}
			}

			// If there wasn't any word, like if the text is all brackets, then ensure that the token
			// is stamped with a length.
			if (length == 0)
				length = 1;

			// Walks backwards and fills every still empty marker, for example a chapter marker and
			// the paragraph marker that follows it, until the first marker already filled.
			for (int i = quotationRelatedTokens.Count - 1; i >= 0; i--)
			{
				if (quotationRelatedTokens[i] is MarkerToken mTok)
				{
					// A marker with text stops the search, since all earlier markers were filled
					// by earlier tokens.
					if (mTok.Tts.Text != "")
						break;

					TextTokenSubstring tts = new TextTokenSubstring(tok, offset, length);
					// The style name becomes the inventory text, so reports group by marker and
					// not by the word found.
					tts.InventoryText = mTok.StyleName;
					quotationRelatedTokens[i] = new MarkerToken(tts, mTok.StyleName);
				}
			}
		}

		/// ------------------------------------------------------------------------------------
		private void CreateQuotationMarkToken(ITextToken tok, Match match)
		{
			TextTokenSubstring tts = new TextTokenSubstring(tok, match.Index, match.Length);
			QuotationMarkToken quoteMarkToken = new QuotationMarkToken(tts, quotationCategorizer);
			quotationRelatedTokens.Add(quoteMarkToken);
		}

		#region Process results
		/// ------------------------------------------------------------------------------------
		public virtual void ProcessCurrentResults()
		{
			// Since we're dealing with state variables, we need to deal with situations where
			// a level is kept open because we're avoiding paragraph infractions, and the user
			// ignores the infraction throughout the rest of the book. Since we're trying to minimize
			// the number of inventory messages, we don't want the next infraction to bring up all
			// these messages about levels being unclosed, so let the level states be busted if
			// we get to this point and all other open levels are legitimate and currently open.
			couldResetLevels = false;

			while (currentToken < quotationRelatedTokens.Count)
			{
				QuotationRelatedToken qToken = quotationRelatedTokens[currentToken];

				// Process the token.
				if (qToken is QuotationMarkToken)
					CheckQuote(qToken as QuotationMarkToken);

				// Marker tokens are important for CheckContinuer() so that we can restrict in what
				// markers continuers are required. Presently, we only seem to want continuers after
				// paragraph marks - not character marks.
				if (qToken is MarkerToken mTok)
				{
					// IsContinuerRequired compares the new marker against the previous one, so
					// both must be updated before GetContinuersNeeded.
					oldMarker = marker;
					marker = mTok.StyleName;

					SetLevel1ParagraphStatus();
					List<string> continuersNeeded = GetContinuersNeeded();

					// If a continuer is needed, but not found, and we're currently at
					// a quote in quote or quote in quote in quote level, then do the following:
					//     Add an error.
					//     Reset the three levels to null.
					//     Skip to the next token.
					if (continuersNeeded.Count > 0)
					{
						if (MatchContinuers(currentToken, continuersNeeded))
						{
							// We need to make sure the very first character of verse text in a verse matches
							// the continuer. If not, then the continuer is likely part of a missing continued
							// quote, so ignore its presence.
							if (mTok.Tts != null && mTok.Tts.Offset == 0 && mTok.Tts.Length > 0 &&
								mTok.Tts.Text.Trim().Length > 0 && mTok.Tts.Text[0] != continuersNeeded[0][0])
							{
								IfNotClosed(1);
								IfNotClosed(2);
								IfNotClosed(3);
								level1 = null;
								level2 = null;
								level3 = null;
								couldResetLevels = false;
							}
							else
							{
								// Skips the matched continuer tokens so CheckQuote does not read
								// them as new openers.
								currentToken += continuersNeeded.Count;
							}
						}
						// Only check for missing continuers if level 1 didn't end the previous
						// paragraph. We no longer insist that the continuers be there in this
						// case.
						else if (level1 == null || !level1.EndedByParagraph || level2 != null)
						{
							MissingContinuers(continuersNeeded, mTok);
							level1 = null;
							level2 = null;
							level3 = null;
							couldResetLevels = false;
						}
					}
					else if (level1 != null && level1.EndedByParagraph && level2 == null)
					{
						couldResetLevels = true;
					}
				}

				// Advances past the marker itself, or past the last skipped continuer.
				currentToken++;
			}
		}

		/// ------------------------------------------------------------------------------------
		public void FinalizeResult()
		{
			// The top-level closing quote isn't required in these languages.
			if (quotationCategorizer.TopLevelClosingDoesNotExist)
				level1 = null;

			// Runs before IfNotClosed so that a level 1 quote that may end at a paragraph is not
			// reported as unclosed.
			SetLevel1ParagraphStatus();
			IfNotClosed(1);

			// Clearing the list together with currentToken lets the next book start fresh, but
			// hadConsistencyError and the marker fields carry over.
			quotationRelatedTokens.Clear();
			level1 = null;
			level2 = null;
			level3 = null;
			currentToken = 0;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// If the quotation marks exist in the usual pattern (e.g. “ ‘ “ ’ ” and ‘) and the
		/// language doesn't require continuers (i.e. all 3 levels have the same opening and
		/// closing marks (e.g. “ “ “ and ”)), then quotes are allowed to end paragraphs as long as
		/// no other quote level spans the paragraph.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void SetLevel1ParagraphStatus()
		{
			if (level1 != null && IsAlternate(level1, 1) && level2 == null)
			{
				// Holds only when the alternate form has no continuer or no closing mark.
				if (quotationCategorizer.Continuer.AltContinuer == "" ||
					quotationCategorizer.Quotes.AltEnd == "")
				{
					level1.EndedByParagraph = true;
				}
			}
		}

		/// ------------------------------------------------------------------------------------
		private bool IsAlternate(QuotationMarkToken token, int level)
		{
			if (level == 1)
			{
				// At level 1, a mark counts as alternate when it equals either the alternate
				// opening or the alternate closing mark.
				return quotationCategorizer.Quotes.AltBegin == token.Tts.Text ||
					quotationCategorizer.Quotes.AltEnd == token.Tts.Text;
			}

			if (level == 2)
			{
				return quotationCategorizer.InnerQuotes.AltBegin == token.Tts.Text ||
					quotationCategorizer.InnerQuotes.AltEnd == token.Tts.Text;
			}

			// Any level other than 1 or 2 is treated as level 3.
			return quotationCategorizer.InnerInnerQuotes.AltBegin == token.Tts.Text ||
				quotationCategorizer.InnerInnerQuotes.AltEnd == token.Tts.Text;
		}
		#endregion // Process results
		#region Continuers
		/// ------------------------------------------------------------------------------------
		private List<string> GetContinuersNeeded()
		{
			bool cParaRequiresContinuers = quotationCategorizer.IsContinuerRequired(marker, oldMarker);
			List<string> continuersNeeded = new List<string>();

			if (!cParaRequiresContinuers)
				return continuersNeeded;

			string continuer;
			ContinuerMarks cMark;

			// Continuers are listed from outer to inner level, and MatchContinuers expects them in
			// that order right after the marker.
			if (quotationCategorizer.ContinueQuotes && level1 != null)
			{
				cMark = quotationCategorizer.Continuer;
				continuer = cMark.Get(IsAlternate(level1, 1));

				if (continuer != "")
					continuersNeeded.Add(continuer);
			}

			if (quotationCategorizer.ContinueInnerQuotes && level2 != null)
			{
				cMark = quotationCategorizer.InnerContinuer;
				continuer = cMark.Get(IsAlternate(level2, 2));

				if (continuer != "")
					continuersNeeded.Add(continuer);
			}

			// Level 3 is gated by ContinueInnerQuotes, the same setting as level 2.
			if (quotationCategorizer.ContinueInnerQuotes && level3 != null)
			{
				cMark = quotationCategorizer.InnerInnerContinuer;
				continuer = cMark.Get(IsAlternate(level3, 3));

				if (continuer != "")
					continuersNeeded.Add(continuer);
			}

			return continuersNeeded;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Check to see if all the continuers are in this paragraph.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private bool MatchContinuers(int i, List<string> continuersNeeded)
		{
			for (int j = 0; j < continuersNeeded.Count; j++)
			{
				// Running out of tokens counts as a mismatch, so continuers cannot be looked for
				// in text not yet tokenized.
				if (i + j + 1 >= quotationRelatedTokens.Count)
					return false;

				// Example: needed ["“", "‘"] after marker index i requires tokens i+1 and i+2 to
				// be exactly those marks, in that order.
				if (continuersNeeded[j] != quotationRelatedTokens[i + j + 1].Tts.Text)
					return false;

				PrintTrace(quotationRelatedTokens[i + j + 1], (ContinuerLevels)j);
			}

			return true;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// For missing continuers, we want to message both the opening token and the missing
		/// continuer token in the same message so that they know (if they close the message)
		/// that they don't have to look for both in other ways.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void MissingContinuers(List<string> continuersNeeded, MarkerToken mTok)
		{
			// The Opened message points to the start of the quote; only the outermost open level
			// between 1 and 2 is reported.
			if (level1 != null)
				PrintError(level1, Text(Msg.Opened));
			else if (level2 != null)
				PrintError(level2, Text(Msg.Opened));

			PrintError(mTok, new InventoryMessage(
				Text(Msg.ContinuerExpected).Text + "[" + string.Join(" ", continuersNeeded) + "]." +
				Text(Msg.NoContinuer).Text, MessageId.Quot_ContinuerExpected
			));
		}
		#endregion // Continuers
		#region Process Quote funcs
		/// ------------------------------------------------------------------------------------
		private void IfNotClosed(int level)
		{
			// A level 1 quote marked as ended by a paragraph is exempt; levels 2 and 3 are always
			// reported when open.
			if (level <= 1 && level1 != null && !level1.EndedByParagraph)
				PrintError(level1, Text(Msg.NoCloser));

			if (level <= 2 && level2 != null)
				PrintError(level2, Text(Msg.NoCloser));

			if (level <= 3 && level3 != null)
				PrintError(level3, Text(Msg.NoCloser));
		}

		/// ------------------------------------------------------------------------------------
		private void IfNotOpen(int level, QuotationMarkToken qmTok)
		{
			if (level == 1 && level1 != null)
				return;

			if (level == 2 && level2 != null)
				return;

			if (level == 3 && level3 != null)
				return;

			PrintError(qmTok, Text(Msg.NoOpener));
		}

		/// ------------------------------------------------------------------------------------
		private void CheckQuote(QuotationMarkToken qmTok)
		{
			// Branch order matters: tests are tried from closing the deepest level outward, so a
			// mark valid at several levels closes the innermost open level first.
			if (level1 != null && level2 != null && level3 != null &&
				qmTok.Level.Contains(-1) && quotationCategorizer.QuoteClosesAllQuoteLevels)
			{
				PrintTrace(qmTok, Msg.Trace_Closer);
				level3 = null;
				level2 = null;
				level1 = null;
			}
			else if (level3 != null && qmTok.Level.Contains(-3))
			{
				CheckConsistency(level3, qmTok, 3, 3);
				PrintTrace(qmTok, Msg.Trace_InnerInnerCloser);
				level3 = null;
			}
			else if (level2 != null && level3 == null && qmTok.Level.Contains(-2))
			{
				CheckConsistency(level2, qmTok, 2, 2);
				PrintTrace(qmTok, Msg.Trace_InnerCloser);
				level2 = null;
			}
			else if (level1 != null && level2 == null && level3 == null && qmTok.Level.Contains(-1))
			{
				PrintTrace(qmTok, Msg.Trace_Closer);

				// When a straight quote can end and begin paragraphs successively and the resetting
				// is warranted, reset the level and eat the straight closing quote. Without this,
				// it only results in undesired opener and closer messages afterwards.
				if (IsAlternate(level1, 1) && !IsAlternate(qmTok, 1) && couldResetLevels)
				{
					level1 = null;
					couldResetLevels = false;
				}
				else
				{
					CheckConsistency(level1, qmTok, 1, 1);

					// With the same alternate opening and closing mark, a quote that ended a
					// paragraph is taken as reopened by this mark, so the new mark becomes the
					// open level 1.
					if (level1.EndedByParagraph && quotationCategorizer.Quotes.AltBegin == quotationCategorizer.Quotes.AltEnd)
					{
						level1 = qmTok;
						return;
					}

					level1 = null;
				}
			}
			else if (level1 != null && level2 != null && level3 == null &&
				qmTok.Level.Contains(-1) && quotationCategorizer.QuoteClosesAllQuoteLevels)
			{
				PrintTrace(qmTok, Msg.Trace_Closer);
				level2 = null;
				level1 = null;
			}
			else if (level1 != null && level2 != null && level3 == null && qmTok.Level.Contains(3))
			{
				PrintTrace(qmTok, Msg.Trace_InnerInnerOpener);

				// Don't check consistency if the level we're checking against doesn't have an
				// alternate style. For instance, if we're opening a quote in quote in quote in a
				// language where quote in quote can use alternate styles but requires primary for
				// quote in quote in quote, then don't check for skipped level consistency.
				if (quotationCategorizer.LevelHasAlternate(2))
				{
					CheckConsistencyBegin(level2, qmTok, 2, 3);
				}
				else if (quotationCategorizer.LevelHasAlternate(1))
				{
					CheckConsistencyBegin(level1, qmTok, 1, 3);
				}

				level3 = qmTok;
			}
			else if (level1 != null && level2 == null && level3 == null && qmTok.Level.Contains(2))
			{
				PrintTrace(qmTok, Msg.Trace_InnerOpener);
				level2 = qmTok;

				if (quotationCategorizer.LevelHasAlternate(1))
				{
					CheckConsistencyBegin(level1, qmTok, 1, 2);
				}
			}
			else if ((level1 == null || level1.EndedByParagraph) &&
				level2 == null && level3 == null && qmTok.Level.Contains(1))
			{
				PrintTrace(qmTok, Msg.Trace_Opener);
				level1 = qmTok;
				// The consistency flag resets per top-level quote, so each quote reports at most
				// one primary or alternate mismatch.
				hadConsistencyError = false;
			}
			else if (quotationCategorizer.TopLevelClosingDoesNotExist &&
				level2 == null && level3 == null && qmTok.Level.Contains(1))
			{
				PrintTrace(qmTok, Msg.Trace_Opener);
				level1 = qmTok;
				hadConsistencyError = false;
			}
			else if (level2 != null && level3 != null && qmTok.Level.Contains(-2))
			{
				PrintTrace(qmTok, Msg.Trace_InnerCloser_StillOpen);
				IfNotClosed(3);
				level2 = null;
				level3 = null;
			}
			else if (level1 != null && (level2 != null || level3 != null) && qmTok.Level.Contains(-1))
			{
				PrintTrace(qmTok, Msg.Trace_Closer_StillOpen);
				IfNotClosed(2);
				level1 = null;
				level2 = null;
				level3 = null;
			}
			else if (level3 == null && qmTok.Level.Contains(-3))
			{
				PrintTrace(qmTok, Msg.Trace_InnerInnerCloser_NotOpen);
				IfNotOpen(3, qmTok);
			}
			else if (level2 == null && qmTok.Level.Contains(-2))
			{
				PrintTrace(qmTok, Msg.Trace_InnerCloser_NotOpen);
				IfNotOpen(2, qmTok);
			}
			else if (level1 == null && qmTok.Level.Contains(-1))
			{
				PrintTrace(qmTok, Msg.Trace_Closer_NotOpen);
				IfNotOpen(1, qmTok);
			}
			else if (level3 != null && qmTok.Level.Contains(3))
			{
				PrintTrace(qmTok, Msg.Trace_InnerInnerOpener_AlreadyOpen);
				IfNotClosed(3);
				level3 = qmTok;
			}
			else if ((level2 != null || level3 != null) && qmTok.Level.Contains(2))
			{
				PrintTrace(qmTok, Msg.Trace_InnerOpener_AlreadyOpen);
				IfNotClosed(2);
				level2 = qmTok;
			}
			else if ((level1 != null || level2 != null || level3 != null) && qmTok.Level.Contains(1))
			{
				PrintTrace(qmTok, Msg.Trace_Opener_AlreadyOpen);
				IfNotClosed(1);
				level1 = qmTok;
			}
			else if (level1 == null && qmTok.Level.Contains(2))
			{
				PrintTrace(qmTok, Msg.Trace_InnerOpener_NotOpen);
				PrintError(qmTok, Text(Msg.QuoteMissing));
				// The inner quote is still tracked even though no outer quote is open, so its
				// closer matches later.
				level2 = qmTok;
			}
			else if ((level1 == null || level2 == null) && qmTok.Level.Contains(3))
			{
				PrintTrace(qmTok, Msg.Trace_InnerInnerOpener_NotOpen);
				PrintError(qmTok, Text(Msg.QuoteOrQuoteQuoteMissing));
			}
			else
			{
				PrintError(qmTok, new InventoryMessage(Localizer.Str("Unexpected quotation mark value"), MessageId.Quot_Unexpected));
			}
		}

		/// ------------------------------------------------------------------------------------
		private void CheckConsistencyBegin(QuotationMarkToken level, QuotationMarkToken qmTok, int refLevel,
			int nextLevel)
		{
			// The check runs only when the new level also has an alternate form.
			if (quotationCategorizer.LevelHasAlternate(nextLevel))
				CheckConsistency(level, qmTok, refLevel, nextLevel);
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// Check to make sure that if we should be using alternates, then we're using
		/// alternates and vice versa.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		private void CheckConsistency(QuotationMarkToken level, QuotationMarkToken qmTok, int refLevel,
			int tokLevel)
		{
			// Later mismatches are silenced until a new top-level opener clears the flag.
			if (hadConsistencyError)
			{
				return;
			}

			// Primary must match primary and alternate must match alternate between the reference
			// level and this mark.
			if (!IsAlternate(level, refLevel) && IsAlternate(qmTok, tokLevel))
			{
				PrintError(qmTok, Text(Msg.PrimaryQuoteRequired));
				hadConsistencyError = true;
			}
			else if (IsAlternate(level, refLevel) && !IsAlternate(qmTok, tokLevel))
			{
				PrintError(qmTok, Text(Msg.AlternateQuoteRequired));
				hadConsistencyError = true;
			}
		}
		#endregion // Process Quote funcs
	}
}

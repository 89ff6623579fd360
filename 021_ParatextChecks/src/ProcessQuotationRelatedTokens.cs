/*
 * Checks quotation marks in text. ProcessToken splits each text token into one ordered queue of
 * paragraph, chapter and verse marker tokens, word placeholders and quotation-mark tokens found by
 * the categorizer's regex. ProcessCurrentResults walks that queue from where it last stopped. It
 * tracks up to three nested open quotes, matches paragraph continuers, and checks whitespace and
 * whether primary or alternate marks are used consistently. For Scripture content, verse tokens
 * from AddVerseNumberToken are compared with character-verse data to report quotes left open too
 * long, unexpected quotes, and verses missing an expected quote. FinalizeResult flushes those
 * verse checks, reports levels still open and resets the state, while subclasses decide how errors
 * and traces are output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GlyssenCharacters;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectSettingsAccess;
using SIL.Extensions;
using SIL.Scripture;
using UnicodeHelper;

namespace Paratext.Checks
{
	/// <summary>
	/// Base for quotation checks: it holds all parsing and nesting state, and subclasses supply
	/// output through the three abstract Print methods.
	/// </summary>
	public abstract class ProcessQuotationRelatedTokens: QuoteMessages
	{
		private readonly ChecksDataSource source;
		/// <summary>
		/// Quote types that make a level-1 opener reportable; built only when the content is
		/// Scripture and unexpected-quote reporting is on with types set.
		/// </summary>
		private readonly List<QuoteType> unexpectedQuoteTypes;
		private readonly List<QuoteType> expectedQuoteTypes;
		/// <summary>
		/// Missing-expected-quote report still being extended over adjacent verses; printed when it
		/// can't be extended or when verse processing ends.
		/// </summary>
		private MissingExpectedQuote pendingMissingExpectedQuote;
		/// <summary>
		/// Tokens in these character styles are dropped before any tokenizing.
		/// </summary>
		private readonly string[] ignoredCharacterStyles = new[] { "rq", "xt", "ior" };
		protected readonly CharacterCategorizer characterCategorizer;
		protected readonly QuotationMarkInfo quotationCategorizer;
		private readonly bool isForScriptureContent;
		/// <summary>
		/// Finds quotation-mark tokens; continuers must be among its matches, since MatchContinuers
		/// expects them as QuotationMarkTokens.
		/// </summary>
		private readonly Regex rxQuotes;
		/// <summary>
		/// Queue of marker, text and quotation-mark tokens in document order; ProcessCurrentResults
		/// consumes it from currentToken and FinalizeResult empties it.
		/// </summary>
		private readonly List<QuotationRelatedToken> quotationRelatedTokens = new List<QuotationRelatedToken>();
		/// <summary>
		/// Verse-number tokens still to be checked against character data; consumed from the front
		/// as quotation tokens pass their verse.
		/// </summary>
		private readonly List<ITextToken> verseTokens = new List<ITextToken>();
		private readonly IEnumerable<char> apostropheLikeCharacters = new[] { '\'', '’', '‘', '′', 'ʹ', 'ʼ', 'ˈ', 'ꞌ' };
		/// <summary>
		/// True when an apostrophe-like character occurs in a configured closing mark, so a stray
		/// closer may really be an apostrophe.
		/// </summary>
		private readonly bool apostropheCouldBeCofusing;
		/// <summary>
		/// Index of the next queued token to process; kept across ProcessCurrentResults calls and
		/// reset only by FinalizeResult.
		/// </summary>
		private int currentToken;
		/// <summary>
		/// Last three paragraph markers seen, newest in marker; IsContinuerRequired decides from
		/// this history.
		/// </summary>
		private string thirdMarker = "";
		private string previousMarker = "";
		private string marker = "";
		/// <summary>
		/// Currently open opening marks per nesting level; an out-of-order opener can set level2 or
		/// level3 while a lower level is null.
		/// </summary>
		private QuotationMarkToken level1;
		private QuotationMarkToken level2;
		private QuotationMarkToken level3;
		/// <summary>
		/// Limits consistency and open-too-long errors to one per level-1 quote; OpenLevelOne
		/// resets it.
		/// </summary>
		private bool hadConsistencyError;
		/// <summary>
		/// Speakers listed for the verse where the open level-1 quote began; ClearLevel1 and
		/// OpenLevelOne keep it in step with level1.
		/// </summary>
		private List<string> potentialLevel1Characters = new List<string>();
		/// <summary>
		/// Style of the last paragraph marker, used to decide whether a verse number needs its own
		/// marker token.
		/// </summary>
		private string lastMarker;

		/// <summary>
		/// Quote-type lists are built only for Scripture content with the matching report setting
		/// on; Unknown widens to SupportedUnscoped, and Formatting is always treated as unexpected.
		/// </summary>
		protected ProcessQuotationRelatedTokens(ChecksDataSource source, CharacterCategorizer characterCategorizer, QuotationMarkInfo quotationCategorizer, bool isForScriptureContent)
		{
			this.source = source;
			if (isForScriptureContent && source.ScrText.Settings.ReportUnexpectedQuotes && source.ScrText.Settings.UnexpectedQuoteTypes != null)
			{
				unexpectedQuoteTypes = source.ScrText.Settings.UnexpectedQuoteTypes.GetQuoteTypes();
				if (unexpectedQuoteTypes.Contains(QuoteType.Unknown))
					unexpectedQuoteTypes.Add(QuoteType.SupportedUnscoped);
				unexpectedQuoteTypes.Add(QuoteType.Formatting);
			}
			if (isForScriptureContent && source.ScrText.Settings.ReportMissingExpectedQuotes && source.ScrText.Settings.ExpectedQuoteTypes != null)
			{
				expectedQuoteTypes = source.ScrText.Settings.ExpectedQuoteTypes.GetQuoteTypes();
				if (expectedQuoteTypes.Contains(QuoteType.Unknown))
					expectedQuoteTypes.Add(QuoteType.SupportedUnscoped);
			}
			this.characterCategorizer = characterCategorizer;
			this.quotationCategorizer = quotationCategorizer;
			this.isForScriptureContent = isForScriptureContent;
			rxQuotes = new Regex(quotationCategorizer.Pattern);
			apostropheCouldBeCofusing = IsAnyCharacterUsedAsEndOrContinuer(apostropheLikeCharacters);
		}

		/// <summary>
		/// Collects every closing mark of the three levels, splitting '|'-separated alternatives,
		/// and tests each apostrophe-like character by substring; e.g. an end setting of "”|’"
		/// yields two entries, and ’ matches the second.
		/// </summary>
		private bool IsAnyCharacterUsedAsEndOrContinuer(IEnumerable<char> apostropheLikeCharacters)
		{
			var settings = source.ScrText.Settings;
			var all = new HashSet<string>();
			all.UnionWith(settings.Quotes.End.Split('|').Union(settings.InnerQuotes.End.Split('|')).Union(settings.InnerInnerQuotes.End.Split('|')));
			return apostropheLikeCharacters.Any(a => all.Any(s => s.Contains(a)));
		}

		/// <summary>
		/// Queues, for one text token, a marker token at a paragraph start, then for each
		/// quotation-mark match a TextToken if word text precedes it, followed by the mark itself.
		/// </summary>
		public void ProcessToken(ITextToken tok)
		{
			if (ignoredCharacterStyles.Contains(tok.StyleName))
				return;

			if (tok.IsParagraphStart)
				CreateMarkerToken(tok);
			// Must run after CreateMarkerToken so the just-added empty marker can take this
			// token's first word.
			AddTextToMarkerTokens(tok);
			MatchCollection matches = rxQuotes.Matches(tok.Text);
			int textStart = 0;
			foreach (Match match in matches)
			{
				var text = tok.Text.Substring(textStart, match.Index - textStart);
				// The TextToken only records that a word came before the mark; e.g. marks at
				// offsets 8 and 11 in text starting "He said " add TextTokens at offsets 0 and 9,
				// each one character long.
				if (characterCategorizer.WordAndPuncts(text, true, true).Any(wap => wap.Word.Length > 0))
				{
					quotationRelatedTokens.Add(new TextToken(new TextTokenSubstring(tok, textStart, 1)));
				}
				CreateQuotationMarkToken(tok, match);
				textStart = match.Index + match.Length;
			}
		}

		/// <summary>
		/// Only Scripture content keeps verse tokens; they drive the missing-expected-quote and
		/// quote-open-too-long checks.
		/// </summary>
		public void AddVerseNumberToken(ITextToken tok)
		{
			if (isForScriptureContent)
			{
				verseTokens.Add(tok);
			}
		}

		/// <summary>
		/// Adds a zero-length marker token that AddTextToMarkerTokens later widens to the first
		/// word after it. Chapter numbers become "c", and verse numbers become "v" only when a
		/// continuer is required there. Any other style is also saved as lastMarker.
		/// </summary>
		public void CreateMarkerToken(ITextToken tok)
		{
			var tts = new TextTokenSubstring(tok, 0 ,0);
			string styleName;
			if (tok.TextType == TextType.ChapterNumber)
			{
				styleName = "c";
			}
			else if (tok.TextType == TextType.VerseNumber)
			{
				// No paragraph marker seen yet, or no continuer required at this verse start: the
				// verse number adds no marker.
				if (lastMarker == null || !quotationCategorizer.IsContinuerRequired("v", lastMarker, previousMarker))
					return;
				styleName = "v";
			}
			else
			{
				styleName = tok.StyleName;
				lastMarker = styleName;
			}
			quotationRelatedTokens.Add(new MarkerToken(tts, styleName));
		}

		/// <summary>
		/// Gives each trailing marker that still has empty text this token's first word, or its
		/// first character if it has no word. Walks backwards over non-marker tokens and stops at
		/// the first filled marker, so several empty markers, e.g. a chapter then a paragraph,
		/// share the same word.
		/// </summary>
		private void AddTextToMarkerTokens(ITextToken tok)
		{
			// Empty text, or a paragraph that holds only "[", leaves the markers empty for the
			// next token.
			if (tok.Text.Length == 0 || tok.IsParagraphStart && tok.Text.Trim() == "[")
				return;

			var start = 0;
			var length = 0;

			foreach (WordAndPunct word in characterCategorizer.WordAndPuncts(tok.Text, true, true))
			{
				if (word.Word.Length > 0)
				{
					start = word.Offset;
					length = word.Word.Length;
					break;
				}
			}
			if (length == 0)
				length = 1;

			for (var i = quotationRelatedTokens.Count - 1; i >= 0; i--)
			{
				var markerTok = quotationRelatedTokens[i] as MarkerToken;
				if (markerTok != null)
				{
					if (markerTok.Tts.Text != "")
						return;

					var tts = new TextTokenSubstring(tok, start, length);
					tts.InventoryText = markerTok.StyleName;
					quotationRelatedTokens[i] = new MarkerToken(tts, markerTok.StyleName);
				}
			}
		}

		private void CreateQuotationMarkToken(ITextToken tok, Match match)
		{
			var quoteToken = new QuotationMarkToken(new TextTokenSubstring(tok, match.Index, match.Length), quotationCategorizer);
			quotationRelatedTokens.Add(quoteToken);
		}

		/// <summary>
		/// Markers unknown to the stylesheet count as verse text, so they are still processed.
		/// </summary>
		private ScrTextType GetTextType(string marker)
		{
			return source.ScrText.ScrStylesheet(source.BookNum).GetTag(marker)?.TextType ?? ScrTextType.Versetext;
		}

		/// <summary>
		/// Resumes at currentToken, so each call handles only tokens queued since the last one.
		/// Quotation marks go to CheckQuote, and markers update the three-marker history before
		/// ProcessMarkerToken.
		/// </summary>
		public virtual void ProcessCurrentResults()
		{
			// With no open quote, speaker data left from an earlier quote must not affect new
			// ones.
			if (level1 == null)
				potentialLevel1Characters.Clear();
			while (currentToken < quotationRelatedTokens.Count)
			{
				var currentTok = quotationRelatedTokens[currentToken];
				if (currentTok is QuotationMarkToken qmTok)
				{
					var text = qmTok.Tts.Token.Text;
					var start = qmTok.Tts.Offset;
					var end = start + qmTok.Tts.Length;
					// Only exact matches of a level's closing string count; a closer with
					// word-forming characters on both sides is reported and skipped without
					// touching the nesting state.
					bool isEndOrContinuer = qmTok.Tts.Text == quotationCategorizer.Quotes.End || qmTok.Tts.Text == quotationCategorizer.InnerQuotes.End || qmTok.Tts.Text == quotationCategorizer.InnerInnerQuotes.End;
					if (start > 0 && characterCategorizer.IsWordFormingCharacter(text[start - 1]) && end < text.Length && characterCategorizer.IsWordFormingCharacter(text[end]) && isEndOrContinuer)
					{
						PrintError(qmTok, Text(Msg.WrongUseOfClosingQuote, qmTok.Tts.Text));
						currentToken++;
						continue;
					}
					CheckQuote(qmTok);
				}
				else if (currentTok is MarkerToken mTok)
				{
					// The history shifts for every marker, even markers whose text type keeps them
					// from further processing.
					thirdMarker = previousMarker;
					previousMarker = marker;
					marker = mTok.StyleName;
					if (!isForScriptureContent || GetTextType(marker) == ScrTextType.Versetext)
						ProcessMarkerToken(mTok);
				}
				currentToken++;
			}
		}

		/// <summary>
		/// Handles a paragraph break while a quote is open. Matched continuers are skipped; a quote
		/// flagged to end at the paragraph closes silently. Otherwise it is reported as open too
		/// long, kept open with NoContinuer when the verse data suggests the speech goes on, or
		/// closed with NoContinuerOrNotClosed.
		/// </summary>
		private void ProcessMarkerToken(MarkerToken mTok)
		{
			SetLevel1ParagraphStatus(mTok);
			var continuersNeeded = GetContinuersNeeded();

			if (continuersNeeded?.Count > 0)
			{
				if (MatchContinuers(mTok, currentToken, continuersNeeded))
				{
					// Skips the continuer tokens after the marker; the loop in
					// ProcessCurrentResults then steps past the marker itself.
					currentToken += continuersNeeded.Count;
				}
				else
				{
					// GetContinuersNeeded returns items only while level1 is open, so level1 is
					// non-null here.
					if (level1.EndedByParagraphIfNoContinuers)
					{
						PrintTrace(mTok, Msg.Trace_Closer);
						ClearLevel1();
						IfNotClosed(2);
						level2 = null;
						level3 = null;
					}
					else
					{
						var verseRef = GetVerseRef(quotationRelatedTokens[currentToken]);
						// Different verse means the break is not in the verse where the quote
						// began.
						bool inDifferentVerse = !GetVerseRef(level1).Equals(verseRef);
						if (inDifferentVerse && potentialLevel1Characters.Any())
						{
							// None of the speakers expected at the opener occur in this verse,
							// even counting rare ones, so the quote is reported as open too long
							// and all levels are closed.
							if (!potentialLevel1Characters.Intersect(GetCharacters(verseRef, true).Select(c => c.Character)).Any())
							{
								ReportQuoteOpenTooLong(verseRef);
								ClearLevel1();
								level2 = null;
								level3 = null;
								return;
							}
						}

						// A speaker who explicitly starts a quote here, or is initially quoted in
						// a later verse, suggests only the continuer is missing; otherwise the
						// quote is treated as never closed and all levels are dropped.
						if (potentialLevel1Characters.Intersect(GetCharacters(verseRef).Where(c => c.ExpectedPosition == QuotePosition.ExplicitlyStartsQuote || (inDifferentVerse && c.ExpectedPosition == QuotePosition.InitiallyQuoted)).Select(c => c.Character)).Any())
							MissingContinuers(continuersNeeded, mTok, Msg.NoContinuer);
						else
						{
							MissingContinuers(continuersNeeded, mTok, Msg.NoContinuerOrNotClosed);
							ClearLevel1();
							level2 = null;
							level3 = null;
						}
					}
				}
			}
		}

		/// <summary>
		/// Omits the verse when the break falls right after the opener's verse range; e.g. opener
		/// in 5-6 and break in 7 gives the short message, break in 9 names "9", and a break in
		/// chapter 4 after an opener in chapter 3 prefixes "4" and the project's chapter-verse
		/// separator.
		/// </summary>
		private void ReportQuoteOpenTooLong(VerseRef verseRef)
		{
			var level1VerseRef = GetVerseRef(level1);
			var lastVerseInVerseBlock = level1VerseRef.AllVerses().Last();
			if (lastVerseInVerseBlock.VerseNum + 1 == verseRef.VerseNum)
				PrintError(level1, Text(Msg.QuoteOpenTooLong));
			else
			{
				var sb = new StringBuilder(verseRef.Verse);
				if (verseRef.ChapterNum != level1VerseRef.ChapterNum)
				{
					sb.Insert(0, source.ScrText.Settings.ChapterVerseSeparator);
					sb.Insert(0, verseRef.Chapter);
				}
				PrintError(level1, Text(Msg.QuoteOpenTooLong, sb.ToString()));
			}
		}

		/// <summary>
		/// Characters the control character-verse data lists for the verse, without the "Needs
		/// Review" entry; rare ones are included only when asked.
		/// </summary>
		private HashSet<CharacterSpeakingMode> GetCharacters(VerseRef verseRef, bool includeRare = false)
		{
			var chars = ControlCharacterVerseData.Singleton.GetCharacters(verseRef.BookNum, verseRef.ChapterNum,
				new Glyssen.Shared.Verse(verseRef.Verse), verseRef.Versification, includeRare);
			chars.RemoveWhere(c => c.Character == "Needs Review");
			return chars;
		}

		/// <summary>
		/// Ends a run: checks remaining verses for missing expected quotes and for a quote open too
		/// long, flushes the pending report, reports levels still open and resets the state.
		/// </summary>
		public void FinalizeResult()
		{
			if (source.ScrText.Settings.ReportMissingExpectedQuotes)
			{
				foreach (var tok in verseTokens)
				{
					CheckForMissingExpectedQuote(tok);
				}
			}

			FinalizePendingMissingExpectedQuote();

			// Starts at index 1, skipping the first remaining verse token, and stops once no
			// level-1 quote is open, since the check needs one.
			for (int i = 1; i < verseTokens.Count; i++)
			{
				if (level1 == null)
					break;
				var vRefToken = (ParatextTextToken)verseTokens[i];
				var verseRef = vRefToken.VerseRef;
				if (vRefToken.VerseContainsVerseText())
					CheckForQuoteOpenTooLong(verseRef);
			}

			verseTokens.Clear();
			// Without a top-level closer, an open quote is never reported as unclosed.
			if (quotationCategorizer.TopLevelClosingDoesNotExist)
			{
				ClearLevel1();
			}
			// Called without a marker so that an alternate level-1 quote a paragraph may close is
			// cleared here rather than reported.
			SetLevel1ParagraphStatus();
			IfNotClosed(1);
			quotationRelatedTokens.Clear();
			ClearLevel1();
			level2 = null;
			level3 = null;
			currentToken = 0;
		}

		private void FinalizePendingMissingExpectedQuote()
		{
			if (pendingMissingExpectedQuote != null)
			{
				pendingMissingExpectedQuote.PrintError();
				pendingMissingExpectedQuote = null;
			}
		}

		/// <summary>
		/// Skipped while a level-1 quote is open, since that verse already counts as quoted.
		/// Narrators with a Normal quote type are dropped, and only speakers whose quote type is in
		/// expectedQuoteTypes count; any that remain make the verse join or start a pending report.
		/// </summary>
		private void CheckForMissingExpectedQuote(ITextToken tok)
		{
			if (level1 != null)
				return;

			var verseRef = ((ParatextTextToken) tok).VerseRef;

			if (verseRef.ValidStatus != VerseRef.ValidStatusType.Valid)
				return;

			var originalExpectedSpeakers = GetCharacters(verseRef)
				.Where(cv => cv.QuoteType != QuoteType.Normal ||
							 !CharacterVerseData.IsCharacterOfType(cv.Character, CharacterVerseData.StandardCharacter.Narrator))
				.Where(cv => expectedQuoteTypes.Contains(cv.QuoteType)).ToList();

			if (originalExpectedSpeakers.Any())
			{
				MissingExpectedQuote.ExtendOrReportAndCreateNew(ref pendingMissingExpectedQuote, tok, originalExpectedSpeakers, PrintError);
			}
		}

		/// <summary>
		/// Acts only on an open level-1 quote using alternate marks when alternates may be closed
		/// by a paragraph. With no marker it clears the quote. At a paragraph needing an alternate
		/// continuer it flags the quote to end if none follows. A follow-on style keeps it open,
		/// and any other paragraph closes it and reports open inner levels.
		/// </summary>
		private void SetLevel1ParagraphStatus(MarkerToken mTok = null)
		{
			if (level1 != null && quotationCategorizer.AltCanBeClosedByParagraph && IsAlternate(level1, 1))
			{
				if (mTok == null)
				{
					ClearLevel1();
				}
				else
				{
					if (quotationCategorizer.Continuer.AltContinuer != "" && quotationCategorizer.IsContinuerRequired(marker, previousMarker, thirdMarker))
						level1.EndedByParagraphIfNoContinuers = true;
					else if (ScrStylesheet.followOnParagraphStylesRegex.IsMatch(marker))
						level1.EndedByParagraphIfNoContinuers = false;
					else
					{
						PrintTrace(mTok, Msg.Trace_Closer);
						ClearLevel1();
						IfNotClosed(2);
					}
				}
			}
		}

		/// <summary>
		/// Compares with the level's marks as configured now, not as they were when the token was
		/// made.
		/// </summary>
		private bool IsAlternate(QuotationMarkToken token, int level)
		{
			var tts = token.Tts.Text;
			var quotes = GetQuotationMarksForLevel(level);
			return quotes.AltBegin == tts || quotes.AltEnd == tts;
		}

		/// <summary>
		/// Any level other than 1 or 2 maps to the inner-inner marks.
		/// </summary>
		private QuoteMarks GetQuotationMarksForLevel(int level)
		{
			switch (level)
			{
				case 1:
					return quotationCategorizer.Quotes;
				case 2:
					return quotationCategorizer.InnerQuotes;
				default:
					return quotationCategorizer.InnerInnerQuotes;
			}
		}

		/// <summary>
		/// Lists the continuers expected after a paragraph marker, outermost first, one per open
		/// level with its setting on and a non-empty continuer; e.g. level1 and level2 open with
		/// both set gives two items. Empty unless level1 is open and either a continuer is required
		/// here or level1 is flagged to end at the paragraph.
		/// </summary>
		private List<string> GetContinuersNeeded()
		{
			List<string> continuersNeeded = new List<string>();
			if (level1 != null && (level1.EndedByParagraphIfNoContinuers || quotationCategorizer.IsContinuerRequired(marker, previousMarker, thirdMarker)))
			{
				// Note that we use the current value of level1.IsAlternate here in case the quotationCategorizer
				// has been changed by the user since this quote was opened.
				var continuer = "";
				if (quotationCategorizer.ContinueQuotes)
				{
					continuer = quotationCategorizer.Continuer.Get(IsAlternate(level1, 1));
					if (continuer != "")
						continuersNeeded.Add(continuer);
				}
				if (quotationCategorizer.ContinueInnerQuotes && level2 != null)
				{
					continuer = quotationCategorizer.InnerContinuer.Get(IsAlternate(level2, 2));
					if (continuer != "")
						continuersNeeded.Add(continuer);
				}
				if (quotationCategorizer.ContinueInnerQuotes && level3 != null)
				{
					continuer = quotationCategorizer.InnerInnerContinuer.Get(IsAlternate(level3, 3));
					if (continuer != "")
						continuersNeeded.Add(continuer);
				}
			}
			return continuersNeeded;
		}

		/// <summary>
		/// i is the marker's index; the continuers must be the quotation-mark tokens right after
		/// it, in order and with exact text. The marker's substring holds the paragraph's first
		/// word, so a word at offset 0 whose first character differs from the first continuer's
		/// fails at once.
		/// </summary>
		private bool MatchContinuers(MarkerToken mTok, int i, List<string> continuersNeeded)
		{
			if (mTok.Tts != null && mTok.Tts.Offset <= 0 && mTok.Tts.Length != 0 && mTok.Tts.Text.Trim().Length != 0 && mTok.Tts.Text[0] != continuersNeeded[0][0])
				return false;

			var checkWhiteSpace = true;
			for (int j = 0; j < continuersNeeded.Count; j++)
			{
				if (i + j + 1 >= quotationRelatedTokens.Count ||
					!(quotationRelatedTokens[i + j + 1] is QuotationMarkToken qmt) ||
					continuersNeeded[j] != qmt.Tts.Text)
				{
					return false;
				}
				// Whitespace after continuers is checked only up to the first error, so one
				// problem is not reported at every level.
				if (checkWhiteSpace)
					checkWhiteSpace = CheckWhitespaceOpen(j + 1, qmt, true);
				// The continuer's position j is cast to ContinuerLevels for the trace.
				PrintTrace(qmt, (ContinuerLevels)j);
			}
			return true;
		}

		/// <summary>
		/// Before a token is checked, drains verse tokens for verses that precede it, checking each
		/// for a missing expected quote and a level-1 quote open too long, then flushes the pending
		/// missing-quote report. The flag below is true for any quotation-mark token.
		/// </summary>
		protected void HandlePrecedingMissingQuotesOrClosers(QuotationRelatedToken qrTok)
		{
			var tok = (ParatextTextToken)qrTok.Tts.Token;
			var tokRef = tok.VerseRef;
			var tokenIsClosingQuotationMark = qrTok is QuotationMarkToken;

			// For a non-quotation token while the open quote is flagged to end at a paragraph,
			// drains earlier verses. It also drains the token's own verse unless the token starts
			// it; verses without verse text are dropped unchecked.
			while (!tokenIsClosingQuotationMark && level1 != null && level1.EndedByParagraphIfNoContinuers)
			{
				var vTok = verseTokens.FirstOrDefault() as ParatextTextToken;
				if (vTok == null)
					break;
				var vTokVerseRef = vTok.VerseRef;
				int tokenComparison = vTokVerseRef.CompareTo(tokRef);
				if (tokenComparison > 0 || tokenComparison == 0 && tok.IsAtStartOfVerse())
					break;
				if (vTok.VerseContainsVerseText())
					RemoveVerseTokenAndCheckForQuoteOpenTooLong();
				else
					verseTokens.RemoveAt(0);
			}
			while (verseTokens.Any())
			{
				var vTok = (ParatextTextToken)verseTokens[0];
				var vRef = vTok.VerseRef;
				var vTokComesBeforeTok = vRef.CompareTo(tokRef);
				if (vTokComesBeforeTok < 0)
				{
					if (source.ScrText.Settings.ReportMissingExpectedQuotes)
						CheckForMissingExpectedQuote(vTok);
					RemoveVerseTokenAndCheckForQuoteOpenTooLong();
				}
				else
				{
					// A quotation mark in the same verse while a quote is open consumes that verse
					// token, unless the mark starts the verse with no word characters before it;
					// this keeps the verse from being checked again later.
					if (vTokComesBeforeTok == 0 && level1 != null &&
						tokenIsClosingQuotationMark &&
						!((qrTok.Tts.Offset <= 0 ||
						 !tok.Text.Substring(0, qrTok.Tts.Offset).Any(c => source.CharacterCategorizer.IsWordFormingCharacter(c))) && tok.IsAtStartOfVerse()))
					{
						verseTokens.RemoveAt(0);
					}
					break;
				}
			}
			FinalizePendingMissingExpectedQuote();
			// A quotation mark also checks its own verse against the speakers recorded at the
			// opener.
			if (tokenIsClosingQuotationMark)
				CheckForQuoteOpenTooLong(tokRef);
		}

		/// <summary>
		/// Checks only verses after the one where level1 began, then always removes the front verse
		/// token.
		/// </summary>
		private void RemoveVerseTokenAndCheckForQuoteOpenTooLong()
		{
			if (level1 != null)
			{
				var vRef = ((ParatextTextToken) verseTokens[0]).VerseRef;
				if (((ParatextTextToken)level1.Tts.Token).VerseRef.CompareTo(vRef) < 0)
				{
					CheckForQuoteOpenTooLong(vRef);
				}
			}
			verseTokens.RemoveAt(0);
		}

		/// <summary>
		/// Reports at most once per level-1 quote, only when the quote-type check is enabled and
		/// speakers were recorded at the opener; a verse passes if any recorded speaker is listed
		/// there, rare ones included.
		/// </summary>
		private void CheckForQuoteOpenTooLong(VerseRef verseRef)
		{
			if (!source.ScrText.Settings.QuoteTypesCheckEnabled || hadConsistencyError)
				return;

			if (level1 != null && potentialLevel1Characters.Any() && !GetCharacters(verseRef, true).Any(c => potentialLevel1Characters.Contains(c.Character)))
			{
				hadConsistencyError = true;
				ReportQuoteOpenTooLong(verseRef);
			}
		}

		/// <summary>
		/// Points first at the open opener, level1 or else level2, then at the marker with the list
		/// of continuers that were expected.
		/// </summary>
		private void MissingContinuers(IEnumerable<string> continuersNeeded, MarkerToken mTok, Msg msg)
		{
			if (level1 != null)
				PrintError(level1, Text(Msg.Opened));
			else if (level2 != null)
				PrintError(level2, Text(Msg.Opened));
			PrintError(mTok, new InventoryMessage(Text(msg, continuersNeeded.OfType<object>().ToArray()).Text, MessageId.Quot_ContinuerExpected));
		}

		/// <summary>
		/// Keeps potentialLevel1Characters tied to the quote that produced them.
		/// </summary>
		private void ClearLevel1()
		{
			level1 = null;
			potentialLevel1Characters.Clear();
		}

		/// <summary>
		/// Reports each open level at or deeper than the given one; level1 is skipped when flagged
		/// to end at a paragraph, since that counts as closed.
		/// </summary>
		private void IfNotClosed(int level)
		{
			if (level <= 1 && level1 != null && !level1.EndedByParagraphIfNoContinuers)
			{
				PrintError(level1, Text(Msg.NoCloser));
			}
			if (level <= 2 && level2 != null)
			{
				PrintError(level2, Text(Msg.NoCloser));
			}
			if (level <= 3 && level3 != null)
			{
				PrintError(level3, Text(Msg.NoCloser));
			}
		}

		/// <summary>
		/// Updates the nesting state for one mark. Level holds candidate roles: a positive n opens
		/// level n, a negative n closes it, and one mark may have several. Valid closers are tried
		/// first, then valid openers, closers that also end inner levels, closers with nothing
		/// open, and finally repeated or out-of-order openers, so the order decides which role
		/// wins.
		/// </summary>
		private void CheckQuote(QuotationMarkToken qmTok)
		{
			// Marks in footnote and cross-reference quotation styles are ignored unless the
			// project applies quote rules there.
			if (new[] { "fq", "fqa", "xq" }.Contains(qmTok.Tts.Token.StyleName) && !source.ScrText.Settings.ApplyQuoteRulesInFootnoteCitations)
				return;

			// testing for closing when all were open

			if (level1 != null && level2 != null && level3 != null && qmTok.Level.Contains(-1) && quotationCategorizer.QuoteClosesAllQuoteLevels)
			{
				PrintTrace(qmTok, Msg.Trace_Closer);
				level3 = null;
				level2 = null;
				ClearLevel1();
				CheckWhitespaceClose(1, qmTok);
				return;
			}

			// testing for closing when some were open

			if (level3 != null && qmTok.Level.Contains(-3))
			{
				CheckConsistency(level3, qmTok, 3, 3);
				PrintTrace(qmTok, Msg.Trace_InnerInnerCloser);
				CheckWhitespaceClose(3, qmTok);
				level3 = null;
				return;
			}

			if (level2 != null && level3 == null && qmTok.Level.Contains(-2))
			{
				CheckConsistency(level2, qmTok, 2, 2);
				PrintTrace(qmTok, Msg.Trace_InnerCloser);
				CheckWhitespaceClose(2, qmTok);
				level2 = null;
				return;
			}

			if (level1 != null && level2 == null && level3 == null && qmTok.Level.Contains(-1))
			{
				PrintTrace(qmTok, Msg.Trace_Closer);
				if (level1 != null)
				{
					CheckConsistency(level1, qmTok, 1, 1);
					ClearLevel1();
					CheckWhitespaceClose(1, qmTok);
				}
				return;
			}

			// With two levels open, a closes-all mark ends both without a consistency check.
			if (level1 != null && level2 != null && level3 == null && qmTok.Level.Contains(-1) && quotationCategorizer.QuoteClosesAllQuoteLevels)
			{
				PrintTrace(qmTok, Msg.Trace_Closer);
				level2 = null;
				ClearLevel1();
				CheckWhitespaceClose(1, qmTok);
				return;
			}

			// test for opening when some open

			if (level1 != null && level2 != null && level3 == null && qmTok.Level.Contains(3))
			{
				PrintTrace(qmTok, Msg.Trace_InnerInnerOpener);
				if (quotationCategorizer.LevelHasAlternate(2))
					CheckConsistencyBegin(level2, qmTok, 2, 3);
				else if (quotationCategorizer.LevelHasAlternate(1))
					CheckConsistencyBegin(level1, qmTok, 1, 3);
				level3 = qmTok;
				CheckWhitespaceOpen(3, qmTok);
				return;
			}

			if (level1 != null && level2 == null && level3 == null && qmTok.Level.Contains(2))
			{
				PrintTrace(qmTok, Msg.Trace_InnerOpener);
				level2 = qmTok;
				CheckWhitespaceOpen(2, qmTok);
				if (quotationCategorizer.LevelHasAlternate(1))
					CheckConsistencyBegin(level1, qmTok, 1, 2);
				return;
			}
			// A flagged level-1 quote counts as closed, so a new opener replaces it without an
			// unclosed error.
			if (level1 == null || level1.EndedByParagraphIfNoContinuers)
			{
				if (level2 == null && level3 == null && qmTok.Level.Contains(1))
				{
					OpenLevelOne(qmTok);
					CheckWhitespaceOpen(1, qmTok);
					return;
				}
			}
			// Without a top-level closer, each level-1 opener starts a new quote, even over an
			// open one.
			if (quotationCategorizer.TopLevelClosingDoesNotExist && level2 == null && level3 == null && qmTok.Level.Contains(1))
			{
				OpenLevelOne(qmTok);
				CheckWhitespaceOpen(1, qmTok);
				return;
			}

			// A level-2 closer with level 3 still open closes both and reports level 3 as
			// unclosed.
			if (level2 != null && level3 != null && qmTok.Level.Contains(-2))
			{
				PrintTrace(qmTok, Msg.Trace_InnerCloser_StillOpen);
				IfNotClosed(3);
				level2 = null;
				level3 = null;
				return;
			}

			// A level-1 closer with inner levels open closes everything and reports the inner
			// levels.
			if (level1 != null && (level2 != null || level3 != null) && qmTok.Level.Contains(-1))
			{
				PrintTrace(qmTok, Msg.Trace_Closer_StillOpen);
				IfNotClosed(2);
				ClearLevel1();
				level2 = null;
				level3 = null;
				return;
			}

			// illegal closing quotation marks

			bool isPossibleApostrophe = apostropheCouldBeCofusing && qmTok.Tts.Text.Length == 1 && apostropheLikeCharacters.Contains(qmTok.Tts.Text[0]);

			if (level1 == null && qmTok.Level.Contains(-1))
			{
				PrintTrace(qmTok, Msg.Trace_Closer_NotOpen);
				PrintError(qmTok, Text(Msg.NoOpener, isPossibleApostrophe, qmTok));
				return;
			}
			if (level2 == null && qmTok.Level.Contains(-2))
			{
				PrintTrace(qmTok, Msg.Trace_InnerCloser_NotOpen);
				PrintError(qmTok, Text(Msg.NoOpener, isPossibleApostrophe, qmTok));
				return;
			}
			if (level3 == null && qmTok.Level.Contains(-3))
			{
				PrintTrace(qmTok, Msg.Trace_InnerInnerCloser_NotOpen);
				PrintError(qmTok, Text(Msg.NoOpener, isPossibleApostrophe, qmTok));
				return;
			}

			// illegal begin quotation marks

			if (level3 != null && qmTok.Level.Contains(3))
			{
				PrintTrace(qmTok, Msg.Trace_InnerInnerOpener_AlreadyOpen);
				if (!level3.Tts.Text.Equals(qmTok.Tts.Text) && level3.Tts.Text.Equals(quotationCategorizer.InnerInnerQuotes.AltBegin))
				{
					InventoryMessage ierr = Text(Msg.NoCloserForAlternate, 3, quotationCategorizer.InnerInnerQuotes.Begin, level3.Tts.Text);
					PrintError(level3, ierr);
				}
				else
					IfNotClosed(3);
				level3 = qmTok;
				return;
			}
			// With level1 null, a level-2 opener here is not kept and falls through to the
			// QuoteMissing case below.
			if (level2 != null || level3 != null)
			{
				if (qmTok.Level.Contains(2))
				{
					PrintTrace(qmTok, Msg.Trace_InnerOpener_AlreadyOpen);
					if (level2 != null && !level2.Tts.Text.Equals(qmTok.Tts.Text) && level2.Tts.Text.Equals(quotationCategorizer.InnerQuotes.AltBegin))
					{
						InventoryMessage err = Text(Msg.NoCloserForAlternate, 2, quotationCategorizer.InnerQuotes.Begin, level2.Tts.Text);
						PrintError(level2, err);
					}
					else
						IfNotClosed(2);
					if (level1 != null)
					{
						level2 = qmTok;
						return;
					}
				}
			}
			if (level1 != null && qmTok.Level.Contains(1))
			{
				PrintTrace(qmTok, Msg.Trace_Opener_AlreadyOpen);
				if (!level1.Tts.Text.Equals(qmTok.Tts.Text) && level1.Tts.Text.Equals(quotationCategorizer.Quotes.AltBegin))
				{
					// Error since an alternate (single) open quote was replace by a regular (double) open quote, but the previous
					// open has not been replaced by a regular (double) closing quote
					InventoryMessage err = Text(Msg.NoCloserForAlternate, 1, quotationCategorizer.Quotes.Begin, level1.Tts.Text);
					PrintError(level1, err);
				}
				else
					IfNotClosed(1);
				level2 = null;
				level3 = null;
				OpenLevelOne(qmTok);
				return;
			}
			// An opener without its outer quote is reported but still kept, so its closer is
			// accepted later.
			if (level1 == null && qmTok.Level.Contains(2))
			{
				PrintTrace(qmTok, Msg.Trace_InnerOpener_NotOpen);
				PrintError(qmTok, Text(Msg.QuoteMissing));
				level2 = qmTok;
				return;
			}
			if ((level1 == null || level2 == null) && qmTok.Level.Contains(3))
			{
				PrintTrace(qmTok, Msg.Trace_InnerInnerOpener_NotOpen);
				PrintError(qmTok, Text(Msg.QuoteOrQuoteQuoteMissing));
				level3 = qmTok;
				return;
			}
			// No candidate role fits the current state.
			PrintError(qmTok, new InventoryMessage(Localizer.Str("ProcessQuotationRelatedTokens_41", "Unexpected quotation mark value"), MessageId.Quot_Unexpected));
		}

		/// <summary>
		/// Records the verse's speakers for open-too-long checks, only for Scripture in Old or New
		/// Testament books outside verse 0 of chapter 1 or earlier. With unexpected-quote reporting
		/// on, the opener is reported when no speakers are listed, or when all non-Interruption
		/// quote types are unexpected. If every speaker is an Interruption the type list is empty,
		/// so it is reported with no types.
		/// </summary>
		private void OpenLevelOne(QuotationMarkToken qmTok)
		{
			potentialLevel1Characters.Clear();
			var verseRef = GetVerseRef(qmTok);
			if (isForScriptureContent && Canon.IsBookOTNT(verseRef.BookNum) && (verseRef.ChapterNum > 1 || verseRef.VerseNum > 0))
			{
				var charactersInVerse = GetCharacters(verseRef);
				potentialLevel1Characters.AddRange(charactersInVerse.Select(c => c.Character));
				if (source.ScrText.Settings.ReportUnexpectedQuotes)
				{
					if (charactersInVerse.Any())
					{
						var types = charactersInVerse.Where(c => c.QuoteType != QuoteType.Interruption)
							.Select(c => c.QuoteType).Distinct().ToArray();
						if (types.All(c => unexpectedQuoteTypes.Contains(c)))
							PrintError(qmTok, Text(Msg.UnexpectedQuote, types.Select(t => (object)t.GetLocalizedString()).ToArray()));
					}
					else
						PrintError(qmTok, Text(Msg.UnexpectedQuote));
				}
			}
			PrintTrace(qmTok, Msg.Trace_Opener);
			level1 = qmTok;
			// A new quote gets its own chance to report a consistency or open-too-long error.
			hadConsistencyError = false;
		}

		/// <summary>
		/// Returns false when an error was reported, which MatchContinuers relies on; the checks
		/// run only when invisible characters are allowed. '\0' (setting ANY) accepts anything, and
		/// null means no whitespace may follow. Otherwise exactly the configured character must
		/// follow.
		/// </summary>
		private bool CheckWhitespaceOpen(int level, QuotationMarkToken qmTok, bool continuer = false)
		{
			if (!source.ScrText.Settings.AllowInvisibleChars)
				return true;
			var expectedWsOpt = GetExpectedWhitespaceForLevel(level);
			var wsTok = qmTok.GetWhitespaceTokenAfter();
			if (expectedWsOpt == '\0')
				return true;
			if (!expectedWsOpt.HasValue)
			{
				if (wsTok == null)
					return true;
				PrintError(wsTok, Text(continuer ? Msg.UnexpectedWhitespaceAfterContinuer : Msg.UnexpectedWhitespaceAfterQuote, wsTok.Tts.Text[0]));
				return false;
			}
			if (wsTok == null)
			{
				PrintError(qmTok, Text(Msg.MissingWhitespaceAfterQuote, expectedWsOpt.Value, qmTok.Tts.Text));
				return false;
			}
			if (expectedWsOpt.Value == wsTok.Tts.Text[0])
				return true;
			PrintError(wsTok, Text(Msg.IncorrectWhitespaceAfterQuote, expectedWsOpt.Value, wsTok.Tts.Text[0]));
			return false;
		}

		/// <summary>
		/// Mirror of CheckWhitespaceOpen for the whitespace before a closing mark; it returns
		/// nothing.
		/// </summary>
		private void CheckWhitespaceClose(int level, QuotationMarkToken qmTok)
		{
			if (!source.ScrText.Settings.AllowInvisibleChars)
				return;
			var expectedWsOpt = GetExpectedWhitespaceForLevel(level);
			if (expectedWsOpt == '\0')
				return;
			var wsTok = qmTok.GetWhitespaceTokenBefore();
			if (!expectedWsOpt.HasValue)
			{
				if (wsTok != null)
					PrintError(wsTok, Text(Msg.UnexpectedWhitespaceBeforeQuote, wsTok.Tts.Text[0]));
				return;
			}
			if (wsTok == null)
			{
				PrintError(qmTok, Text(Msg.MissingWhitespaceBeforeQuote, expectedWsOpt.Value, qmTok.Tts.Text));
				return;
			}
			if (expectedWsOpt.Value == wsTok.Tts.Text[0])
				return;
			PrintError(wsTok, Text(Msg.IncorrectWhitespaceBeforeQuote, expectedWsOpt.Value, wsTok.Tts.Text[0]));
		}

		/// <summary>
		/// Maps a level's setting to a character: empty or malformed gives null (none expected),
		/// and "ANY" gives '\0'. A six-character "U+" code gives that code unit, e.g. "U+0020"
		/// parses hex 0020 to 32, a space. Levels outside 1–3 give null.
		/// </summary>
		private char? GetExpectedWhitespaceForLevel(int level)
		{
			string setting;
			switch (level)
			{
				case 1:
					setting = source.ScrText.Settings.QuoteFirstLevelSpace;
					break;
				case 2:
					setting = source.ScrText.Settings.QuoteSecondLevelSpace;
					break;
				case 3:
					setting = source.ScrText.Settings.QuoteThirdLevelSpace;
					break;
				default:
					return null;
			}

			if (string.IsNullOrEmpty(setting))
				return null;
			if (setting == "ANY")
				return '\0';
			var validEncoding = setting.Length == 6 && Regex.IsMatch(setting, "^U\\+[0-9a-f]{4}", RegexOptions.IgnoreCase);
			if (!validEncoding)
				return null;
			return (char)int.Parse(setting.Substring(2), NumberStyles.HexNumber);
		}

		/// <summary>
		/// Each queued token wraps a ParatextTextToken, so the cast yields the verse it lies in.
		/// </summary>
		private static VerseRef GetVerseRef(QuotationRelatedToken token)
		{
			return ((ParatextTextToken)token.Tts.Token).VerseRef;
		}

		/// <summary>
		/// Skips the check when the deeper level has no alternate marks to compare.
		/// </summary>
		private void CheckConsistencyBegin(QuotationMarkToken level, QuotationMarkToken qmTok, int refLevel, int nextLevel)
		{
			if (quotationCategorizer.LevelHasAlternate(nextLevel))
				CheckConsistency(level, qmTok, refLevel, nextLevel);
		}

		/// <summary>
		/// Requires a mark to match the reference quote in using primary or alternate marks,
		/// reporting once per level-1 quote. When refLevel equals tokLevel a closer is checked
		/// against its opener, and the expected mark is that level's End or AltEnd. Otherwise an
		/// inner opener is checked, and the expected mark is the deeper level's Begin or AltBegin.
		/// </summary>
		private void CheckConsistency(QuotationMarkToken level, QuotationMarkToken qmTok, int refLevel, int tokLevel)
		{
			if (hadConsistencyError)
				return;
			if (!IsAlternate(level, refLevel) && IsAlternate(qmTok, tokLevel))
			{
				var refQuotes = refLevel == tokLevel ? GetQuotationMarksForLevel(refLevel).End : GetQuotationMarksForLevel(tokLevel).Begin;
				PrintError(qmTok, Text(Msg.PrimaryQuoteRequired, qmTok.Tts.Text, refQuotes));
				hadConsistencyError = true;
			}
			else if (IsAlternate(level, refLevel) && !IsAlternate(qmTok, tokLevel))
			{
				var qm = GetQuotationMarksForLevel(refLevel);
				var refQuotes = qm.AltBegin;
				var tokQuotes = refLevel == tokLevel ? qm.AltEnd : GetQuotationMarksForLevel(tokLevel).AltBegin;
				PrintError(qmTok, Text(Msg.AlternateQuoteRequired, refQuotes, qmTok.Tts.Text, tokQuotes));
				hadConsistencyError = true;
			}
		}

		/// <summary>
		/// Subclasses decide how errors and traces are recorded.
		/// </summary>
		protected abstract void PrintError(QuotationRelatedToken qrTok, InventoryMessage message);
		protected abstract void PrintTrace(QuotationRelatedToken qmTok, ContinuerLevels message);
		protected abstract void PrintTrace(QuotationRelatedToken qmTok, Msg message);

		/// <summary>
		/// Pending missing-expected-quote report that grows over adjacent verses, so a run of such
		/// verses yields one error.
		/// </summary>
		class MissingExpectedQuote
		{
			private ParatextTextToken token;
			private readonly List<CharacterSpeakingMode> expectedSpeakers;
			private readonly Action<QuotationRelatedToken, InventoryMessage> reportError;

			private MissingExpectedQuote(ITextToken firstTok, IEnumerable<CharacterSpeakingMode> expectedSpeakers, Action<QuotationRelatedToken, InventoryMessage> reportError)
			{
				token = (ParatextTextToken)firstTok;
				this.expectedSpeakers = expectedSpeakers.ToList();
				this.reportError = reportError;
			}

			/// <summary>
			/// Extends the pending report when possible, otherwise prints it and starts a new one
			/// from this token; the ref argument is replaced in place.
			/// </summary>
			public static void ExtendOrReportAndCreateNew(ref MissingExpectedQuote pendingMissingExpectedQuote, ITextToken token, IReadOnlyList<CharacterSpeakingMode> expectedSpeakers, Action<QuotationRelatedToken, InventoryMessage> reportError)
			{
				var asParatextTextToken = (ParatextTextToken)token;
				if (pendingMissingExpectedQuote == null || !pendingMissingExpectedQuote.TryExtend(asParatextTextToken, expectedSpeakers))
				{
					pendingMissingExpectedQuote?.PrintError();
					pendingMissingExpectedQuote = new MissingExpectedQuote(asParatextTextToken, expectedSpeakers, reportError);
				}
			}

			/// <summary>
			/// Extends only when the new verse equals or directly follows the last verse of the
			/// held range and shares at least one character with it. E.g. pending 5 and new 6
			/// become 5-6, and a following 7 gives 5-7. A new 9 fails, and the caller prints 5-7.
			/// </summary>
			private bool TryExtend(ParatextTextToken newToken, IReadOnlyList<CharacterSpeakingMode> newExpectedSpeakers)
			{
				int endVerse = token.VerseRef.AllVerses().Last().VerseNum;
				int nextVerse = newToken.VerseRef.VerseNum;

				if (endVerse + 1 != nextVerse && endVerse != nextVerse)
					return false;

				if (!newExpectedSpeakers.Select(s => s.Character).Intersect(expectedSpeakers.Select(s => s.Character)).Any())
					return false;

				var newVerseRef = token.VerseRef.Clone();
				// The range runs from the held token's verse number to the last verse of the new
				// token, and a rebuilt token replaces the held one.
				newVerseRef.Verse = $"{token.VerseRef.VerseNum}-{newToken.VerseRef.AllVerses().Last().VerseNum}";
				token = new ParatextTextToken(token.Text, newVerseRef, token.VerseOffset, null, null, token.Style, token.TextType, token.IsParagraphStart, token.IsNoteStart, token.IsCellStart);

				// Adds only speakers whose character and quote type pair is not yet held.
				var adjacentExpectedSpeakers =
					newExpectedSpeakers.Where(t =>
						!expectedSpeakers.Any(e => e.Character == t.Character && e.QuoteType == t.QuoteType)).ToList();
				expectedSpeakers.AddRange(adjacentExpectedSpeakers);

				return true;
			}

			/// <summary>
			/// Merges the speakers' quote types, coalesces equivalent ones and reports them on a
			/// zero-length "v" marker at the start of the held range.
			/// </summary>
			public void PrintError()
			{
				var quoteTypes = new HashSet<QuoteType>(expectedSpeakers.Select(s => s.QuoteType));
				CoalesceEquivalentQuoteTypes(quoteTypes);
				var quoteTypesStrings = new HashSet<object>();
				quoteTypesStrings.AddRange(quoteTypes.Select(s => (object)s.GetLocalizedString()));
				reportError(new MarkerToken(new TextTokenSubstring(token, 0, 0), "v"), Text(Msg.MissingExpectedQuote, quoteTypesStrings.ToArray()));
			}
		}

		/// <summary>
		/// Paragraph, chapter or verse break in the queue; its substring starts empty and later
		/// covers the first word after it.
		/// </summary>
		class MarkerToken : QuotationRelatedToken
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

		/// <summary>
		/// Placeholder showing that word text came before the next quotation mark.
		/// </summary>
		internal class TextToken : QuotationRelatedToken
		{
			public TextToken(TextTokenSubstring tts) : base(tts)
			{
			}
		}
	}
}

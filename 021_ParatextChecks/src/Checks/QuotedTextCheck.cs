using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NetLoc;
using SIL.Scripture;
using PtxUtils;

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// Finds missing, literally typed, quotes in notes
	/// where they appear to reference a verse
	/// </summary>
	public class QuotedTextCheck : ScriptureCheckBase
	{
		private ScrText scrText = null;
		private QuotedTextCheckMarkerSink quotedTextSink;

		/// <summary>
		/// Gets the type.
		/// </summary>
		public override Enum<CheckType> Type
		{
			get { return CheckType.QuotedText; }
		}

		/// <summary>
		/// Gets the needed format.
		/// </summary>
		public override CheckDataFormat NeededFormat
		{
			get { return CheckDataFormat.UsfmTokens; }
		}

		/// <summary>
		/// Gets the check mark settings key.
		/// </summary>
		/// <value>The check mark setting.</value>
		public override string CheckMarkSettingsKey
		{
			get { return "Check_QuotedText"; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance needs setup.
		/// </summary>
		public override bool SetupComplete { get { return true; } }

		/// <summary>
		/// Gets the command that will bring up the setup (or property) window for a check.
		/// </summary>
		public override string LocalizedSetupCommand
		{
			get { return ""; }
		}

		/// <summary>
		/// Initializes the check.  Will be called at least once per run.
		/// </summary>
		public override void Initialize(ChecksDataSource source)
		{
			scrText = source.ScrText;
			quotedTextSink = new QuotedTextCheckMarkerSink(this.scrText, source.SbaContentOnly);
		}

		/// <summary>
		/// Runs the check.
		/// </summary>
		/// <param name="bookNum">The book number of the book to be processed.</param>
		/// <param name="source"></param>
		/// <param name="recordError">The error recorder.</param>
		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			// Parsing starts at verse 0 of chapter 1 so text before the first verse has a
			// reference. Initialize must have run first, since it sets scrText and the sink.
			VerseRef vref = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);

			List<UsfmToken> tokens = source.UsfmTokens;

		    quotedTextSink.RecordError = recordError;
			new UsfmParser(scrText, scrText.ScrStylesheet(bookNum), tokens, vref, quotedTextSink).ProcessTokens();
		}

		private class QuotedTextCheckMarkerSink : UsfmParserSink
		{
			/// <summary>
			/// Only keyword and quotation text is compared with the verse. Other note character
			/// styles are ignored unless handled above.
			/// </summary>
			private static readonly string[] quotedTextMarkers = { "fk", "fq", "xk", "xq" };

			private readonly string errMissingQuotedText = Localizer.Str("QuotedTextCheck_1", "Quoted text not found in verse: {0}");
			private readonly string errCapitalizationMismatchText = Localizer.Str("QuotedTextCheck_CapitalizationMismatch", "Capitalization of the quoted text does not match verse text: {0}");

			private readonly ScrText scrText;
			private readonly string[] verseRangeSeparators;
			private readonly string[] verseSequenceSeparators;
			private readonly bool sbaContentOnly;
			private VerseRef? targetRef;

			private string quotedText;
			private string quoteMarker;
			private bool quotedTextSpans;
			/// <summary>
			/// Gap marks are an ellipsis, two or more dots, or runs of two or more hyphens, en
			/// dashes or em dashes.
			/// </summary>
			private static readonly Regex regexGaps = new Regex("(…+)|(\\.\\.+)|(--+)|(––+)|(——+)", RegexOptions.Compiled);

			internal QuotedTextCheckMarkerSink(ScrText scrText, bool sbaContentOnly)
			{
				this.scrText = scrText;
				this.sbaContentOnly = sbaContentOnly;
				// Each separator setting may list alternatives split by '|'. Empty entries are
				// dropped, so an empty setting gives an empty array.
				verseRangeSeparators = scrText.Settings.VerseRangeSeparator.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries );
				verseSequenceSeparators = scrText.Settings.VerseSequenceSeparator.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				quotedTextSpans = false;
				quotedText = "";
			}

		    /// <summary>
		    /// Records the error.
		    /// </summary>
		    public IRecordCheckError RecordError { private get; set; }

		    /// <summary>
			/// The Text method.
			/// </summary>
			/// <param name="state">The state.</param>
			/// <param name="text">The text.</param>
			public override void Text(UsfmParserState state, string text)
			{
				// Text outside a note, or outside a character style, ends any pending quote. It is
				// checked before the parser moves past it.
				if (state.NoteTag == null || state.CharTag == null)
				{
					if (quotedText != "")
					{
						CheckQuotedText(state, quotedText);
						quotedText = "";
					}
					return;
				}

				// Note text outside study Bible content is skipped, but the pending quote is kept.
				if (this.sbaContentOnly && !state.InStudyBibleContent)
				{
					return;
				}

				if (state.CharTag.Marker == "fr" || state.CharTag.Marker == "xr" ||
					state.CharTag.Marker == "xo")
				{
					// A pending quote belongs to the previous reference, so it is checked before a
					// new target is parsed.
					if (quotedText != "")
					{
						CheckQuotedText(state, quotedText);
						quotedText = "";
					}

					string chap, verses;

					// With ":" as separator, "3:16-18" splits into "3" and "16-18". The chapter is
					// then taken from the typed text.
					string[] parts = text.Trim().Split(new string[] { scrText.Settings.ChapterVerseSeparator }, StringSplitOptions.None);

					// One part is read as verses only in a single-chapter book. More than two
					// parts leave the target unchanged.
					if (parts.Length <= 2 && (parts.Length != 1 || state.VerseRef.LastChapter == 1))
					{
						if (parts.Length == 2)
						{
							chap = parts[0].Trim();
							verses = parts[1];
						}
						else
						{
							chap = "1";
							verses = parts[0];
						}

						string verseSeq = this.verseSequenceSeparators.FirstOrDefault(vls => verses.Contains(vls));
						string verseRange = this.verseRangeSeparators.FirstOrDefault(vrs => verses.Contains(vrs));

						// if we have no verse separators then we cannot be generating a new verse ref that will involve an extra verse
						if (verseRange == null && verseSeq == null)
						{
							return;
						}
						// Spaces are removed and the first matching separators become "-" and ",".
						// For example, with "–" as range separator, "16 – 18" becomes "16-18".
						string verseStr = verses.Replace( " ", "" );
						if (verseRange != null)
						{
							verseStr = verseStr.Replace(verseRange, "-");
						}
						if (verseSeq != null)
						{
							verseStr = verseStr.Replace(verseSeq, ",");
						}
						// A reference with a range or sequence replaces the target until the next
						// note starts.
						this.targetRef = new VerseRef(state.VerseRef.Book,
							chap, verseStr, scrText.Settings.Versification);
					}
				}
				else if (state.CharTag.Marker == "fv")
				{
					quotedTextSpans = true; //Look for text that spans that spans a fq and fv, e.g. \fq إِلَى مَتَى \fv 2\fv*\fq يَثُورُ ظُلْمَكُمْ \fq*
				}
				else
				{
					string marker = state.CharTag.Marker;
					if (!quotedTextMarkers.Contains(marker))
						return;

					// When text spans an \fv, the marker of the later part decides case
					// sensitivity.
					quoteMarker = marker;
					if (quotedTextSpans) //This is the second quoted text marker, so add its text on and go on
					{
						quotedText += text;
						quotedTextSpans = false;
						return;
					}
					if (quotedText != "") //This is a new quoted text marker, so check the old quoted text
					{
						CheckQuotedText(state, quotedText);
					}
					quotedText = text;
				}
			}

			/// <summary>
			/// The StartNote method.
			/// </summary>
			/// <param name="state">The state.</param>
			/// <param name="marker">The marker.</param>
			/// <param name="caller">The caller.</param>
			/// <param name="category">The category.</param>
			/// <param name="closed">if set to <c>true</c> [closed].</param>
			public override void StartNote(UsfmParserState state, string marker, string caller, string category, bool closed)
			{
				if (quotedText != "") //If this is hit, then the fq was in the last note, so leave the target ref as it was, and use text in that note!
					return;

				// A new note falls back to the current verse until an origin reference with
				// separators sets a target.
				this.targetRef = null;
			}

			/// <summary>
			/// Gap marks are dropped and the remaining pieces are escaped and joined by ".*". For
			/// example, "a…b" gives "a.*b". The pattern is not anchored and, without Singleline,
			/// ".*" does not cross a newline.
			/// </summary>
			private static string CreateTextPattern(string text)
			{
				StringBuilder patternText = new StringBuilder();
				foreach (var t in regexGaps.Split(text))
				{
					if (regexGaps.IsMatch(t))
						continue;

					if (patternText.Length > 0)
						patternText.Append(".*");
					patternText.Append(Regex.Escape(t));
				}
				return patternText.ToString();
			}

			private void CheckQuotedText(UsfmParserState state, string quotedText)
			{
				// A parsed origin reference outranks the verse the note sits in.
				VerseRef refToUse = this.targetRef ?? state.VerseRef;
				string verseText = GetVerseText(refToUse);

				quotedText = RemoveUnwantedSpaces(quotedText.Trim());

				// also remove punctuation at the end of the text
				string text = CreateTextPattern(quotedText.TrimEnd(c => scrText.CharacterCategorizer.IsPunctuation(c)));
				// Keywords (fk, xk) match in any case. Quotations (fq, xq) must match case
				// exactly.
				bool ignoreCase = quoteMarker == "fk" || quoteMarker == "xk";
				if (Regex.IsMatch(verseText, text, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None))
				{
					// Found match. No errors, return immediately!
					return;
				}

				// Look for quoted text across verse boundaries unless this project holds study Bible additions
				if (!scrText.Settings.IsStudyBibleAdditions)
				{
					// The quote passed on still holds its trailing punctuation.
					if (CheckPreviousVerses(quotedText.Trim(), verseText.Trim(), state))
					{
						// Match found across verse boundaries! No errors, return immediately!
						return;
					}
				}

				// Record errors
				if (!ignoreCase && Regex.IsMatch(verseText, text, RegexOptions.IgnoreCase))
				{
					// The message is tied to the verse holding the note, even when the text was
					// sought in a target reference.
					RecordError.RecordError(state.VerseRef.Clone(), quotedText, state.VerseOffset,
						string.Format(this.errCapitalizationMismatchText, "||" + quotedText + "||"),
						CheckType.QuotedText, MessageId.QuotText_MismatchedCapitalization, VerseListItemType.Error);
				}
				else
				{
					RecordError.RecordError(state.VerseRef.Clone(), quotedText, state.VerseOffset,
						string.Format(this.errMissingQuotedText, "||" + quotedText + "||"),
						CheckType.QuotedText, MessageId.QuotText_QuoteNotInVerse, VerseListItemType.Error);
				}
			}

			// Checks the previous verses for the specified text. If successful, returns true.
			private bool CheckPreviousVerses(string text, string currentVerseText, UsfmParserState state)
			{
				bool foundMatch = false;
				// extract the words and punctuation from the text
				List<WordAndPunct> textWP = scrText.CharacterCategorizer
					.WordAndPuncts(text, true, true).ToList();
				List<WordAndPunct> currentVerseTextWP = scrText.CharacterCategorizer
					.WordAndPuncts(currentVerseText, true, true).ToList();

				// We must process words AND punctuation from the error, so create new text with
				// them combined, up to the point where we match the quote on the previous verse
				string quoteSoFar = "";
				string verseSoFar = "";

				// Find the longest common text from the end of each
				for (int i = 1; i <= Math.Min(textWP.Count, currentVerseTextWP.Count); i++)
				{
					WordAndPunct currentWordAndPunctFromText = textWP[textWP.Count - i];
					WordAndPunct currentWordAndPunctFromVerse = currentVerseTextWP[i - 1];
					quoteSoFar = currentWordAndPunctFromText.Word + currentWordAndPunctFromText.Punct + quoteSoFar;
					verseSoFar = verseSoFar + currentWordAndPunctFromVerse.Punct + currentWordAndPunctFromVerse.Word;
					if (quoteSoFar.Trim() == verseSoFar.Trim())
					{
						foundMatch = true;
						break;
					}
				}

				// if found a longest match, check to see if it is in the actual verse, otherwise try the previous verse
				if (foundMatch)
				{
					// Check whether quote+currentText exists in any verse ranging from state.VerseRef() back to verse 1.
					string quoteRegexPattern = CreateTextPattern(text);
					string combinedVerseText = verseSoFar.Trim(); // The combined text of the currentVerseText and quoteSoFar quote.
					// This walks back only within the current chapter, down to verse 1, prepending
					// each earlier verse with no separator. The whole quote pattern must then
					// match, case-sensitively.
					for (int verseNum = state.VerseRef.VerseNum - 1; verseNum > 0; verseNum--)
					{
						VerseRef previousVerseRef = new VerseRef(state.VerseRef.BookNum, state.VerseRef.ChapterNum, verseNum);
						string previousVerseText = RemoveUnwantedSpaces(scrText.Parser.GetVerseTextSafe(previousVerseRef));
						combinedVerseText = previousVerseText + combinedVerseText;
						if (Regex.IsMatch(combinedVerseText, quoteRegexPattern))
						{
							// Match found across verse boundaries! No errors, return true immediately!
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Perform an operation similar to UsfmParser.GetVerseTextSafe, except we eliminate
			/// text in notes.
			/// </summary>
			private string GetVerseText(VerseRef verseRef)
			{
				// Verse 0 has no verse text of its own, so its tokens are gathered here. Note text
				// is skipped from a note start to the next end marker. A missing verse yields an
				// empty string.
				if (verseRef.VerseNum == 0)
				{
					List<UsfmToken> tokens4Ch = scrText.Parser.GetUsfmTokens(verseRef, true, true);
					VerseTokens verseTokens = scrText.Parser.GetVerseTokens(tokens4Ch, verseRef, true);
					if (verseTokens == null)
					{
						return "";
					}

					string verseText = "";
					bool skipText = false;
					foreach (var tok in verseTokens.Tokens)
					{
						switch (tok.Type)
						{
							case UsfmTokenType.Note:
								skipText = true;
								break;
							case UsfmTokenType.End:
								skipText = false;
								break;
							case UsfmTokenType.Text:
								if (!skipText)
								{
									verseText += tok.Text;
								}
								break;
						}
					}

					return verseText;
				}

				var origVerseRef = this.targetRef ?? verseRef; // use the targetRef if it is not null
				return RemoveUnwantedSpaces(scrText.Parser.GetVerseTextSafe(origVerseRef));
			}

			/// <summary>
			/// This method removes the space between two Chinese characters if they appear in the same word.
			/// This method removes the space between a Chinese character and a punctuation mark if they appear in the same word.
			/// This method removes the space between two Chinese punctuation marks in the middle of a word.
			/// </summary>
			/// <param name="text">Text</param>
			/// <returns>Adjusted text if it has Chinese word with space in between. Otherwise, same text as input</returns>
			private string RemoveUnwantedSpaces(string text)
			{
				// The first and last characters are always kept. Only an inner space between two
				// qualifying characters is dropped, so strings shorter than 3 cannot change.
				if (text.Length < 3)
				{
					return text;
				}

				StringBuilder sb = new StringBuilder(text.Length);
				sb.Append(text[0]);

				for (int i = 1; i < text.Length - 1; i++)
				{
					if (!(text[i] == ' ' && ChineseTextOrPunctuation(text[i - 1]) && ChineseTextOrPunctuation(text[i + 1])))
					{
						sb.Append(text[i]);
					}
				}

				sb.Append(text[text.Length - 1]);
				return sb.ToString();
			}

			/// <summary>
			/// This method checks if the character is Chinese text or punctuation.
			/// </summary>
			/// <param name="c">Character</param>
			/// <returns>True if it is Chinese text or punctuation. Otherwise, false</returns>
			private bool ChineseTextOrPunctuation(char c)
			{
				return CharacterCategorizer.IsSingleCharacterWord(c) || scrText.CharacterCategorizer.IsPunctuation(c);
			}
		}
	}
}

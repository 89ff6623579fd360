/*
 * Finds badly formatted numbers in Scripture text by the number rules in the project settings.
 * Initialize reads those settings once into a NumberCheckSink, so it must run before Run. Each Run
 * passes one book's USFM tokens through UsfmParser, which calls the sink's Text for each run of
 * text. The sink skips text under ignored markers or text that is not publishable. It splits the
 * rest into candidate number words, joining pieces when the thousands separator is whitespace. It
 * checks each word that holds a digit and records at most one error per word through the recorder
 * that Run gives it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Checks.References;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.Data.ProjectSettingsAccess;
using NetLoc;
using PtxUtils;
using SIL.Scripture;
using UnicodeHelper;

namespace Paratext.Checks.Checks
{
    public class NumberCheck : ScriptureCheckBase
    {
	    public const string exampleNumber = "10";
	    public const string exampleDecimalPlace = "1";
        private ScrText scrText;
        private NumberCheckSink numberCheckSink;

		public override Enum<CheckType> Type { get { return CheckType.Numbers; } }
        public override CheckDataFormat NeededFormat { get { return CheckDataFormat.UsfmTokens; } }
        public override string CheckMarkSettingsKey { get { return "Check_Numbers"; } }

		public override bool SetupComplete
		{
			get { return true; }
		}

		/// <summary>
		/// Gets a command that can be run in a separate process (e.g., PT7) to perform localization setup.
		/// </summary>
		public override string LocalizedSetupCommand
		{
			get { return ""; }
		}

		/// <summary>
		/// All settings are copied into readonly fields of a new sink here, so later changes to the
		/// project settings take effect only after Initialize is called again.
		/// </summary>
		public override void Initialize(ChecksDataSource source)
        {
            scrText = source.ScrText;
            numberCheckSink = new NumberCheckSink(scrText, source.SbaContentOnly);
        }

        public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
        {
            // Parsing starts at chapter 1, verse 0 of the book in the project's versification, so
            // text before the first verse is seen with VerseNum 0, where years are allowed.
            VerseRef vref = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
            List<UsfmToken> tokens = source.UsfmTokens;
            // The recorder is replaced on every run, so errors always go to the caller of the
            // current Run.
            numberCheckSink.RecordErrorInstance = recordError;
            new UsfmParser(scrText, scrText.ScrStylesheet(bookNum), tokens, vref, numberCheckSink).ProcessTokens();
        }

		/// <summary>
		/// Receives parser callbacks and keeps no state between text runs besides the settings read
		/// in its constructor and the current recorder.
		/// </summary>
		private class NumberCheckSink : UsfmParserSink
		{
			/// <summary>
			/// Text is skipped if any of these markers is anywhere on the parser stack, not only
			/// the innermost one, so chapter and verse numbers and reference text are never
			/// checked.
			/// </summary>
			private static readonly string[] markersToIgnore = {"h", "toc3", "toc2", "toc1", "c", "v", "r", "xo", "xt",
				"fr", "ior", "ipr", "mr", "sr", "rq"};

			private const int yearLength = 4;
			/// <summary>
			/// Sets the digits needed before a decimal point or the end of the number once a
			/// separator has been used, and the most digits allowed with no separator.
			/// </summary>
			private const int digitsBetweenThousandsAndDecimal = 3;
			/// <summary>
			/// Used as i - decimalIndex &gt; 2, so "3.14" passes, while in "3.141" the digit at
			/// index 4 gives 4 - 1 = 3 and fails.
			/// </summary>
			private const int maxDecimalPlaces = 2;
			private const int maxYear = 3000;

			/// <summary>
			/// The capture group makes Regex.Split keep each whitespace character as its own
			/// element, which GetWords relies on when it joins pieces.
			/// </summary>
			private static readonly Regex splitRegex = new Regex(@"(\s)", RegexOptions.Compiled);

			private readonly CharacterCategorizer cc;
			private readonly char[] validInitialPunctuation;
			private readonly char[] validFinalPunctuation;
			private readonly string[] validOrdinals;
			private readonly string validMedialPunctuation;
			private readonly char decimalPoint;
			private readonly char thousandsSeparator;
			private readonly string[] quoteArray;
			private readonly NumberSpacingType spacing;
			private readonly string spaceBeforeChar;
			private readonly string spaceAfterChar;
			private readonly bool ordinalsAreSuffixes;
			private readonly CrossReferenceScanner crs;
			private readonly int digitsBetweenThousandsSeparators;
			private readonly Regex splittingRegex;
			private readonly bool useSimpleWordSplitting;
			private readonly bool sbaContentOnly;

			private readonly string errInvalidRightToLeftMark = Localizer.Str("NumberCheck_1",
				"Right-to-left mark can only precede medial punctuation: {0}");
			private readonly string errInvalidLeftToRightMark = Localizer.Str("NumberCheck_2",
				"Left-to-right mark can only precede medial punctuation: {0}");
			private readonly string errInvalidMedialPunctuation = Localizer.Str("NumberCheck_3", "Invalid Number medial punctuation: {0}");
			private readonly string errInvalidFinalPunctuation = Localizer.Str("NumberCheck_4", "Invalid Number final punctuation: {0}");
			private readonly string errInvalidInitialPunctuation = Localizer.Str("NumberCheck_5", "Invalid Number initial punctuation: {0}");
			private readonly string errInvalidDecimalPoint = Localizer.Str("NumberCheck_6", "Invalid use of decimal point: {0}");
			private readonly string errTooManyDecimalPointPlaces = Localizer.Str("NumberCheck_7", "Too many decimal places: {0}");
			private readonly string errMissingThousandsSeparator = Localizer.Str("NumberCheck_8", "Missing thousands separator: {0}");
			private readonly string errInvalidUseOfThousandsSeparator = Localizer.Str("NumberCheck_9",
				"Invalid use of thousands separator: {0}");
			private readonly string errInvalidNumber = Localizer.Str("NumberCheck_10", "Invalid number: {0}");
			private readonly string errInvalidLeadingZero = Localizer.Str("NumberCheck_11", "Invalid leading zero: {0}");
			private readonly string errInvalidSpaceBefore = Localizer.Str("NumberCheck_12",
				"Unexpected space [{1}] before number: {0}");
			private readonly string errInvalidSpaceAfter = Localizer.Str("NumberCheck_13", "Unexpected space [{1}] after number: {0}");
			private readonly string errInvalidSuffix = Localizer.Str("NumberCheck_14", "Invalid suffix: {0}");
			private readonly string errInvalidPrefix = Localizer.Str("NumberCheck_15", "Invalid prefix: {0}");

			/// <summary>
			/// Initializes a new instance of the <see cref="Checks.NumberCheck.NumberCheckSink"/> class.
			/// </summary>
			public NumberCheckSink(ScrText scrText, bool sbaContentOnly) : base()
			{
				this.cc = scrText.CharacterCategorizer;
				this.crs = new CrossReferenceScanner(scrText, null, null, null);
				// With Hindi/Urdu grouping, inner groups have two digits but the last group still
				// needs three, so "12,34,567" is accepted.
				digitsBetweenThousandsSeparators = scrText.Settings.HindiUrduNumberGrouping
					? digitsBetweenThousandsAndDecimal - 1
					: digitsBetweenThousandsAndDecimal;
				// Space characters are dropped from the punctuation settings so a space is never
				// treated as punctuation to trim or allow.
				validInitialPunctuation = scrText.Settings.NumberInitialPunctuation.Where(c => c != ' ').ToArray();
				validFinalPunctuation = scrText.Settings.NumberFinalPunctuation.Where(c => c != ' ').ToArray();
				validMedialPunctuation = scrText.Settings.NumberMedialPunctuation.Replace(" ", "");
				decimalPoint = scrText.Settings.NumberDecimalPoint;
				spacing = scrText.Settings.NumberSpacing;
				spaceBeforeChar = scrText.Settings.NumberSpaceBeforeChar;
				spaceAfterChar = scrText.Settings.NumberSpaceAfterChar;
				// Ordinals are sorted longest first, so a longer ordinal is tried before a shorter
				// one; the validation loop still tries every entry in turn.
				validOrdinals = scrText.Settings.NumberOrdinals.Split(' ').Where(o => o.Length > 0).OrderBy(o => -o.Length).ToArray();
				ordinalsAreSuffixes = scrText.Settings.NumberOrdinalType == NumberOrdinalType.Appended;
				// An empty setting gives '\0', which later checks read as no thousands separator,
				// and then the missing-separator errors are never raised.
				thousandsSeparator = scrText.Settings.NumberThousandsSeparator.FirstOrDefault();
				// A '~' in the setting stands for a non-breaking space, which counts as
				// whitespace, so GetWords joins number pieces split around it.
				if (thousandsSeparator == '~')
					thousandsSeparator = '\u00A0'; // Non-breaking space
				// Holds the closing marks of three quote levels; at most one of them is cut from
				// the end of a word before final punctuation is trimmed.
				quoteArray = new[]
				{
					scrText.Settings.Quotes.End,
					scrText.Settings.InnerQuotes.End,
					scrText.Settings.InnerInnerQuotes.End
				};
				// Plain whitespace splitting is used only when the separator is whitespace, no
				// spaces are set around numbers, and no space characters are given; otherwise
				// BuildRegex builds a splitter that keeps number punctuation attached.
				useSimpleWordSplitting = Char.IsWhiteSpace(thousandsSeparator) && spacing == NumberSpacingType.NoSpaces &&
					String.IsNullOrEmpty(spaceBeforeChar) && String.IsNullOrEmpty(spaceAfterChar);
				splittingRegex = useSimpleWordSplitting ? splitRegex : BuildRegex();
				this.sbaContentOnly = sbaContentOnly;
			}

			/// <summary>
			/// Must be set before parsing starts, because RecordError calls it with no null check.
			/// </summary>
			public IRecordCheckError RecordErrorInstance { private get; set; }

			/// <summary>
			/// Read the text for the check run.
			/// </summary>
			/// <param name='state'>State.</param>
			/// <param name='text'>Text.</param>
			public override void Text(UsfmParserState state, string text)
			{
				// Any ignored marker in the whole stack, or non-publishable text, stops the check
				// for this run of text.
				if (state.Stack.Any(se => markersToIgnore.Contains(se.Marker)) || !state.IsPublishable)
					return;
				CheckText(state, text);
			}

			private void CheckText(UsfmParserState state, string text)
			{
				// crs.ScanText() changes the LastParsedBookNum every time it's called,
				// so set it to the book number before every call
				crs.LastParsedBookNum = state.VerseRef.BookNum;
				// Only one trailing space is removed, so the last word does not end with the
				// separating space.
				if (StringUtils.EndsWith(text, ' '))
					text = text.Substring(0, text.Length - 1);
				// The selection offset starts at the verse offset and grows by each word's length
				// plus one.
				int wsIndex = state.VerseOffset;
				var words = GetWords(text);
				for (int wordIndex = 0; wordIndex < words.Count; wordIndex++)
				{
					var word = words[wordIndex];
					if (word.Any(Char.IsDigit)) // Check words with digits
					{
						var isFinalWord = wordIndex == words.Count - 1;
						// A word is treated as ending a note only when it is the last word inside
						// a character style; this lets a text direction mark follow it.
						var isFootNote = state.CharTag != null && isFinalWord;
						// Years (four digits below 3000 with no separator) are allowed outside
						// verse text, in sidebars and in non-canonical books.
						var allowYears = state.VerseRef.VerseNum == 0 // years are allowed outside of verse text
							|| state.Stack.Exists(s => s.Marker == "esb") // years are allowed in sidebars
							|| !Canon.IsCanonical(state.VerseRef.Book); // years are allowed in non-canonical books

						// A null result means the word passed; otherwise only the first problem
						// found is reported.
						var result = ValidateWordWithDigits(word, wordIndex == 0, isFinalWord, allowYears, isFootNote);

						if (result != null)
							RecordError(state, state.VerseRef.Clone(), word, wsIndex, result.FormatText($"||{word}||"),
								CheckType.Numbers, result.Id, VerseListItemType.Issue);
					}
					wsIndex += word.Length + 1;
				}
			}

			/// <summary>
			/// Runs checks in a fixed order and returns the first failure. It skips book IDs and
			/// references, checks spacing, strips quotes, punctuation and ordinals, scans each
			/// character, then checks the final digit group.
			/// </summary>
			private InventoryMessage ValidateWordWithDigits(string word, bool isInitialWord, bool isFinalWord, bool allowYears, bool allowTrailingTextDirectionMark)
			{
				// A word that names a book is not treated as a number.
				if (Canon.BookIdToNumber(word, true) != 0)
					return null;

				// With no spaces around numbers, a word that is a valid reference format (such as
				// chapter and verse) is accepted without further checks.
				if (spacing == NumberSpacingType.NoSpaces &&
					crs.IsValidReferenceFormat(word, new CrossRefScannerSettings(false, false, true, false, null, null, null)))
					return null;

				if (!ProjectSettings.IsSpaceRequiredBeforeNumber(spacing) && char.IsWhiteSpace(word[0]))
					return new InventoryMessage(errInvalidSpaceBefore, MessageId.Num_SpaceBeforeInvalid,
						word.Substring(0, 1).ToHexString(StringUtils.HexStringFormat.StandardHexFormat));

				// When a space is required before numbers, every word except the first must begin
				// with the configured space character; the error shows the word's first character
				// in hex.
				if (!isInitialWord && ProjectSettings.IsSpaceRequiredBeforeNumber(spacing) &&
					!String.IsNullOrEmpty(spaceBeforeChar) &&
					!word.StartsWith(spaceBeforeChar, StringComparison.Ordinal))
				{
					return new InventoryMessage(errInvalidSpaceBefore, MessageId.Num_SpaceBeforeInvalid,
						word.Substring(0, 1).ToHexString(StringUtils.HexStringFormat.StandardHexFormat));
				}

				if (!ProjectSettings.IsSpaceRequiredAfterNumber(spacing) && char.IsWhiteSpace(word[word.Length - 1]))
					return new InventoryMessage(errInvalidSpaceAfter, MessageId.Num_SpaceAfterInvalid,
						word.Substring(word.Length - 1, 1).ToHexString(StringUtils.HexStringFormat.StandardHexFormat));

				// The same rule at the end: every word except the last must end with the
				// configured space character.
				if (!isFinalWord && ProjectSettings.IsSpaceRequiredAfterNumber(spacing) &&
					!String.IsNullOrEmpty(spaceAfterChar) &&
					!word.EndsWith(spaceAfterChar, StringComparison.Ordinal))
				{
					return new InventoryMessage(errInvalidSpaceAfter, MessageId.Num_SpaceAfterInvalid,
						word.Substring(word.Length - 1, 1).ToHexString(StringUtils.HexStringFormat.StandardHexFormat));
				}

				// Whitespace is trimmed only after the space checks, since those checks inspect
				// the untrimmed ends.
				word = word.Trim();

				var quote = quoteArray.FirstOrDefault(q => word.EndsWith(q, StringComparison.Ordinal));
				if (quote != null) // A quote mark directly doesn't count as final punctuation.
					word = word.Substring(0, word.Length - quote.Length);
				// All configured initial and final punctuation is cut from the ends, so only inner
				// characters reach the scan below.
				word = word.TrimStart(validInitialPunctuation).TrimEnd(validFinalPunctuation);
				bool hasOrdinal = false;
				// Every ordinal that matches is removed, so more than one can be stripped; a
				// removed ordinal later makes a decimal point or medial punctuation invalid.
				foreach (string ordinal in validOrdinals)
				{
					if (ordinalsAreSuffixes && word.EndsWith(ordinal, StringComparison.Ordinal))
					{
						word = word.Substring(0, word.Length - ordinal.Length);
						hasOrdinal = true;
					}
					else if (!ordinalsAreSuffixes && word.StartsWith(ordinal, StringComparison.Ordinal))
					{
						word = word.Substring(ordinal.Length);
						hasOrdinal = true;
					}
				}
				// decimalIndex is the position of the decimal point, startCurrentNumber is the
				// first digit of the open digit group (-1 when none is open), and
				// thousandsAscentCounter is the position of the last thousands separator.
				int decimalIndex = -1;
				bool hasMedialPunctutation = false;
				bool hasRightToLeftMark = false;
				bool hasLeftToRightMark = false;
				bool hasTrailingThousandsSeparator = false;
				int thousandsAscentCounter = -1;
				int startCurrentNumber = -1;

				for (int i = 0; i < word.Length; i++)
				{
					char c = word[i];
					if (Char.IsDigit(c))
					{
						// "05" is rejected, while "0" and "0.5" pass because a lone zero or a zero
						// followed by the decimal point is allowed.
						if (i == 0 && (int)Char.GetNumericValue(c) == 0 && word.Length > 1 && word[i + 1] != decimalPoint)
							return new InventoryMessage(errInvalidLeadingZero, MessageId.Num_LeadingZeroInvalid);

						if (startCurrentNumber == -1)
						{
							startCurrentNumber = i;
						}
						else
						{
							int year;
							// When the fourth digit of a group makes a value below 3000 and years
							// are allowed, the rest of this digit's checks are skipped. For "1999"
							// the flag becomes true because the whole word is four characters,
							// which suppresses the final missing-separator error. In "19999" it
							// stays false, and the end check gives 5 - 0 > 3.
							if (allowYears && i - startCurrentNumber + 1 == yearLength &&
								StringUtils.TryParseVernacularNumber(word.Substring(startCurrentNumber, yearLength), false, out year) &&
								year < maxYear)
							{
								hasTrailingThousandsSeparator = word.Length == yearLength;
								continue;
							}
						}

						if (decimalIndex != -1 && i - decimalIndex > maxDecimalPlaces)
							return new InventoryMessage(errTooManyDecimalPointPlaces, MessageId.Num_TooManyDecimalPlaces);

						// A direction mark that is not followed by medial punctuation or a
						// separator is invalid before a digit, because those are the only places
						// that reset the flags.
						if (hasRightToLeftMark)
							return new InventoryMessage(errInvalidRightToLeftMark, MessageId.Num_RtlWrongPlace);

						if (hasLeftToRightMark)
							return new InventoryMessage(errInvalidLeftToRightMark, MessageId.Num_LtrWrongPlace);
					}
					else if (c == decimalPoint)
					{
						if (hasOrdinal)
							return new InventoryMessage(errInvalidNumber, MessageId.Num_NumInvalid);
						if (i == word.Length - 1)
							return new InventoryMessage(errInvalidDecimalPoint, MessageId.Num_DecimalPtInvalid);
						if (i == 0 && !Char.IsDigit(word[i + 1]))
							return new InventoryMessage(errInvalidInitialPunctuation, MessageId.Num_InitialPuncInvalid);
						if (decimalIndex != -1)
							return new InventoryMessage(errInvalidDecimalPoint, MessageId.Num_DecimalPtInvalid);
						// After a separator, the group before the decimal point needs three
						// digits: in "1,23.5", i = 4 and startCurrentNumber = 2 give 2 < 3, so it
						// fails.
						if (thousandsAscentCounter != -1 && i - startCurrentNumber < digitsBetweenThousandsAndDecimal)
							return new InventoryMessage(errInvalidUseOfThousandsSeparator, MessageId.Num_ThousandsSepUseInvalid);
						//if no thousands separator is defined, that's not an error
						if (thousandsSeparator != '\0' && startCurrentNumber >= 0 && i - startCurrentNumber > digitsBetweenThousandsAndDecimal)
							return new InventoryMessage(errMissingThousandsSeparator, MessageId.Num_ThousandsSepMissing);

						hasRightToLeftMark = false;
						hasLeftToRightMark = false;
						// The digit-group state is reset so the fraction digits are counted only
						// against maxDecimalPlaces.
						startCurrentNumber = -1;
						thousandsAscentCounter = -1;

						decimalIndex = i;
					}
					else if (c == thousandsSeparator)
					{
						if (decimalIndex != -1)
							return new InventoryMessage(errInvalidUseOfThousandsSeparator, MessageId.Num_ThousandsSepUseInvalid);
						// This counts the digits since the group began, minus one if a
						// left-to-right mark sits among them.
						int numberOfDigits = i - startCurrentNumber;
						if (hasLeftToRightMark)
							numberOfDigits--;
						// "1234,567" fails at i = 4, since four digits come before the first
						// separator.
						if (numberOfDigits > digitsBetweenThousandsSeparators)
							return new InventoryMessage(errMissingThousandsSeparator, MessageId.Num_ThousandsSepMissing);
						// The minimum applies only after an earlier separator, so a short leading
						// group such as the "1" in "1,234" is allowed.
						if (thousandsAscentCounter != -1 && numberOfDigits < digitsBetweenThousandsSeparators)
							return new InventoryMessage(errInvalidUseOfThousandsSeparator, MessageId.Num_ThousandsSepUseInvalid);
						// A separator with no digits just before it, such as two separators in a
						// row, is invalid.
						if (startCurrentNumber == -1)
							return new InventoryMessage(errInvalidUseOfThousandsSeparator, MessageId.Num_ThousandsSepUseInvalid);
						if (hasMedialPunctutation)
							return new InventoryMessage(errInvalidMedialPunctuation, MessageId.Num_MedialPuncInvalid);

						hasRightToLeftMark = false;
						hasLeftToRightMark = false;
						thousandsAscentCounter = i;
						startCurrentNumber = -1;
					}
					else if (i != 0 && i != word.Length - 1 && validMedialPunctuation.IndexOf(c) != -1)
					{
						if (hasOrdinal)
							return new InventoryMessage(errInvalidNumber, MessageId.Num_NumInvalid);
						if (thousandsAscentCounter != -1 || decimalIndex != -1)
							return new InventoryMessage(errInvalidMedialPunctuation, MessageId.Num_MedialPuncInvalid);
						if (hasMedialPunctutation)
							return new InventoryMessage(errInvalidMedialPunctuation, MessageId.Num_MedialPuncInvalid);
						hasMedialPunctutation = true;
						hasRightToLeftMark = false;
						hasLeftToRightMark = false;
						startCurrentNumber = -1;
					}
					else if (c == 0x200F) // Right-to-left text direction mark
					{
						hasRightToLeftMark = true;
					}
					else if (c == 0x200E) // Left-to-right text direction mark
					{
						hasLeftToRightMark = true;
					}
					else if (cc.IsPunctuation(c))
					{
						if (i == 0)
							return new InventoryMessage(errInvalidInitialPunctuation, MessageId.Num_InitialPuncInvalid);
						if (i == word.Length - 1)
							return new InventoryMessage(errInvalidFinalPunctuation, MessageId.Num_FinalPuncInvalid);
						int j = i;
						while (j < word.Length && cc.IsPunctuation(word[j]))
							j++;
						if (j == word.Length)
							return new InventoryMessage(errInvalidFinalPunctuation, MessageId.Num_FinalPuncInvalid);
						if (spacing != NumberSpacingType.OptionalSpaces)
							return new InventoryMessage(errInvalidMedialPunctuation, MessageId.Num_MedialPuncInvalid);
					}
					else
					{
						// A letter after digits of the open group is a suffix; otherwise,
						// including after a separator, it is reported as a prefix.
						if (cc.IsWordFormingCharacter(c, true))
						{
							if (startCurrentNumber >= 0)
								return new InventoryMessage(errInvalidSuffix, MessageId.Num_SuffixInvalid);
							return new InventoryMessage(errInvalidPrefix, MessageId.Num_PrefixInvalid);
						}
						return new InventoryMessage(errInvalidNumber, MessageId.Num_NumInvalid);
					}
				}
				// A direction mark left over at the end is allowed only for the last word inside a
				// character style.
				if (hasRightToLeftMark && !allowTrailingTextDirectionMark)
					return new InventoryMessage(errInvalidRightToLeftMark, MessageId.Num_RtlWrongPlace);

				if (hasLeftToRightMark && !allowTrailingTextDirectionMark)
					return new InventoryMessage(errInvalidLeftToRightMark, MessageId.Num_LtrWrongPlace);
				//if no thousands separator is defined, that's not an error
				if (thousandsSeparator != '\0' && thousandsAscentCounter != -1)
				{
					if (startCurrentNumber == -1 || word.Length - startCurrentNumber < digitsBetweenThousandsAndDecimal)
						return new InventoryMessage(errInvalidUseOfThousandsSeparator, MessageId.Num_ThousandsSepUseInvalid);
				}
				//if no thousands separator is defined, that's not an error
				if (thousandsSeparator != '\0' && decimalIndex == -1 &&
					word.TrimEnd(StringUtils.rightToLeftMark, StringUtils.leftToRightMark).Length - startCurrentNumber > digitsBetweenThousandsAndDecimal && !hasTrailingThousandsSeparator)
				{
						return new InventoryMessage(errMissingThousandsSeparator, MessageId.Num_ThousandsSepMissing);
				}
				return null;
			}

			/// <summary>
			/// Splits text into words. When the thousands separator is whitespace, it joins a digit
			/// word with the following whitespace and digit pieces. For "1 000 and", the pieces
			/// "1", " ", "000" and " " join into "1 000 ", and "and" is left as its own word.
			/// </summary>
			private IReadOnlyList<string> GetWords(string text)
			{
				// Empty strings that Split produces between adjacent matches are dropped.
				var words = splittingRegex.Split(text).Where(w => w.Length > 0).ToArray();

				if (!char.IsWhiteSpace(thousandsSeparator))
					return words;

				var finalWords = new List<string>(words.Length);
				for (int i = 0; i < words.Length; i++)
				{
					string word = words[i];
					if (word.Any(char.IsDigit)) // Check words with digits
					{
						int nextPotentialMatchingWordIndex = i + 1;
						while (nextPotentialMatchingWordIndex < words.Length && AddNextWord(word, words[nextPotentialMatchingWordIndex]))
						{
							word += words[nextPotentialMatchingWordIndex];
							nextPotentialMatchingWordIndex++;
							// Moving the outer index past the joined pieces keeps each piece from
							// also becoming a word of its own.
							i++;
						}
					}
					// Trimming under simple splitting drops the whitespace joined at the end, so
					// the space checks do not flag it.
					finalWords.Add(useSimpleWordSplitting ? word.Trim() : word);
				}
				return finalWords;
			}

			/// <summary>
			/// Joining continues only while the word so far ends in a digit or whitespace, and the
			/// next piece has a digit or is all whitespace.
			/// </summary>
			private bool AddNextWord(string word, string nextWord)
			{
				// If the current word already contains punctuation or a non digit/whitespace character,
				// a space is needed to be able to add the next word and parse the words as a pair.
				// NOTE: Hindi/Urdu number parsing does not support prefixes, so non-whitespace characters are not recognized.
				if (word.Length > 0)
				{
					char finalChar = word.Last();
					if (!Char.IsWhiteSpace(finalChar) && !Char.IsDigit(finalChar))
						return false;
				}

				return nextWord.Any(Char.IsDigit) || nextWord.All(Char.IsWhiteSpace);
			}

			/// <summary>
			/// Records the error, unless only study Bible content is checked and the
			/// current text is not study Bible content.
			/// </summary>
			private void RecordError(UsfmParserState state, VerseRef vref, string text, int selectionStart, string message,
				Enum<CheckType> checkType, Enum<MessageId> messageId, VerseListItemType type = VerseListItemType.Issue)
			{
				// When only study Bible content is checked, errors outside it are dropped here,
				// after validation has already run.
				if (sbaContentOnly && !state.InStudyBibleContent)
					return;

				RecordErrorInstance.RecordError(vref, text, selectionStart, message, checkType, messageId, type);
			}

			/// <summary>
			/// The configured initial, medial and final punctuation is merged into one character
			/// set for the affix patterns on both sides of a digit.
			/// </summary>
			private Regex BuildRegex()
			{
				var punctuation = new StringBuilder();

				foreach (char punc in validInitialPunctuation)
					punctuation.Append(punc);
				foreach (char punc in validMedialPunctuation)
					punctuation.Append(punc);
				foreach (char punc in validFinalPunctuation)
					punctuation.Append(punc);

				var regexSb = new StringBuilder();
				var prefixRegexStr = NumberWordAffixRegex(punctuation.ToString(), ProjectSettings.IsSpaceRequiredBeforeNumber(spacing));
				var suffixRegexStr = NumberWordAffixRegex(punctuation.ToString(), ProjectSettings.IsSpaceRequiredAfterNumber(spacing));
				// At most one whitespace character is taken on each side, unless a space is
				// required and no space character is configured; then none is.
				var optionalInitialWhitespace = !ProjectSettings.IsSpaceRequiredBeforeNumber(spacing) ||
					!String.IsNullOrEmpty(spaceBeforeChar) ? @"\s?" : "";
				var optionalFinalWhitespace = !ProjectSettings.IsSpaceRequiredAfterNumber(spacing) ||
					!String.IsNullOrEmpty(spaceAfterChar) ? @"\s?" : "";

				// This aim of the regular expression is to be able to find combinations of words
				// that will allow parsing of longer numbers. The whole expression is inside ()
				// to make sure that the RegEx.Split() result includes the separating delimiters.
				// The sections are: optional whitespace - prefix - digit - suffix - optional whitespace

				regexSb.Append("(").Append(optionalInitialWhitespace)
					.Append(prefixRegexStr).Append(@"\d").Append(suffixRegexStr)
					.Append(optionalFinalWhitespace).Append(")");

				return new Regex(regexSb.ToString(), RegexOptions.Compiled);
			}

			/// <summary>
			/// When a space is required, an affix may be any run of non-whitespace; otherwise it
			/// may only use the decimal point, the separator, the configured punctuation and
			/// digits, each escaped for the character class.
			/// </summary>
			private string NumberWordAffixRegex(string punctuation, bool spaceRequired)
			{
				if (spaceRequired) // Allow full words, 0 to infinity
					return "(?:[^\\s]*)";
				return "(?:" + "[" + StringUtils.FullRegexEscape(decimalPoint.ToString()) +
					StringUtils.FullRegexEscape(thousandsSeparator.ToString()) +
					StringUtils.FullRegexEscape(punctuation) + @"\d])*"; // Zero or more
            }
		}
	}
}

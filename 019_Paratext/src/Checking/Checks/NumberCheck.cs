using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Checking.Reference;
using PtxUtils;
using SIL.Scripture;
using NetLoc;

namespace Paratext.Checking.Checks
{
	/// <summary>
	/// Flags words containing digits whose shape breaks the project's number settings: spacing,
	/// punctuation, ordinals, decimal point and thousands grouping.
	/// </summary>
	public class NumberCheck : ScriptureCheckBase
	{
		/// <summary>
		/// Receives parsed USFM text and reports at most one error per digit-bearing word, the
		/// first rule it breaks.
		/// </summary>
		private class NumberCheckSink : UsfmParserSink
		{
			/// <summary>
			/// Text under these markers (headings, chapter and verse numbers, references) is
			/// skipped, since numbers there follow other rules.
			/// </summary>
			private static readonly string[] markersToIgnore = { "h", "toc3", "toc2", "toc1", "c", "v",
				"r", "xo" , "xt", "ft", "fr", "ior", "ipr", "mr", "sr", "rq"};
			private static readonly Regex splitRegex = new Regex(@"(\s)", RegexOptions.Compiled);

			private const int yearLength = 4;
			private const int digitsBetweenThousandsAndDecimal = 3;
			private const int maxDecimalPlaces = 2;
			private const int maxYear = 3000;

			private readonly CharacterCategorizer cc;
			private readonly char[] validInitialPunctuation;
			private readonly char[] validFinalPunctuation;
			private readonly string[] validOrdinals;
			private readonly string validMedialPunctuation;
			private readonly char decimalPoint;
			private readonly char thousandsSeparator;
			private readonly NumberSpacingType spacing;
			private readonly bool ordinalsAreSuffixes;
			private readonly CrossReferenceScanner crs;
			private readonly int digitsBetweenThousandsSeparators;
			private readonly Regex splittingRegex;

			private readonly string errInvalidRightToLeftMark =
				Localizer.Str("Right-to-left mark can only precede medial punctuation: {0}");
			private readonly string errInvalidLeftToRightMark =
				Localizer.Str("Left-to-right mark can only precede medial punctuation: {0}");
			private readonly string errInvalidMedialPunctuation =
				Localizer.Str("Invalid medial punctuation: {0}");
			private readonly string errInvalidFinalPunctuation =
				Localizer.Str("Invalid final punctuation: {0}");
			private readonly string errInvalidInitialPunctuation =
				Localizer.Str("Invalid initial punctuation: {0}");
			private readonly string errInvalidDecimalPoint =
				Localizer.Str("Invalid use of decimal point: {0}");
			private readonly string errTooManyDecimalPointPlaces =
				Localizer.Str("Too many decimal places: {0}");
			private readonly string errMissingThousandsSeparator =
				Localizer.Str("Missing thousands separator: {0}");
			private readonly string errInvalidUseOfThousandsSeparator =
				Localizer.Str("Invalid use of thousands separator: {0}");
			private readonly string errInvalidNumber =
				Localizer.Str("Invalid number: {0}");
			private readonly string errInvalidLeadingZero =
				Localizer.Str("Invalid leading zero: {0}");
			private readonly string errInvalidSpaceBefore =
				Localizer.Str("Unexpected space before number: {0}");
			private readonly string errInvalidSpaceAfter =
				Localizer.Str("Unexpected space after number: {0}");
			private readonly string errInvalidSuffix =
				Localizer.Str("Invalid suffix: {0}");
			private readonly string errInvalidPrefix =
				Localizer.Str("Invalid prefix: {0}");

			public NumberCheckSink(ScrText scrText)
			{
				cc = scrText.CharacterCategorizer;
				crs = new CrossReferenceScanner(scrText);
				// Grouping of 2 means 1,00,000 is well formed after the first group of 3; grouping
				// of 3 means 100,000.
				digitsBetweenThousandsSeparators = scrText.Settings.HindiUrduNumberGrouping ? 2 : 3;
				validInitialPunctuation = scrText.Settings.NumberInitialPunctuation.Where(
					c => c != ' ').ToArray();
				validFinalPunctuation = scrText.Settings.NumberFinalPunctuation.Where(
					c => c != ' ').ToArray();
				validMedialPunctuation = scrText.Settings.NumberMedialPunctuation.Replace(" ", "");
				decimalPoint = scrText.Settings.NumberDecimalPoint;
				spacing = scrText.Settings.NumberSpacing;
				// Longest ordinals are tried first, so a longer ordinal is stripped before a
				// shorter one that is its suffix or prefix.
				validOrdinals = scrText.Settings.NumberOrdinals.Split(' ')
					.Where(o => o.Length > 0)
					.OrderBy(o => -o.Length)
					.ToArray();
				ordinalsAreSuffixes = scrText.Settings.NumberOrdinalType == NumberOrdinalType.Suffix;
				// An empty setting gives '\0', which turns off every thousands-separator rule
				// below.
				thousandsSeparator = scrText.Settings.NumberThousandsSeparator.FirstOrDefault();
				if (thousandsSeparator == '~')
				{
					thousandsSeparator = '\u00A0'; // convert tilde to U+00A0 (non-breaking space)
				}
				// A whitespace separator splits numbers like "1 234" into pieces on plain
				// whitespace; GetWords then joins them again.
				splittingRegex = Char.IsWhiteSpace(thousandsSeparator) ? splitRegex : BuildRegex();
			}

			public IRecordCheckError RecordError { private get; set; }

			public override void Text(UsfmParserState state, string text)
			{
				if (state.Stack.Any(se => markersToIgnore.Contains(se.Marker)) || !state.IsPublishable)
				{
					return;
				}
				CheckText(state, text);
			}

			private void CheckText(UsfmParserState state, string text)
			{
				crs.LastParsedBookNum = state.VerseRef.BookNum;
				// One trailing space is dropped so the last word does not carry it into the
				// checks.
				if (text.EndsWith(' '))
				{
					// Hack for bug in Paratext strings spacing
					text = text.Substring(0, text.Length - 1);
				}
				int wordOffset = state.VerseOffset;
				var words = GetWords(text);
				for (int wordIndex = 0; wordIndex < words.Count; wordIndex++)
				{
					// Split text into space-delimited words
					string word = words[wordIndex];
					// If at least one character in this word is a digit, check the word
					if (word.Any(Char.IsDigit))
					{
						// Only allow a trailing direction mark if this is a character span, and this word is at the end of the span
						bool allowTrailingTextDirectionMark = state.CharTag != null && wordIndex == words.Count - 1;
						string temp = word;
						// Four-digit years are let through without a separator in verse 0, in
						// sidebars, and in books that are not canonical.
						bool allowYears = state.VerseRef.VerseNum == 0 ||
							state.Stack.Exists(s => s.Marker == "esb") || !Canon.IsCanonical(state.VerseRef.Book);
						InventoryMessage error = ValidateWordWithDigits(temp, allowYears, allowTrailingTextDirectionMark);
						if (error != null)
						{
							// "Add" a red square around the bad text.
							RecordError.RecordError(state.VerseRef.Clone(), word, wordOffset,
								string.Format(error.Text, "||" + word + "||"), CheckType.Numbers, error.Id);
						}
					}
					// Add 1 to consider the removal of the space between words
					wordOffset += word.Length + 1;
				}
			}

			/// <summary>Validates a "word" that contains at least one digit</summary>
			/// <returns>Value indicating the specific problem or null if no problem</returns>
			private InventoryMessage ValidateWordWithDigits(string word, bool allowYears, bool allowTrailingTextDirectionMark)
			{
				// A word that is a book ID is not a number, so it is accepted at once.
				if (Canon.BookIdToNumber(word, useDefaultIfNotRecognized: true) != 0)
				{
					// Allow book ID at beginning of verse number (e.g., "Matt 5:1")
					return null;
				}
				// With the default spacing, a word that is a whole valid reference such as "5:1"
				// is accepted.
				if (spacing == default(NumberSpacingType) &&
					crs.IsValidReferenceFormat(word, new CrossRefScannerSettings(allowMultipleRefs: false, allowDuplicates: false)))
				{
					// Allow valid reference at beginning of verse number (e.g., "Matt 5:1")
					return null;
				}

				if (spacing == NumberSpacingType.SpaceAfter || spacing == NumberSpacingType.NoSpace)
				{
					if (word[0] == ' ')
					{
						return new InventoryMessage(errInvalidSpaceBefore, MessageId.Num_SpaceBeforeInvalid);
					}
				}

				if (spacing == NumberSpacingType.SpaceBefore || spacing == NumberSpacingType.NoSpace)
				{
					if (word[word.Length - 1] == ' ')
					{
						return new InventoryMessage(errInvalidSpaceAfter, MessageId.Num_SpaceAfterInvalid);
					}
				}

				// Spaces are only meaningful to the spacing rules above; the remaining rules work
				// on the trimmed word.
				word = word.Trim();

				word = word.TrimStart(validInitialPunctuation).TrimEnd(validFinalPunctuation);

				bool hasOrdinal = false;
				// Stripping does not stop at the first match, so one word can lose several
				// ordinals in turn.
				foreach (string ordinal in validOrdinals)
				{
					if (ordinalsAreSuffixes && word.EndsWith(ordinal, StringComparison.Ordinal))
					{
						word = word.Substring(0, word.Length - ordinal.Length);
						hasOrdinal = true;
						continue;
					}
					if (!ordinalsAreSuffixes && word.StartsWith(ordinal, StringComparison.Ordinal))
					{
						word = word.Substring(ordinal.Length);
						hasOrdinal = true;
						continue;
					}
				}

				// -1 if we haven't encountered a decimal point yet
				int decimalPointPos = -1;
				bool sawMedialPunctuation = false;
				bool foundYear = false;
				bool sawRightToLeftMark = false;
				bool sawLeftToRightMark = false;
				// -1 if we haven't encountered a group separator yet
				int groupSeparatorPos = -1;
				int digitStartPosition = -1;

				for (int i = 0; i < word.Length; i++)
				{
					char c = word[i];
					if (Char.IsDigit(c))
					{
						// "0.5" is allowed, but "05" and "0,5" with a non-decimal separator are
						// not; a lone "0" is fine.
						if (i == 0 && (int)char.GetNumericValue(c) == 0 && word.Length > 1 && word[i + 1] != decimalPoint)
						{
							return new InventoryMessage(errInvalidLeadingZero, MessageId.Num_LeadingZeroInvalid);
						}

						if (digitStartPosition == -1)
						{
							digitStartPosition = i;
						}
						else if (allowYears && i - digitStartPosition + 1 == yearLength)
						{
							int year;
							if (StringUtils.TryParseVernacularNumber(word.Substring(digitStartPosition, yearLength), false, out year) &&
								year < maxYear)
							{
								// We have a digit to the left of a 4 digit year
								foundYear = word.Length == yearLength;
								continue;
							}
						}

						// With maxDecimalPlaces 2, "1.234" fails at '4', which is 3 places past
						// the point.
						if (decimalPointPos != -1 && i - decimalPointPos > maxDecimalPlaces)
						{
							return new InventoryMessage(errTooManyDecimalPointPlaces, MessageId.Num_TooManyDecimalPlaces);
						}

						// RTL and LTL marks are only allowed before medial punctuation.
						// If a text direction mark is stored with this text it will be checked then.
						if (sawRightToLeftMark)
						{
							return new InventoryMessage(errInvalidRightToLeftMark, MessageId.Num_RtlWrongPlace);
						}
						if (sawLeftToRightMark)
						{
							return new InventoryMessage(errInvalidLeftToRightMark, MessageId.Num_LtrWrongPlace);
						}
					}
					else if (c == decimalPoint)
					{
						// If we've already seen an ordinal suffix then there cannot be a decimal point now.
						if (hasOrdinal)
						{
							return new InventoryMessage(errInvalidNumber, MessageId.Num_NumInvalid);
						}
						// Decimal point can't be at end of word
						if (i == word.Length - 1)
						{
							return new InventoryMessage(errInvalidDecimalPoint, MessageId.Num_DecimalPtInvalid);
						}
						// Can't have more than one decimal point in the same word
						if (decimalPointPos != -1)
						{
							return new InventoryMessage(errInvalidDecimalPoint, MessageId.Num_DecimalPtInvalid);
						}
						// A run of fewer than 3 digits between the last separator and the decimal
						// point is wrong, e.g. "1,23.5".
						if (groupSeparatorPos != -1 && i - digitStartPosition < 3)
						{
							return new InventoryMessage(errInvalidUseOfThousandsSeparator, MessageId.Num_ThousandsSepUseInvalid);
						}
						// With no separator, the integer part may hold at most 3 digits: "1234.5"
						// fails, "123.5" passes.
						if (thousandsSeparator != '\0' && (i - digitStartPosition) > digitsBetweenThousandsAndDecimal)
						{
							return new InventoryMessage(errMissingThousandsSeparator, MessageId.Num_ThousandsSepMissing);
						}
						// Direction marks before the point are medial and allowed; counting
						// restarts for the fraction.
						sawRightToLeftMark = false;
						sawLeftToRightMark = false;
						digitStartPosition = -1;
						groupSeparatorPos = -1;
						decimalPointPos = i;
					}
					else if (c == thousandsSeparator)
					{
						// We encountered a group separator after the decimal point
						if (decimalPointPos != -1)
						{
							return new InventoryMessage(errInvalidUseOfThousandsSeparator, MessageId.Num_ThousandsSepUseInvalid);
						}
						// digitStartPosition is -1 after a separator, so this distance is measured
						// from the start of the digit run; a left-to-right mark inside the run
						// does not count as a digit.
						int distanceToPrevSeparator = i - digitStartPosition;
						if (sawLeftToRightMark)
						{
							distanceToPrevSeparator--;
						}
						if (distanceToPrevSeparator > digitsBetweenThousandsSeparators)
						{
							return new InventoryMessage(errMissingThousandsSeparator, MessageId.Num_ThousandsSepMissing);
						}
						// Groups after the first must be exactly full: "1,23,456" fails with
						// grouping of 3.
						if (groupSeparatorPos != -1 && distanceToPrevSeparator < digitsBetweenThousandsSeparators)
						{
							return new InventoryMessage(errInvalidUseOfThousandsSeparator, MessageId.Num_ThousandsSepUseInvalid);
						}
						if (digitStartPosition == -1)
						{
							return new InventoryMessage(errInvalidUseOfThousandsSeparator, MessageId.Num_ThousandsSepUseInvalid);
						}
						if (sawMedialPunctuation)
						{
							return new InventoryMessage(errInvalidMedialPunctuation, MessageId.Num_MedialPuncInvalid);
						}
						sawRightToLeftMark = false;
						sawLeftToRightMark = false;
						groupSeparatorPos = i;
						digitStartPosition = -1;
					}
					else if (i != 0 && i != word.Length - 1 && validMedialPunctuation.IndexOf(c) != -1)
					{
						// This character is punctuation (not currency character or text direction mark because
						// they are checked above).  medialPunc will contain these, but we need to disallow
						// punctuation already matched by word forming characters.
						if (hasOrdinal)
						{
							return new InventoryMessage(errInvalidNumber, MessageId.Num_NumInvalid);
						}
						if (groupSeparatorPos != -1 || decimalPointPos != -1)
						{
							return new InventoryMessage(errInvalidMedialPunctuation, MessageId.Num_MedialPuncInvalid);
						}
						if (sawMedialPunctuation)
						{
							return new InventoryMessage(errInvalidMedialPunctuation, MessageId.Num_MedialPuncInvalid);
						}
						sawMedialPunctuation = true;
						sawRightToLeftMark = false;
						sawLeftToRightMark = false;
						digitStartPosition = -1;
					}
					else if (c == StringUtils.rightToLeftMark)
					{
						// Set a flag that we saw a right-to-left mark. This should only be
						// a problem if it is followed by a digit, so we'll check there.
						sawRightToLeftMark = true;
					}
					else if (c == StringUtils.leftToRightMark)
					{
						// Set a flag that we saw a left-to-right mark. This should only be
						// a problem if it is followed by a digit, so we'll check there.
						sawLeftToRightMark = true;
					}
					else if (cc.IsPunctuation(c))
					{
						// At this point, punctuation that showed up at the beginning of the word should be checked
						// against the set of punctuation allowed to be there, but if it's not punctuation that is
						// allowed in the number then it should just be disallowed completely.
						if (i == 0)
						{
							return new InventoryMessage(errInvalidInitialPunctuation, MessageId.Num_InitialPuncInvalid);
						}
						else if (i == word.Length - 1)
						{
							return new InventoryMessage(errInvalidFinalPunctuation, MessageId.Num_FinalPuncInvalid);
						}
						else if (spacing != NumberSpacingType.SpaceBefore)
						{
							// When there is whitespace between words, there are no medial punctuation characters,
							// so report any medial punctuation found as invalid punctuation.
							return new InventoryMessage(errInvalidMedialPunctuation, MessageId.Num_MedialPuncInvalid);
						}
					}
					else
					{
						// Anything else is invalid for number
						if (cc.IsWordFormingCharacter(c))
						{
							// A letter after digits is a suffix, a letter before any digit is a
							// prefix.
							if (digitStartPosition >= 0)
							{
								return new InventoryMessage(errInvalidSuffix, MessageId.Num_SuffixInvalid);
							}
							return new InventoryMessage(errInvalidPrefix, MessageId.Num_PrefixInvalid);
						}
						return new InventoryMessage(errInvalidNumber, MessageId.Num_NumInvalid);
					}
				}

				// Make sure the word doesn't end with a text direction mark, unless it should have
				// been stored separately from a character style.
				if (sawRightToLeftMark && !allowTrailingTextDirectionMark)
				{
					return new InventoryMessage(errInvalidRightToLeftMark, MessageId.Num_RtlWrongPlace);
				}
				if (sawLeftToRightMark && !allowTrailingTextDirectionMark)
				{
					return new InventoryMessage(errInvalidLeftToRightMark, MessageId.Num_LtrWrongPlace);
				}

				// Check some more rules about where thousand separators are required
				if (thousandsSeparator != '\0')
				{
					if (groupSeparatorPos != -1)
					{
						// The last group after a separator must be full length: "1,23" fails with
						// grouping of 3.
						if (digitStartPosition == -1 || word.Length - digitStartPosition < digitsBetweenThousandsSeparators)
						{
							return new InventoryMessage(errInvalidUseOfThousandsSeparator, MessageId.Num_ThousandsSepUseInvalid);
						}
					}
					// With no decimal, a final run longer than a group needs a separator: "12345"
					// and "1,2345" fail unless it is a four-digit year word.
					if (decimalPointPos == -1 && word.TrimEnd('\u200F', '\u200E').Length - digitStartPosition > digitsBetweenThousandsAndDecimal && !foundYear)
					{
						return new InventoryMessage(errMissingThousandsSeparator, MessageId.Num_ThousandsSepMissing);
					}
				}

				return null;
			}

			private IReadOnlyList<string> GetWords(string text)
			{
				string[] words = splittingRegex.Split(text).Where(w => w.Length > 0).ToArray();
				// If we're not using a space as the thousands separator, we're done
				if (!Char.IsWhiteSpace(thousandsSeparator))
				{
					return words;
				}
				// If we're using a space as thousands separator, we need to merge the words back together if
				// they're numbers separated by the separator (e.g., 1 234).
				var mergedWords = new List<string>(words.Length);
				for (int i = 0; i < words.Length; i++)
				{
					string word = words[i];
					// Digit words absorb following words made of digits or only of the separator,
					// so "1 234 567" becomes one word; the separators are kept since Split
					// captures them.
					if (word.Any(Char.IsDigit))
					{
						for (int j = i + 1; j < words.Length && IsNumberWord(words[j]); j++)
						{
							word += words[j];
							i = j;
						}
					}
					mergedWords.Add(word.Trim());
				}
				return mergedWords;
			}

			private bool IsNumberWord(string word)
			{
				return word.Any(Char.IsDigit) || word.All(c => c == thousandsSeparator);
			}

			/// <summary>
			/// Builds a pattern that splits text around each digit-bearing token, using the
			/// project's punctuation on the sides where a number must be spaced.
			/// </summary>
			private Regex BuildRegex()
			{
				StringBuilder punc = new StringBuilder();
				foreach (char c in validInitialPunctuation)
				{
					punc.Append(c);
				}
				foreach (char c in validMedialPunctuation)
				{
					punc.Append(c);
				}
				foreach (char c in validFinalPunctuation)
				{
					punc.Append(c);
				}

				StringBuilder regex = new StringBuilder();
				regex.Append("(");

				// We know the specific set of characters that could be used for validation on both
				// sides of the number. So we use those on the side the number is spaced from, and [^\s]
				// on the other side.

				string initialAffix = NumberWordAffixRegex(punc.ToString(),
					spacing != NumberSpacingType.SpaceAfter && spacing != NumberSpacingType.NoSpace ? cc.WordRegex : "");
				string finalAffix = NumberWordAffixRegex(punc.ToString(),
					spacing != NumberSpacingType.SpaceBefore && spacing != NumberSpacingType.NoSpace ? cc.WordRegex : "");

				// If we aren't spacing (on one side or the other), then we must get a space on that side.
				// Anything other than spacing is optional because we might be next to a punctuation mark.
				string initialSpace = spacing == NumberSpacingType.SpaceAfter || spacing == NumberSpacingType.NoSpace ? @"\s?" : "";
				string finalSpace = spacing == NumberSpacingType.SpaceBefore || spacing == NumberSpacingType.NoSpace ? @"\s?" : "";

				regex.Append(initialSpace);
				regex.Append(initialAffix);

				// Initial optional part includes punctuation that must to be at the head of a word, one closing quote,
				// and potentially whitespace before we reach the beginning of a word.
				// At this point we have found word forming character. Now we will collect digits, marks, and punctuation
				// until we find something invalid for number-related items.
				regex.Append(@"\d");

				regex.Append(finalAffix);
				regex.Append(finalSpace);

				// Final optional part includes whitespace after the last found digit. It is possible that we might have
				// found punctuation somewhere before this whitespace since the number matching isn't very restrictive.
				// However, this isn't a matching algorithm but a validation algorithm.  So after we try to find the
				// number, we validate it carefully.
				regex.Append(")");
				return new Regex(regex.ToString(), RegexOptions.Compiled);

			}

			/// <summary>Updates the regex for matching any "word" if it is not possible to specify
			/// a set of characters that can be matched on one side, otherwise specify the punctuation
			/// characters that are valid for that side.</summary>
			/// <param name="punctuation">A string consisting of all the valid prefix punctuation if
			/// wordRegex is empty; otherwise it contains all valid prefix and suffix punctuation.</param>
			/// <param name="wordRegex">The regex for matching any "word" if we are validating a space
			/// on this side, otherwise the empty string if we are spacing on this side (and thus need
			/// to match punctuation).</param>
			private string NumberWordAffixRegex(string punctuation, string wordRegex)
			{
				if (wordRegex.Length > 0)
				{
					// On a side where any word may join the number, everything up to whitespace is
					// taken.
					return "(?:[^\\s]*)";
				}
				else
				{
					// The second set of characters in the character class includes the most aggressive
					// list of other things that could be added to the front on this side.
					return "(?:[" +
						StringUtils.FullRegexEscape(decimalPoint.ToString()) +
						StringUtils.FullRegexEscape(thousandsSeparator.ToString()) +
						StringUtils.FullRegexEscape(punctuation) +
						@"\d])*";
				}
			}
		}

		private ScrText scrText;
		private NumberCheckSink numberCheckSink;

		public const string exampleNumber = "10";
		public const string exampleDecimalPlace = "1";


		#region Public Methods

		public override Enum<CheckType> Type => CheckType.Numbers;

		/// <summary>Gets the format of the data needed by this check</summary>
		public override CheckDataFormat NeededFormat => CheckDataFormat.UsfmTokens;

		/// <summary>Gets the key used for look-up of the checkmark settings definition of this check</summary>
		public override string CheckMarkSettingsKey => "Check_Numbers";

		public override bool SetupComplete => true;

		public override string LocalizedSetupCommand => "";

		public override void Initialize(ChecksDataSource source)
		{
			// Settings come from the settings project, so a back translation is checked with those
			// number settings.
			scrText = source.ScrText.SettingsScrText;
			numberCheckSink = new NumberCheckSink(scrText);
		}

		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			// Parsing starts at chapter 1 verse 0 so text before the first verse is included.
			VerseRef firstVerse = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
			var usfmTokens = source.UsfmTokens;
			numberCheckSink.RecordError = recordError;
			UsfmParser parser = new UsfmParser(scrText.ScrStylesheet(bookNum), usfmTokens, firstVerse, numberCheckSink);
			parser.ProcessTokens();
		}
		#endregion
	}
}

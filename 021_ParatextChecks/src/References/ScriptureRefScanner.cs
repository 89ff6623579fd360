using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Languages;
using Paratext.Data.ProjectSettingsAccess;
using PtxUtils;
using SIL.Scripture;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NetLoc;

namespace Paratext.Checks.References
{
	/// -----------------------------------------------------------------------------
	/// <summary>
	/// Summary description for ScriptureRefScanner.  This is an abstract class that
	/// defines a framework that can then be specialized for each of \xt and \xr fields.
	/// </summary>
	/// -----------------------------------------------------------------------------
	public abstract class ScriptureRefScanner
	{
		//The states that the parser can be in.
		[Flags]
		protected enum ExpectedReferencePattern
		{
			// The next reference must contain a chapter number for proper parsing. (Doesn't currently affect anything but seems true.)
			// It certainly can't contain a book number otherwise it would look like the book number belonged to the chapter.
			ExpectChapter = 1,
			// The next reference should contain a book number as it can never contain a chapter number.
			ExpectBook = 2,
			// We don't know whether the next reference should contain a book number or a chapter number.
			ExpectEither = ExpectChapter | ExpectBook,
		}

		protected enum PositionStatus
		{
			First,
			NonFinal,
			LastRefInSegment,
			LastReference,
		}

		/// <summary>Localizable reference message text</summary>
		protected readonly string errXtEmpty = Localizer.Str("Missing reference in \\xt");
		private readonly string errMultipleMajorRangeSeparators = Localizer.Str("Multiple book/chapter ranges");
		private readonly string errMissingReferenceAfterRange = Localizer.Str("Missing reference after Range of Chapters or Books");
		private readonly string errInvalidChapterRange = Localizer.Str("Invalid chapter range separator: {1}{0}{1}");
		private readonly string errTargetMissing = Localizer.Str("Reference does not exist: {1}{0}{1}");
		private readonly string errInvalidTarget = Localizer.Str("Target invalid: {1}{0}{1}");
		private readonly string errInvalidBook = Localizer.Str("Invalid book: {1}{0}{1}");
		private readonly string errInvalidBookChapterSeparator = Localizer.Str("Invalid book/chapter separator: {1}{0}{1}");
		private readonly string errInvalidChapterNumber = Localizer.Str("Invalid chapter number: {1}{0}{1}");
		private readonly string errMissingFinalPunctuation = Localizer.Str("Missing final punctuation: {1}{0}{1}");
		private readonly string errIncorrectFinalPunctuation = Localizer.Str("Invalid final punctuation: {1}{0}{1}");
		private readonly string errUnexpectedFinalPunctuation = Localizer.Str("Unexpected final punctuation: {1}{0}{1}");
		private readonly string errDuplicateFinalPunctuation = Localizer.Str("Duplicate final punctuation: {1}{0}{1}");
		private readonly string errUnexpectedSpaceBetweenBookChap = Localizer.Str("Unexpected space between book and chapter");
		private readonly string errUnexpectedChapVerseSep = Localizer.Str("Invalid chapter/verse separator: {1}{0}{1}");
		private readonly string errInvalidSegmentInVerse = Localizer.Str("Invalid verse segment: {1}{0}{1}");
		private readonly string errUnexpectedVerseSep = Localizer.Str("Invalid verse separator: {1}{0}{1}");
		private readonly string errMissingVerseAfterSep = Localizer.Str("Missing verse after verse separator: {1}{0}{1}");
		private readonly string errMissingSpaceBetweenBookChap = Localizer.Str("Missing space between book and chapter");
		private readonly string errUnexpectedWhitespace = Localizer.Str("Unexpected whitespace: U+{1}{0}{1}");
		protected readonly string errUnexpectedIsolatedChap = Localizer.Str("Unexpected isolated chapter number: {1}{0}{1}");
		private readonly string errUnexpectedIsolatedBook = Localizer.Str("Book-only reference is not allowed for {0}: {2}{1}{2}");
		private readonly string errRepeatedVerse = Localizer.Str("Verse repeated: {1}{0}{1}");
		private readonly string errOutOfOrderVerse = Localizer.Str("Verse out of order: {1}{0}{1}");
		private readonly string errOutOfOrderChapter = Localizer.Str("Chapter out of order: {1}{0}{1}");
		private readonly string errOutOfOrderBook = Localizer.Str("Book out of order: {1}{0}{1}");
		private readonly string errInvalidExtraMaterial = Localizer.Str("Invalid extra material: {1}{0}{1}");
		private readonly string errMissingMajorSeparator = Localizer.Str("Missing separator between references: {1}{0}{1}");
		private readonly string errExtraMaterialAroundMajorSeparator = Localizer.Str("Extra material can not occur around range separator: {1}{0}{1}");
		private readonly string errInvalidEndRange = Localizer.Str("Invalid end range: {1}{0}{1}");
		private readonly string errMissingBookAfterBookSeparator = Localizer.Str("Missing book after book separator");
		private readonly string errUnexpectedBookAfterChapterSeparator = Localizer.Str("Unexpected book after chapter separator");

		protected readonly ReferenceRegexHelper regexHelper;
		protected readonly ProjectSettings settings;
		protected readonly ScrLanguage scrLanguage;

		private readonly BookNames bookNames = null;
		/// <summary>Used for finding the bookcode in a \xr</summary>
		protected readonly Regex majorReferenceDivider;
		private readonly Regex referenceRegex;
		private readonly bool hasComplexCapitalization;
		private readonly ScrVers versification;

		private readonly List<string> chapterSeparators;
		private readonly List<string> bookSeparators;

		private VerseRef currentRef;

		public abstract List<VerseRef> GetScrRefListFromRef(string xref, out ReferenceError error);

		public abstract ReferenceError ValidateRef(string xref, string marker, bool inSidebar);

		public abstract BookNameSource ScannerSource { get; }

		/// <summary>
		/// When earlier settings or book names are passed, references are read by them instead of the current ones.
		/// </summary>
		protected ScriptureRefScanner(ScrText scrText, ReferenceRegexHelper regexHelper,
			ProjectSettings prevProjectSettings = null, BookNames prevBookNames = null)
		{
			this.regexHelper = regexHelper;
			settings = prevProjectSettings ?? scrText.Settings;
			bookNames = prevBookNames ?? scrText.BookNames;
			versification = settings.Versification;
			scrLanguage = scrText.Language;
			hasComplexCapitalization = bookNames.HasComplexCapitalization;

			// Create the initial currentRef
			CurrentRef = new VerseRef(settings.Versification);

			chapterSeparators = settings.ChapterSeparatorList.ToList();
			bookSeparators = settings.BookSeparatorList.ToList();

			majorReferenceDivider = regexHelper.CreateMajorReferenceDividerRegex(ScannerSource);
			referenceRegex = regexHelper.ReferenceRegex(ScannerSource);
		}

		#region Parsing \xtreference fields

		protected sealed class RefScannerState
		{
			public readonly int Offset;
			public readonly string Marker;
			public readonly string Reference;
			public readonly string OriginalReference;
			public readonly PositionStatus Position;
			public readonly ExpectedReferencePattern ExpectedRefPattern;
			/// <summary>
			/// If a reference error is expected, set this to ignore any errors. This prevents
			/// trying to determine an error state in extra material while determining an error
			/// state and is only used for figuring out the error for extra material!
			/// </summary>
			public bool DeterminingErrorState;

			public RefScannerState(string reference, int offset, PositionStatus position, string marker = "",
				ExpectedReferencePattern expectedRefPattern = ExpectedReferencePattern.ExpectEither)
			{
				OriginalReference = reference;
				Reference = reference.RemoveDirectionMarkers();
				Offset = offset;
				Position = position;
				Marker = marker;
				ExpectedRefPattern = expectedRefPattern;
			}
		}

		protected ReferenceError ParseReferenceString(string text, int offset, bool isFinalSegment,
			string marker, RefScannerSettings scannerSettings, bool stopOnError, out bool foundTarget)
		{
			// The divider regex keeps its separators in the result, so parts alternate reference,
			// separator, reference. Even indexes are references and odd indexes are the separators
			// between them, which is why the loop steps by 2.
			var majorReferenceParts = majorReferenceDivider.Split(text);
			ReferenceError referenceError = null;
			// This holds the index of the last part that is neither blank nor a book or chapter
			// separator. A trailing "." or blank part therefore does not count as the last
			// reference. It is -1 when every part is blank or a separator, which makes every part
			// "last".
			var lastReferenceInSegment = FindLastRefInSegment(majorReferenceParts);
			foundTarget = false;

			//Loop over the Reference Parts, passing the part and its environment to ParseMajorReference
			for (int i = 0; i < majorReferenceParts.Length; i += 2)
			{
				string refPart = majorReferenceParts[i];
				string trimmedRefPart = refPart.Trim();
				// The first part has no separator in front of it, so it may start with either a
				// book or a chapter. Later parts take their rule from the separator just before
				// them.
				var expectedRefPattern = i == 0 ? ExpectedReferencePattern.ExpectEither :
					GetExpectedPatternForSeparator(majorReferenceParts[i - 1]);

				// Skip empty segments at the end, especially empty reference punctuation
				if (i == majorReferenceParts.Length - 1 && !isFinalSegment &&
				    (trimmedRefPart == "" || trimmedRefPart == settings.ReferenceFinalPunctuation))
					continue;
				PositionStatus position = i == 0 ? PositionStatus.First : PositionStatus.NonFinal;
				if (i >= lastReferenceInSegment)
					position = isFinalSegment ? PositionStatus.LastReference : PositionStatus.LastRefInSegment;
				// Strip off segment trailing space off the last refernce
				refPart = (i < majorReferenceParts.Length - 1 ? refPart : refPart.TrimEnd());
				var refInfo = new RefScannerState(refPart, offset, position, marker, expectedRefPattern);

				ReferenceError returnedError = ParseMajorReference(refInfo, scannerSettings);

				if (returnedError != null)
				{
					if (stopOnError)
						return returnedError;
					referenceError = returnedError;
				}
				else
					foundTarget = true;

				// Increment the offset to the next reference item
				if (i + 1 < majorReferenceParts.Length)
					offset += refPart.Length + majorReferenceParts[i + 1].Length;
			}
			return referenceError;
		}

		/// <summary>
		/// Parses one major reference
		/// </summary>
		/// <returns>Returns the error, or null if the parse was successful or the failure was handled</returns>
		protected ReferenceError ParseMajorReference(RefScannerState state, RefScannerSettings scannerSettings)
		{
			var match = referenceRegex.Match(state.Reference);
			// The regex is not anchored, so a shorter match means something in the reference was
			// left unmatched. That leftover goes to the extra-material diagnosis instead.
			if (match.Length == state.Reference.Length)
			{
				// Complete match
				var error = ValidateRegexMatch(match, state, scannerSettings);
				if (error != null)
				{
					// When the caller supplies a failure handler, the error is given to it and
					// null is returned. The caller then cannot tell this case apart from a clean
					// parse.
					if (scannerSettings.HandleFailedParse != null)
					{
						// The failure is conveyed through the response
						// method but we were able to handle it.
						scannerSettings.HandleFailedParse(error, state.Offset, state.OriginalReference);
						return null;
					}
					return error;
				}
				// Success - nothing to tell the caller
				return null;
			}
			var extraMaterialError = HandleExtraMaterial(state, scannerSettings, match);
			if (extraMaterialError != null && scannerSettings.HandleFailedParse != null)
			{
				scannerSettings.HandleFailedParse(extraMaterialError, state.Offset, state.OriginalReference);
				return null;
			}
			return extraMaterialError;
		}

		// Ensures that a reference string only contains a single valid reference.
		// If no error is found, the reference is good.
		public bool IsValidReferenceFormat(string text, RefScannerSettings scannerSettings)
		{
			var state = new RefScannerState(text, 0, PositionStatus.First, "", ExpectedReferencePattern.ExpectEither);
			return ValidateSingleReference(state, scannerSettings) == null;
		}

		public virtual void StartNewReference()
		{
			// Usfm.Version03 side assumes books don't get carried over to a new reference.
			LastParsedBookNum = -1;
		}

		private ReferenceError ValidateSingleReference(RefScannerState state, RefScannerSettings scannerSettings)
		{
			var match = referenceRegex.Match(state.Reference);
			if (match.Length == state.Reference.Length)
				// Complete match
				return ValidateRegexMatch(match, state, scannerSettings);
			return HandleExtraMaterial(state, scannerSettings, match);
		}

		private ReferenceError HandleExtraMaterial(RefScannerState state, RefScannerSettings scannerSettings, Match match)
		{
			Match missingSeparatorMatch = null;
			// This flag makes ValidateMatches skip extra-material checks, final-punctuation checks
			// and success callbacks while sub-references are tried below. It is reset in the
			// finally block, but only on the path that reaches it. The '|' path above returns
			// while the flag is still set on this state object.
			state.DeterminingErrorState = true;
			// Error in the extra material delimiter
			int i = state.Reference.IndexOf('|');
			if (i > -1)
			{
				var extra = state.Reference.Substring(i + 1);
				try
				{
					var badPubScrRef = new VerseRef(versification);
					badPubScrRef.Parse(extra);
					if (!badPubScrRef.Valid)
					{
						// The extra material has some other error
						return new ReferenceError(errInvalidExtraMaterial,
							"||" + extra + "||", MessageId.Ref_ExtraMatInvalid,
							scrLanguage.RightToLeft, state.Offset + i + 1, extra);
					}
					var matches = GetBookChapterVerse(match);
					// On this path the success callback receives the matches from the partial
					// regex match together with the reference parsed from the extra material.
					scannerSettings.HandleSuccessfullPartParse?.Invoke(matches,
						new VerseRef[] { badPubScrRef }, state.Offset, false, true);
					return null;
				}
				catch (VerseRefException)
				{
					return new ReferenceError(errInvalidExtraMaterial,
						"||" + extra + "||", MessageId.Ref_ExtraMatInvalid,
						scrLanguage.RightToLeft, state.Offset + i + 1, extra);
				}
			}

			try
			{
				// Might have two references smashed together.  Try looking for 2 in reference
				foreach (Match subRefMatch in referenceRegex.Matches(state.Reference))
				{
					if (subRefMatch.Length == 0)
						continue;
					var subRefError = ValidateRegexMatch(subRefMatch, state, scannerSettings);
					if (subRefError == null)
					{
						// We found 2 references - missing a separator between them
						if (missingSeparatorMatch != null)
						{
							return new ReferenceError(errMissingMajorSeparator,
								"||" + state.Reference + "||", MessageId.Ref_SepBetweenRefsMissing,
								scrLanguage.RightToLeft, state.Offset, state.Reference);
						}
						missingSeparatorMatch = subRefMatch;
					}
				}
			}
			finally
			{
				state.DeterminingErrorState = false;
			}

			// Give missing separator error if that's all that's in the field
			if (missingSeparatorMatch != null)
			{
				string extraMatString = state.Reference.Substring(0, missingSeparatorMatch.Index);
				if (extraMatString != "")
				{
					return new ReferenceError(errInvalidExtraMaterial,
						"||" + extraMatString + "||", MessageId.Ref_ExtraMatInvalid,
						scrLanguage.RightToLeft, state.Offset, extraMatString);
				}
				int offset = missingSeparatorMatch.Index + missingSeparatorMatch.Length;
				string extraMatBackString = state.Reference.Substring(offset);
				return new ReferenceError(errInvalidExtraMaterial,
					"||" + extraMatBackString + "||", MessageId.Ref_ExtraMatInvalid,
					scrLanguage.RightToLeft, state.Offset + offset, extraMatBackString);
			}

			// Unable to find error as best guess, give first invalid thing we can find
			// in order of error priority
			int iBook = bookNames.GetBookNames(ScannerSource).Select(b => state.Reference.IndexOf(b, StringComparison.Ordinal))
				.FirstOrDefault(index => index > 0);
			if (iBook > 0)
			{
				// Show everything before the invalid book/chapter/verse
				string errText = state.Reference.Substring(0, iBook);
				return new ReferenceError(errInvalidExtraMaterial,
					"||" + errText + "||", MessageId.Ref_ExtraMatInvalid,
					scrLanguage.RightToLeft, state.Offset, errText);
			}

			return new ReferenceError(errInvalidTarget,
				"||" + state.Reference + "||", MessageId.Ref_TargetInvalid,
				scrLanguage.RightToLeft, state.Offset, state.Reference);
		}

		protected ReferenceError ValidateRegexMatch(Match match, RefScannerState state, RefScannerSettings scannerSettings)
		{
			whitespaceError = null;
			if (ReportWhitespaceErrors)
			{
				// The reference patterns take any whitespace where the settings have a space, so
				// other kinds of whitespace (no-break space, tab, ...) not in a separator are reported here.
				string separators = settings.ChapterVerseSeparator + string.Concat(chapterSeparators) + string.Concat(bookSeparators) +
					string.Concat(settings.VerseSequenceSeparatorList) + string.Concat(settings.VerseRangeSeparatorList) +
					string.Concat(settings.ChapterRangeSeparatorList);
				int i = Array.FindIndex(state.Reference.TrimEnd().ToCharArray(),
					c => char.IsWhiteSpace(c) && c != ' ' && separators.IndexOf(c) < 0);
				if (i >= 0)
					whitespaceError = new ReferenceError(errUnexpectedWhitespace,
						"||" + ((int)state.Reference[i]).ToString("X4") + "||", MessageId.Ref_WhitespaceInvalid,
						scrLanguage.RightToLeft, state.Offset + i, state.Reference.Substring(i, 1));
			}
			return ValidateMatches(GetBookChapterVerse(match), state, scannerSettings, out _) ?? whitespaceError;
		}

		/// <summary>Whether whitespace other than a space in a reference is reported</summary>
		public bool ReportWhitespaceErrors { get; set; }

		/// <summary>The whitespace problem of the reference being matched (null: none)</summary>
		protected ReferenceError whitespaceError;

		/// <summary>
		/// A chain of ranges is read as chapter:verse only when every range separator is valid both
		/// as a chapter range and as a verse range. Also, no part after the first may name a book,
		/// since a book there would make it a real book range.
		/// </summary>
		private bool MatchRangesSameAsChapterVerse(List<MatchInfo> matches)
		{
			for (int i = 0; i < matches.Count - 1; i++)
			{
				var majorRangeSep = matches[i].MajorRangeSep;
				// The 1st ref is not allowed to match book only for the ranges to count as a chapter verse reference
				// All other books can only occur on bonus ranges which must occur on chapter ranges
				if (!settings.ChapterRangeSeparatorList.Contains(majorRangeSep) ||
					!settings.VerseRangeSeparatorList.Contains(majorRangeSep) ||
					(i > 0 && matches[i].Book.Matched))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Valid or at least partially valid match
		/// </summary>
		protected virtual ReferenceError ValidateMatches(List<MatchInfo> matches, RefScannerState state,
			RefScannerSettings scannerSettings, out VerseRef[] matchedReferences)
		{
			matchedReferences = null;
			// Fix series of ranges that should count as chapter verse refs
			if (matches.Count > 2)
			{
				if (matches[0].Verse.Matched && MatchRangesSameAsChapterVerse(matches))
				{
					if (matches[0].FollowingVerses == null)
					{
						matches[0].FollowingVerses = new List<VerseInfo>();
					}

					for (int i = 1; i < matches.Count; i++)
					{
						// The chapter followed by the range separator followed by another chapter preceding or following are converted to verses if there
						// are more chapters and range separators - the ChapVerseSep is included if present and then all non-chapter ref parts are added.
						matches[0].FollowingVerses.Add(new VerseInfo(matches[i - 1].MajorRangeSep, matches[i].Chapter));
						if (matches[i].Verse.Matched)
						{
							matches[0].FollowingVerses.Add(new VerseInfo(matches[i].ChapVerseSep, matches[i].Verse));
						}
					}

					matches[0].MajorRangeSep = GroupInfo.NotMatched;
					// The final punctuation belongs to the last part, so it is moved onto the
					// single part that remains after folding.
					matches[0].Final = matches[matches.Count - 1].Final;
					matches.RemoveRange(1, matches.Count - 1);
				}
				else
				{
					// matches[2] is the first part beyond an allowed single range. Its
					// MajorRangeSep is the separator that gets reported.
					return new ReferenceError(errMultipleMajorRangeSeparators, MessageId.Ref_MultipleBkChapRanges,
						state.Offset + matches[2].MajorRangeSep.Index, matches[2].MajorRangeSep);
				}
			}

			if (matches.Count == 2)
			{
				var majorRangeSepError = ValidateMajorRangeSeparator(matches, state);
				if (majorRangeSepError != null)
					return majorRangeSepError;
			}

			// A book is allowed here only when the separator before this reference permits one.
			// For example, a book after a chapter-only separator is rejected.
			if (matches[0].Book.Matched && (state.ExpectedRefPattern & ExpectedReferencePattern.ExpectBook) == 0)
			{
				return new ReferenceError(errUnexpectedBookAfterChapterSeparator, MessageId.Ref_BookAfterChapSepUnexpected,
					state.Offset + matches[0].Book.Index, matches[0].Book);
			}

			// A reference without a book must be allowed to begin with a chapter. After a
			// separator that only expects a book, it is missing the book it needs.
			if (!matches[0].Book.Matched && (state.ExpectedRefPattern & ExpectedReferencePattern.ExpectChapter) == 0)
			{
				return new ReferenceError(errMissingBookAfterBookSeparator, MessageId.Ref_BookAfterBkSepMissing,
					state.Offset + matches[0].Offset, matches[0].WholeRef);
			}

			var verseRefs = new VerseRef[matches.Count];
			// Parse the VerseRef parts and check if they are valid
			for (int i = 0; i < matches.Count; i++)
			{
				MatchInfo curMatch = matches[i];

				// Verify all matches (besides the first) have some fundamental ref info
				if (!curMatch.AnyRefPart)
				{
					return new ReferenceError(errXtEmpty, MessageId.Ref_XtRefMissing, state.Offset + curMatch.Offset, "");
				}

				// CreateVerseRef may rewrite the match through ProcessChapter, which turns the
				// chapter into a verse for single-chapter books. For that reason every check on
				// curMatch comes after this call.
				var verseRef = CreateVerseRef(curMatch, state, out var verseReferenceError);
				if (verseReferenceError != null)
					return verseReferenceError;

				// Verify all matches (besides the first) are in proper order within the book
				if (i > 0 && !verseRef.IsDefault
					      && (curMatch.Book != matches[0].Book || curMatch.Chapter != matches[0].Chapter))
				{
					// See if books or chapters are out of order
					int bookNum = verseRef.BookNum;
					int lastBookNum = verseRefs[0].BookNum;

					if (curMatch.Book.Matched && matches[0].Book.Matched && (bookNum < lastBookNum))
					{
						return new ReferenceError(errOutOfOrderBook, "||" + curMatch.Book + "||",
							MessageId.Ref_BooksInWrongOrder, scrLanguage.RightToLeft, state.Offset + curMatch.Book.Index,
							curMatch.Book);
					}

					// When there is no book, the range end takes the same book number (the last
					// parsed book or the current ref), so it is compared on chapter alone.
					if (bookNum == lastBookNum && verseRef.ChapterNum < verseRefs[i - 1].ChapterNum)
					{
						return new ReferenceError(errOutOfOrderChapter, "||" + curMatch.Chapter + "||",
							MessageId.Ref_ChapterInWrongOrder, scrLanguage.RightToLeft, state.Offset + curMatch.Chapter.Index,
							curMatch.Chapter);
					}
				}

				// verify punctuation between refparts and chapter/verse parts
				var refPunctError = ValidateReferencePunctuation(curMatch, state);
				if (refPunctError != null)
					return refPunctError;

				// verify verse segment is valid
				var verseSegError = ValidateVerseSegments(verseRef, curMatch, state);
				if (verseSegError != null)
					return verseSegError;

				// verify extra material before book and after last verse
				var extraError = ValidateExtraMaterial(curMatch, state);
				if (extraError != null)
					return extraError;

				// A chapter with no verse is rejected unless the caller allows it.
				if (!scannerSettings.AllowStandAloneChapter && curMatch.ChapterOnly)
					return new ReferenceError(errUnexpectedIsolatedChap, "||" + state.Reference + "||",
						MessageId.Ref_IsolatedChapNumUnexpected, scrLanguage.RightToLeft, state.Offset, state.Reference);

				if (!AllowBookOnlyRef && curMatch.BookOnly)
				{
					return new ReferenceError(errUnexpectedIsolatedBook, @"\" + state.Marker, "||" + curMatch.Book + "||",
						MessageId.Ref_BookOnlyRefUnexpected, scrLanguage.RightToLeft,
						state.Offset + curMatch.Book.Index, curMatch.Book);
				}

				// Verifies the verseRef is within the known coordinates of the versification scheme.
				bool checkVersification = scannerSettings.CheckVersification;
				// Versification is checked only on request. A default VerseRef, with no book, is
				// never checked.
				if (checkVersification && !verseRef.IsDefault)
				{
					VerseRef.ValidStatusType status = verseRef.ValidStatus;
					if (status == VerseRef.ValidStatusType.OutOfRange)
						return new ReferenceError(errTargetMissing, "||" + curMatch.RefOnly + "||",
							MessageId.Ref_DoesNotExist, scrLanguage.RightToLeft,
							state.Offset + curMatch.RefOnlyOffset, curMatch.RefOnly);
					if (status == VerseRef.ValidStatusType.VerseOutOfOrder)
						return new ReferenceError(errOutOfOrderVerse, "||" + curMatch.AllVerses + "||",
							MessageId.Ref_VerseOutOfOrder, scrLanguage.RightToLeft,
							state.Offset + curMatch.Verse.Index, curMatch.AllVerses);
					if (status == VerseRef.ValidStatusType.VerseRepeated)
						return new ReferenceError(errRepeatedVerse, "||" + curMatch.AllVerses + "||",
							MessageId.Ref_VerseRepeated, scrLanguage.RightToLeft,
							state.Offset + curMatch.Verse.Index, curMatch.AllVerses);
				}

				// Entries are filled in order, so verseRefs[i - 1] is always set before it is read
				// in the order checks above.
				verseRefs[i] = verseRef;
			}

			// This will have the minimal structure necessary to contain information needed
			// for punctuation correction.
			var finalPunctError = ProcessFinalPunctuation(matches.Last(), state, scannerSettings);
			if (finalPunctError != null)
				return finalPunctError;

			var bookOnly = matches[0].BookOnly;
			// Callbacks are suppressed while HandleExtraMaterial is only probing for
			// sub-references, so that rejected candidates are not reported as parsed.
			if (!state.DeterminingErrorState)
				scannerSettings.HandleSuccessfullPartParse?.Invoke(matches, verseRefs, state.Offset, bookOnly, false);

			matchedReferences = verseRefs;
			return null;
		}

		private ReferenceError ValidateMajorRangeSeparator(List<MatchInfo> matches, RefScannerState state)
		{
			var beginMatch = matches[0];
			var endMatch = matches[1];
			// A range separator with nothing after it leaves the end part with no book, chapter or
			// verse.
			if (!endMatch.AnyRefPart)
			{
				return new ReferenceError(errMissingReferenceAfterRange,
					MessageId.Ref_RefAfterRangeMissing, state.Offset + endMatch.Offset, "");
			}
			if (!settings.ChapterRangeSeparatorList.Contains(beginMatch.MajorRangeSep))
			{
				return new ReferenceError(errInvalidChapterRange, "||" + beginMatch.MajorRangeSep + "||",
					MessageId.Ref_ChapRangeSepInvalid, scrLanguage.RightToLeft,
					state.Offset + beginMatch.MajorRangeSep.Index, beginMatch.MajorRangeSep);
			}
			if (beginMatch.ExtraEnd.Matched)
			{
				// extra material in front of chapter range separator
				return new ReferenceError(errExtraMaterialAroundMajorSeparator, "||" + beginMatch.ExtraEnd + "||",
					MessageId.Ref_ExtraMatInvalidAroundRangeSep, scrLanguage.RightToLeft,
					state.Offset + beginMatch.ExtraEnd.Index, beginMatch.ExtraEnd);
			}
			if (endMatch.ExtraStart.Matched)
			{
				// extra material after range separator
				return new ReferenceError(errExtraMaterialAroundMajorSeparator, "||" + endMatch.ExtraStart + "||",
					MessageId.Ref_ExtraMatInvalidAroundRangeSep, scrLanguage.RightToLeft,
					state.Offset + endMatch.ExtraStart.Index, endMatch.ExtraStart);
			}
			// The start of a range names a verse but the end names only a chapter. This is a
			// mismatched range.
			if (beginMatch.Verse.Matched && endMatch.ChapterOnly)
			{
				return new ReferenceError(errInvalidEndRange, "||" + endMatch.Chapter + "||",
					MessageId.Ref_EndRangeInvalid, scrLanguage.RightToLeft,
					state.Offset + endMatch.Chapter.Index, endMatch.Chapter);
			}

			return null;
		}

		private ReferenceError ValidateVerseSegments(VerseRef verseRef, MatchInfo match, RefScannerState state)
		{
			// verify verse segment is valid
			if (!verseRef.IsDefault)
			{
				// Every verse in a list or range is checked, so a bad segment letter on any one of
				// them is caught. The error position is still that of the first verse.
				foreach (VerseRef v in verseRef.AllVerses(true))
				{
					string seg = v.Segment();
					if (seg.Length > 0 && !scrLanguage.VerseSegmentList.Contains(seg))
					{
						return new ReferenceError(errInvalidSegmentInVerse,
							"||" + seg + "||", MessageId.Ref_VerseSegInvalid, scrLanguage.RightToLeft,
							state.Offset + match.Verse.Index, match.AllVerses);
					}
				}
			}
			return null;
		}

		private ReferenceError ValidateExtraMaterial(MatchInfo match, RefScannerState state)
		{
			if (state.DeterminingErrorState)
				return null;

			// verify extra material before book
			if (match.ExtraStart.Matched && !settings.ExtraMaterialList.Contains(match.ExtraStart))
			{
				return new ReferenceError(errInvalidExtraMaterial,
					"||" + match.ExtraStart + "||", MessageId.Ref_ExtraMatInvalid, scrLanguage.RightToLeft,
					state.Offset + match.ExtraStart.Index, match.ExtraStart);
			}

			// verify extra material after last verse is valid
			if (match.ExtraEnd.Matched && !settings.ExtraMaterialList.Contains(match.ExtraEnd))
			{
				return new ReferenceError(errInvalidExtraMaterial,
					"||" + match.ExtraEnd + "||", MessageId.Ref_ExtraMatInvalid, scrLanguage.RightToLeft,
					state.Offset + match.ExtraEnd.Index, match.ExtraEnd);
			}

			return null;
		}

		/// <summary>
		/// Parse the list of matches and return the resulting matches
		/// </summary>
		protected virtual List<MatchInfo> GetBookChapterVerse(Match match)
		{
			// we have to be tricky, because with verses there could be nested capture groups.  We only want the top groups
			var wholeRefs = match.Groups["wholeRef"].Captures;
			//Match objects with named capture suffixes Start and End for proper scope
			var extraStarts = match.Groups["extra1"].Captures;
			var books = match.Groups["book"].Captures;
			var bookChapSeps = match.Groups["bookChapSep"].Captures;
			var chaps = match.Groups["chap"].Captures;
			var chapVerseSeps = match.Groups["chapVersSep"].Captures;
			var verse1s = match.Groups["verse1"].Captures;
			var vSeps = match.Groups["vSep"].Captures;
			var verse2s = match.Groups["verse2"].Captures;
			var extraEnds = match.Groups["extra2"].Captures;
			var majorRangeSeps = match.Groups["majorRangeSep"].Captures;
			var final = match.Groups["final"];
			// Every major range separator starts a new part. For example, "1:2-3:4" with one
			// separator gives 2 parts.
			int numberOfRefSets = majorRangeSeps.Count + 1;
			var matches = new List<MatchInfo>(numberOfRefSets); // at least 1
			var followingVerseCount = 0;
			for (int i = 0; i < numberOfRefSets; i++)
			{
				MatchInfo matchInfo = CreateMatchInfo();
				if (wholeRefs.Count > i && wholeRefs[i].Matched())
				{
					matchInfo.Offset = wholeRefs[i].Index;
				}
				if (extraStarts.Count > i && extraStarts[i].Matched())
				{
					matchInfo.ExtraStart = new GroupInfo(extraStarts[i]);
				}
				if (books.Count > i && books[i].Matched())
				{
					matchInfo.Book = new GroupInfo(books[i]);
				}
				if (bookChapSeps.Count > i && bookChapSeps[i].Matched())
				{
					matchInfo.BookChapSep = new GroupInfo(bookChapSeps[i]);
				}
				if (chaps.Count > i && chaps[i].Matched())
				{
					matchInfo.Chapter = new GroupInfo(chaps[i]);
				}
				if (chapVerseSeps.Count > i && chapVerseSeps[i].Matched())
				{
					matchInfo.ChapVerseSep = new GroupInfo(chapVerseSeps[i]);
				}
				if (verse1s.Count > i && verse1s[i].Matched())
				{
					matchInfo.Verse = new GroupInfo(verse1s[i]);
				}
				// followingVerseCount is shared across all parts and is pre-incremented, so
				// capture 0 of vSep is never read. The loop stops at the first capture that did
				// not match, leaving the counter there for the next part.
				while (++followingVerseCount < vSeps.Count && vSeps[followingVerseCount].Matched())
				{
					matchInfo.AddFollowingVerse(new VerseInfo(vSeps[followingVerseCount], verse2s[followingVerseCount]));
				}
				if (extraEnds.Count > i && extraEnds[i].Matched())
				{
					matchInfo.ExtraEnd = new GroupInfo(extraEnds[i]);
				}
				if (majorRangeSeps.Count > i && majorRangeSeps[i].Matched())
				{
					matchInfo.MajorRangeSep = new GroupInfo(majorRangeSeps[i]);
				}
				matches.Add(matchInfo);
			}
			if (final.Matched())
			{
				matches[matches.Count - 1].Final = new GroupInfo(final);
			}

			// Convert chapter/chapter ranges to chapter/verse references
			if (matches.Count == 2)
			{
				// A range that ends in a bare chapter, or whose "chapter:verse" separator is
				// really a verse sequence separator, may instead be a verse range inside a single
				// chapter. Folding happens only when some chapter range separator is also a verse
				// range separator.
				if (matches[1].ChapterOnly || settings.VerseSequenceSeparatorList.Any(c => c == matches[1].ChapVerseSep))
				{
					if (settings.ChapterRangeSeparatorList.Any(c => settings.VerseRangeSeparatorList.Contains(c)))
					{
						if (matches[0].FollowingVerses == null)
						{
							matches[0].FollowingVerses = new List<VerseInfo>(1);
						}

						// The chapter followed by the range separator followed by a chapter preceding or following are converted to verses if there
						// are more chapters and range separators - the ChapVerseSep is included if present and then all non-chapter ref parts are added.
						for (int i = 1; i < matches.Count; i++)
						{
							matches[0].AddFollowingVerse(new VerseInfo(matches[i - 1].MajorRangeSep, matches[i].Chapter));
							if (matches[i].ChapVerseSep.Matched)
							{
								matches[0].AddFollowingVerse(new VerseInfo(matches[i].ChapVerseSep, matches[i].Verse));
							}
							if (matches[i].FollowingVerses != null)
							{
								foreach (VerseInfo vi in matches[i].FollowingVerses)
								{
									matches[0].AddFollowingVerse(vi);
								}
							}
						}

						matches[0].MajorRangeSep = GroupInfo.NotMatched;
						matches[0].Final = matches[matches.Count - 1].Final;
						matches.RemoveRange(1, matches.Count - 1);
					}
				}
			}
			return matches;
		}

		/// <summary>
		/// subclasses must override this to create the correct instance. Otherwise, this
		/// will fail.
		/// </summary>
		/// <returns>The MatchInfo instance that will be used.</returns>
		protected virtual MatchInfo CreateMatchInfo()
		{
			return new MatchInfo();
		}

		private ReferenceError ProcessFinalPunctuation(MatchInfo match, RefScannerState state, RefScannerSettings scannerSettings)
		{
			if (!ShouldProcessFinalPunctuation(state, scannerSettings))
				return null;

			GroupInfo finalMatches = match.Final;
			// The project's final punctuation may have been absorbed into the book name or into
			// the trailing extra material. It then counts as present, even though the final group
			// did not match.
			bool hasBookFinalPunctuation = match.BookOnly && match.Book.Text.EndsWith(settings.ReferenceFinalPunctuation, StringComparison.Ordinal);
			bool hasVersesFinalPunctuation = match.ExtraEnd.Matched && match.ExtraEnd.Text.EndsWith(settings.ReferenceFinalPunctuation, StringComparison.Ordinal);

			if (ExpectFinalPunctuation(state.Marker))
			{
				if (finalMatches.Matched)
				{
					// Punctuation found both in the final group and glued to the book or extra
					// material counts twice.
					if (hasBookFinalPunctuation || hasVersesFinalPunctuation)
					{
						return new ReferenceError(errDuplicateFinalPunctuation, "||" + finalMatches + "||",
							MessageId.Ref_FinalPuncDuplicated, scrLanguage.RightToLeft,
							state.Offset + finalMatches.Index, finalMatches);
					}
					if (settings.ReferenceFinalPunctuation != finalMatches)
					{
						return new ReferenceError(errIncorrectFinalPunctuation, "||" + finalMatches + "||",
							MessageId.Ref_FinalPuncInvalid, scrLanguage.RightToLeft,
							state.Offset + finalMatches.Index, finalMatches);
					}
				}
				else if (!hasBookFinalPunctuation && !hasVersesFinalPunctuation)
				{
					return new ReferenceError(errMissingFinalPunctuation, "||" + match.WholeRef + "||",
						MessageId.Ref_FinalPuncMissing, scrLanguage.RightToLeft,
						state.Offset + match.Offset, match.WholeRef);
				}
			}
			else
			{
				if (finalMatches.Matched)
				{
					return new ReferenceError(errUnexpectedFinalPunctuation, "||" + finalMatches + "||",
						MessageId.Ref_FinalPuncUnexpected, scrLanguage.RightToLeft,
						state.Offset + finalMatches.Index, finalMatches);
				}
				// Stray punctuation on the book is reported only when the book name with it does
				// not resolve to a book number.
				if (hasBookFinalPunctuation && ParseBook(match.Book) < 1)
				{
					// This points at the punctuation near the end of the book text and includes
					// one character before it. For example, a 4-character book with 1-character
					// punctuation gives 4 - 1 - 1 = 2.
					int bookFinalPunctuationOffset = match.Book.Length - settings.ReferenceFinalPunctuation.Length - 1;
					// The error offset is counted from the start of the reference, not from
					// match.Book.Index.
					string badRef = match.Book.Text.Substring(bookFinalPunctuationOffset);
					return new ReferenceError(errUnexpectedFinalPunctuation, "||" + badRef + "||",
						MessageId.Ref_FinalPuncUnexpected, scrLanguage.RightToLeft,
						state.Offset + bookFinalPunctuationOffset, badRef);
				}
			}

			return null;
		}

		/// <summary>
		/// Checks the punctuation between parts of a single reference.
		/// </summary>
		/// <param name="match">The match for the single reference.</param>
		/// <param name="state">The current parsing state.</param>
		/// <returns>Localized error string if an error is found. Null if no errors found.</returns>
		private ReferenceError ValidateReferencePunctuation(MatchInfo match, RefScannerState state)
		{
			// verify punctuation between book and chapter
			GroupInfo groupInfo = match.BookChapSep;
			if (settings.NoSpaceBetweenBookAndChapter && groupInfo.Matched)
			{
				return new ReferenceError(errUnexpectedSpaceBetweenBookChap, MessageId.Ref_SpaceBetweenBkAndChapUnexpected,
					state.Offset + groupInfo.Index, groupInfo);
			}
			if (!settings.NoSpaceBetweenBookAndChapter && !groupInfo.Matched && match.Book.Matched && match.Chapter.Matched)
			{
				return new ReferenceError(errMissingSpaceBetweenBookChap, MessageId.Ref_SpaceBetweenBkAndChapMissing,
					state.Offset + groupInfo.Index + groupInfo.Length, "");
			}
			// The book/chapter separator, when present, must be exactly a single space.
			if (groupInfo.Matched && groupInfo != " ")
			{
				return new ReferenceError(errInvalidBookChapterSeparator, "||" + groupInfo + "||",
					MessageId.Ref_BookChapSepInvalid, scrLanguage.RightToLeft, state.Offset + groupInfo.Index, groupInfo);
			}

			// verify punctuation between chapter and verse
			groupInfo = match.ChapVerseSep;
			if (groupInfo.Matched && groupInfo != settings.ChapterVerseSeparator)
			{
				return new ReferenceError(errUnexpectedChapVerseSep, "||" + groupInfo + "||",
					MessageId.Ref_ChapVerseSepInvalid, scrLanguage.RightToLeft, state.Offset + groupInfo.Index, groupInfo);
			}

			if (match.FollowingVerses == null)
				return null;

			for (int i = 0; i < match.FollowingVerses.Count; i++)
			{
				groupInfo = match.FollowingVerses[i].VerseSep;
				if (groupInfo.Matched)
				{
					// Each following verse may be led by either a verse range separator or a verse
					// sequence separator.
					if (!settings.VerseRangeSeparatorList.Contains(groupInfo) &&
						!settings.VerseSequenceSeparatorList.Contains(groupInfo))
					{
						return new ReferenceError(errUnexpectedVerseSep, "||" + groupInfo + "||",
							MessageId.Ref_VerseSepInvalid, scrLanguage.RightToLeft, state.Offset + groupInfo.Index, groupInfo);
					}

					if (!match.FollowingVerses[i].Verse.Matched)
					{
						return new ReferenceError(errMissingVerseAfterSep, "||" + groupInfo + "||",
							MessageId.Ref_VerseAfterSepMissing, scrLanguage.RightToLeft, state.Offset + groupInfo.Index, groupInfo);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// defaults to false, but some subclasses may want to override this
		/// </summary>
		/// <param name="marker">The USFM marker of the text being parsed.</param>
		protected virtual bool ExpectFinalPunctuation(string marker)
		{
			return !string.IsNullOrEmpty(settings.ReferenceFinalPunctuation);
		}

		/// <summary>
		/// defaults to true for single paper refs, but some subclasses may want to override this
		/// </summary>
		protected virtual bool ShouldProcessFinalPunctuation(RefScannerState state, RefScannerSettings scannerSettings)
		{
			// Don't process final punctuation when removing verses from a reference.
			return !state.DeterminingErrorState
				   && (state.Position == PositionStatus.LastReference || // Entire reference string.
					(settings.SegmentsMustHaveFinalPunctuation && state.Position == PositionStatus.LastRefInSegment));
		}

		/// <summary>
		/// Handles all the actually parsing of a single book.  Typed as "virtual" so that subclasses can override
		/// this to do all the special appending or additional processing of a single book.
		/// </summary>
		protected virtual ReferenceError ProcessBook(ref VerseRef verseRef, MatchInfo match, RefScannerState state)
		{
			string bookString = match.Book;

			if (!string.IsNullOrEmpty(bookString))
			{
				int bookNum = ParseBook(bookString);

				// A book number must fall within both this versification and the canon.
				if (bookNum < 1 || bookNum > versification.GetLastBook() || bookNum > Canon.LastBook)
				{
					int bookIndex = match.Book.Index;
					return new ReferenceError(errInvalidBook, "||" + bookString + "||",
						MessageId.Ref_BookInvalid, scrLanguage.RightToLeft, state.Offset + bookIndex, bookString);
				}

				// The book is remembered so that later parts without a book inherit it, until
				// StartNewReference or a change to CurrentRef resets it.
				LastParsedBookNum = verseRef.BookNum = bookNum;
			}
			else
			{
				// If a book number is not found use the last used book num if is a valid number,
				// otherwise use the Scr's current ref.
				verseRef.BookNum = LastParsedBookNum > 0 ? LastParsedBookNum : CurrentRef.BookNum;
			}

			return null;
		}

		/// <summary>
		/// Handles all the actually parsing of a single chapter number.  Typed as "virtual" so that subclasses can override
		/// this to do all the special appending or additional processing of a single chapter number.
		/// </summary>
		protected virtual ReferenceError ProcessChapter(ref VerseRef verseRef, MatchInfo match, RefScannerState state)
		{
			int lastChap = versification.GetLastChapter(verseRef.BookNum);

			if (!string.IsNullOrEmpty(match.Chapter))
			{
				// In a single-chapter book, a lone number, or a number followed by a verse
				// separator, is a verse and not a chapter. For example, "Jude 5" is read as
				// chapter 1, verse 5.
				if (lastChap == 1)
				{
					if (!match.ChapVerseSep.Matched || settings.VerseRangeSeparatorList.Contains(match.ChapVerseSep)
						|| settings.VerseSequenceSeparatorList.Contains(match.ChapVerseSep))
					{
						if (match.ChapVerseSep.Matched)
						{
							// The separator and the verse after it are inserted at position 0,
							// ahead of existing following verses, so the verse order is kept after
							// the number moves into Verse.
							match.AddFollowingVerse(new VerseInfo(match.ChapVerseSep, match.Verse), 0);
						}
						match.Verse = match.Chapter;
						match.Chapter = GroupInfo.NotMatched;
						match.ChapVerseSep = GroupInfo.NotMatched;
						verseRef.ChapterNum = 1;

						return null;
					}
				}

				int iChapter;
				if (!int.TryParse(match.Chapter.CleanedText, out iChapter) || iChapter < 1)
				{
					int chapterIndex = match.Chapter.Index;
					return new ReferenceError(errInvalidChapterNumber, "||" + match.Chapter + "||",
						MessageId.Ref_ChapNumInvalid, scrLanguage.RightToLeft, state.Offset + chapterIndex, match.Chapter);
				}
				verseRef.ChapterNum = iChapter;
			}
			else
			{
				// These should be treated as valid chapter 1 references.
				if (lastChap == 1 || match.BookOnly)
				{
					verseRef.ChapterNum = 1;
				}
			}

			return null;
		}
		#endregion

		/// <summary>
		/// This calls UpdateRefSettingsFromBookText(false, false) which will update the
		/// reference settings from currently loaded text for this BookNames.
		/// </summary>
		public void UpdateDataFromScrTextMarkers()
		{
			bookNames.UpdateRefSettingsFromBookText(false, false);
		}

		/// <summary>
		/// Gets the reference pattern expected after the given separator.
		/// </summary>
		protected ExpectedReferencePattern GetExpectedPatternForSeparator(string separator)
		{
			bool isChapter = chapterSeparators.Contains(separator);
			bool isBook = bookSeparators.Contains(separator);
			// A separator listed as both kinds, or as neither, puts no constraint on what follows.
			if (isChapter & isBook || (!isChapter && !isBook))
				return ExpectedReferencePattern.ExpectEither;
			else if (!isChapter)
				return ExpectedReferencePattern.ExpectBook;
			return ExpectedReferencePattern.ExpectChapter;
		}

		/// <summary>
		/// Find the index of the last reference in a segment.
		/// This excludes punctuation at the end.
		/// </summary>
		protected int FindLastRefInSegment(string[] refParts)
		{
			for (int i = refParts.Length - 1; i >= 0; i--)
			{
				string rf = refParts[i];
				// Blank parts and separators are skipped, so trailing separators do not count as
				// the last reference.
				if (!string.IsNullOrWhiteSpace(rf) && !settings.BookSeparatorList.Contains(rf) && !settings.ChapterSeparatorList.Contains(rf))
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Return an int for the book number. The book number is used internally. 
		/// </summary>
		/// <returns>Book number</returns>
		private int ParseBook(string bookStr)
		{
			return bookNames.GetBookNumFromName(bookStr, hasComplexCapitalization, ScannerSource);
		}

		/// <summary>
		/// Create Verse Ref
		/// </summary>
		private VerseRef CreateVerseRef(MatchInfo match, RefScannerState state, out ReferenceError error)
		{
			var verseRef = new VerseRef(versification);
			error = ProcessBook(ref verseRef, match, state);
			if (error != null)
				return default(VerseRef);
			error = ProcessChapter(ref verseRef, match, state);
			if (error != null)
				return default(VerseRef);

			// verify verse is valid
			if (match.Verse.Matched)
			{
				// A verse needs a chapter of at least 1. A book with no chapter given gets chapter
				// 1.
				verseRef.ChapterNum = Math.Max(1, verseRef.ChapterNum);
				// The project's own list and range separators are normalized to "," and "-" so
				// that VerseRef can parse the verse text. For example, "3;5–7" becomes "3,5-7",
				// provided ";" and "–" are in those lists.
				verseRef.Verse = match.AllCleanedVerses.ReplaceAll(settings.VerseSequenceSeparatorList, ",").ReplaceAll(settings.VerseRangeSeparatorList, "-");
			}
			else
			{
				//If no verse was matched we still want to keep the chapter at least.
				verseRef.VerseNum = 0;
			}

			return verseRef;
		}

		public int LastParsedBookNum { private get; set; }

		/// <summary>
		/// The current ref is usually set when setting Scr.Text, normally from the top of the package.
		/// </summary>
		public virtual VerseRef CurrentRef
		{
			get { return currentRef; }
			set
			{
				currentRef = value;
				// A new current reference starts a fresh context, so no book carries over from
				// earlier parsing.
				LastParsedBookNum = -1;
			}
		}

		/// <summary>
		/// Indicates that the text being scanned can have a reference that only specifies a book.
		/// </summary>
		protected virtual bool AllowBookOnlyRef => true;

		/// <summary>
		/// When this is false check settings.
		/// </summary>
		public bool SettingsHaveBeenReviewed => settings.ReferenceSettingsHaveBeenReviewed;
	}
}

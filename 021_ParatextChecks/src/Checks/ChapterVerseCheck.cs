using NetLoc;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Find;
using Paratext.Data.Languages;
using ProjectSettingsAccess = Paratext.Data.ProjectSettingsAccess;
using PtxUtils;
using SIL.Scripture;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Paratext.Checks.Checks
{
	/// <summary>
	/// Implement IParatextCheck to perform any check requested on a <see cref="ScrText"/>
	/// </summary>
	public class ChapterVerseCheck : ScriptureCheckBase
	{
		#region Localization string constants

		/// <summary>Warning Message</summary>
		static public string WarningMsg;

		private readonly string Err_ChapterNumberBlank = Localizer.Str("Chapter number blank");
		private readonly string Err_ExtraChapter = Localizer.Str("Extra chapter present OR project Versification is wrong");
		private readonly string Err_VerseOutOfOrder = Localizer.Str("Verse out of order");
		private readonly string Err_DuplicatedVerse = Localizer.Str("Duplicated verse");
		private readonly string Err_DuplicatedVerseSegment = Localizer.Str("Duplicated verse segment");
		private readonly string Err_VerseWithoutExpectedSegment = Localizer.Str("Verse found without expected segment");
		private readonly string Err_VerseSegmentOutOfOrder = Localizer.Str("Verse segment out of order");
		private readonly string Err_ExtraVerses = Localizer.Str("Extra verse(s) at end of chapter");
		private readonly string Err_VerseMissing = Localizer.Str("Verse missing");
		private readonly string Err_VersesMissing = Localizer.Str("Verses missing");
		private readonly string Err_EmptyVerse = Localizer.Str("Empty verse");
		private readonly string Err_EmptyVerses = Localizer.Str("Empty verses");
		private readonly string Err_InvalidChapterNumber = Localizer.Str("Invalid chapter number");
		private readonly string Err_InvalidVerseNumber = Localizer.Str("Invalid verse number");
		private readonly string Err_ExcludedVersePresent = Localizer.Str("Verse present but unexpected");
		private readonly string Err_VerseInSectionHead = Localizer.Str("Verse number in heading");

		static ChapterVerseCheck()
		{
			Localizer.Default.RegisterAndUpdateLocUpdater(new SimpleLocUpdater(loc =>
			{
				WarningMsg = Localizer.Str("Chapter/Verse errors may result in unexpected behavior.\r\n\r\nRun the Chapter/Verse Numbers check and resolve errors before proceeding.");
			}));
		}

		#endregion

		private string[] segmentOrder = new string[] { "a", "b", "c", "d" };

		private readonly List<string> errorList = new List<string>();
		private readonly HashSet<long> versesEncountered = new HashSet<long>();

		private VerseRef bookRef;
		private int lastChapterWithExtraVerses;		// Keep track so we don't spew on multiple extra verses at end of chapter
		private int handledMissingRef;
		private IRecordCheckError errorRecorder;

		/// <summary>The type of check</summary>
		public override Enum<CheckType> Type => CheckType.ChapterVerse;

		/// <summary>TextTokens needed for run</summary>
		public override CheckDataFormat NeededFormat => CheckDataFormat.TextTokens;

		/// <summary>settings key where silly cache is kept</summary>
		public override string CheckMarkSettingsKey
		{
			get
			{
				return "Check_ChapterVerse";
			}
		}

		public override bool SetupComplete => true;	// We have no setup so can be run any time.

		public override string LocalizedSetupCommand => "";

		/// <summary>
		/// Initialize a check to prepare for being Run over input data.  This is where compiled
		/// regexes are created, for instance.
		/// </summary>
		/// <param name="source">ScrText (Project) containing the data being checked.</param>
		public override void Initialize(ChecksDataSource source)
		{
			// If the check is run on users projects, we need to ensure that the verse segments value
			// is kept on the open ScrText object. If the user runs a check and then makes small changes
			// before saving, we might mistakenly overwrite the newly discovered segments value in Data.
			// Conversely, if the user hasn't saved any changes, we need to not overwrite disk or work
			// with the older version.
			if(!source.ScrText.IsResourceProject)
			{
				// Retrieve and update old versions if necessary.
				ScrLanguage lang = source.ScrText.Language;
				// Check where the original implementation of chapter-verse check would store the verse segments.
				string oldVsegs = source.ScrText.Settings.GetSetting(ProjectSettingsAccess.Setting.VerseSegments, "");

				// An empty segment list in the language settings with a non-empty older project
				// setting means the value was stored the old way; it is moved into the language
				// and the old setting removed. Otherwise the project setting is brought into step
				// with the language value.
				string vsegs = lang.VerseSegments;
				if (vsegs == string.Empty && oldVsegs != string.Empty)
				{
					lang.VerseSegments = oldVsegs;
					lang.Save(source.ScrText);
					source.ScrText.Settings.RemoveSetting(ProjectSettingsAccess.Setting.VerseSegments.ToString());
				}
				else if (oldVsegs != vsegs)
				{
					source.ScrText.Settings.SetSetting(ProjectSettingsAccess.Setting.VerseSegments, vsegs);
					source.ScrText.Save();
				}
			}

			// The parameter is a space-separated list, e.g. "a b c" gives three segments; with no
			// value the letters a to z are used in order.
			string so = source.GetParameterValue("SegmentOrder").Trim();
			if (so != "")
				this.segmentOrder = so.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			else
				this.segmentOrder = "a b c d e f g h i j k l m n o p q r s t u v w x y z".Split();
		}

		/// <summary>
		/// Run the check on this data source.
		/// </summary>
		/// <param name="bookNum">Book number</param>
		/// <param name="source"></param>
		/// <param name="recordError">Callback object to call with error info.</param>
		public override void Run(int bookNum, ChecksDataSource source, IRecordCheckError recordError)
		{
			errorRecorder = recordError;
			var firstToken = source.TextTokens.FirstOrDefault() as ParatextTextToken;
			if (firstToken == null || !Canon.IsCanonical(firstToken.VerseRef.BookNum))
				return;
			// The book's last chapter and verse are taken from the versification; 1:1 is treated
			// as meaning the versification defines no verses for this book.
			VerseRef bookLastRef = firstToken.VerseRef.Clone();
			bookLastRef.ChapterNum = bookLastRef.LastChapter;
			bookLastRef.VerseNum = bookLastRef.LastVerse;
			if (bookLastRef.ChapterNum == 1 && bookLastRef.VerseNum == 1)
			{
				RecordError(firstToken.VerseRef, Localizer.Str("Versification doesn't define any verses for book"),
					0, "", MessageId.CV_VersificationHasNoVerses);
				return;
			}

			List<VerseRef> verses = GetVerseRefs(source.TextTokens);
			if (verses.Count == 0)
			{
				ScrVers vers = source.ScrText.Settings.Versification;
				// With no verse numbers in the text, the whole book from its first included verse
				// to its last is reported as one missing range.
				VerseRef firstRef = vers.FirstIncludedVerse(bookNum, 1) ?? new VerseRef(bookNum, 1, 1, vers);
				RecordMissingVerse(firstRef, bookLastRef, true);
			}
			else
			{
				CheckVerses(verses);
			}
		}

		/// <summary>
		/// Returns true if the text has chapter/verse errors other than missing or empty verses.
		/// </summary>
		static public bool Check(ScrText scrText, int bookNum, int chapter)
		{
			ChecksDataSource source = new ChecksDataSource(scrText);
			ChapterVerseCheck check = new ChapterVerseCheck();
			check.Initialize(source);
			// The result is true only for errors other than missing or empty verses, found by
			// matching the localized message text within each error string.
			List<VerseRef> verses = scrText.Parser.GetVersesInText(new VerseRef(bookNum, chapter, 0, scrText.Settings.Versification), chapter > 0);
			if (verses.Count == 0)
				return false;
			List<string> errors = check.CheckVerses(verses);
			bool foundMainVerse = false;
			foreach (string error in errors)
			{
				if (!error.Contains(check.Err_VerseMissing) && !error.Contains(check.Err_VersesMissing)
					&& !error.Contains(check.Err_EmptyVerse) && !error.Contains(check.Err_EmptyVerses))
				{
					foundMainVerse = true;
					break;
				}
			}
			return foundMainVerse;
		}

		/// <summary>
		/// Check the given verses for an ordered sequence.
		/// </summary>
		public List<string> CheckVerses(List<VerseRef> verses)
		{
			// The first verse supplies book and versification for the expected enumerator; the
			// caller must pass a non-empty list or this throws.
			bookRef = verses[0].Clone();
			verses = ExpandVerses(verses);
			if (verses.Count == 0)
				return errorList;

			ExpectedChapterVerseEnumerator expected = new ExpectedChapterVerseEnumerator(bookRef, segmentOrder);
			// If the versification expects nothing at or after the first actual verse, every
			// actual verse is unexpected.
			if (!expected.NextVerse(verses[0], true))
			{
				foreach (VerseRef vref in verses)
					RecordError(vref, Err_ExcludedVersePresent, 0, "", MessageId.CV_VerseUnexpected);

				return errorList;
			}

			List<VerseRef> missingVerses = new List<VerseRef>();
			this.versesEncountered.Clear();
			this.lastChapterWithExtraVerses = 0;
			this.handledMissingRef = 0;
			VerseRef lastRef = new VerseRef();
			int lastSegmentNum = -1;
			int lastActualIndex = -1;
			int actualIndex = 0;
			VerseRef actual, prevActual = new VerseRef(bookRef.BookNum, 1, 0, bookRef.Versification);
			while (actualIndex < verses.Count)
			{
				actual = verses[actualIndex];

				bool foundMissingVerse = false;
				bool incrementActual = true;
				bool checkFurther = true;

				// A duplicate is only tested when the index moved on this pass; when the previous
				// pass held the index still (a missing verse was queued), the same verse is
				// revisited and must not count as its own duplicate. Verses with segments skip
				// this test because "5a" and "5b" share a hash.
				if (lastActualIndex != actualIndex && !actual.HasSegmentsDefined && versesEncountered.Contains(actual.LongHashCode))
				{
					RecordError(actual, Err_DuplicatedVerse, 0, "", MessageId.CV_VerseDuplicated);
					checkFurther = false;
				}
				else
				{
					if (!expected.Ref.Equals(actual))
						checkFurther = HandleUnexpectedVerse(prevActual, actual, expected, missingVerses, out foundMissingVerse, out incrementActual);
				}
				lastActualIndex = actualIndex;
				if (incrementActual)
					++actualIndex;
				// Once the text runs out, every verse the versification still expects is queued as
				// missing before the loop ends.
				if (actualIndex >= verses.Count)
				{
					// handle the end of verses from the text
					for (; expected.NextVerse(new VerseRef(), true); )
						missingVerses.Add(expected.Ref.Clone());
					break;
				}
				// When the expected sequence ends before the text does, the remaining actual verse
				// is reported as extra and the loop stops, so any later text verses are not
				// examined.
				if (!expected.NextVerse(verses[actualIndex], checkFurther))
				{
					// handle the end of verses from expected
					HandleExtraVerses(verses[actualIndex], expected);

					break;
				}

				// A pass that only queued a missing verse leaves prevActual unchanged, so
				// out-of-order and duplicate tests still compare against the last verse actually
				// matched.
				if (!foundMissingVerse)
					prevActual = actual;

				if (lastActualIndex == actualIndex && expected.Ref.Equals(lastRef) && lastSegmentNum == expected.SegmentNum)
				{
					Trace.TraceError("Previous reference: " + prevActual);
					Trace.TraceError("Actual reference: " + actual);
					Trace.TraceError("Next reference: " + verses[actualIndex]);
					Trace.TraceError("Expected reference: " + expected.Ref);
					// Guard against a stall: if the actual index did not advance and the expected
					// reference and segment are unchanged since the previous pass, no further
					// progress is possible, so the loop stops with an exception rather than
					// spinning.
					throw new Exception("Chapter-verse check is in infinite loop");
				}

				lastSegmentNum = expected.SegmentNum;
				lastRef = expected.Ref.Clone();
				// The verse is recorded as seen only once the index has moved past it, so a verse
				// revisited after a missing-verse pass is added once.
				if (lastActualIndex != actualIndex)
					versesEncountered.Add(actual.LongHashCode);
			}
			// Missing verses may be queued before the same verse turns up later in the text; those
			// are dropped here so only verses never seen are reported.
			UpdateMissingReferences(missingVerses);
			RecordCollpasedVerseRefs(missingVerses, true);
			return errorList;
		}

		/// <summary>
		/// The specified string is a chapter number and one or more verse numbers and/or verse references.
		/// Example: "1", "2a", "1-6, 8, 10a".
		/// </summary>
		public static bool VerseIsValid(string verseNum)
		{
			// Rules: letters may follow digits but no digit may follow a letter within a part; at
			// most one dash; the text must not end on a dash or comma. E.g. "1-6, 8, 10a" is
			// valid, while "a1", "1-2-3" and "5," are not.
			bool foundDigit = false;
			bool foundChar = false;
			bool foundDash = false;
			bool foundComma = false;
			for (int i = 0; i < verseNum.Length; i++)
			{
				char c = verseNum[i];
				if (char.IsDigit(c))
				{
					if (foundChar)
						return false;
					foundDigit = true;
					foundComma = false;
				}
				else if (c == '-' || c == ',')
				{
					if (c == '-')
					{
						if (foundDash)
							return false;
						foundDash = true;
					}
					foundComma = true;
					foundDigit = foundChar = false;
				}
				else
				{
					if (!foundDigit)
						return false;
					foundChar = true;
				}
			}

			return foundDigit && !foundComma;
		}

		/// <summary>
		/// Make sure the verse references we're keeping track of as potentially missing are
		/// truly missing. Usually one will be caught by the "handledMissingRef" handling and
		/// not result in a reported missing verse, but sometimes it can get only as far as
		/// missingVerses. At the end of the check, we'll clean them up here.
		/// </summary>
		/// <param name="missingVerses">list of missing verses that the check
		/// is keeping track of so it can report them</param>
		private void UpdateMissingReferences(List<VerseRef> missingVerses)
		{
			if (missingVerses.Count == 0)
				return;

			for (int i = missingVerses.Count - 1; i >= 0; i--)
			{
				if (versesEncountered.Contains(missingVerses[i].LongHashCode))
					missingVerses.RemoveAt(i);
			}
		}

		/// <summary>
		/// Find all the verse references in the the text tokens and capture errors that are apparent
		/// about the verse number (invalid format or segment).
		/// </summary>
		private List<VerseRef> GetVerseRefs(IEnumerable<ITextToken> toks)
		{
			VerseRef lastRef = new VerseRef();
			VerseRef actualLastRef = new VerseRef();
			var actuallyAllVerses = new List<VerseRef>();
			var allVerses = new List<VerseRef>();
			bool inHeading = false;
			int lastChapter = 0;
			foreach (var tok in toks)
			{
				var ptok = (ParatextTextToken)tok;
				// After an extra chapter is reported, the rest of its tokens are skipped so its
				// verses are not checked again.
				if (lastChapter > 0 && ptok.VerseRef.ChapterNum == lastChapter)
					continue;

				var tag = ptok.Style;
				if (tag != null && tag.StyleType == ScrStyleType.Publishable)
					inHeading = tag.TextType == ScrTextType.SectionHead;
				if (ptok.IsParagraphStart || ptok.TextType == TextType.VerseNumber)
				{
					// this paragraph marker means that the last verse number is finished
					if (!lastRef.IsDefault && lastRef.Verse != "" && !lastRef.IsExcluded && !inHeading)
						allVerses.Add(lastRef);
					lastRef = new VerseRef();
				}
				if (ptok.TextType == TextType.VerseNumber)
				{
					if (ptok.VerseRef.ChapterNum >= 0)
					{
						// Make a copy of the verse since the Verse string gets overwritten by VerseRef.VerseValid
						VerseRef vref = ptok.VerseRef.Clone();
						vref.Verse = StringUtils.RemoveDirectionMarkers(vref.Verse);
						lastRef = vref;

						if (VerseIsValid(lastRef.Verse))
						{
							actualLastRef = lastRef;
							actuallyAllVerses.Add(lastRef);
							if (inHeading)
								RecordError(lastRef, Err_VerseInSectionHead, 0, "", MessageId.CV_VerseNumInHeading);
						}
						else
						{
							// An invalid number is reported at the last valid verse when there is
							// one, since the bad text may not map to a usable reference.
							RecordError(!actualLastRef.IsDefault ? actualLastRef : lastRef,
								Err_InvalidVerseNumber + ": " + lastRef.Verse, 0, lastRef.Verse, MessageId.CV_VerseNumInvalid);
							lastRef = new VerseRef();	// Don't allow this to be reported as a missing verse
						}
					}
				}
				else if (ptok.TextType == TextType.ChapterNumber)
				{
					string chapterText = ptok.Text.Trim();
					if (chapterText.Length == 0)
					{
						var errorRef = ptok.VerseRef.Clone();
						errorRef.ChapterNum = 0;
						RecordError(errorRef, Err_ChapterNumberBlank, 0, "", MessageId.CV_ChapterNumBlank);
					}
					else if (chapterText.Any(c => c < '0' || c > '9') || ptok.VerseRef.ChapterNum < 0)
					{
						var errorRef = ptok.VerseRef.Clone();
						errorRef.ChapterNum = 0;
						RecordError(errorRef, Err_InvalidChapterNumber + ": " + chapterText, 0, "", MessageId.CV_ChapterNumInvalid);
						lastRef = new VerseRef();	// Don't allow this to be reported as a missing verse
					}
					else
					{
						// After a valid chapter number the last valid reference moves to verse 0
						// of that chapter, so a following invalid verse is reported at the chapter
						// start.
						if (!actualLastRef.IsDefault)
						{
							actualLastRef.ChapterNum = ptok.VerseRef.ChapterNum;
							actualLastRef.VerseNum = 0;
						}
						// A chapter the versification gives no verses to, before the book's last
						// chapter, is reported as extra.
						if (ptok.VerseRef.ChapterNum < ptok.VerseRef.LastChapter)
						{
							if (ptok.VerseRef.LastVerse == 0)
							{
								RecordError(ptok.VerseRef, Err_ExtraChapter, 0, "", MessageId.CV_ExtraChapter);
								lastChapter = ptok.VerseRef.ChapterNum;
							}
						}
					}
				}
				else if (ptok.Text.Trim() != "")
				{
					lastRef = new VerseRef();	// Don't allow this to be reported as a missing verse
				}
			}
			if (!lastRef.IsDefault && !lastRef.IsExcluded)
				allVerses.Add(lastRef);
			RecordCollpasedVerseRefs(allVerses, false);

			return actuallyAllVerses;
		}

		/// <summary>
		/// Some chapter-verse declarations are for multiple verses (like a verse bridge), which need to be expanded out
		/// into their own verse references for the check.
		/// </summary>
		private List<VerseRef> ExpandVerses(IEnumerable<VerseRef> verses)
		{
			var result = new List<VerseRef>();
			foreach (VerseRef vref in verses)
			{
				// Add all verses that are not empty (verse = 0)
				if (vref.VerseNum > 0)
				{
					foreach (VerseRef singleVerse in vref.AllVerses(false))
					{
						var verseSegments = singleVerse.GetSegments(this.segmentOrder);
						var vseg = singleVerse.Segment();
						// A segment not in the configured order is reported and the verse left out
						// of the sequence check.
						if (string.IsNullOrEmpty(vseg) || verseSegments.Contains(vseg))
						{
							result.Add(singleVerse);
						}
						else
						{
							singleVerse.Simplify();
							RecordError(singleVerse, Localizer.Str("Unknown verse segment") + ": " + vseg, 0, "", MessageId.CV_VerseSegUnknown);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// An actual verse reference was found that isn't the expected next reference.  This method determines
		/// whether the actual reference is out or order or duplicated and records errors as appropriate.
		/// </summary>
		private bool HandleUnexpectedVerse(VerseRef prevActual, VerseRef actual, ExpectedChapterVerseEnumerator expected, List<VerseRef> missingVerses,
			out bool foundMissingVerse, out bool incrementActual)
		{
			foundMissingVerse = false;
			bool checkFurther = true;
			incrementActual = true;
			// Compared as book, chapter and verse numbers only, so segments of one verse never
			// count as out of order here.
			if (prevActual.BBBCCCVVV > actual.BBBCCCVVV)
			{
				RecordError(actual, Err_VerseOutOfOrder, 0, "", MessageId.CV_VerseOutOfOrder);
				RemoveMissingVersesFor(actual, missingVerses);
			}
			else if (actual.IsExcluded)
			{
				RecordError(actual, Err_ExcludedVersePresent, 0, "", MessageId.CV_VerseUnexpected);
				checkFurther = false;
			}
			else if (actual.BBBCCCVVV == expected.Ref.BBBCCCVVV)
			{
				VerseSegment vsActual = GetVerseSegment(actual);
				VerseSegment vsPrev = GetVerseSegment(prevActual);
				VerseSegment vsExp = GetVerseSegment(expected.Ref);
				// Segment number 0 means the text has a bare "5" where "5a" is expected. The
				// reference is remembered in handledMissingRef so the later fall-through does not
				// also report it as missing.
				if (vsActual.SegmentNum == 0 && vsExp.SegmentNum == 1)
				{
					RecordError(actual, Err_VerseWithoutExpectedSegment, 0, "", MessageId.CV_VerseFoundWithoutSegment);
					this.handledMissingRef = actual.BBBCCCVVV;
				}
				else if (vsActual.SegmentNum < vsExp.SegmentNum)
				{
					RecordError(actual, Err_VerseSegmentOutOfOrder + ": " + vsActual.SegmentValue, 0, "", MessageId.CV_VerseSegOutOfOrder);
					RemoveMissingVersesFor(actual, missingVerses);
				}
				else if (vsActual.SegmentNum > vsExp.SegmentNum)
				{
					// A later segment than expected means the expected segment is missing; the
					// actual verse is kept for the next pass by not advancing the index.
					missingVerses.Add(expected.Ref.Clone());
					foundMissingVerse = true;
					incrementActual = false;
				}
				else if (vsPrev.SegmentNum == vsActual.SegmentNum)
				{
					RecordError(actual, Err_DuplicatedVerseSegment + ": " + vsActual.SegmentValue, 0, "", MessageId.CV_VerseSegmentDuplicate);
				}
			}
			else if (prevActual.BBBCCCVVV == actual.BBBCCCVVV)
			{
				RecordError(actual, Err_DuplicatedVerse, 0, "", MessageId.CV_VerseDuplicated);
				checkFurther = false;
			}
			else if (actual < expected.Ref)
			{
				// Extra verses are reported once per chapter: either the number exceeds the
				// chapter's last verse, or it is a repeat of a verse already seen.
				if (this.lastChapterWithExtraVerses != actual.ChapterNum && (actual.VerseNum > actual.LastVerse || versesEncountered.Contains(actual.LongHashCode)))
				{
					RecordError(actual, Err_ExtraVerses, 0, "", MessageId.CV_ExtraVerses);
					this.lastChapterWithExtraVerses = actual.ChapterNum;
				}
				checkFurther = false;
			}
			else
			{
				// The actual verse lies beyond the expected one, so the expected verse is missing
				// unless it was already reported as lacking its segment.
				if (expected.Ref.BBBCCCVVV != this.handledMissingRef)
					missingVerses.Add(expected.Ref.Clone());
				foundMissingVerse = true;
				incrementActual = false;
			}
			return checkFurther;
		}

		/// <summary>
		/// There are extra verses after, or outside of, the range that we expect.
		/// </summary>
		private void HandleExtraVerses(VerseRef verse, ExpectedChapterVerseEnumerator expected)
		{
			int expectedChapter = expected.Ref.ChapterNum;
			if (expectedChapter == verse.ChapterNum)
				RecordError(verse, verse.IsExcluded ? Err_ExcludedVersePresent : Err_ExtraVerses, 0, "",
					verse.IsExcluded ? MessageId.CV_VerseUnexpected : MessageId.CV_ExtraVerses);
			else
				RecordError(verse, Err_ExtraChapter, 0, "", MessageId.CV_ExtraChapter);
		}

		/// <summary>
		/// Extract the segment from the verse ref and create a VerseSegment object for comparing.
		/// </summary>
		private VerseSegment GetVerseSegment(VerseRef vref)
		{
			return new VerseSegment(vref, segmentOrder);
		}

		/// <summary>
		/// All verses for the given chapter have been found, so remove any references to missing
		/// verses for this chapter, since clearly they are not missing.
		/// </summary>
		private void RemoveMissingVersesFor(VerseRef verseToRemove, List<VerseRef> missingVerses)
		{
			for (int i = missingVerses.Count - 1; i >= 0; i--)
			{
				if (verseToRemove.Equals(missingVerses[i]))
					missingVerses.RemoveAt(i);
			}
		}

		/// <summary>
		/// Verse reference containers don't record discrete verse references for multiple verses. We keep track
		/// of them while going through multiples and go back through, combining those into a single reference and
		/// clearly reporting the reported problem(s), whether they be missing, empty, or not allowed.
		/// </summary>
		private void RecordCollpasedVerseRefs(List<VerseRef> versesWithErrors, bool isMissingVerse)
		{
			if (versesWithErrors.Count == 0)
				return;

			VerseRef firstRef = versesWithErrors[0].Clone();
			VerseRef nextRef = firstRef.Clone();
			VerseRef prevRef = nextRef.Clone();
			for (int i = 1; i < versesWithErrors.Count; ++i)
			{
				bool versesDefinedBySegments = nextRef.HasSegmentsDefined;
				// Refs are merged into a range while each one is the next verse after the
				// previous; a repeated verse number without defined segments does not advance
				// nextRef. E.g. missing 3, 4, 5 and 8 give "3-5" and "8".
				if (versesDefinedBySegments || prevRef.BBBCCCVVV != versesWithErrors[i].BBBCCCVVV)
					nextRef.NextVerse();
				if (!versesWithErrors[i].Equals(nextRef))
				{
					RecordMissingVerse(firstRef, prevRef, isMissingVerse);

					firstRef = versesWithErrors[i].Clone();
					nextRef = firstRef.Clone();
				}
				prevRef = versesWithErrors[i];
			}
			RecordMissingVerse(firstRef, prevRef, isMissingVerse);
		}

		private void RecordMissingVerse(VerseRef startMissing, VerseRef endMissing, bool isMissingVerse)
		{
			string generalMsg = isMissingVerse ? Err_VersesMissing : Err_EmptyVerses;
			VerseRef reportRef = startMissing.Clone();
			if (isMissingVerse)
			{
				// We want to report the token before where we noted it's supposed to be
				reportRef.PreviousVerse();
			}

			var messageId = isMissingVerse ? MessageId.CV_VerseNumMissing : MessageId.CV_VerseEmpty;
			if (startMissing.ChapterNum != endMissing.ChapterNum)
			{
				RecordError(reportRef, generalMsg + ": " + startMissing.Chapter + ":" + startMissing.Verse + " - "
					+ endMissing.Chapter + ":" + endMissing.Verse, 0, "", messageId);
			}
			else if (startMissing.Verse != endMissing.Verse)
			{
				RecordError(reportRef, generalMsg + ": " + startMissing.Chapter + ":" + startMissing.Verse + "-"
					+ endMissing.Verse, 0, "", messageId);
			}
			else
			{
				string specificMsg = isMissingVerse ? Err_VerseMissing : Err_EmptyVerse;
				string msg = isMissingVerse ? specificMsg + ": " + startMissing.Chapter + ":" + startMissing.Verse
					: specificMsg;
				RecordError(reportRef, msg, 0, "", messageId);
			}
		}

		/// <summary>Record check error.</summary>
		/// <param name="reference">reference for error</param>
		/// <param name="err">error description</param>
		/// <param name="offset">start of error location within token (can be negative)</param>
		/// <param name="text">error text</param>
		/// <param name="messageId">message Id</param>
		private void RecordError(VerseRef reference, string err, int offset, string text,
			Enum<MessageId> messageId)
		{
			// The string form is "reference|message" with "|text" appended only when text is
			// non-empty; Check relies on this list.
			errorList.Add(reference + "|" + err + (!string.IsNullOrEmpty(text) ? "|" + text : ""));
			if (errorRecorder != null)
				errorRecorder.RecordError(reference, text, offset,
					"#" + err, CheckType.ChapterVerse, messageId, VerseListItemType.Error);
		}

		/// <summary>
		/// A structure to encapsulate keeping track of what segment we're working with
		/// and the actual values for the segments so, ie. "11a" compares against "11b"
		/// correctly.
		/// </summary>
		private struct VerseSegment
		{
			public VerseRef vref;
			public int SegmentNum;
			public string SegmentValue;

			public VerseSegment(VerseRef vref, string[] segValues) : this()
			{
				this.vref = vref;
				string segText = vref.Verse;
				SegmentNum = 0;
				for (int i = 0; i < segValues.Length; ++i)
				{
					string value = segValues[i];
					// Each segment value, the first included, is matched as a suffix of the verse text.
					var suffix = value;
					// Segment i+1 matches when the verse text is the verse number followed by more
					// text ending in that segment's last character.
					int lastDigit = vref.VerseNum.ToString().Length;
					if (segText.Length > lastDigit && segText[segText.Length - 1] == suffix[suffix.Length - 1] && segText.Substring(0, lastDigit) == vref.VerseNum.ToString())
					{
						SegmentNum = i + 1;
						SegmentValue = value;
					}
				}
			}
		}

		/// <summary>
		/// Provides the next expected verse for checking.
		/// </summary>
		private sealed class ExpectedChapterVerseEnumerator
		{
			private VerseRef expected;
			private readonly BookSet bookToCheck;
			private int segmentNum;
			private readonly string[] segmentOrder;

			public ExpectedChapterVerseEnumerator(VerseRef bookRef, string[] segmentOrder)
			{
				this.expected = new VerseRef(bookRef.BookNum, 1, 0, bookRef.Versification);
				this.segmentOrder = segmentOrder;
				this.bookToCheck = new BookSet();
				bookToCheck.Add(bookRef.BookNum);
			}

			public VerseRef Ref
			{
				get
				{
					return expected;
				}
			}

			public int SegmentNum		// Used by check loop to detect bad infinite issues.
			{
				get
				{
					return segmentNum;
				}
			}

			public bool NextVerse(VerseRef nextActual, bool incrementExpected)
			{
				if (nextActual.IsDefault)
					return expected.NextVerse(bookToCheck, true);

				// An expected reference still ahead of the actual one stays put, so the caller
				// reports the actual verse as out of order, duplicated or extra.
				if (expected.CompareTo(nextActual, segmentOrder, false, true) > 0)
					return true;

				// Without incrementing, the enumerator only switches the current verse to its
				// first segment when the actual verse carries one of its segments.
				if (!incrementExpected)
				{
					var verseSegs = expected.GetSegments(segmentOrder);
					bool isExpectedSegment = verseSegs.Contains(nextActual.Segment(verseSegs));
					if ((expected.BBBCCCVVV == nextActual.BBBCCCVVV) && isExpectedSegment)
					{
						segmentNum = 1;
						expected.Verse = expected.VerseNum.ToString() + verseSegs[0];
					}
					return true;
				}

				// Moving to a new verse: if the next versification verse has segments and the
				// actual verse carries one, the enumerator starts at that verse's first segment.
				if (segmentNum == 0 || (segmentNum > 1 && expected.BBBCCCVVV != nextActual.BBBCCCVVV))
				{
					VerseRef temp = expected.Clone();
					if (temp.NextVerse(bookToCheck, true))
					{
						var verseSegments = temp.GetSegments(segmentOrder);
						bool isExpectedSegment = verseSegments.Contains(nextActual.Segment(verseSegments));
						if ((temp.BBBCCCVVV == nextActual.BBBCCCVVV) && isExpectedSegment)
						{
							segmentNum = 1;
							expected.Verse = temp.VerseNum.ToString() + verseSegments[segmentNum - 1];
							expected.ChapterNum = temp.ChapterNum;
							return true;
						}
					}
				}
				else
				{
					var verseSegments = expected.GetSegments(segmentOrder);
					// Within a segmented verse the enumerator steps through its segments while the
					// actual verse is still the same verse, then falls back to the next whole
					// verse with the segment count reset.
					if (segmentNum < verseSegments.Length)
					{
						if (segmentNum == 1 || (segmentNum > 1 && expected.BBBCCCVVV == nextActual.BBBCCCVVV))
						{
							++segmentNum;
							expected.Verse = expected.VerseNum.ToString() + verseSegments[segmentNum - 1];
							return true;
						}
					}
				}
				segmentNum = 0;
				return expected.NextVerse(bookToCheck, true);
			}
		}
	}
}

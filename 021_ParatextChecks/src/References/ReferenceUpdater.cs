/*
 * Rewrites the Scripture references in a project's USFM books so they follow the project's current
 * reference settings. Scanners configured with the previous settings and book names read the
 * references as they were written. UpdateAllReferences walks every present book: when writing, it
 * commits a version before and after and holds a write lock while each book is put back; otherwise
 * it only tallies changes and collects previews. For each book, UpdateReferences runs a
 * cross-reference pass and then a parallel-passage pass. The scanners call back into
 * HandleParsedRef and HandleFailure, which share the output buffer, the running verse-marker
 * offset and the result tallies.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using NetLoc;
using Paratext.Data;
using Paratext.Data.Find;
using Paratext.Data.ProjectSettingsAccess;
using Paratext.Data.Repository;
using PtxUtils;
using PtxUtils.Progress;
using SIL.Scripture;

namespace Paratext.Checks.References
{
	/// ----------------------------------------------------------------------------------
	/// <summary>
	/// Responsible for updating and optionally committing updated changes in .SFM files
	/// for references when the project's Scripture Reference Settings have changed.
	/// </summary>
	/// ----------------------------------------------------------------------------------
	public class ReferenceUpdater
	{
		/// <summary>
		/// Both scanners are built from the previous settings and book names, so they recognise
		/// references in their old form.
		/// </summary>
		readonly CrossReferenceScanner crsMain;
		readonly ParallelPassageReferenceScanner pprsMain;
		readonly ScrText scrText;
		readonly ProjectSettings settings;
		readonly BookNames bookNames;
		readonly ProjectSettings prevProjectSettings;
		readonly BookNames prevBookNames;

		/// <summary>
		/// Working copy of the current book's USFM, edited in place. Scanner offsets are relative
		/// to a verse and are resolved against this buffer.
		/// </summary>
		StringBuilder output;
		/// <summary>
		/// Buffer offset of the \c or \v marker for the reference being handled. It is shifted by
		/// each replacement's length change, so later references in the same verse still line up.
		/// </summary>
		int startOffsetCurrentRef;
		/// <summary>
		/// Chooses which form of book name replacements use: XtSource in the cross-reference pass
		/// and RSource in the parallel-passage pass.
		/// </summary>
		BookNameSource currentSource;
		VerseRef currentProcessingRef;
		/// <summary>
		/// Last verse whose marker was located. The marker search is repeated only when the verse
		/// changes.
		/// </summary>
		VerseRef prevProcessingRef;
		/// <summary>
		/// When false, edits still happen in the buffer and are counted, but each one is also
		/// recorded as a preview item.
		/// </summary>
		bool updatingReferences;
		/// <summary>
		/// Never reset, so tallies and failure lists accumulate across every UpdateReferences call
		/// on this instance.
		/// </summary>
		private ReferenceUpdateResults updateResults = new ReferenceUpdateResults();

		/// ------------------------------------------------------------------------------------
		public ReferenceUpdater(ScrText scrText, ProjectSettings prevProjectSettings, BookNames prevBookNames)
		{
			this.scrText = scrText;
			settings = scrText.Settings;
			bookNames = scrText.BookNames;
			this.prevProjectSettings = prevProjectSettings;
			this.prevBookNames = prevBookNames;
			crsMain = new CrossReferenceScanner(scrText, null, prevProjectSettings, prevBookNames);
			pprsMain = new ParallelPassageReferenceScanner(scrText, null, prevProjectSettings, prevBookNames);
		}

		/// ------------------------------------------------------------------------------------
		public static ReferenceUpdateResults UpdateAllReferences(ScrText scrText,
			ProjectSettings prevProjectSettings, BookNames prevBookNames, bool updateFiles)
		{
			ReferenceUpdater updater = new ReferenceUpdater(scrText, prevProjectSettings, prevBookNames);
			// Set before any book is processed; HandleParsedRef reads it to decide whether to
			// record previews.
			updater.updatingReferences = updateFiles;
			WriteLock writeLock = null;
			VersionedText vText = null;
			string progressMsg;
			if (updateFiles)
			{
				progressMsg = Localizer.Str("ReferenceUpdater_UpdateProgressMsg", "Updating references");
				// Commit before changes
				vText = VersioningManager.Get(scrText);
				// Records a version of the unchanged text before any book is rewritten.
				vText.Commit(Localizer.Str("ReferenceUpdater_CommitMsgBefore", "Before updating references based on new Scripture Reference Settings"),
					true, false);

				// Get lock
				writeLock = scrText.ObtainLock(0, 0, null, false);

				// If can't get it, bail out
				if (writeLock == null)
					return null;

				// Suppresses notifications during the per-book PutText calls; they are resumed
				// only after all books are done.
				scrText.SuspendNotifications();
			}
			else
			{
				progressMsg = Localizer.Str("ReferenceUpdater_CalculateProgressMsg", "Calculating updatable references");
			}

			// Runs with CancelModes.None, so the whole run cannot be cancelled part-way.
			PtxUtils.Progress.ProgressUtils.ExecuteOnSameThread(progressMsg, CancelModes.None,
				delegate ()
				{
					// The task total is the number of present books, and progress advances by one
					// per book.
					using (var progress = PtxUtils.Progress.Progress.Mgr.StartTask(0, scrText.BooksPresentSet.Count))
					{
						foreach (int bookNum in scrText.BooksPresentSet.SelectedBookNumbers)
						{
							progress.Text = Canon.BookNumberToId(bookNum);
							var usfm = scrText.GetText(bookNum);
							// Each book starts at chapter 1, verse 0. The text is recomputed in
							// both modes, but it is stored only when updateFiles is set.
							usfm = updater.UpdateReferences(usfm, new VerseRef(bookNum, 1, 0, scrText.Settings.Versification));
							if (updateFiles)
								scrText.Permissions.RunWithEditPermision(bookNum, () => scrText.PutText(bookNum, 0, true, usfm, writeLock));
							progress.Incr();
						}
					}
				});

			// Notify and release lock
			if (updateFiles)
			{
				// Notifications resume before the lock is released. The after-commit then captures
				// all rewritten books as one version.
				scrText.ResumeNotifications(false);
				writeLock.ReleaseAndNotify(null);
				// Commit after changes
				vText.Commit(Localizer.Str("ReferenceUpdater_CommitMsgAfter", "After updating references based on new Scripture Reference Settings"),
					false, false);
			}

			return updater.updateResults;
		}

		/// ------------------------------------------------------------------------------------
		/// <summary>
		/// This is the starting point for the reference updator.  It essentially clones the logic
		/// in ParatextReferenceChecks.ReferenceChecks_NDone() but with key parts replaced with
		/// alternate logic that does the updating from a copy of the original.  The strategy it uses may
		/// need to be repeated many times on a project, so the passed scanner objects need to be re-usable.
		/// </summary>
		/// ------------------------------------------------------------------------------------
		public string UpdateReferences(string usfm, VerseRef currentRef, List<string> failures = null)
		{
			// Normalising first makes the offsets in the buffer agree with the tokens produced
			// from the same text.
			usfm = UsfmToken.NormalizeUsfm(scrText, currentRef.BookNum, usfm);
			crsMain.CurrentRef = currentRef;
			pprsMain.CurrentRef = currentRef;
			// Per-book state is reset because one updater instance is reused across books.
			startOffsetCurrentRef = 0;
			prevProcessingRef = new VerseRef();
			output = new StringBuilder(usfm);
			currentSource = scrText.Settings.XtSource;

			// The callback delegate does reasonably quick checks before needing to invoke this
			// delegate to parse a reference via internal methods.  Since many internal methods are
			// marked private, we need to duplicate some of them here since it would be less efficient
			// to copy the logic in this delegate itself.
			var crsSettingsStandAlone = new CrossRefScannerSettings(true, true, true, false,
				HandleParsedRef, HandleFailure, HandleOrigin);
			var crsSettingsNormal = new CrossRefScannerSettings(true, true, false, false,
				HandleParsedRef, HandleFailure, HandleOrigin);
			// The cross-reference pass tokenizes the text before any edits. The running offset
			// adjustment in HandleParsedRef keeps later offsets in step with the edited buffer.
			CrossReferencesManager.ParseProjectXRefs(scrText, currentRef.BookNum, crsMain, false,
				UsfmToken.Tokenize(scrText, currentRef.BookNum, usfm, true), true,
				(refOffset, xref, marker, standAloneXt, isFootnoteRef, inSidebar) =>
				{
					// Each reference starts fresh in the scanner, and its verse is captured for
					// marker lookup and messages.
					crsMain.StartNewReference();
					currentProcessingRef = crsMain.CurrentRef;
					// Footnote references go through origin validation, and isFootnoteRef with
					// marker "fr" selects the \fr form. Standalone \xt text is parsed as marker
					// text; everything else goes straight to the scanner's reference parsing.
					ReferenceError error = isFootnoteRef
						? crsMain.ValidateXoMarkerText(xref, refOffset, true, marker == "fr", HandleParsedRef)
						: (standAloneXt
							? crsMain.ParseXtMarkerText(xref, false, refOffset, marker, false, false, false, crsSettingsStandAlone)
							: crsMain.HandleParsedRef(xref, refOffset, crsSettingsNormal));
					if (error != null)
						HandleFailure(error, refOffset, xref);
				});

			// The offset state is reset for the second pass, and book names switch to the RSource
			// form.
			startOffsetCurrentRef = 0;
			prevProcessingRef = new VerseRef();
			currentSource = scrText.Settings.RSource;

			// Both callbacks shift the scanner's start offset back by one before forwarding it.
			var pprsSettings = new RefScannerSettings(true, true,
				(matches, vrefs, startOffset, refIsBookOnly, linkHrefProvided) =>
					HandleParsedRef(matches, vrefs, startOffset - 1, refIsBookOnly, linkHrefProvided),
				(err, startOffset, refStr) => HandleFailure(err, startOffset - 1, refStr));

			// The parallel-passage pass tokenizes the buffer as already edited by the
			// cross-reference pass, so its offsets refer to the updated text.
			CrossReferencesManager.ParseProjectParallelRefs(
				scrText, currentRef.BookNum, pprsMain,
				UsfmToken.Tokenize(scrText, currentRef.BookNum, output.ToString(), true),
				false, true,
				(refOffset, xref, marker) =>
				{
					pprsMain.StartNewReference();
					currentProcessingRef = pprsMain.CurrentRef;
					var error = pprsMain.HandleParsedRef(xref, refOffset, pprsSettings);
					if (error != null)
						HandleFailure(error, refOffset, xref);
				},
				(ppRef, refOffset, refStr, errorMessage, messageId) =>
					HandleFailure(new ReferenceError(errorMessage, messageId, refOffset, refStr), refOffset, refStr),
				false);

			// The accumulated failure lists are appended, including any from earlier calls on this
			// instance.
			if (failures != null)
			{
				failures.AddRange(updateResults.ReferenceCheckFailed);
				failures.AddRange(updateResults.UpdateFailed);
			}

			return output.ToString();
		}

		/// ------------------------------------------------------------------------------------
		private void HandleOrigin(string originRef, int offset)
		{
			// TrimStart with an empty array trims whitespace. The offset advances by the number of
			// characters removed, so "  3.4" at offset 10 is validated at offset 12.
			string trimmed = originRef.TrimStart(new char[] { });
			offset += (originRef.Length - trimmed.Length);

			var error = crsMain.ValidateXoMarkerText(trimmed,
				offset, true, false, HandleParsedRef);

			if (error != null)
				HandleFailure(error, offset, originRef);
		}

		/// <summary>Handle failure (usually because the calculated reference doesn't match the
		/// original</summary>
		private void HandleFailure(ReferenceError error, int refOffset, string xref)
		{
			// Check failures are logged and recorded but change nothing in the buffer; "???"
			// stands in when the current verse has no book.
			var message = $"{currentProcessingRef.Book ?? "???"} - {error.ErrorMessage} at {xref}";
			Trace.TraceWarning("ReferenceUpdater.UpdateReference: {0}", message);
			updateResults.ReferenceCheckFailed.Add(message);
		}

		/// ------------------------------------------------------------------------------------
		private void HandleParsedRef(List<MatchInfo> matches, VerseRef[] vrefs, int startOffsetInVerse,
			bool isBookOnly, bool linkHrefProvided)
		{
			// An origin match that only covers a segment is skipped unless a link href was
			// supplied; only destinations are rewritten.
			if (!linkHrefProvided)
			{
				var originMatch = matches[0] as CrossReferenceScanner.OriginMatchInfo;
				if (originMatch?.SegmentOnly == true)
				{
					// Do not process for origin; only for destination
					return;
				}
			}

			string calcRef = "";
			var replacement = new StringBuilder();
			var verseRef = new StringBuilder();
			string prevMajorSep;

			// Update reference
			if (prevProcessingRef.IsDefault || !currentProcessingRef.Equals(prevProcessingRef))
			{
				if (startOffsetCurrentRef < 0)
					startOffsetCurrentRef = 0;

				int offset;
				// Verse 0 of chapter 1 maps to the start of the book; other chapters search for
				// their "\c N" marker.
				if (currentProcessingRef.VerseNum == 0)
				{
					offset = (currentProcessingRef.ChapterNum == 1
						? 0
						: output.IndexOf(@"\c " + currentProcessingRef.Chapter, startOffsetCurrentRef));
				}
				else
				{
					// On a chapter change, the search first jumps to the chapter marker, so that
					// "\v 3" is found in this chapter rather than an earlier one.
					if (prevProcessingRef.IsDefault || currentProcessingRef.ChapterNum != prevProcessingRef.ChapterNum)
					{
						int o = output.IndexOf(@"\c " + currentProcessingRef.Chapter, startOffsetCurrentRef);
						if (o >= 0)
							startOffsetCurrentRef = o;
					}
					offset = output.IndexOfIgnoringDirectionMarks(@"\v " + currentProcessingRef.Verse, startOffsetCurrentRef, null, out var _);
				}

				// If no marker is found, the previous start offset is kept.
				if (offset != -1)
					startOffsetCurrentRef = offset;

				prevProcessingRef = currentProcessingRef.Clone();
			}

			int bookRefOffset = startOffsetCurrentRef + startOffsetInVerse;

			// Advance to the start of the set of match info
			while (bookRefOffset < output.Length &&
				output[bookRefOffset] != matches[0].WholeRef[0] && output[bookRefOffset] != '\\')
			{
				bookRefOffset++;
			}

			// If the buffer does not hold the expected text here, the reference is left untouched
			// and recorded in UpdateFailed.
			if (!output.BuilderMatchesTextAtOffset(bookRefOffset, matches[0].WholeRef))
			{
				int len = Math.Min(matches[0].WholeRef.Length, output.Length - bookRefOffset);
				string s = (output.Length > bookRefOffset ? output.ToString(bookRefOffset, len) : "");
				var message = $"{currentProcessingRef.Book ?? "???"} - Output at offset ({s}) doesn't match expected reference at {matches[0].WholeRef}";
				Trace.TraceWarning("ReferenceUpdater.UpdateReference: {0}", message);
				updateResults.UpdateFailed.Add(message);
				return;
			}

			// A preceding major separator becomes part of the replaced span. It is mapped to a
			// book separator when this reference names a book, and to a chapter separator
			// otherwise; for example, "; " before "Mrk 2:1".
			prevMajorSep = GetPrevMajorSeparator(bookRefOffset);
			if (prevMajorSep != null)
			{
				bookRefOffset -= prevMajorSep.Length;
				calcRef = prevMajorSep;
				verseRef.Append(prevMajorSep);
				if (matches[0].Book.Matched)
					replacement.Append(BestMatch(settings.BookSeparatorList.ToList(), prevMajorSep));
				else
					replacement.Append(BestMatch(settings.ChapterSeparatorList.ToList(), prevMajorSep));
			}

			// Commit to making the change
			for (int i = 0; i < matches.Count; i++)
			{
				var matchInfo = matches[i];
				calcRef += matchInfo.WholeRef;
				// Extra leading material appears only on the first match and is kept as written
				// when the new list has no equivalent.
				if (i == 0 && matchInfo.ExtraStart.Matched)
				{
					verseRef.Append(matchInfo.ExtraStart.Text);
					replacement.Append(BestMatch(settings.ExtraMaterialList.ToList(), matchInfo.ExtraStart.Text, true));
				}
				if (matchInfo.Book.Matched)
				{
					verseRef.Append(matchInfo.Book.Text);
					// A missing book name in the current source abandons the whole reference
					// before the buffer is touched.
					string bookName = bookNames.GetName(vrefs[i].BookNum, currentSource);
					if (string.IsNullOrEmpty(bookName))
					{
						var message = $"{currentProcessingRef.Book ?? "???"} - Book name is missing for {vrefs[i].Book} - {currentSource} at {matches[0].WholeRef}";
						Trace.TraceWarning("ReferenceUpdater.UpdateReference: {0}", message);
						updateResults.UpdateFailed.Add(message);
						return;
					}

					replacement.Append(bookName);
				}
				// The condition reduces to chapter or verse matched. The book-chapter separator is
				// emitted only after a book name and only when the settings allow a space there.
				if (matchInfo.Chapter.Matched || (!matchInfo.Chapter.Matched && matchInfo.Verse.Matched))
				{
					if (matchInfo.BookChapSep.Matched)
						verseRef.Append(matchInfo.BookChapSep.Text);

					if (matchInfo.Book.Matched && !settings.NoSpaceBetweenBookAndChapter)
						replacement.Append(settings.BookChapterSeparator);

					verseRef.Append(matchInfo.Chapter.Text);
					replacement.Append(matchInfo.Chapter.Text);
					if (matchInfo.ChapVerseSep.Matched)
					{
						verseRef.Append(matchInfo.ChapVerseSep.Text);
						replacement.Append(settings.ChapterVerseSeparator);
					}
				}
				else if (vrefs[0].LastChapter == 1 && matchInfo.Book.Matched && !settings.NoSpaceBetweenBookAndChapter)
				{
					verseRef.Append(matchInfo.BookChapSep.Text);
					replacement.Append(settings.BookChapterSeparator);
				}
				if (matchInfo.Verse.Matched)
				{
					verseRef.Append(matchInfo.Verse.Text);
					replacement.Append(matchInfo.Verse.Text);
					if (matchInfo.FollowingVerses != null)
					{
						foreach (var verseInfo in matchInfo.FollowingVerses)
						{
							verseRef.Append(verseInfo.VerseSep.Text);
							verseRef.Append(verseInfo.Verse.Text);
							// Each verse separator is classified by the old settings: if it was
							// part of the old range separator, it becomes a new range separator;
							// otherwise it becomes a sequence separator.
							if (prevProjectSettings.VerseRangeSeparator.Contains(verseInfo.VerseSep.Text))
								replacement.Append(BestMatch(settings.VerseRangeSeparatorList.ToList(), verseInfo.VerseSep.Text));
							else
								replacement.Append(BestMatch(settings.VerseSequenceSeparatorList.ToList(), verseInfo.VerseSep.Text));
							replacement.Append(verseInfo.Verse.Text);
						}
					}
				}

				// Separators between consecutive matches are classified the same way, as either a
				// chapter range or a chapter separator.
				if (i < matches.Count - 1)
				{
					calcRef += (string)matchInfo.MajorRangeSep;
					verseRef.Append(matchInfo.MajorRangeSep.Text);
					if (prevProjectSettings.ChapterRangeSeparator.Contains(matchInfo.MajorRangeSep.Text))
						replacement.Append(BestMatch(settings.ChapterRangeSeparatorList.ToList(), matchInfo.MajorRangeSep.Text));
					else
						replacement.Append(BestMatch(settings.ChapterSeparatorList.ToList(), matchInfo.MajorRangeSep.Text));
				}
			}

			var last = matches.Last();
			if (last.ExtraEnd.Matched)
			{
				verseRef.Append(last.ExtraEnd.Text);
				replacement.Append(BestMatch(settings.ExtraMaterialList.ToList(), last.ExtraEnd.Text, true));
			}

			// Final punctuation is rewritten only when the new settings define some.
			if (last.Final.Matched && !string.IsNullOrEmpty(settings.ReferenceFinalPunctuation))
			{
				verseRef.Append(last.Final.Text);
				replacement.Append(settings.ReferenceFinalPunctuation);
			}

			// Check before replacing
			if (!calcRef.Equals(verseRef.ToString(), StringComparison.Ordinal))
			{
				var message = $"{currentProcessingRef.Book ?? "???"} - Calculated reference ({verseRef}) doesn't match expected reference ({calcRef}) at {matches[0].WholeRef}";
				Trace.TraceWarning("ReferenceUpdater.UpdateReference: {0}", message);
				updateResults.UpdateFailed.Add(message);
				return;
			}

			var replacementStr = replacement.ToString();
			// Only a differing text is spliced in. For example, "Mat 5:3" becoming "Mt 5.3" shifts
			// startOffsetCurrentRef by -1 for later references in the same verse.
			if (!replacementStr.Equals(calcRef, StringComparison.Ordinal))
			{
				output.Remove(bookRefOffset, calcRef.Length);
				output.Insert(bookRefOffset, replacementStr);
				startOffsetCurrentRef += (replacementStr.Length - calcRef.Length);
				updateResults.ReferencesChanged++;
				// Preview items record the original and proposed text against the verse and its
				// in-verse offset.
				if (!updatingReferences)
				{
					updateResults.PreviewReferenceChanges.Add(new VerseListItem(
						new ScriptureSelection(currentProcessingRef, calcRef, startOffsetInVerse),
						$"||{calcRef}||  ->  ||{replacementStr}||", VerseListItemType.ModifiedProposed));
				}
			}
			else
			{
				updateResults.ReferencesNotChanged++;
			}
		}

		/// ------------------------------------------------------------------------------------
		private string BestMatch(List<string> valueList, string currentValue,
			bool mustMatchEntry = false)
		{
			// A single-entry list is used as is unless an exact counterpart is required.
			if (!mustMatchEntry && valueList.Count == 1)
				return valueList[0];

			// Entries are compared ignoring differences between kinds of whitespace. With no
			// match, the first entry is used, or the current text is kept when mustMatchEntry is
			// set; for example, ";" against ["; ", ","] yields "; " when mustMatchEntry is false.
			string currentListVal = valueList.FirstOrDefault(
				s => s.SameIgnoringTypesOfWhitespace(currentValue));
			if (currentListVal == null)
			{
				if (!mustMatchEntry)
					return valueList[0];
				currentListVal = currentValue;
			}
			return currentListVal;
		}

		/// ------------------------------------------------------------------------------------
		private string GetPrevMajorSeparator(int refOffset)
		{
			// The first separator in list order that ends exactly at refOffset wins. The strict
			// greater-than test means a separator starting at buffer offset 0 is never taken.
			foreach (string majorSep in prevProjectSettings.MajorSeparatorList)
			{
				if (refOffset > majorSep.Length &&
					output.ToString(refOffset - majorSep.Length, majorSep.Length) == majorSep)
				{
					return majorSep;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Results of one updater run, accumulated over every book it processed.
	/// </summary>
	public class ReferenceUpdateResults
	{
		public int ReferencesNotChanged;
		public int ReferencesChanged;
		/// <summary>
		/// Failures raised by the scanners while checking references, which leave the text
		/// unchanged.
		/// </summary>
		public readonly List<string> ReferenceCheckFailed = new List<string>();
		/// <summary>
		/// References the updater found but could not rewrite safely.
		/// </summary>
		public readonly List<string> UpdateFailed = new List<string>();

		public List<VerseListItem> PreviewReferenceChanges = new List<VerseListItem>();

	}

	/// <summary>
	/// Options and callbacks handed to the reference scanners.
	/// </summary>
	public class RefScannerSettings
	{
		public readonly bool CheckVersification;
		public readonly bool AllowStandAloneChapter;
		public readonly SuccessfullPartParse HandleSuccessfullPartParse;
		public readonly FailedParse HandleFailedParse;

		/// ------------------------------------------------------------------------------------
		public RefScannerSettings(bool checkVersification, bool allowStandAloneChapter,
			SuccessfullPartParse handleSuccessfullPartParse = null, FailedParse handleFailedParse = null)
		{
			CheckVersification = checkVersification;
			AllowStandAloneChapter = allowStandAloneChapter;
			HandleSuccessfullPartParse = handleSuccessfullPartParse;
			HandleFailedParse = handleFailedParse;
		}
	}

	/// <summary>
	/// Adds cross-reference options and an origin callback to the base scanner settings.
	/// </summary>
	public sealed class CrossRefScannerSettings : RefScannerSettings
	{
		public readonly bool IsStandAloneXt;
		public readonly bool IsNormalFootnote;
		public readonly Action<string, int> HandleOrigin;

		/// ------------------------------------------------------------------------------------
		public CrossRefScannerSettings(bool checkVersification, bool allowStandAloneChapter, bool isStandAloneXt, bool isNormalFootnote,
			SuccessfullPartParse handleSuccessfulMatch = null, FailedParse handleFailedParse = null, Action<string, int> handleOrigin = null)
			: base(checkVersification, allowStandAloneChapter, handleSuccessfulMatch, handleFailedParse)
		{
			IsStandAloneXt = isStandAloneXt;
			HandleOrigin = handleOrigin;
			IsNormalFootnote = isNormalFootnote;
		}
	}
}

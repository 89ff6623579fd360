using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.Data.DerivedTranslation;
using Paratext.Data.Users;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Base.DerivedTranslation
{
	/// <summary>
	/// Responsible for updating the derived translation status file.
	/// </summary>
	public sealed class DerivedTranslationManager :
		IGetText
	{
		private readonly UsfmPane usfmPane;
		private readonly ScrText derivedScrText;
		private readonly ScrText baseScrText;
		private readonly DerivedTranslationVerseFile derivedStatusFile;

		/// <summary>
		/// Derived status never changes the text, so handlers are ignored and the event is never
		/// raised.
		/// </summary>
		public event EventHandler<TextChangedEventArgs> TextChanged
		{
			// ReSharper disable ValueParameterNotUsed
			add { }
			remove { }
			// ReSharper restore ValueParameterNotUsed
		}

		/// <summary>
		/// Event raised when status is updated so other panes can update as well.
		/// </summary>
		public event Action<ScrText> StatusUpdated;

		public DerivedTranslationManager(ScrText derivedScrText, UsfmPane usfmPane)
		{
			// The base text is read once; a derived project with no base fails at construction,
			// not later.
			baseScrText = derivedScrText.Settings.TranslationInfo.BaseScrText;
			if (baseScrText == null)
				throw new ArgumentException("Derived Scripture text must have a valid base translation");

			this.derivedScrText = derivedScrText;
			this.usfmPane = usfmPane;
			derivedStatusFile = DerivedTranslationVerseFile.Get(derivedScrText);
		}

		public ScrText DerivedScrText => derivedScrText;

		public ScrText BaseScrText => baseScrText;

		public VerseRef? GetPrevUnfinishedVerse(VerseRef reference)
		{
			VerseRef? unfinishedReference = GetNextUnfinishedReference(
				derivedScrText.Parser.VerseUsfmBefore(reference),
				baseScrText.Parser.VerseUsfmBefore(reference),
				(dv, bv) => dv > bv);
			// UsfmPane will handle adding to the full verse (which is currently needed because this check
			// needs to know whether the base verse is finished).
			return unfinishedReference;
		}

		public VerseRef? GetNextUnfinishedVerse(VerseRef reference)
		{
			// Since the derivedScrText.Parser.VerseUsfmAfter method is designed to find the next verse
			// and not account for verseRef ranges, we want to start from the end of the range regardless
			// of which verse we want to find the verse after.
			reference = reference.AllVerses(false).Last();
			VerseRef? unfinishedReference = GetNextUnfinishedReference(
				derivedScrText.Parser.VerseUsfmAfter(reference),
				baseScrText.Parser.VerseUsfmAfter(reference),
				(dv, bv) => dv < bv);
			// UsfmPane will handle adding to the full verse (which is currently needed because this check
			// needs to know whether the base verse is finished).
			return unfinishedReference;
		}

		public void MarkBookAsFinished(VerseRef bookReference)
		{
			VerseRef tempStartVerse = bookReference.Clone();
			tempStartVerse.ChapterNum = 1;
			// Verse 0 covers the text before the first verse, such as headings. Chapter 1 is done
			// before the tokens are read, so a book with no chapter marker still gets it.
			tempStartVerse.VerseNum = 0;

			// Mark the chapter finished (even though internally we will go through each verse).
			MarkAsFinishedInternal(
				tempStartVerse,  // set verse to 0 to refer to canonical "chapter" 0
				derivedScrText.Parser.GetVerseTokens(tempStartVerse, true, true),
				false);

			foreach (UsfmToken token in derivedScrText.Parser.GetUsfmTokens(tempStartVerse.BookNum))
			{
				if (token.Type == UsfmTokenType.Chapter)
				{
					tempStartVerse.Chapter = token.Data;
					tempStartVerse.VerseNum = 0;

					// Mark the chapter finished (even though internally we will go through each verse).
					MarkAsFinishedInternal(
						tempStartVerse,  // set verse to 0 to refer to canonical "chapter" 0
						derivedScrText.Parser.GetVerseTokens(tempStartVerse, true, true),
						false);
				}
				else if (token.Type == UsfmTokenType.Verse)
				{
					tempStartVerse.Verse = token.Data;
					MarkAsFinishedInternal(
						tempStartVerse,
						derivedScrText.Parser.GetVerseTokens(tempStartVerse, true, true),
						false);
				}
			}

			// Each verse only updates the file in memory. The file is saved and listeners are told
			// once at the end, not once per verse.
			derivedStatusFile.Save();
			OnStatusUpdated();
		}

		public void MarkChapterAsFinished(VerseRef chapReference)
		{
			// The permission check is done once here; MarkAsFinishedInternal repeats it for each
			// verse.
			if (!derivedScrText.Permissions.CanEdit(chapReference.BookNum, chapReference.ChapterNum, null, PermissionSet.ManuallyEdited))
				return;
			MarkRangeAsFinished(
				new VerseRef(chapReference.BookNum, chapReference.ChapterNum, 0, chapReference.Versification),
				new VerseRef(chapReference.BookNum, chapReference.ChapterNum, short.MaxValue, chapReference.Versification));
		}

		public void MarkAsFinished(VerseRef reference)
		{
			// Uses the pane's unsaved text when there is a pane, so what gets marked matches what
			// the user sees.
			string usfm = usfmPane == null ? null : usfmPane.Usfm.ToString();
			// Passes true to allow inexact base matches here, so a verse bridged differently in
			// the base can still be marked. Bulk marking does not allow this.
			MarkAsFinishedInternal(reference, GetDerivedVerseTokens(reference, usfm, false), true);
			derivedStatusFile.Save();
			OnStatusUpdated();
		}

		public void MarkRangeAsFinished(VerseRef startRef, VerseRef endRef)
		{
			string usfm = usfmPane == null ? derivedScrText.GetText(startRef.BookNum) : usfmPane.Usfm.ToString();
			IEnumerable<VerseTokens> tokensList = derivedScrText.Parser.GetVerseTokensList(
				UsfmToken.Tokenize(derivedScrText, startRef.BookNum, usfm), startRef, endRef, true);
			foreach (VerseTokens tokens in tokensList)
				MarkAsFinishedInternal(tokens.VerseRef, tokens, false);
			derivedStatusFile.Save();
			OnStatusUpdated();
		}

		public void ClearRange(VerseRef startRef, VerseRef endRef)
		{
			string usfm = usfmPane == null ? derivedScrText.GetText(startRef.BookNum) : usfmPane.Usfm.ToString();
			IEnumerable<VerseTokens> tokensList = derivedScrText.Parser.GetVerseTokensList(
				UsfmToken.Tokenize(derivedScrText, startRef.BookNum, usfm), startRef, endRef, true);
			foreach (VerseTokens tokens in tokensList)
				derivedStatusFile.ClearStatus(tokens.VerseRef);
			derivedStatusFile.Save();
			OnStatusUpdated();
		}

		public void ClearStatusOnBook(VerseRef bookReference)
		{
			VerseRef tempStartVerse = bookReference.Clone();
			tempStartVerse.ChapterNum = 1;
			tempStartVerse.VerseNum = 0;

			// Clear the chapter (even though internally we will go through each verse).
			derivedStatusFile.ClearStatus(tempStartVerse);

			foreach (UsfmToken token in derivedScrText.Parser.GetUsfmTokens(tempStartVerse.BookNum))
			{
				if (token.Type == UsfmTokenType.Chapter)
				{
					tempStartVerse.Chapter = token.Data;
					tempStartVerse.VerseNum = 0;

					// Clear the chapter (even though internally we will go through each verse).
					derivedStatusFile.ClearStatus(tempStartVerse);
				}
				else if (token.Type == UsfmTokenType.Verse)
				{
					tempStartVerse.Verse = token.Data;
					derivedStatusFile.ClearStatus(tempStartVerse);
				}
			}

			derivedStatusFile.Save();
			OnStatusUpdated();
		}

		public void ClearStatusOnChapter(VerseRef chapterReference)
		{
			if (!derivedScrText.Permissions.CanEdit(chapterReference.BookNum, chapterReference.ChapterNum, null, PermissionSet.ManuallyEdited))
				return;
			ClearRange(
				new VerseRef(chapterReference.BookNum, chapterReference.ChapterNum, 0, chapterReference.Versification),
				new VerseRef(chapterReference.BookNum, chapterReference.ChapterNum, 998, chapterReference.Versification));
		}

		public void ClearStatus(VerseRef reference)
		{
			derivedStatusFile.ClearStatus(reference);
			derivedStatusFile.Save();
			OnStatusUpdated();
		}

		public TranslationStatus GetStatus(VerseRef reference, string derivedUsfm)
		{
			VerseTokens derivedTokens = GetVerseTokensForNonEmptyVerse(
				GetDerivedVerseTokens(reference, derivedUsfm, true));
			string usfm = derivedTokens?.Usfm;
			string baseUsfm = GetBaseUsfm(reference, out var exactReferenceInBase, out var foundAllReferencesInBase);

			// Examine the current verse of the Scripture text pane first.  This ensures we show the
			// proper color for newly added verses not yet written to the translation status file.
			// Just return the status if the verse is either only in base or in both.  If a verse is
			// only in the derived text, we need to finish checking all results before returning.
			TranslationStatus status = derivedStatusFile.GetStatus(reference,
				usfm?.TrimEnd(), baseUsfm, exactReferenceInBase, foundAllReferencesInBase);
			// The trimmed text is tried first. The untrimmed text is used only when that gives
			// Unspecified, so status stored with trailing whitespace is still found.
			if (status == TranslationStatus.Unspecified)
			{
				// Check the untrimmed text of the derived verse.
				TranslationStatus wholeVerseStatus = derivedStatusFile.GetStatus(reference,
					usfm, baseUsfm, exactReferenceInBase, foundAllReferencesInBase);
				if (wholeVerseStatus != TranslationStatus.Unspecified)
					return wholeVerseStatus;
			}
			return status;
		}

		/// <summary>
		/// Merges stored base text with the current base in verse order. Where both have the same
		/// reference, or a base verse overlaps the last stored verse or the next one, the stored
		/// text wins.
		/// </summary>
		public string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
		{
			StringBuilder builder = new StringBuilder();

			IEnumerator<VerseUsfm> derivedUsfmEnumerator =
				derivedStatusFile.GetStoredBaseUsfm(vref, singleChapter, derivedScrText.Settings.Versification)
				.GetEnumerator();
			IEnumerator<VerseUsfm> baseUsfmEnumerator = 
				baseScrText.Parser.VerseUsfm(vref, singleChapter, doMapIn, false)
				.GetEnumerator();

			bool hasBase = baseUsfmEnumerator.MoveNext();
			bool hasDerived = derivedUsfmEnumerator.MoveNext();
			// default is the empty reference, so no base verse counts as overlapping before the
			// first stored verse is added.
			VerseRef lastAddedVerseRef = default;
			while (hasBase || hasDerived)
			{
				if (!(hasBase))
				{
					builder.Append(derivedUsfmEnumerator.Current.Usfm);
					hasDerived = derivedUsfmEnumerator.MoveNext();
					continue;
				}
				if (!(hasDerived))
				{
					// Checked only against the last stored verse, because no stored verses remain
					// to look ahead to.
					if (!baseUsfmEnumerator.Current.VerseRef.OverlapsAny(lastAddedVerseRef))
						builder.Append(baseUsfmEnumerator.Current.Usfm);
					hasBase = baseUsfmEnumerator.MoveNext();
					continue;
				}

				VerseRef baseRef = baseUsfmEnumerator.Current.VerseRef;
				VerseRef derivedRef = derivedUsfmEnumerator.Current.VerseRef;
				int comparison = baseRef.CompareTo(derivedRef);
				if (comparison == 0)
				{
					builder.Append(derivedUsfmEnumerator.Current.Usfm);
					lastAddedVerseRef = derivedRef;
					hasDerived = derivedUsfmEnumerator.MoveNext();
					hasBase = baseUsfmEnumerator.MoveNext();
					continue;
				}

				if (comparison < 0)
				{
					if (!baseRef.OverlapsAny(lastAddedVerseRef, derivedRef))
						builder.Append(baseUsfmEnumerator.Current.Usfm);
					hasBase = baseUsfmEnumerator.MoveNext();
					continue;
				}

				builder.Append(derivedUsfmEnumerator.Current.Usfm);
				lastAddedVerseRef = derivedRef;
				hasDerived = derivedUsfmEnumerator.MoveNext();
			}
			return builder.ToString();
		}

		private VerseTokens GetDerivedVerseTokens(VerseRef reference, string usfm, bool usfmIsSingleVerse)
		{
			if (usfm == null)
				return derivedScrText.Parser.GetVerseTokens(reference, true, true);

			List<UsfmToken> tokens = UsfmToken.Tokenize(derivedScrText, reference.BookNum, usfm);
			// For a whole-book text the verse is picked out of it. For single-verse text all of
			// its tokens are taken as that verse.
			if (!usfmIsSingleVerse)
				return derivedScrText.Parser.GetVerseTokens(tokens, reference, true);
			else
				return new VerseTokens(reference, tokens);
		}

		private void OnStatusUpdated()
		{
			StatusUpdated?.Invoke(derivedScrText);
		}

		private string GetBaseUsfm(VerseRef reference, out bool exactReferenceInBase, out bool foundAllReferencesInBase)
		{
			List<UsfmToken> baseTokens = baseScrText.Parser.GetUsfmTokens(reference, true, true);
			IEnumerable<VerseTokens> verseTokensList = baseScrText.Parser.GetVerseTokensList(
				baseTokens, reference, reference, false);
			StringBuilder builder = new StringBuilder();
			int overlappingTokensCount = 0;
			bool foundReferencesNotInNeededBase = false;
			// Every single verse of the reference, so for 3-5 these are 3, 4 and 5. Base verses
			// outside this set mean the base bridges more than was asked for.
			HashSet<VerseRef> referencesToFind = new HashSet<VerseRef>(reference.AllVerses(false));
			foreach (VerseTokens tokens in verseTokensList)
			{
				if (!VerseRef.AreOverlappingVersesRanges(tokens.VerseRef, reference))
					continue;

				overlappingTokensCount++;
				foreach (VerseRef verseRef in tokens.VerseRef.AllVerses(false))
				{
					// Remove returns false if the verse doesn't exist, meaning it wasn't needed.
					if (!referencesToFind.Remove(verseRef))
						foundReferencesNotInNeededBase = true;
				}
				// Base verses with no text tokens are counted for matching but add no text.
				if (tokens.Tokens.Any(t => t.Type == UsfmTokenType.Text))
					builder.Append(tokens.Usfm);
			}

			foundAllReferencesInBase = referencesToFind.Count == 0;
			// Exact only when one base verse covers exactly the requested verses. For example,
			// requesting 3-4 against a base bridge 3-5 finds them all but is not exact.
			exactReferenceInBase = overlappingTokensCount == 1 && foundAllReferencesInBase && !foundReferencesNotInNeededBase;
			// Returns null, not an empty string, when the base has no such verse. An overlap whose
			// text is empty returns an empty string; callers treat both the same.
			if (overlappingTokensCount == 0)
				return null;

			return builder.ToString();
		}

		/// <returns>The tokens if the verse has text, an empty verse if it has none, or null if there are no tokens.</returns>
		private static VerseTokens GetVerseTokensForNonEmptyVerse(VerseTokens tokens)
		{
			if (tokens == null)
				return null;
			if (!tokens.Tokens.Any(t => t.Type == UsfmTokenType.Text))
				return new VerseTokens(tokens.VerseRef);
			return tokens;
		}

		private void MarkAsFinishedInternal(VerseRef reference, VerseTokens derivedTokens, bool allowInexactBaseReferences)
		{
			if (!derivedScrText.Permissions.CanEdit(reference.BookNum, reference.ChapterNum, null, PermissionSet.ManuallyEdited))
				return;
			derivedTokens = GetVerseTokensForNonEmptyVerse(derivedTokens);
			// A verse with no text becomes an empty VerseTokens with no tokens, so empty and
			// missing verses are both skipped.
			if (derivedTokens == null || derivedTokens.Tokens.Count == 0)
				return;
			string baseUsfm = GetBaseUsfm(reference, out bool exactReferenceInBase, out bool foundAllReferencesInBase);
			if (string.IsNullOrEmpty(baseUsfm) || !foundAllReferencesInBase || !(allowInexactBaseReferences || exactReferenceInBase))
				return;

			// Trim direction markers to avoid false negatives in matching text.
			derivedStatusFile.MarkFinished(reference, StringUtils.RemoveDirectionMarkers(derivedTokens.Usfm.Normalize()), baseUsfm);
		}

		private VerseRef? GetNextUnfinishedReference(
			IEnumerable<VerseUsfm> derivedEnumerable,
			IEnumerable<VerseUsfm> baseEnumerable,
			Func<VerseRef, VerseRef, bool> notEqualDerivedChoice)
		{
			IEnumerator<VerseUsfm> derivedEnumerator = derivedEnumerable.GetEnumerator();
			IEnumerator<VerseUsfm> baseEnumerator = baseEnumerable.GetEnumerator();
			// Steps through both streams together. The first verse missing from the base, out of
			// step, or unfinished ends the search.
			while (derivedEnumerator.MoveNext() && derivedEnumerator.Current != null)
			{
				VerseRef derivedReference = derivedEnumerator.Current.VerseRef;
				if (!baseEnumerator.MoveNext() || baseEnumerator.Current == null)
					return derivedReference;

				VerseRef baseReference = baseEnumerator.Current.VerseRef;
				if (!derivedReference.Equals(baseReference))
					return notEqualDerivedChoice(derivedReference, baseReference) ? derivedReference : baseReference;
				TranslationStatus status = GetStatus(derivedReference, null);
				if (status.IsUnfinished())
					return derivedReference;
			}

			// Handle case where base book has more chapters than the derived book, but no more unfinished
			// chapters in derived book.
			bool baseEndsFirst = !baseEnumerator.MoveNext() || baseEnumerator.Current == null;
			return baseEndsFirst ? (VerseRef?)null : baseEnumerator.Current.VerseRef;
		}
	}
}

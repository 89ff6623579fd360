using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Paratext.Data;
using Paratext.Data.Find;
using Paratext.Data.Linguistics;
using Paratext.Data.Terms;
using Paratext.Data.Users;
using PtxUtils.Progress;
using SIL.Scripture;
using NetLoc;

namespace Paratext.Terms.Internal
{
	/// <summary>
	/// Serves as a base class for going through Scripture and applying formatting markers to glossary terms
	/// </summary>
	internal abstract class GlossaryOccurrenceMarker
	{
		private readonly TermRenderings termRenderings;
		private readonly LexicalAnalyser analyser;
		private readonly ScrText scrText;

		// Record of termIds and verse references used during the tagging process
		private readonly List<VerseListItem> markingStatus = new List<VerseListItem>();

		protected abstract bool SortForwards { get; }
		protected abstract bool IsEligibleForMark(string termId);
		protected abstract void FoundMatch(string termId);
		protected abstract void StartedChapter();
		protected abstract void StartedSection();
		protected abstract void StartedParagraph();

		private GlossaryOccurrenceMarker(ScrText scrText, TermRenderings termRenderings, LexicalAnalyser analyser)
		{
			this.scrText = scrText;
			this.termRenderings = termRenderings;
			this.analyser = analyser;
		}

		/// <summary>
		/// Record of key term Ids and verse references used during the last marking operation.
		/// If no terms were marked, one entry with a message.
		/// </summary>
		public List<VerseListItem> MarkingStatus => markingStatus;

		/// <summary>
		/// Gets a value indicating whether there was an issue with the marking operation and no write
		/// operation was performed on the text of any book
		/// </summary>
		public bool NoOccurrencesMarked { get; private set; }

		/// <summary>
		/// Creates the desired type of marker
		/// </summary>
		/// <param name="scope">Level of marker desired</param>
		/// <returns></returns>
		public static GlossaryOccurrenceMarker Get(GlossaryOccurrenceScope scope, ScrText scrText, TermRenderings termRenderings, LexicalAnalyser analyser)
		{
			switch (scope)
			{
				case GlossaryOccurrenceScope.All:
					return new AllOccurrenceMarker(scrText, termRenderings, analyser);
				case GlossaryOccurrenceScope.FirstInChapter:
					return new FirstInChapterMarker(scrText, termRenderings, analyser);
				case GlossaryOccurrenceScope.FirstInSection:
					return new FirstInSectionMarker(scrText, termRenderings, analyser);
				case GlossaryOccurrenceScope.FirstInParagraph:
					return new FirstInParagraphMarker(scrText, termRenderings, analyser);
				default:
					throw new ArgumentException($"Unexpected scope given for glossary occurrences search: {scope}");
			}
		}

		/// <summary>
		/// Marks the occurrences of glossary terms in the specified Scripture books
		/// </summary>
		/// <param name="terms">The terms to mark.</param>
		/// <param name="forcePermission">if set to <c>true</c> books that cannot be marked due to lack of permission will be forced marked.</param>
		/// <param name="selectedBooks">The books to mark. If null all books present in scripture text will be included</param>
		/// <returns>The subset of <paramref name="selectedBooks"/> that were unable to be marked (likely due to lack of write permissions)</returns>
		public BookSet Mark(IEnumerable<Term> terms, bool forcePermission = false, BookSet selectedBooks = null)
		{
			if (selectedBooks == null)
				selectedBooks = scrText.Settings.BooksPresentSet;

			Dictionary<VerseRef, List<Term>> verseTermsMapping = CreateVerseTermsMapping(terms);
			BookSet skippedBooks = new BookSet();

			// The lock is taken before notifications are suspended. The finally block resumes
			// notifications and then releases the lock, even if marking throws.
			WriteLock writeLock = scrText.ObtainLock(0, 0, null, false);
			if (writeLock == null)
				throw new LockNotObtainedException(scrText.Name);
			CharacterCategorizer cc = scrText.CharacterCategorizer;

			// markingStatus is only appended to here. NoOccurrencesMarked is set only when no
			// entries at all were recorded.
			NoOccurrencesMarked = false;
			scrText.SuspendNotifications();
			try
			{
				using (IProgressSession session = Progress.Mgr.StartTask(0, selectedBooks.Count, Localizer.Str("GlossaryOccurrenceMarker_1", "Linking occurrences to glossary...")))
				{
					foreach (int bookNum in selectedBooks.SelectedBookNumbers)
					{
						if (Progress.Mgr.Cancelled)
							break;
						session.Incr(1);
						int book = bookNum;
						Action markBook = () =>
						{
							if (!MarkInBook(book, verseTermsMapping, cc, writeLock))
								skippedBooks.Add(book);
						};
						// With forcePermission, each book is run under a temporary edit
						// permission. Without it, books the user cannot edit come back in
						// skippedBooks.
						if (forcePermission)
							scrText.Permissions.RunWithEditPermision(book, markBook);
						else
							markBook();
					}
				}
			}
			finally
			{
				scrText.ResumeNotifications();
				writeLock.ReleaseAndNotify();
			}

			// An empty status list is replaced by a single message entry, so callers always get at
			// least one item.
			if (markingStatus.Count == 0)
			{
				markingStatus.Add(new VerseListItem(Localizer.Str("GlossaryOccurrenceMarker_2", "No words were linked to glossary entries")));
				NoOccurrencesMarked = true;
			}

			return skippedBooks;
		}

		/// <summary>
		/// Unmarks the previously added glossary annotations in the specified Scripture books
		/// </summary>
		/// <param name="scrText">
		/// The scripture text
		/// </param>
		/// <param name="books">The list of books to unmark</param>
		/// <param name="forcePermission">if set to <c>true</c> books that cannot be unmarked due to lack of permission will be force unmarked.</param>
		/// <returns>The subset of <paramref name="books"/> that were unable to be unmarked (likely due to lack of write permissions)</returns>
		public static BookSet UnmarkAllTerms(ScrText scrText, BookSet books, bool forcePermission)
		{
			WriteLock writeLock = scrText.ObtainLock(0, 0, null, false);
			if (writeLock == null)
				throw new LockNotObtainedException(scrText.Name);

			// Create an all occurrence marker to unmark all terms
			GlossaryOccurrenceMarker marker = new AllOccurrenceMarker(scrText, null, null);

			scrText.SuspendNotifications();
			BookSet skippedBooks = new BookSet();

			try
			{
				using (IProgressSession session = Progress.Mgr.StartTask(0, books.Count, Localizer.Str("GlossaryOccurrenceMarker_3", "Unlinking occurrences from glossary...")))
				{
					foreach (int bookNum in books.SelectedBookNumbers)
					{
						if (Progress.Mgr.Cancelled)
							break;
						session.Incr(1);
						// Non-canonical books are skipped and are not reported as skipped.
						if (Canon.IsCanonical(bookNum))
						{
							int book = bookNum;
							Action unmarkBook = () =>
							{
								if (!marker.UnmarkInBook(book, writeLock))
									skippedBooks.Add(book);
							};
							if (forcePermission)
								scrText.Permissions.RunWithEditPermision(bookNum, unmarkBook);
							else
								unmarkBook();
						}
					}
				}
			}
			finally
			{
				scrText.ResumeNotifications(true);
				writeLock.ReleaseAndNotify();
			}
			return skippedBooks;
		}

		/// <summary>
		/// Unmarks text for the selected terms in the specified Scripture books
		/// </summary>
		/// <param name="terms">The terms to unmark.</param>
		/// <param name="books">The list of books to unmark</param>
		/// <param name="forcePermission">if set to <c>true</c> books that cannot be unmarked due to lack of permission will be forced unmarked.</param>
		/// <returns>The subset of <paramref name="books"/> that were unable to be unmarked (likely due to lack of write permissions)</returns>
		public BookSet UnmarkSelectedTerms(IEnumerable<Term> terms, BookSet books, bool forcePermission)
		{
			BookSet skippedBooks = new BookSet();
			Dictionary<VerseRef, List<Term>> verseTermsMapping = CreateVerseTermsMapping(terms);

			WriteLock writeLock = scrText.ObtainLock(0, 0, null, false);
			if (writeLock == null)
				throw new LockNotObtainedException(scrText.Name);
			try
			{
				scrText.SuspendNotifications();

				using (IProgressSession session = Progress.Mgr.StartTask(0, books.Count, Localizer.Str("GlossaryOccurrenceMarker_4", "Unlinking occurrences for selected glossary terms...")))
				{
					foreach (int bookNum in books.SelectedBookNumbers)
					{
						if (Progress.Mgr.Cancelled)
							break;
						session.Incr(1);
						// Books with no verse mapped to any of the selected terms are not opened
						// at all.
						if (Canon.IsCanonical(bookNum) && !verseTermsMapping.Keys.All(v => v.BookNum != bookNum))
						{
							int book = bookNum;
							Action unmarkBook = () =>
							{
								if (!UnmarkInBook(book, writeLock, verseTermsMapping))
									skippedBooks.Add(book);
							};
							if (forcePermission)
								scrText.Permissions.RunWithEditPermision(bookNum, unmarkBook);
							else
								unmarkBook();
						}
					}
				}
			}
			finally
			{
				scrText.ResumeNotifications(true);
				writeLock.ReleaseAndNotify();
			}
			return skippedBooks;
		}

		/// <summary>
		/// Creates a dictionary mapping with all verses associated with each term.
		/// </summary>
		/// <param name="terms">The terms.</param>
		private Dictionary<VerseRef, List<Term>> CreateVerseTermsMapping(IEnumerable<Term> terms)
		{
			// Keys are verse references in the project's versification, so they line up with the
			// references the USFM parser reports.
			Dictionary<VerseRef, List<Term>> verseTermsMapping = new Dictionary<VerseRef, List<Term>>();

			foreach (Term term in terms)
			{
				TermRendering rendering = termRenderings.GetRendering(term.Id);
				// Terms with no glossary entry have nothing to link to and are left out of the
				// mapping.
				if (string.IsNullOrEmpty(rendering.Glossary))
					continue;

				foreach (VerseRef reference in term.VerseRefs())
				{
					VerseRef verseRef = reference.Clone();
					verseRef.ChangeVersification(scrText.Settings.Versification);
					if (!verseTermsMapping.TryGetValue(verseRef, out List<Term> termsInVerse))
						verseTermsMapping[verseRef] = termsInVerse = new List<Term>();
					// The same term can be added to a verse's list more than once.
					// GetAllTermsInReference later collapses duplicates into a set.
					termsInVerse.Add(term);
				}
			}
			return verseTermsMapping;
		}

		/// <summary>
		/// Marks in book.
		/// </summary>
		/// <param name="bookNum">The book num.</param>
		/// <param name="verseTermsMapping">
		/// Dictionary mapping with all verses associated with each term.
		/// </param>
		/// <param name="cc"></param>
		/// <param name="writeLock"></param>
		/// <returns><c>true</c> if book was either fully marked or there is nothing to mark ; otherwise <c>false</c>.</returns>
		private bool MarkInBook(int bookNum, Dictionary<VerseRef, List<Term>> verseTermsMapping, CharacterCategorizer cc, WriteLock writeLock)
		{
			// If the whole book can be edited, it is read and written in one piece. Otherwise each
			// chapter is checked on its own.
			if (scrText.Permissions.CanEdit(bookNum, 0, null, PermissionSet.Merged))
			{
				string newText = MarkInText(bookNum, scrText.GetText(bookNum), cc, verseTermsMapping, out bool changedText);
				if (changedText)
					scrText.PutText(bookNum, 0, true, newText, writeLock);
				return true;
			}

			bool bookMarkedFully = true;
			// Chapters after the last one any user may edit are never processed.
			int lastEditableChap = scrText.GetLastChapterEditableByAnyUser(bookNum);
			VerseRef chapStart = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
			for (int chapter = 1; chapter <= lastEditableChap; chapter++)
			{
				chapStart.ChapterNum = chapter;
				string chapterText = scrText.GetText(chapStart, true, true);
				string newChapText = MarkInText(bookNum, chapterText, cc, verseTermsMapping, out bool changedText);
				// A chapter that would change but cannot be written makes the result false. A
				// chapter with nothing to change leaves the result untouched.
				if (changedText && scrText.Permissions.CanEdit(bookNum, chapter, null, PermissionSet.Merged))
					scrText.PutText(bookNum, chapter, true, newChapText, writeLock);
				else
					bookMarkedFully &= !changedText;
			}
			return bookMarkedFully;
		}

		/// <summary>
		/// Marks all syntactic words as glossary entries in the specified text
		/// </summary>
		/// <param name="bookNum">The book number.</param>
		/// <param name="text">USFM for the specified book</param>
		/// <param name="verseTermsMapping">
		/// Dictionary mapping with all verses associated with each term.
		/// </param>
		/// <param name="cc"></param>
		/// <param name="modifiedText">
		/// gets a value indicating if text was modified
		/// </param>
		/// <returns>USFM with glossary entries marked.</returns>
		private string MarkInText(int bookNum, string text, CharacterCategorizer cc, Dictionary<VerseRef, List<Term>> verseTermsMapping, out bool modifiedText)
		{
			int prevChapterNum = -1;
			modifiedText = false;
			// Token texts are rewritten in place while parsing, then normalized back into USFM at
			// the end.
			List<UsfmToken> tokens = UsfmToken.Tokenize(scrText.ScrStylesheet(bookNum), text, false);
			VerseRef startVerse = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
			UsfmParserState state = new UsfmParserState(scrText, scrText.ScrStylesheet(bookNum), startVerse);
			StartOfParaUsfmSink paraStartSink = new StartOfParaUsfmSink();
			UsfmParser parser = new UsfmParser(scrText, scrText.ScrStylesheet(bookNum), tokens, state, paraStartSink);

			while (parser.ProcessToken())
			{
				if (Progress.Mgr.Cancelled)
					break;

				if (paraStartSink.StartOfPara)
					StartedParagraph();

				if (paraStartSink.StartOfSection)
					StartedSection();

				// The chapter hook fires on the first token as well, because prevChapterNum starts
				// at -1.
				if (state.VerseRef.ChapterNum != prevChapterNum)
				{
					prevChapterNum = state.VerseRef.ChapterNum;
					StartedChapter();
				}

				// Only publishable vernacular verse text is linked. Headings, notes and similar
				// text are left alone.
				if (state.IsVerseText && state.IsPublishableVernacular)
				{
					var verses = GetAllTermsInReference(verseTermsMapping, state.VerseRef);
					if (verses.Count == 0)
						continue;
					if (!string.IsNullOrEmpty(tokens[parser.Index].Text))
					{
						string origText = tokens[parser.Index].Text;
						string markedText = MarkGlossaryEntriesInText(origText, cc, state, verses);
						modifiedText |= (origText != markedText);
						// Nested \w pairs that appear after insertion are flattened before the
						// token text is rebuilt.
						tokens[parser.Index].Text = UsfmToken.Join(RemoveNestedGlossaryMarkers(bookNum, markedText), false);
					}
				}
			}
			return UsfmToken.NormalizeTokenUsfm(tokens, scrText);
		}

		/// <summary>
		/// Gets all glossary terms associated with each verse in specified verse reference range.
		/// </summary>
		private static HashSet<Term> GetAllTermsInReference(Dictionary<VerseRef, List<Term>> verseTermsMapping, VerseRef verseRef)
		{
			HashSet<Term> termsInRange = new HashSet<Term>();
			// A bridged reference such as 3-4 is expanded, so terms from every verse in the bridge
			// are gathered.
			foreach (VerseRef vRef in verseRef.AllVerses(false))
			{
				if (verseTermsMapping.TryGetValue(vRef, out List<Term> termsInVerse))
				{
					if (termsInVerse.Count > 0)
						termsInRange.UnionWith(termsInVerse);
				}
			}
			return termsInRange;
		}

		/// <summary>
		/// Struct for tracking matches and logging info.
		/// </summary>
		private struct GlossaryMatchRange
		{
			public readonly int Index;
			public readonly int Length;
			public readonly string CitationForm;
			public readonly bool EmbededinCharStyle;

			public GlossaryMatchRange(int index, int length, string citationForm, bool embededinCharStyle)
			{
				this.Index = index;
				this.Length = length;
				this.CitationForm = citationForm;
				this.EmbededinCharStyle = embededinCharStyle;
			}
			public int End
			{
				get { return Index + Length; }
			}

			public override string ToString()
			{
				return CitationForm + ",  Index: " + Index + ", Length: " + Length;
			}

			public override bool Equals(object obj)
			{
				return obj is GlossaryMatchRange && ((GlossaryMatchRange)obj) == this;
			}

			public override int GetHashCode()
			{
				return Index ^ Length ^ (CitationForm != null ? CitationForm.GetHashCode() : 0);
			}

			public static bool operator ==(GlossaryMatchRange r1, GlossaryMatchRange r2)
			{
				return r1.Index == r2.Index && r1.Length == r2.Length && r1.CitationForm == r2.CitationForm;
			}

			public static bool operator !=(GlossaryMatchRange r1, GlossaryMatchRange r2)
			{
				return !(r1 == r2);
			}
		}

		/// <summary>
		/// Takes a segment of Scripture text and locates and applies formatting to all vernacular terms in the glossary.
		/// </summary>
		/// <param name="tokenText">Text to process</param>
		/// <param name="cc"></param>
		/// <param name="state"></param>
		/// <param name="termsInVerse"></param>
		/// <returns>
		/// Processed text with usfm markers
		/// </returns>
		private string MarkGlossaryEntriesInText(string tokenText, CharacterCategorizer cc, UsfmParserState state, IEnumerable<Term> termsInVerse)
		{
			// When the token already sits inside a \w span, matches are still counted through
			// FoundMatch, so they use up the "first" slot, but no new link is added inside the
			// existing one.
			bool inCharStyle = state.CharTag != null;
			bool inWordListCharStyle = inCharStyle && state.CharTag.Marker == "w";

			List<GlossaryMatchRange> matches = new List<GlossaryMatchRange>();
			foreach (Term term in termsInVerse)
			{
				string termId = term.Id;
				TermRendering rendering = termRenderings.GetRendering(termId);
				string citationForm = rendering.Glossary;
				// The callback returns the matched text unchanged, so ReplaceAllMatches leaves
				// tokenText as it is. It only collects match positions, and the markup is inserted
				// further down.
				rendering.GetMatcher().ReplaceAllMatches(tokenText, analyser, scrText, true,
					(fullText, matchedText, ind) =>
					{
						// For the "first in scope" markers, the first eligible match claims the
						// term for the current chapter, section or paragraph, and every later
						// match of that term is passed over. SortForwards makes the first match
						// reported also the earliest in the text.
						if (!IsEligibleForMark(termId))
							return matchedText;
						FoundMatch(termId);
						// A match that already lies inside an opened \w span is not added again.
						// This keeps repeated runs from nesting links.
						if (!inWordListCharStyle && !MarkedAlready(fullText, ind))
							matches.Add(new GlossaryMatchRange(ind, matchedText.Length, citationForm, inCharStyle));
						return matchedText;
					}, SortForwards);
			}

			// index is the number of characters inserted so far. Match positions refer to the
			// original tokenText, so each one is shifted by this amount.
			int index = 0;
			// Matches are sorted by start, then by length. Identical ranges from different terms
			// end up next to each other, and any overlap shows up against the next match.
			matches.Sort((m1, m2) =>
			{
				int result = m1.Index.CompareTo(m2.Index);
				if (result == 0)
				{
					result = m1.Length.CompareTo(m2.Length);
				}
				return result;
			});

			// A conflict skips both ranges. This flag carries the failure over so the following
			// match is not linked either.
			bool prevMatchRangeFailsToMark = false;
			for (int i = 0; i < matches.Count; i++)
			{
				GlossaryMatchRange matchRange = matches[i];
				string match = tokenText.Substring(index + matchRange.Index, matchRange.Length);
				bool currMatchRangeFailsToMark = prevMatchRangeFailsToMark;
				prevMatchRangeFailsToMark = false;

				string msg;
				string lexeme;
				string w;
				string wStar;
				ScriptureSelection selection;
				if (i < matches.Count - 1)
				{
					GlossaryMatchRange nextMatch = matches[i + 1];
					if (matchRange == nextMatch) // Can happen in the case that two terms share a form (e.g. both "the" and "The")
						continue;
					else if (matchRange.End >= nextMatch.Index)
					{
						// a kludge for a rare, but annoying special situation.
						msg = string.Format(Localizer.Str("GlossaryOccurrenceMarker_5", "Unable to link \\\\{0}\\\\. It overlaps with \\\\{1}\\\\."), match, tokenText.Substring(index + nextMatch.Index, nextMatch.Length));
						// A conflicting range is reported but not linked, so the offset is taken
						// without any opening marker length.
						selection = new ScriptureSelection(state.VerseRef.Clone(), match, state.VerseOffset + index + matchRange.Index);
						markingStatus.Add(new VerseListItem(selection, msg, VerseListItemType.Conflict));
						prevMatchRangeFailsToMark = true;
						continue;
					}
				}
				if (!currMatchRangeFailsToMark)
				{
					// The comparison ignores case. A form that differs only in case is linked
					// without a "|citation" suffix.
					bool matchesCitationForm = cc.ToLower(matchRange.CitationForm) == cc.ToLower(match);
					lexeme = matchesCitationForm ? match : match + '|' + matchRange.CitationForm;

					msg = string.Format(matchesCitationForm ?
						Localizer.Str("GlossaryOccurrenceMarker_6", "Linked \\\\{0}\\\\ to a glossary entry.") :
						Localizer.Str("GlossaryOccurrenceMarker_7", "Linked \\\\{0}\\\\ to the glossary entry for \\\\{1}\\\\."), match, matchRange.CitationForm);

					w = matchRange.EmbededinCharStyle ? "\\+w " : "\\w ";
					wStar = matchRange.EmbededinCharStyle ? "\\+w*" : "\\w*";
					// The offset points at the lexeme, just after the opening marker, within the
					// verse.
					selection = new ScriptureSelection(state.VerseRef.Clone(), lexeme, state.VerseOffset + w.Length + index + matchRange.Index);
					markingStatus.Add(new VerseListItem(selection, msg));

					tokenText =
							tokenText.Substring(0, index + matchRange.Index) + w + lexeme + wStar +
							tokenText.Substring(index + matchRange.End);

					// Update index to negate changes from markup
					index += w.Length + wStar.Length;
					if (!matchesCitationForm)
					{
						index += matchRange.CitationForm.Length + 1;
					}
				}
			}
			return tokenText;
		}

		private bool MarkedAlready(string fullText, int index)
		{
			// This is true when the last "\w " before index comes after the last "\w*", meaning a
			// link is still open at index. If neither is found, both calls give -1 and the result
			// is false.
			return fullText.LastIndexOf("\\w*", index, StringComparison.Ordinal) < fullText.LastIndexOf("\\w ", index, StringComparison.Ordinal);
		}

		/// <summary>
		/// Yields the tokens with only the outermost \w ... \w* pair kept. Inner opening and
		/// closing w markers are dropped by counting the depth.
		/// </summary>
		private IEnumerable<UsfmToken> RemoveNestedGlossaryMarkers(int bookNum, string text)
		{
			int numOpeningMarkers = 0;
			foreach (UsfmToken token in UsfmToken.Tokenize(scrText, bookNum, text, false))
			{
				if (token.Marker == "w")
				{
					if (++numOpeningMarkers > 1)
						continue;
				}
				else if (token.Marker == "w*")
				{
					if (--numOpeningMarkers > 0)
						continue;
				}
				yield return token;
			}
		}

		private bool UnmarkInBook(int bookNum, WriteLock writeLock, Dictionary<VerseRef, List<Term>> verseTermMapping = null)
		{
			if (scrText.Permissions.CanEdit(bookNum, 0, null, PermissionSet.Merged))
			{
				var text = scrText.GetText(bookNum);
				string newText = UnmarkInText(bookNum, text, verseTermMapping, out bool changedText);
				if (changedText)
					scrText.PutText(bookNum, 0, true, newText, writeLock);
				return true;
			}

			bool bookUnmarkedFully = true;
			int lastEditableChap = scrText.GetLastChapterEditableByAnyUser(bookNum);
			VerseRef chapStart = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
			for (int chapter = 1; chapter <= lastEditableChap; chapter++)
			{
				if (verseTermMapping != null && verseTermMapping.Keys.All(v => v.BookNum != bookNum && v.ChapterNum != chapter))
					continue;
				chapStart.ChapterNum = chapter;
				string chapterText = scrText.GetText(chapStart, true, true);
				string newChapText = UnmarkInText(bookNum, chapterText, verseTermMapping, out bool changedText);
				if (changedText && scrText.Permissions.CanEdit(bookNum, chapter, null, PermissionSet.Merged))
					scrText.PutText(bookNum, chapter, true, newChapText, writeLock);
				else
					bookUnmarkedFully &= !changedText;
			}
			return bookUnmarkedFully;
		}

		/// <summary>
		/// Removes the glossary entries from tokens
		/// </summary>
		/// <returns></returns>
		/// <param name="bookNum">Current book number</param>
		/// <param name="text">Current book text</param>
		/// <param name="verseTermMapping">
		/// Dictionary mapping with all verses associated with each term.  If null then unmark all.
		/// </param>
		/// <param name="changedText">Whether or not the text was changed</param>
		private string UnmarkInText(int bookNum, string text, Dictionary<VerseRef, List<Term>> verseTermMapping, out bool changedText)
		{
			changedText = false;

			// When a mapping is given, the parser state follows the tokens so only links in verses
			// that have selected terms are removed. A null mapping removes every \w link.
			List<UsfmToken> oldTokens = UsfmToken.Tokenize(scrText, bookNum, text, false);
			List<UsfmToken> newTokens = new List<UsfmToken>(oldTokens.Count);
			VerseRef verseRef = new VerseRef(bookNum, 1, 0, scrText.Settings.Versification);
			ScrParserState state = null;
			if (verseTermMapping != null)
				state = new ScrParserState(scrText, scrText.ScrStylesheet(bookNum), verseRef);

			int index = -1;
			HashSet<Term> terms = new HashSet<Term>();
			for (int i = 0; i < oldTokens.Count; i++)
			{
				UsfmToken token = oldTokens[i];
				if (verseTermMapping != null)
				{
					state.UpdateState(oldTokens, i, false);
					if (!verseRef.Equals(state.VerseRef))
					{
						verseRef = state.VerseRef.Clone();
						terms = GetAllTermsInReference(verseTermMapping, verseRef);
					}
					if (terms.Count == 0)
					{
						newTokens.Add(token);
						continue;
					}
				}

				// Tokens already consumed by a removed link, up to its \w*, are skipped.
				if (i < index)
					continue;

				if (token.Type == UsfmTokenType.Character && token.NestlessMarker == "w")
				{
					string innerText;
					int endMarkerIndex = FindEndMarker(oldTokens, i + 1, out innerText);
					// The link is removed only when a closing \w* is found and, when filtering,
					// its inner text matches one of the verse's terms.
					if (endMarkerIndex > 0 && (verseTermMapping == null || MatchesRendering(terms, innerText)))
					{
						for (int j = i + 1; j < endMarkerIndex; j++)
						{
							UsfmToken innerToken = oldTokens[j];
							// Nested character markers inside the link are unnested. Attributes,
							// such as the citation form, are dropped.
							if (innerToken.Type == UsfmTokenType.Character || innerToken.Type == UsfmTokenType.End)
								newTokens.Add(innerToken.CreateUnnestedCharacterMarker());
							else if (innerToken.Type != UsfmTokenType.Attribute)
								newTokens.Add(innerToken);
						}
						index = endMarkerIndex + 1;
						changedText = true;
					}
					else
					{
						newTokens.Add(token);
					}
				}
				else
				{
					newTokens.Add(token);
				}
			}

			return UsfmToken.ToUsfm(newTokens);
		}

		private bool MatchesRendering(HashSet<Term> termsInVerse, string innerText)
		{
			foreach (var term in termsInVerse)
			{
				string termId = term.Id;
				TermRendering rendering = termRenderings.GetRendering(termId);
				StringMatcherBase matcher = rendering.GetMatcher();
				if (matcher.IsMatch(innerText, analyser, scrText, true))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the index of the closing \w* and the text it encloses, including attribute text.
		/// It returns -1 if a paragraph, verse or other non-nested marker comes first, or if the
		/// end of the tokens is reached.
		/// </summary>
		private static int FindEndMarker(List<UsfmToken> tokens, int i, out string innerText)
		{
			innerText = null;
			StringBuilder word = new StringBuilder();
			for (; i < tokens.Count; i++)
			{
				UsfmToken token = tokens[i];
				if (token.Type == UsfmTokenType.End && token.NestlessMarker == "w*")
				{
					innerText = word.ToString();
					return i;
				}
				if (token.Type != UsfmTokenType.Text && token.Type != UsfmTokenType.Attribute &&
					((token.Type != UsfmTokenType.Character && token.Type != UsfmTokenType.End) ||
					token.NestlessMarker == token.Marker))
				{
					return -1;
				}
				if (token.Type == UsfmTokenType.Text)
					word.Append(token.Text);
				else if (token.Type == UsfmTokenType.Attribute)
					word.Append(token.ToAttributeString());
			}
			return -1;
		}

		class AllOccurrenceMarker : GlossaryOccurrenceMarker
		{
			public AllOccurrenceMarker(ScrText scrText, TermRenderings termRenderings, LexicalAnalyser analyser) : base(scrText, termRenderings, analyser)
			{
			}

			/// <summary>
			/// All occurrences are linked, so the search order does not matter.
			/// </summary>
			protected override bool SortForwards => false;
			protected override bool IsEligibleForMark(string termId) => true;
			protected override void FoundMatch(string termId) { }
			protected override void StartedChapter() { }
			protected override void StartedSection() { }
			protected override void StartedParagraph() { }
		}

		class FirstInChapterMarker : GlossaryOccurrenceMarker
		{
			private readonly HashSet<string> termsFoundInChapter = new HashSet<string>();
			public FirstInChapterMarker(ScrText scrText, TermRenderings termRenderings, LexicalAnalyser analyser) : base(scrText, termRenderings, analyser)
			{
			}
			protected override bool SortForwards => true;
			protected override bool IsEligibleForMark(string termId) => !termsFoundInChapter.Contains(termId);
			protected override void FoundMatch(string termId) => termsFoundInChapter.Add(termId);
			protected override void StartedChapter() => termsFoundInChapter.Clear();
			protected override void StartedSection() { }
			protected override void StartedParagraph() { }
		}
		class FirstInSectionMarker : GlossaryOccurrenceMarker
		{
			private readonly HashSet<string> termsFoundInSection = new HashSet<string>();
			public FirstInSectionMarker(ScrText scrText, TermRenderings termRenderings, LexicalAnalyser analyser) : base(scrText, termRenderings, analyser)
			{
			}
			protected override bool SortForwards => true;
			protected override bool IsEligibleForMark(string termId) => !termsFoundInSection.Contains(termId);
			protected override void FoundMatch(string termId) => termsFoundInSection.Add(termId);
			protected override void StartedChapter() { }
			protected override void StartedSection() => termsFoundInSection.Clear();
			protected override void StartedParagraph() { }
		}
		class FirstInParagraphMarker : GlossaryOccurrenceMarker
		{
			private readonly HashSet<string> termsFoundInParagraph = new HashSet<string>();
			public FirstInParagraphMarker(ScrText scrText, TermRenderings termRenderings, LexicalAnalyser analyser) : base(scrText, termRenderings, analyser)
			{
			}
			protected override bool SortForwards => true;
			protected override bool IsEligibleForMark(string termId) => !termsFoundInParagraph.Contains(termId);
			protected override void FoundMatch(string termId) => termsFoundInParagraph.Add(termId);
			protected override void StartedChapter() { }
			protected override void StartedSection() { }
			protected override void StartedParagraph() => termsFoundInParagraph.Clear();
		}

		/// <summary>
		/// Flags are set by StartPara and cleared by every marker, so they only describe the token
		/// that directly follows a paragraph start.
		/// </summary>
		class StartOfParaUsfmSink : UsfmParserSink
		{
			public bool StartOfPara { get; private set; }
			public bool StartOfSection { get; private set; }
			public override void GotMarker(UsfmParserState state, string marker)
			{
				StartOfPara = false;
				StartOfSection = false;
			}
			public override void StartPara(UsfmParserState state, string marker, bool unknown, NamedAttribute[] namedAttributes)
			{
				StartOfPara = true;
				ScrTag tag = state.ScrStylesheet.GetTag(marker);
				// A paragraph whose style is a section heading also counts as the start of a new
				// section.
				StartOfSection = tag != null && tag.TextType == ScrTextType.Section;
			}
		}
	}
}

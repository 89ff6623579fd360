/*
 * Extension methods on a project-progress Check that give its display sort position and build the
 * matching result object for the book held by a ChecksDataSource. GetResults picks one private
 * CheckResultBase subclass per TaskType. Each subclass does all of its work in its constructor: it
 * fills the inherited issueRefs list with one verse reference per outstanding item in bookNum, or
 * sets SetupNeeded and SetupMessage when a prerequisite project or list is absent. Its
 * ShowRemainingWork overloads later open the tool window that lists that work, starting at a
 * chapter or limited to a book portion. Because NoteTaskResult calls virtual hooks from its
 * constructor, subclass overrides run before the subclass constructor body does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetLoc;
using Paratext.Base;
using Paratext.Base.DerivedTranslation;
using Paratext.Checking;
using Paratext.Checks;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.DerivedTranslation;
using Paratext.Data.Filters;
using Paratext.Data.Find;
using Paratext.Data.Interlinear;
using Paratext.Data.Linguistics;
using Paratext.Data.ParallelPassages;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.Filters;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using Paratext.Data.Words;
using Paratext.Interlinear;
using Paratext.ParallelPassages;
using Paratext.ParallelPassages.Filter;
using Paratext.ProjectComments;
using Paratext.ProjectProgress;
using Paratext.SubsystemInterfaces;
using Paratext.Terms;
using Paratext.WordList;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.ProjectProgress
{
	public static class CheckX
	{
		/// <summary>
		/// Each task type gets its own numeric band, so sorting by this value groups them. For
		/// example, a basic check at index 3 in AvailableChecks gives 103, and a note check with
		/// Details "5" gives 405. Any type not listed falls to 10000000, after all the others.
		/// </summary>
		public static int GetSortOrderValue(this Paratext.Data.ProjectProgress.Check check)
		{
			if (check.Type == TaskType.BasicCheck)
				return 100 + ListUtils.IndexOf(BasicChecks.AvailableChecks, check.BasicCheckType);

			if (check.Type == TaskType.SpellCheckUnknown)
				return 200;
			if (check.Type == TaskType.SpellCheckIncorrect)
				return 300;
			if (check.Type == TaskType.NoteCheck)
			{
				int tag;
				// If Details is not a whole number, TryParse leaves tag at 0, so the check sorts
				// at 400.
				int.TryParse(check.Details, out tag);
				if (tag == -1)
					tag = 10000; // put notes without a tag at the end of the user's notes
				// With -1 the result is 10400, which still sorts before the spelling-note band at
				// 10500.
				return 400 + tag;
			}

			// Details is read as "name|tag". For "Proj|7" this returns 507 and for "Proj|-1" it
			// returns 11500. With no '|' it returns 500.
			if (check.Type == TaskType.DerivedProjectNoteCheck)
			{
				int tag = 0;
				if (StringUtils.Contains(check.Details, '|'))
				{
					// Only the part after the first '|' is parsed, so "Proj|2|5" sorts as tag 2.
					int.TryParse(check.Details.Split('|')[1], out tag);
					if (tag == -1)
						tag = 11000; // put notes without a tag at the end of the user's notes
				}
				return 500 + tag;
			}

			if (check.Type == TaskType.SpellingNoteCheck)
				return 10500;
			if (check.Type == TaskType.RenderingNoteCheck)
				return 10600;
			if (check.Type == TaskType.NotesAssignedToMeCheck)
				return 10700;
			if (check.Type == TaskType.BackTranslationChapterVerse)
				return 10800;
			if (check.Type == TaskType.BackTranslationStatus)
				return 10900;
			if (check.Type == TaskType.DerivedStatus)
				return 11000;
			if (check.Type == TaskType.PassageCheck)
				return 11100;
			if (check.Type == TaskType.InterlinearGlosses)
				return 11200;
			if (check.Type == TaskType.BiblicalTermRenderings)
				return 11300;

			return 10000000;
		}

		/// <summary>
		/// Returns null for any task type without a result class, so callers must allow for a null
		/// result. Every returned object has already computed its issues, because the constructors
		/// do that work.
		/// </summary>
		public static CheckResultBase GetResults(this Paratext.Data.ProjectProgress.Check check, ChecksDataSource cds)
		{
			if (check.Type == TaskType.BasicCheck)
				return new BasicCheckTaskResult(cds, check, check.BasicCheckType);

			if (check.Type == TaskType.BackTranslationChapterVerse)
				return new BackTranslationChapterVerseTaskResult(cds, check);

			if (check.Type == TaskType.BackTranslationStatus)
				return new BackTranslationStatusTaskResult(cds, check);

			if (check.Type == TaskType.DerivedStatus)
				return new DerivedStatusTaskResult(cds, cds.BookNum, check);

			if (check.Type == TaskType.SpellCheckIncorrect)
				return new WordListTaskResult(cds, check, SpellingStates.Incorrect);
			if (check.Type == TaskType.SpellCheckUnknown)
				return new WordListTaskResult(cds, check, SpellingStates.Unknown);

			if (check.Type == TaskType.NoteCheck)
				return new NoteTaskResult(cds, check);

			if (check.Type == TaskType.DerivedProjectNoteCheck)
				return new DerivedProjectNoteTaskResult(cds, check);
			if (check.Type == TaskType.NotesAssignedToMeCheck)
				return new NotesAssignedToMeTaskResult(cds, check);
			if (check.Type == TaskType.SpellingNoteCheck)
				return new SpellingNoteTaskResult(cds, check);
			if (check.Type == TaskType.RenderingNoteCheck)
				return new RenderingNoteTaskResult(cds, check);

			if (check.Type == TaskType.PassageCheck)
				return new PassageTaskResult(cds, check);

			if (check.Type == TaskType.InterlinearGlosses)
				return new InterlinearTaskResult(cds, check);

			if (check.Type == TaskType.BiblicalTermRenderings)
				return new BiblicalTermRenderingsTaskResult(cds, check);

			return null;
		}

		/// <summary>
		/// Runs one basic check over the book and records one reference for each error that is
		/// kept.
		/// </summary>
		private class BasicCheckTaskResult : CheckResultBase
		{
			/// <summary>
			/// Kept so ShowRemainingWork can look up the same check again when the user opens the
			/// results.
			/// </summary>
			private readonly Enum<CheckType> checkType;

			public BasicCheckTaskResult(ChecksDataSource cds, Paratext.Data.ProjectProgress.Check check, Enum<CheckType> checkType)
				: this(cds, cds.BookNum, check, checkType)
			{
			}

			/// <summary>
			/// The data source may belong to another project, or be null when a back translation
			/// was not found. In both cases bookNum still comes from the caller.
			/// </summary>
			protected BasicCheckTaskResult(ChecksDataSource cds, int bookNum, Paratext.Data.ProjectProgress.Check check, Enum<CheckType> checkType)
				: base(cds, bookNum, check)
			{
				this.checkType = checkType;
				var chk = BasicChecks.GetCheck(checkType);
				// No errors are collected when the check type has no implementation, when there is
				// no data source, or when the book is not due to be checked. In those cases
				// issueRefs stays empty.
				if (chk != null && cds != null && TaskAndCheckProgressManager.ShouldRunChecksForBook(cds.ScrText, cds.BookNum))
				{
					bool isSbAdditionalProject = ScrText.Settings.IsStudyBibleAdditions;
					if (isSbAdditionalProject && checkType == CheckType.ChapterVerse)
						return; // chapter/verse numbers not checked in SB Additions

					var runBasicChecks = new RunBasicChecks(ScrText, new List<ScriptureCheckBase> {chk}, isSbAdditionalProject);
					runBasicChecks.Initialize(false, cds, false);
					bool completed;
					var errs = runBasicChecks.RunSingleCheck(chk, cds, -1, -1, out completed);
					// An incomplete run still keeps whatever errors it returned. It only flags
					// that setup is needed.
					if (!completed)
						SetupNeeded = true;
					var errorDenials = ErrorMessageDenials.Get(ScrText);
					// Remove follow-up messages as the initial prefix is enough to get count correct and the ensuing items are just to provide UI context.
					errs.RemoveAll(v=>!string.IsNullOrEmpty(v.Message) && v.Message.StartsWith("## ", StringComparison.Ordinal));
					// Filter out spell check errors as these are handled by different checks.
					errs.RemoveAll(v=>v.Type == VerseListItemType.Checking);
					// Errors with no selection and errors the project has denied are skipped.
					// Every remaining error adds its own reference, so a verse with two errors
					// counts twice.
					foreach (var err in errs.Where(err => err.Selection != null && !errorDenials.IsDenied(err.MessageID, err.VerseReference ?? default, err.Message, err.Selection.SelectedText))
						.Select((err => err.VerseReference)))
						issueRefs.Add(err.Value);
				}
			}

			/// <summary>
			/// Both overloads funnel into ShowRemainingWorkInternal. A chapter number of 0 means
			/// the whole book.
			/// </summary>
			public override void ShowRemainingWork(int chapterNum = 0, string userName = null)
			{
				ShowRemainingWorkInternal(null, chapterNum, userName);
			}

			public override void ShowRemainingWork(BookPriority bookPortion, string userName)
			{
				ShowRemainingWorkInternal(bookPortion, 0, userName);
			}

			/// <summary>
			/// Picks the scope of the run in this order: the chapter range of a portion, then the
			/// portion as selected passages, then a single chapter, then the whole book. For
			/// example, chapterNum 4 with no portion runs chapters 4 through 4.
			/// </summary>
			private void ShowRemainingWorkInternal(BookPriority bookPortion, int chapterNum, string userName)
			{
				var chk = BasicChecks.GetCheck(checkType);
				if (chk == null)
					return; // no check available
				// A text window and the list window are made sure to exist first, and the text
				// window is passed to each Run call.
				var tw = MainForm.Current.Windows.FindOrCreateTextWindow(ScrText, default, false, true);
				MainForm.Current.Windows.FindOrCreateListWindow(true);
				bool isSbAdditionalProject = ScrText.Settings.IsStudyBibleAdditions;
				var books = new BookSet(this.bookNum);
				var checks = new List<ScriptureCheckBase> { chk };
				if (bookPortion?.IsChapterRange(out int startChapternum, out int lastChapterNum) == true)
				{
					ParatextRunBasicChecks.Run(checks, ScrText, books, startChapternum, lastChapterNum, tw, isSbAdditionalProject);
				}
				else if (bookPortion != null)
				{
					var selectedPassages = new SelectedPassages(new[] { bookPortion });
					ParatextRunBasicChecks.Run(checks, ScrText, selectedPassages, -1, -1, tw, isSbAdditionalProject);
				}
				else if (chapterNum > 0)
					ParatextRunBasicChecks.Run(checks, ScrText, books, chapterNum, chapterNum, tw, isSbAdditionalProject);
				else
					ParatextRunBasicChecks.Run(checks, ScrText, books, tw, isSbAdditionalProject);
			}
		}

		/// <summary>
		/// Counts every occurrence in the book of words whose spelling status equals wantedState. A
		/// word that occurs twice in 3:5 and once in 4:1 adds 3:5, 3:5 and 4:1.
		/// </summary>
		private sealed class WordListTaskResult : CheckResultBase
		{
			/// <summary>
			/// Chooses the word-list filter shown later: Incorrect maps to IncorrectSpelled, and
			/// any other state maps to CorrectNoSuggestions.
			/// </summary>
			private readonly SpellingStates wantedState;

			public WordListTaskResult(ChecksDataSource cds, Paratext.Data.ProjectProgress.Check check, SpellingStates wantedState)
				: base(cds, check)
			{
				this.wantedState = wantedState;
				var cache = WordOccurrencesCache.Get(ScrText);
				var wordSource = new DefaultWordListSource();
				var occurs = cache.GetOccurrences(bookNum);
				wordSource.Load(ScrText, occurs, false); // fetch spell check results for this book
				var statuses = wordSource.GetSpellingStatuses(false);
				foreach (var wordOccurs in occurs.Values)
				{
					if (statuses.GetSpellingStatus(wordOccurs.Word).State != wantedState)
						continue;
					// add appropriate verses to issueRefs (one part per verse)
					foreach (var verse in wordOccurs.AllVerseCounts)
					{
						for (int i = 0; i < verse.Value; i++)
							issueRefs.Add(verse.Key);
					}
				}
			}

			public override void ShowRemainingWork(int chapterNum = 0, string userName = null)
			{
				// Verse 0 of the chosen chapter is used as the starting point. With chapterNum 0
				// this is the start of the book.
				VerseRef startRef = new VerseRef(bookNum, chapterNum, 0, ScrText.Settings.Versification);
				WordListForm.Display(ScrText, null, startRef, MainForm.Current.Windows.GlobalScrollingGroup,
					wantedState == SpellingStates.Incorrect ? InitialFilterOption.IncorrectSpelled : InitialFilterOption.CorrectNoSuggestions, null);
			}

			public override void ShowRemainingWork(BookPriority bookPortion, string userName)
			{
				// The word list opens at the portion's first chapter, and the portion is also
				// passed so the list is restricted to it.
				var startChapter = bookPortion.GetChapterList(-1).First();
				VerseRef startRef = new VerseRef(bookNum, startChapter, 0, ScrText.Settings.Versification);
				WordListForm.Display(ScrText, null, startRef, MainForm.Current.Windows.GlobalScrollingGroup,
					 wantedState == SpellingStates.Incorrect ? InitialFilterOption.IncorrectSpelled : InitialFilterOption.CorrectNoSuggestions, bookPortion);
			}
		}

		/// <summary>
		/// Runs the chapter/verse basic check against this book in a back-translation project named
		/// in Details.
		/// </summary>
		private sealed class BackTranslationChapterVerseTaskResult : BasicCheckTaskResult
		{
			private readonly bool missingScrText;
			private readonly string btScrTextName;

			/// <summary>
			/// The base constructor gets the back translation's data source, so the check runs on
			/// that project's text. When that source is null, the base constructor skips the run.
			/// </summary>
			public BackTranslationChapterVerseTaskResult(ChecksDataSource baseCds, Paratext.Data.ProjectProgress.Check check)
				: base(GetBtDataSourceFor(baseCds.ScrText, check.Details, baseCds.BookNum), baseCds.BookNum, check, CheckType.ChapterVerse)
			{
				// Here cds is the back-translation source passed to the base, so null means
				// GetBtDataSourceFor found no usable project.
				missingScrText = cds == null;
				btScrTextName = check.Details.Split('|')[0];
				if (missingScrText)
				{
					// With no back translation, every verse is counted as outstanding, laid out by
					// the base project's versification, and setup is flagged.
					GenerateErrorsForAllVerses(baseCds.ScrText.Settings.Versification);
					SetupNeeded = true;
					SetupMessage = String.Format(missingBackTranslationStr, btScrTextName);
				}
			}

			public override void ShowRemainingWork(int chapterNum = 0, string userName = null)
			{
				// Shows the missing-project message instead of running the check, because there is
				// no back-translation text to check.
				if (missingScrText)
				{
					Alert.Show(String.Format(missingBackTranslationStr, btScrTextName), Localizer.Str("CheckX_1", "Paratext"));
					return;
				}

				base.ShowRemainingWork(chapterNum);
			}

			/// <summary>
			/// Details must be exactly "name|guid". The project must match both the name and the
			/// GUID, and its base translation must be baseScrText. Null is returned when any of
			/// these tests fails.
			/// </summary>
			public static ChecksDataSource GetBtDataSourceFor(ScrText baseScrText, string details, int bookNum)
			{
				// get relevant BT project
				var detailParts = details.Split('|');
				if (detailParts.Length != 2)
					return null;
				var backTransName = detailParts[0];
				var backTransGuid = HexId.FromStr(detailParts[1]);
				var backTrans = ScrTextCollection.ScrTexts(IncludeProjects.Everything)
				   .FirstOrDefault(scr => scr.Name == backTransName && scr.Guid == backTransGuid);
				if (backTrans == null)
					return null;
				if (baseScrText.Guid != backTrans.Settings.TranslationInfo.BaseScrText?.Guid)
					return null;
				var btCds = new ChecksDataSource(backTrans);
				// Loads the book as USFM into the new data source before it is returned to the
				// check.
				btCds.GetText(bookNum, 0, CheckDataFormat.Usfm);
				return btCds;
			}
		}

		/// <summary>
		/// Counts each verse of the book whose derived-translation status is unfinished, once per
		/// verse.
		/// </summary>
		private class DerivedStatusTaskResult : CheckResultBase
		{
			private bool missingBaseProject;

			public DerivedStatusTaskResult(ChecksDataSource cds, int bookNum, Paratext.Data.ProjectProgress.Check check)
				: base(cds, bookNum, check)
			{
				// A null source leaves the result empty. The back-translation subclass then
				// supplies its own errors.
				if (cds == null)
					return;
				// Without a base translation the status cannot be computed, so setup is flagged
				// and no verses are examined.
				if (!ScrText.Settings.TranslationInfo.BaseTranslationExists)
				{
					missingBaseProject = true;
					SetupNeeded = true;
					SetupMessage = String.Format(missingBaseTranslationStr, ScrText.Settings.TranslationInfo.BaseProjectName);
					return;
				}
				var mgr = new DerivedTranslationManager(ScrText, null);

				VerseRef last = new VerseRef();
				// Tokens of one verse arrive one after another, so comparing with the last verse
				// seen tests each verse only once. Last holds a clone of the token's reference.
				foreach (var token in ScrText.Parser.GetTextTokens(bookNum, 0, true, true, true))
				{
					// per verse
					if (last.IsDefault || !last.Equals(token.VerseRef))
					{
						if (mgr.GetStatus(token.VerseRef, null).IsUnfinished())
							issueRefs.Add(token.VerseRef);
						last = token.VerseRef.Clone();
					}
				}
			}

			public override void ShowRemainingWork(int chapterNum = 0, string userName = null)
			{
				// Opens at the first outstanding verse in chapterNum or any later chapter. Passing
				// 0 means the first one in the book.
				ShowRemainingWorkInternal(issueRefs.First(v => v.ChapterNum >= chapterNum));
			}

			public override void ShowRemainingWork(BookPriority bookPortion, string userName)
			{
				var chapters = bookPortion.GetChapterList(-1);
				// Opens at the first outstanding verse that lies in one of the portion's chapters.
				ShowRemainingWorkInternal(issueRefs.First(v => chapters.Contains(v.ChapterNum)));
			}

			private void ShowRemainingWorkInternal(VerseRef firstVerse)
			{
				if (missingBaseProject)
				{
					Alert.Show(String.Format(missingBaseTranslationStr, ScrText.Settings.TranslationInfo.BaseProjectName), Localizer.Str("CheckX_2", "Paratext"));
					return;
				}
				var tw = MainForm.Current.Windows.FindOrCreateTextWindow(ScrText, firstVerse, true, true);
				tw.MakeActive();
			}
		}

		/// <summary>
		/// Applies the derived-status test to a back-translation project in place of the current
		/// project, with the same "name|guid" Details as the chapter/verse variant.
		/// </summary>
		private sealed class BackTranslationStatusTaskResult : DerivedStatusTaskResult
		{
			private readonly bool missingScrText;
			private readonly string btScrTextName;

			public BackTranslationStatusTaskResult(ChecksDataSource baseCds, Paratext.Data.ProjectProgress.Check check)
				: base(BackTranslationChapterVerseTaskResult.GetBtDataSourceFor(baseCds.ScrText, check.Details, baseCds.BookNum), baseCds.BookNum, check)
			{
				missingScrText = cds == null;
				btScrTextName = check.Details.Split('|')[0];
				if (missingScrText)
				{
					// As with the chapter/verse variant, a missing back translation marks every
					// verse of the book as outstanding.
					GenerateErrorsForAllVerses(baseCds.ScrText.Settings.Versification);
					SetupNeeded = true;
					SetupMessage = String.Format(missingBackTranslationStr, btScrTextName);
				}
			}

			public override void ShowRemainingWork(int chapterNum = 0, string userName = null)
			{
				if (missingScrText)
				{
					Alert.Show(String.Format(missingBackTranslationStr, btScrTextName), Localizer.Str("CheckX_3", "Paratext"));
					return;
				}
				// Navigation goes to the back-translation text, at its first outstanding verse at
				// or after chapterNum.
				var tw = MainForm.Current.Windows.FindOrCreateTextWindow(ScrText, issueRefs.First(v => v.ChapterNum >= chapterNum), true, true);
				tw.MakeActive();
			}
		}

		/// <summary>
		/// Reads notes from another project named before the first '|' in Details. The tags after
		/// it select which notes count.
		/// </summary>
		private class DerivedProjectNoteTaskResult : NoteTaskResult
		{
			public DerivedProjectNoteTaskResult(ChecksDataSource cds, Paratext.Data.ProjectProgress.Check check)
				: base(cds, check)
			{
			}

			/// <summary>
			/// Runs inside the base constructor, after the tags are parsed and before any notes are
			/// read. A null Project stops the note scan.
			/// </summary>
			protected override void SetupCheck(Paratext.Data.ProjectProgress.Check details)
			{
				Project = ScrTextCollection.Find(details.Details.Split('|')[0]);
				if (Project == null)
				{
					SetupNeeded = true;
					SetupMessage = String.Format(missingBackTranslationStr, details.Details.Split('|')[0]);
				}
			}

			/// <summary>
			/// Strips the project name and parses the rest. For example, "Proj|2|5" gives [2, 5].
			/// With no '|', null is returned, which means every tag is accepted.
			/// </summary>
			protected override List<int> GetNoteTags(string details)
			{
				int delim = details.IndexOf('|');
				if (delim >= 0)
					return base.GetNoteTags(details.Substring(delim + 1));
				return null;
			}
		}

		/// <summary>
		/// Counts unresolved notes in the book, in total and for each assigned user. An optional
		/// tag list narrows which notes count.
		/// </summary>
		private class NoteTaskResult : CheckResultBase
		{
			/// <summary>
			/// Null means no tag filter. The value -1 in the list selects conflict notes.
			/// </summary>
			private readonly List<int> selectedTags;
			/// <summary>
			/// Keyed by the assigned user's name with whitespace trimmed. Every reference added to
			/// issueRefs is also added here.
			/// </summary>
			private readonly Dictionary<string, List<VerseRef>> issueRefsByUser = new Dictionary<string, List<VerseRef>>();

			public NoteTaskResult(ChecksDataSource cds, Paratext.Data.ProjectProgress.Check check)
				: base(cds, check)
			{
				// Tags are parsed before SetupCheck runs, because the virtual GetNoteTags of a
				// subclass may depend on the Details format.
				selectedTags = !String.IsNullOrEmpty(check.Details) ? GetNoteTags(check.Details) : null;
				// The order matters. SetupCheck sets Project, BuildOccurrenceMap prepares lookup
				// state for the overrides, and only then are the threads scanned. When setup is
				// needed, the threads are never read.
				SetupCheck(check);
				if (SetupNeeded)
					return;

				BuildOccurrenceMap();

				// mark errors for verses with tagged notes
				foreach (var t in CommentManager.Get(Project).FindThreads(t =>
					t.ActiveComments.Any() && t.Status != NoteStatus.Resolved))
					CheckForTaskType(t);
			}

			/// <summary>
			/// The project whose notes are read and shown. It is set by SetupCheck, and stays null
			/// when a subclass reports setup needed.
			/// </summary>
			protected ScrText Project { get; set; }

			public override void ShowRemainingWork(int chapterNum = 0, string userName = null)
			{
				ShowRemainingWorkInternal(null, chapterNum, userName);
			}

			public override void ShowRemainingWork(BookPriority bookPortion, string userName)
			{
				ShowRemainingWorkInternal(bookPortion, 0, userName);
			}

			/// <summary>
			/// For the whole book, each user's full count is returned. For a partial portion, only
			/// references in the portion's chapters count, and users left with zero are dropped.
			/// For example, a user with notes in chapters 2 and 5 gets a count of 1 for chapters
			/// 1–3.
			/// </summary>
			public override IEnumerable<UserIssueCount> GetUserIssues(BookPriority portion = null)
			{
				// work set progress
				if (portion is null || portion.AllChaptersSelected)
				{
					return issueRefsByUser.Select(kvp => new UserIssueCount(kvp.Key, kvp.Value.Count));
				}

				// Set assignees' work set progress
				List<UserIssueCount> results = new List<UserIssueCount>();
				foreach (var kvp in issueRefsByUser)
				{
					int count = kvp.Value.Count(vref => portion.GetChapterList(-1).Contains(vref.ChapterNum));
					if (count > 0)
						results.Add(new UserIssueCount(kvp.Key, count));
				}

				return results;
			}

			protected virtual List<int> GetNoteTags(string details)
			{
				// For example, "3|7" gives [3, 7]. int.Parse throws on any part that is not a
				// number.
				return details.Split('|').Select(int.Parse).ToList();
			}

			protected virtual void SetupCheck(Paratext.Data.ProjectProgress.Check check)
			{
				Project = ScrText;
			}

			protected virtual void BuildOccurrenceMap()
			{
			}

			/// <summary>
			/// The default rule: the note is in this book, is neither a biblical-term nor a
			/// spelling note, and matches the tag filter.
			/// </summary>
			protected virtual void CheckForTaskType(CommentThread t)
			{
				if (t.VerseRef.BookNum == bookNum && !t.IsBTNote && !t.IsSpellingNote && IsThreadTagSelected(t))
					AddNoteToIssues(t, t.VerseRef);
			}

			/// <summary>
			/// Each call adds one reference to the total and to the trimmed assignee's list, so
			/// totals and per-user counts stay in step.
			/// </summary>
			protected void AddNoteToIssues(CommentThread t, VerseRef verseRef)
			{
				issueRefs.Add(verseRef);
				string user = t.AssignedUser.Trim();
				if (!issueRefsByUser.TryGetValue(user, out List<VerseRef> user_refs))
					issueRefsByUser[user] = user_refs = new List<VerseRef>();
				user_refs.Add(verseRef);
			}

			/// <summary>
			/// A conflict note counts only when -1 is among the selected tags. Any other note
			/// counts when at least one of its tag ids is selected.
			/// </summary>
			private bool IsThreadTagSelected(CommentThread thread)
			{
				if (selectedTags == null)
					return true;
				if (thread.Type == NoteType.Conflict)
					return selectedTags.Contains(-1);
				return thread.TagIds.Any(id => selectedTags.Contains(id));
			}

			/// <summary>
			/// Picks one of three note filters. With no tags and no user it shows all unresolved
			/// notes. With tags and no user it shows unresolved notes with those tags. With a user
			/// it builds a compound filter of unresolved, assigned to that user, and the tags if
			/// there are any. The location filter is then always applied.
			/// </summary>
			protected virtual void ShowRemainingWorkInternal(BookPriority bookPortion, int chapterNum, string userName)
			{
				var commentForm = MainForm.Current.Windows.FindOrCreateNotesWindow(Project, default);
				if (selectedTags == null && userName == null)
					commentForm.SetFilter(ThreadFactoryFilterType.WithoutResolved);
				else if (userName == null)
				{
					var ct = CommentTags.Get(Project);
					commentForm.SetUnresolvedFilterWithTags(ct.GetAllTags().Where(t => selectedTags.Contains(t.Id)).ToList());
				}
				else
				{
					var ct = CommentTags.Get(Project);
					var filter = new CustomCompoundFilter();
					filter.Settings.Add(new FilterSetting("status", "Unresolved"));
					filter.Settings.Add(ThreadFilterSelectionAdapter.CreateUserSetting(UserFilter.UserActionType.Equal, new[] { userName }));
					if (selectedTags != null)
						filter.Settings.Add(ThreadFilterSelectionAdapter.CreateTagSetting(ct.GetAllTags().Where(t => selectedTags.Contains(t.Id))));
					commentForm.SetCustomFilter(filter);
				}
				commentForm.SetLocationFilter(bookPortion, new VerseRef(bookNum, chapterNum, 0, Project.Settings.Versification));
			}
		}

		/// <summary>
		/// Overrides only the selection rule: every unresolved note in the book counts, except
		/// biblical-term and spelling notes, whatever its tags.
		/// </summary>
		private sealed class NotesAssignedToMeTaskResult : NoteTaskResult
		{
			public NotesAssignedToMeTaskResult(ChecksDataSource cds, Paratext.Data.ProjectProgress.Check check)
				: base(cds, check)
			{
			}

			protected override void CheckForTaskType(CommentThread t)
			{
				if (t.VerseRef.BookNum == bookNum && !t.IsBTNote && !t.IsSpellingNote)
					AddNoteToIssues(t, t.VerseRef);
			}
		}

		private sealed class SpellingNoteTaskResult : NoteTaskResult
		{
			/// <summary>
			/// These fields are set in BuildOccurrenceMap, which runs during the base constructor,
			/// so they exist before CheckForTaskType uses them.
			/// </summary>
			private WordOccurrencesCache wordOccurs;
			private CharacterCategorizer charCat;

			public SpellingNoteTaskResult(ChecksDataSource cds, Paratext.Data.ProjectProgress.Check check)
				: base(cds, check)
			{
			}

			protected override void BuildOccurrenceMap()
			{
				charCat = ScrText.Language.CharacterCategorizer;
				wordOccurs = WordOccurrencesCache.Get(ScrText);
				// Fetches the book's occurrences once so that later lookups for each note use the
				// cache.
				wordOccurs.GetOccurrences(bookNum);
			}

			/// <summary>
			/// Spelling notes are matched by word rather than by the note's own reference. The
			/// selected text is lowercased with the project's categorizer and looked up among this
			/// book's words, and the note is credited to the first verse in the book where that
			/// word occurs. Notes on words absent from the book are skipped.
			/// </summary>
			protected override void CheckForTaskType(CommentThread t)
			{
				if (!t.IsSpellingNote)
					return;

				var lcText = charCat.ToLower(t.ScriptureSelection.SelectedText);
				var occurs = wordOccurs.GetOccurrences(bookNum);
				if (occurs.TryGetValue(lcText, out var wordOccurrences))
				{
					var vref = wordOccurrences.Verses.FirstOrDefault(vr => vr.BookNum == bookNum);
					if (!vref.IsDefault)
						AddNoteToIssues(t, vref);
				}
			}

			/// <summary>
			/// Opens the word list filtered to exception-dictionary spellings, from verse 0 of the
			/// given chapter.
			/// </summary>
			protected override void ShowRemainingWorkInternal(BookPriority bookPortion, int chapterNum, string userName)
			{
				VerseRef startRef = new VerseRef(bookNum, chapterNum, 0, ScrText.Settings.Versification);
				WordListForm.Display(ScrText, null, startRef, MainForm.Current.Windows.GlobalScrollingGroup,
					InitialFilterOption.ExceptionDictionarySpellings, bookPortion);
			}
		}

		/// <summary>
		/// Counts biblical-term notes for each term that occurs in this book.
		/// </summary>
		private sealed class RenderingNoteTaskResult : NoteTaskResult
		{
			private BiblicalTerms terms;

			public RenderingNoteTaskResult(ChecksDataSource cds, Paratext.Data.ProjectProgress.Check check)
				: base(cds, check)
			{
			}

			/// <summary>
			/// Without a biblical terms list, Project stays null and setup is flagged, so the base
			/// constructor skips the scan.
			/// </summary>
			protected override void SetupCheck(Paratext.Data.ProjectProgress.Check check)
			{
				if (!BiblicalTerms.ListExists(ScrText))
				{
					SetupNeeded = true;
					SetupMessage = biblicalTermsUnavailableStr;
					return;
				}

				Project = ScrText;
			}

			protected override void BuildOccurrenceMap()
			{
				terms = BiblicalTerms.GetBiblicalTerms(ScrText.Settings.BiblicalTermsListInfo);
			}

			/// <summary>
			/// The tag filter is not applied here. A term note is credited to the first verse in
			/// this book where its term occurs, and notes on terms not in the list or not in this
			/// book are skipped.
			/// </summary>
			protected override void CheckForTaskType(CommentThread t)
			{
				if (t.IsBTNote)
				{
					var term = terms.GetIfPresent(t.BiblicalTermId);
					if (term != null)
					{
						var vref = term.VerseRefs().FirstOrDefault(vr => vr.BookNum == bookNum);
						if (!vref.IsDefault)
							AddNoteToIssues(t, vref);
					}
				}
			}

			protected override void ShowRemainingWorkInternal(BookPriority bookPortion, int chapterNum, string userName)
			{
				// Opens a biblical terms tool window filtered to uncovered terms, from the given
				// chapter or portion.
				var btWindow = BiblicalTermsAccess.CreateToolWindow("", default, default, MainForm.Current.Reference, ScrText, MainForm.Current.Windows.GlobalScrollingGroup, null, false);
				btWindow.UpdateFilter(TermsFactoryFilterType.Uncovered, new VerseRef(bookNum, chapterNum, 0, ScrText.Settings.Versification), bookPortion);
			}
		}

		/// <summary>
		/// Counts the parallel passages in this book that are not yet marked Checked for the
		/// project.
		/// </summary>
		private sealed class PassageTaskResult : CheckResultBase
		{
			private readonly ParallelPassageStatuses statuses;

			public PassageTaskResult(ChecksDataSource cds, Paratext.Data.ProjectProgress.Check check)
				: base(cds, check)
			{
				statuses = ParallelPassageStatuses.Get(ScrText);
				var projectFilter = new PassageProjectBookFilter();
				projectFilter.Initialize(ScrText);
				// A passage counts only when its reference is in this book, the project's book
				// filter accepts it, and its state is anything other than Checked.
				var passages = ParallelPassageAccessor.GetAllPassages().Where(psg => psg.Reference.BookNum == bookNum
					&& projectFilter.Accept(psg)
					&& statuses.GetPassageState(psg.FullHeadReference, psg.Verses) != PassageStates.Checked).ToList();
				var versification = ScrText.Settings.Versification;
				foreach (var passage in passages)
				{
					// Each unchecked passage adds a single reference, its own reference converted
					// to the project's versification.
					var vref = passage.Reference.Clone();
					vref.ChangeVersification(versification);
					// add appropriate verses to issueRefs (one per verse)
					issueRefs.Add(vref);
				}
			}

			public override void ShowRemainingWork(int chapterNum = 0, string userName = null)
			{
				ShowRemainingWorkInternal(null, chapterNum, userName);
			}

			public override void ShowRemainingWork(BookPriority bookPortion, string userName)
			{
				ShowRemainingWorkInternal(bookPortion, 0, userName);
			}

			private void ShowRemainingWorkInternal(BookPriority bookPortion, int chapterNum, string userName)
			{
				// Opens the parallel passages tool on unchecked passages, from verse 0 of the
				// given chapter or within the portion.
				VerseRef startRef = new VerseRef(bookNum, chapterNum, 0, ScrText.Settings.Versification);
				var ppTool = ParallelPassagesTool.Display(ScrText, MainForm.Current.Windows.GlobalScrollingGroup, MainForm.Current.Reference);
				ppTool.SetFilter(PassageFilterType.Unchecked, startRef, bookPortion);
			}
		}

		/// <summary>
		/// Counts the verses of the book that have no finished interlinear glosses for the language
		/// held in Details.
		/// </summary>
		private sealed class InterlinearTaskResult : CheckResultBase
		{
			private string languageId;

			public InterlinearTaskResult(ChecksDataSource cds, Paratext.Data.ProjectProgress.Check check)
				: base(cds, check)
			{
				languageId = check.Details;
				// When no setup exists for the language, a new InterlinearSetup is tested in its
				// place.
				var setup = InterlinearSetups.FindByLanguageId(ScrText, languageId) ?? new InterlinearSetup();
				if (!setup.SetupComplete)
				{
					// An incomplete setup marks every verse as outstanding. The message names the
					// missing model project first, and the export project only when the model is
					// complete.
					GenerateErrorsForAllVerses(cds.ScrText.Settings.Versification);
					SetupNeeded = true;
					if (!setup.ModelSetupComplete)
						SetupMessage = String.Format(Localizer.Str("CheckX_4", "Model project {0} is missing"), setup.MdlScrTextName);
					else if (!setup.ExportSetupComplete)
						SetupMessage = String.Format(Localizer.Str("CheckX_5", "Export project {0} is missing"), setup.ExportScrTextName);
					return;
				}

				var bookId = Canon.BookNumberToId(bookNum);
				var idf = InterlinearDataFile.Get(ScrText, languageId, bookId);
				// Only verses with at least one cluster are kept, keyed by the reference's string
				// form so the text scan below can look them up.
				var verses = idf.GetAllVerseData().Where(vd => vd.Value.Clusters.Count > 0).ToDictionary(vd => vd.Key.ToString(), vd => vd);

				foreach (var vd in verses.Values)
				{
					// any data (indicated by hash) for verses in this file indicates it has been done (otherwise wouldn't have been stored)
					if (vd.Value.Hash == null)
					{
						if (vd.Key.VerseNum != 0) // ignore any data stored in verse 0 if wasn't done
							issueRefs.Add(vd.Key);
					}
				}

				// The second pass adds verses that have text but no stored data. It cannot add a
				// verse the first pass added, because those verses are all in the dictionary.
				VerseRef last = new VerseRef();
				// check all verses, not just verses that have notes
				foreach (var token in ScrText.Parser.GetTextTokens(bookNum, 0, true, true, true)
					.Where(t => !String.IsNullOrEmpty(t.Text) && (t.TextType == TextType.Verse || t.TextType == TextType.Chapter)))
				{
					// per verse
					if (last.IsDefault || !last.Equals(token.VerseRef))
					{
						if (!verses.ContainsKey(token.VerseRef.ToString()))
							issueRefs.Add(token.VerseRef);
						last = token.VerseRef.Clone();
					}
				}
				// The two passes add references in different orders, so the list is sorted so that
				// Find returns the earliest match.
				issueRefs.Sort();
			}

			public override void ShowRemainingWork(int chapterNum = 0, string userName = null)
			{
				// List.Find returns a default VerseRef when no outstanding verse is at or after
				// chapterNum.
				ShowRemainingWorkInternal(issueRefs.Find(v => v.ChapterNum >= chapterNum));
			}

			public override void ShowRemainingWork(BookPriority bookPortion, string userName)
			{
				var chapters = bookPortion.GetChapterList(-1);
				ShowRemainingWorkInternal(issueRefs.Find(v => chapters.Contains(v.ChapterNum)));
			}

			private void ShowRemainingWorkInternal(VerseRef firstVerse)
			{
				// An empty languageId opens the form with a new setup instead of a stored one.
				InterlinearSetup iss = !String.IsNullOrEmpty(languageId) ? InterlinearSetups.FindByLanguageId(ScrText, languageId) : new InterlinearSetup();
				InterlinearForm.Display(ScrText, iss, firstVerse, ScrollGroup.None);
			}
		}

		/// <summary>
		/// Counts each occurrence in this book of a biblical term whose rendering is missing there.
		/// </summary>
		private sealed class BiblicalTermRenderingsTaskResult : CheckResultBase
		{
			private readonly TermRenderings renderings;

			public BiblicalTermRenderingsTaskResult(ChecksDataSource cds, Paratext.Data.ProjectProgress.Check check)
				: base(cds, check)
			{
				if (!BiblicalTerms.ListExists(ScrText))
				{
					SetupNeeded = true;
					SetupMessage = biblicalTermsUnavailableStr;
					return;
				}

				var bt = BiblicalTerms.GetBiblicalTerms(ScrText.Settings.BiblicalTermsListInfo);

				renderings = TermRenderings.GetTermRenderings(ScrText);
				var refs = new List<VerseRef>();
				var analyser = ParatextLexicalAnalyser.GetBTAnalyserForProject(ScrText);
				// One single-item list is reused, and refs[0] is replaced for each verse so that
				// RecheckItem tests one verse at a time.
				refs.Add(new VerseRef());
				foreach (var vt in bt.Terms)
				{
					// A term with no rendering entry counts at every one of its references in this
					// book. For example, references at 2:3 and 5:1 add both.
					var renderingForBook = renderings.HasEntry(vt.Id) ? renderings.GetRendering(vt.Id) : null;
					// per verse
					foreach (var vref in vt.References.Where(v => v.VerseRef.BookNum == bookNum).Select(v => v.VerseRef))
					{
						if (renderingForBook != null)
						{
							refs[0] = vref;
							var counts = renderingForBook.GetMatcher().RecheckItem(ScrText, analyser, refs, null);
							// Only renderings missing where there is verse text (SomeMissing) count as an issue. Other statuses,
							// including those for missing verse text, are not counted.
							if (counts.AtLeastOneBook && counts.SimpleStatus == BiblicalTermStatus.SomeMissing)
								issueRefs.Add(vref);
						}
						else
							issueRefs.Add(vref);
					}
				}
			}

			public override void ShowRemainingWork(int chapterNum = 0, string userName = null)
			{
				ShowRemainingWorkInternal(null, chapterNum, userName);
			}

			public override void ShowRemainingWork(BookPriority bookPortion, string userName)
			{
				ShowRemainingWorkInternal(bookPortion, 0, userName);
			}

			private void ShowRemainingWorkInternal(BookPriority bookPortion, int chapterNum, string userName)
			{
				// Opens the biblical terms tool window filtered to unapproved renderings, from the
				// given chapter or within the portion.
				var btWindow = BiblicalTermsAccess.CreateToolWindow("", default, default, MainForm.Current.Reference, ScrText, MainForm.Current.Windows.GlobalScrollingGroup, null, false);
				var startRef = new VerseRef(bookNum, chapterNum, 0, ScrText.Settings.Versification);
				btWindow.UpdateFilter(TermsFactoryFilterType.Unapproved, startRef, bookPortion);
			}
		}
	}
}

/*
 * Sets up a one-book plan for book 41 at the easy difficulty, with one stage of two tasks, and
 * checks how completed verses and planned days are counted.
 */
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.ProjectProgress;

namespace ParatextData.Tests
{
	[TestFixture]
	public class ProgressEffortTests : ProjectFolderTestBase
	{
		[Test]
		public void StageCountsCompletedVersesAndThePlanItsDays()
		{
			WriteProject("PEF", "<ScriptureText><Name>PEF</Name><Guid>00ef</Guid><FileNamePostPart>PEF.SFM</FileNamePostPart></ScriptureText>",
				"42MRKPEF.SFM", "\\id MRK\n\\c 1\n\\v 1 B\n");
			ScrTextCollection.Initialize(projectsFolder, false);
			ProjectProgressInfo progress = ScrTextCollection.Get("PEF").Progress;
			progress.Data.PlannedBooks = new SIL.Scripture.BookSet(41);
			progress.Data.BooksAtDifficulty[BookDifficultyLevel.Easy] = new SIL.Scripture.BookSet(41);
			// ModerateBooksVPD differs from the easy rate, so looking up the wrong difficulty
			// would change the expected days.
			var draft = new Task(TaskType.ManualByChapter, "draft", "Draft", "en") { EasyBooksVPD = 10, ModerateBooksVPD = 1 };
			var review = new Task(TaskType.ManualByChapter, "review", "Review", "en") { EasyBooksVPD = 40 };
			Stage drafting = progress.AddStage();
			drafting.AddTask(draft);
			drafting.AddTask(review);
			draft.SetCompleteStatus(41, 1, true, "Ann");

			// For example, a plan of 400 verses would give 400/10 + 400/40 = 40 + 10 = 50 days.
			int verses = progress.TotalVersesInPlan;
			// The last verse number of chapter 1 is the verse count expected once both tasks have
			// completed the chapter.
			int chapterOne = progress.ScrText.Settings.Versification.GetLastVerse(41, 1);
			// Chapter 1 is not complete at the stage until its review is done too.
			Assert.That(progress.GetCompletedCountsForStage(0).VersesCompleted, Is.EqualTo(0));
			review.SetCompleteStatus(41, 1, true, "Ann");
			Assert.That(progress.GetCompletedCountsForStage(0).VersesCompleted, Is.EqualTo(chapterOne));
			// The tasks go one after another at the easy rates: verses/10 + verses/40 days.
			Assert.That(progress.TotalDays, Is.EqualTo(verses / 10.0 + verses / 40.0).Within(0.001));
		}
	}
}

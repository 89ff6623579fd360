/*
 * Tests translation priorities and the progress plan for a project with Matthew and Mark, written
 * fresh by Project() in every test. Priorities are saved and read back; books are split into
 * single-book groups and moved back; a task's wrong prerequisite stage is mended; back translation
 * checks are pointed at the project's back translation; a progress backup is found by the date in
 * its name; and stage completion is counted per book in stage order.
 */
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.ProjectProgress;

namespace ParatextData.Tests
{
	[TestFixture]
	public class ProgressPlanTests : ProjectFolderTestBase
	{
		private const string settings = "<ScriptureText><Name>PRG</Name><Guid>00aa</Guid><FileNamePostPart>PRG.SFM</FileNamePostPart></ScriptureText>";

		/// <summary>
		/// Writes PRG with two books and reinitializes the collection so that the new folder, and
		/// any other project already written, are loaded.
		/// </summary>
		private ScrText Project()
		{
			string folder = WriteProject("PRG", settings, "41MATPRG.SFM", "\\id MAT\n\\c 1\n\\v 1 A\n");
			System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "42MRKPRG.SFM"), "\\id MRK\n\\c 1\n\\v 1 B\n");
			ScrTextCollection.Initialize(projectsFolder, false);
			return ScrTextCollection.Get("PRG");
		}

		[Test]
		public void PrioritiesAreKeptAndTheOtherBooksAreUnprioritized()
		{
			ScrText scrText = Project();
			TranslationPriorities priorities = TranslationPriorities.Get(scrText);
			using (priorities.UpdateLock())
			{
				var first = new TranslationPriority();
				first.Names["en"] = "Gospel";
				first.BookPriorities.Add(new BookPriority(41, "1-3"));
				priorities.AllPriorities.Add(first);
			}

			TranslationPriorities reread = TranslationPriorities.Get(scrText);
			Assert.That(reread.AllPriorities[0].DisplayName, Is.EqualTo("Gospel"));
			Assert.That(reread.AllPriorities[0].BookPriorities[0].SelectedChapters, Is.EqualTo("1-3"));
			// MRK is prioritized only in part, so it still counts as unprioritized.
			Assert.That(reread.UnprioritizedBooks.BookPriorities.ConvertAll(b => b.BookNum), Is.EqualTo(new[] { 40, 41 }));
		}

		[Test]
		public void BooksMovedOutOfAGroupAndBackKeepTheirOrder()
		{
			ScrText scrText = Project();
			TranslationPriorities priorities = TranslationPriorities.Get(scrText);
			var gospels = new TranslationPriority();
			gospels.Names["en"] = "Gospels";
			gospels.BookPriorities.AddRange(new[] { new BookPriority(40), new BookPriority(41), new BookPriority(42) });
			priorities.AllPriorities.Add(gospels);

			Assert.That(priorities.CreateSingleBookGroups(0, 2, 1, 1), Is.EqualTo(new[] { 1 }));
			Assert.That(priorities.AllPriorities[1].IsSingleBookGroup, Is.True);
			// After moving back, only one group remains, and the reread below shows MAT, MRK and
			// LUK in their first order.
			Assert.That(priorities.MoveSingleGroupsIntoGroup(1, 1, -1), Is.EqualTo(new[] { 2 }));
			Assert.That(priorities.AllPriorities.Count, Is.EqualTo(1));
			// Limiting the first book to chapters 2 and 3 makes it print as "MAT 2-3", while
			// whole-book entries print without chapters.
			priorities.UpdateChaptersForBook(0, 0, gospels.BookPriorities[0], new System.Collections.Generic.List<int> { 2, 3 });

			var reread = TranslationPriorities.Get(scrText).AllPriorities[0].BookPriorities;
			Assert.That(reread.ConvertAll(b => b.ToString()), Is.EqualTo(new[] { "MAT 2-3", "MRK", "LUK" }));
			var assigned = new System.Collections.Generic.HashSet<int> { 41001 };
			// Converting MRK with 41001 in the assigned set gives a chapter selection that starts
			// at 2.
			Assert.That(reread[1].Convert(scrText.Settings.Versification, scrText.Settings.Versification, assigned).SelectedChapters,
				Does.StartWith("2-"));
		}

		[Test]
		public void TaskWaitingForALaterStageIsMendedAndReported()
		{
			ScrText scrText = Project();
			ProjectProgressInfo progress = scrText.Progress;
			Stage drafting = progress.AddStage();
			Stage checking = progress.AddStage();
			drafting.AddTask(new Task(TaskType.ManualByChapter, "draft", "Draft", "en") { Availability = AvailabilityType.WhenBookStarts });
			// The check task names its own stage as its prerequisite. FixTaskAvailability points
			// it at the drafting stage and reports this as an error, and a second call finds
			// nothing to mend and returns false.
			checking.AddTask(new Task(TaskType.ManualByChapter, "check", "Check", "en") { PrerequisiteStageId = checking.Id });

			Assert.That(progress.FixTaskAvailability(out bool isError), Is.True);
			Assert.That(isError, Is.True);
			Assert.That(((Task)progress.GetTask("check")).PrerequisiteStageId, Is.EqualTo(drafting.Id));
			Assert.That(progress.FixTaskAvailability(out isError), Is.False);
		}

		[Test]
		public void BackTranslationChecksOfAnUpdatedPlanPointAtTheProjectsBackTranslation()
		{
			// PBT is written before Project(), whose Initialize loads both folders; its
			// TranslationInfo names PRG, so the empty Details are filled with PBT's name and id
			// joined by a bar.
			WriteProject("PBT", "<ScriptureText><Name>PBT</Name><Guid>00bb</Guid><TranslationInfo>BackTranslation:PRG:00aa</TranslationInfo></ScriptureText>",
				"41MATPBT.SFM", "\\id MAT\n");
			ProjectProgressInfo progress = Project().Progress;
			var check = new Check(TaskType.BackTranslationStatus, "bt", "BT", "en") { Details = "" };
			progress.AddStage().AddTask(check);

			progress.Data.CheckBackTranslationChecks(progress.ScrText);
			Assert.That(check.Details, Is.EqualTo("PBT|00bb"));
		}

		[Test]
		public void BackupOfTheProgressIsFoundByItsDateAndReadBack()
		{
			ProjectProgressInfo progress = Project().Progress;
			var draft = new Task(TaskType.ManualByChapter, "draft", "Draft", "en");
			progress.AddStage().AddTask(draft);
			draft.SetCompleteStatus(40, 1, true, "Ann");
			// CreateBackup writes a ProjectProgress.*.xml file in the project folder.
			// GetDateFromFileName parses that file's name, and ReadBackupFile rebuilds the
			// completion data from it.
			progress.CreateBackup();

			string backup = System.IO.Directory.GetFiles(progress.ScrText.Directory, "ProjectProgress.*.xml")[0];
			Assert.That(ProjectProgressUtils.GetDateFromFileName(backup).Success, Is.True);
			var reread = new ReadOnlyProjectProgressInfo(progress.ScrText, ProjectProgressData.ReadBackupFile(backup));
			Assert.That(((Task)reread.GetTask("draft")).IsComplete(40, 1), Is.True);
		}

		[Test]
		public void BookCountsStagesCompleteInOrder()
		{
			ProjectProgressInfo progress = Project().Progress;
			// With no plan no book is complete (the permissions grid would lock every chapter).
			Assert.That(progress.IsCompleteAtAllStages(40) || progress.IsCompleteAtAllStages(40, 1), Is.False);
			// Draft is the first stage and review the second; book 41 has only its second stage
			// done.
			progress.Data.PlannedBooks = new SIL.Scripture.BookSet(40, 41);
			var draft = new Task(TaskType.ManualByBook, "draft", "Draft", "en");
			var review = new Task(TaskType.ManualByBook, "review", "Review", "en");
			progress.AddStage().AddTask(draft);
			progress.AddStage().AddTask(review);
			draft.SetCompleteStatus(40, true);
			review.SetCompleteStatus(41, true);

			Assert.That(progress.NumberOfStagesCompleted(40), Is.EqualTo(1));
			// A later stage done counts for nothing while an earlier one is not.
			Assert.That(progress.NumberOfStagesCompleted(41), Is.EqualTo(0));
			Assert.That(progress.GetBooksCompletedAtStage(1).SelectedBookNumbers, Is.EqualTo(new[] { 40 }));
			Assert.That(progress.IsCompleteAtAllStages(40), Is.False);
			review.SetCompleteStatus(40, true);
			// Once review is also done for book 40, both the book and its chapter 1 count as
			// complete at all stages.
			Assert.That(progress.IsCompleteAtAllStages(40) && progress.IsCompleteAtAllStages(40, 1), Is.True);
		}
	}
}

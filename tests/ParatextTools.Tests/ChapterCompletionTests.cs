/*
 * Checks how ChapterCompletionHelper picks the next chapter to mark complete from a user's
 * assignment, and that cloning a Stage copies its tasks deeply.
 */
using NUnit.Framework;
using Paratext.Base.ProjectProgress;
using Paratext.Data.ProjectProgress;
using Paratext.ProjectProgress;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class ChapterCompletionTests
	{
		[Test]
		public void NextChapterMarkedCompleteIsTheFirstOpenOneTheUserMayMark()
		{
			var task = new Task(TaskType.ManualByChapter, "draft", "Draft", "en");
			task.SetCompleteStatus(40, 2, true, "Ann");
			var mine = new ChapterAssignment("Ann", new[] { 2, 3, 4 });
			var helper = new ChapterCompletionHelper(40, 4, task, mine, new ChapterAssignment("Ann", new[] { 2, 3, 4 }));

			// Chapter 2 is already complete, so the first open assigned chapter is 3, which
			// AddNextChapter then marks complete.
			Assert.That(helper.AddNextChapter(), Is.EqualTo(3));
			Assert.That(helper.GetChapterStatus(3), Is.EqualTo(ChapterStatus.Complete));
			// Chapter 1 is not in the assignment, so it is shown disabled as well as not complete.
			Assert.That(helper.GetChapterStatus(1), Is.EqualTo(ChapterStatus.NotComplete | ChapterStatus.Disabled));
			Assert.That(task.HasAssignments, Is.False);

			var stage = new Stage("s1");
			stage.AddTask(task);
			var copy = (Stage)stage.Clone();
			Assert.That(copy.DeepEquals(stage), Is.True);
			// Changing the copy's task must leave the original task unchanged.
			copy.Tasks[0].SetCompleteStatus(40, 4, true);
			Assert.That(copy.DeepEquals(stage), Is.False);
			Assert.That(stage.Tasks[0].IsComplete(40, 4), Is.False);
		}
	}
}

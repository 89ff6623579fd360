/*
 * Builds a drafting stage and task in a project's progress data, marks a chapter complete and
 * reads the data back through a new ProjectProgressInfo. It then checks which users tasks may be
 * assigned to, before and after a permissions file is written.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectProgress;

namespace ParatextData.Notes.Tests
{
	[TestFixture]
	public class ProjectProgressTests : TestProjectBase
	{
		[Test]
		public void TaskMarkedCompleteIsKeptInTheProgressData()
		{
			var progress = new ProjectProgressInfo(scrText);
			Task drafting;
			// Changes to the progress data are made inside UpdateLock blocks, and the completion
			// is recorded in a second block of its own.
			using (progress.UpdateLock())
			{
				Stage stage = progress.AddStage();
				stage.Names["en"] = "Drafting";
				drafting = new Task(TaskType.ManualByChapter, "draft", "Draft", "en");
				stage.AddTask(drafting);
				// Ann is given chapters 1 and 2 of Matthew.
				drafting.GetOrCreateBookAssignments(40).SetChapterAssignment("Ann", new[] { 1, 2 });
			}
			using (progress.UpdateLock())
				drafting.SetCompleteStatus(40, 1, true, "Ann");

			var reread = new ProjectProgressInfo(scrText);
			var task = (Task)reread.GetTask("draft");
			task.GetStatus(40, 1, out string user, out DateTimeOffset date, out bool complete);
			Assert.That(complete, Is.True);
			Assert.That(user, Is.EqualTo("Ann"));
			Assert.That(task.IsComplete(40, 2), Is.False);
			// Chapter 2 is not done and reads as Partial, and from 2 it is the next chapter to
			// complete.
			Assert.That(task.GetCompleteStatus(40, 2), Is.EqualTo(TaskCompleteStatus.Partial));
			ChapterAssignment assignment = task.GetChapterAssignment(new BookPriority(40), "Ann", 2);
			Assert.That(task.FindNextChapterToComplete(new BookPriority(40), 2, assignment), Is.EqualTo(2));
			Assert.That(reread.GetStageFromTaskId("draft").BestName, Is.EqualTo("Drafting"));

			// the users tasks can be assigned to are the project's (its user when it lists none), whether they wrote notes or not
			Assert.That(CommentThread.GetAssignToUsers(scrText), Is.EqualTo(new[] { scrText.User.Name }));
			System.IO.File.WriteAllText(System.IO.Path.Combine(scrText.Directory, Paratext.Data.Users.PermissionManager.FileName),
				"<ProjectUserAccess><User UserName='Ann' Role='Translator'/><User UserName='Obs' Role='Observer'/></ProjectUserAccess>");
			scrText.Reload();
			// With the flag true the team entry comes first and the observer is left out, while
			// Ann, a translator, remains.
			Assert.That(CommentThread.GetAssignToUsers(scrText, true), Is.EqualTo(new[] { CommentThread.TeamUser, "Ann" }));
		}
	}
}

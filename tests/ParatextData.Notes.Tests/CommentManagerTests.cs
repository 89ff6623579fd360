/*
 * Exercises a project's note threads through CommentManager: threads are created, comments added
 * and saved, then read back after RemoveCommentManager drops the cached manager so the next Get
 * reads from disk. Other tests read a notes file written by hand and list threads with and without
 * deleted ones. They also turn a book-name reference into a link and save deletions while a lock
 * on the whole project is held.
 */
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using SIL.Scripture;

namespace ParatextData.Notes.Tests
{
	[TestFixture]
	public class CommentManagerTests : TestProjectBase
	{
		[Test]
		public void ThreadIsSavedAndReadBackWithItsStatus()
		{
			CommentManager manager = CommentManager.Get(scrText);
			CommentThread thread = manager.CreateThread(scrText, new ScriptureSelection(new VerseRef(40, 1, 1), "One", 7),
				NoteStatus.Todo, "Ann");
			Comment first = thread.Comments[0];
			first.AddTextToContent("Check this word");
			// The content is filled in before the comment is added, so the saved comment carries
			// it.
			manager.AddComment(first);
			// not assigned: empty (project health groups notes by it, the notes lists sort by it)
			Assert.That(manager.FindThread(thread.Id).AssignedUser, Is.EqualTo(""));
			Comment reply = manager.FindThread(thread.Id).AddNewComment("Bob");
			// Each reply is dated a minute after the one before, which keeps the order Ann, Bob,
			// Ann.
			reply.DateTime = first.DateTime.AddMinutes(1);
			reply.Status = NoteStatus.Resolved;
			reply.AssignedUser = "Ann";
			manager.AddComment(reply);
			Comment laterReply = thread.AddNewComment("Ann");
			laterReply.DateTime = first.DateTime.AddMinutes(2);
			manager.AddComment(laterReply);
			// laterReply sets no status, and the thread keeps Resolved from Bob's reply.
			Assert.That(manager.FindThread(thread.Id).Status, Is.EqualTo(NoteStatus.Resolved));
			manager.Save();

			Assert.That(CommentManager.UsersWithComments(scrText), Is.EquivalentTo(new[] { "Ann", "Bob" }));
			CommentManager.RemoveCommentManager(scrText);
			CommentThread read = CommentManager.Get(scrText).FindThread(thread.Id);

			Assert.That(read.Comments.Select(c => c.User), Is.EqualTo(new[] { "Ann", "Bob", "Ann" }));
			Assert.That(read.Status, Is.EqualTo(NoteStatus.Resolved));
			Assert.That(read.AssignedUser, Is.EqualTo("Ann"));
			Assert.That(read.Comments[0].Text, Is.EqualTo("Check this word"));
			Assert.That(read.ScriptureSelection.SelectedText, Is.EqualTo("One"));
			Assert.That(read.VerseRef, Is.EqualTo(new VerseRef(40, 1, 1)));
			// The only thread is resolved, so no active thread is found.
			Assert.That(CommentManager.Get(scrText).FindThreads(activeOnly: true), Is.Empty);
		}

		[Test]
		public void ReplyToUserOfAMigratedNotesFileIsRead()
		{
			// as the migration of project comments (MigrateComments) writes a legacy "replyto" field
			System.IO.File.WriteAllText(System.IO.Path.Combine(scrText.Directory, "Notes_Ann.xml"),
				"<CommentList><Comment Thread='t1' User='Ann' Date='2020-01-01T00:00:00Z' VerseRef='MAT 1:1' Language=''>" +
				"<ReplyTo>Bob</ReplyTo><Contents><p>Bob?</p></Contents></Comment></CommentList>");

			// The ReplyTo element of the stored comment becomes the thread's ReplyToUser.
			Assert.That(CommentManager.Get(scrText).FindThread("t1").ReplyToUser, Is.EqualTo("Bob"));
		}

		[Test]
		public void ThreadListsOfTheNotesToolsKeepResolvedNotesButNotDeletedOnes()
		{
			CommentManager manager = CommentManager.Get(scrText);
			var selection = new ScriptureSelection(new VerseRef(40, 1, 1), "One", 7);
			CommentThread resolved = manager.CreateThread(scrText, selection, NoteStatus.Resolved, "Ann");
			manager.AddComment(resolved.Comments[0]);
			CommentThread deleted = manager.CreateThread(scrText, selection, NoteStatus.Todo, "Ann");
			// Marking the comment deleted before it is added makes this thread a deleted one.
			deleted.Comments[0].Deleted = true;
			manager.AddComment(deleted.Comments[0]);

			// project health counts the resolved notes among these, the notes filter lists their tags
			Assert.That(manager.FindThreads(false, false).Select(t => t.Id), Is.EqualTo(new[] { resolved.Id }));
			// With the first argument true, the deleted thread is listed as well.
			Assert.That(manager.FindThreads(true, false), Has.Count.EqualTo(2));
		}

		[Test]
		public void ReferenceWithTheProjectsShortBookNameBecomesALink()
		{
			System.IO.File.WriteAllText(System.IO.Path.Combine(scrText.Directory, "BookNames.xml"),
				"<BookNames><book code='MAT' abbr='Mt' short='Mateo' long='El Evangelio de Mateo'/></BookNames>");
			// Initialize runs after BookNames.xml is rewritten, so the helper knows Mateo as the
			// short name of MAT.
			Paratext.Base.ProjectComments.ScriptureLinksHelper.Initialize(new[] { scrText });

			// The short name Mateo in the text is matched and the reference is wrapped in a goto:
			// link.
			Assert.That(Paratext.Base.ProjectComments.ScriptureLinksHelper.CreateScriptureLinks(scrText, "MAT 1:1", "t1", "see Mateo 1:1"),
				Does.StartWith("see <a href=\"goto:MAT 1:1"));
		}

		[Test]
		public void NotesAreSavedUnderALockOfTheWholeProject()
		{
			CommentManager manager = CommentManager.Get(scrText);
			manager.AddComment(new Comment("Ann") { Type = NoteType.Conflict, VerseRefStr = "MAT 1:1" });
			manager.Save();

			// as the main window deletes all conflict notes
			WriteLock projectLock = WriteLockManager.Default.ObtainLock(WriteScope.EntireProject(scrText), "");
			manager.RemoveComments(c => c.Type == NoteType.Conflict);
			manager.SaveUser("Ann");
			projectLock.ReleaseAndNotify();

			// Dropping the cached manager makes the check read what SaveUser wrote.
			CommentManager.RemoveCommentManager(scrText);
			Assert.That(CommentManager.Get(scrText).FindThreads(), Is.Empty);
		}
	}
}

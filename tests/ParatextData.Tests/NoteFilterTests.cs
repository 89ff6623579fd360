/*
 * Builds a compound note filter from text, status and assigned-user settings, the way a defined
 * filter stores them, and applies it through ThreadFilterSelectionAdapter. The two threads sit on
 * MAT 1:1 and differ only in text and status.
 */
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.Filters;
using SIL.Scripture;

namespace ParatextData.Tests
{
	[TestFixture]
	public class NoteFilterTests : ProjectFolderTestBase
	{
		[Test]
		public void DefinedNoteFilterAcceptsTheMatchingThreadsAndIsKept()
		{
			WriteProject("NTS", "<ScriptureText><Name>NTS</Name><Guid>00bb</Guid><FileNamePostPart>NTS.SFM</FileNamePostPart></ScriptureText>",
				"41MATNTS.SFM", "\\id MAT\n\\c 1\n\\v 1 One\n");
			ScrTextCollection.Initialize(projectsFolder, false);
			ScrText scrText = ScrTextCollection.Get("NTS");
			CommentManager manager = CommentManager.Get(scrText);
			CommentThread open = NewThread(manager, scrText, "Ann", "Check this word", NoteStatus.Todo, "Bob");
			CommentThread resolved = NewThread(manager, scrText, "Ann", "Another word", NoteStatus.Resolved, "Bob");

			// As the define filter dialog builds it: note text, status and assigned user.
			var defined = new CustomCompoundFilter { Description = "Bob's open" };
			// The search text is upper case while the note says "word", so the open thread is
			// accepted only if the text match ignores case.
			defined.Settings.Add(new FilterSetting("findText", "WORD"));
			defined.Settings.Add(new FilterSetting("status", StatusFilter.StatusTypes.Unresolved.ToString()));
			defined.Settings.Add(ThreadFilterSelectionAdapter.CreateUserSetting(UserFilter.UserActionType.Equal, new[] { "Bob" }));
			var adapter = new ThreadFilterSelectionAdapter(new[] { scrText }, null);
			adapter.CustomCompoundFilter = defined;

			Assert.That(adapter.Accept(open), Is.True);
			// The resolved thread matches the text and the user, so only the Unresolved status
			// setting can reject it.
			Assert.That(adapter.Accept(resolved), Is.False);
			Assert.That(adapter.CustomCompoundFilter.Settings, Is.EquivalentTo(defined.Settings));
		}

		/// <summary>
		/// Creates a thread on "One" at MAT 1:1, fills its first comment with text and an assigned
		/// user, adds that comment through the manager, and returns the thread as the manager now
		/// holds it.
		/// </summary>
		private static CommentThread NewThread(CommentManager manager, ScrText scrText, string user, string text, PtxUtils.Enum<NoteStatus> status, string assigned)
		{
			CommentThread thread = manager.CreateThread(scrText, new ScriptureSelection(new VerseRef(40, 1, 1), "One", 7), status, user);
			Comment comment = thread.Comments[0];
			comment.AddTextToContent(text);
			comment.AssignedUser = assigned;
			manager.AddComment(comment);
			return manager.FindThread(thread.Id);
		}
	}
}

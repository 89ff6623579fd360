/*
 * Exercises a two-way exchange of one project through a Mercurial server folder. The project is
 * shared once; then a second clone edits and pushes the book, notes, term renderings, spelling
 * status, progress plan and user list, while this copy commits its own edit to verse 1. After
 * ShareChanges, this copy's cached data must show what was received, the book must hold both
 * edits, and the local tip must equal the server's. A last round, where both sides change verse 2,
 * checks that this copy's text is kept and the other text survives only in a single conflict note.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectProgress;
using Paratext.Data.Repository;
using Paratext.Data.Terms;
using Paratext.Data.Users;
using SIL.Scripture;

namespace ParatextData.Notes.Tests
{
	/// <summary>Needs Mercurial ("hg", Debian package mercurial).</summary>
	[TestFixture]
	public class SendReceiveTests : TestProjectBase
	{
		[Test]
		public void CommitThenSendReceiveMergesChangesOfAnotherRepository()
		{
			// The book is overwritten with three verses before the versioned text is fetched, so
			// the first shared revision already holds the verse 3 that the other clone changes
			// later.
			string book = Path.Combine(scrText.Directory, "41MATABC.SFM");
			File.WriteAllText(book, "\\id MAT\n\\c 1\n\\v 1 One\n\\v 2 Two\n\\v 3 Three\n");
			VersionedText text = VersioningManager.Get(scrText);
			// The server is a folder inside the temporary projects folder, so the TearDown of the
			// base class removes it with everything else.
			var source = new InternetSharedRepositorySource(new ParatextUser("Ann"), Path.Combine(projectsFolder, "server"));
			var project = SharingLogic.CreateSharedProject(scrText.Guid, scrText.Name, source,
				new[] { source.CreateRepository(scrText) });
			List<SendReceiveResult> results;
			// This first share uploads the starting revision. The lambda builds the failure
			// message only when the assertion fails, reading the first result's error.
			Assert.That(SharingLogic.ShareChanges(new List<SharedProject> { project }, source, out results), Is.True, () => "" + results[0].Error);

			// another user's copy of the project changes verse 3 and sends it
			string other = Path.Combine(projectsFolder, "other");
			// The other copy is cloned from the server repository, so its history starts at the
			// revision just shared.
			string serverRepo = source.GetHgUri(project.Repository);
			Hg.Default.Clone(serverRepo, other);
			File.WriteAllText(Path.Combine(other, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 One\n\\v 2 Two\n\\v 3 Trois\n");
			File.WriteAllText(Path.Combine(other, "Notes_Bob.xml"), "<CommentList><Comment Thread='b0b' User='Bob' VerseRef='MAT 1:3' " +
				"Date='2026-01-01T00:00:00+00:00'><Contents><p>Trois?</p></Contents></Comment></CommentList>");
			File.WriteAllText(Path.Combine(other, "TermRenderings.xml"),
				"<TermRenderingsList><TermRendering Id='Abraham'><Renderings>Abram</Renderings></TermRendering></TermRenderingsList>");
			File.WriteAllText(Path.Combine(other, "SpellingStatus.xml"), "<SpellingStatus><Status Word='trois' State='Correct'/></SpellingStatus>");
			// Planning book 40 in the other copy lets the later IsSelected(40) checks tell whether
			// the plan was read again after the receive.
			new ProjectProgressData { PlannedBooks = new BookSet(40) }.SetXml(Path.Combine(other, ProjectProgressInfo.FileName));
			File.WriteAllText(Path.Combine(other, PermissionManager.FileName), "<ProjectUserAccess><User UserName='Bob' Role='Translator'/></ProjectUserAccess>");
			// Commit must succeed, or Push would send nothing new and the receive checks below
			// would fail for an unrelated reason.
			Assert.That(Hg.Default.Commit(other, "Bob", "verse 3"), Is.True);
			Hg.Default.Push(other, serverRepo);

			// this copy changes verse 1, commits, then sends and receives
			File.WriteAllText(book, "\\id MAT\n\\c 1\n\\v 1 Un\n\\v 2 Two\n\\v 3 Three\n");
			// Committing locally first leaves two heads to merge, one here and one on the server,
			// which is why a revision with two parents is expected after sharing.
			Assert.That(text.Commit("verse 1"), Is.True);
			Assert.That(text.HasUncommittedChanges, Is.False);
			// These checks run before sharing and prove that none of the other copy's data has
			// arrived yet, so the matching checks afterwards can only pass through the receive.
			Assert.That(scrText.Parser.GetVerseText(new VerseRef("MAT 1:3")), Is.EqualTo("Three"));
			Assert.That(CommentManager.Get(scrText).FindThread("b0b"), Is.Null);
			// Both parts must be false: there is no rendering for Abraham and the permissions list
			// no users at all.
			Assert.That(TermRenderings.GetTermRenderings(scrText).HasRendering("Abraham") || scrText.Permissions.Users.Any(), Is.False);
			Assert.That(SpellingStatuses.Get(scrText).GetSpellingStatus("trois").State, Is.EqualTo(SpellingStates.Unknown));
			Assert.That(scrText.Progress.PlannedBooks.IsSelected(40), Is.False);
			Assert.That(SharingLogic.ShareChanges(new List<SharedProject> { project }, source, out results), Is.True, () => "" + results[0].Error);
			Assert.That(scrText.Parser.GetVerseText(new VerseRef("MAT 1:3")), Is.EqualTo("Trois"), "the text received is read again");
			Assert.That(CommentManager.Get(scrText).FindThread("b0b").Comments[0].Text, Is.EqualTo("Trois?"), "and the notes");
			Assert.That(TermRenderings.GetTermRenderings(scrText).HasRendering("Abraham"), Is.True, "and the renderings");
			Assert.That(SpellingStatuses.Get(scrText).GetSpellingStatus("trois").State, Is.EqualTo(SpellingStates.Correct), "and the spelling");
			Assert.That(scrText.Permissions.GetRole("Bob"), Is.EqualTo(UserRoles.Translator), "and the users");
			Assert.That(scrText.Progress.PlannedBooks.IsSelected(40), Is.True, "and the plan");

			// The one revision received is the other copy's single commit, and an empty
			// MergeMessages means the edits to verse 1 and verse 3 merged without conflict into
			// the combined text below.
			Assert.That(results[0].RevisionsReceived, Has.Length.EqualTo(1));
			Assert.That(results[0].MergeMessages, Is.Empty);
			Assert.That(File.ReadAllText(book), Is.EqualTo("\\id MAT\n\\c 1\n\\v 1 Un\n\\v 2 Two\n\\v 3 Trois\n"));
			// Equal tips show that the merge result was pushed back to the server, and the first
			// entry of the project's revision collection has two parents.
			Assert.That(Hg.Default.GetTipId(serverRepo), Is.EqualTo(Hg.Default.GetTipId(text.Repository)));
			Assert.That(HgRevisionCollection.Get(scrText)[0].ParentRevNumbers, Has.Count.EqualTo(2));

			// both change verse 2: this side's text is kept and a conflict note tells of the other
			Hg.Default.Pull(other, serverRepo);
			// Updating to tip moves the other clone's working copy onto the merged revision, so
			// its next edit builds on "Un" and "Trois".
			Hg.Default.Update(other, "tip");
			File.WriteAllText(Path.Combine(other, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 Un\n\\v 2 Deux\n\\v 3 Trois\n");
			Hg.Default.Commit(other, "Bob", "verse 2");
			Hg.Default.Push(other, serverRepo);
			// Unlike the verse 1 edit, this change is not committed by the test before sharing.
			File.WriteAllText(book, "\\id MAT\n\\c 1\n\\v 1 Un\n\\v 2 Dos\n\\v 3 Trois\n");
			Assert.That(SharingLogic.ShareChanges(new List<SharedProject> { project }, source, out results), Is.True);

			Assert.That(File.ReadAllText(book), Does.Contain("Dos").And.Not.Contain("Deux"));
			// Exactly one merge message is expected, and exactly one note of type Conflict, whose
			// first comment carries the other side's "Deux".
			Assert.That(results[0].MergeMessages, Has.Count.EqualTo(1));
			Assert.That(CommentManager.Get(scrText).FindThreads(t => t.Type == NoteType.Conflict).Single().Comments[0].Text,
				Does.Contain("Deux"));
		}
	}
}

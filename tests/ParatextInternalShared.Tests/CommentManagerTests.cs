/*
 * Holds two tests of project notes, each on a fresh project in a temporary folder that is removed
 * afterwards. The first creates a note on verse 2 in a book whose text bridges verses 2-3. It
 * tells the ParatextCommentManager which references are shown and checks that the note is listed
 * under the bridge and not under verse 1. The second makes a note on a Major-list term and checks
 * that an unresolved-discussion filter accepts that term and rejects a term with no note.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.ProjectComments;
using Paratext.InternalShared.ProjectComments;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using SIL.Scripture;

namespace ParatextInternalShared.Tests
{
	[TestFixture]
	public class CommentManagerTests
	{
		[Test]
		public void NotesManager_ListsThreadsOfShownVerse()
		{
			string projectsFolder = Path.Combine(Path.GetTempPath(), "CommentManagerTests-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projectsFolder, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00cd</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 One\n\\v 2-3 Two three\n");
			try
			{
				ScrTextCollection.Initialize(projectsFolder, false);
				ScrText scrText = ScrTextCollection.Get("ABC");
				ParatextCommentManager manager = ParatextCommentManager.Get(scrText);
				// The note is anchored at verse 2 alone, at offset 4 of "Two three", while the
				// text only has the bridge 2-3; the manager has to match the one to the other.
				CommentThread thread = manager.Manager.CreateThread(scrText,
					new ScriptureSelection(new VerseRef(40, 1, 2, scrText.Settings.Versification), "three", 4), NoteStatus.Todo, "Ann");
				manager.AddComment(thread.Comments[0]);

				// The text shows verse 2 inside the bridge 2-3: the note is listed there
				var shown = new List<VerseRef> { new VerseRef("MAT 1:1", scrText.Settings.Versification),
					new VerseRef("MAT 1:2-3", scrText.Settings.Versification) };
				// AssignVerses must run before the lookups below, because HasCommentForVerse and
				// GetAnnotations answer for the references given here.
				manager.AssignVerses(shown);

				Assert.That(manager.HasCommentForVerse(shown[0]), Is.False);
				// Exactly one annotation is expected for the bridge, and it must carry the thread
				// just created.
				Assert.That(manager.GetAnnotations(shown[1]).Cast<CommentAnnotation>().Select(a => a.Thread.Id),
					Is.EqualTo(new[] { thread.Id }));
				ParatextCommentManager.RemoveCommentManager(scrText);
			}
			finally
			{
				Directory.Delete(projectsFolder, true);
			}
		}

		[Test]
		public void TermsNotesFilter_FindsTheOpenNoteOfATerm()
		{
			string projectsFolder = Path.Combine(Path.GetTempPath(), "CommentManagerTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projectsFolder, "ABC"));
			// This project has no book files, since the terms test needs only its settings and its
			// notes.
			File.WriteAllText(Path.Combine(projectsFolder, "ABC", "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00ce</Guid></ScriptureText>");
			try
			{
				ScrTextCollection.Initialize(projectsFolder, false);
				ScrText scrText = ScrTextCollection.Get("ABC");
				// The same list instance is used both to create the note and to set up the filter,
				// so Get returns the same terms in both places.
				BiblicalTerms list = BiblicalTerms.GetBiblicalTerms(new BiblicalTermsInfo(BiblicalTermsListType.Major));
				CommentManager manager = CommentManager.Get(scrText);
				// The thread made for the term only counts once its first comment is added to the
				// manager.
				manager.AddComment(manager.CreateBiblicalTermNote(list.Get("βασιλεύς")).Comments[0]);

				var filter = new UnresolvedDiscussionNotesFilter();
				filter.Initialize(scrText, null, null, list);
				Assert.That(filter.Accept(list.Get("βασιλεύς")), Is.True);
				// A term without a note must be rejected, which shows the filter is not simply
				// accepting every term.
				Assert.That(filter.Accept(list.Get("מֶלֶךְ")), Is.False);
			}
			finally
			{
				Directory.Delete(projectsFolder, true);
			}
		}
	}
}

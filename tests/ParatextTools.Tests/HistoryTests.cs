/*
 * Tests project history on a versioned copy of ABC, whose Matthew has 1:1, 1:2 and 2:1. Each test
 * gets the project's VersionedText from VersioningManager before rewriting the book file, then
 * commits. The revisions are read back through HgRevisionCollection, the revision list's HTML and
 * the commit dialog. Other tests restore the history window from a memento and show a Study Bible
 * addition in the verse log.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.Data.StudyBible;
using Paratext.Repository;
using Paratext.Repository.Filters;
using Paratext.StudyBibleTools;
using PtxUtils.Progress;
using PtxUtils.UI.Progress;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	/// <summary>Project history list and Study Bible verse log; needs Mercurial ("hg").</summary>
	[TestFixture]
	public class HistoryTests
	{
		private string projects;
		private ScrText scrText;

		[SetUp]
		public void CreateProject()
		{
			projects = Path.Combine(Path.GetTempPath(), "hist019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00ab</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 One\n\\v 2 Two\n\\c 2\n\\v 1 Three\n");
			ScrTextCollection.Initialize(projects, false);
			scrText = ScrTextCollection.Get("ABC");
		}

		[TearDown]
		public void DeleteProject()
		{
			Directory.Delete(projects, true);
		}

		[Test]
		public void HistoryListsACommittedChangeWithTheVersesItChanged()
		{
			// Versioning is set up before the file is rewritten, so the rewrite is a change to
			// commit.
			VersionedText versionedText = VersioningManager.Get(scrText);
			// Only 1:1 ("One" becomes "Uno") and 2:1 ("Three" becomes "Tres") change; 1:2 is
			// unchanged.
			File.WriteAllText(Path.Combine(scrText.Directory, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 Uno\n\\v 2 Two\n\\c 2\n\\v 1 Tres\n");
			Assert.That(versionedText.Commit("Fixed the first verses"), Is.True);

			HgRevisionCollection revisions = HgRevisionCollection.Get(scrText, true);
			// The filter matches text in the commit comment, so only the newest revision, at index
			// 0, is kept.
			var filter = new RevisionsFilterSelectionAdapter(scrText) { FilterText = "first verses" };
			HgRevisionCollection filtered = revisions.FilterRevisions(filter);
			Assert.That(filtered.Select(r => r.Id), Is.EqualTo(new[] { revisions[0].Id }));

			using (var list = new RevisionsControl())
			{
				// The helper is given every revision id, so expanding all shows each revision's
				// details, including its MAT book link.
				list.CollapsableItemsHelper = new CollapsibleItemsHelper(null, () => revisions.Select(r => r.Id));
				list.Setup(revisions, true);
				list.CollapsableItemsHelper.ExpandCollapseAll(true);
				string html = list.CreateHtml();
				Assert.That(html, Does.Contain("Fixed the first verses").And.Contain(">MAT</a>"));
			}
			// Changes 1:1 and 2:1 give status Modified, chapters "1-2" and 2 verses changed.
			BookChanges changes = revisions.GetSummaryFor(revisions[0]).GetChangesForBook(40);
			Assert.That(new object[] { changes.Status, changes.ChapterChangedString, changes.TotalVersesChanged },
				Is.EqualTo(new object[] { Hg.FileStatus.Modified, "1-2", 2 }));
		}

		[Test]
		public void HistoryWindowRestoresItsProjectFromALayout()
		{
			using (var form = new HistorySummaryForm())
			{
				form.RestoreMemento(new HistorySummaryFormMemento { ScrTextId = scrText.Guid, ScrTextName = "ABC" }, new VerseRef("MAT 1:1"));
				Assert.That(form.ScriptureText, Is.SameAs(scrText));
			}
		}

		[Test]
		public void MarkPointInHistoryCommitsTheCommentTyped()
		{
			VersioningManager.Get(scrText);
			File.WriteAllText(Path.Combine(scrText.Directory, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 Uno\n");
			// ShowForm blocks until the dialog closes, so the timer polls every 200 ms to find it.
			// Stopping the timer first means the dialog is answered only once, and setting
			// DialogResult closes it.
			using (var timer = new Timer { Interval = 200, Enabled = true })
			{
				timer.Tick += (s, e) =>
				{
					CommitChangesForm form = Application.OpenForms.OfType<CommitChangesForm>().FirstOrDefault();
					if (form == null)
						return;
					timer.Stop();
					form.CommentText = "Checked chapter one";
					form.DialogResult = DialogResult.OK;
				};
				CommitChangesForm.ShowForm(scrText);
			}
			// The commit made by the dialog is now the repository tip.
			Assert.That(Hg.Default.GetRevision(scrText.Directory, "tip").Summary.Comment, Is.EqualTo("Checked chapter one"));
		}

		[Test]
		public void VerseLogShowsAStudyBibleAdditionAddedToTheVerse()
		{
			ScrText additions;
			using (var form = new StudyBibleForm(scrText))
				additions = form.CreateProject("ABCSB", "ABC Study Bible");
			// An empty additions file exists before versioning is set up and before the first
			// addition is saved.
			additions.FileManager.WriteAllText("StudyBibleAdditions.xml", "<StudyBibleAdditions/>");
			VersionedText versionedText = VersioningManager.Get(additions);
			// The addition inserts a footnote's USFM, attached to the word "One" in MAT 1:1.
			var note = new UsfmModify { Type = ModificationType.AddUsfm };
			note.Attachment.Type = AttachmentType.Word;
			note.Attachment.VerseRefStr = "MAT 1:1";
			note.Attachment.SelectedText = "One";
			note.SetUsfmContent("\\f + \\ft a note\\f*", null, 40, false);
			additions.StudyBibleOperations.AddAddition(note);
			// The additions are saved and committed, so the log has a revision to show for the
			// verse.
			additions.StudyBibleOperations.Save(-1, false);
			Assert.That(versionedText.Commit("Added a note"), Is.True);

			// the form is internal: made as the Tools menu makes it, searched as its Search button does; its page is
			// updated on the UI thread (this one)
			ProgressUtils.Implementation = new ProgressUtilsImpl();
			// The type is looked up by name and built with the additions project, because it
			// cannot be named in code here.
			Type formType = typeof(StudyBibleForm).Assembly.GetType("Paratext.StudyBibleTools.StudyBibleVerseLogForm");
			using (var log = (Form)Activator.CreateInstance(formType, additions))
			{
				log.Show();
				var verseRef = new VerseRef("MAT 1:1", additions.Settings.Versification);
				// The verse is stored in _verseRef before DisplayHistoryForVerse runs, as a search
				// would store it.
				formType.GetField("_verseRef").SetValue(log, verseRef);
				formType.GetMethod("DisplayHistoryForVerse").Invoke(log, new object[] { verseRef, 1 });
				// The shown log is read from the "logcontainer" element of the form's single HTML
				// editor.
				string shown = log.Controls.OfType<quavitra.HtmlEditorAdaptor>().Single().DocumentHTML.GetElementByID("logcontainer").innerHTML;
				Assert.That(shown, Does.Contain("Added: \\f + \\ft a note\\f*").And.Contain("delete,"));
			}
			ProgressUtils.ResetImplementation();
		}
	}
}

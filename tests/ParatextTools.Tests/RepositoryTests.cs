/*
 * Covers three things: Send/Receive change detection against a plain folder acting as the server,
 * migration of Study Bible additions to the newer format, and the word list reading verses of a
 * Study Bible project. Each test gets a fresh projects folder with one Matthew book. XDG_DATA_HOME
 * is pointed into that folder so that saved settings land there, and TearDown restores it.
 * Mercurial clone, commit and push simulate another user's change on the server.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.Data.StudyBible;
using Paratext.Repository;
using Paratext.StudyBibleTools;
using Paratext.WordList;
using PtxUtils;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	/// <summary>Send/Receive settings, history and Study Bible jobs; needs Mercurial ("hg").</summary>
	[TestFixture]
	public class RepositoryTests
	{
		private string projects;
		private ScrText scrText;
		/// <summary>
		/// The previous XDG_DATA_HOME value, which may be null; TearDown puts it back.
		/// </summary>
		private string dataHome;

		[SetUp]
		public void CreateProject()
		{
			projects = Path.Combine(Path.GetTempPath(), "sr019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00ab</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			// The word "two" occurs twice in this verse, so the word attachments below need a
			// duplicate index to pick one of them.
			File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 One two one two\n");
			ScrTextCollection.Initialize(projects, false);
			scrText = ScrTextCollection.Get("ABC");
			// settings (mementos) of this run only: other runs on the computer keep theirs
			dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", projects);
		}

		[TearDown]
		public void DeleteProject()
		{
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
			Directory.Delete(projects, true);
		}

		[Test]
		public void SendReceiveMementoTellsOfChangesOnTheServerSinceTheLastRun()
		{
			string server = Path.Combine(projects, "server");
			SendReceiveProjectsForm.ServerAddress = server;
			var options = new SRProjectSelectionOptions(new[] { scrText.Guid }, true, true);
			// The memento, source and shared list are rebuilt on each call, so the result reflects
			// the latest saved state. Single requires exactly one project in the list.
			Func<bool> modified = () =>
			{
				var memento = SendReceiveProjectsForm.GetMemento();
				var source = SendReceiveProjectsForm.GetCurrentSource(memento, false, out _);
				var list = SendReceiveProjectsForm.CreateSharedProjectList(source, memento, options, out _);
				return SendReceiveMementoUtils.GetModifiedStatusOfSharedProjects(list, memento, source).Single().Value;
			};
			// The first run creates the shared repository under the server folder, named ABC.
			// followed by the project guid. Right after that, nothing is modified.
			Assert.That(SendReceiveProjectsForm.PerformSendReceive(null, false, true, options), Is.True);
			Assert.That(modified(), Is.False);

			string other = Path.Combine(projects, "other"), shared = Path.Combine(server, "ABC." + scrText.Guid);
			// Cloning straight from the shared repository, committing and pushing changes the
			// server without this project's Send/Receive knowing about it.
			Hg.Default.Clone(shared, other);
			File.WriteAllText(Path.Combine(other, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 Un two\n");
			Hg.Default.Commit(other, "Bob", "verse 1");
			Hg.Default.Push(other, shared);
			// The change is detected before any new Send/Receive.
			Assert.That(modified(), Is.True);

			Assert.That(SendReceiveProjectsForm.PerformSendReceive(null, false, true, options), Is.True);
				Assert.That(modified(), Is.False);
		}
	
		/// <summary>
		/// Answers Yes to every alert without showing anything, so prompts during migration do not
		/// block the test.
		/// </summary>
		private class QuietAlert : AlertImpl
		{
			protected override AlertResult ShowInternal(IComponent owner, string text, string caption, AlertButtons buttons,
				AlertLevel level, AlertDefaultButton defaultButton, bool showInTaskbar) => AlertResult.Yes;
		}

		/// <summary>
		/// Builds an addition attached in MAT 1:1 either to a marker or to the selected text and
		/// its duplicate index.
		/// </summary>
		private static UsfmModify Addition(ModificationType type, AttachmentType attachmentType, string marker, string selected,
			uint duplicatesIndex, string usfm)
		{
			var modify = new UsfmModify { Type = type };
			modify.Attachment.Type = attachmentType;
			modify.Attachment.VerseRefStr = "MAT 1:1";
			modify.Attachment.UsfmMarker = marker;
			modify.Attachment.SelectedText = selected;
			modify.Attachment.DuplicatesIndex = duplicatesIndex;
			modify.SetUsfmContent(usfm, null, 40, false);
			return modify;
		}

		[Test]
		public void StudyBibleMigrationUpdatesTheAdditionsToTheLatestFormat()
		{
			ScrText additions;
			using (var form = new StudyBibleForm(scrText))
				additions = form.CreateProject("ABCSB", "ABC Study Bible");
			// The additions file is reset to an empty root, so only the three additions below
			// exist.
			additions.FileManager.WriteAllText("StudyBibleAdditions.xml", "<StudyBibleAdditions/>");
			StudyBibleOperations operations = additions.StudyBibleOperations;
			// Duplicate index 1 points at the second "two" of the verse.
			operations.AddAddition(Addition(ModificationType.AddUsfm, AttachmentType.Word, null, "two", 1, "\\f + \\ft note\\f*"));
			// Two paragraph additions on the same marker. After migration they are expected to be
			// joined into one.
			operations.AddAddition(Addition(ModificationType.AddParagraph, AttachmentType.Paragraph, "p", null, 0, "\\p First."));
			operations.AddAddition(Addition(ModificationType.AddParagraph, AttachmentType.Paragraph, "p", null, 0, "\\p Second."));
			operations.Save(-1, false);

			// The alert implementation is static, so it is kept here and restored in finally.
			AlertImpl alerts = Alert.Implementation;
			Alert.Implementation = new QuietAlert();
			try
			{
				// the project has a history, so the Send/Receive window is offered: it is closed
				using (var timer = new Timer { Interval = 200, Enabled = true })
				using (var form = new MigrateStudyBibleForm(additions))
				{
					timer.Tick += (s, e) => Application.OpenForms.OfType<SendReceiveProjectsForm>().FirstOrDefault()?.Close();
					form.Show();
					((Button)form.AcceptButton).PerformClick();
				}
			}
			finally
			{
				Alert.Implementation = alerts;
			}

			// Reloads what the migration wrote to disk.
			operations.Reload();
			Assert.That(operations.IsSplitFileFormat && operations.SupportsAdjacentNotes, Is.True);
			Attachment note = operations.AllAdditions.Single(a => a.Type == ModificationType.AddUsfm).Attachment;
			// The word attachment becomes a selection carried by the text before it. Before the
			// second "two" of "One two one two" the text ends in "e two one ", and the duplicate
			// index drops to 0.
			Assert.That(new object[] { note.Type, note.BeforeContext, note.DuplicatesIndex },
				Is.EqualTo(new object[] { AttachmentType.Selection, "e two one ", 0u }));
			Assert.That(operations.AllAdditions.Where(a => a.Type == ModificationType.AddParagraph).Select(a => a.UsfmContent),
				Is.EqualTo(new[] { "\\p First.\\p Second." }));
		}
	
		[Test]
		public void WordListReadsTheVersesOfStudyBibleAdditionsWithTheAdditions()
		{
			ScrText additions;
			using (var form = new StudyBibleForm(scrText))
				additions = form.CreateProject("ABCSB", "ABC Study Bible");
			additions.StudyBibleOperations.AddAddition(Addition(ModificationType.AddUsfm, AttachmentType.Word, null, "two", 1, "\\f + \\ft note\\f*"));
			additions.StudyBibleOperations.Save(-1, true);
			// The footnote's text is inserted right after the second "two", at the end of the
			// verse, with no space between them.
			Assert.That(new WordListVerseTextSource(additions).GetVerseText(new VerseRef("MAT 1:1")), Does.EndWith("one twonote"));
		}
	}
}

/*
 * Exercises the main program's tool windows one job at a time against a fresh project, ABC, whose
 * two-verse Matthew is built in SetUp and deleted in TearDown. SetUp also points XDG_DATA_HOME
 * into the temporary folder, and TearDown restores the earlier value. Reflection helpers read a
 * form's private list fields to see what it lists, and Pump runs pending messages and idle events
 * for forms that update later. The Send/Receive, revision and study-bible tests drive Mercurial
 * through Hg.Default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Checking.Spelling;
using Paratext.Data.ProjectComments;
using Paratext.Data.ProjectComments.Filters;
using Paratext.Data.Repository;
using Paratext.Data.StudyBible;
using Paratext.Data.Archiving;
using Paratext.ProjectComments;
using Paratext.Repository;
using Paratext.StudyBibleTools;
using Paratext.SubsystemInterfaces;
using Paratext.FileMenu;
using Paratext.WindowMenu;
using Paratext.Data.Feedback;
using Paratext;
using ICSharpCode.SharpZipLib.Zip;
using Paratext.ToolsMenu;
using Paratext.WordList;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	/// <summary>Jobs of the main program's tool windows; Send/Receive needs Mercurial ("hg").</summary>
	[TestFixture]
	public class ToolFormsTests
	{
		private string projects;
		private ScrText scrText;
		/// <summary>
		/// Holds the value from before the test; null if the variable was unset, in which case
		/// restoring it with null removes the variable again.
		/// </summary>
		private string dataHome;

		[SetUp]
		public void CreateProject()
		{
			// settings (mementos) of this run only: other runs on the computer keep theirs
			dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			projects = Path.Combine(Path.GetTempPath(), "forms019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00ab</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			// The words One, two and three are what the word-list, notes and comparison tests look
			// for.
			File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 One two\n\\v 2 two three\n");
			ScrTextCollection.Initialize(projects, false);
			scrText = ScrTextCollection.Get("ABC");
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", projects);
		}

		[TearDown]
		public void DeleteProject()
		{
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
			// The recursive delete also removes the server, other clone, resources and layouts
			// made inside the folder.
			Directory.Delete(projects, true);
		}

		[Test]
		public void SendReceiveSendsAndReceivesTheSelectedProject()
		{
			// The server lives inside the temporary projects folder, so TearDown deletes it too.
			string server = Path.Combine(projects, "server");
			// ServerAddress is static and shared by all tests, so it is put back in the finally
			// block.
			string oldAddress = SendReceiveProjectsForm.ServerAddress;
			SendReceiveProjectsForm.ServerAddress = server;
			try
			{
				var options = new SRProjectSelectionOptions(new[] { scrText.Guid }, true);
				Assert.That(SendReceiveProjectsForm.PerformSendReceive(null, false, true, options), Is.True);
				// After the first Send/Receive, the server holds exactly this one project.
				Assert.That(SendReceiveProjectsForm.GetProjectsOnInternetServer(), Is.EqualTo(new[] { scrText.Guid }));

				// another user changes the book and sends it
				string other = Path.Combine(projects, "other");
				// The server keeps each project in a repository named after the project and its
				// guid.
				Hg.Default.Clone(Path.Combine(server, "ABC." + scrText.Guid), other);
				File.WriteAllText(Path.Combine(other, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 Un two\n\\v 2 two three\n");
				Hg.Default.Commit(other, "Bob", "verse 1");
				Hg.Default.Push(other, Path.Combine(server, "ABC." + scrText.Guid));

				Assert.That(SendReceiveProjectsForm.PerformSendReceive(null, false, true, options), Is.True);
				// The second Send/Receive has to bring the pushed "Un" into the local book file.
				Assert.That(File.ReadAllText(Path.Combine(projects, "ABC", "41MATABC.SFM")), Does.Contain("Un"));

				// a project only on the server is received
				string xyz = Path.Combine(server, "XYZ.00ef");
				// This repository exists only on the server and holds nothing but settings.
				// Receiving it by its guid must create the project locally.
				Hg.Default.Init(xyz);
				File.WriteAllText(Path.Combine(xyz, "Settings.xml"), "<ScriptureText><Name>XYZ</Name><Guid>00ef</Guid></ScriptureText>");
				Hg.Default.Commit(xyz, "Bob", "new project");
				Assert.That(SendReceiveProjectsForm.PerformSendReceive(null, false, true,
					new SRProjectSelectionOptions(new[] { HexId.FromStr("00ef") }, true)), Is.True);
				Assert.That(ScrTextCollection.Find("XYZ"), Is.Not.Null);
			}
			finally
			{
				SendReceiveProjectsForm.ServerAddress = oldAddress;
			}
		}

		[Test]
		public void NotesWindowListsTheProjectsThreads()
		{
			CommentManager manager = CommentManager.Get(scrText);
			// Three threads are made: MAT 1:2 "two" to do, MAT 1:1 "One" to do, and MAT 1:2
			// "three" resolved. The list shows them sorted by reference as 1:1, 1:2, 1:2.
			CommentThread thread = manager.CreateThread(scrText, new ScriptureSelection(new VerseRef(40, 1, 2), "two", 0),
				NoteStatus.Todo, "Ann");
			manager.AddComment(thread.Comments[0]);
			manager.AddComment(manager.CreateThread(scrText, new ScriptureSelection(new VerseRef(40, 1, 1), "One", 0),
				NoteStatus.Todo, "Ann").Comments[0]);
			manager.AddComment(manager.CreateThread(scrText, new ScriptureSelection(new VerseRef(40, 1, 2), "three", 0),
				NoteStatus.Resolved, "Ann").Comments[0]);

			using (var form = new CommentListForm(new[] { scrText }))
			{
				Assert.That(Listed(form, "lstThreads").Select(i => ((CommentThread)i.Tag).VerseRef.ToString()), Is.EqualTo(new[] { "MAT 1:1", "MAT 1:2", "MAT 1:2" }));
				form.SetFilter(ThreadFactoryFilterType.Unresolved);
				// The unresolved filter drops the resolved thread at 1:2.
				Assert.That(Listed(form, "lstThreads").Select(i => ((CommentThread)i.Tag).VerseRef.ToString()), Is.EqualTo(new[] { "MAT 1:1", "MAT 1:2" }));
				form.SetUnresolvedFilterWithTags(new[] { CommentTag.ConflictTag }.ToList());
				// None of the threads carries the conflict tag, so filtering on it leaves the list
				// empty.
				Assert.That(Listed(form, "lstThreads"), Is.Empty);
			}
		}
	
		[Test]
		public void WordListListsTheProjectsWordsAndFiltersBySpelling()
		{
			using (var form = new WordListForm(scrText, null))
				Assert.That(Listed(form, "lstWords").Select(i => i.Text), Is.EqualTo(new[] { "one", "three", "two" }));
			// Once "two" is marked as misspelled, it is the only word the incorrect-spelling
			// filter keeps.
			SpellingStatuses.Get(scrText).RecordSpellingIncorrect("two", null);
			using (var form = new WordListForm(scrText, null, InitialFilterOption.IncorrectSpelled))
				Assert.That(Listed(form, "lstWords").Select(i => i.Text), Is.EqualTo(new[] { "two" }));
		}
	
		[Test, Apartment(ApartmentState.STA)]
		public void CompareTextsMarksTheDifferencesOfTwoProjects()
		{
			string folder = Path.Combine(projects, "OLD");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>OLD</Name><Guid>00ac</Guid><FileNamePostPart>OLD.SFM</FileNamePostPart></ScriptureText>");
			// OLD differs from ABC only in MAT 1:1, with "four" where ABC has "two".
			File.WriteAllText(Path.Combine(folder, "41MATOLD.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 One four\n\\v 2 two three\n");
			// The refresh is needed so that Get finds OLD, which was created after Initialize.
			ScrTextCollection.RefreshScrTexts();
			string html = Path.Combine(projects, "diff.html");
			using (var form = new DifferencesToolForm(false))
			{
				form.Show();
				Pump();
				form.Compare(scrText, ScrTextCollection.Get("OLD"), new VerseRef(40, 1, 1));
				Pump();
				form.ExportHtml(html);
				Pump();
			}
			string body = File.ReadAllText(html);
			StringAssert.Contains("<span class=\"diffremove\">four", body);
			// The expected markup has OLD's "four" marked as removed and ABC's "two" marked as
			// added.
			StringAssert.Contains("<span class=\"diffadd\">two", body);
		}

		[Test, Apartment(ApartmentState.STA)]
		public void SetupComparesARevisionWithTheCurrentText()
		{
			// The project folder becomes a repository whose first revision holds "One two". The
			// file is then rewritten to "One four" without committing.
			Hg.Default.Init(scrText.Directory);
			Hg.Default.Add(scrText.Directory, new[] { "41MATABC.SFM" });
			Hg.Default.Commit(scrText.Directory, "tester", "first");
			HgRevision first = Hg.Default.GetLog(scrText.Directory)[0];
			File.WriteAllText(Path.Combine(scrText.Directory, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 One four\n\\v 2 two three\n");
			string html = Path.Combine(projects, "diff.html");
			using (var form = new DifferencesToolForm(false))
			{
				form.Show();
				Pump();
				// Null is passed in place of a second revision, and the test expects the file on
				// disk to be compared on that side. The markup then has the current "four" marked
				// removed and the revision's "two" marked added.
				form.Setup(DiffToolConfigurationInfo.ForRevisions(scrText, first, null, new VerseRef(40, 1, 1)), true);
				Pump();
				form.ExportHtml(html);
				Pump();
			}
			string body = File.ReadAllText(html);
			StringAssert.Contains("<span class=\"diffremove\">four", body);
			StringAssert.Contains("<span class=\"diffadd\">two", body);
		}

		/// <summary>
		/// Reads a private instance field by name. GetField does not return private fields declared
		/// on base classes, so the declaring type must be the one that declares the field.
		/// </summary>
		private static T Field<T>(Form form, Type declaringType, string name) =>
			(T)declaringType.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);

		/// <summary>The items of the window's list (a private field of its class or of the class given)</summary>
		private static IEnumerable<ListViewItem> Listed(Form form, string list, Type declaringType = null) =>
			Field<ListView>(form, declaringType ?? form.GetType(), list).Items.Cast<ListViewItem>();

		private static void Pump()
		{
			for (int i = 0; i < 20; i++)
			{
				Application.DoEvents();
				Application.RaiseIdle(EventArgs.Empty);
			}
		}
	
		/// <summary>
		/// Builds a modification that adds USFM attached to the word "One" in MAT 1:1, with the
		/// given text inside the content's markers.
		/// </summary>
		private static UsfmModify Footnote(string text)
		{
			var modify = new UsfmModify { Type = ModificationType.AddUsfm };
			modify.Attachment.Type = AttachmentType.Word;
			modify.Attachment.VerseRefStr = "MAT 1:1";
			modify.Attachment.SelectedText = "One";
			modify.SetUsfmContent(@"\\ef - \\ft " + text + @"\\ef*", null, 40, false);
			return modify;
		}

		[Test]
		public void StudyBibleAdditionsAreMergedIntoANewProjectAndReverted()
		{
			ScrText additions;
			using (var form = new StudyBibleForm(scrText))
				additions = form.CreateProject("ABCSB", "ABC Study Bible");
			additions.StudyBibleOperations.AddAddition(Footnote("First."));
			additions.StudyBibleOperations.Save(-1, true);
			VersioningManager.Get(additions).Commit("first", true);
			// After the commit, the revision with the highest local number is the one just made.
			HgRevision first = Hg.Default.GetLog(additions.Directory).OrderBy(r => r.LocalRevisionNumber).Last();
			// The second addition is saved but never committed, so reverting to first must drop
			// it.
			additions.StudyBibleOperations.AddAddition(Footnote("Second."));
			additions.StudyBibleOperations.Save(-1, true);

			ScrText merged;
			using (var form = new StudyBibleMergeProjectForm(additions))
				merged = form.CreateMergedProject("ABCM", "Merged");
			// The merged project takes in both additions, the committed one and the one only
			// saved.
			Assert.That(merged.GetText(40), Does.Contain("First.").And.Contain("Second."));

			using (var form = new StudyBibleUndoForm(additions))
			{
				// lstRevisions is declared on StudyBibleLogForm, not on the undo form's own class,
				// so the declaring type is passed explicitly.
				Assert.That(Listed(form, "lstRevisions", typeof(StudyBibleLogForm)).Select(i => ((HgRevision)i.Tag).Id), Has.Member(first.Id));
				form.RevertTo(first);
			}
			// Exactly one addition containing "First." is left after the revert; none of the
			// remaining content contains "Second.".
			Assert.That(additions.StudyBibleOperations.AllAdditions.Select(a => a.UsfmContent), Has.Exactly(1).Contains("First."));
		}
	
		[Test]
		public void ResourceOfTheResourceFolderIsInstalled()
		{
			string source = Path.Combine(projects, "source");
			Directory.CreateDirectory(source);
			// The archive holds only a copy of ABC's settings; GetResources finds it by scanning
			// the source folder.
			using (var zip = ZipFile.Create(Path.Combine(source, "RES.p8z")))
			{
				zip.BeginUpdate();
				zip.Add(new StaticDiskDataSource(Path.Combine(projects, "ABC", "Settings.xml")), "Settings.xml");
				zip.CommitUpdate();
			}
			InstallableResource resource = InstallResourcesForm.GetResources(source).Single();
			Assert.That(resource.Installed, Is.False);
			Assert.That(InstallResourcesForm.PerformDownloadResource(null, resource, false), Is.True);
			// The resource is installed in a folder under the resources directory named after the
			// archive, RES.
			Assert.That(File.Exists(Path.Combine(ScrTextCollection.ResourcesDirectory, "RES", "Settings.xml")), Is.True);
		}

		[Test]
		public void SavedLayoutIsSharedWithTheProject()
		{
			var layouts = new WindowCollectionManager(Path.Combine(projects, "_WindowCollections"));
			// The layout named Drafting holds an empty Windows element, which is enough to be
			// shared.
			layouts.Set("Drafting", new WindowCollectionMemento { MementoData = "<Windows/>" });
			layouts.Save();
			using (var form = new ShareSavedLayoutForm(scrText))
			{
				// The layout just saved is the only one, so it is item 0 of the form's private
				// checked list.
				Field<CheckedListBox>(form, typeof(ShareSavedLayoutForm), "lstLayouts").SetItemChecked(0, true);
				form.ShareCheckedLayouts();
			}
			Assert.That(SharedWindowCollectionManager.IsCollectionInProject(scrText, "Drafting"), Is.True);
		}
	
		[Test]
		public void ProblemReportIsHandedToSendProblemReport()
		{
			using (var form = new ReportProblemForm(FeedbackType.UserSuppliedError, "what the user did", false))
			using (var process = form.SendReport())
			{
				try
				{
					Assert.That(process.StartInfo.Arguments, Does.Contain("SendProblemReport.exe"));
					// The log path is taken as the second quoted argument. For arguments of the
					// form "exe" "log", splitting on quotes gives ["", exe, " ", log, ""], so
					// index 3 is the log file.
					string logFile = process.StartInfo.Arguments.Split('"')[3];
					Assert.That(File.ReadAllText(logFile), Does.Contain("what the user did"));
				}
				finally
				{
					// The started process is killed if it is still running, so it does not outlive
					// the test.
					if (!process.HasExited)
						process.Kill();
				}
			}
		}
	}
}

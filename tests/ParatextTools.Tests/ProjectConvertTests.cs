/*
 * Tests converting a project, the Paratext Live working folder and its Mercurial commits, and the
 * migration of Paratext 7 projects. These tests need an hg executable. The first fixture writes a
 * one-book project in SetUp and reaches internal classes through Create and Call, which use
 * reflection. The Live test shares one lock object between a working-folder object and an hg
 * object, writes a revision, reads it back and commits it. The convert tests check the new
 * project's files, renamed users and Mercurial history. The Paratext 7 fixture loads an old-format
 * folder with the migration callback installed, or runs the migration dialog on a project from a
 * separate Paratext 7 folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.SubsystemInterfaces;
using Paratext.ToolsMenu;
using PTLiveBase;

namespace ParatextTools.Tests
{
	/// <summary>Convert Project, Paratext Live's working folder and Paratext 7 migration; needs Mercurial ("hg").</summary>
	[TestFixture]
	public class ProjectConvertTests
	{
		private string projects;
		private ScrText scrText;

		[SetUp]
		public void CreateProject()
		{
			projects = Path.Combine(Path.GetTempPath(), "cv019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>00ac</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 One\n");
			ScrTextCollection.Initialize(projects, false);
			scrText = ScrTextCollection.Get("ABC");
		}

		[TearDown]
		public void DeleteProject()
		{
			Directory.Delete(projects, true);
		}

		/// <summary>
		/// Looks the type up by full name in the assembly that holds ConvertProjectForm and calls a
		/// public or non-public constructor whose parameters match args; a misspelled name gives a
		/// null type and the call throws.
		/// </summary>
		private static object Create(string typeName, params object[] args)
		{
			Type type = typeof(ConvertProjectForm).Assembly.GetType(typeName);
			return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
		}

		/// <summary>
		/// Picks the overload by the runtime types of the arguments; a null argument is taken to be
		/// a Revision, so null may be passed only where a method expects a Revision.
		/// </summary>
		private static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, args.Select(a => a?.GetType() ?? typeof(Revision)).ToArray()).Invoke(target, args);
		}

		[Test]
		public void LiveSyncWritesRevisionFilesIntoTheProjectAndCommitsThem()
		{
			// The locks object is built first because both the working-folder and hg objects take
			// it; all three then work on the same lock state.
			object locks = Create("Paratext.PTLive.ParatextSyncLocks", scrText);
			object workingDir = Create("Paratext.PTLive.ParatextSyncWorkingDir", scrText, locks);
			object hg = Create("Paratext.PTLive.ParatextSyncHg", scrText, locks);
			// Project data must be locked before the repository is set up and files are written.
			Assert.That(Call(locks, "LockProjectData"), Is.True);
			Call(hg, "Init");
			Call(hg, "LockRepository", true);
			// The tip revision is saved now so the commit below can be shown to have moved it.
			string tip = (string)hg.GetType().GetProperty("TipRev").GetValue(hg);

			string text = "\\id MAT\n\\c 1\n\\p\n\\v 1 Live\n";
			// ApplyRevision must write each RevisionFile into the project folder under its own
			// name, replacing the current book text.
			Call(workingDir, "ApplyRevision", new Revision(new[] { new RevisionFile("41MATABC.SFM", text) }.ToList()));
			Assert.That(File.ReadAllText(Path.Combine(scrText.Directory, "41MATABC.SFM")), Is.EqualTo(text));
			// The args array holds a single null, which Call maps to a Revision parameter; passing
			// a bare null would make args itself null.
			var read = (Revision)Call(workingDir, "CreateRevision", new object[] { null });
			Assert.That(read.Files.Single().Data, Is.EqualTo(text));
			// The changed book file is reported as dirty by its book id, "MAT".
			Assert.That(Call(hg, "BookProjectDirtyFiles"), Is.EqualTo(new[] { "MAT" }));

			Call(hg, "PersistCommitMerge", "PTLive session", false);
			Assert.That(hg.GetType().GetProperty("TipRev").GetValue(hg), Is.Not.EqualTo(tip));
			// After the commit no files remain dirty.
			Assert.That(Call(hg, "DirtyFiles"), Is.Empty);
			// Release and AbandonRepositoryLock undo the locks taken at the start of the test.
			Call(locks, "Release", true);
			Call(hg, "AbandonRepositoryLock");
		}

		[Test]
		public void ConvertingWithAUserMapRenamesTheUserInEveryRevision()
		{
			string renderings = Path.Combine(scrText.Directory, "TermRenderings.xml");
			// The first content is written before VersioningManager.Get; the loop below expects it
			// as revision 0 and the commit "two" as revision 1.
			File.WriteAllText(renderings, "<a UserName=\"Bob\" />");
			VersionedText versioned = VersioningManager.Get(scrText);
			File.WriteAllText(renderings, "<a UserName=\"Bob\" b='1' />");
			versioned.Commit("two", true);

			// The converter targets a new project named XYZ and maps the user name Bob to Robert.
			object converter = Create("Paratext.Repository.ParatextProjectConvert", scrText, "XYZ",
				new System.Collections.Generic.Dictionary<string, string> { { "Bob", "Robert" } }, false, false, false, ProjectNormalization.NoConversion);
			converter.GetType().GetMethod("Convert").Invoke(converter, null);

			// The user map must rewrite the name in every stored revision of the file, not only in
			// the latest one.
			foreach (string rev in new[] { "0", "1" })
				Assert.That(System.Text.Encoding.UTF8.GetString(Hg.Default.GetFileRevision(Path.Combine(projects, "XYZ"), rev, "TermRenderings.xml")),
					Does.Contain("UserName=\"Robert\""));
		}

		[Test]
		public void ConvertingAProjectCopiesItsBooksAndHistoryIntoANewProject()
		{
			// One extra commit gives the old project history that the converted project must carry
			// over.
			VersionedText versioned = VersioningManager.Get(scrText);
			File.WriteAllText(Path.Combine(scrText.Directory, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 One two\n");
			versioned.Commit("verse 1", true);

			using (var form = new ConvertProjectForm(scrText))
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
				// The dialog's HTML window is a private field; it is shown and the message queue
				// is pumped so its page exists before a field value is set.
				var window = (IHtmlHelpWindow)typeof(ConvertProjectForm).GetField("htmlHelpWindow", flags).GetValue(form);
				((System.Windows.Forms.Form)window).Show();
				System.Windows.Forms.Application.DoEvents();
				window.SetHtmlTextBoxValue("NewProjectName", "XYZ");
				// Calling the button handler with "Ok" runs the conversion as if the user had
				// pressed OK.
				typeof(ConvertProjectForm).GetMethod("OnHtmlButtonClick", flags).Invoke(form, new object[] { "Ok" });
			}

			string folder = Path.Combine(projects, "XYZ");
			Assert.That(File.ReadAllText(Path.Combine(folder, "41MATXYZ.SFM")), Does.Contain("One two"));
			// Book files are renamed after the new short name, so no file with the old name is
			// left.
			Assert.That(File.Exists(Path.Combine(folder, "41MATABC.SFM")), Is.False);
			var history = Hg.Default.GetLog(folder);
			var oldHistory = Hg.Default.GetLog(scrText.Directory);
			// The new log holds the old entries plus one more; for example, 2 old entries give 3
			// new ones, and the entry at index 1 must match the old log's last.
			Assert.That(history.Count, Is.EqualTo(oldHistory.Count + 1));
			Assert.That(history[0].Description, Does.Contain("Produced by Paratext Convert Project"));
			Assert.That(history[oldHistory.Count - 1].Description, Is.EqualTo(oldHistory.Last().Description));
			Assert.That(history.Last().Description, Does.Contain("After Convert Project complete: ABC"));
			ScrText converted = ScrTextCollection.Get("XYZ");
			// The converted project gets its own Guid rather than sharing the source's.
			Assert.That(converted.Guid, Is.Not.EqualTo(scrText.Guid));
			// No .hg_old folder may remain in the new project after conversion.
			Assert.That(Directory.Exists(Path.Combine(folder, ".hg_old")), Is.False);
		}
	}
}

namespace ParatextTools.Tests
{
	[TestFixture]
	public class Paratext7MigrationTests
	{
		[Test]
		public void LoadingAParatext7ProjectFolderMigratesItsLanguageAndNotes()
		{
			string projects = Path.Combine(Path.GetTempPath(), "pt7-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "OLD");
			Directory.CreateDirectory(folder);
			try
			{
				File.WriteAllText(Path.Combine(folder, "Settings.xml"),
					"<ScriptureText><Name>OLD</Name><Guid>07aa</Guid><languageName>English</languageName></ScriptureText>");
				File.WriteAllText(Path.Combine(folder, "OLD.ssf"), "");
				// A Paratext 7 language definition file; after migration the language must be the
				// code "eng" and this file must be gone.
				File.WriteAllText(Path.Combine(folder, "English.lds"),
					"[General]\nname=English\nfont=Charis SIL\nsize=14\nRTL=F\n[Characters]\ncharacters=a/A b/B\n");
				// An old comment file; the migration must replace it with Notes_Bob.xml, turn the
				// child elements into attributes and map the language name to its code.
				File.WriteAllText(Path.Combine(folder, "Comments_Bob.xml"), "<CommentList><Comment><Thread>t1</Thread>" +
					"<User>Bob</User><Date>2012-01-01T00:00:00</Date><VerseRef>MAT 1:1</VerseRef><Language>English</Language>" +
					"<Contents>Check this</Contents><Field Name=\"shared\">x</Field></Comment></CommentList>");
				// The writing-system store is placed in the temporary folder, so whatever the
				// migration adds there is deleted with the test.
				Paratext.Data.Languages.WritingSystemRepository.Initialize(Path.Combine(projects, "ws"));

				ScrTextCollection.Implementation = new Paratext.Base.ParatextScrTextCollection(Paratext.Migration.PTMigration.MigrateProjectIfNeeded);
				ScrTextCollection.Initialize(projects, true);

				ScrText scrText = ScrTextCollection.Get("OLD");
				Assert.That(scrText.Settings.LanguageID.Id, Is.EqualTo("eng"));
				Assert.That(File.Exists(Path.Combine(folder, "English.lds")), Is.False);
				Assert.That(File.Exists(Path.Combine(folder, "Comments_Bob.xml")), Is.False);
				var comment = System.Xml.Linq.XDocument.Load(Path.Combine(folder, "Notes_Bob.xml")).Root.Element("Comment");
				Assert.That(comment.Attribute("User").Value + comment.Attribute("Thread").Value + comment.Attribute("Language").Value,
					Is.EqualTo("Bobt1eng"));
				// The "shared" field becomes a Shared element with the value "true".
				Assert.That(comment.Element("Shared").Value, Is.EqualTo("true"));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void MigrateNowBringsAProjectOfTheParatext7FolderIntoThisVersion()
		{
			string root = Path.Combine(Path.GetTempPath(), "pt7m-" + Guid.NewGuid().ToString("N"));
			string pt7 = Path.Combine(root, "pt7"), projects = Path.Combine(root, "projects");
			Directory.CreateDirectory(Path.Combine(pt7, "OLD"));
			Directory.CreateDirectory(projects);
			try
			{
				// The Paratext 7 settings file sits beside the project folder, not inside it, in
				// the old layout.
				File.WriteAllText(Path.Combine(pt7, "OLD.ssf"), "<ScriptureText><Name>OLD</Name><FullName>Old one</FullName><Guid>07bb</Guid>" +
					"<LanguageIsoCode>eng:::</LanguageIsoCode><languageName>English</languageName></ScriptureText>");
				File.WriteAllText(Path.Combine(pt7, "OLD", "41MATOLD.SFM"), "\\id MAT\n");
				Paratext.Data.Languages.WritingSystemRepository.Initialize(Path.Combine(root, "ws"));
				ScrTextCollection.Implementation = new Paratext.Base.ParatextScrTextCollection(Paratext.Migration.PTMigration.MigrateProjectIfNeeded);
				ScrTextCollection.Initialize(projects, true);
				// The locator is pointed at the Paratext 7 folder; the finally block resets it to
				// null because Default is shared.
				Paratext7ProjectLocator.Default.SettingsDirectory = pt7;

				// Single requires exactly one upgradable project to be found.
				Paratext7ProjectInfo projInfo = Paratext7ProjectLocator.Default.UpgradableProjects(true).Single();
				using (var form = new Paratext.Migration.MigrateProjectForm(projInfo, null, false))
				{
					form.Show();
					// The message queue is pumped once so the form has finished loading before its
					// accept button is pressed.
					System.Windows.Forms.Application.DoEvents();
					((System.Windows.Forms.Button)form.AcceptButton).PerformClick();
					Assert.That(form.DialogResult, Is.EqualTo(System.Windows.Forms.DialogResult.OK));
				}

				ScrText migrated = ScrTextCollection.Get("OLD");
				Assert.That(migrated.FullName, Is.EqualTo("Old one"));
				Assert.That(migrated.Settings.LanguageID.Id, Is.EqualTo("eng"));
				Assert.That(File.Exists(Path.Combine(projects, "OLD", "41MATOLD.SFM")), Is.True);
				// Once migrated, the project is no longer listed as upgradable.
				Assert.That(Paratext7ProjectLocator.Default.UpgradableProjects(true), Is.Empty);
			}
			finally
			{
				Paratext7ProjectLocator.Default.SettingsDirectory = null;
				Directory.Delete(root, true);
			}
		}
	}
}

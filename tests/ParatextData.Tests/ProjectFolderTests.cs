/*
 * Provides a base fixture that gives each test an empty temporary projects folder and a helper
 * that writes project folders into it. The tests check how ScrTextCollection loads that folder:
 * broken or too-new projects are left out and reported while good ones load; a refresh keeps the
 * same objects for projects still present; and Initialize starts afresh on another folder and
 * throws on a missing one.
 */
using System;
using System.IO;
using NUnit.Framework;
using Paratext.Data;

namespace ParatextData.Tests
{
	/// <summary>Helpers that write project folders into a temporary projects folder.</summary>
	public abstract class ProjectFolderTestBase
	{
		protected string projectsFolder;

		[SetUp]
		public void CreateProjectsFolder()
		{
			projectsFolder = Path.Combine(Path.GetTempPath(), "ParatextDataTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(projectsFolder);
		}

		[TearDown]
		public void DeleteProjectsFolder()
		{
			Directory.Delete(projectsFolder, true);
		}

		/// <summary>
		/// Writes Settings.xml and, when bookFile is given, one book file, then returns the project
		/// folder. Writing to an existing project overwrites these files, which the refresh test
		/// uses to change or break a project.
		/// </summary>
		protected string WriteProject(string name, string settingsXml, string bookFile = null, string bookText = null)
		{
			string folder = Path.Combine(projectsFolder, name);
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), settingsXml);
			if (bookFile != null)
				File.WriteAllText(Path.Combine(folder, bookFile), bookText);
			return folder;
		}
	}

	[TestFixture]
	public class ProjectLoadErrorTests : ProjectFolderTestBase
	{
		[Test]
		public void BrokenProjectIsReportedAndOthersLoad()
		{
			WriteProject("GOOD", "<ScriptureText><Name>GOOD</Name><Guid>0a1b</Guid></ScriptureText>");
			// BAD's settings stop in mid-XML so it cannot load, NEWER demands
			// MinParatextDataVersion 99, and NotAProject has no Settings.xml at all.
			WriteProject("BAD", "<ScriptureText><Name>BAD</Name>");
			WriteProject("NEWER", "<ScriptureText><Name>NEWER</Name><Guid>0c0d</Guid><MinParatextDataVersion>99</MinParatextDataVersion></ScriptureText>");
			Directory.CreateDirectory(Path.Combine(projectsFolder, "NotAProject"));

			ScrTextCollection.Initialize(projectsFolder, false);

			// Looking up the upper-case 0A1B finds the project whose settings hold 0a1b, so id
			// lookup does not depend on case.
			Assert.That(ScrTextCollection.FindById(HexId.FromStr("0A1B")).Name, Is.EqualTo("GOOD"));
			Assert.That(ScrTextCollection.Find("BAD"), Is.Null);
			Assert.That(ScrTextCollection.Find("NotAProject"), Is.Null);
			Assert.That(ScrTextCollection.Find("NEWER"), Is.Null);
			Assert.That(ScrTextCollection.ErrorMessagesFormatted, Does.Contain("BAD").And.Contain("NEWER: NEWER needs a newer version"));
			Assert.That(ScrTextCollection.ErrorMessagesFormatted, Does.Not.Contain("GOOD"));
			// Find returns null for a project that failed to load while Get throws;
			// IsUnsupportedProject gives the reason, UpgradeRequired for NEWER and CannotLoad for
			// BAD.
			Assert.Throws<ProjectNotFoundException>(() => ScrTextCollection.Get("BAD"));
			Assert.That(ScrTextCollection.IsUnsupportedProjectById(HexId.FromStr("0c0d")), Is.EqualTo(UnsupportedReason.UpgradeRequired));
			Assert.That(ScrTextCollection.IsUnsupportedProject("BAD"), Is.EqualTo(UnsupportedReason.CannotLoad));
		}

		[Test]
		public void ReloadKeepsTheProjectsStillThereAndInitializeElsewhereStartsAfresh()
		{
			WriteProject("KEPT", "<ScriptureText><Name>KEPT</Name><Guid>0a1b</Guid><FullName>Before</FullName></ScriptureText>");
			string gone = WriteProject("GONE", "<ScriptureText><Name>GONE</Name><Guid>0a1c</Guid></ScriptureText>");
			WriteProject("BROKEN", "<ScriptureText><Name>BROKEN</Name><Guid>0a1d</Guid></ScriptureText>");
			ScrTextCollection.Initialize(projectsFolder, false);
			ScrText kept = ScrTextCollection.Get("KEPT");
			Assert.That(kept.FullName, Is.EqualTo("Before"));

			WriteProject("KEPT", "<ScriptureText><Name>KEPT</Name><Guid>0a1b</Guid><FullName>After</FullName></ScriptureText>");
			Directory.Delete(gone, true);
			WriteProject("BROKEN", "<ScriptureText><Name>BROKEN</Name>");
			WriteProject("ADDED", "<ScriptureText><Name>ADDED</Name><Guid>0a1e</Guid></ScriptureText>");
			// The refresh rereads the same folder: KEPT stays the same object but takes the new
			// FullName, GONE disappears without an error, BROKEN is dropped and reported, and
			// ADDED appears.
			ScrTextCollection.RefreshScrTexts(true);

			Assert.That(ScrTextCollection.Get("KEPT"), Is.SameAs(kept));
			Assert.That(kept.FullName, Is.EqualTo("After"));
			Assert.That(ScrTextCollection.Find("GONE", false), Is.Null);
			Assert.That(ScrTextCollection.Find("BROKEN", false), Is.Null);
			Assert.That(ScrTextCollection.ErrorMessagesFormatted, Does.Contain("BROKEN").And.Not.Contain("GONE"));
			Assert.That(ScrTextCollection.Find("ADDED", false), Is.Not.Null);

			string otherFolder = Path.Combine(projectsFolder, "_other");
			Directory.CreateDirectory(otherFolder);
			// Initializing a different folder drops everything that was loaded from the earlier
			// one.
			ScrTextCollection.Initialize(otherFolder, false);
			Assert.That(ScrTextCollection.Find("KEPT", false), Is.Null);
		}

		[Test]
		public void MissingProjectsFolderStopsInitialize()
		{
			Assert.Throws<ProjectsFolderMissingException>(() =>
				ScrTextCollection.Initialize(Path.Combine(projectsFolder, "missing"), false));
		}
	}
}

/*
 * SetUp writes a model project MDL and a project PRJ, each holding a three-verse first chapter of
 * Matthew, then initializes ScrTextCollection on the folder. SaveIndex writes an index for either
 * text with Peter in verses 1 and 2, and John in verses 2 and 3 with a See to Peter. The tests
 * gloss a model index into the project, export an index as USFM under different grouping styles,
 * and write it into a project book.
 */
using System;
using System.IO;
using System.Linq;
using NamesIndexTool.Data;
using NUnit.Framework;
using Paratext.Data;

namespace NamesIndexTool.Tests
{
	/// <summary>
	/// Jobs on project texts, through the main form: a model and a project in a temporary projects folder.
	/// </summary>
	[TestFixture]
	public class ProjectJobTests
	{
		/// <summary>
		/// Made new under a fresh guid name by each SetUp and deleted by TearDown.
		/// </summary>
		private string projectsFolder;

		[SetUp]
		public void SetUp()
		{
			projectsFolder = Path.Combine(Path.GetTempPath(), "NamesIndexJobs-" + Guid.NewGuid().ToString("N"));
			// Pedro and Juan stand in the same PRJ verses as Peter and John do in MDL.
			WriteProject("MDL", "0a0a", "en", "\\id MAT\n\\c 1\n\\p\n\\v 1 Peter went home.\n\\v 2 Then Peter saw John.\n\\v 3 John ran.\n");
			WriteProject("PRJ", "0b0b", "xx", "\\id MAT\n\\c 1\n\\p\n\\v 1 Pedro fue casa.\n\\v 2 Ya Pedro vio Juan.\n\\v 3 Juan corrio.\n");
			// Both projects are on disk before the collection is initialized on the folder.
			ScrTextCollection.Initialize(projectsFolder, false);
		}

		[TearDown]
		public void TearDown()
		{
			Directory.Delete(projectsFolder, true);
		}

		private void WriteProject(string name, string guid, string language, string matthew)
		{
			string folder = Path.Combine(projectsFolder, name);
			Directory.CreateDirectory(folder);
			// The settings give name, guid, language and the file name suffix, which the book file
			// name 41MAT + name + .SFM then follows.
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>" + name + "</Name><Guid>" + guid +
				"</Guid><LanguageID>" + language + "</LanguageID><FileNamePostPart>" + name + ".SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MAT" + name + ".SFM"), matthew);
		}

		private static NIEntry AddEntry(NamesIndex ni, string name, params string[] verses)
		{
			var entry = new NIEntry { Id = ni.CreateTopicId(), Name = name, AlwaysShow = true };
			entry.Verses.AddRange(verses);
			ni.AddEntry(entry);
			return entry;
		}

		private string SaveIndex(string textName, string guid)
		{
			// Callers pass the same guid string here as to WriteProject, so the index's TextId
			// matches the project it names.
			var ni = new NamesIndex { TextName = textName, TextId = HexId.FromStr(guid), Canon = new CustomCanon(new[] { "MAT" }) };
			NIEntry peter = AddEntry(ni, "Peter", "040001001", "040001002");
			// John's See list holds Peter's id, a cross reference that glossing and export must
			// carry along.
			AddEntry(ni, "John", "040001002", "040001003").See.Add(peter.Id);
			string path = Path.Combine(projectsFolder, textName + ".nix");
			NamesIndex.Save(ni, path);
			return path;
		}

		[Test]
		public void NewFromModel_GlossesEachNameIntoTheProject()
		{
			string modelPath = SaveIndex("MDL", "0a0a");
			using (var form = new MainForm(null))
			{
				// NewFromModel builds a new index for PRJ from the model file, and each entry
				// keeps its model name in ModelName, by which the test finds it.
				form.NewFromModel(modelPath, ScrTextCollection.Get("PRJ"));

				NamesIndex ni = form.NamesIndex;
				Assert.That(ni.TextName, Is.EqualTo("PRJ"));
				NIEntry john = ni.Entries.Single(e => e.ModelName == "John");
				NIEntry peter = ni.Entries.Single(e => e.ModelName == "Peter");
				Assert.That(peter.Verses, Is.EqualTo(new[] { "040001001", "040001002" }));
				// In the new index, John's See still points to Peter by Peter's new id.
				Assert.That(john.See, Is.EqualTo(new[] { peter.Id }));
			}
		}

		[Test]
		public void ExportUsfm_WritesNamesWithTheirReferences()
		{
			string path = Path.Combine(projectsFolder, "names.sfm");
			using (var form = new MainForm(SaveIndex("PRJ", "0b0b")))
				form.ExportUsfm(path);

			string usfm = File.ReadAllText(path);
			Assert.That(usfm, Does.StartWith("\\usfm 3"));
			Assert.That(usfm, Does.Contain("\\p \\k John\\k*"));
			Assert.That(usfm, Does.Contain("\\xtSeeAlso See Also Peter\\xtSeeAlso*"));
			// John is written before Peter, even though Peter was added first.
			Assert.That(usfm.IndexOf("\\k John"), Is.LessThan(usfm.IndexOf("\\k Peter")));
		}

		[Test]
		public void NewFromModel_NumbersNamesGlossedAlike()
		{
			string modelPath = SaveIndex("MDL", "0a0a");
			NamesIndex model = NamesIndex.Load(modelPath);
			// A second Peter entry with the same verses glosses to the same Pedro, so the two
			// project names get the suffixes (01) and (02).
			AddEntry(model, "Peter", "040001001", "040001002");
			NamesIndex.Save(model, modelPath);
			using (var form = new MainForm(null))
			{
				form.NewFromModel(modelPath, ScrTextCollection.Get("PRJ"));

				Assert.That(form.NamesIndex.Entries.Where(e => e.ModelName == "Peter").Select(e => e.Name),
					Is.EquivalentTo(new[] { "Pedro (01)", "Pedro (02)" }));
			}
		}

		[Test]
		public void ExportUsfm_ChapterRangeIsJoinedByADash()
		{
			string indexPath = SaveIndex("PRJ", "0b0b");
			NamesIndex ni = NamesIndex.Load(indexPath);
			ni.Format.GroupingStyle = GroupingStyle.Chapters;
			// With chapter grouping, a verse in chapter 2 makes Peter's references span chapters 1
			// to 2, joined by an em dash between the chapter markers.
			ni.Entries.Single(e => e.Name == "Peter").Verses.Add("040002005");
			NamesIndex.Save(ni, indexPath);
			string path = Path.Combine(projectsFolder, "names.sfm");
			using (var form = new MainForm(indexPath))
				form.ExportUsfm(path);

			Assert.That(File.ReadAllText(path), Does.Contain("\\zpa-xv*\u2014\\zpa-xc 2\\zpa-xc*"));
		}

		[Test]
		public void ExportUsfm_AVerseListedTwiceStaysInItsRunOfConsecutiveVerses()
		{
			string indexPath = SaveIndex("PRJ", "0b0b");
			NamesIndex ni = NamesIndex.Load(indexPath);
			ni.Format.GroupingStyle = GroupingStyle.ConsecutiveVerses;
			ni.Entries.Single(e => e.Name == "Peter").Verses.Insert(0, "040001001");   // as an LST import can list it twice
			NamesIndex.Save(ni, indexPath);
			string path = Path.Combine(projectsFolder, "names.sfm");
			using (var form = new MainForm(indexPath))
				form.ExportUsfm(path);

			// Index 1 of the split is the text after the first Peter heading, which holds Peter's
			// references.
			string peter = File.ReadAllText(path).Split(new[] { "\\k Peter" }, StringSplitOptions.None)[1];
			// The verse listed twice must merge into the run 1-2 rather than form a run of its
			// own.
			Assert.That(peter, Does.Contain("\\zpa-xv :1-2\\zpa-xv*"));
			Assert.That(peter, Does.Not.Contain("\\zpa-xv :1\\zpa-xv*"));
		}

		[Test]
		public void WriteIntoBook_PutsTheIndexIntoAProjectBook()
		{
			using (var form = new MainForm(SaveIndex("PRJ", "0b0b")))
				form.WriteIntoBook("XXA");

			ScrText prj = ScrTextCollection.Get("PRJ");
			// The book XXA is looked up by its canon number. It must start with its \id line and
			// hold Peter's keyword, and WriteIntoBook must set ppNamesSeesInclude to T.
			Assert.That(prj.GetText(SIL.Scripture.Canon.BookIdToNumber("XXA")), Does.StartWith("\\id XXA").And.Contains("\\k Peter\\k*"));
			Assert.That(prj.Settings.GetSetting("ppNamesSeesInclude"), Is.EqualTo("T"));
		}
	}
}

/*
 * Builds checklists over two projects' Matthew chapter 1 and compares their rows cell by cell.
 * Build makes both projects in a new folder and keeps it in the field so TearDown can delete it.
 * It then calls the non-public CLDataSource.BuildRows through reflection, which must report
 * success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Checklists;
using Paratext.Data;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class ChecklistTests
	{
		private string projects;

		[TearDown]
		public void TearDown() => Directory.Delete(projects, true);

		/// <summary>Builds the checklist of the type for projects ABC and XYZ holding the given chapter 1 of Matthew</summary>
		private CLData Build(ChecklistType type, string abc, string xyz)
		{
			projects = Path.Combine(Path.GetTempPath(), "cl019-" + Guid.NewGuid().ToString("N"));
			foreach (var (name, usfm) in new[] { ("ABC", abc), ("XYZ", xyz) })
			{
				Directory.CreateDirectory(Path.Combine(projects, name));
				File.WriteAllText(Path.Combine(projects, name, "Settings.xml"),
					$"<ScriptureText><Name>{name}</Name><Guid>{name}00</Guid><FileNamePostPart>{name}.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
				File.WriteAllText(Path.Combine(projects, name, $"41MAT{name}.SFM"), "\\id MAT\n\\c 1\n" + usfm);
			}
			ScrTextCollection.Initialize(projects, false);
			var data = new CLData(type, new[] { ScrTextCollection.Get("ABC"), ScrTextCollection.Get("XYZ") }, type.ToString());
			var buildRows = typeof(CLData).Assembly.GetType("Paratext.Checklists.CLDataSource").GetMethod("BuildRows");
			Assert.That(buildRows.Invoke(null, new object[] { data, new VerseRef(), new VerseRef(), new Dictionary<string, string>(), false, false }), Is.True);
			return data;
		}

		private static string[][] Texts(CLData data) =>
			data.Rows.Select(r => r.Cells.Select(c => c.ToString().Trim()).ToArray()).ToArray();

		[Test]
		public void SectionHeadingsOfTwoTextsAreLinedUp()
		{
			var data = Build(ChecklistType.SectionHeadings, "\\s Uno\n\\p\n\\v 1 a\n\\v 2 b\n", "\\s One\n\\p\n\\v 1 a\n\\s Two\n\\p\n\\v 2 b\n");

			// ABC has one heading where XYZ has two, so the second row holds an empty ABC cell and
			// only the first row counts as a match.
			Assert.That(Texts(data), Is.EqualTo(new[] { new[] { "Uno", "One" }, new[] { "", "Two" } }));
			Assert.That(data.Rows.Select(r => r.IsMatch), Is.EqualTo(new[] { true, false }));
			// The XML form of the checklist names each project it compares.
			StringAssert.Contains("scrTextName=\"XYZ\"", data.ToXml());
		}

		[Test]
		public void VersesOfABridgeShareOneRow()
		{
			var data = Build(ChecklistType.Verses, "\\p\n\\v 1-2 a b\n\\v 3 c\n", "\\p\n\\v 1 a\n\\v 2 b\n\\v 3 c\n");

			// ABC's bridge 1-2 takes in XYZ's verses 1 and 2, giving two rows where unbridged text
			// would give three.
			Assert.That(data.Rows.Count, Is.EqualTo(2));
			Assert.That(data.Rows[0].Cells[1].ToString(), Does.Contain("a").And.Contain("b"));
			Assert.That(data.Rows[1].Cells.Select(c => c.VerseRef.Verse), Is.EqualTo(new[] { "3", "3" }));
		}
	}
}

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
		[Test]
		public void SectionHeadingsOfTwoTextsAreLinedUp()
		{
			string projects = Path.Combine(Path.GetTempPath(), "cl019-" + Guid.NewGuid().ToString("N"));
			foreach (var (name, usfm) in new[] { ("ABC", "\\s Uno\n\\p\n\\v 1 a\n\\v 2 b\n"), ("XYZ", "\\s One\n\\p\n\\v 1 a\n\\s Two\n\\p\n\\v 2 b\n") })
			{
				Directory.CreateDirectory(Path.Combine(projects, name));
				File.WriteAllText(Path.Combine(projects, name, "Settings.xml"),
					$"<ScriptureText><Name>{name}</Name><Guid>{name}00</Guid><FileNamePostPart>{name}.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
				File.WriteAllText(Path.Combine(projects, name, $"41MAT{name}.SFM"), "\\id MAT\n\\c 1\n" + usfm);
			}
			try
			{
				ScrTextCollection.Initialize(projects, false);
				var texts = new[] { ScrTextCollection.Get("ABC"), ScrTextCollection.Get("XYZ") };
				var data = new CLData(ChecklistType.SectionHeadings, texts, "Section Headings");
				var buildRows = typeof(CLData).Assembly.GetType("Paratext.Checklists.CLDataSource").GetMethod("BuildRows");
				bool built = (bool)buildRows.Invoke(null, new object[] { data, new VerseRef(), new VerseRef(),
					new Dictionary<string, string>(), false, false });

				Assert.That(built, Is.True);
				Assert.That(data.Rows.Select(r => r.Cells.Select(c => c.ToString().Trim()).ToArray()),
					Is.EqualTo(new[] { new[] { "Uno", "One" }, new[] { "", "Two" } }));
				Assert.That(data.Rows.Select(r => r.IsMatch), Is.EqualTo(new[] { true, false }));
				StringAssert.Contains("scrTextName=\"XYZ\"", data.ToXml());
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}

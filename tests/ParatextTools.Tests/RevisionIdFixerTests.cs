/*
 * Builds a repository with two commits and writes a progress file whose chapter entries hold the
 * second revision, an id the repository lacks, and an empty value. It then runs the fixer with the
 * reset-to-first-revision option and checks the count it returns and what it saved.
 */
using System;
using System.IO;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Repository;
using Paratext.ToolsMenu;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class RevisionIdFixerTests
	{
		[Test]
		public void FixPointsUnknownChapterRevisionsAtTheFirstRevision()
		{
			string projects = Path.Combine(Path.GetTempPath(), "fx019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			try
			{
				File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00de</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
				File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), "\\id MAT\n\\c 1\n\\v 1 One\n");
				Hg.Default.Init(folder);
				Hg.Default.Add(folder, new[] { "41MATABC.SFM" });
				Hg.Default.Commit(folder, "tester", "first");
				// The first commit's id is the value that unknown entries are expected to get.
				string first = Hg.Default.GetTipId(folder);
				File.WriteAllText(Path.Combine(folder, "42MRKABC.SFM"), "\\id MRK\n");
				Hg.Default.Add(folder, new[] { "42MRKABC.SFM" });
				Hg.Default.Commit(folder, "tester", "second");
				string second = Hg.Default.GetTipId(folder);
				File.WriteAllText(Path.Combine(folder, "ProjectProgress.xml"), "<ProgressPlan><Stage Id=\"s1\"><BookStatus Book=\"40\">" +
					"<Chapter>" + second + "</Chapter><Chapter>gone</Chapter><Chapter></Chapter></BookStatus></Stage></ProgressPlan>");
				ScrTextCollection.Initialize(projects, false);

				// Only one entry is counted as fixed: the known revision stays, and the empty
				// entry is not among those counted.
				Assert.That(ProjectProgressRevisionIdFixer.Fix(ScrTextCollection.Get("ABC"),
					ProjectProgressRevisionIdFixer.ResetType.ToFirstRevision), Is.EqualTo(1));

				string saved = File.ReadAllText(Path.Combine(folder, "ProjectProgress.xml"));
				StringAssert.Contains("<Chapter>" + second + "</Chapter>", saved);
				StringAssert.Contains("<Chapter>" + first + "</Chapter>", saved);
				// The unknown id is replaced, not kept beside the new one.
				StringAssert.DoesNotContain("gone", saved);
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}

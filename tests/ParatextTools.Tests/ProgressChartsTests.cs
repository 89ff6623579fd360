/*
 * Tests how BarGraphDataSet turns a project's progress plan into effort figures. It builds a
 * project holding Mark and a two-stage plan: a drafting task done by chapter at 10 verses per day
 * and a review task done by book at 20 verses per day. Drafting of chapters 1 and 2 is marked
 * complete three days before and three days after a "since" date. Effort is verses divided by the
 * task's verses-per-day rate; the completed effort is split at the since date.
 */
using System;
using System.IO;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.ProjectProgress;
using Paratext.ProjectProgress;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class ProgressChartsTests
	{
		[Test]
		public void BarChartSplitsABooksDoneWorkAtTheSinceDate()
		{
			string projects = Path.Combine(Path.GetTempPath(), "pc019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "PCH");
			Directory.CreateDirectory(folder);
			try
			{
				File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>PCH</Name><Guid>00c1</Guid><FileNamePostPart>PCH.SFM</FileNamePostPart></ScriptureText>");
				// The file prefix 42 holds MRK, while the progress calls below name the book 41;
				// file prefixes and book numbers differ.
				File.WriteAllText(Path.Combine(folder, "42MRKPCH.SFM"), "\\id MRK\n\\c 1\n\\v 1 B\n");
				ScrTextCollection.Initialize(projects, false);
				ProjectProgressInfo progress = ScrTextCollection.Get("PCH").Progress;
				// ModerateBooksVPD is the verses-per-day rate that divides the verse count to give
				// effort.
				var draft = new Task(TaskType.ManualByChapter, "draft", "Draft", "en") { ModerateBooksVPD = 10 };
				var review = new Task(TaskType.ManualByBook, "review", "Review", "en") { ModerateBooksVPD = 20 };
				progress.AddStage().AddTask(draft);
				Stage reviewing = progress.AddStage();
				reviewing.AddTask(review);
				var since = new DateTime(2024, 1, 1);
				draft.SetCompleteStatus(41, 1, true, "Ann", new DateTimeOffset(since.AddDays(-3)));
				draft.SetCompleteStatus(41, 2, true, "Ann", new DateTimeOffset(since.AddDays(3)));

				var data = new BarGraphDataSet(progress, since);
				ScrVers vers = progress.ScrText.Settings.Versification;
				int verses = 0;
				// Totals all last-verse numbers of every chapter of book 41 in the project's
				// versification; the expected efforts are computed from this count.
				for (int c = 1; c <= vers.GetLastChapter(41); c++)
					verses += vers.GetLastVerse(41, c);
				// As an example, with 678 verses the total over all stages is 678/10 + 678/20 =
				// 67.8 + 33.9 = 101.7.
				Assert.That(data.GetTotalEffort("MRK", BarGraphDataSet.AllStagesId), Is.EqualTo(verses / 10f + verses / 20f).Within(0.01));
				// The review stage alone counts only the review task's share, verses / 20.
				Assert.That(data.GetTotalEffort("MRK", reviewing.Id), Is.EqualTo(verses / 20f).Within(0.01));
				// With false, only chapter 1, completed before the since date, is counted: its
				// verses divided by the draft rate of 10.
				Assert.That(data.GetCompletedEffort("MRK", BarGraphDataSet.AllStagesId, false), Is.EqualTo(vers.GetLastVerse(41, 1) / 10f).Within(0.01));
				// With true, only chapter 2, completed after the since date, is counted.
				Assert.That(data.GetCompletedEffort("MRK", BarGraphDataSet.AllStagesId, true), Is.EqualTo(vers.GetLastVerse(41, 2) / 10f).Within(0.01));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}

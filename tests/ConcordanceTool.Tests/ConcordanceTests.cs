using System;
using System.IO;
using System.Linq;
using CBUtilities;
using ConcordanceTool.Data;
using NUnit.Framework;
using Paratext.Data;

namespace ConcordanceTool.Tests
{
	[TestFixture]
	public class ConcordanceTests
	{
		private static Concordance MakeConcordance()
		{
			var conc = new Concordance { TextName = "ABC", TextId = HexId.FromStr("0a1b2c"), Canon = new CustomCanon(new[] { "GEN", "MAT" }) };
			var topic = new ConcTopic { Id = conc.CreateTopicId(), Title = "love" };
			topic.Entries.Add(new ConcEntry { VerseRef = "040005044", SelStart = 4, SelLen = 4, SelText = "love" });
			conc.AddTopic(topic);
			return conc;
		}

		[Test]
		public void SaveAndOpen_KeepsTopicsCanonAndText()
		{
			string path = Path.GetTempFileName();
			try
			{
				Concordance.Save(MakeConcordance(), path);
				Concordance loaded = Concordance.Load(path);

				Assert.That(loaded.TextId, Is.EqualTo(HexId.FromStr("0a1b2c")));
				Assert.That(loaded.Canon.Books, Is.EqualTo(new[] { "GEN", "MAT" }));
				Assert.That(loaded.Topics.Single().Entries.Single().VerseRef, Is.EqualTo("040005044"));
				Assert.That(loaded.Path, Is.EqualTo(path));
				Assert.That(CBGlobal.CurrentIndex, Is.SameAs(loaded));
				// A topic id created after loading follows the highest loaded one.
				Assert.That(loaded.CreateTopicId(), Is.EqualTo(1));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Test]
		public void MainForm_OpenUndoRedoAndSave()
		{
			string path = Path.GetTempFileName();
			string savedPath = path + ".cnc";
			try
			{
				Concordance.Save(MakeConcordance(), path);
				using (var form = new MainForm(path))
				{
					Concordance conc = form.Concordance;
					var topic = new ConcTopic { Id = conc.CreateTopicId(), Title = "peace" };

					form.PerformAction(new AddTopicAction(conc, topic), "Add heading");
					Assert.That(conc.Topics.Length, Is.EqualTo(2));
					form.ActionManager.Undo();
					Assert.That(conc.Topics.Length, Is.EqualTo(1));
					Assert.That(form.ActionManager.RedoDescription, Is.EqualTo("Add heading"));
					form.ActionManager.Redo();
					Assert.That(form.ActionManager.CanRedo, Is.False);

					form.SaveFile(savedPath);
				}
				Assert.That(Concordance.Load(savedPath).Topics.Select(t => t.Title), Is.EqualTo(new[] { "love", "peace" }));
			}
			finally
			{
				File.Delete(path);
				File.Delete(savedPath);
			}
		}

		[Test]
		public void Merge_AddsSourceTopicsWithNewIdsAndSeeLinks()
		{
			Concordance dest = MakeConcordance();
			var source = new Concordance();
			var a = new ConcTopic { Id = source.CreateTopicId(), Title = "joy" };
			var b = new ConcTopic { Id = source.CreateTopicId(), Title = "gladness" };
			b.See.Add(a.Id);
			source.AddTopic(a);
			source.AddTopic(b);

			// The merger is internal to the program; it is called as the program's merge command calls it.
			Type merger = typeof(Concordance).Assembly.GetType("ConcordanceTool.ConcMerger");
			merger.GetMethod("Merge").Invoke(null, new object[] { dest, source, null });

			ConcTopic joy = dest.Topics.Single(t => t.Title == "joy");
			ConcTopic gladness = dest.Topics.Single(t => t.Title == "gladness");
			Assert.That(dest.Topics.Length, Is.EqualTo(3));
			Assert.That(joy.Id, Is.Not.EqualTo(0));
			Assert.That(gladness.See, Is.EqualTo(new[] { joy.Id }));
		}

		[Test]
		public void SortedEntries_FollowTheCanonsBookOrder()
		{
			var conc = new Concordance { Canon = new CustomCanon(new[] { "MAT", "GEN" }) };
			var topic = new ConcTopic { Id = conc.CreateTopicId(), Title = "love" };
			topic.Entries.Add(new ConcEntry { VerseRef = "001002003", SelStart = 0 });
			topic.Entries.Add(new ConcEntry { VerseRef = "040005044", SelStart = 9 });
			topic.Entries.Add(new ConcEntry { VerseRef = "040005044", SelStart = 4 });
			conc.AddTopic(topic);

			Assert.That(ConcordanceUtilities.GetSortedEntries(conc).Select(e => e.VerseRef + ":" + e.SelStart),
				Is.EqualTo(new[] { "040005044:4", "040005044:9", "001002003:0" }));
		}

		[Test]
		public void UpgradeVerseRef_OldFormsBecomeBBBCCCVVV()
		{
			Assert.That(IndexUtilities.UpgradeVerseRef("40005044"), Is.EqualTo("040005044"));
			Assert.That(IndexUtilities.UpgradeVerseRef("MAT005044"), Is.EqualTo("040005044"));
			Assert.That(IndexUtilities.UpgradeVerseRef("040005044"), Is.EqualTo("040005044"));
		}
	}
}

/*
 * Exercises the concordance model and its main form. A saved concordance is reopened, edited
 * through undoable actions and saved under a new path. Topics from a second concordance are merged
 * in, settings survive a save and reload, entries sort by the canon's book order, and old verse
 * reference forms are upgraded to nine digits. Each test builds its own data, and the file test
 * removes both temporary files in a finally block even when an assertion fails.
 */
using System;
using System.Configuration;
using System.Drawing;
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
		/// <summary>
		/// Builds a concordance with one topic holding a single entry on the word "love" at offset
		/// 4, length 4, of Matthew 5:44. The save, open and merge tests share this fixture.
		/// </summary>
		private static Concordance MakeConcordance()
		{
			var conc = new Concordance { TextName = "ABC", TextId = HexId.FromStr("0a1b2c"), Canon = new CustomCanon(new[] { "GEN", "MAT" }) };
			var topic = new ConcTopic { Id = conc.CreateTopicId(), Title = "love" };
			topic.Entries.Add(new ConcEntry { VerseRef = "040005044", SelStart = 4, SelLen = 4, SelText = "love" });
			conc.AddTopic(topic);
			return conc;
		}

		[Test]
		public void MainForm_OpenUndoRedoAndSave()
		{
			string path = Path.GetTempFileName();
			// Saving to a second path means the loaded copy can only come from SaveFile, and its
			// Path must then match the new name.
			string savedPath = path + ".cnc";
			try
			{
				Concordance.Save(MakeConcordance(), path);
				using (var form = new MainForm(path))
				{
					Concordance conc = form.Concordance;
					Assert.That(conc.TextId, Is.EqualTo(HexId.FromStr("0a1b2c")));
					Assert.That(conc.Canon.Books, Is.EqualTo(new[] { "GEN", "MAT" }));
					Assert.That(CBGlobal.CurrentIndex, Is.SameAs(conc));
					var topic = new ConcTopic { Id = conc.CreateTopicId(), Title = "peace" };
					Assert.That(topic.Id, Is.EqualTo(1), "an id made after opening follows the highest one opened");

					// PerformAction runs the action and records it under the given description,
					// which RedoDescription returns after the undo.
					form.PerformAction(new AddTopicAction(conc, topic), "Add heading");
					Assert.That(conc.Topics.Length, Is.EqualTo(2));
					form.ActionManager.Undo();
					Assert.That(conc.Topics.Length, Is.EqualTo(1));
					Assert.That(form.ActionManager.RedoDescription, Is.EqualTo("Add heading"));
					// After the redo the heading is back and nothing is left to redo, so the saved
					// file must hold both titles in order.
					form.ActionManager.Redo();
					Assert.That(form.ActionManager.CanRedo, Is.False);

					form.SaveFile(savedPath);
				}
				Concordance saved = Concordance.Load(savedPath);
				Assert.That(saved.Topics.Select(t => t.Title), Is.EqualTo(new[] { "love", "peace" }));
				Assert.That(saved.Topics[0].Entries.Single().VerseRef, Is.EqualTo("040005044"));
				Assert.That(saved.Path, Is.EqualTo(savedPath));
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
			// Merge is static, so Invoke gets a null target. Dest already holds a topic, so the
			// source topics must receive ids that don't clash, and gladness's See link must follow
			// joy's new id.
			merger.GetMethod("Merge").Invoke(null, new object[] { dest, source, null });

			ConcTopic joy = dest.Topics.Single(t => t.Title == "joy");
			ConcTopic gladness = dest.Topics.Single(t => t.Title == "gladness");
			Assert.That(dest.Topics.Length, Is.EqualTo(3));
			Assert.That(joy.Id, Is.Not.EqualTo(0));
			Assert.That(gladness.See, Is.EqualTo(new[] { joy.Id }));
		}

		[Test]
		public void Settings_KeepTheirDefaultsThroughTheSaveAtExitAndTheNextStart()
		{
			// The program's settings are internal. At exit the program keeps the interface language and saves them; the
			// next start reads them from the settings file.
			var settings = (ApplicationSettingsBase)typeof(MainForm).Assembly.GetType("ConcordanceTool.Properties.Settings").GetProperty("Default").GetValue(null);
			settings["LanguageId"] = "en";
			settings.Save();
			// Reload discards the in-memory values and reads the saved ones, so the assertions
			// check what was persisted rather than what was set.
			settings.Reload();

			Assert.That(settings["ChapterVerseDivider"], Is.EqualTo(":"));
			Assert.That(settings["CutStringHighlightColor"], Is.EqualTo(Color.Yellow));
		}

		[Test]
		public void SortedEntries_FollowTheCanonsBookOrder()
		{
			// The canon lists MAT before GEN, so the book 040 entries come first even though the
			// GEN entry was added first. Within one verse entries order by SelStart, 4 before 9,
			// whatever order they were added in.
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
			// An eight-digit reference gains a leading zero, a three-letter book code becomes its
			// number, and a reference that is already nine digits comes back unchanged.
			Assert.That(IndexUtilities.UpgradeVerseRef("40005044"), Is.EqualTo("040005044"));
			Assert.That(IndexUtilities.UpgradeVerseRef("MAT005044"), Is.EqualTo("040005044"));
			Assert.That(IndexUtilities.UpgradeVerseRef("040005044"), Is.EqualTo("040005044"));
		}
	}
}

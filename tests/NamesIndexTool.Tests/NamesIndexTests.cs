/*
 * Tests the names index tool's data and main form in a temporary folder that SetUp creates and
 * TearDown deletes for every test. Each index comes from MakeIndex, whose custom canon holds only
 * EXO and MAT. The tests import LST and DES files, save and reopen .nix files, and merge one index
 * into another. They also drive undo and redo through the form's action manager and check that a
 * ticked category is saved as included.
 */
using System.IO;
using System.Linq;
using NamesIndexTool.Data;
using NUnit.Framework;
using Paratext.Data;

namespace NamesIndexTool.Tests
{
	[TestFixture]
	public class NamesIndexTests
	{
		/// <summary>
		/// Created anew by SetUp for each test and deleted, with its contents, by TearDown.
		/// </summary>
		private string folder;

		[SetUp]
		public void SetUp()
		{
			folder = Path.Combine(Path.GetTempPath(), "NamesIndexTests" + System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
		}

		[TearDown]
		public void TearDown()
		{
			Directory.Delete(folder, true);
		}

		private static NamesIndex MakeIndex()
		{
			return new NamesIndex { TextName = "ABC", Canon = new CustomCanon(new[] { "EXO", "MAT" }) };
		}

		[Test]
		public void ImportLst_GroupsVersesByNameAndDropsBooksOutsideTheCanon()
		{
			// Aaron has a verse in each canon book. Abel's only verse is in a book outside the
			// canon, so the import makes no Abel entry, which Single below relies on.
			File.WriteAllLines(Path.Combine(folder, "NAMES.LST"), new[]
			{
				"1 Aaron##02004014",
				"1 Aaron##40001003",
				"1 Abel##01004002",
			});
			// The description line is matched to its name by the same "1 Aaron" start, and the
			// text after ** becomes the description.
			File.WriteAllLines(Path.Combine(folder, "NAMES.DES"), new[] { "1 Aaron**brother of Moses" });
			NamesIndex ni = MakeIndex();

			new LSTFileImporter(ni).ImportDirectory(folder);

			NIEntry aaron = ni.Entries.Single();
			Assert.That(aaron.Name, Is.EqualTo("Aaron"));
			// Imported references come back with nine digits, one leading zero more than in the
			// LST file.
			Assert.That(aaron.Verses, Is.EqualTo(new[] { "002004014", "040001003" }));
			Assert.That(aaron.Description, Is.EqualTo("brother of Moses"));
		}

		[Test]
		public void MainForm_OpenMergeAndUndoRedo()
		{
			NamesIndex ni = MakeIndex();
			var aaron = new NIEntry { Id = ni.CreateTopicId(), Name = "Aaron", AlwaysShow = true };
			ni.AddEntry(aaron);
			string path = Path.Combine(folder, "a.nix");
			NamesIndex.Save(ni, path);
			NamesIndex other = MakeIndex();
			var abel = new NIEntry { Id = other.CreateTopicId(), Name = "Abel", AlwaysShow = true };
			var cain = new NIEntry { Id = other.CreateTopicId(), Name = "Cain", AlwaysShow = true };
			cain.See.Add(abel.Id);
			other.AddEntry(abel);
			other.AddEntry(cain);
			string otherPath = Path.Combine(folder, "b.nix");
			NamesIndex.Save(other, otherPath);

			using (var form = new MainForm(path))
			{
				Assert.That(form.NamesIndex.Canon.Books, Is.EqualTo(new[] { "EXO", "MAT" }));
				form.MergeFile(otherPath);
				NamesIndex merged = form.NamesIndex;
				Assert.That(merged.Entries.Select(e => e.Name), Is.EqualTo(new[] { "Aaron", "Abel", "Cain" }));
				NIEntry mergedAbel = merged.Entries.Single(e => e.Name == "Abel");
				// Merged entries get ids following the highest id of the opened index, and Cain's
				// See list is rewritten to Abel's new id.
				Assert.That(mergedAbel.Id, Is.EqualTo(1), "the ids given follow the highest one opened");
				Assert.That(merged.Entries.Single(e => e.Name == "Cain").See, Is.EqualTo(new[] { mergedAbel.Id }));

				// The delete goes through the action manager so that Undo restores Abel and Redo
				// removes him again; the same merged entry list is checked each time.
				form.ActionManager.DoAction(new DeleteEntryAction(merged, mergedAbel), form, "Delete name");
				Assert.That(merged.Entries.Select(e => e.Name), Is.EqualTo(new[] { "Aaron", "Cain" }));
				form.ActionManager.Undo();
				Assert.That(merged.Entries.Select(e => e.Name), Does.Contain("Abel"));
				form.ActionManager.Redo();
				Assert.That(merged.Entries.Select(e => e.Name), Does.Not.Contain("Abel"));
			}
		}
	
		[Test]
		public void ChooseCategories_TickedCategoriesAreSavedAsIncluded()
		{
			NamesIndex ni = MakeIndex();
			ni.AddEntry(new NIEntry { Id = ni.CreateTopicId(), Name = "Aaron", Category = "person" });
			ni.AddEntry(new NIEntry { Id = ni.CreateTopicId(), Name = "Egypt", Category = "place" });
			string path = Path.Combine(folder, "c.nix");
			NamesIndex.Save(ni, path);

			using (var form = new MainForm(path))
			{
				// The category list is found by control name. Index 1 is ticked, and the saved
				// index shows that index 1 is "place".
				var categories = (System.Windows.Forms.CheckedListBox)form.Controls.Find("uiCategories", true).Single();
				categories.SetItemChecked(1, true);
				form.SaveFile(path);
			}

			Assert.That(NamesIndex.Load(path).IncludedCategories, Is.EqualTo(new[] { "place" }));
		}
}
}

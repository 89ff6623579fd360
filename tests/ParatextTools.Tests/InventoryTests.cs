/*
 * Opens the characters inventory on a project whose MAT 1:1 holds the tested character twice. It
 * checks the count and the occurrence list, then marks the character invalid with the button. It
 * checks that a new CharactersCheck reads the character back as invalid. The form's private
 * controls are reached by reflection through the local Field.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Checking;
using Paratext.Checks;
using Paratext.Checks.Checks;
using Paratext.Data;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class InventoryTests
	{
		[Test]
		public void CharacterInventoryCountsACharacterAndSavesItInvalid()
		{
			string projects = Path.Combine(Path.GetTempPath(), "inv019-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "INV"));
			File.WriteAllText(Path.Combine(projects, "INV", "Settings.xml"),
				"<ScriptureText><Name>INV</Name><Guid>1a1a</Guid><FileNamePostPart>INV.SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, "INV", "41MATINV.SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 ab\u00A7 b\u00A7.\n");
			InventoryForm form = null;
			try
			{
				ScrTextCollection.Initialize(projects, false);
				var scrText = ScrTextCollection.Get("INV");
				form = InventoryFormRepository.Show(scrText, new CharactersCheck());
				// A second Show for the same project and check returns the form already open.
				Assert.That(InventoryFormRepository.Show(scrText, new CharactersCheck()), Is.SameAs(form));
				object Field(string name) => typeof(InventoryForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				form.SelectedItem = "\u00A7";
				var row = ((ListView)Field("listItems")).Items["\u00A7"];
				// Column 2 holds the count, which is 2 for the two occurrences in the verse.
				Assert.That(row.SubItems[2].Text, Is.EqualTo("2"));
				Assert.That(((ListView)Field("listOccurrences")).Items.Count, Is.EqualTo(2));

				((Button)Field("btnInvalid")).PerformClick();

				// A new check reads the invalid list from the project, so this proves the button
				// saved it.
				var reread = new CharactersCheck();
				reread.Initialize(new ChecksDataSource(scrText));
				Assert.That(reread.InvalidItems, Is.EqualTo("\u00A7"));
				// Column 1 holds the status, updated in the open list.
				Assert.That(((ListView)Field("listItems")).Items["\u00A7"].SubItems[1].Text, Is.EqualTo("Invalid"));
			}
			finally
			{
				// The form is closed before its project folder is deleted.
				form?.Close();
				Directory.Delete(projects, true);
			}
		}
	}
}

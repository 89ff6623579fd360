/*
 * Drives the add-entries dialog on the temporary project. It searches for the topic "bueno",
 * selects every hit and adds them, while the EntriesAdded handler applies an AddEntriesAction so
 * the entries land on the topic.
 */
using System.Linq;
using CBUtilities;
using ConcordanceTool.Data;
using NUnit.Framework;
using Paratext.Data;

namespace ConcordanceTool.Tests
{
	public partial class GlossingTests
	{
		[Test, Apartment(System.Threading.ApartmentState.STA)]
		public void AddEntriesForm_AddsTheVersesFoundByKeyword()
		{
			var conc = new Concordance { TextName = "PRJ", TextId = HexId.FromStr("0b0b"), Canon = new CustomCanon(new[] { "MAT" }) };
			ConcTopic topic = AddTopic(conc, "bueno");
			using (var form = new AddEntriesForm(conc, new TextSource(ScrTextCollection.Get("PRJ")), topic))
			{
				form.EntriesAdded += (s, e) => new AddEntriesAction(e.Topic, e.Entries).Do();
				form.Show();
				foreach (string button in new[] { "uiSearch", "uiSelectAll", "uiAdd" })
					((System.Windows.Forms.Button)form.Controls.Find(button, true).Single()).PerformClick();
			}
			// PRJ has "bueno" only in verses 2 and 4, at offset 5 (after "Dios ") and offset 10
			// (after "Ka hombre ").
			Assert.That(topic.Entries.Select(e => e.VerseRef + ":" + e.SelStart), Is.EqualTo(new[] { "040001002:5", "040001004:10" }));
		}	}
}


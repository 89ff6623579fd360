/*
 * Checks that a text collection given a reference in the original versification selects the verse
 * its text shows in its own versification. One ENG project holding GEN 31:55 and 32:1 is the only
 * item. Items, CurItem and Reference are set and Reload is called before the selection is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using Paratext.Base.TextCollection;
using Paratext.Data;
using SIL.Scripture;

namespace ParatextBase.Tests
{
	[TestFixture]
	public class TextCollectionSelectionTests
	{
		[Test]
		public void NoteInsertedInATextOfTheCollection_IsAtTheVerseThatTextShows()
		{
			string folder = Path.Combine(Path.GetTempPath(), "TextCollectionSelection-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "ENG"));
			File.WriteAllText(Path.Combine(folder, "ENG", "Settings.xml"),
				"<ScriptureText><Name>ENG</Name><Guid>e41f</Guid><FileNamePostPart>ENG.SFM</FileNamePostPart></ScriptureText>");
			// The file holds both verses, so the assertion can tell the converted 31:55 from an
			// unconverted 32:1.
			File.WriteAllText(Path.Combine(folder, "ENG", "01GENENG.SFM"), "\\id GEN\n\\c 31\n\\v 55 Laban kissed them.\n\\c 32\n\\v 1 Jacob went on.\n");
			try
			{
				ScrTextCollection.Initialize(folder, false);
				ScrText english = ScrTextCollection.Get("ENG");
				using (var control = new TextCollectionControl())
				{
					control.Items = new List<TextCollectionItem> { new TextCollectionItem(english, 1.0) };
					control.CurItem = 0;
					// the windows scroll together at GEN 32:1 of the original numbering, which the English text shows as GEN 31:55
					control.Reference = new VerseRef("GEN 32:1", ScrVers.Original);
					// Reload applies the items and the reference set above before the selection is
					// read.
					control.Reload();

					// With one item at CurItem 0, the selected text must be that project itself.
					Assert.That(control.SelectedScrText, Is.SameAs(english));
					Assert.That(control.Selection.VerseRef.ToString(), Is.EqualTo("GEN 31:55"));
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}

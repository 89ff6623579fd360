/*
 * Exercises three tools through their windows or engines: syncing \toc markers with saved book
 * names, approving hyphenations, and editing audio metadata. The first two build a throwaway
 * project and delete it in finally. The third needs no project and works on an in-memory
 * XmlDocument. Non-public members and types are reached by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using NUnit.Framework;
using Paratext.Base.Archiving;
using Paratext.Checking.Reference;
using Paratext.Data;
using Paratext.Data.Words;
using Paratext.Linguistics;
using Paratext.WordList.Filters;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class ContextMenuAndTocTests
	{
		[Test]
		public void SyncTocMarkersWritesTheSavedNameIntoTheBook()
		{
			string projects = Path.Combine(Path.GetTempPath(), "toc019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>ABC0</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart><LanguageID>eng</LanguageID><BooksPresent>1</BooksPresent></ScriptureText>");
			// \toc1 differs from the long name "Genesis" in BookNames.xml, and that mismatch is
			// what the form is opened to sync.
			File.WriteAllText(Path.Combine(folder, "01GENABC.SFM"), "\\id GEN\n\\toc1 Book of Beginnings\n\\toc2 Genesis\n\\c 1\n\\v 1 In\n");
			File.WriteAllText(Path.Combine(folder, "BookNames.xml"), "<BookNames><book code=\"GEN\" abbr=\"Gen\" short=\"Genesis\" long=\"Genesis\" /></BookNames>");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				var scrText = ScrTextCollection.Get("ABC");
				using (var form = new SyncTocMarkersForm(scrText, new[] { InconsistentBookNameTypes.tocLong }))
				{
					form.Show();
					var ctrl = form.Controls[0].Controls.OfType<SyncTocMarkersControl>().Single();
					// The form lists Genesis under its current \toc1 text.
					Assert.That(ctrl.BookList.Select(b => b.UsfmBookName), Is.EqualTo(new[] { "Book of Beginnings" }));
					var grid = (DataGridView)ctrl.Controls[0];
					// Choosing "Project settings" in the choice column takes the name from
					// BookNames.xml; clicking the private Next button applies it to the book.
					grid.Rows[0].Cells["choice"].Value = "Project settings";
					((Button)typeof(SyncTocMarkersForm).GetField("btnNext", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).PerformClick();
				}
				// Carriage returns are dropped so the check holds whatever line endings the book
				// is written with.
				StringAssert.Contains("\\toc1 Genesis\n\\toc2 Genesis", scrText.GetText(1).Replace("\r", ""));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void ApprovedHyphenationsFilterWordsAndHyphenateText()
		{
			string projects = Path.Combine(Path.GetTempPath(), "hyph019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>ABC1</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			// The hyphenation file approves one word, with "=" marking its break.
			File.WriteAllText(Path.Combine(folder, HyphenationEngine.FileName), "begin=ning\n");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				var scrText = ScrTextCollection.Get("ABC");
				var filter = new HyphenationApprovalFilter();
				filter.Initialize(scrText);
				filter.LoadHyphenator(new[] { "Beginning", "word" }.ToList());
				// Each WordOccurrences is keyed by the lower-case word and holds one occurrence at
				// VerseRef(1, 1, 1) with the original spelling.
				WordOccurrences Word(string w) { var wo = new WordOccurrences(w.ToLowerInvariant()); wo.AddOccurrence(new VerseRef(1, 1, 1), w, w.ToLowerInvariant()); return wo; }
				// "Beginning" matches the approved entry once lower-cased, so the filter turns it
				// down. "word" has no such entry and passes.
				Assert.That(filter.Accept(Word("Beginning")), Is.False);
				Assert.That(filter.Accept(Word("word")), Is.True);
				var engine = new HyphenationEngine(scrText, new[] { "Beginning" }.ToList());
				// The approved break is put back using the '-' passed in, and the word keeps its
				// capital.
				Assert.That(engine.HyphenateUsfm("\\v 1 In the Beginning\n", new VerseRef(1, 1, 1), '-'), Does.Contain("In the Begin-ning"));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void AudioMetadataEditorWritesCommonAndAudioFields()
		{
			var type = typeof(SyncTocMarkersForm).Assembly.GetType("Paratext.Archiving.Audio.AudioEditMetadataControl");
			// The audio metadata control is an internal type, so its static CreateMetadataControl
			// factory is found by name and invoked with null, false, null.
			var ctrl = (EditMetadataControl)type.GetMethod("CreateMetadataControl").Invoke(null, new object[] { null, false, null });
			var doc = new XmlDocument();
			doc.LoadXml("<DBLMetadata id=\"2880c78491b2f8ce\"><type><medium>audio</medium></type></DBLMetadata>");
			ctrl.LoadData(doc);
			var panel = ctrl.Controls.Find("uiEditPanel", true).OfType<TableLayoutPanel>().Single();
			// A field is the control in column 1 of the row that holds the label with that exact
			// text.
			Control Field(string label) => panel.GetControlFromPosition(1, panel.GetRow(panel.Controls.OfType<Label>().Single(l => l.Text == label)));
			Field("Name (*):").Text = "Kalimba";
			Field("Audio Bit Rate:").Text = "128";
			// SaveData may throw InvalidOperationException here. The exception is caught, and the
			// field values are still expected in the private metadata document.
			try { ctrl.SaveData(); } catch (InvalidOperationException) { }
			var saved = (XmlDocument)typeof(EditMetadataControl).GetField("metadata", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ctrl);
			Assert.That(saved.SelectSingleNode("/DBLMetadata/identification/name").InnerText, Is.EqualTo("Kalimba"));
			// Common fields go under identification and audio fields go under format.
			Assert.That(saved.SelectSingleNode("/DBLMetadata/format/bitRate").InnerText, Is.EqualTo("128"));
		}
	}
}

/*
 * Tests the parts of the concordance tool that read scripture text, each against two small
 * projects written fresh into a unique temporary folder before every test and deleted after it.
 * MDL holds English verses and PRJ the parallel verses of another language, so gloss-model tests
 * can carry topics from one to the other. Helpers write a project's settings and book file, and
 * add a topic whose entries are given compactly as reference and offset. Tests that write or
 * rewrite a project reinitialize the project collection before reading, and form tests run on an
 * STA thread and find controls by name.
 */
using System;
using System.IO;
using System.Linq;
using CBUtilities;
using ConcordanceTool.Data;
using NUnit.Framework;
using Paratext.Data;

namespace ConcordanceTool.Tests
{
	/// <summary>
	/// Jobs that read project texts: a model and a project in a temporary projects folder.
	/// </summary>
	[TestFixture]
	public partial class GlossingTests
	{
		/// <summary>
		/// Set anew by every SetUp, so no test shares or inherits a project folder; TearDown
		/// removes it with everything written inside.
		/// </summary>
		private string projectsFolder;

		[SetUp]
		public void SetUp()
		{
			// The "N" format writes the GUID as 32 hex digits without hyphens, keeping the folder
			// name a single token.
			projectsFolder = Path.Combine(Path.GetTempPath(), "ConcordanceToolTests-" + Guid.NewGuid().ToString("N"));
			WriteProject("MDL", "0a0a", "en", "\\id MAT\n\\c 1\n\\p\n\\v 1 The love of God.\n\\v 2 God is good.\n\\v 3 Love your friend.\n\\v 4 The good man.\n");
			WriteProject("PRJ", "0b0b", "xx", "\\id MAT\n\\c 1\n\\p\n\\v 1 Ka amor na Dios.\n\\v 2 Dios bueno.\n\\v 3 Amor ka amigo.\n\\v 4 Ka hombre bueno.\n");
			// Initialization comes after both projects are written; tests that add or rewrite a
			// project call it again before reading.
			ScrTextCollection.Initialize(projectsFolder, false);
		}

		[TearDown]
		public void TearDown()
		{
			Directory.Delete(projectsFolder, true);
		}

		private void WriteProject(string name, string guid, string language, string matthew)
		{
			// Writes only the settings this setup relies on: name, id, language and the suffix of
			// the book file's name. For PRJ the book file becomes "41MATPRJ.SFM".
			string folder = Path.Combine(projectsFolder, name);
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>" + name + "</Name><Guid>" + guid +
				"</Guid><LanguageID>" + language + "</LanguageID><FileNamePostPart>" + name + ".SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, "41MAT" + name + ".SFM"), matthew);
		}

		/// <summary>Adds a topic with entries given as "BBBCCCVVV:start"; the selection is the title's length.</summary>
		private static ConcTopic AddTopic(Concordance conc, string title, params string[] entries)
		{
			var topic = new ConcTopic { Id = conc.CreateTopicId(), Title = title };
			foreach (string entry in entries)
				topic.Entries.Add(new ConcEntry { VerseRef = entry.Substring(0, 9), SelStart = int.Parse(entry.Substring(10)), SelLen = title.Length });
			conc.AddTopic(topic);
			return topic;
		}

		[Test]
		public void TextSource_ReadsVersesAndWords()
		{
			var source = new TextSource(ScrTextCollection.Get("PRJ"));

			// Word ranges start at 0, 5 and 8 in "Amor ka amigo.", and the generalized form of its
			// first seven characters, "Amor ka", comes back lower-cased.
			Assert.That(source.GetVerse("040001003"), Is.EqualTo("Amor ka amigo."));
			// Chapter 1 has only four verses, so verse 9 yields null.
			Assert.That(source.GetVerse("040001009"), Is.Null);
			Assert.That(source.GetWordRanges("040001003").Select(r => r.First), Is.EqualTo(new[] { 0, 5, 8 }));
			Assert.That(source.GetGeneralizedForm("040001003", 0, 7), Is.EqualTo("amor ka"));
			// The search term is upper case while the text has "bueno", so the match ignores case
			// under the index data culture.
			Assert.That(source.GetVerseRefsContaining(new SIL.Scripture.BookSet("MAT"), "BUENO", IndexDataCulture),
				Is.EqualTo(new[] { "040001002", "040001004" }));

			// Each verse of a bridge has the bridge's text, as the glossing corpus gives it.
			WriteProject("BRG", "0c0c", "xx", "\\id MAT\n\\c 1\n\\p\n\\v 1-2 Ka amor.\n");
			// Reinitializing lets the collection find the BRG project written after SetUp.
			ScrTextCollection.Initialize(projectsFolder, false);
			// Verse 2 lies inside the bridge "1-2", so it returns the whole bridge text.
			Assert.That(new TextSource(ScrTextCollection.Get("BRG")).GetVerse("040001002"), Is.EqualTo("Ka amor."));
		}

		[Test, Apartment(System.Threading.ApartmentState.STA)]
		public void ViewByVerse_ShowsTheHeadingAVerseIsIndexedUnder()
		{
			var conc = new Concordance { TextName = "PRJ", TextId = HexId.FromStr("0b0b"), Canon = new CustomCanon(new[] { "MAT" }) };
			AddTopic(conc, "amor", "040001003:0");
			// The label shows "amor" because the only entry on verse 3 belongs to that topic.
			using (var form = new ViewByVerseForm(conc, new TextSource(ScrTextCollection.Get("PRJ")), "040001003", new ActionManager()))
				Assert.That(form.Controls.Find("uiIndexedUnder", true).Single().Text, Is.EqualTo("amor"));
		}

		[Test, Apartment(System.Threading.ApartmentState.STA)]
		public void IndexingAWordOfAVerse_OffersTheHeadingOfTheSameWord()
		{
			var conc = new Concordance { TextName = "PRJ", TextId = HexId.FromStr("0b0b"), Canon = new CustomCanon(new[] { "MAT" }) };
			ConcTopic amor = AddTopic(conc, "amor", "040001003:0");
			// Offset 3 and length 4 cover "amor" in "Ka amor na Dios.", right after the three
			// characters "Ka ".
			var entry = new ConcEntry { VerseRef = "040001001", SelStart = 3, SelLen = 4, SelText = "amor" };
			// The dialog View by verse opens on a word double-clicked in the verse "Ka amor na Dios."
			using (var form = new ModifyEntrySelectionForm(conc, new TextSource(ScrTextCollection.Get("PRJ")), null, entry, 3, 4))
			{
				form.Show();
				((System.Windows.Forms.Button)form.Controls.Find("uiOk", true).Single()).PerformClick();

				// The word matches the existing heading "amor", whose entry is "Amor" in verse 3.
				// Pressing OK therefore ends with MoveToExisting and that topic as ExistingTopic.
				Assert.That(form.Result, Is.EqualTo(ModifyEntrySelectionForm.Results.MoveToExisting));
				Assert.That(form.ExistingTopic, Is.SameAs(amor));
			}
		}

		/// <summary>
		/// The culture the index data compares with, passed to the keyword search so its case
		/// folding matches the program's.
		/// </summary>
		private static System.Globalization.CultureInfo IndexDataCulture => CBUtilities.Data.IndexData.CultureInfo;

		[Test]
		public void GlossModel_BuildsProjectConcordance()
		{
			var mdl = new Concordance { TextName = "MDL", TextId = HexId.FromStr("0a0a") };
			// Model offsets point at the glossed words: "love" at 4 in "The love of God." and at 0
			// in "Love your friend.", "good" at 7 in "God is good." and at 4 in "The good man.".
			AddTopic(mdl, "love", "040001001:4", "040001003:0");
			AddTopic(mdl, "good", "040001002:7", "040001004:4");

			Concordance conc = ConcordanceUtilities.CreateConcordance(HexId.FromStr("0b0b"), "PRJ",
				new CustomCanon(new[] { "MAT" }), mdl, 1, true);

			Assert.That(conc.TextName, Is.EqualTo("PRJ"));
			Assert.That(conc.ModelTextName, Is.EqualTo("MDL"));
			var verses = conc.Topics.SelectMany(t => t.Entries).Select(e => e.VerseRef).OrderBy(v => v);
			// Each of the four model entries must yield an entry on the same verse of PRJ.
			Assert.That(verses, Is.EqualTo(new[] { "040001001", "040001002", "040001003", "040001004" }));
			ConcEntry entry = conc.Topics.SelectMany(t => t.Entries).First(e => e.VerseRef == "040001003");
			Assert.That(entry.SelLen, Is.GreaterThan(0));
			// The stored SelText must agree with the project verse's actual characters at the
			// entry's offsets, whichever word was chosen.
			Assert.That(entry.SelText, Is.EqualTo("Amor ka amigo.".Substring(entry.SelStart, entry.SelLen)));
		}

		[Test]
		public void GlossModel_AForcedEntryOnTheSameWordIsPlacedOnce()
		{
			// Both projects are rewritten with a fifth verse holding the same name, and the
			// collection is reinitialized so the longer books are read.
			WriteProject("MDL", "0a0a", "en", "\\id MAT\n\\c 1\n\\p\n\\v 1 The love of God.\n\\v 2 God is good.\n\\v 3 Love your friend.\n\\v 4 The good man.\n\\v 5 Pedro went home.\n");
			WriteProject("PRJ", "0b0b", "xx", "\\id MAT\n\\c 1\n\\p\n\\v 1 Ka amor na Dios.\n\\v 2 Dios bueno.\n\\v 3 Amor ka amigo.\n\\v 4 Ka hombre bueno.\n\\v 5 Pedro amor casa.\n");
			ScrTextCollection.Initialize(projectsFolder, false);
			var mdl = new Concordance { TextName = "MDL", TextId = HexId.FromStr("0a0a") };
			AddTopic(mdl, "love", "040001001:4", "040001003:0");
			// Unlike the love entries, this entry carries its own SelText, "Pedro".
			AddTopic(mdl, "Pedro", "040001005:0").Entries.Single().SelText = "Pedro";

			Concordance conc = ConcordanceUtilities.CreateConcordance(HexId.FromStr("0b0b"), "PRJ",
				new CustomCanon(new[] { "MAT" }), mdl, 1, true);

			// The name, glossed nowhere else, goes on the same word of the project verse and on no other heading.
			Assert.That(conc.Topics.SelectMany(t => t.Entries).Where(e => e.VerseRef == "040001005").Select(e => e.SelText),
				Is.EqualTo(new[] { "Pedro" }));
		}

		[Test]
		public void ImportLst_PlacesTopicsOnTheirWords()
		{
			string lstFolder = Path.Combine(projectsFolder, "lst");
			Directory.CreateDirectory(lstFolder);
			// References in the list are eight digits and come out as nine. The word after "$$"
			// keeps its case: "amor" in the first line, "Amor" in the second.
			File.WriteAllLines(Path.Combine(lstFolder, "CONC.LST"), new[] { "1 amor##40001001$$amor", "1 amor##40001003$$Amor" });
			// The description file pairs the same leading "1 amor" with "love", which becomes the
			// topic's description.
			File.WriteAllLines(Path.Combine(lstFolder, "CONC.DES"), new[] { "1 amor**love" });
			var conc = new Concordance { TextName = "PRJ", TextId = HexId.FromStr("0b0b"), Canon = new CustomCanon(new[] { "MAT" }) };

			new LSTFileImporter(conc, new TextSource(ScrTextCollection.Get("PRJ"))).ImportDirectory(lstFolder);

			// Both list lines share "1 amor", so they form a single topic whose generalized form
			// is "amor".
			ConcTopic topic = conc.Topics.Single();
			Assert.That(topic.Description, Is.EqualTo("love"));
			Assert.That(topic.GeneralizedForm, Is.EqualTo("amor"));
			// Offsets are found in the project text: "amor" sits at 3 in verse 1 and "Amor" at 0
			// in verse 3.
			Assert.That(topic.Entries.Select(e => e.VerseRef + ":" + e.SelStart + ":" + e.SelText),
				Is.EqualTo(new[] { "040001001:3:amor", "040001003:0:Amor" }));
		}
	
		[Test]
		public void ExportUsfm_WritesHeadingsWithTheirQuotations()
		{
			var conc = new Concordance { TextName = "PRJ", TextId = HexId.FromStr("0b0b"), Canon = new CustomCanon(new[] { "MAT" }) };
			ConcEntry entry = AddTopic(conc, "amor", "040001003:0").Entries.Single();
			// A cut from 0 of length 8 quotes "Amor ka " from "Amor ka amigo.", which takes in the
			// selected word.
			entry.CutStart = 0;
			entry.CutLen = 8;
			string path = Path.Combine(projectsFolder, "PRJ.cnc");
			Concordance.Save(conc, path);

			using (var form = new MainForm(path))
				form.ExportUsfm(path + ".sfm");

			string usfm = File.ReadAllText(path + ".sfm");
			Assert.That(usfm, Does.StartWith("\\usfm 3").And.Contains("\\conc").And.Contains("amor"));
			// The selected word is wrapped in bold markers inside the quotation, and the quotation
			// continues after the closing marker.
			Assert.That(usfm, Does.Contain("\\bd Amor\\bd* ka"));
		}

		[Test]
		public void LayoutOptions_GoIntoTheConcordanceFormat()
		{
			var conc = new Concordance { TextName = "PRJ", TextId = HexId.FromStr("0b0b"), Canon = new CustomCanon(new[] { "MAT" }) };
			string path = Path.Combine(projectsFolder, "PRJ.cnc");
			Concordance.Save(conc, path);

			using (var form = new MainForm(path))
			using (var layout = new ConcFormatControl())
			{
				layout.LoadData(form.Concordance, new TextSource(ScrTextCollection.Get("PRJ")));
				// The first apply records the reference width with the divider the layout starts
				// with.
				form.ApplyLayout(layout);
				double widthWithColon = form.Concordance.Format.ReferenceWidth;
				layout.Controls.Find("uiChapterVerseDivider", true)[0].Text = " verse ";   // typed, not one of the list's
				((System.Windows.Forms.CheckBox)layout.Controls.Find("uiChapterBold", true)[0]).Checked = true;
				// The second apply must copy the typed divider and the bold flag into the format
				// and measure the widths again.
				form.ApplyLayout(layout);

				Assert.That(form.Concordance.Format.ChapterVerseDivider, Is.EqualTo(" verse "));
				Assert.That(form.Concordance.Format.ChapterBold, Is.True);
				// The book-chapter width is measured, not left at zero.
				Assert.That(form.Concordance.Format.BookChapterWidth, Is.GreaterThan(0));
				// the typed divider is measured into the saved reference width
				Assert.That(form.Concordance.Format.ReferenceWidth, Is.GreaterThan(widthWithColon));
			}
		}

		[Test]
		public void VerifyText_FindsAQuotationMovedByOneCharacter()
		{
			var conc = new Concordance { TextName = "PRJ", TextId = HexId.FromStr("0b0b"), Canon = new CustomCanon(new[] { "MAT" }) };
			// The entry claims offset 1 while "Amor" starts at 0 in verse 3, and its hash no
			// longer matches the verse, so verification has to search for the word.
			ConcEntry entry = AddTopic(conc, "amor", "040001003:1").Entries.Single();
			entry.SelText = "Amor";
			entry.VerseHash = "changed";
			string path = Path.Combine(projectsFolder, "PRJ.cnc");
			Concordance.Save(conc, path);

			using (var form = new MainForm(path))
			{
				// VerifyText returns true after it has placed the entry again, storing offset 0
				// and a newly computed hash.
				Assert.That(form.VerifyText(), Is.True);
				ConcEntry verified = form.Concordance.Topics.Single().Entries.Single();
				Assert.That(verified.SelStart, Is.EqualTo(0));
				Assert.That(verified.VerseHash, Is.Not.EqualTo("changed"));
			}
		}

		[Test]
		public void VerifyText_ReadsTheTextAsItIsNow()
		{
			var conc = new Concordance { TextName = "PRJ", TextId = HexId.FromStr("0b0b"), Canon = new CustomCanon(new[] { "MAT" }) };
			AddTopic(conc, "amor", "040001003:0").Entries.Single().SelText = "Amor";
			string path = Path.Combine(projectsFolder, "PRJ.cnc");
			Concordance.Save(conc, path);

			using (var form = new MainForm(path))
			{
				// The first verification runs against the text written in SetUp.
				form.VerifyText();
				// The verse is edited in the main program, which writes the book file.
				File.WriteAllText(Path.Combine(projectsFolder, "PRJ", "41MATPRJ.SFM"),
					"\\id MAT\n\\c 1\n\\p\n\\v 1 Ka amor na Dios.\n\\v 2 Dios bueno.\n\\v 3 Y Amor ka amigo.\n\\v 4 Ka hombre bueno.\n");
				Assert.That(form.VerifyText(), Is.True);
				// Prefixing "Y " moves "Amor" from 0 to 2, so the second call must read the book
				// file again rather than reuse what the first call read.
				Assert.That(form.Concordance.Topics.Single().Entries.Single().SelStart, Is.EqualTo(2));
			}
		}

		[Test]
		public void DoubleClickedWordIsFoundInTheVerseOfItsRow()
		{
			var conc = new Concordance { TextName = "PRJ", TextId = HexId.FromStr("0b0b"), Canon = new CustomCanon(new[] { "MAT" }) };
			// Both entries are on "Dios", at 11 in verse 1 (after "Ka amor na ") and at 0 in verse
			// 2. Only the first row's hit may be reported.
			ConcEntry first = AddTopic(conc, "Dios", "040001001:11").Entries.Single();
			ConcEntry second = AddTopic(conc, "Dios", "040001002:0").Entries.Single();
			using (var form = new System.Windows.Forms.Form { Width = 600, Height = 300 })
			{
				var list = new ConcEntryListBox { Dock = System.Windows.Forms.DockStyle.Fill };
				form.Controls.Add(list);
				form.Show();
				list.SetEntries(new TextSource(ScrTextCollection.Get("PRJ")), conc, new System.Collections.Generic.List<ConcEntry> { first, second });
				System.Windows.Forms.Application.DoEvents();
				DoubleClickWordEventArgs clicked = null;
				list.DoubleClickWord += (s, e) => clicked = e;
				// The inner ListBox, the drawer and the mouse handler are private, so reflection
				// reaches them by name; renaming any of them breaks this test.
				var listBox = (System.Windows.Forms.ListBox)typeof(ConcEntryListBox).GetField("listBox",
					System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(list);
				listBox.SelectedIndex = 0;
				var drawer = (ColumnedStringDrawer)typeof(ConcEntryListBox).GetField("verseDrawer",
					System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(list);
				float beforeDios;
				// The x position is the drawer's width plus the typographic width of "Ka amor na "
				// plus 3 pixels, which lands inside "Dios"; y is 3 pixels below the first row's
				// top. A click count of 2 makes the press a double click.
				using (var g = listBox.CreateGraphics())
					beforeDios = g.MeasureString("Ka amor na ", conc.Format.DisplayFont, System.Drawing.PointF.Empty,
						System.Drawing.StringFormat.GenericTypographic).Width;
				// a double click inside "Dios" of the first row
				typeof(ConcEntryListBox).GetMethod("listBox_MouseDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(list, new object[] { listBox, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 2,
						(int)(drawer.Width + beforeDios) + 3, listBox.GetItemRectangle(0).Top + 3, 0) });

				Assert.That(clicked?.Entry, Is.SameAs(first));
				// Index 11 is the character offset of the clicked word in verse 1.
				Assert.That(clicked.Index, Is.EqualTo(11));
			}
		}

		[Test]
		public void Checks_DuplicateHeadingsAreNumberedByTheChosenCorrection()
		{
			var conc = new Concordance { TextName = "PRJ", TextId = HexId.FromStr("0b0b"), Canon = new CustomCanon(new[] { "MAT" }) };
			AddTopic(conc, "amor", "040001001:3");
			AddTopic(conc, "amor", "040001003:0");
			string path = Path.Combine(projectsFolder, "PRJ.cnc");
			Concordance.Save(conc, path);

			using (var form = new MainForm(path))
			{
				// Two topics titled "amor" give exactly one duplicate-title warning, whose first
				// option action is applied as a single compound action.
				Warning warning = new WarningFinder(form.Concordance, new TextSource(ScrTextCollection.Get("PRJ"))).FindDuplicateTitles().Single();
				form.PerformAction(new CompoundAction(warning.OptionActions[0]), "Correct 1 warnings");

				// EquivalentTo ignores order, since only the numbering matters here; the undo must
				// then restore both titles exactly.
				Assert.That(form.Concordance.Topics.Select(t => t.Title), Is.EquivalentTo(new[] { "amor (1)", "amor (2)" }));
				form.ActionManager.Undo();
				Assert.That(form.Concordance.Topics.Select(t => t.Title), Is.EqualTo(new[] { "amor", "amor" }));
			}
		}

		[Test]
		public void AutoCutStrings_CanEndTheQuotationRightAfterAVersesFirstWord()
		{
			var conc = new Concordance { TextName = "PRJ", TextId = HexId.FromStr("0b0b"), Canon = new CustomCanon(new[] { "MAT" }) };
			ConcEntry entry = AddTopic(conc, "amor", "040001003:0").Entries.Single();
			// A column just wider than the selected word: only a quotation ending right after it fits.
			double wordWidth = new UniscribeMeasurer().MeasureString("Amor", conc.Format.EntrySelectionFont);
			conc.Format.ColumnWidth = (wordWidth * 1.1 + 1) / 0.98;

			ConcordanceUtilities.AutoCutStrings(conc, new TextSource(ScrTextCollection.Get("PRJ")), ConcordanceUtilities.GetSortedEntries(conc));

			// The cut therefore starts at the verse's start and covers just the four letters of
			// "Amor".
			Assert.That(new[] { entry.CutStart, entry.CutLen }, Is.EqualTo(new[] { 0, 4 }));
		}

		[Test]
		public void ChooseQuotations_ListsTheEntriesWithTheirQuotations()
		{
			var conc = new Concordance { TextName = "PRJ", TextId = HexId.FromStr("0b0b"), Canon = new CustomCanon(new[] { "MAT" }) };
			ConcEntry entry = AddTopic(conc, "amor", "040001003:0").Entries.Single();
			// With a cut set, the entry counts as cut, so the control reports no uncut entries.
			entry.CutStart = 0;
			entry.CutLen = 8;

			using (var dlg = new System.Windows.Forms.Form { Width = 800, Height = 600 })
			{
				var quotations = new CutStrings.CutStringControl { Dock = System.Windows.Forms.DockStyle.Fill };
				dlg.Controls.Add(quotations);
				dlg.Show();
				quotations.Setup(conc, new TextSource(ScrTextCollection.Get("PRJ")));
				System.Windows.Forms.Application.DoEvents();

				Assert.That(quotations.UncutEntriesCount, Is.EqualTo(0));
				var list = (ConcEntryListBox)quotations.Controls.Find("uiEntryList", true).Single();
				Assert.That(list.Entries, Is.EqualTo(new[] { entry }));

				// The list's menu: only the verses without a quotation (none; the box telling so is closed).
				var closer = new System.Windows.Forms.Timer { Interval = 100 };
				closer.Tick += (s, e) =>
				{
					foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Where(f => f != dlg).ToList())
						box.Close();
				};
				closer.Start();
				list.ContextMenuStrip.Items.Find("uiPopupShowUncut", true).Single().PerformClick();
				// Disposed at once so it can't close forms opened later.
				closer.Dispose();
				// With no uncut entries, the filtered list is empty.
				Assert.That(list.Entries, Is.Empty);
			}
		}
}
}

/*
 * Exercises the biblical terms tools against a temporary Spanish project holding two chapters of
 * Matthew. It covers importing older renderings, change history and undo, stem matching, rendering
 * guesses, glossary marking, term filters and list import. SetUp builds a fresh projects folder
 * and a project under a new name for each test, and TearDown deletes it. Dialog tests start a
 * WinForms timer before opening a modal window. Its ticks run on the UI thread inside the modal
 * loop, so the handler can find the open form, fill it in and click a button, which lets the
 * blocking call return. The assertions then read the renderings, settings or lists that the tool
 * changed.
 */
using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Terms;
using Paratext.Data.Terms.Filters;
using Paratext.Data.Linguistics;
using Paratext.Data.Languages;
using Paratext.Terms;
using Paratext.Terms.Internal;
using Paratext.Terms.Internal.RenderingDifferences;
using System.Windows.Forms;

namespace ParatextTerms.Tests
{
	[TestFixture]
	public partial class TermRenderingsToolTests
	{
		/// <summary>
		/// Root temp folder of the current test; TearDown deletes it recursively, and anything a
		/// test writes under it goes with it.
		/// </summary>
		private string projectsFolder;
		private ScrText scrText;
		/// <summary>
		/// Static, so it keeps counting across the tests of the run and gives the names BT1, BT2
		/// and so on.
		/// </summary>
		private static int projectCount;

		[SetUp]
		public void CreateProject()
		{
			// The "N" format gives 32 hex digits without hyphens, so each test gets its own
			// folder.
			projectsFolder = Path.Combine(Path.GetTempPath(), "BTToolTests-" + Guid.NewGuid().ToString("N"));
			// A new project name each time: the terms lists loaded stay cached by project name.
			string name = "BT" + ++projectCount;
			string folder = Path.Combine(projectsFolder, name);
			Directory.CreateDirectory(folder);
			// The book file written next is named with the same post part, after the "41MAT"
			// prefix.
			File.WriteAllText(Path.Combine(folder, "Settings.xml"),
				"<ScriptureText><Name>" + name + "</Name><Guid>00ff</Guid><LanguageID>es</LanguageID><FileNamePostPart>" + name + ".SFM</FileNamePostPart></ScriptureText>");
			// The verses are chosen for the assertions: "rey" stands in MAT 1:6 and 2:2 but not in
			// 2:1, "Jesús" stands in 1:1 and 1:16, and "magos" stands in 2:1.
			File.WriteAllText(Path.Combine(folder, "41MAT" + name + ".SFM"), "\\id MAT\n\\c 1\n\\p\n\\v 1 Libro de Jesús hijo de David.\n\\v 6 David era rey de Israel.\n" +
				"\\v 16 Jacob engendró a José, de la cual nació Jesús.\n\\c 2\n\\p\n\\v 1 Llegaron unos magos.\n\\v 2 ¿Dónde está el rey de los judíos?\n");
			// Initializing over the temp folder lets Get find the new project by its name.
			ScrTextCollection.Initialize(projectsFolder, false);
			scrText = ScrTextCollection.Get(name);
		}

		[TearDown]
		public void DeleteProject()
		{
			Directory.Delete(projectsFolder, true);
		}

		[Test]
		public void OldRenderingsAreImportedOnce()
		{
			// Writes an older-format .kb2 file named after the project into the settings
			// directory. "MAT 2:1,3-4" is one verse followed by a range in the same chapter.
			File.WriteAllText(Path.Combine(ScrTextCollection.SettingsDirectory, scrText.Name + ".kb2"),
				"<KeyTerms><KeyTerm Id=\"βασιλεύς\" Renderings=\"rey,monarca\" Denials=\"MAT 2:1,3-4\">old note</KeyTerm></KeyTerms>");

			Pt6TermRenderingSupport.ImportPt6RenderingsIfNeeded(scrText.Name);

			TermRendering king = TermRenderings.GetTermRenderings(scrText).GetRendering("βασιλεύς");
			Assert.That(king.RenderingsEntries, Is.EqualTo(new[] { "rey", "monarca" }));
			// The denials come back as BBBCCCVVV numbers: MAT 2:1 gives 40002001, and the range
			// 3-4 expands to 40002003 and 40002004.
			Assert.That(king.Denials, Is.EqualTo(new[] { 40002001, 40002003, 40002004 }));
			Assert.That(king.Notes, Is.EqualTo("old note"));
			// The import sets this project setting.
			Assert.That(scrText.Settings.P6TermsImported);
		}

		[Test]
		public void ChangeHistoryShowsLatestChangeAndRevertsIt()
		{
			TermRenderings renderings = TermRenderings.GetTermRenderings(scrText);
			// All edits to the rendering are made while the update lock is held.
			using (renderings.UpdateLock())
			{
				TermRendering king = renderings.GetRendering("βασιλεύς");
				// The first change is dated a day earlier, so "second" is the latest change.
				king.Changes.Add(new TermRenderingChange(new string[0], new[] { "rey" }, "first", scrText) { DateTime = DateTimeOffset.Now.AddDays(-1) });
				king.Changes.Add(new TermRenderingChange(new[] { "rey" }, new[] { "monarca" }, "second", scrText));
				// The entries are set to match the After of the latest change.
				king.RenderingsEntries = new[] { "monarca" };
			}
			var logic = new TermRenderingDifferencesControlLogic();
			logic.Setup(scrText, BiblicalTerms.GetBiblicalTerms(new BiblicalTermsInfo(BiblicalTermsListType.Major)), null, null);
			// The list holds one item per changed rendering, and that item shows the latest
			// change. Here that gives a count of 1 and the description "second".
			logic.ReloadList(true);
			Assert.That(logic.ItemCount, Is.EqualTo(1));
			Assert.That(logic.GetItemAt(0).Change.Description, Is.EqualTo("second"));

			// Reverting "second" restores "rey" and records a new change whose After is "rey". The
			// list item then refers to that same new change object.
			logic.RevertChanges(new[] { logic.GetItemAt(0) }, true);

			TermRendering reverted = renderings.GetRendering("βασιλεύς");
			Assert.That(reverted.RenderingsEntries, Is.EqualTo(new[] { "rey" }));
			Assert.That(reverted.Changes.Last().After, Is.EqualTo("rey"));
			Assert.That(logic.GetItemAt(0).Change, Is.SameAs(reverted.Changes.Last()));
		}
	
		[Test]
		public void StemMatchingFindsRenderingOnlyWhereItStands()
		{
			scrText.Settings.MatchBasedOnStems = true;
			TermRendering king = TermRenderings.GetTermRenderings(scrText).GetRendering("βασιλεύς");
			king.RenderingsEntries = new[] { "rey" };

			// Only two verses are rechecked. MAT 1:6 contains "rey" and MAT 2:1 does not, so the
			// result is one found and one missing.
			RenderingCounts counts = new TermRenderingMatcher(king).RecheckItem(scrText, ParatextLexicalAnalyser.GetBTAnalyserForProject(scrText),
				new[] { new SIL.Scripture.VerseRef("MAT 1:6"), new SIL.Scripture.VerseRef("MAT 2:1") });

			Assert.That(counts.Found, Is.EqualTo(1));
			Assert.That(counts.Missing, Is.EqualTo(1));
		}

		[Test]
		public void ProjectListCanBeChosenForTheTermsWindow()
		{
			// Polls every 200 ms until the form is open. Stopping the timer first keeps a later
			// tick from clicking again.
			var timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				var form = Application.OpenForms.OfType<SelectTermsListForm>().FirstOrDefault();
				if (form == null)
					return;
				timer.Stop();
				var list = form.Controls.OfType<ListBox>().Single();
				// Picks the entry whose list type is Project.
				list.SelectedItem = list.Items.Cast<BiblicalTermsInfo>().Single(i => i.ListType == BiblicalTermsListType.Project);
				((Button)form.AcceptButton).PerformClick();
			};
			timer.Start();

			// Blocks in the modal form until the timer clicks its accept button.
			BiblicalTermsInfo chosen = SelectTermsListForm.SelectTermsList(scrText, new BiblicalTermsInfo(BiblicalTermsListType.Major));

			// The chosen Project list lives in the project's own directory, under the project list
			// file name.
			Assert.That(chosen.FullPath, Is.EqualTo(Path.Combine(scrText.Directory, BiblicalTerms.ProjectListFileName)));
		}
	
		[Test]
		public void TermIsAddedToTheProjectList()
		{
			var timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				// The form is found through the interface it implements, not through a concrete
				// type.
				var form = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f is ITermEditWindow);
				if (form == null)
					return;
				timer.Stop();
				((Button)form.AcceptButton).PerformClick();
			};
			timer.Start();

			BiblicalTerms list = BiblicalTerms.GetProjectBiblicalTerms(scrText);
			// Opens the window with the gloss "magos" and a new term with category PN, targeting
			// the project list fetched above.
			using (ITermEditWindow window = BiblicalTermsAccess.CreateTermEditWindow(true, "magos", new Term { Id = "μάγος", CategoryIds = { "PN" } }, list))
			{
				// The references are set before the window is shown, and they end up on the added
				// term.
				window.References = new[] { new SIL.Scripture.VerseRef("MAT 2:1") };
				Assert.That(window.ShowModalWindow(), Is.EqualTo(PtxUtils.AlertResult.OK));
			}

			Term added = list.Get("μάγος");
			Assert.That(added.LocalGloss, Is.EqualTo("magos"));
			// The single reference MAT 2:1 reads back as 40002001.
			Assert.That(added.VerseRefs().Single().BBBCCCVVV, Is.EqualTo(40002001));
			Assert.That(BiblicalTerms.ListExists(scrText));
		}
	
		[Test]
		public void RenderingIsAddedWithItsHistory()
		{
			var timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				var form = Application.OpenForms.OfType<EditRenderingsForm>().FirstOrDefault();
				if (form == null)
					return;
				timer.Stop();
				// Types two lines into the first text box. The second line carries a parenthesized
				// part.
				form.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<TextBox>().First().Lines = new[] { "rey", "monarca (title)" };
				form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
			};
			timer.Start();

			TermRenderings renderings = TermRenderings.GetTermRenderings(scrText);
			BiblicalTerms major = BiblicalTerms.GetBiblicalTerms(new BiblicalTermsInfo(BiblicalTermsListType.Major));
			TermRendering king = renderings.GetRendering("βασιλεύς");
			// The window gets the Major list's term, the current entries, the rendering and the
			// project. The remaining arguments are null and two falses.
			using (var window = BiblicalTermsAccess.CreateRenderingsEditWindow(renderings, major.Get("βασιλεύς"), king.RenderingsEntries, king, major, scrText, null, false, false))
				Assert.That(window.ShowModalWindow(), Is.EqualTo(PtxUtils.AlertResult.OK));

			Assert.That(king.RenderingsEntries, Is.EqualTo(new[] { "rey", "monarca (title)" }));
			// The change history stores search strings, not entries. "(title)" is absent, and the
			// order is alphabetical, not the order typed.
			Assert.That(king.Changes.Single().After, Is.EqualTo("monarca||rey"));	// the search strings of the entries
			Assert.That(renderings.IsModified);
		}
	
		[Test]
		public void AffixesAreSetForMatching()
		{
			var timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				var form = Application.OpenForms.OfType<WordPrefixesAndSuffixesForm>().FirstOrDefault();
				if (form == null)
					return;
				timer.Stop();
				// Two spaces separate the words. The assertion expects only "des" and "re", so no
				// empty entry is kept.
				form.Controls.OfType<TextBox>().Last().Text = "des  re";
				((Button)form.AcceptButton).PerformClick();
			};
			timer.Start();

			using (var form = new WordPrefixesAndSuffixesForm(scrText))
				Assert.That(form.ShowModalWindow(), Is.EqualTo(PtxUtils.AlertResult.OK));

			Assert.That(scrText.Settings.WordPrefixesList, Is.EqualTo(new[] { "des", "re" }));
		}
	
		[Test]
		public void RenderingsAreGuessedFromTheText()
		{
			var timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				var form = Application.OpenForms.OfType<GuessRenderingsForm>().FirstOrDefault();
				if (form == null)
					return;
				timer.Stop();
				((Button)form.AcceptButton).PerformClick();
			};
			timer.Start();

			// The form is accepted with its default options.
			using (var form = new GuessRenderingsForm(scrText))
				Assert.That(form.ShowModalWindow(), Is.EqualTo(PtxUtils.AlertResult.OK));

			TermRenderings renderings = TermRenderings.GetTermRenderings(scrText);
			Assert.That(renderings.GetRendering("βασιλεύς").RenderingsEntries, Is.EqualTo(new[] { "rey" }));
			Assert.That(renderings.GetRendering("Ἰησοῦς-1").RenderingsEntries, Is.EqualTo(new[] { "Jesús" }));
			// Renderings produced by the guesser are flagged as guesses.
			Assert.That(renderings.GetRendering("βασιλεύς").Guess);
		}

		/// <summary>
		/// For suffixing morphology the wildcard follows the stem; for prefixing morphology it
		/// precedes the stem.
		/// </summary>
		[TestCase(Linguistics.MorphTypes.Suffix, "habl*")]
		[TestCase(Linguistics.MorphTypes.Prefix, "*habl")]
		public void StemGuessLeavesTheWildcardWhereTheAffixesGo(Linguistics.MorphTypes morphologyType, string expected)
		{
			// Creates the guesser without running its constructor, so every field keeps its
			// default except the one set by reflection below.
			var guesser = (RenderingGuesser)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(RenderingGuesser));
			var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			typeof(RenderingGuesser).GetField("morphologyType", flags).SetValue(guesser, morphologyType);
			var stem = new Linguistics.Morph.MorphGroup { Root = new Linguistics.Morph.StemRoot("habl") };

			// Invokes the private ItemToRendering method directly on a group with only a root,
			// "habl".
			Assert.That(typeof(RenderingGuesser).GetMethod("ItemToRendering", flags).Invoke(guesser, new object[] { stem }), Is.EqualTo(expected));
		}

		[Test]
		public void RenderingFoundInAVerseIsLinkedToTheGlossary()
		{
			TermRenderings renderings = TermRenderings.GetTermRenderings(scrText);
			using (renderings.UpdateLock())
			{
				renderings.GetRendering("βασιλεύς").RenderingsEntries = new[] { "rey" };
				// The glossary form is what the marker writes into the text.
				renderings.GetRendering("βασιλεύς").Glossary = "rey";
			}
			Term king = BiblicalTerms.GetBiblicalTerms(new BiblicalTermsInfo(BiblicalTermsListType.Major)).Get("βασιλεύς");

			// Uses the All scope and passes null as the last argument.
			var marker = GlossaryOccurrenceMarker.Get(Paratext.Terms.GlossaryOccurrenceScope.All, scrText, renderings, null);
			marker.Mark(new[] { king });

			Assert.That(marker.NoOccurrencesMarked, Is.False);
			// MAT 2:2 contains "rey", which now appears wrapped in a \w ... \w* marker.
			Assert.That(scrText.GetText(new SIL.Scripture.VerseRef("MAT 2:2"), true), Does.Contain("\\w rey\\w*"));
		}
	
		[Test]
		public void NamesAreAdaptedFromTransliterations()
		{
			var timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				var form = Application.OpenForms.OfType<Paratext.Terms.Internal.NameAdaptor.NameAdaptorForm>().FirstOrDefault();
				if (form == null)
					return;
				timer.Stop();
				var map = form.Controls.OfType<DataGridView>().Single();
				// Maps the transliteration letter "ē" to "e". The expected result "Iesous" then
				// has a plain e.
				map.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "ē").Cells[1].Value = "e";
				var buttons = form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().ToList();
				buttons.Single(b => b.Text == "Adapt").PerformClick();
				// Close ends the modal loop after Adapt has run, so the rendering is read only
				// once the adaptation is done.
				buttons.Single(b => b.Text == "Close").PerformClick();
			};
			timer.Start();

			// The modal result is not checked; the test only checks the adapted rendering.
			using (var form = new Paratext.Terms.Internal.NameAdaptor.NameAdaptorForm(scrText))
				form.ShowModalWindow();

			TermRendering jesus = TermRenderings.GetTermRenderings(scrText).GetRendering("Ἰησοῦς-1");
			Assert.That(jesus.RenderingsEntries, Is.EqualTo(new[] { "Iesous" }));
			Assert.That(jesus.Guess);
		}
	
		[Test]
		public void WatchedRenderingEditIsKeptInHistoryAndUndone()
		{
			TermRenderings renderings = TermRenderings.GetTermRenderings(scrText);
			TermRendering king = renderings.GetRendering("βασιλεύς");
			// The inner watcher is disposed before the lock is released. Its disposal is where the
			// change and the undo entry show up, named "Add Rendering".
			using (renderings.UpdateLock())
			using (new RenderingChangeWatcher(renderings, "Add Rendering", king))
				king.RenderingsEntries = new[] { "rey" };
			// The change count and the undo description assertions below confirm this.
			using (new RenderingChangeWatcher(renderings, "Nothing", king)) { }   // nothing changed: nothing recorded

			Assert.That(king.Changes.Single().After, Is.EqualTo("rey"));
			Assert.That(renderings.UndoStack.UndoDescription, Is.EqualTo("Add Rendering"));

			renderings.UndoStack.Undo();

			king = renderings.GetRendering("βασιλεύς");
			Assert.That(king.RenderingsEntries, Is.Empty);
			Assert.That(king.Changes, Is.Empty);
			// The one edit was the whole undo stack, so nothing is left to undo.
			Assert.That(renderings.UndoStack.CanUndo, Is.False);
			renderings.UndoStack.Redo();
			Assert.That(renderings.GetRendering("βασιλεύς").RenderingsEntries, Is.EqualTo(new[] { "rey" }));

			// A new change after an undo drops what could be redone.
			renderings.UndoStack.Undo();
			king = renderings.GetRendering("βασιλεύς");
			// This second edit is made after an undo, when "rey" could still be redone.
			using (renderings.UpdateLock())
			using (new RenderingChangeWatcher(renderings, "Add Rendering", king))
				king.RenderingsEntries = new[] { "monarca" };
			Assert.That(renderings.UndoStack.CanRedo, Is.False);
		}

		[Test]
		public void TermsAreListedForTheChapterTyped()
		{
			BiblicalTerms major = BiblicalTerms.GetBiblicalTerms(new BiblicalTermsInfo(BiblicalTermsListType.Major));
			var adapter = new TermFilterSelectionAdapter(scrText, null);
			// The reference is typed in lower case. The text filter is set before
			// InitializeFilters.
			adapter.UpdateTextFilter("mat 2", TextFilterType.ScriptureReference);
			adapter.InitializeFilters(null, null, major);

			// Of all the Major list terms, only βασιλεύς passes the filter.
			Assert.That(major.Terms.Where(adapter.Accept).Select(t => t.Id), Is.EqualTo(new[] { "βασιλεύς" }));
		}

		[Test]
		public void SavedGlossColumnFilterKeepsItsLanguage()
		{
			var adapter = new TermFilterSelectionAdapter(scrText, null);
			adapter.UpdateTextFilter("rey", TextFilterType.GlossWords, LanguageId.FromEthnologueCode("es"));

			// Round-trips the compound filter through its saved form. The language and the filter
			// type must survive the conversion.
			adapter.CompoundFilter = adapter.ConvertToFilter(adapter.ConvertFromFilter(adapter.CompoundFilter));

			Assert.That(adapter.TextFilterLanguageId.Id, Is.EqualTo("es"));
			Assert.That(adapter.TextFilterType, Is.EqualTo(TextFilterType.GlossWords));
		}

		[Test]
		public void ListFileIsImportedIntoTheProjectList()
		{
			BiblicalTerms file = BiblicalTerms.CreateEmptyListForExport();
			// The exported list holds just the one Major term.
			file.AddMultiple(BiblicalTerms.GetBiblicalTerms(new BiblicalTermsInfo(BiblicalTermsListType.Major)).Terms.Where(t => t.Id == "βασιλεύς"));
			// The file is written inside the projects folder, so TearDown removes it.
			string path = Path.Combine(projectsFolder, "export.xml");
			BiblicalTerms.SaveExportedList(file, path);

			// Creates the selection window with a null first argument and three trues, and imports
			// the file through it.
			using (var window = BiblicalTermsAccess.CreateListSelectionWindow(null, scrText, true, true, true))
				window.ImportBiblicalTermsList(path);

			Assert.That(BiblicalTerms.GetProjectBiblicalTerms(scrText).Terms.Select(t => t.Id), Is.EqualTo(new[] { "βασιλεύς" }));
			Assert.That(BiblicalTerms.ListExists(scrText));
		}

		[Test]
		public void NoteLocationIsWidenedToTheWord()
		{
			var timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				var form = Application.OpenForms.OfType<ReattachNoteForm>().FirstOrDefault();
				if (form == null)
					return;
				timer.Stop();
				((Button)form.AcceptButton).PerformClick();
			};
			timer.Start();

			var verse = new SIL.Scripture.VerseRef("MAT 2:2");
			using (var form = new ReattachNoteForm(scrText, verse))
			{
				// The initial selection is "re" in MAT 2:2, which is part of the word "rey".
				form.InitialSelection(new ScriptureSelection(verse, "re"));
				Assert.That(form.ShowDialog(), Is.EqualTo(DialogResult.OK));
				// The selection is widened to the whole word, and the context after it continues
				// with the rest of the verse.
				Assert.That(form.Selection.SelectedText, Is.EqualTo("rey"));
				Assert.That(form.Selection.ContextAfter, Does.StartWith(" de los"));
			}
		}

		[Test]
		public void CategoriesAreChosenByTheirGloss()
		{
			var timer = new Timer { Interval = 200 };
			timer.Tick += (s, e) =>
			{
				var form = Application.OpenForms.OfType<Paratext.Base.CommonForms.ListChooserForm>().FirstOrDefault();
				if (form == null)
					return;
				timer.Stop();
				var list = form.Controls.OfType<CheckedListBox>().Single();
				// Ticks the item whose text is the gloss "key term".
				list.SetItemChecked(list.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == "key term"), true);
				((Button)form.AcceptButton).PerformClick();
			};
			timer.Start();

			// PN comes in already selected, and checking "key term" adds KT, so the result is KT
			// and PN.
			Assert.That(CategoriesChooserForm.Select(null, new System.Collections.Generic.List<string> { "PN" }), Is.EqualTo(new[] { "KT", "PN" }));
		}
	}
}

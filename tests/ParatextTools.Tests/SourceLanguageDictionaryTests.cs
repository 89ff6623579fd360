using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.Data;
using Paratext.SourceLanguageTools;
using PtxUtils.Progress;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class SourceLanguageDictionaryTests
	{
		/// <summary>The Greek dictionary SDBGX (headwords ἄγγελος with a sense citing MAT 1:1 and one citing JHN 1:1, λόγος with its alternate form λογίζομαι, and Ἀβραάμ) in the resources of the projects folder</summary>
		private static void MakeDictionary(string projects)
		{
			string folder = Path.Combine(projects, "_Resources", "SDBGX");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>SDBGX</Name><FullName>Greek dictionary</FullName>" +
				"<TranslationInfo>XmlDictionary::</TranslationInfo></ScriptureText>");
			File.WriteAllText(Path.Combine(folder, DatabaseInfo.SettingsFileName), "<DictionaryInfo FileName=\"SDBGX.sfm\" KeyMarker=\"\\lem\" " +
				"KeyLanguage=\"greek\" ScriptureText=\"GRK\" LevelMarker=\"\\frm \\num\" DomainMarker=\"\\lex \\con\" ReferenceFields=\"\\ref\" ReferencesEncoded=\"true\">" +
				"<Field Marker=\"\\lem\" Label=\"Lemma\" /><Field Marker=\"\\frm\" Label=\"Sense\" /><Field Marker=\"\\gls\" Label=\"Gloss\" Paragraph=\"true\" /><Field Marker=\"\\ref\" Label=\"References\" /></DictionaryInfo>");
			File.WriteAllText(Path.Combine(folder, "SDBGX.sfm"), "\\lem ἄγγελος\n\\frm a\n\\gls messenger\n\\ref H!! H#!\n\\frm b\n\\gls angel\n\\ref K!! K#!\n" +
				"\\lem λόγος\n\\alt [λογίζομαι]\n\\gls word\n\\ref 04000100100010000\n\\lem Ἀβραάμ\n\\gls Abraham\n");
		}

		/// <summary>Runs the main window as the program starts it, on a projects folder in the home folder made for the test
		/// (with the dictionary and the texts given: name, book number, USFM); shown runs once it is up and closes it.</summary>
		private static void RunMainWindow(Action<MainForm> shown, params Tuple<string, int, string>[] texts)
		{
			string projects = ProgramStart.MakeProjectsFolder();
			MakeDictionary(projects);
			foreach (var text in texts)
			{
				Directory.CreateDirectory(Path.Combine(projects, text.Item1));
				File.WriteAllText(Path.Combine(projects, text.Item1, "Settings.xml"), "<ScriptureText><Name>" + text.Item1 +
					"</Name><Guid>0e5" + text.Item1 + "</Guid><FileNamePostPart>" + text.Item1 + ".SFM</FileNamePostPart></ScriptureText>");
			}
			try
			{
				ProgramStart.Run();
				foreach (var text in texts)
				{
					ScrText scrText = ScrTextCollection.Get(text.Item1);
					File.WriteAllText(Path.Combine(projects, text.Item1, scrText.Settings.BookFileName(text.Item2)), text.Item3);
				}
				ProgressUtils.Implementation = new PtxUtils.UI.Progress.ProgressUtilsImpl();	// as Main sets it
				using (var main = new MainForm())
				{
					// The windows fill themselves from the program's message loop, so the test looks at them from there
					main.Shown += (sender, e) => shown(main);
					using (var guard = new Timer { Interval = 30000, Enabled = true })
					{
						guard.Tick += (sender, e) => main.Close();	// ends the test should the window not close itself
						Application.Run(main);
					}
				}
			}
			finally
			{
				ProgramStart.End();
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void MainWindowGoDictionaryOpensTheDictionaryWindowOnTheEntry()
		{
			string entry = null, page = null, title = null;
			RunMainWindow(main =>
			{
				main.GoDictionary("SDBGX", "Ἀβραάμ");
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					SLTDictionaryForm window = main.Windows.ParatextWindows.OfType<SLTDictionaryForm>().SingleOrDefault();
					entry = window?.DictionaryEntry;
					page = window?.webDIC.GetDocument();
					title = window?.Text;
					main.Close();
				});
			});
			Assert.That(entry, Is.EqualTo("Ἀβραάμ"));
			Assert.That(page, Does.Contain("Abraham").And.Not.Contains("word"));
			Assert.That(title, Is.EqualTo("Dictionary: Greek dictionary"));
		}

		[Test]
		public void InterlinearLemmaMenuShowsTheDictionarySensesCitingTheVerse()
		{
			string page = null;
			RunMainWindow(main =>
			{
				// the Greek text's window on MAT 1:1 (as a saved layout reopens it); its lemma menu names the dictionary
				var window = new SLTInterlinear();
				window.RestoreMemento(new SLTInterlinear.SourceTextFormMemento { SourceTextCanon = "GRK", ShowLemmas = true },
					new VerseRef(40, 1, 1, ScrVers.Original));
				var items = (System.Collections.Generic.List<ToolStripMenuItem>)typeof(SLTInterlinear)
					.GetMethod("GetSubMenuItems", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[] { "L", "ἄγγελος" });
				items.First(item => item.Text == "Greek dictionary (SDBGX)").PerformClick();
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					SLTDictionaryForm dictionaryWindow = main.Windows.ParatextWindows.OfType<SLTDictionaryForm>().SingleOrDefault();
					page = dictionaryWindow?.webDIC.GetDocument();
					dictionaryWindow?.Close();	// (so that the layout saved keeps no dictionary window for the next test)
					main.Close();
				});
			}, greekText);
			// only the sense citing MAT 1:1, with the link to the whole entry
			Assert.That(page, Does.Contain("messenger").And.Contain("see full entry").And.Not.Contain("angel"));
		}

		/// <summary>Matthew 1:1 of the Greek text, with its lemma</summary>
		private static readonly Tuple<string, int, string> greekText = Tuple.Create("GRK", 40,
			"\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 \\w angelos|lemma=\"ἄγγελος\" x-gloss=\"messenger\"\\w*\r\n");

		[Test]
		public void DictionaryReferenceLinkOpensTheSourceTextWindowOnTheVerse()
		{
			string page = null, title = null;
			RunMainWindow(main =>
			{
				main.GoDictionary("SDBGX", "λόγος");
				ProgressUtils.InvokeLaterOnUIThread(() =>
				{
					// a click on the link of the entry's reference to MAT 1:1 (the page's navigation the window handles)
					SLTDictionaryForm dictionaryWindow = main.Windows.ParatextWindows.OfType<SLTDictionaryForm>().SingleOrDefault();
					typeof(SLTDictionaryForm).GetMethod("webDIC_BeforeNavigate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dictionaryWindow,
						new object[] { dictionaryWindow.webDIC, new quavitra.BeforeNavigateEventArgs("scripture.php?0400010010001", null) });
					ProgressUtils.InvokeLaterOnUIThread(() =>
					{
						SLTInterlinear window = main.Windows.ParatextWindows.OfType<SLTInterlinear>().SingleOrDefault();
						page = ((quavitra.HtmlEditorAdaptor)typeof(SLTInterlinear).GetField("webINT", BindingFlags.NonPublic | BindingFlags.Instance)
							.GetValue(window))?.GetDocument();
						title = window?.Text;
						window?.Close();
						dictionaryWindow?.Close();
						main.Close();
					});
				});
			}, greekText, Tuple.Create("HEB", 1, "\\id GEN\r\n\\c 1\r\n\\p\r\n\\v 1 bereshit\r\n"));
			// the window on the canon the dictionary's text is part of shows the verse from the Greek text
			Assert.That(title, Is.EqualTo("GRK: MAT 1:1"));
			Assert.That(page, Does.Contain("angelos"));
		}

		[Test]
		public void DictionaryWindowFindsStepsAndGoesBackThroughEntries()
		{
			string projects = Path.Combine(Path.GetTempPath(), "slt019-" + Guid.NewGuid().ToString("N"));
			MakeDictionary(projects);
			ScrTextCollection.Implementation = null;
			ScrTextCollection.Initialize(projects, false);
			ProgressUtils.Implementation = new PtxUtils.UI.Progress.ProgressUtilsImpl();
			ProgressUtils.IsMainFormClosing = false;
			var seen = new System.Collections.Generic.List<string>();
			string page = null;
			try
			{
				using (var window = new SLTDictionaryForm { DictionaryIndex = SLTDictionaryForm.GetEmptyDictionaryIndex() })
				{
					// each step is looked at once the window has filled itself on the message loop
					window.Shown += (sender, e) =>
					{
						window.ShowDictionary("SDBGX", "λογιζομαι");	// found without its accents: the alternate form
						ProgressUtils.InvokeLaterOnUIThread(() =>
						{
							seen.Add(window.DictionaryEntry);
							page = window.webDIC.GetDocument();
							window.MenuGotoEntryNext.PerformClick();
							seen.Add(window.DictionaryEntry);
							window.MenuGotoEntryNext.PerformClick();	// past the last entry: stays
							seen.Add(window.DictionaryEntry);
							window.MenuGotoBack.PerformClick();
							ProgressUtils.InvokeLaterOnUIThread(() =>
							{
								seen.Add(window.DictionaryEntry);
								window.Close();
							});
						});
					};
					using (var guard = new Timer { Interval = 30000, Enabled = true })
					{
						guard.Tick += (sender, e) => window.Close();	// ends the test should the window not close itself
						Application.Run(window);
					}
				}
				Assert.That(seen, Is.EqualTo(new[] { "λογίζομαι", "Ἀβραάμ", "Ἀβραάμ", "λογίζομαι" }));
				// the entry's coded reference is a link to its verse
				Assert.That(page, Does.Contain("scripture.php?0400010010001\">MAT 1:1</a>"));
			}
			finally
			{
				ScrTextCollection.Implementation = null;
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void EntryTextKeepsItsBracketsInsideItsParentheses()
		{
			string projects = Path.Combine(Path.GetTempPath(), "slt019-" + Guid.NewGuid().ToString("N"));
			MakeDictionary(projects);
			ScrTextCollection.Implementation = null;
			try
			{
				ScrTextCollection.Initialize(projects, false);
				using (var window = new SLTDictionaryForm())
				{
					Assert.That(window.DoContents("([angel])", 0, 10), Is.EqualTo("([angel]) "));
					Assert.That(window.DoContents("[angel]", 0, 10), Is.EqualTo("[angel] "));
				}
			}
			finally
			{
				ScrTextCollection.Implementation = null;
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void InstalledDictionaryHasEntryForLemmaAndItsAlternateForm()
		{
			string projects = Path.Combine(Path.GetTempPath(), "slt019-" + Guid.NewGuid().ToString("N"));
			MakeDictionary(projects);
			ScrTextCollection.Implementation = null;
			try
			{
				ScrTextCollection.Initialize(projects, false);
				Assert.That(modSLT.GetDictionariesWithEntry("λογίζομαι").Single(), Is.EqualTo(Tuple.Create("SDBGX", "λογίζομαι")));
				Assert.That(modSLT.GetDictionariesWithEntry("ἀγάπη"), Is.Null);
				// Biblical Terms asks with the lemma in lower case and decomposed: the dictionary's headword is given back
				Assert.That(new ModSLTImpl().GetDictionariesWithEntry("Ἀβραάμ".ToLowerInvariant().Normalize(System.Text.NormalizationForm.FormD)).Single(),
					Is.EqualTo(Tuple.Create("SDBGX", "Ἀβραάμ")));
				var dbInfo = new DatabaseInfo();
				Assert.That(dbInfo.LoadSettings("SDBGX"), Is.True);
				SLTDictionary dictionary = SLTDictionary.Get(dbInfo);
				Assert.That(dictionary.GetLinesForEntryIndex(dictionary.FindFirstMatchingSimplifiedEntryIndex("αβρααμ")), Is.EqualTo(new[] { "\\lem Ἀβραάμ", "\\gls Abraham" }));
			}
			finally
			{
				ScrTextCollection.Implementation = null;
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void EntryFollowedByItsAlternateFormGivesItsReferences()
		{
			string projects = Path.Combine(Path.GetTempPath(), "slt019-" + Guid.NewGuid().ToString("N"));
			MakeDictionary(projects);
			ScrTextCollection.Implementation = null;
			try
			{
				ScrTextCollection.Initialize(projects, false);
				var dbInfo = new DatabaseInfo();
				Assert.That(dbInfo.LoadSettings("SDBGX"), Is.True);
				SLTDictionary dictionary = SLTDictionary.Get(dbInfo);
				// λόγος is followed by its alternate form λογίζομαι; its \ref line comes after that
				Assert.That(dictionary.GetReferencesForEntryIndex(dictionary.FindMatchingEntryIndex("λόγος")), Does.Contain("4000100100010000"));
			}
			finally
			{
				ScrTextCollection.Implementation = null;
				Directory.Delete(projects, true);
			}
		}
	}
}

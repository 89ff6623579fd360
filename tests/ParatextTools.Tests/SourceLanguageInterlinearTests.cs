/*
 * Tests the source language interlinear window and the SLT chapter reader behind it. The first two
 * tests build a Hebrew project whose \w words carry lemma, morphology and gloss attributes. They
 * restore an interlinear window inside a plain host form from a memento and read the rendered HTML
 * through the window's private view field. The third test reads a Psalms chapter of a Septuagint
 * project, with its textual comments, straight into SLT's display lists. Each test resets the
 * static project collection and restores the full-chapter setting, so that tests do not leak state
 * into one another.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using Paratext.SourceLanguageTools;
using PtxUtils;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	/// <summary>
	/// Runs on a single-threaded apartment thread, which WinForms controls require.
	/// </summary>
	[TestFixture, Apartment(ApartmentState.STA)]
	public class SourceLanguageInterlinearTests
	{
		[Test]
		public void SavedLayoutReopensTheInterlinearOnTheVerseWithItsWordsLemmasAndGlosses()
		{
			string projects = Path.Combine(Path.GetTempPath(), "slti019-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "HEB"));
			File.WriteAllText(Path.Combine(projects, "HEB", "Settings.xml"),
				"<ScriptureText><Name>HEB</Name><Guid>0e5a</Guid><FileNamePostPart>HEB.SFM</FileNamePostPart></ScriptureText>");
			// Clearing the implementation makes Initialize build a fresh collection for this
			// folder and not reuse one from an earlier test.
			ScrTextCollection.Implementation = null;
			// A user setting that is changed below; finally restores it.
			var fullChapter = Paratext.Properties.Settings.Default.SLTViewFullChapter;
			try
			{
				ScrTextCollection.Initialize(projects, false);
				ScrText heb = ScrTextCollection.Get("HEB");
				// BookFileName(1) gives the settings' file name for Genesis, so the project finds
				// this file.
				File.WriteAllText(Path.Combine(projects, "HEB", heb.Settings.BookFileName(1)), "\\id GEN\r\n\\c 1\r\n\\p\r\n" +
					"\\v 1 \\w בְּרֵאשִׁית|lemma=\"רֵאשִׁית\" x-morph=\"HR/Ncfsa\" x-gloss=\"beginning\"\\w* " +
					"\\w בָּרָא|lemma=\"ברא\" x-morph=\"HVqp3ms\" x-gloss=\"create\"\\w*\\f + \\fr 1:1 \\ft a note\\f*\r\n" +
					"\\v 2 \\w וְהָאָרֶץ|lemma=\"אֶרֶץ\" x-gloss=\"earth\"\\w*\r\n");
				// Shows only the current verse. This is why verse 2's word must be absent from the
				// page.
				Paratext.Properties.Settings.Default.SLTViewFullChapter = false;

				// The layout saved with the window reopens it (as the window collection does: the type the memento
				// names, restored from the memento) on the Hebrew text with lemmas and glosses shown
				var saved = new SLTInterlinear.SourceTextFormMemento { SourceTextCanon = "HEB+NT", ShowLemmas = true, ShowGlosses = true };
				// The XML round trip checks that the saved options survive serialization, and that
				// WindowType names a type that can be loaded.
				string xml = saved.ToXml();
				ParatextWindowMemento memento;
				using (var reader = new StringReader(xml))
					memento = (ParatextWindowMemento)Memento.CreateXmlSerializer(typeof(SLTInterlinear.SourceTextFormMemento)).Deserialize(reader);
				using (var host = new Form())
				{
					host.Show();
					// The window is created from the type name recorded in the memento, as a
					// reopened layout would be.
					var window = (SLTInterlinear)Activator.CreateInstance(Type.GetType(memento.WindowType));
					// A form must stop being top-level before it can be added as a child control
					// of the host.
					window.TopLevel = false;
					window.Visible = true;
					host.Controls.Add(window);
					window.RestoreMemento(memento, new VerseRef(1, 1, 1, heb.Settings.Versification));
					Application.DoEvents();

					var view = (quavitra.HtmlEditorAdaptor)typeof(SLTInterlinear).GetField("webINT", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
					string page = view.GetDocument();
					Assert.That(page, Does.Contain("בְּרֵאשִׁית").And.Contain("בָּרָא"));
					Assert.That(page, Does.Contain("רֵאשִׁית").And.Contain("beginning").And.Contain("create"));
					// the note's caller follows the word it is on; only the verse shown (not the whole chapter)
					Assert.That(page, Does.Contain("id=\"N00004,1\""));
					Assert.That(page, Does.Not.Contain("וְהָאָרֶץ"));
					// The title is the project name followed by the verse shown.
					Assert.That(window.Text, Is.EqualTo("HEB: GEN 1:1"));
				}
			}
			finally
			{
				Paratext.Properties.Settings.Default.SLTViewFullChapter = fullChapter;
				ScrTextCollection.Implementation = null;
				Directory.Delete(projects, true);
			}
		}
		[Test]
		public void WordWithoutAFormShowsNoFormOfTheWordBefore()
		{
			string projects = Path.Combine(Path.GetTempPath(), "slti019-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "HEB"));
			File.WriteAllText(Path.Combine(projects, "HEB", "Settings.xml"),
				"<ScriptureText><Name>HEB</Name><Guid>0e5a</Guid><FileNamePostPart>HEB.SFM</FileNamePostPart></ScriptureText>");
			ScrTextCollection.Implementation = null;
			var fullChapter = Paratext.Properties.Settings.Default.SLTViewFullChapter;
			try
			{
				ScrTextCollection.Initialize(projects, false);
				ScrText heb = ScrTextCollection.Get("HEB");
				// the second word has no morphology
				File.WriteAllText(Path.Combine(projects, "HEB", heb.Settings.BookFileName(1)), "\\id GEN\r\n\\c 1\r\n\\p\r\n" +
					"\\v 1 \\w בָּרָא|lemma=\"ברא\" x-morph=\"HVqp3ms\" x-gloss=\"create\"\\w* \\w וְהָאָרֶץ|lemma=\"אֶרֶץ\" x-gloss=\"earth\"\\w*\r\n");
				Paratext.Properties.Settings.Default.SLTViewFullChapter = false;
				using (var host = new Form())
				{
					host.Show();
					var window = new SLTInterlinear { TopLevel = false, Visible = true };
					host.Controls.Add(window);
					window.RestoreMemento(new SLTInterlinear.SourceTextFormMemento { SourceTextCanon = "HEB+NT", ShowForms = true },
						new VerseRef(1, 1, 1, heb.Settings.Versification));
					Application.DoEvents();

					var view = (quavitra.HtmlEditorAdaptor)typeof(SLTInterlinear).GetField("webINT", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
					string page = view.GetDocument();
					Assert.That(page, Does.Contain("וְהָאָרֶץ"));
					// Exactly one element of the form class means the first word's form was not
					// carried over to the second word.
					Assert.That(System.Text.RegularExpressions.Regex.Matches(page, "class=\"form\"").Count, Is.EqualTo(1));
				}
			}
			finally
			{
				Paratext.Properties.Settings.Default.SLTViewFullChapter = fullChapter;
				ScrTextCollection.Implementation = null;
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void ChapterIsReadIntoMarkersWordsCallersAndHeadingLists()
		{
			string projects = Path.Combine(Path.GetTempPath(), "slti019-" + Guid.NewGuid().ToString("N"));
			// The LXXTC folder holds the book's textual comments, keyed by \c and then by \tc
			// number, which GetVerseTC looks up per verse.
			Directory.CreateDirectory(Path.Combine(projects, "LXX", "LXXTC"));
			File.WriteAllText(Path.Combine(projects, "LXX", "Settings.xml"),
				"<ScriptureText><Name>LXX</Name><Guid>0e5b</Guid><FileNamePostPart>LXX.SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(projects, "LXX", "LXXTC", "PSA.SFM"),
				"\\c 1\r\n\\tc 1\r\n\\rat A\r\n\\tc 2\r\n\\rat C\r\n\\c 2\r\n\\tc 1\r\n\\rat D\r\n");
			ScrTextCollection.Implementation = null;
			try
			{
				ScrTextCollection.Initialize(projects, false);
				ScrText lxx = ScrTextCollection.Get("LXX");
				// Book 19 is the Psalms file. The \mt1 title comes before the first chapter, so it
				// is not among the chapter's words.
				File.WriteAllText(Path.Combine(projects, "LXX", lxx.Settings.BookFileName(19)), "\\id PSA\r\n\\mt1 Psalmoi\r\n\\c 1\r\n" +
					"\\ms1 Book one\r\n\\s1 Two ways\r\n\\r (Jer 17:8)\r\n\\q1\r\n\\v 1 \\w makarios|lemma=\"μακάριος\"\\w* \\nd anēr\\nd*" +
					"\\x - \\xo 1:1 \\xt Jer 17:8\\x*\r\n\\q2 hos ouk{t2}\r\n\\pi\r\n\\v 2 alla\r\n\\c 2\r\n\\p\r\n\\v 1 hinati\r\n");
				// Setting Reference reads the chapter of that verse into the display lists.
				var slt = new SLT(TextSource.Septuagint, lxx) { Reference = new VerseRef(19, 1, 1, lxx.Settings.Versification) };

				// Headings become their marker with $ in place of the level, and \pi is shown as
				// \p. The \nd word gets its cross reference caller {x1} appended, and {t2} stays
				// as written in the text.
				Assert.That(slt.DisplayWord, Is.EqualTo(new[] { "\\ms$", "\\s$", "\\r$", "\\q1", "\\v", "1", "makarios", "anēr{x1}",
					"\\q2", "hos", "ouk{t2}", "\\p", "\\v", "2", "alla" }));
				// Entries run parallel to DisplayWord. Index 6 is makarios: W, then its lemma,
				// then two empty |-separated fields. Index 7, anēr, has no lemma and keeps only W.
				Assert.That(slt.DisplayLTG[6], Is.EqualTo("Wμακάριος||"));
				Assert.That(slt.DisplayLTG[7], Is.EqualTo("W"));
				// The cross reference is kept with its caller number in braces, without the \x -
				// opener.
				Assert.That(slt.DisplayCrossReferences, Is.EqualTo(new[] { "{1}\\xo 1:1 \\xt Jer 17:8" }));
				// DisplayChapter shows each heading from its fourth character on
				Assert.That(new[] { slt.DisplayMajorSectionHeadings[0], slt.DisplaySectionHeadings[0], slt.DisplayParallelReferences[0] }
					.Select(h => h.Substring(3)), Is.EqualTo(new[] { "Book one", "Two ways", "(Jer 17:8)" }));
				// Verse 2 of chapter 1 takes the \tc 2 entry.
				Assert.That(SLT.GetVerseTC(slt.GetTC, 2).Trim(), Is.EqualTo("\\rat C"));

				// Another verse of the chapter keeps the lists; another chapter is read anew
				slt.Reference = new VerseRef(19, 1, 2, lxx.Settings.Versification);
				// Another verse of the same chapter keeps the same 15 entries, so the chapter was
				// not read again.
				Assert.That(slt.DisplayWord.Count, Is.EqualTo(15));
				slt.Reference = new VerseRef(19, 2, 1, lxx.Settings.Versification);
				Assert.That(slt.DisplayWord, Is.EqualTo(new[] { "\\p", "\\v", "1", "hinati" }));
				Assert.That(slt.DisplayCrossReferences, Is.Empty);
				// Chapter 2's \tc 1 entry now answers verse 1.
				Assert.That(SLT.GetVerseTC(slt.GetTC, 1).Trim(), Is.EqualTo("\\rat D"));
			}
			finally
			{
				ScrTextCollection.Implementation = null;
				Directory.Delete(projects, true);
			}
		}
	}
}

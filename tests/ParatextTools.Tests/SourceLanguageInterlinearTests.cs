using System;
using System.IO;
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
			ScrTextCollection.Implementation = null;
			var fullChapter = Paratext.Properties.Settings.Default.SLTViewFullChapter;
			try
			{
				ScrTextCollection.Initialize(projects, false);
				ScrText heb = ScrTextCollection.Get("HEB");
				File.WriteAllText(Path.Combine(projects, "HEB", heb.Settings.BookFileName(1)), "\\id GEN\r\n\\c 1\r\n\\p\r\n" +
					"\\v 1 \\w בְּרֵאשִׁית|lemma=\"רֵאשִׁית\" x-morph=\"HR/Ncfsa\" x-gloss=\"beginning\"\\w* " +
					"\\w בָּרָא|lemma=\"ברא\" x-morph=\"HVqp3ms\" x-gloss=\"create\"\\w*\\f + \\fr 1:1 \\ft a note\\f*\r\n" +
					"\\v 2 \\w וְהָאָרֶץ|lemma=\"אֶרֶץ\" x-gloss=\"earth\"\\w*\r\n");
				Paratext.Properties.Settings.Default.SLTViewFullChapter = false;

				// The layout saved with the window reopens it (as the window collection does: the type the memento
				// names, restored from the memento) on the Hebrew text with lemmas and glosses shown
				var saved = new SLTInterlinear.SourceTextFormMemento { SourceTextCanon = "HEB+NT", ShowLemmas = true, ShowGlosses = true };
				string xml = saved.ToXml();
				ParatextWindowMemento memento;
				using (var reader = new StringReader(xml))
					memento = (ParatextWindowMemento)Memento.CreateXmlSerializer(typeof(SLTInterlinear.SourceTextFormMemento)).Deserialize(reader);
				using (var host = new Form())
				{
					host.Show();
					var window = (SLTInterlinear)Activator.CreateInstance(Type.GetType(memento.WindowType));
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
	}
}

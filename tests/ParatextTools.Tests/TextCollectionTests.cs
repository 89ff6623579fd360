/*
 * Opens a text-collection window inside a shown host form with two projects, each holding two
 * verses of Matthew. It checks that each text's MAT 1:2 appears in a text box somewhere in the
 * window. It then round-trips the window's memento through XML and rebuilds the window from the
 * stored type name, checking that it comes back with the same texts in the same order. The fixture
 * runs on an STA thread, as WinForms controls need.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using PtxUtils;
using Paratext;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class TextCollectionTests
	{
		/// <summary>
		/// Flattens the control tree depth-first, yielding each child before its own descendants,
		/// so text boxes nested at any depth are found.
		/// </summary>
		private static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));

		[Test]
		public void TextCollectionShowsTheVerseOfEachText()
		{
			string projects = Path.Combine(Path.GetTempPath(), "tc019t-" + Guid.NewGuid().ToString("N"));
			try
			{
				var texts = new List<ScrText>();
				foreach (string name in new[] { "TCA", "TCB" })
				{
					Directory.CreateDirectory(Path.Combine(projects, name));
					File.WriteAllText(Path.Combine(projects, name, "Settings.xml"), "<ScriptureText><Name>" + name +
						"</Name><Guid>0e" + name.Length + name[2] + "</Guid><FileNamePostPart>" + name + ".SFM</FileNamePostPart></ScriptureText>");
				}
				ScrTextCollection.Initialize(projects, false);
				foreach (string name in new[] { "TCA", "TCB" })
				{
					ScrText scrText = ScrTextCollection.Get(name);
					// The book file name is asked of the settings only after Initialize has loaded
					// them, since the settings decide how book files are named.
					File.WriteAllText(Path.Combine(projects, name, scrText.Settings.BookFileName(40)),
						"\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 Verse one of " + name + ".\r\n\\v 2 Verse two of " + name + ".\r\n");
					texts.Add(scrText);
				}
				using (var host = new Form())
				{
					host.Show();
					// TopLevel false lets the form be added as a child control of the host.
					var window = new TextCollectionForm { TopLevel = false, Visible = true };
					host.Controls.Add(window);
					window.Reference = new VerseRef(40, 1, 2, texts[0].Settings.Versification);
					Assert.That(window.SetTexts(texts), Is.Empty);
					window.Selection = new ScriptureSelection(new VerseRef(40, 1, 2, texts[0].Settings.Versification));
					// Pending messages are handled here so the text boxes are filled before their
					// text is read.
					Application.DoEvents();
					List<string> shown = All(window).OfType<TextBox>().Select(t => t.Text).ToList();
					Assert.That(shown, Has.Member("Verse two of TCA.").And.Member("Verse two of TCB."));
					// EqualTo on lists compares element by element, so the order the texts were
					// given must be kept.
					Assert.That(window.ScrTexts, Is.EqualTo(texts));

					// The saved layout reopens the window with the same texts
					string xml = window.CreateMemento().ToXml();
					ParatextWindowMemento memento;
					using (var reader = new StringReader(xml))
						memento = (ParatextWindowMemento)Memento.CreateXmlSerializer(typeof(TextCollectionFormMemento)).Deserialize(reader);
					// The memento stores the window's type by name; the window is made by its
					// parameterless constructor and filled only by RestoreMemento.
					var reopened = (TextCollectionForm)Activator.CreateInstance(Type.GetType(memento.WindowType));
					reopened.TopLevel = false;
					host.Controls.Add(reopened);
					// An empty reference is passed; the assert checks only the texts restored.
					reopened.RestoreMemento(memento, new VerseRef());
					Assert.That(reopened.ScrTexts, Is.EqualTo(texts));
				}
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}

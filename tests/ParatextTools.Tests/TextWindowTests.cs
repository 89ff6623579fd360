/*
 * Opens a text window on a two-chapter project inside a host form and moves it to chapter 2. It
 * saves the window's memento as XML, deserializes it, and rebuilds a window from the stored type
 * name. The test then checks that the reopened window is on the same project and that its rendered
 * HTML shows chapter 2 and not chapter 1. Each step is followed by rounds of message and idle
 * handling so the editor can load. The fixture runs on an STA thread for WinForms.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext;
using Paratext.Base.ParatextWindows;
using Paratext.Data;
using PtxUtils;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class TextWindowTests
	{
		/// <summary>
		/// Runs 20 rounds of queued messages and raises Application.Idle each time. Idle handlers
		/// otherwise never run while the test thread is outside a message loop.
		/// </summary>
		private static void Pump()
		{
			for (int i = 0; i < 20; i++)
			{
				Application.DoEvents();
				Application.RaiseIdle(EventArgs.Empty);
			}
		}

		[Test]
		public void TextWindowReopensFromItsSavedLayoutAtTheChapterItShowed()
		{
			string projects = Path.Combine(Path.GetTempPath(), "ck019t-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "TXW"));
			File.WriteAllText(Path.Combine(projects, "TXW", "Settings.xml"),
				"<ScriptureText><Name>TXW</Name><Guid>0e3f</Guid><FileNamePostPart>TXW.SFM</FileNamePostPart></ScriptureText>");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				ScrText scrText = ScrTextCollection.Get("TXW");
				File.WriteAllText(Path.Combine(projects, "TXW", scrText.Settings.BookFileName(40)),
					"\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 First chapter.\r\n\\c 2\r\n\\p\r\n\\v 1 Second chapter.\r\n");
				using (var host = new Form())
				{
					host.Show();
					// The window opens at 1:1 first, so moving to 2:1 is a change the memento has
					// to record.
					var window = new TextForm(scrText, new VerseRef(40, 1, 1, scrText.Settings.Versification)) { TopLevel = false, Visible = true };
					host.Controls.Add(window);
					Pump();
					window.Reference = new VerseRef(40, 2, 1, scrText.Settings.Versification);
					Pump();
					string xml = window.CreateMemento().ToXml();

					ParatextWindowMemento memento;
					using (var reader = new StringReader(xml))
						memento = (ParatextWindowMemento)Memento.CreateXmlSerializer(typeof(TextFormMemento)).Deserialize(reader);
					var reopened = (TextForm)Activator.CreateInstance(Type.GetType(memento.WindowType));
					reopened.TopLevel = false;
					reopened.Visible = true;
					host.Controls.Add(reopened);
					// A default reference is passed, so the chapter shown can only come from the
					// memento.
					reopened.RestoreMemento(memento, new VerseRef());
					Pump();
					Assert.That(reopened.ScriptureText, Is.SameAs(scrText));
					// The rendered HTML is read, not the USFM, so the check covers what the window
					// actually displays.
					string html = reopened.Editor.UsfmPane.HtmlEditor.HtmlDocument2.GetBody().innerHTML;
					StringAssert.Contains("Second chapter.", html);
					// Requiring chapter 1 to be absent shows that the reopened window renders only
					// the chapter it was on.
					StringAssert.DoesNotContain("First chapter.", html);
				}
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}

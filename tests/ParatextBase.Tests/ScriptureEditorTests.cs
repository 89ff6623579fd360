/*
 * Loads a one-verse chapter of Matthew into the Scripture editor, edits its USFM and checks that
 * the book file on disk gets the edit. Also checks that inserting a category into a study note's
 * USFM selection puts the cat marker right after the note's caller. Pump is shared with other
 * fixtures, so they can let queued window messages and idle handlers run before asserting.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base.ScriptureEditor;
using Paratext.Data;
using Paratext.InternalShared.ScriptureEditor;
using SIL.Scripture;

namespace ParatextBase.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class ScriptureEditorTests
	{
		/// <summary>
		/// Runs the message loop and raises the idle event 20 times, so work that controls post or
		/// defer to idle can finish before the test reads them.
		/// </summary>
		internal static void Pump()
		{
			for (int i = 0; i < 20; i++)
			{
				Application.DoEvents();
				Application.RaiseIdle(EventArgs.Empty);
			}
		}

		[Test]
		public void EditorShowsAChapterAndSavesAnEdit()
		{
			string projects = Path.Combine(Path.GetTempPath(), "EditorTests" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "EDT"));
			File.WriteAllText(Path.Combine(projects, "EDT", "Settings.xml"),
				"<ScriptureText><Name>EDT</Name><Guid>0e2f</Guid><FileNamePostPart>EDT.SFM</FileNamePostPart></ScriptureText>");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				ScrText scrText = ScrTextCollection.Get("EDT");
				// 40 is Matthew's book number; the settings build the file name, so it matches the
				// FileNamePostPart given above.
				string bookFile = Path.Combine(projects, "EDT", scrText.Settings.BookFileName(40));
				File.WriteAllText(bookFile, "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 In the beginning.\r\n");
				var vref = new VerseRef(40, 1, 1, scrText.Settings.Versification);
				ScriptureView view = ScriptureViewSource.Instance.GetDefaultScriptureView(scrText, vref);
				using (var form = new Form())
				using (var editor = new ScriptureEditorControl { Dock = DockStyle.Fill })
				{
					form.Controls.Add(editor);
					form.Show();
					Pump();
					// The text is loaded only after the form is shown and pumped, and pumping
					// again lets the HTML view fill before its body is read.
					editor.LoadText(scrText, scrText, scrText, view, vref, true);
					Pump();
					StringAssert.Contains("In the beginning.", editor.UsfmPane.HtmlEditor.HtmlDocument2.GetBody().innerHTML);

					// The edit replaces the pane's whole USFM; Save must then write it to the book
					// file.
					editor.UsfmPane.Usfm = editor.UsfmPane.Usfm.ToString().Replace("beginning", "end");
					Pump();
					editor.Save();
				}
				// The file is read after the editor and form are disposed, so this checks only
				// what Save wrote.
				StringAssert.Contains("\\v 1 In the end.", File.ReadAllText(bookFile));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		private sealed class Selectable : UsfmSelectable
		{
			public UsfmSelection UsfmSelection { get; set; }
		}

		[Test]
		public void CategoryInStudyNoteGoesAfterTheCaller()
		{
			var selectable = new Selectable
			{
				UsfmSelection = new StudyBibleUsfmSelection(@"\ef + \fr 1.1 \ft Some ", "", @"text.\ef*", Guid.NewGuid(), "sb1")
			};
			// Before holds the note opening and its caller +, so the category goes between the
			// caller and \fr, and its closing marker is followed by a space.
			UsfmSnippetInserter.InsertCategory(null, new VerseRef(40, 1, 1), selectable, "Names");
			UsfmSelection sel = selectable.UsfmSelection;
			Assert.That(sel.Before + sel.Selection + sel.After,
				Is.EqualTo(@"\ef + \cat Names\cat* \fr 1.1 \ft Some text.\ef*"));
		}
	}
}

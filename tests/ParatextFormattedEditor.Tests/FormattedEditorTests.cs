/*
 * Runs the Gecko-based HTML display, XML editor, report window and selection restorer inside a
 * real Windows Forms form. Each test gets a fresh form and the WinForms synchronization context
 * and progress implementation, and these are reset afterwards. Because the browser loads pages
 * asynchronously, tests set a flag from Perform or read IsReady, then call Pump. Pump shows the
 * form and runs events and idle until the flag holds. The editor tests then act through the HTML
 * document's text ranges and check the XML or HTML that results.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using Gecko;
using Gecko.DOM;
using NUnit.Framework;
using PtxUtils.Progress;
using PtxUtils.UI.Progress;
using quavitra;

namespace Paratext.FormattedEditor.Tests
{
	/// <summary>
	/// Windows Forms controls and the browser need a single-threaded apartment.
	/// </summary>
	[TestFixture, Apartment(ApartmentState.STA)]
	public class FormattedEditorTests
	{
		private Form form;

		[SetUp]
		public void SetUp()
		{
			// As the program does at start: UI work is handed to this thread.
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			ProgressUtils.Implementation = new ProgressUtilsImpl();
			form = new Form();
		}

		[TearDown]
		public void TearDown()
		{
			form.Dispose();
			// Puts back the default progress implementation replaced in SetUp.
			ProgressUtils.ResetImplementation();
		}

		/// <summary>Shows the form and lets the idle-time checks run until the condition holds.</summary>
		private void Pump(Func<bool> done)
		{
			// The form is shown first so its controls get handles and start loading.
			form.Show();
			for (int i = 0; i < 200 && !done(); i++)
			{
				Application.DoEvents();
				Application.RaiseIdle(EventArgs.Empty);
			}
			Assert.That(done(), Is.True, "the page did not finish loading");
		}

		/// <summary>
		/// Wraps the given templates in an XSLT 1.0 stylesheet that omits the XML declaration, so
		/// output compares as a plain string.
		/// </summary>
		private static XslCompiledTransform Xslt(string templates)
		{
			var xslt = new XslCompiledTransform();
			xslt.Load(XmlReader.Create(new StringReader(
				"<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>" +
				"<xsl:output method='xml' omit-xml-declaration='yes'/>" + templates + "</xsl:stylesheet>")));
			return xslt;
		}

		[Test]
		public void HtmlViewShowsTheGeneratedPageAndReportsALinkClick()
		{
			var view = new HtmlDisplayControl { Dock = DockStyle.Fill };
			form.Controls.Add(view);
			// The arguments are the CSS, null, and the body HTML of the page.
			view.Setup("p { color: red; }", null, "<p>See <a id=\"link\" href=\"file:///tmp/notes/note1.html\">the note</a>.</p>");
			bool shown = false;
			view.Perform(() => shown = true);
			Pump(() => shown);

			string page = view.GetHtmlSource();
			StringAssert.Contains("p { color: red; }", page);
			StringAssert.Contains("the note</a>", page);

			string target = null;
			// The handler records the link target and cancels, so the browser does not leave the
			// page.
			view.HtmlEditor.BeforeNavigate += (s, e) => { target = e.Target; e.Cancel = true; };
			var browser = (GeckoWebBrowser)view.HtmlEditor.Control;
			((GeckoAnchorElement)browser.Document.GetElementById("link")).Click();
			Assert.That(target, Is.EqualTo("file:///tmp/notes/note1.html"));
		}

		[Test]
		public void TypingOverASelectionIsSavedToTheSourceAndUndone()
		{
			var editor = new XmlEditorControl { Dock = DockStyle.Fill };
			form.Controls.Add(editor);
			// The first transform turns each p of the doc into an HTML p inside a div; the second
			// collects the HTML p elements back into a doc.
			editor.Setup("",
				Xslt("<xsl:template match='/doc'><div><xsl:for-each select='p'><p><xsl:value-of select='.'/></p></xsl:for-each></div></xsl:template>"),
				Xslt("<xsl:template match='/'><doc><xsl:for-each select='//p'><p><xsl:value-of select='.'/></p></xsl:for-each></doc></xsl:template>"),
				null, null, true);
			editor.Xml = "<doc><p>In the beginning</p></doc>";
			bool loaded = false;
			editor.Perform(() => loaded = true);
			Pump(() => loaded);

			// Select "beginning" and type over it.
			var range = ((IHTMLBodyElement)editor.HtmlEditor.HtmlDocument2.GetBody()).createTextRange();
			range.moveToElementText(editor.HtmlEditor.DocumentHTML.GetElementsByTagName("p").Cast<IHTMLElement>().Single());
			// Moving the start 7 characters skips "In the " (I, n, space, t, h, e, space), leaving
			// "beginning" selected.
			range.moveStart("character", 7);
			range.select();
			HtmlUtilities.GetSelection(editor.HtmlEditor.HtmlDocument2).text = "end";
			// Reformat turns the edited HTML back into Xml through the second transform.
			editor.Reformat();
			Assert.That(editor.Xml, Is.EqualTo("<doc><p>In the end</p></doc>"));
			Assert.That(editor.CanUndo, Is.True);

			editor.Undo();
			Assert.That(editor.Xml, Is.EqualTo("<doc><p>In the beginning</p></doc>"));
		}

		[Test]
		public void ReportWindowSavesItsPageAsHtml()
		{
			var report = new HtmlReportForm();
			report.Setup("<h1>Checks</h1><p>3 problems</p>", "h1 { font-size: 12pt; }", null);
			// The report window replaces the test form, so TearDown disposes it.
			form.Dispose();
			form = report;
			bool shown = false;
			var display = report.Controls.OfType<TableLayoutPanel>().Single().Controls.OfType<HtmlDisplayControl>().Single();
			display.Perform(() => shown = true);
			Pump(() => shown);

			string file = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid() + ".html");
			// The save dialog and button are private fields, read by name through reflection.
			var fields = typeof(HtmlReportForm).GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
			var dialog = (PtxUtils.UI.SaveFileDialogAdapter)fields.Single(f => f.Name == "uiSaveFileDialog").GetValue(report);
			dialog.FileName = file;
			// The save dialog is accepted as soon as it shows.
			var timer = new System.Windows.Forms.Timer { Interval = 200 };
			// The timer ticks on the UI thread while the modal dialog runs its own loop. It clicks
			// the first button whose text, without the "&" mnemonic, is "Save".
			timer.Tick += (s, e) =>
			{
				var save = Application.OpenForms.Cast<Form>().SelectMany(AllButtons).FirstOrDefault(b => b.Text.Replace("&", "") == "Save");
				if (save != null)
				{
					timer.Stop();
					save.PerformClick();
				}
			};
			timer.Start();
			((ToolStripButton)fields.Single(f => f.Name == "saveToolStripButton").GetValue(report)).PerformClick();
			timer.Dispose();

			string saved = File.ReadAllText(file);
			File.Delete(file);
			StringAssert.Contains("h1 { font-size: 12pt; }", saved);
			StringAssert.Contains("<p>3 problems</p>", saved);
		}

		[Test]
		public void SelectionIsRestoredOntoTheWordWhoseSurroundingsItHad()
		{
			var editor = new HtmlEditorAdaptor { Dock = DockStyle.Fill };
			form.Controls.Add(editor);
			// 16 a's before each sentence, and a long z run so the text after the selection is the
			// same before and after the reload.
			string a = new string('a', 16), z = new string('z', 150);
			editor.LoadDocument("<html><head></head><body><p>" + a + " rey come. " + a + " rey bebe. " + z + "</p></body></html>");
			Pump(() => editor.IsReady);
			var range = ((IHTMLBodyElement)editor.HtmlDocument2.GetBody()).createTextRange();
			// Moves to the last "rey", the one followed by "bebe".
			range.move("character", range.text.LastIndexOf("rey"));
			range.moveEnd("character", 3);
			range.select();

			// The editor's restorer, kept over a reload in which the two sentences changed places.
			var restorer = new TextSelectionRestorer(editor);
			((IHTMLElement)editor.HtmlDocument2.GetBody()).innerHTML = "<p>" + a + " rey bebe. " + a + " rey come. " + z + "</p>";
			// The restorer was made before the reload, so it restores from what it recorded then.
			restorer.Restore(editor);

			var selection = HtmlUtilities.GetSelection(editor.HtmlDocument2).duplicate();
			Assert.That(selection.text, Is.EqualTo("rey"));
			// Moving back as far as possible returns minus the characters moved; 17 is the 16 a's
			// plus one space, so the restored "rey" is the first one, now followed by "bebe".
			Assert.That(-selection.move("character", -int.MaxValue), Is.EqualTo(17), "the rey followed by bebe");
		}

		/// <summary>
		/// Yields every Button under the control, at any depth, by walking its child controls.
		/// </summary>
		private static System.Collections.Generic.IEnumerable<Button> AllButtons(Control c)
		{
			foreach (Control child in c.Controls)
			{
				if (child is Button b)
					yield return b;
				foreach (var inner in AllButtons(child))
					yield return inner;
			}
		}
	}
}

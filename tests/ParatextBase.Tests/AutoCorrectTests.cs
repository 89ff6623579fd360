/*
 * Loads a one-project folder whose AutoCorrect.txt holds a single rule, and sets up an
 * XmlEditorControl with an autocorrect edit handler for that project. It then checks that text at
 * the end of a paragraph is replaced by the rule. Two XSLT stylesheets map the editor's XML to
 * HTML paragraphs and back. The test waits for the document to load, puts the caret after the text
 * and signals a content change, as typing would.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using NUnit.Framework;
using Paratext.Base.ScriptureEditor.EditHandlers;
using Paratext.Data;
using Paratext.FormattedEditor;
using PtxUtils.Progress;
using PtxUtils.UI.Progress;
using quavitra;

namespace ParatextBase.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class AutoCorrectTests
	{
		/// <summary>
		/// Wraps the given templates in an XSLT 1.0 stylesheet that writes XML with no declaration.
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
		public void TextTypedInTheEditorIsCorrectedByTheProjectsRules()
		{
			string projects = Path.Combine(Path.GetTempPath(), "AutoCorrectTests" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "ABC"));
			File.WriteAllText(Path.Combine(projects, "ABC", "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>0abc</Guid></ScriptureText>");
			// The rule replaces << with «, as the final assertion shows.
			File.WriteAllText(Path.Combine(projects, "ABC", "AutoCorrect.txt"), "<<-->«\n");
			// A WinForms synchronization context and a progress implementation are installed
			// before the editor is created; the progress implementation is reset in finally.
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			ProgressUtils.Implementation = new ProgressUtilsImpl();
			var form = new Form();
			try
			{
				ScrTextCollection.Initialize(projects, false);
				var editor = new XmlEditorControl { Dock = DockStyle.Fill };
				form.Controls.Add(editor);
				editor.Setup("",
					Xslt("<xsl:template match='/doc'><div><xsl:for-each select='p'><p><xsl:value-of select='.'/></p></xsl:for-each></div></xsl:template>"),
					Xslt("<xsl:template match='/'><doc><xsl:for-each select='//p'><p><xsl:value-of select='.'/></p></xsl:for-each></doc></xsl:template>"),
					null, new List<EditHandler> { new AutoCorrectEditHandler(editor.HtmlEditor, ScrTextCollection.Get("ABC")) }, true);
				editor.Xml = "<doc><p>He said &lt;&lt;</p></doc>";
				bool loaded = false;
				// Perform queues a callback that sets loaded, and the loop pumps messages and idle
				// events up to 200 times until it has run.
				editor.Perform(() => loaded = true);
				form.Show();
				for (int i = 0; i < 200 && !loaded; i++)
				{
					Application.DoEvents();
					Application.RaiseIdle(EventArgs.Empty);
				}

				// The caret after the typed "<<", as the editor reports a change.
				var range = ((IHTMLBodyElement)editor.HtmlEditor.HtmlDocument2.GetBody()).createTextRange();
				range.moveToElementText(editor.HtmlEditor.DocumentHTML.GetElementsByTagName("p").Cast<IHTMLElement>().Single());
				range.collapse(false);
				range.select();
				editor.HtmlEditor.InvokeContentChanged();
				// Reformat runs before Xml is read back through the second stylesheet.
				editor.Reformat();

				Assert.That(editor.Xml, Is.EqualTo("<doc><p>He said «</p></doc>"));
			}
			finally
			{
				form.Dispose();
				ProgressUtils.ResetImplementation();
				Directory.Delete(projects, true);
			}
		}
	}
}

/*
 * Converts a small chapter through a project's default scripture view. The view is fetched for the
 * project, and a ViewUsfmXhtmlConverter built on it turns the USFM into XHTML and back; the result
 * is compared with the input. A second test checks that null USFM is shown the same as an empty
 * string. Each test builds its own project in a temporary folder and deletes it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using Paratext.Data;
using Paratext.InternalShared.ScriptureEditor;
using SIL.Scripture;

namespace ParatextInternalShared.Tests
{
	[TestFixture]
	public class ViewConverterTests
	{
		[Test]
		public void DefaultViewOfAProject_ShowsItsUsfmAsHtmlAndReadsItBack()
		{
			string projectsFolder = Path.Combine(Path.GetTempPath(), "ViewConverterTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projectsFolder, "VUE"));
			File.WriteAllText(Path.Combine(projectsFolder, "VUE", "Settings.xml"),
				"<ScriptureText><Name>VUE</Name><Guid>0e1f</Guid><FileNamePostPart>VUE.SFM</FileNamePostPart></ScriptureText>");
			// The sample mixes a section heading, a \wj span with a nested \+nd, and a footnote
			// holding \fq, all with CRLF line ends, so the round trip covers nesting and notes.
			const string usfm = "\\c 1\r\n\\s1 Head\r\n\\p\r\n\\v 1 In the \\wj beginning \\+nd Lord\\+nd*\\wj* God." +
				"\\f + \\fr 1.1 \\ft Note \\fq x\\fq* y.\\f* End\r\n\\v 2 Two\r\n";
			try
			{
				ScrTextCollection.Initialize(projectsFolder, false);
				ScrText scrText = ScrTextCollection.Get("VUE");
				var vref = new VerseRef(40, 1, 1, scrText.Settings.Versification);
				ScriptureView view = ScriptureViewSource.Instance.GetDefaultScriptureView(scrText, vref);
				// The annotation source list is empty, so nothing is annotated in the output.
				var converter = new ViewUsfmXhtmlConverter(view, scrText, vref, new List<AnnotationSource>(), ShowNotes.Footnotes);

				string html = converter.UsfmToXhtml(usfm);

				Assert.That(view.Name, Is.EqualTo("Standard"));
				Assert.That(view.Settings.EditMode, Is.EqualTo(ViewEditMode.Edit));
				// The nested style becomes a span with the extra class nested inside its parent's
				// span; both spans carry usfmclosed because their closing markers appear in the
				// text.
				Assert.That(html, Does.Contain("<span class=\"usfm_wj usfmclosed\">beginning <span class=\"usfm_nd usfmclosed nested\">Lord</span></span>"));
				// XhtmlToUsfm is also given the original USFM, and the result must match it
				// exactly, CRLFs included.
				Assert.That(converter.XhtmlToUsfm(html, usfm), Is.EqualTo(usfm));
			}
			finally
			{
				Directory.Delete(projectsFolder, true);
			}
		}

		[Test]
		public void NoUsfm_IsShownAsAnEmptyText()
		{
			string projectsFolder = Path.Combine(Path.GetTempPath(), "ViewConverterTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projectsFolder, "VUN"));
			File.WriteAllText(Path.Combine(projectsFolder, "VUN", "Settings.xml"),
				"<ScriptureText><Name>VUN</Name><Guid>0e2f</Guid><FileNamePostPart>VUN.SFM</FileNamePostPart></ScriptureText>");
			try
			{
				ScrTextCollection.Initialize(projectsFolder, false);
				ScrText scrText = ScrTextCollection.Get("VUN");
				var vref = new VerseRef(40, 1, 1, scrText.Settings.Versification);
				ScriptureView view = ScriptureViewSource.Instance.GetDefaultScriptureView(scrText, vref);
				var converter = new ViewUsfmXhtmlConverter(view, scrText, vref, new List<AnnotationSource>(), ShowNotes.Footnotes);

				// Null must not throw; it must give the same XHTML as an empty string.
				Assert.That(converter.UsfmToXhtml(null), Is.EqualTo(converter.UsfmToXhtml("")));
			}
			finally
			{
				Directory.Delete(projectsFolder, true);
			}
		}
	}
}

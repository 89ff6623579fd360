/*
 * Writes two projects, NEW and OLD, whose Matthew 1:1 differ only in the last words, and shows a
 * diff control comparing them in a form. It exports the comparison as HTML and checks the marked
 * spans. Messages are pumped after showing the form, after Setup and after the export.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;
using Paratext.Base.AutoReplace;
using Paratext.Base.UsfmDiff;
using Paratext.Data;
using Paratext.InternalShared.ScriptureEditor;
using SIL.Scripture;

namespace ParatextBase.Tests
{
	[TestFixture, Apartment(ApartmentState.STA)]
	public class CompareVersionsTests
	{
		[Test]
		public void CompareMarksTheTextChangedBetweenTwoVersions()
		{
			string projects = Path.Combine(Path.GetTempPath(), "CompareTests" + Guid.NewGuid().ToString("N"));
			foreach (string name in new[] { "NEW", "OLD" })
			{
				Directory.CreateDirectory(Path.Combine(projects, name));
				File.WriteAllText(Path.Combine(projects, name, "Settings.xml"), "<ScriptureText><Name>" + name + "</Name><Guid>0e3" +
					(name == "NEW" ? 1 : 2) + "</Guid><FileNamePostPart>" + name + ".SFM</FileNamePostPart></ScriptureText>");
				// The files use CRLF line endings; verse 1 reads "In the beginning." in OLD and
				// "In the very end." in NEW.
				File.WriteAllText(Path.Combine(projects, name, "41MAT" + name + ".SFM"), "\\id MAT\r\n\\c 1\r\n\\p\r\n\\v 1 In the " +
					(name == "NEW" ? "very end." : "beginning.") + "\r\n");
			}
			string html = Path.Combine(projects, "diff.html");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				ScrText newText = ScrTextCollection.Get("NEW"), oldText = ScrTextCollection.Get("OLD");
				var vref = new VerseRef(40, 1, 1, newText.Settings.Versification);
				ScriptureView view = ScriptureViewSource.Instance.GetDefaultScriptureView(newText, vref);
				using (var form = new Form())
				using (var diff = new ScrDiffControl { Dock = DockStyle.Fill })
				{
					form.Controls.Add(diff);
					form.Show();
					ScriptureEditorTests.Pump();
					// NEW is passed as the first text and OLD as the second, at MAT 1:1 in NEW's
					// versification.
					diff.Setup(newText, oldText, newText, newText, vref, true, false, false, view, true, false, false, ThreeWayState.Off);
					ScriptureEditorTests.Pump();
					diff.ExportHtml(html, null);
					ScriptureEditorTests.Pump();
				}
				string body = File.ReadAllText(html);
				// Only the text from "<body" onward is searched, which leaves out the head.
				body = body.Substring(body.IndexOf("<body"));
				StringAssert.Contains("<span class=\"diffremove\">beginning.</span>", body);
				// The changed tail "beginning." is marked as removed and "end." as added.
				StringAssert.Contains("<span class=\"diffadd\">end.</span>", body);
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}

/*
 * Renders the parallel passage view end to end. It writes a project holding Isaiah 40:3 and Mark
 * 1:3 and picks the New-to-Old-Testament parallel headed by MRK 1:3. It marks that passage as
 * checked for the project, turns it into XML and runs the view stylesheet embedded in the
 * ParallelPassage assembly over it. The HTML must link to the Old Testament verse, show the
 * project's words for both verses, and carry both the checked and unchecked status classes.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Xsl;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.ParallelPassages;
using Paratext.ParallelPassages;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class ParallelPassageViewTests
	{
		[Test]
		public void PassageViewShowsTheProjectsTextOfEachParallelAndItsApproval()
		{
			string projects = Path.Combine(Path.GetTempPath(), "pp019-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "ABC"));
			File.WriteAllText(Path.Combine(projects, "ABC", "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>ABC0</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart><LanguageID>eng</LanguageID></ScriptureText>");
			// The book files are named with the FileNamePostPart from Settings.xml, so the project
			// can find them.
			File.WriteAllText(Path.Combine(projects, "ABC", "23ISAABC.SFM"), "\\id ISA\n\\c 40\n\\p\n\\v 3 A voice cries out\n");
			File.WriteAllText(Path.Combine(projects, "ABC", "42MRKABC.SFM"), "\\id MRK\n\\c 1\n\\p\n\\v 3 the voice of one crying\n");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				var scrText = ScrTextCollection.Get("ABC");
				// MRK 1:3 heads more than one parallel set, so the passage type is needed to pick
				// the one that includes the Old Testament verse.
				var passage = ParallelPassageAccessor.GetAllPassages().First(p => p.Reference.ToString() == "MRK 1:3" && p.PassageType == ParallelPassageFilter.NTtoOT);
				// Only this passage is marked CheckedText; the UncheckedText class expected below
				// must therefore come from another verse or row of the same view.
				ParallelPassageStatuses.Get(scrText).SetPassageState(passage.Reference, passage.Verses, PassageStates.CheckedText);

				var xml = new ParallelPassage(passage, new[] { scrText }.ToList()).ToXml();
				var transform = new XslCompiledTransform();
				// The stylesheet is read from a manifest resource, so the test fails here if the
				// resource name changes.
				transform.Load(XmlReader.Create(typeof(ParallelPassage).Assembly.GetManifestResourceStream("Paratext.ParallelPassages.ParallelPassageView.xslt")));
				var args = new XsltArgumentList();
				// The namespace URI must match the one the stylesheet uses to call its extension
				// functions.
				args.AddExtensionObject("urn:passageXslExtensions", new ParallelPassageXsltExtensions());
				var html = new StringWriter();
				transform.Transform(XmlReader.Create(new StringReader(xml)), args, html);

				StringAssert.Contains("goto:ISA 40:3", html.ToString());
				// Searching for ">crying<" requires each word to be its own element in the HTML,
				// not only part of the verse text.
				StringAssert.Contains(">crying<", html.ToString());
				StringAssert.Contains(">cries<", html.ToString());
				StringAssert.Contains("class=\"CheckedText\"", html.ToString());
				StringAssert.Contains("class=\"UncheckedText\"", html.ToString());
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}

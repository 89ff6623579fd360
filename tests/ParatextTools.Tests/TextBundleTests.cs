/*
 * Two bundle tests run on throwaway projects folders. The first writes the whole of Matthew into a
 * project, creates a text bundle in merge mode against an existing metadata.xml, and then opens
 * the zip to check the merge. The books must be present as USX, the source must be zipped, the
 * existing name must be kept, and the manifest must match the entries. The second checks that the
 * USX made for Greek Daniel applies the replacement rule in the project's DBLChanges.txt.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Ionic.Zip;
using NetLoc;
using NUnit.Framework;
using Paratext.Archiving;
using Paratext.Archiving.Projects;
using Paratext.Data;
using Paratext.SubsystemInterfaces;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class TextBundleTests
	{
		[Test]
		public void TextBundleOfProjectHoldsItsBooksAndTheMergedMetadata()
		{
			string projects = Path.Combine(Path.GetTempPath(), "bundle019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00ab</Guid>" +
				"<LanguageID>xyz</LanguageID><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			// The LDML names language xyz, the same as the project's LanguageID and the existing
			// metadata's iso code.
			File.WriteAllText(Path.Combine(folder, "ABC.ldml"), "<ldml><identity><language type=\"xyz\"/></identity></ldml>");
			var book = new StringBuilder("\\id MAT\n");
			// Writes every verse of book 40 (MAT) by the English versification: each chapter runs
			// from verse 1 to that chapter's last verse.
			for (int chapter = 1; chapter <= ScrVers.English.GetLastChapter(40); chapter++)
			{
				book.Append("\\c " + chapter + "\n\\p\n");
				for (int verse = 1; verse <= ScrVers.English.GetLastVerse(40, chapter); verse++)
					book.Append("\\v " + verse + " Text.\n");
			}
			File.WriteAllText(Path.Combine(folder, "41MATABC.SFM"), book.ToString());
			string existing = Path.Combine(projects, "metadata.xml");
			// The existing metadata carries the name "Kept name", which the merged metadata must
			// keep.
			File.WriteAllText(existing, "<DBLMetadata id=\"2880c78491b2f8ce\" revision=\"1\" type=\"text\" typeVersion=\"3.0\">" +
				"<identification><name>Kept name</name></identification><language><iso>xyz</iso></language><manifest/><publications/></DBLMetadata>");
			// A localizer is created only when none exists, so one that is already set stays in
			// place.
			if (Localizer.Default == null)
				Localizer.Default = new ParatextLocalizer(projects, "en");
			ScrTextCollection.Initialize(projects, false);
			try
			{
				string bundle = Path.Combine(projects, "bundle.zip");
				// The test expects an empty result from CreateBundle.
				using (var form = new CreateTextBundleForm(ScrTextCollection.Get("ABC"), null, TextBundleMode.MergeExisting))
					Assert.That(form.CreateBundle(existing, bundle), Is.Empty);

				using (ZipFile zip = ZipFile.Read(bundle))
				{
					Assert.That(zip.EntryFileNames, Has.Some.Matches<string>(n => n.StartsWith("release/USX_") && n.EndsWith("MAT.usx")));
					Assert.That(zip.EntryFileNames, Has.Member("source/source.zip"));
					XDocument metadata = XDocument.Load(zip["metadata.xml"].OpenReader());
					Assert.That(metadata.Root.Element("identification").Element("name").Value, Is.EqualTo("Kept name"));
					// Each zip entry other than metadata.xml must appear exactly once as a
					// manifest resource uri, in any order.
					Assert.That(metadata.Root.Element("manifest").Elements("resource").Select(r => (string)r.Attribute("uri")),
						Is.EquivalentTo(zip.EntryFileNames.Where(n => n != "metadata.xml")));
					Assert.That(metadata.Root.Element("publications").Descendants("book").Select(b => (string)b.Attribute("code")), Has.Member("MAT"));
				}
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void GreekDanielUsxTakesTheProjectsDblChanges()
		{
			string projects = Path.Combine(Path.GetTempPath(), "dag019-" + Guid.NewGuid().ToString("N"));
			string folder = Path.Combine(projects, "ABC");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>ABC</Name><Guid>00ac</Guid>" +
				"<FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			// The rule replaces "third" with "fourth", so verse 1 must come out as "In the fourth
			// year".
			File.WriteAllText(Path.Combine(folder, "DBLChanges.txt"), "\"third\" > \"fourth\"\n");
			ScrTextCollection.Initialize(projects, false);
			try
			{
				ScrText scrText = ScrTextCollection.Get("ABC");
				// The book file name comes from the project's settings for DAG's book number, so
				// the file is found where the project looks for it.
				File.WriteAllText(Path.Combine(folder, scrText.Settings.BookFileName(Canon.BookIdToNumber("DAG"), false)),
					"\\id DAG\n\\c 1\n\\p\n\\v 1 In the third year of the reign of Jehoiakim.\n");
				var usx = new StringBuilder();
				using (XmlWriter writer = XmlWriter.Create(usx))
					new BundleUsxGenerator().ConvertToXmlWriter(scrText, new BundleUsxGenerator.BookAndVariant("DAG", ""), scrText, writer);

				// The replacement applies only because the generator reads the project's
				// DBLChanges.txt, since the book file still says "third".
				Assert.That(usx.ToString(), Does.Contain("In the fourth year"));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}
	}
}

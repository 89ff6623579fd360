/*
 * Builds a projects folder in the temp directory with one project, loads it through
 * ScrTextCollection, and checks that the corpus made from it keeps only verse text. The heading
 * and the footnote are dropped, and a verse bridge gives each of its verses the same text. The
 * folder is deleted in finally, whether the assertions pass or not.
 */
using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;

namespace Linguistics.Tests
{
	[TestFixture]
	public class CorpusTests
	{
		[Test]
		public void CorpusHoldsTheVerseTextOfAProject()
		{
			string projectsFolder = Path.Combine(Path.GetTempPath(), "CorpusTests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projectsFolder, "ABC"));
			File.WriteAllText(Path.Combine(projectsFolder, "ABC", "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>0a0a</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>");
			File.WriteAllText(Path.Combine(projectsFolder, "ABC", "41MATABC.SFM"),
				"\\id MAT\n\\c 1\n\\s Heading\n\\p\n\\v 1 In the beginning\n\\v 2-3 Two words\\f + \\ft note\\f*\n");
			try
			{
				ScrTextCollection.Initialize(projectsFolder, false);
				Corpus corpus = Paratext.CreateCorpus(ScrTextCollection.Get("ABC"), projectsFolder);

				// The bridge \v 2-3 yields two entries, MAT 1:2 and MAT 1:3, each holding "Two
				// words" once the footnote is stripped.
				Assert.That(corpus.Verses.Select(v => v.VerseRef + "=" + v.Text),
					Is.EqualTo(new[] { "MAT 1:1=In the beginning", "MAT 1:2=Two words", "MAT 1:3=Two words" }));
				// "In the beginning" holds three words, so it has three word ranges.
				Assert.That(corpus.Verses[0].WordRanges.Length, Is.EqualTo(3));
			}
			finally
			{
				Directory.Delete(projectsFolder, true);
			}
		}
	}
}

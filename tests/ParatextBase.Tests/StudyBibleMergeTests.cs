/*
 * Tests SBMerger, which places study notes into Scripture text. Each note's quoted words, found in
 * its verse, get a footnote caller after them, and the note goes to a separate list under that
 * caller. When text and notes are joined, sidebars kept as notes move to the end of their chapter.
 * The merge tests build a one-project collection to give the merger a project, and call
 * DetermineIfWordsAreSeparated on the text before Merge.
 */
using System;
using System.IO;
using NUnit.Framework;
using Paratext.Data;
using SIL.Scripture;

namespace ParatextBase.Tests
{
	[TestFixture]
	public class StudyBibleMergeTests
	{
		[Test]
		public void StudyNoteIsMergedAfterTheTextItQuotes()
		{
			string projects = Path.Combine(Path.GetTempPath(), "MergeTests" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "ABC"));
			File.WriteAllText(Path.Combine(projects, "ABC", "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>0abd</Guid></ScriptureText>");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				var merger = new Paratext.Base.SBMerger.SBMerger(ScrTextCollection.Get("ABC"), new VerseRef("GEN 1:1"));
				string text = "\\id GEN\r\n\\c 1\r\n\\p\r\n\\v 1 In the beginning God created the heavens and the earth.\r\n\\v 2 The earth was formless.\r\n";
				// The same text is scanned first and then merged with the note text; the third
				// argument is empty.
				merger.DetermineIfWordsAreSeparated(text);
				// The note's \fq quotes God created, so the caller goes right after those words in
				// verse 1.
				merger.Merge(text, "\\c 1\r\n\\v 1 \\ef - \\fr 1:1 \\fq God created \\ft The maker of all.\\ef*\r\n", "");

				Assert.That(merger.UnmatchedNotes, Is.Empty);
				StringAssert.Contains("\\v 1 In the beginning God created\\f ef1\\f* the heavens", merger.MergedText);
				// The note is stored under its caller ef1, and its stored text no longer has the
				// closing \ef*.
				Assert.That(merger.MergedNotes, Is.EqualTo("ef1 \\ef - \\fr 1:1 \\fq God created \\ft The maker of all.\r\n"));
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void StudyNoteWhoseQuoteHasCharacterMarkupIsMerged()
		{
			string projects = Path.Combine(Path.GetTempPath(), "MergeTests" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(projects, "ABC"));
			File.WriteAllText(Path.Combine(projects, "ABC", "Settings.xml"),
				"<ScriptureText><Name>ABC</Name><Guid>0abd</Guid></ScriptureText>");
			try
			{
				ScrTextCollection.Initialize(projects, false);
				var merger = new Paratext.Base.SBMerger.SBMerger(ScrTextCollection.Get("ABC"), new VerseRef("GEN 1:1"));
				string text = "\\id GEN\r\n\\c 1\r\n\\p\r\n\\v 1 In the beginning God created the heavens and the earth.\r\n";
				merger.DetermineIfWordsAreSeparated(text);
				// The \bd markup inside the quote does not stop the match, so the caller still
				// lands after the plain words God created.
				merger.Merge(text, "\\c 1\r\n\\v 1 \\ef - \\fr 1:1 \\fq \\bd God\\bd* created \\ft The maker of all.\\ef*\r\n", "");

				Assert.That(merger.UnmatchedNotes, Is.Empty);
				StringAssert.Contains("\\v 1 In the beginning God created\\f ef1\\f* the heavens", merger.MergedText);
			}
			finally
			{
				Directory.Delete(projects, true);
			}
		}

		[Test]
		public void SidebarIsMovedToTheEndOfItsChapter()
		{
			// Joining text and notes needs no project, so MergedText and MergedNotes are set
			// directly.
			var merger = new Paratext.Base.SBMerger.SBMerger(null)
			{
				MergedText = "\\c 1\r\n\\p\r\n\\v 1 In the beginning.\\f esb1\\f*\r\n\\v 2 The earth.\r\n\\c 2\r\n\\p\r\n\\v 1 Then.\r\n",
				MergedNotes = "esb1 \\esb \\p A sidebar.\r\n"
			};

			// The esb1 caller is removed from verse 1. The sidebar, wrapped as \esb + ... \esb*,
			// is put just before \c 2, which ends chapter 1.
			Assert.That(merger.MergedTextAndNotes(), Is.EqualTo("\\c 1\r\n\\p\r\n\\v 1 In the beginning.\r\n\\v 2 The earth.\r\n" +
				"\\esb + \\p A sidebar.\\esb*\\c 2\r\n\\p\r\n\\v 1 Then.\r\n"));
		}
	}
}

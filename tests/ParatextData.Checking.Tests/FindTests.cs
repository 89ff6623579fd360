/*
 * Searches and replaces in the CHK project's Matthew, whose verse 1 reads "In the beginning was
 * the other word." and verse 2 "Then the end." before the replace.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Filters;
using Paratext.Data.Find;
using SIL.Scripture;

namespace ParatextData.Checking.Tests
{
	[TestFixture]
	public class FindTests : CheckingTestBase
	{
		[Test]
		public void FindWithAndWithoutWholeWords()
		{
			ScrText scrText = ScrTextCollection.Get("CHK");
			var find = new FindReplaceInFiles(scrText, false, false);
			var passages = new SelectedPassages(scrText.BooksPresentSet);

			var items = new List<VerseListItem>();
			// Without whole-word options, the search ignores case and also matches inside other
			// and Then, giving five hits.
			Assert.That(find.DoFind("the", passages, new FindReplaceOptions(), false, items), Is.EqualTo(5));
			Assert.That(items.Select(i => i.Selection.SelectedText), Is.EqualTo(new[] { "the", "the", "the", "The", "the" }));

			items.Clear();
			var wholeWords = new FindReplaceOptions { MatchAtBeginningOfWord = true, MatchAtEndOfWord = true };
			Assert.That(find.DoFind("the", passages, wholeWords, false, items), Is.EqualTo(3));
			// Positions count from the verse marker: "\v 1 In " is 8 characters long, and the
			// second "the" starts 18 characters later, at 26.
			Assert.That(items.Select(i => i.Selection.VerseRef.ToString() + "@" + i.Selection.StartPosition),
				Is.EqualTo(new[] { "MAT 1:1@8", "MAT 1:1@26", "MAT 1:2@10" }));

			// find and replace's "current chapter only": chapter 2 (not in the book) is all that may change
			var chapterTwo = new SelectedPassages(new Paratext.Data.ProjectProgress.BookPriority(40, "2"));
			// Whether USFM markers are ignored or not, nothing is replaced.
			Assert.That(FindReplaceInFiles.DoReplaceOperation(scrText, "the", "a", wholeWords, false, chapterTwo, false, false), Is.EqualTo(0));
			var withMarkers = new FindReplaceOptions { MatchAtBeginningOfWord = true, MatchAtEndOfWord = true, IgnoreUsfmMarkers = false };
			Assert.That(FindReplaceInFiles.DoReplaceOperation(scrText, "the", "a", withMarkers, false, chapterTwo, false, false), Is.EqualTo(0));
			// Over all passages the three whole-word hits are replaced and written back to the
			// book file, while other and Then are left as they were.
			Assert.That(FindReplaceInFiles.DoReplaceOperation(scrText, "the", "a", wholeWords, false, passages, false, false), Is.EqualTo(3));
			Assert.That(File.ReadAllText(Path.Combine(projectsFolder, "CHK", "41MATCHK.SFM")),
				Does.Contain("\\v 1 In a beginning was a other word.").And.Contain("\\v 2 Then a end."));
		}
	}
}

using NUnit.Framework;
using Paratext.Data.ProjectProgress;
using Paratext.ProjectProgress;
using SIL.Scripture;

namespace ParatextTools.Tests
{
	[TestFixture]
	public class SelectedBooksTests
	{
		[Test]
		public void PriorityGivesItsChaptersPerBookWholeBooksGiveNone()
		{
			var priority = new TranslationPriority();
			priority.BookPriorities.Add(new BookPriority(40, "5"));
			priority.BookPriorities.Add(new BookPriority(40, "1-3"));
			priority.BookPriorities.Add(new BookPriority(41));
			var byPriority = new SelectedBooks(priority, PassageType.ChapterVerse);

			var chapters = byPriority.GetChaptersForBook(ScrVers.English);
			Assert.That(chapters[40], Is.EqualTo(new[] { 1, 2, 3, 5 }));
			Assert.That(chapters[41].Count, Is.EqualTo(16));
			Assert.That(byPriority.GetViewedBooks().SelectedBookIds, Is.EqualTo(new[] { "MAT", "MRK" }));
			Assert.That(new SelectedBooks(new BookSet("MAT")).GetChaptersForBook(ScrVers.English), Is.Null);
		}
	}
}

/*
 * Reads and writes a project's Scripture text through ScrTextCollection and ScrText. Each test
 * writes a project folder, initializes the collection on it and gets the project by name. The
 * tests cover chapter text, parser tokens and verses, books without chapters, and versification
 * round trips. They also cover write locks and listeners, per-chapter user permissions, release
 * requests to lock holders, and a custom versification. Locks and change listeners go through the
 * shared WriteLockManager.Default, so each test releases what it takes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using Paratext.Data.Users;
using SIL.Scripture;

namespace ParatextData.Tests
{
	[TestFixture]
	public class ScrTextTextTests : ProjectFolderTestBase
	{
		/// <summary>
		/// With this FileNamePostPart, book 40 is stored in "41MATABC.SFM", as the WriteProject
		/// calls below show.
		/// </summary>
		private const string settings = "<ScriptureText><Name>ABC</Name><Guid>00ff</Guid><FileNamePostPart>ABC.SFM</FileNamePostPart></ScriptureText>";
		/// <summary>
		/// Three one-verse chapters, so one chapter can be rewritten and the others checked
		/// untouched.
		/// </summary>
		private const string matthew = "\\id MAT\n\\c 1\n\\v 1 One\n\\c 2\n\\v 1 Two\n\\c 3\n\\v 1 Three\n";

		[Test]
		public void ChapterIsReadAndWrittenThroughTheCollection()
		{
			WriteProject("ABC", settings, "41MATABC.SFM", matthew);
			ScrTextCollection.Initialize(projectsFolder, false);
			ScrText scrText = ScrTextCollection.Get("ABC");

			// Only the Matthew file exists, so book 40 is the only book present.
			Assert.That(scrText.BooksPresentSet.SelectedBookNumbers, Is.EqualTo(new[] { 40 }));
			Assert.That(scrText.GetText(new VerseRef(40, 2, 1), true), Is.EqualTo("\\c 2\n\\v 1 Two\n"));
			// Text before the first \c belongs to chapter 1, so the \id line comes back with it.
			Assert.That(scrText.GetText(new VerseRef(40, 1, 1), true), Is.EqualTo("\\id MAT\n\\c 1\n\\v 1 One\n"));

			var changes = new List<WriteScope>();
			ChangeListenerDelegate listener = (writeLock, scope) => changes.Add(scope);
			// The listener watches only the book-40 text scope; the single PutText below must
			// notify it exactly once.
			WriteLockManager.Default.AddChangeListener(listener, false, WriteScope.ProjectText(scrText, 40));
			try
			{
				// No lock is passed, so PutText takes its own; compare the
				// LockNotObtainedException case further down.
				scrText.PutText(40, 2, false, "\\c 2\n\\v 1 Deux\n", null);
			}
			finally
			{
				// Removing the listener in finally keeps it from firing in later tests through the
				// shared manager.
				WriteLockManager.Default.RemoveChangeListener(listener);
			}

			Assert.That(changes, Has.Count.EqualTo(1));
			// The file on disk changes only in chapter 2.
			Assert.That(File.ReadAllText(Path.Combine(projectsFolder, "ABC", "41MATABC.SFM")),
				Is.EqualTo(matthew.Replace("Two", "Deux")));
			ScrTextCollection.RefreshScrTexts(true);
			// The project is found again by its Guid; the hex lookup uses "00FF" for the "00ff" in
			// the settings.
			Assert.That(ScrTextCollection.GetById(HexId.FromStr("00FF")).GetText(new VerseRef(40, 2, 1), true),
				Is.EqualTo("\\c 2\n\\v 1 Deux\n"));
		}

		[Test]
		public void TextTokensAndVersesOfAChapterAreRead()
		{
			WriteProject("ABC", settings, "41MATABC.SFM", "\\id MAT\n\\c 1\n\\s Head\n\\p\n\\v 1 One\n\\v 2-3 Two\n\\q1 lines\n\\rem Note\n\\c 2\n\\p\n\\v 1 X\n");
			ScrTextCollection.Initialize(projectsFolder, false);
			ScrText scrText = ScrTextCollection.Get("ABC");

			List<ParatextTextToken> tokens = scrText.Parser.GetTextTokens(40, 1);
			// The bridge 2-3 and the \q1 line are verse text, while the \s heading is a Section
			// token and the \rem line is neither.
			Assert.That(tokens.Where(t => t.TextType == TextType.VerseText).Select(t => t.Text.Trim()), Is.EqualTo(new[] { "One", "Two", "lines" }));
			Assert.That(tokens.Single(t => t.TextType == TextType.Section).Text.Trim(), Is.EqualTo("Head"));
			// Starting from verse 0 lists each verse once, and the bridge stays a single reference
			// "MAT 1:2-3".
			Assert.That(scrText.Parser.GetVersesInText(new VerseRef(40, 1, 0), true).Select(v => v.ToString()),
				Is.EqualTo(new[] { "MAT 1:1", "MAT 1:2-3" }));

			// Text in the book is printed, but not a remark (the \id element stays open all through the book)
			var printed = new List<string>();
			var parser = new UsfmParser(scrText.ScrStylesheet(40), scrText.Parser.GetUsfmTokens(40), new VerseRef(40, 1, 0));
			while (parser.ProcessToken())
			{
				// Only text of publishable vernacular markers is kept, so the \rem "Note" is
				// dropped while the chapter 2 "X" stays.
				if (parser.Token.Type == UsfmTokenType.Text && parser.State.IsPublishableVernacular)
					printed.Add(parser.Token.Text.Trim());
			}
			Assert.That(printed, Is.EqualTo(new[] { "Head", "One", "Two", "lines", "X" }));
			// the verse text of the glossing corpus: the words of two lines stay apart
			Assert.That(scrText.Parser.VerseText(40, 1).Select(v => v.Text), Is.EqualTo(new[] { "One", "Two lines" }));
		}

		[Test]
		public void VerseUsfmKeepsItsAlternateNumber()
		{
			WriteProject("ABC", settings, "41MATABC.SFM", "\\id MAT\n\\c 1\n\\p\n\\v 1 One\n\\v 2 \\va 3\\va* Two\n");
			ScrTextCollection.Initialize(projectsFolder, false);
			ScrText scrText = ScrTextCollection.Get("ABC");

			// as the window reattaching a note shows the verse
			string verse = scrText.Parser.GetVerseUsfmText(new VerseRef(40, 1, 2));
			// The verse runs from its \v marker to the next verse, with \va kept and no final line
			// break.
			Assert.That(verse, Is.EqualTo("\\v 2 \\va 3\\va* Two"));
			// a check's finding is placed in the verse at its text token's offset
			ParatextTextToken two = scrText.Parser.GetTextTokens(40, 1).Single(t => t.Text.Trim() == "Two");
			// VerseOffset counts from the start of the verse USFM, so the substring from it begins
			// at the token's text.
			Assert.That(verse.Substring(two.VerseOffset).Trim(), Is.EqualTo("Two"));
		}

		[Test]
		public void BookWithoutChaptersIsReadAndWrittenAsChapterOne()
		{
			WriteProject("ABC", settings, "41MATABC.SFM", matthew);
			ScrTextCollection.Initialize(projectsFolder, false);
			ScrText scrText = ScrTextCollection.Get("ABC");
			int glo = Canon.BookIdToNumber("GLO");
			const string glossary = "\\id GLO\n\\p \\k Word\\k* meaning\n";
			// The book file is written directly, without going through PutText.
			File.WriteAllText(scrText.BookFilePath(glo), glossary);

			// as a text window showing a chapter loads and saves the book
			var chapter = new VerseRef(glo, 1, 0);
			// A book with no \c marker is returned whole as chapter 1.
			Assert.That(scrText.GetText(chapter, true), Is.EqualTo(glossary));
			// Writing chapter 1 replaces the whole book.
			scrText.PutText(glo, 1, false, glossary.Replace("meaning", "sense"), null);
			Assert.That(scrText.GetText(glo), Is.EqualTo(glossary.Replace("meaning", "sense")));
			Assert.That(UsfmToken.ToUsfm(scrText.Parser.GetUsfmTokens(chapter)), Does.Contain("sense"));
		}

		[Test]
		public void ChapterWrittenAsReadGoesBackToItsOwnChapter()
		{
			WriteProject("ABC", settings, "01GENABC.SFM", "\\id GEN\n\\c 31\n\\v 55 Laban\n\\c 32\n\\v 1 Jacob\n");
			ScrTextCollection.Initialize(projectsFolder, false);
			ScrText scrText = ScrTextCollection.Get("ABC");

			// as the glossary marking writes a chapter it read (GEN 32:1 of the original versification is 31:55 of the
			// project's English versification)
			var chapter = new VerseRef(1, 32, 0, scrText.Settings.Versification);
			// The text read is written back with the flag set to true; the assert shows \c 31 v 55
			// unchanged and only \c 32 changed.
			scrText.PutText(1, 32, true, scrText.GetText(chapter, true, true).Replace("Jacob", "Israel"), null);

			Assert.That(scrText.GetText(1), Is.EqualTo("\\id GEN\n\\c 31\n\\v 55 Laban\n\\c 32\n\\v 1 Israel\n"));
		}

		[Test]
		public void TextCannotBeWrittenUnderAnotherLock()
		{
			WriteProject("ABC", settings, "41MATABC.SFM", matthew);
			ScrTextCollection.Initialize(projectsFolder, false);
			ScrText scrText = ScrTextCollection.Get("ABC");

			WriteLock chapterLock = scrText.ObtainLock(40, 2, null, false);
			try
			{
				// Chapter 0 asks for the whole book, which overlaps the chapter-2 lock, so it is
				// refused with null.
				Assert.That(scrText.ObtainLock(40, 0, null, false), Is.Null);
				// Without a lock, PutText cannot get chapter 2 while another lock holds it.
				Assert.Throws<LockNotObtainedException>(() => scrText.PutText(40, 2, false, "\\c 2\n", null));
				// A lock taken for chapter 2 cannot be used to write chapter 3.
				Assert.Throws<System.InvalidOperationException>(() => scrText.PutText(40, 3, false, "\\c 3\n", chapterLock));
				scrText.PutText(40, 2, false, "\\c 2\n\\v 1 Zwei\n", chapterLock);
				// Locks are per chapter, so chapter 3 can be locked and released while chapter 2
				// is held.
				scrText.ObtainLock(40, 3, null, false).Release();
			}
			finally
			{
				// Releasing in finally keeps the book free for later tests even if an assert
				// fails.
				chapterLock.Release();
			}
			Assert.That(scrText.GetText(40), Does.Contain("Zwei").And.Contain("Three"));
		}

		[Test]
		public void TextIsWritableOnlyWhereTheUserMayEdit()
		{
			string folder = WriteProject("ABC", settings, "41MATABC.SFM", matthew);
			// The user may edit only chapter 2 of book 40, through the Manual set.
			File.WriteAllText(Path.Combine(folder, PermissionManager.FileName),
				"<ProjectUserAccess><User UserName='Ann' Role='Translator'><Edit Set='Manual' Book='40' Chapters='2' /></User></ProjectUserAccess>");
			ScrTextCollection.Initialize(projectsFolder, false);
			// The ScrText is built for that user, so Writable uses that user's permissions.
			var scrText = new ScrText("ABC", new ParatextUser("Ann"));

			Assert.That(scrText.Writable(40, 2), Is.True);
			Assert.That(scrText.Writable(40, 1), Is.False);
			// One editable chapter does not make the whole book writable.
			Assert.That(scrText.Writable(40), Is.False, "the whole book");
			// the program's own changes to a book (e.g. its \toc lines) run with the permission for it
			bool writableForTheProgram = false;
			// Inside the callback the whole book counts as writable; the method name is spelled as
			// declared.
			scrText.Permissions.RunWithEditPermision(40, () => writableForTheProgram = scrText.Writable(40));
			Assert.That(writableForTheProgram, Is.True);
		}

		[Test]
		public void PersistChangesAsksTheEditorHoldingTheTextToRelease()
		{
			WriteProject("ABC", settings, "41MATABC.SFM", matthew);
			ScrTextCollection.Initialize(projectsFolder, false);
			ScrText scrText = ScrTextCollection.Get("ABC");

			WriteLock editorLock = null;
			bool? historyAsked = null;
			// The handler runs later, during PersistChanges, by which time editorLock is assigned;
			// it records TrackHistory and releases the lock.
			editorLock = scrText.ObtainLock(40, 1, (sender, e) => { historyAsked = e.TrackHistory; editorLock.Release(); }, false);
			// PersistChanges(false) succeeds once the holder has released, and the handler saw
			// TrackHistory false.
			Assert.That(scrText.PersistChanges(false), Is.True);
			Assert.That(historyAsked, Is.False);
			Assert.That(editorLock.Active, Is.False);

			// This handler neither releases nor agrees, so PersistChanges reports failure.
			WriteLock stubbornLock = scrText.ObtainLock(40, 1, (sender, e) => e.LockResult = LockRequestResult.RequestForeLockHolders, false);
			Assert.That(scrText.PersistChanges(), Is.False);
			stubbornLock.Release();
		}

		[Test]
		public void ProjectCustomVersificationIsLaidOverItsBase()
		{
			string folder = WriteProject("ABC", settings, "41MATABC.SFM", matthew);
			// The custom file changes only the last verse of MAT 1.
			File.WriteAllText(Path.Combine(folder, "custom.vrs"), "MAT 1:30\n");
			ScrTextCollection.Initialize(projectsFolder, false);

			ScrVers versification = ScrTextCollection.Get("ABC").Settings.Versification;

			// The name joins the base versification's name and the project name.
			Assert.That(versification.Name, Is.EqualTo("English-ABC"));
			Assert.That(versification.GetLastVerse(40, 1), Is.EqualTo(30));
			// Books the custom file does not name keep the English base numbers.
			Assert.That(versification.GetLastChapter(1), Is.EqualTo(ScrVers.English.GetLastChapter(1)));
		}
	}
}

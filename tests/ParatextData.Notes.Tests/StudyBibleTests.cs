/*
 * Tests study Bible additions that are kept in a separate project whose TranslationInfo names ABC
 * as its base. Additions are added through StudyBibleOperations, saved and reloaded, then merged
 * into the base book's text by UsfmModifier or MergedStudyBible. Every addition comes from one
 * helper and is anchored at MAT 1:1 of the base project, whose only verse reads "One". Further
 * tests cover removing duplicates, finding notes and paragraphs among verse tokens, additions
 * whose word is missing, and checks that look only at the additions' own content.
 */
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Checks;
using Paratext.Data;
using Paratext.Data.Checking;
using Paratext.Data.StudyBible;
using SIL.Scripture;

namespace ParatextData.Notes.Tests
{
	[TestFixture]
	public class StudyBibleTests : TestProjectBase
	{
		private ScrText additionsText;

		/// <summary>
		/// NUnit runs the base class SetUp first, so the projects folder already exists here;
		/// Initialize runs again so that the collection loads this second project as well.
		/// </summary>
		[SetUp]
		public void CreateAdditionsProject()
		{
			string folder = Path.Combine(projectsFolder, "SBA");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Settings.xml"), "<ScriptureText><Name>SBA</Name><Guid>00cd</Guid>" +
				"<FileNamePostPart>SBA.SFM</FileNamePostPart><StyleSheet>usfm_sb.sty</StyleSheet><TranslationInfo>StudyBibleAdditions:ABC:00ab</TranslationInfo></ScriptureText>");
			ScrTextCollection.Initialize(projectsFolder, false);
			additionsText = ScrTextCollection.Get("SBA");
		}

		/// <summary>
		/// Builds one addition attached to MAT 1:1, with its USFM content set for book 40. Word
		/// attachments pass the attached word as selected; the verse-end sidebars pass null.
		/// </summary>
		private static UsfmModify Addition(ModificationType type, AttachmentType attachment, string selected, string usfm)
		{
			var modify = new UsfmModify { Type = type };
			modify.Attachment.Type = attachment;
			modify.Attachment.VerseRefStr = "MAT 1:1";
			modify.Attachment.SelectedText = selected;
			modify.SetUsfmContent(usfm, null, 40, false);
			return modify;
		}

		[Test]
		public void AdditionSavedAndAppliedToItsVerse()
		{
			additionsText.StudyBibleOperations.AddAddition(
				Addition(ModificationType.AddUsfm, AttachmentType.Word, "One", @"\ef - \fr 1:1 \ft A note.\ef*"));
			UsfmModify sidebar = Addition(ModificationType.AddSidebar, AttachmentType.VerseEnd, null, @"\esb \p Aside. \esbe");
			// The check after Reload shows that this AdjacentIndex of 1 survives saving.
			sidebar.Attachment.AdjacentIndex = 1;
			additionsText.StudyBibleOperations.AddAddition(sidebar);
			additionsText.StudyBibleOperations.Save(-1, true);
			// Reload reads back what Save wrote, so the checks below see stored additions rather
			// than the in-memory list.
			additionsText.StudyBibleOperations.Reload();
			Assert.That(additionsText.StudyBibleOperations.GetAdditionsForBook(40).Max(a => a.Attachment.AdjacentIndex), Is.EqualTo(1));

			var modifier = new UsfmModifier(additionsText, additionsText.StudyBibleOperations.GetAdditionsForBook(40))
				{ AddUsfm = true, AddSidebar = true };
			string merged = modifier.Apply(scrText.GetText(40), 40, false);

			// The footnote follows the word "One" directly, and the sidebar follows the verse on a
			// line of its own.
			Assert.That(merged, Is.EqualTo("\\id MAT\n\\c 1\n\\v 1 One\\ef - \\fr 1:1 \\ft A note.\\ef*\n\\esb \\p Aside. \\esbe\n"));
			// MergedStudyBible must give the same text as the explicit modifier run with both
			// kinds of addition switched on.
			Assert.That(new MergedStudyBible(additionsText).GetText(new VerseRef("MAT 1:1"), true), Is.EqualTo(merged));
		}

		[Test]
		public void DuplicateAdditionsAreFoundAndRemoved()
		{
			var ops = additionsText.StudyBibleOperations;
			ops.AddAddition(Addition(ModificationType.AddUsfm, AttachmentType.Word, "One", @"\ef - \ft A note.\ef*"));
			ops.AddAddition(Addition(ModificationType.AddUsfm, AttachmentType.Word, "One", @"\ef - \ft A note.\ef*"));
			ops.AddAddition(Addition(ModificationType.AddUsfm, AttachmentType.Word, "One", @"\ef - \ft Other.\ef*"));

			// Only the second, identical footnote counts as a duplicate, because the third differs
			// in content; after removal and reload two additions remain.
			UsfmModify[] duplicates = ops.Duplicates.ToArray();
			Assert.That(duplicates.Length, Is.EqualTo(1));
			ops.RemoveDuplicates(duplicates);
			ops.Reload();
			Assert.That(ops.AllAdditionsCount, Is.EqualTo(2));
			Assert.That(ops.Duplicates, Is.Empty);
		}

		[Test]
		public void HiddenNoteAndParagraphAreFoundInTheVerseTokens()
		{
			var tokens = UsfmToken.Tokenize(scrText, 40, "\\v 1 One \\f + \\ft A note.\\f* end\n\\p Two\n\\q Three\n");
			// Each call returns the first token index and the token count of a matching marker
			// range, with index 0 meaning the first. The text has only one \p, because \q does not
			// match "p", so index 1 returns false.
			Assert.That(UsfmVerseModifier.ReplaceNoteTokenRange(tokens, "f", 0, false, out int first, out int count), Is.True);
			Assert.That(UsfmToken.ToUsfm(tokens.GetRange(first, count)).Trim(), Is.EqualTo("\\f + \\ft A note.\\f*"));
			Assert.That(UsfmVerseModifier.ReplaceParagraphTokenRange(tokens, "p", 0, false, out first, out count), Is.True);
			Assert.That(UsfmToken.ToUsfm(tokens.GetRange(first, count)).Trim(), Is.EqualTo("\\p Two"));
			Assert.That(UsfmVerseModifier.ReplaceParagraphTokenRange(tokens, "p", 1, false, out first, out count), Is.False);
		}

		[Test]
		public void AdditionWhoseWordIsGoneIsDisconnected()
		{
			// The base verse holds only "One", so an addition attached to "Two" has no word to
			// attach to.
			UsfmModify modify = Addition(ModificationType.AddUsfm, AttachmentType.Word, "Two", @"\ef - \ft A note.\ef*");
			additionsText.StudyBibleOperations.AddAddition(modify);

			Assert.That(additionsText.StudyBibleOperations.IsConnected(modify), Is.False);
			var modifier = new UsfmModifier(additionsText, new[] { modify }) { AddUsfm = true };
			Assert.That(modifier.Apply(scrText.GetText(40), 40, false), Is.EqualTo("\\id MAT\n\\c 1\n\\v 1 One\n"));
			// With ApplyDisconnectedItems set, the same disconnected addition is placed at the end
			// of the verse.
			modifier.ApplyDisconnectedItems = true;
			Assert.That(modifier.Apply(scrText.GetText(40), 40, false), Is.EqualTo("\\id MAT\n\\c 1\n\\v 1 One\\ef - \\ft A note.\\ef*\n"));
		}

		[Test]
		public void ChecksOfStudyBibleContentSeeOnlyTheAdditions()
		{
			additionsText.StudyBibleOperations.AddAddition(
				Addition(ModificationType.AddSidebar, AttachmentType.VerseEnd, null, @"\esb \p Aside. \esbe"));
			additionsText.StudyBibleOperations.Save(-1, true);

			// With SbaContentOnly set, the tokens hold the sidebar's text and none of the base
			// verse "One".
			var dataSource = new ChecksDataSource(additionsText) { SbaContentOnly = true };
			dataSource.GetText(40, 1, CheckDataFormat.TextTokens);

			Assert.That(dataSource.TextTokens.Select(t => t.Text.Trim()), Is.EqualTo(new[] { "Aside." }));
		}
	}
}

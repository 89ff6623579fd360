/*
 * Turns a short USFM chapter into text tokens and checks each token's text, type, paragraph start,
 * note flag, reference and link to the previous token.
 */
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using SIL.Scripture;

namespace ParatextData.Checking.Tests
{
	[TestFixture]
	public class TextTokenTests : CheckingTestBase
	{
		[Test]
		public void UsfmBecomesTextTokensOfEachKind()
		{
			ScrText scrText = ScrTextCollection.Get("CHK");
			ScrStylesheet stylesheet = scrText.ScrStylesheet(40);
			string usfm = "\\id MAT\n\\c 1\n\\s Heading\n\\p\n\\v 1 First\\f + \\ft note\\f* words.\n\\p Second line.\n";
			// The starting reference MAT 1:0 advances as markers are read, and the footnote splits
			// the verse text into First, note and words.
			var tokens = ParatextTextToken.FromUsfmTokens(stylesheet, UsfmToken.Tokenize(stylesheet, usfm), new VerseRef(40, 1, 0));

			Assert.That(tokens.Select(t => t.Text.Trim()),
				Is.EqualTo(new[] { "1", "Heading", "1", "First", "note", "words.", "Second line." }));
			Assert.That(tokens.Select(t => t.TextType), Is.EqualTo(new[] { TextType.ChapterNumber, TextType.Section,
				TextType.VerseNumber, TextType.VerseText, TextType.NoteText, TextType.VerseText, TextType.VerseText }));
			// The verse number token starts the \p paragraph, while First and words. lie inside it
			// and don't.
			Assert.That(tokens.Where(t => t.IsParagraphStart).Select(t => t.Text.Trim()),
				Is.EqualTo(new[] { "1", "Heading", "1", "Second line." }));
			Assert.That(tokens[4].IsNoteStart && tokens[4].VerseRef.ToString() == "MAT 1:1", Is.True);
			// PrevToken runs through note text too: words. follows note, not First.
			Assert.That(tokens[5].PrevToken, Is.SameAs(tokens[4]));
		}
	}
}

/*
 * Checks USFM tokenizing, parsing and USX conversion against the standard usfm.sty loaded once for
 * the fixture. A sample book is tokenized and written back unchanged. It is then parsed with a
 * sink that records each callback as a string, so the tests can compare whole event sequences.
 * Other tests feed malformed markers, check the style sheet's style types and convert chapter 1 to
 * USX.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Paratext.Data;
using SIL.Scripture;

namespace ParatextData.Usfm.Tests
{
	[TestFixture]
	public class UsfmTests
	{
		/// <summary>
		/// CRLF line endings and no final line break after the last line. The sample has a \w with
		/// a lemma attribute, a footnote with a nested \+add, and a bridge 1-2.
		/// </summary>
		private const string Book =
			"\\id MAT Test\r\n" +
			"\\c 1\r\n" +
			"\\s The genealogy\r\n" +
			"\\p\r\n" +
			"\\v 1 The book of \\w Jesus|lemma=\"Iesous\"\\w* Christ.\\f + \\fr 1:1 \\ft Or \\+add origin\\+add*\\f*\r\n" +
			"\\v 2 Abraham\r\n" +
			"\\q1 was the father of Isaac.\r\n" +
			"\\c 2\r\n" +
			"\\p\r\n" +
			"\\v 1-2 After Jesus was born.\r\n";

		private ScrStylesheet stylesheet;

		[OneTimeSetUp]
		public void LoadStylesheet()
		{
			// The standard style sheet ships beside the program
			stylesheet = new ScrStylesheet(Path.Combine(TestContext.CurrentContext.TestDirectory, "usfm.sty"));
			// none: null (as the project properties read it, to warn only of a style sheet with errors)
			Assert.That(stylesheet.MainStylesheetErrors, Is.Null);
		}

		/// <summary>
		/// Each override writes one short string, so a whole parse can be checked as one ordered
		/// list.
		/// </summary>
		private sealed class RecordingSink : UsfmParserSink
		{
			public readonly List<string> Events = new List<string>();

			public override void Chapter(UsfmParserState state, string number, string marker, string altNumber, string pubNumber) =>
				Events.Add("c " + number);
			public override void Verse(UsfmParserState state, string number, string marker, string altNumber, string pubNumber) =>
				Events.Add("v " + state.VerseRef);
			public override void StartPara(UsfmParserState state, string marker, bool unknown, NamedAttribute[] namedAttributes) =>
				Events.Add("para " + marker + (unknown ? " unknown" : ""));
			public override void StartChar(UsfmParserState state, string markerWithoutPlus, bool closed, bool unknown, NamedAttribute[] namedAttributes) =>
				Events.Add("char " + markerWithoutPlus + (unknown ? " unknown" : "") + (namedAttributes == null ? "" : " " + string.Join(" ", namedAttributes.Select(a => a.ToString()))));
			public override void StartNote(UsfmParserState state, string marker, string caller, string category, bool closed) =>
				Events.Add("note " + marker + " " + caller);
			public override void EndNote(UsfmParserState state, string marker) => Events.Add("/note");
			/// <summary>
			/// Text is prefixed "verse text" only where the parser state marks verse text; footnote
			/// contents show as plain "text".
			/// </summary>
			public override void Text(UsfmParserState state, string text) =>
				Events.Add((state.IsVerseText ? "verse text " : "text ") + state.VerseRef.VerseNum + " " + text.Trim());
			public override void Unmatched(UsfmParserState state, string marker) => Events.Add("unmatched " + marker);
		}

		[Test]
		public void BookIsTokenizedAndParsed()
		{
			List<UsfmToken> tokens = UsfmToken.Tokenize(stylesheet, Book);
			// ToUsfm leaves off the last line break, so one is added before comparing with the
			// sample.
			Assert.That(UsfmToken.ToUsfm(tokens) + "\r\n", Is.EqualTo(Book));

			var sink = new RecordingSink();
			// The parse starts at book 1, but the events show MAT references, so the \id line sets
			// the book.
			new UsfmParser(stylesheet, tokens, new VerseRef(1, 1, 0), sink).ProcessTokens();
			// The \id text comes before chapter 1 with verse 0. The space after the footnote is
			// its own verse-text event, and the bridge prints as "MAT 2:1-2" with verse number 1.
			Assert.That(sink.Events, Is.EqualTo(new[]
			{
				"text 0 Test", "c 1", "para s", "text 0 The genealogy", "para p", "v MAT 1:1", "verse text 1 The book of",
				"char w lemma=\"Iesous\"", "verse text 1 Jesus", "verse text 1 Christ.", "note f +", "char fr", "text 1 1:1",
				"char ft", "text 1 Or", "char add", "text 1 origin", "/note", "verse text 1 ", "v MAT 1:2", "verse text 2 Abraham", "para q1",
				"verse text 2 was the father of Isaac.", "c 2", "para p", "v MAT 2:1-2", "verse text 1 After Jesus was born."
			}));
		}

		[Test]
		public void MalformedMarkersAreReported()
		{
			var sink = new RecordingSink();
			// \zz is not in the style sheet, and \nd* closes a marker that was never opened.
			List<UsfmToken> tokens = UsfmToken.Tokenize(stylesheet, "\\c 1\r\n\\p\r\n\\v 1 Text \\zz odd\\nd* more");
			new UsfmParser(stylesheet, tokens, new VerseRef(40, 1, 0), sink).ProcessTokens();
			Assert.That(sink.Events, Has.Member("char zz unknown"));
			Assert.That(sink.Events, Has.Member("unmatched nd*"));

		}

		[Test]
		public void NoStyleOfTheStandardStylesheetIsOneTheArchiveLeavesOut()
		{
			// the DBL bundle's style sheet (XmlStylesheetCreator) leaves out CHAPTER and HIDDEN styles only
			Assert.That(stylesheet.Tags.Where(t => t.StyleType == ScrStyleType.CHAPTER || t.StyleType == ScrStyleType.HIDDEN)
				.Select(t => t.Marker), Is.Empty);
		}

		[Test]
		public void ChapterIsConvertedToUsx()
		{
			// Only chapter 1 is converted, by cutting the book before "\c 2".
			string usx = UsfmToUsx.ConvertToXmlString(stylesheet, Book.Substring(0, Book.IndexOf("\\c 2")), false);
			// Each verse is closed by an eid milestone before the next verse or at the end of its
			// last paragraph, and the chapter ends with a chapter eid.
			Assert.That(usx, Is.EqualTo(
				"<book code=\"MAT\" style=\"id\">Test</book>" +
				"<chapter number=\"1\" style=\"c\" sid=\"MAT 1\" />" +
				"<para style=\"s\">The genealogy</para>" +
				"<para style=\"p\"><verse number=\"1\" style=\"v\" sid=\"MAT 1:1\" />The book of <char style=\"w\" lemma=\"Iesous\">Jesus</char> Christ." +
				"<note caller=\"+\" style=\"f\"><char style=\"fr\">1:1 </char><char style=\"ft\">Or <char style=\"add\">origin</char></char></note> " +
				"<verse eid=\"MAT 1:1\" /><verse number=\"2\" style=\"v\" sid=\"MAT 1:2\" />Abraham</para>" +
				"<para style=\"q1\">was the father of Isaac.<verse eid=\"MAT 1:2\" /></para>" +
				"<chapter eid=\"MAT 1\" />"));
		}
	}
}

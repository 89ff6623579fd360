/*
 * Turns USFM into USX. A UsfmParser walks the tokens and hands each event to UsxSink, which writes
 * the matching XML element through one XmlWriter. The three public entry points differ only in the
 * writer they set up: a string, an XmlDocument, or the caller's writer. Books, paragraphs,
 * character styles, notes, tables and sidebars become nested elements that open on a start event
 * and close on the matching end event. Chapters and verses instead become empty milestones: one
 * with an sid where they start, and a second with the same value as eid where they end. UsxSink
 * carries the open book element, chapter and verse from event to event, so Finish must run after
 * the parser to write the closing milestones still owed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// Converts USFM text to USX (the XML form of USFM): book, chapter and verse milestones, paragraphs, character styles,
	/// notes, tables, figures, milestones and sidebars.
	/// </summary>
	public static partial class UsfmToUsx
	{
		/// <summary>The USX version written</summary>
		public const string UsxVersionNumber = "3.0";

		/// <summary>
		/// Write the USX of the tokens
		/// </summary>
		/// <param name="scrStylesheet">style sheet of the text</param>
		/// <param name="tokens">tokens of the text</param>
		/// <param name="writer">where the USX goes</param>
		/// <param name="includeUsxElement">enclose the text in a usx element</param>
		/// <param name="usxVersion">version written in the usx element (null: UsxVersionNumber)</param>
		/// <param name="xmlSchemaLocation">schema given in the usx element, or null</param>
		public static void ConvertToXmlWriter(ScrStylesheet scrStylesheet, List<UsfmToken> tokens, XmlWriter writer,
			bool includeUsxElement = true, string usxVersion = null, string xmlSchemaLocation = null)
		{
			// The usx root is opened before the parser runs and ended only after Finish, so the
			// closing milestones that Finish writes still fall inside it.
			if (includeUsxElement)
			{
				writer.WriteStartElement("usx");
				writer.WriteAttributeString("version", usxVersion ?? UsxVersionNumber);
				if (xmlSchemaLocation != null)
				{
					// Declares the xsi prefix on the root, so the next call finds that prefix for
					// the same namespace URI and writes the attribute as
					// xsi:noNamespaceSchemaLocation.
					writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
					writer.WriteAttributeString("noNamespaceSchemaLocation", "http://www.w3.org/2001/XMLSchema-instance", xmlSchemaLocation);
				}
			}
			var sink = new UsxSink(writer);
			// The parser starts from book 1, chapter 1, verse 0; the sink uses the state's book
			// only while no book marker has set bookCode.
			new UsfmParser(scrStylesheet, tokens, new VerseRef(1, 1, 0), sink).ProcessTokens();
			sink.Finish();
			if (includeUsxElement)
				writer.WriteEndElement();
		}

		/// <summary>
		/// USX of USFM text as a string
		/// </summary>
		public static string ConvertToXmlString(ScrStylesheet scrStylesheet, string usfm, bool includeUsxElement = true,
			string xmlSchemaLocation = null)
		{
			var sb = new StringBuilder();
			// Without a usx root the output can be several top-level elements and loose text,
			// which only Fragment conformance accepts, and no XML declaration is written.
			var settings = new XmlWriterSettings { Indent = false, OmitXmlDeclaration = !includeUsxElement, Encoding = Encoding.UTF8,
				ConformanceLevel = includeUsxElement ? ConformanceLevel.Document : ConformanceLevel.Fragment };
			using (XmlWriter writer = XmlWriter.Create(new StringWriterUtf8(sb), settings))
				ConvertToXmlWriter(scrStylesheet, UsfmToken.Tokenize(scrStylesheet, usfm), writer, includeUsxElement, null, xmlSchemaLocation);
			return sb.ToString();
		}

		/// <summary>
		/// USX of USFM text as a document (with a usx element, which a document needs)
		/// </summary>
		public static XmlDocument ConvertToXmlDocument(ScrStylesheet scrStylesheet, string usfm)
		{
			var doc = new XmlDocument { PreserveWhitespace = true };
			// The navigator's writer appends what is written under the empty document, which holds
			// the nodes once the writer is closed at the end of the using block.
			using (XmlWriter writer = doc.CreateNavigator().AppendChild())
				ConvertToXmlWriter(scrStylesheet, UsfmToken.Tokenize(scrStylesheet, usfm), writer, true);
			return doc;
		}

		/// <summary>
		/// A plain StringWriter reports UTF-16, and XmlWriter names the text writer's encoding in
		/// the declaration; reporting UTF-8 makes the declaration from ConvertToXmlString say
		/// utf-8.
		/// </summary>
		private sealed class StringWriterUtf8 : StringWriter
		{
			public StringWriterUtf8(StringBuilder sb) : base(sb) { }
			public override Encoding Encoding => Encoding.UTF8;
		}

		/// <summary>
		/// Writes the USX of what the parser finds
		/// </summary>
		private sealed class UsxSink : UsfmParserSink
		{
			private readonly XmlWriter writer;
			/// <summary>
			/// Set from StartBook until CloseBookElement. Chapter, verse, paragraph, character and
			/// note events close the book element first, so it holds only the text that follows the
			/// book marker.
			/// </summary>
			private bool inBook;
			/// <summary>
			/// While set, Text writes nothing and the next EndChar writes no end tag, because
			/// StartChar opened no element for cat.
			/// </summary>
			private bool inCategory;
			private string bookCode;
			/// <summary>
			/// sid of the chapter milestone that still needs its eid milestone, e.g. "GEN 1"; null
			/// when no chapter is open.
			/// </summary>
			private string openChapter;
			/// <summary>
			/// sid of the open verse, e.g. "GEN 1:3", which CloseVerse writes again as eid; null
			/// when no verse is open.
			/// </summary>
			private string openVerse;

			public UsxSink(XmlWriter writer)
			{
				this.writer = writer;
			}

			public override void StartBook(UsfmParserState state, string marker, string code)
			{
				// Closes any book element, verse and chapter left from an earlier book, so two
				// books in one token list get separate milestones.
				Finish();
				bookCode = code;
				writer.WriteStartElement("book");
				writer.WriteAttributeString("code", code);
				writer.WriteAttributeString("style", marker);
				inBook = true;
			}

			public override void EndBook(UsfmParserState state, string marker)
			{
				CloseBookElement();
			}

			public override void Chapter(UsfmParserState state, string number, string marker, string altNumber, string pubNumber)
			{
				// Closing the verse before the chapter keeps the eid milestones in the order verse
				// then chapter, e.g. eid "MAT 4:25", then eid "MAT 4", then the new sid "MAT 5".
				CloseBookElement();
				CloseVerse();
				CloseChapter();
				openChapter = (bookCode ?? state.VerseRef.Book) + " " + number;
				writer.WriteStartElement("chapter");
				writer.WriteAttributeString("number", number);
				writer.WriteAttributeString("style", marker);
				if (altNumber != null)
					writer.WriteAttributeString("altnumber", altNumber);
				if (pubNumber != null)
					writer.WriteAttributeString("pubnumber", pubNumber);
				writer.WriteAttributeString("sid", openChapter);
				writer.WriteEndElement();
			}

			public override void Verse(UsfmParserState state, string number, string marker, string altNumber, string pubNumber)
			{
				CloseBookElement();
				CloseVerse();
				// The chapter number comes from the parser state rather than from openChapter, and
				// the verse number is used as given. E.g. book code "MAT", chapter 5 and number
				// "3-4" give "MAT 5:3-4".
				openVerse = (bookCode ?? state.VerseRef.Book) + " " + state.VerseRef.ChapterNum + ":" + number;
				writer.WriteStartElement("verse");
				writer.WriteAttributeString("number", number);
				writer.WriteAttributeString("style", marker);
				if (altNumber != null)
					writer.WriteAttributeString("altnumber", altNumber);
				if (pubNumber != null)
					writer.WriteAttributeString("pubnumber", pubNumber);
				writer.WriteAttributeString("sid", openVerse);
				writer.WriteEndElement();
			}

			public override void StartPara(UsfmParserState state, string marker, bool unknown, NamedAttribute[] namedAttributes)
			{
				CloseBookElement();
				// A verse ends before a heading or other text that is not verse text
				if (state.ParaTag != null && state.ParaTag.StyleType != ScrStyleType.Unknown && state.ParaTag.TextType != ScrTextType.VerseText)
					CloseVerse();
				writer.WriteStartElement("para");
				writer.WriteAttributeString("style", marker);
				if (unknown)
					writer.WriteAttributeString("status", "unknown");
				WriteAttributes(namedAttributes);
			}

			public override void EndPara(UsfmParserState state, string marker)
			{
				// A verse whose text runs on into the next paragraph stays open here, so its eid
				// lands where the verse text stops. When the verse is closed, its eid goes in
				// before the end tag and so sits inside this paragraph.
				if (openVerse != null && VerseEndsHere(state))
					CloseVerse();
				writer.WriteEndElement();
			}

			public override void StartChar(UsfmParserState state, string markerWithoutPlus, bool closed, bool unknown, NamedAttribute[] namedAttributes)
			{
				CloseBookElement();
				// A category is written as an attribute of its note or sidebar
				if (markerWithoutPlus == "cat")
				{
					inCategory = true;
					return;
				}
				if (markerWithoutPlus == "fig")
				{
					// Figures are written as a figure element rather than char, with src renamed
					// to file and other attributes kept; the matching EndChar ends it like any
					// char element.
					writer.WriteStartElement("figure");
					writer.WriteAttributeString("style", markerWithoutPlus);
					foreach (NamedAttribute attribute in namedAttributes ?? new NamedAttribute[0])
						writer.WriteAttributeString(attribute.Name.InternalValue == "src" ? "file" : attribute.Name.InternalValue, attribute.Value);
					return;
				}
				writer.WriteStartElement("char");
				writer.WriteAttributeString("style", markerWithoutPlus);
				// Note parts (\fr, \ft ...) end where the next one starts, so only other styles tell they are left open
				if (!closed && state.CharTag?.TextType != ScrTextType.NoteText)
					writer.WriteAttributeString("closed", "false");
				if (unknown)
					writer.WriteAttributeString("status", "unknown");
				WriteAttributes(namedAttributes);
			}

			public override void EndChar(UsfmParserState state, string marker, NamedAttribute[] attributes)
			{
				if (inCategory)
				{
					inCategory = false;
					return;
				}
				writer.WriteEndElement();
			}

			public override void StartNote(UsfmParserState state, string marker, string caller, string category, bool closed)
			{
				CloseBookElement();
				writer.WriteStartElement("note");
				writer.WriteAttributeString("caller", caller ?? "+");
				writer.WriteAttributeString("style", marker);
				if (category != null)
					writer.WriteAttributeString("category", category);
				if (!closed)
					writer.WriteAttributeString("closed", "false");
			}

			public override void EndNote(UsfmParserState state, string marker)
			{
				writer.WriteEndElement();
			}

			public override void StartTable(UsfmParserState state)
			{
				writer.WriteStartElement("table");
			}

			public override void EndTable(UsfmParserState state)
			{
				writer.WriteEndElement();
			}

			public override void StartRow(UsfmParserState state, string marker)
			{
				writer.WriteStartElement("row");
				writer.WriteAttributeString("style", marker);
			}

			public override void EndRow(UsfmParserState state, string marker)
			{
				// An open verse is closed at the end of a row by the same look-ahead used at the
				// end of a paragraph.
				if (openVerse != null && VerseEndsHere(state))
					CloseVerse();
				writer.WriteEndElement();
			}

			public override void StartCell(UsfmParserState state, string marker, string align, int colspan)
			{
				writer.WriteStartElement("cell");
				writer.WriteAttributeString("style", marker);
				// align is written even when null; colspan is written only when it spans more than
				// one column.
				writer.WriteAttributeString("align", align);
				if (colspan > 1)
					writer.WriteAttributeString("colspan", colspan.ToString());
			}

			public override void EndCell(UsfmParserState state, string marker)
			{
				writer.WriteEndElement();
			}

			public override void StartSidebar(UsfmParserState state, string marker, string category, bool closed)
			{
				writer.WriteStartElement("sidebar");
				writer.WriteAttributeString("style", marker);
				if (category != null)
					writer.WriteAttributeString("category", category);
				if (!closed)
					writer.WriteAttributeString("closed", "false");
			}

			public override void EndSidebar(UsfmParserState state, string marker)
			{
				writer.WriteEndElement();
			}

			public override void Milestone(UsfmParserState state, string marker, bool startMilestone, NamedAttribute[] namedAttributes)
			{
				writer.WriteStartElement("ms");
				writer.WriteAttributeString("style", marker);
				WriteAttributes(namedAttributes);
				writer.WriteEndElement();
			}

			public override void Text(UsfmParserState state, string text)
			{
				if (!inCategory)
					writer.WriteString(text);
			}

			public override void OptBreak(UsfmParserState state)
			{
				writer.WriteStartElement("optbreak");
				writer.WriteEndElement();
			}

			/// <summary>
			/// Close what is open at the end of the text
			/// </summary>
			public void Finish()
			{
				// Called after parsing and from StartBook; the verse is closed before the chapter,
				// the same order Chapter uses.
				CloseBookElement();
				CloseVerse();
				CloseChapter();
			}

			/// <summary>
			/// Whether the verse ends with the paragraph being closed: the next text, verse or chapter after it is not text
			/// of the verse.
			/// </summary>
			private static bool VerseEndsHere(UsfmParserState state)
			{
				// Without the token list there is nothing to look ahead at, so the verse counts as
				// ended.
				if (state.Tokens == null)
					return true;
				// Scans from state.Index and lets the first decisive token answer. A verse,
				// chapter or book marker, or a known paragraph style that is not verse text, ends
				// the verse; non-blank text keeps it open. Unknown paragraph styles, blank text
				// and all other tokens are passed over, and reaching the end counts as ended. E.g.
				// a q1 paragraph whose tag is verse text followed by "and he said" gives false,
				// while an s1 heading tag before that text gives true.
				for (int i = state.Index; i < state.Tokens.Count; i++)
				{
					UsfmToken token = state.Tokens[i];
					switch (token.Type)
					{
						case UsfmTokenType.Verse:
						case UsfmTokenType.Chapter:
						case UsfmTokenType.Book:
							return true;
						case UsfmTokenType.Paragraph:
							ScrTag tag = state.ScrStylesheet.GetTag(token.Marker);
							if (tag.StyleType != ScrStyleType.Unknown && tag.TextType != ScrTextType.VerseText)
								return true;
							break;
						case UsfmTokenType.Text:
							if (token.Text.Trim().Length > 0)
								return false;
							break;
					}
				}
				return true;
			}

			private void WriteAttributes(NamedAttribute[] namedAttributes)
			{
				if (namedAttributes == null)
					return;
				foreach (NamedAttribute attribute in namedAttributes)
					writer.WriteAttributeString(attribute.Name.InternalValue, attribute.Value);
			}

			private void CloseBookElement()
			{
				if (!inBook)
					return;
				writer.WriteEndElement();
				inBook = false;
			}

			private void CloseVerse()
			{
				if (openVerse == null)
					return;
				// A closing milestone is an empty verse element whose eid repeats the sid, e.g.
				// <verse eid="MAT 5:3"/>.
				writer.WriteStartElement("verse");
				writer.WriteAttributeString("eid", openVerse);
				writer.WriteEndElement();
				openVerse = null;
			}

			private void CloseChapter()
			{
				if (openChapter == null)
					return;
				writer.WriteStartElement("chapter");
				writer.WriteAttributeString("eid", openChapter);
				writer.WriteEndElement();
				openChapter = null;
			}
		}
	}
}

/*
 * Turns USFM parser callbacks into one RTF document. The constructor builds the font, colour and
 * style tables from the stylesheets of the given books. StartConvert must be called before
 * parsing, because it creates the marker stack and writes the RTF header. Each callback appends
 * RTF to the current builder. EndConvert drops a trailing chapter that has no text, adds any
 * collected endnotes and closes the document. Notes and character styles share the nestedMarkers
 * stack. In endnote mode the output builder is switched to a separate endnote buffer for the
 * length of each note.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using NetLoc;
using Paratext.Data;

namespace Paratext.FileMenu
{
	/// <summary>
	/// Writes paragraphs as \par\pard\plain groups and character styles and notes as brace groups,
	/// so EndPara has nothing to close.
	/// </summary>
	public class RtfUsfmParserSink : UsfmParserSink
	{
		/// <summary>
		/// The list position is the RTF \f number; the language font is added first, so it becomes
		/// \f0, the \deff0 default.
		/// </summary>
		private readonly List<string> fontTable;
		/// <summary>
		/// The list position is the \cf number, with black at 0 and red at 1.
		/// </summary>
		private readonly List<Color> colorTable;
		private readonly double fontConversionFactor;
		private readonly bool endNotes;
		/// <summary>
		/// Current output target; during an endnote it points at the endnote buffer.
		/// </summary>
		private StringBuilder sb = new StringBuilder();
		private StringBuilder endNoteSb = new StringBuilder();
		/// <summary>
		/// Keeps the main builder while sb points at endnote text.
		/// </summary>
		private StringBuilder mainSb = new StringBuilder();
		/// <summary>
		/// Last text seen while the parser state is in a figure; written out when the fig marker
		/// ends.
		/// </summary>
		private string figureCaption;
		/// <summary>
		/// Counters are 1-based and are reset by StartConvert; they feed NthCaller.
		/// </summary>
		private int footnoteCallerNumber;
		private int xrefCallerNumber;
		/// <summary>
		/// Selects which book's stylesheet every tag lookup uses; set by StartBook.
		/// </summary>
		private int bookNum;
		/// <summary>
		/// Set by text outside notes; it tells Verse to put a space before the verse number.
		/// </summary>
		private bool anyTtextInParagraphYet;
		/// <summary>
		/// Open character markers, with "f" pushed for every open note.
		/// </summary>
		List<string> nestedMarkers;
		Dictionary<StyleInfo, int> styles;
		private readonly ScrText scrText;
		/// <summary>
		/// Builder length where the current chapter began, used to cut the chapter off if it gets
		/// no text.
		/// </summary>
		private int chapterStartOffset;
		private bool chapterHasText;
		private bool firstChapter = true;

		/// <summary>
		/// The tables and the conversion factor must exist before BuildStyleTable, because its
		/// style strings come from EmitFontStyle, which looks up colours, fonts and sizes.
		/// </summary>
		public RtfUsfmParserSink(ScrText scrText, bool endNotes, IEnumerable<int> rtfBooks)
		{
			this.endNotes = endNotes;
			this.scrText = scrText;
			fontTable = new List<string> { scrText.Language.FontName};
			foreach (int bookNum in rtfBooks)
				fontTable.AddRange(scrText.ScrStylesheet(bookNum).Tags.Select(t => t.Fontname).Where(f => !string.IsNullOrEmpty(f)));
			// Distinct keeps the first occurrence in order, so the language font stays at index 0.
			fontTable = fontTable.Distinct().ToList();
			colorTable = new List<Color> { Color.Black, Color.Red };
			foreach (int bookNum in rtfBooks)
				colorTable.AddRange(scrText.ScrStylesheet(bookNum).Tags.Select(t => t.Color.ToColor()));
			colorTable = colorTable.Distinct().ToList();
			fontConversionFactor = CalcFontConversionFactor();
			BuildStyleTable(rtfBooks);
		}

		/// <summary>
		/// Numbers are assigned in insertion order from 0. Tags whose RTF string is empty are left
		/// out; RTFStyle returns an empty string for style types other than character, note and
		/// paragraph.
		/// </summary>
		private void BuildStyleTable(IEnumerable<int> rtfBooks)
		{
			styles = new Dictionary<StyleInfo, int>();
			foreach (int bookNum in rtfBooks)
			{
				foreach (ScrTag tag in scrText.ScrStylesheet(bookNum).Tags)
				{
					StyleInfo info = CreateStyleInfo(tag);

					if (info.RTF != "" && !styles.ContainsKey(info))
					{
						styles.Add(info, styles.Count);
					}
				}
			}
		}

		/// <summary>
		/// Pass false to get only body text, with no header or tables.
		/// </summary>
		public void StartConvert(bool includeHeaderTables = true)
		{
			sb = new StringBuilder();
			endNoteSb = new StringBuilder();
			footnoteCallerNumber = 1;
			xrefCallerNumber = 1;
			nestedMarkers = new List<string>();

			if (includeHeaderTables)
			{
				sb.AppendLine(@"{\rtf1\ansi\ansicpg1252\uc1 \deff0\deflang1033\deflangfe1033");
				EmitFontTable(sb);
				EmitColorTable(sb);
				EmitStyleSheet(sb);
				// \fet1 places notes as endnotes and \fet0 as footnotes, matching the endNotes
				// flag.
				sb.Append(endNotes ? @"\fet1" : @"\fet0");
			}
		}

		/// <summary>
		/// If the last chapter got no text, the output is cut back to where it began, removing its
		/// chapter-number paragraph. Endnotes then follow after a paragraph break.
		/// </summary>
		public string EndConvert()
		{
			// Don't let stuff go into the previous chapter
			if (!chapterHasText)
				sb.Length = chapterStartOffset;

			if (endNotes)
			{
				sb.AppendLine("{\\par}");
				sb.Append(endNoteSb.ToString());
			}

			// Close off rtf
			sb.AppendLine(@"}");
			return sb.ToString();
		}

		/// <summary>
		/// The id paragraph starts with the book code and " - ", and the rest of the id text
		/// arrives through Text.
		/// </summary>
		public override void StartBook(UsfmParserState state, string marker, string code)
		{
			bookNum = state.VerseRef.BookNum;
			StartPara(state, "id", false);
			sb.Append(Encode(code + " - "));
		}

		public override void EndBook(UsfmParserState state, string marker)
		{
			EndPara(state, "id");
			// Marks the point EndConvert cuts back to if no text follows.
			chapterStartOffset = sb.Length;
			chapterHasText = false;
		}

		/// <summary>
		/// The first chapter skips the rollback, so content written before it stays even when that
		/// content has no text.
		/// </summary>
		public override void Chapter(UsfmParserState state, string number, string marker, string altNumber, string pubNumber)
		{
			// Don't let stuff go into the previous chapter - but ignore empty first chapter
			if (!chapterHasText && !firstChapter)
				sb.Length = chapterStartOffset;
			chapterStartOffset = sb.Length;
			chapterHasText = false;
			firstChapter = false;

			StartPara(state, "c", false);
			// A publishable number replaces the chapter number, and an alternate number follows it
			// in parentheses, e.g. "3 (4)".
			if (!string.IsNullOrEmpty(pubNumber))
				number = pubNumber;
			sb.Append(Encode(number));
			if (!string.IsNullOrEmpty(altNumber))
				sb.Append(Encode(" (" + altNumber + ")"));
			EndPara(state, "c");
		}

		public override void Verse(UsfmParserState state, string number, string marker, string altNumber, string pubNumber)
		{
			if (anyTtextInParagraphYet)
				sb.Append(Encode(" "));

			StartChar(state, "v", false);
			if (!string.IsNullOrEmpty(pubNumber))
				number = pubNumber;
			sb.Append(Encode(number));
			if (!string.IsNullOrEmpty(altNumber))
				sb.Append(Encode("(" + altNumber + ")"));
			// A non-breaking space keeps the verse number attached to the following word.
			sb.Append("\\~");
			EndChar(state, "v");
		}

		/// <summary>
		/// \pard\plain resets all paragraph and character formatting. The style number is written
		/// first, followed by explicit formatting, so the text looks right even where styles are
		/// ignored.
		/// </summary>
		public override void StartPara(UsfmParserState state, string marker, bool unknown, NamedAttribute[] namedAttributes = null)
		{
			anyTtextInParagraphYet = false;
			ScrTag tag = scrText.ScrStylesheet(bookNum).GetTag(marker);
			sb.AppendFormat("\r\n\\par\\pard\\plain ");
			EmitStyleName(sb, tag);
			EmitParagraphStyle(sb, tag);
			EmitFontStyle(sb, tag);
			sb.Append(" ");
		}

		public override void EndPara(UsfmParserState state, string marker)
		{
		}

		/// <summary>
		/// "rb" markers are ignored both here and in EndChar, so their text runs on in the
		/// enclosing style.
		/// </summary>
		public override void StartChar(UsfmParserState state, string markerWithoutPlus, bool closed, bool unknown = false, NamedAttribute[] namedAttributes = null)
		{
			if (markerWithoutPlus == "rb")
				return;

			nestedMarkers.Add(markerWithoutPlus);

			ScrTag tag = scrText.ScrStylesheet(bookNum).GetTag(markerWithoutPlus);
			sb.AppendFormat(@"{{");
			// Nested styles get combined formatting from the enclosing marker and this one, and no
			// style name.
			if (IsNestedChar())
			{
				ScrTag baseMarkerTag = scrText.ScrStylesheet(bookNum).GetTag(nestedMarkers[nestedMarkers.Count - 2]);
				EmitFontStyle(sb, baseMarkerTag, tag);
			}
			else
			{
				EmitStyleName(sb, tag);
				EmitFontStyle(sb, tag);
			}
			sb.Append(" ");
		}

		/// <summary>
		/// Counts the open markers after the first "f", or all of them if there is no "f". For
		/// ["f","fr"] the count is 2-1=1, so not nested; for ["f","fr","bd"] or ["wj","nd"] it is
		/// 2, so nested.
		/// </summary>
		private bool IsNestedChar()
		{
			int idxF = nestedMarkers.FindIndex(marker => marker == "f");
			return nestedMarkers.Count - (idxF + 1) >= 2;
		}

		public override void EndChar(UsfmParserState state, string marker, NamedAttribute[] attributes = null)
		{
			if (marker == "rb")
				return;

			// Figure attributes are written as pipe-separated values in a fixed order, with the
			// caption stored from Text.
			if (marker == "fig")
			{
				// | Marker attribute values
				//				alt = "Alternate description"
				//				src = "Source"
				//				size = "size {col|span|page}"
				//				loc = "{Q1|Q2|Q3|Q4|PC}"
				//				cpy = "Copyright text"
				//				scale = percentage
				// figure caption = "Descriptive caption."
				//				ref = "ID reference"
				sb.AppendFormat(@"{0}|{1}|{2}|{3}|{4}|{5}|{6}",
					Encode(UsfmToken.GetAttribute(attributes, AttributeName.AlternateDescription)),
					Encode(UsfmToken.GetAttribute(attributes, AttributeName.Source)),
					Encode(UsfmToken.GetAttribute(attributes, AttributeName.Size)),
					Encode(UsfmToken.GetAttribute(attributes, AttributeName.Location)),
					Encode(UsfmToken.GetAttribute(attributes, AttributeName.Copyright)),
					Encode(figureCaption ?? ""),
					Encode(UsfmToken.GetAttribute(attributes, AttributeName.Reference)));
			}

			sb.AppendLine("}");
			// This runs while the closing marker is still on the stack, so Count-2 is the
			// enclosing marker, and its formatting is applied again after the brace.
			if (IsNestedChar())
			{
				ScrTag baseMarkerTag = scrText.ScrStylesheet(bookNum).GetTag(nestedMarkers[nestedMarkers.Count - 2]);
				EmitFontStyle(sb, baseMarkerTag);
				sb.Append(" ");
			}
			nestedMarkers.RemoveAt(nestedMarkers.Count - 1);
		}


		public override void StartNote(UsfmParserState state, string marker, string caller, string category, bool closed)
		{
			// Pushing "f" keeps note text from counting as paragraph text and makes IsNestedChar
			// count from the note.
			nestedMarkers.Add("f");
			// "-" gives "*". "+" takes the next automatic caller. Cross-references use their own
			// caller list when it is set; otherwise they share the footnote list and counter.
			if (caller == "-")
				caller = "*";
			else if (caller == "+")
			{
				if (marker == "x" || marker == "ex")
				{
					if (scrText.Language.CrossReferenceCallers != "")
						caller = NthCaller(scrText.Language.CrossReferenceCallers, xrefCallerNumber++);
					else
						caller = NthCaller(scrText.Language.FootnoteCallers, footnoteCallerNumber++);
				}
				else
					caller = NthCaller(scrText.Language.FootnoteCallers, footnoteCallerNumber++);
			}
			sb.AppendFormat(@"{{\super {0}", Encode(caller));
			if (endNotes)
			{
				mainSb = sb;
				// Until EndNote, note text goes into the endnote buffer, and the caller group
				// stays open in the main text.
				sb = endNoteSb;
			}
			else
				sb.Append(@"{\footnote ");
			ScrTag tag = scrText.ScrStylesheet(bookNum).GetTag(marker);
			sb.AppendFormat(@"\pard\plain ");
			EmitStyleName(sb, tag);
			EmitParagraphStyle(sb, tag);
			EmitFontStyle(sb, tag);
			sb.Append("  ");
			// The caller is repeated at the start of the note text.
			sb.AppendFormat(@"{{\super {0}}}", Encode(caller));
			sb.Append("{");
		}

		/// <summary>
		/// In footnote mode, "}}}" closes the caller group, the \footnote group and the inner brace
		/// opened by StartNote. In endnote mode, "\par }" closes the inner brace in the endnote
		/// buffer and "}" closes the caller group in the main text.
		/// </summary>
		public override void EndNote(UsfmParserState state, string marker)
		{
			nestedMarkers.RemoveAt(nestedMarkers.Count - 1);
			if (endNotes)
			{
				sb.AppendLine(@"\par }");
				endNoteSb = sb;
				sb = mainSb;
				sb.AppendLine("}");
			}
			else
				sb.AppendLine("}}}");
		}

		public override void StartTable(UsfmParserState state)
		{
		}

		public override void EndTable(UsfmParserState state)
		{
		}

		/// <summary>
		/// Table rows become "tr" paragraphs. Each cell is prefixed with a tab and "| ", then
		/// wrapped as a character group using the cell marker.
		/// </summary>
		public override void StartRow(UsfmParserState state, string marker)
		{
			StartPara(state, "tr", false);
		}

		public override void EndRow(UsfmParserState state, string marker)
		{
			EndPara(state, "tr");
		}

		public override void StartCell(UsfmParserState state, string marker, string align, int colspan)
		{
			sb.Append(Encode("\t| "));
			StartChar(state, marker, true);
		}

		public override void EndCell(UsfmParserState state, string marker)
		{
			EndChar(state, marker);
		}

		public override void Text(UsfmParserState state, string text)
		{
			if (!nestedMarkers.Contains("f"))
				anyTtextInParagraphYet = true;
			chapterHasText = true;
			// Figure text is kept as the caption rather than written in place.
			if (state.IsFigure)
				figureCaption = text;
			else
				sb.Append(Encode(text));
		}

		public override void Unmatched(UsfmParserState state, string marker)
		{
		}

		/// <summary>
		/// A sidebar shows only as localized start and end labels in "s" paragraphs.
		/// </summary>
		public override void StartSidebar(UsfmParserState state, string marker, string category, bool closed)
		{
			StartPara(state, "s", false);
			sb.Append(Encode(Localizer.Str("RtfUsfmParserSink_1", "(Start of Sidebar)")));
			EndPara(state, "s");
		}

		public override void EndSidebar(UsfmParserState state, string marker)
		{
			StartPara(state, "s", false);
			sb.Append(Encode(Localizer.Str("RtfUsfmParserSink_2", "(End of Sidebar)")));
			EndPara(state, "s");
		}

		public override void OptBreak(UsfmParserState state)
		{
		}

		/// <summary>
		/// The ratio makes \p text come out at the language font size, and other sizes scale with
		/// it. For example, language size 14 with \p at 12 gives a factor of about 1.167, so a 10pt
		/// tag becomes about 11.67pt. If \p has no size, the language size is divided by 10.
		/// </summary>
		private double CalcFontConversionFactor()
		{
			ScrTag tag = scrText.DefaultStylesheet.GetTag("p");
			if (tag.FontSize > 0)
				return (double)scrText.Language.FontSize/tag.FontSize;
			else
				return scrText.Language.FontSize/10.0;
		}

		private void EmitFontTable(StringBuilder sb)
		{
			sb.AppendLine(@"{\fonttbl");
			for (int i = 0; i < fontTable.Count; i++)
				sb.AppendFormat("{{\\f{0} {1};}}\r\n", i, fontTable[i]);
			sb.AppendLine("}");
		}

		private void EmitColorTable(StringBuilder sb)
		{
			sb.AppendLine(@"{\colortbl");
			foreach (Color color in colorTable)
			{
				sb.AppendFormat(@"\red{0}\green{1}\blue{2};", color.R, color.G, color.B);
				sb.AppendLine();
			}
			sb.AppendLine("}");
		}

		public string RTFStyle(ScrTag tag)
		{
			StringBuilder sb = new StringBuilder();
			if (tag.StyleType == ScrStyleType.Character)
				EmitFontStyle(sb, tag);
			else if (tag.StyleType == ScrStyleType.Note || tag.StyleType == ScrStyleType.Paragraph)
			{
				EmitParagraphStyle(sb, tag);
				sb.Append(" ");
				EmitFontStyle(sb, tag);
			}
			return sb.ToString();
		}

		private void EmitStyleName(StringBuilder sb, ScrTag tag)
		{
			StyleInfo info = CreateStyleInfo(tag);
			if (styles.TryGetValue(info, out var sheetNumber))
				sb.AppendFormat(info.Character ? @"\cs{0}" : @"\s{0}", sheetNumber);
		}

		/// <summary>
		/// Repeated names get numbered suffixes, e.g. "Normal", then "Normal - 1". Character styles
		/// use \*\cs and paragraph styles use \s.
		/// </summary>
		private void EmitStyleSheet(StringBuilder sb)
		{
			sb.Append(@"{\stylesheet ");
			List<string> foundNames = new List<string>();
			foreach (KeyValuePair<StyleInfo, int> styleInfo in styles)
			{
				string sheetName = styleInfo.Key.Name;
				int count = 0;
				while (foundNames.Contains(sheetName))
					sheetName = styleInfo.Key.Name + " - " + ++count;

				foundNames.Add(sheetName);
				sb.AppendFormat(styleInfo.Key.Character ? @"{{\*\cs{0}" : @"{{\s{0}", styleInfo.Value);
				sb.Append(styleInfo.Key.RTF);
				sb.AppendFormat(" {0};}}" + "\r\n", sheetName);
			}
			sb.AppendLine("}");
		}

		/// <summary>
		/// An inner tag with an empty marker means colour and font are taken from the tag alone.
		/// </summary>
		private void EmitFontStyle(StringBuilder sb, ScrTag tag)
		{
			EmitFontStyle(sb, tag, new ScrTag(""));
		}

		/// <summary>
		/// Bold, italic, underline, small caps and super/subscript are on if either tag has them.
		/// Colour and font come from the inner tag when it has a marker and its value is in the
		/// table. Size comes from the inner tag, then the outer tag, then the unscaled language
		/// size.
		/// </summary>
		private void EmitFontStyle(StringBuilder sb, ScrTag tag, ScrTag innerTag)
		{
			sb.Append((tag.Bold || innerTag.Bold) ? @"\b" : @"\b0");
			sb.Append((tag.Italic || innerTag.Italic) ? @"\i" : @"\i0");
			sb.Append((tag.Underline || innerTag.Underline) ? @"\ul" : @"\ul0");
			sb.Append((tag.SmallCaps || innerTag.SmallCaps) ? @"\scaps" : @"\scaps0");
			if (tag.Superscript || innerTag.Superscript)
				sb.Append((@"\super"));
			else if (tag.Subscript || innerTag.Subscript)
				sb.Append((@"\sub"));
			else
				sb.Append((@"\nosupersub"));
			if ((innerTag.Marker != "") && colorTable.Contains(innerTag.Color.ToColor()))
				sb.AppendFormat(@"\cf{0}", colorTable.IndexOf(innerTag.Color.ToColor()));
			else if (colorTable.Contains(tag.Color.ToColor()))
				sb.AppendFormat(@"\cf{0}", colorTable.IndexOf(tag.Color.ToColor()));
			if ((innerTag.Marker != "") && fontTable.Contains(innerTag.Fontname))
				sb.AppendFormat(@"\f{0}", fontTable.IndexOf(innerTag.Fontname));
			else if (fontTable.Contains(tag.Fontname))
				sb.AppendFormat(@"\f{0}", fontTable.IndexOf(tag.Fontname));
			double fontSize;
			if (innerTag.FontSize != 0)
				fontSize = innerTag.FontSize*fontConversionFactor;
			else if (tag.FontSize != 0)
				fontSize = tag.FontSize*fontConversionFactor;
			else
				fontSize = scrText.Language.FontSize;
			// \fs is in half-points, so 12pt becomes \fs24, with the fraction cut off.
			sb.AppendFormat(@"\fs{0}", (int)(fontSize*2));
		}

		/// <summary>
		/// Same output as StartPara, but leaves anyTtextInParagraphYet as it is.
		/// </summary>
		public void EmitStartingParagraphStyle(string marker)
		{
			ScrTag tag = scrText.ScrStylesheet(bookNum).GetTag(marker);
			sb.AppendFormat("\r\n\\par\\pard\\plain ");
			EmitStyleName(sb, tag);
			EmitParagraphStyle(sb, tag);
			EmitFontStyle(sb, tag);
			sb.Append(" ");
		}

		private void EmitParagraphStyle(StringBuilder sb, ScrTag tag)
		{
			switch (tag.JustificationType)
			{
				case ScrJustificationType.Both: sb.Append(@"\qj"); break;
				case ScrJustificationType.Center: sb.Append(@"\qc"); break;
				case ScrJustificationType.Left: sb.Append(@"\ql"); break;
				case ScrJustificationType.Right: sb.Append(@"\qr"); break;
			}
			if (scrText.RightToLeft)
				sb.Append(@"\rtlpar");
			// Multiplying by 1440/1000 turns thousandths of an inch into twips, so 125 becomes
			// 180. Space before and after is in points, times 20 twips.
			sb.AppendFormat(@"\fi{0}", tag.FirstLineIndent*1440/1000);
			sb.AppendFormat(@"\lin{0}", tag.LeftMargin*1440/1000);
			sb.AppendFormat(@"\rin{0}", tag.RightMargin*1440/1000);
			sb.AppendFormat(@"\sb{0}", tag.SpaceBefore*20);
			sb.AppendFormat(@"\sa{0}", tag.SpaceAfter*20);
			// 1 gives 1.5-line spacing (360 = 1.5 × 240) and 2 gives double spacing. Other values
			// add nothing.
			switch (tag.LineSpacing)
			{
				case 1: sb.Append(@"\sl360\slmult1"); break;
				case 2: sb.Append(@"\sl480\slmult1"); break;
			}
		}

		/// <summary>
		/// Escape the string argument to replace unicode chars with unicode escape sequences.
		/// </summary>
		/// <param name="str">The string to escape.</param>
		/// <returns>The escaped string.</returns>
		private static string Encode(string str)
		{
			StringBuilder rtn = new StringBuilder(str.Length);
			foreach (char c in str)
			{
				if (c > short.MaxValue)
					rtn.AppendFormat(@"\u{0}?", c - 0x10000);
				else if (c > 127)
					rtn.AppendFormat(@"\u{0}?", (int)c);
				else if (c == '{' || c == '}' || c == '\\')
					rtn.AppendFormat(@"\{0}", c);
				else
					rtn.Append(c);
			}
			return rtn.ToString();
		}

		private StyleInfo CreateStyleInfo(ScrTag tag)
		{
			return new StyleInfo
			{
				Character = (tag.StyleType == ScrStyleType.Character),
				Name = tag.Name,
				RTF = RTFStyle(tag),
			};
		}

		/// <summary>
		/// Writes \page into the current builder.
		/// </summary>
		public void PageBreak()
		{
			sb.Append("\r\n\\page");
		}

		/// <summary>
		/// callerNum is 1-based and wraps around the list. With the default a–z list, callerNum 28
		/// gives (27 % 26) = 1, which is "b".
		/// </summary>
		public string NthCaller(string callers, int callerNum)
		{
			if (callers.Trim() == "")
				callers = "a b c d e f g h i j k l m n o p q r s t u v w x y z";
			string[] callerList = callers.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int i = (callerNum - 1) % callerList.Length;
			return callerList[i];
		}
	}
}

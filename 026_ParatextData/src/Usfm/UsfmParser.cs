/*
 * Drives a UsfmParserSink through a list of tokens, one token per ProcessToken call. All position
 * data lives in a UsfmParserState that the sink also receives: the index, the current token, the
 * verse reference, the offset within the verse, whether text has started in the paragraph, and a
 * stack of open elements. Each token first reports its marker through GotMarker; then the switch
 * closes whatever the token ends, pushes what it starts and calls the matching sink method.
 * Elements are closed only through Pop and the Close helpers, which report them innermost first,
 * and running out of tokens closes everything still open. Some lookahead helpers also consume
 * tokens by advancing the index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// Walks the tokens of USFM text, keeping its state (reference, open paragraph, character styles and notes) and telling a
	/// sink where books, chapters, verses, paragraphs, character styles, notes, tables and text start and end.
	/// </summary>
	public partial class UsfmParser
	{
		/// <summary>
		/// Matches table cell markers: th or tc, an optional c or r for alignment, the column
		/// number and an optional last column. For "tc2-4" group 1 is 2 and group 3 is 4; for
		/// "thr1" group 3 fails.
		/// </summary>
		private static readonly Regex cellRegex = new Regex(@"^t[hc][cr]?(\d+)(-(\d+))?$", RegexOptions.Compiled);

		private readonly ScrStylesheet scrStylesheet;
		private readonly List<UsfmToken> tokens;
		private readonly UsfmParserSink sink;
		private readonly bool tokensPreserveWhitespace;
		private UsfmParserState state;

		public UsfmParser(ScrStylesheet scrStylesheet, List<UsfmToken> tokens, VerseRef verseRef, UsfmParserSink sink = null)
			: this(scrStylesheet, tokens, new UsfmParserState(scrStylesheet, verseRef), sink)
		{
		}

		public UsfmParser(ScrStylesheet scrStylesheet, List<UsfmToken> tokens, UsfmParserState state, UsfmParserSink sink = null,
			bool tokensPreserveWhitespace = false)
		{
			this.scrStylesheet = scrStylesheet;
			this.tokens = tokens;
			this.state = state;
			// Without a sink a plain UsfmParserSink is used, so later calls never need a null
			// check.
			this.sink = sink ?? new UsfmParserSink();
			this.tokensPreserveWhitespace = tokensPreserveWhitespace;
			// The state and the parser share one token list.
			state.Tokens = tokens;
		}

		public UsfmParserState State => state;

		/// <summary>The current token</summary>
		public UsfmToken Token => state.Token;

		/// <summary>Index of the current token</summary>
		public int Index => state.Index;

		public List<UsfmToken> Tokens => tokens;

		/// <summary>
		/// Process all tokens, then close what is still open
		/// </summary>
		public void ProcessTokens()
		{
			while (ProcessToken())
			{
			}
		}

		/// <summary>
		/// Process the next token. Returns false when there is none (and all open elements have been closed).
		/// </summary>
		public bool ProcessToken()
		{
			// The offset moves past the token just processed
			if (state.Token != null)
				state.VerseOffset += state.Token.ToUsfm(false, !tokensPreserveWhitespace).Length;
			state.SpecialToken = false;

			// Past the last token the index is left at Count and the stack empty, so further calls
			// keep returning false without repeating end events.
			if (state.Index + 1 >= tokens.Count)
			{
				state.Token = null;
				state.Index = tokens.Count;
				if (state.Stack.Count > 0)
					CloseAll();
				return false;
			}

			state.Index++;
			UsfmToken token = tokens[state.Index];
			state.Token = token;
			// Attribute tokens carry a marker but are not reported as markers.
			if (token.Marker != null && token.Type != UsfmTokenType.Attribute)
				sink.GotMarker(state, token.Marker);

			switch (token.Type)
			{
				case UsfmTokenType.Book:
					CloseAll();
					// An unknown or empty book id gives 0, and the previous book number is kept.
					// The reference then starts at chapter 1, verse 0 until a chapter or verse
					// token moves it.
					int bookNum = Canon.BookIdToNumber(token.Data ?? "");
					VerseRef bookRef = state.VerseRef;
					if (bookNum > 0)
						bookRef.BookNum = bookNum;
					bookRef.ChapterNum = 1;
					bookRef.VerseNum = 0;
					state.VerseRef = bookRef;
					state.VerseOffset = 0;
					Push(UsfmElementTypes.Book, token);
					sink.StartBook(state, token.Marker, token.Data);
					break;

				case UsfmTokenType.Chapter:
					// A chapter closes paragraphs, tables, sidebars, notes and character styles,
					// keeping only the book.
					CloseAllBut(UsfmElementTypes.Book);
					VerseRef chapterRef = state.VerseRef;
					// Only the leading digits count, e.g. "12a" gives 12 and "" gives 0.
					chapterRef.ChapterNum = LeadingNumber(token.Data);
					chapterRef.VerseNum = 0;
					state.VerseRef = chapterRef;
					state.VerseOffset = 0;
					// ReadAlternate consumes a \ca ...\ca* right after the chapter. ReadPublished
					// only looks ahead for \cp, which is still processed later as a paragraph.
					string altChapter = ReadAlternate("ca");
					string pubChapter = ReadPublished("cp");
					sink.Chapter(state, token.Data, token.Marker, altChapter, pubChapter);
					break;

				case UsfmTokenType.Verse:
					// A verse closes character styles and notes but leaves the paragraph open.
					CloseChars(true);
					VerseRef verseRef = state.VerseRef;
					try
					{
						verseRef.Verse = token.Data;
					}
					catch (Exception)
					{
						// When the setter throws on the text, only its leading digits are kept.
						verseRef.VerseNum = LeadingNumber(token.Data);
					}
					state.VerseRef = verseRef;
					state.VerseOffset = 0;
					// Each read checks only the token right after the current index and advances
					// past what it reads. So \vp is found only when it directly follows the verse
					// marker or the \va.
					string altVerse = ReadAlternate("va");
					string pubVerse = ReadAlternate("vp");
					sink.Verse(state, token.Data, token.Marker, altVerse, pubVerse);
					break;

				case UsfmTokenType.Paragraph:
					StartParagraph(token);
					break;

				case UsfmTokenType.Character:
				case UsfmTokenType.Unknown:
					StartCharacter(token);
					break;

				case UsfmTokenType.Note:
					CloseChars(false);
					// IsClosed looks ahead for the note's end marker before the next paragraph,
					// chapter or book.
					Push(UsfmElementTypes.Note, token).IsClosed = IsClosed(token);
					sink.StartNote(state, token.Marker, token.Data, ReadCategory(), IsClosed(token));
					break;

				case UsfmTokenType.End:
					EndMarker(token);
					break;

				case UsfmTokenType.Milestone:
				case UsfmTokenType.MilestoneEnd:
					if (token.Type == UsfmTokenType.Milestone)
						sink.Milestone(state, token.Marker, !token.Marker.EndsWith("-e"), token.Attributes);
					break;

				case UsfmTokenType.Text:
					string text = token.Text ?? "";
					// Whitespace-only text leaves ParaStart as it is.
					if (text.Trim().Length > 0)
						state.ParaStart = false;
					// "//" marks an optional break: "a//b" gives Text "a", OptBreak, Text "b".
					// Empty pieces, such as the one before "//b", send no text, though text
					// without "//" is sent even when empty.
					if (text.Contains("//"))
					{
						string[] parts = text.Split(new[] { "//" }, StringSplitOptions.None);
						for (int i = 0; i < parts.Length; i++)
						{
							if (i > 0)
								sink.OptBreak(state);
							if (parts[i].Length > 0)
								sink.Text(state, parts[i]);
						}
					}
					else
						sink.Text(state, text);
					break;
			}
			return true;
		}

		private void StartParagraph(UsfmToken token)
		{
			ScrTag tag = scrStylesheet.GetTag(token.Marker);
			if (token.Marker == "tr")
			{
				// A row opens a table unless one is open
				CloseAllBut(UsfmElementTypes.Book, UsfmElementTypes.Sidebar, UsfmElementTypes.Table);
				if (!state.Stack.Any(e => e.Type == UsfmElementTypes.Table))
				{
					Push(UsfmElementTypes.Table, token);
					sink.StartTable(state);
				}
				Push(UsfmElementTypes.Row, token);
				sink.StartRow(state, token.Marker);
				return;
			}

			if (token.Marker == "esb")
			{
				CloseAllBut(UsfmElementTypes.Book);
				// Counts as closed if an \esbe comes anywhere later in the token list, even beyond
				// the next chapter.
				bool closed = tokens.Skip(state.Index + 1).Any(t => t.Marker == "esbe");
				Push(UsfmElementTypes.Sidebar, token).IsClosed = closed;
				sink.StartSidebar(state, token.Marker, ReadCategory(), closed);
				return;
			}

			if (token.Marker == "esbe")
			{
				if (state.Stack.Any(e => e.Type == UsfmElementTypes.Sidebar))
				{
					// Elements inside the sidebar are closed with their own end events. The
					// sidebar is then removed directly, not by Pop, and EndSidebar is reported
					// once with "esb".
					while (state.Stack[state.Stack.Count - 1].Type != UsfmElementTypes.Sidebar)
						Pop();
					state.Stack.RemoveAt(state.Stack.Count - 1);
					sink.EndSidebar(state, "esb");
				}
				else
					sink.Unmatched(state, token.Marker);
				return;
			}

			// An ordinary paragraph closes any table as well as the previous paragraph, but stays
			// inside a sidebar and the book. The flag passed to StartPara is true when the
			// stylesheet does not know the marker.
			CloseAllBut(UsfmElementTypes.Book, UsfmElementTypes.Sidebar);
			Push(UsfmElementTypes.Para, token);
			state.ParaStart = true;
			sink.StartPara(state, token.Marker, tag.StyleType == ScrStyleType.Unknown, token.Attributes);
		}

		private void StartCharacter(UsfmToken token)
		{
			ScrTag tag = scrStylesheet.GetTag(token.Marker);
			Match cell = cellRegex.Match(token.Marker);
			// A cell marker with no open row is handled below as an ordinary character style.
			if (cell.Success && state.Stack.Any(e => e.Type == UsfmElementTypes.Row))
			{
				// Pops back to the row, which ends the previous cell.
				while (state.Stack[state.Stack.Count - 1].Type != UsfmElementTypes.Row)
					Pop();
				Push(UsfmElementTypes.Cell, token);
				string align = token.Marker.StartsWith("thc") || token.Marker.StartsWith("tcc") ? "center" :
					token.Marker.StartsWith("thr") || token.Marker.StartsWith("tcr") ? "end" : "start";
				// For "tc2-4" colspan is 4 - 2 + 1 = 3; without a range it is 1.
				int colspan = cell.Groups[3].Success ? int.Parse(cell.Groups[3].Value) - int.Parse(cell.Groups[1].Value) + 1 : 1;
				sink.StartCell(state, token.Marker, align, colspan);
				return;
			}

			// A character style that is not nested closes the one before it
			if (!token.Marker.StartsWith("+"))
				CloseChars(false);
			// IsClosed looks ahead only as far as the next paragraph, chapter or book.
			bool closed = IsClosed(token);
			Push(UsfmElementTypes.Char, token).IsClosed = closed;
			sink.StartChar(state, token.NestlessMarker, closed, tag.StyleType == ScrStyleType.Unknown, token.Attributes);
		}

		private void EndMarker(UsfmToken token)
		{
			// Searches only the run of character styles and notes at the top of the stack; a
			// paragraph or any other element stops it, so an end marker never closes anything
			// beyond that.
			for (int i = state.Stack.Count - 1; i >= 0; i--)
			{
				UsfmParserElement element = state.Stack[i];
				if (element.Type != UsfmElementTypes.Char && element.Type != UsfmElementTypes.Note)
					break;
				string endMarker = tokens.Count > 0 ? EndMarkerOf(element) : null;
				// Accepts the nested or plain form on either side: "+bd*" closes an element whose
				// end is "bd*", and "bd*" closes one whose end is "+bd*".
				if (endMarker == token.Marker || endMarker == "+" + token.Marker || "+" + endMarker == token.Marker)
				{
					// Elements opened inside the match are closed first, each with its own end
					// event. The match itself is then reported with the marker as written.
					while (state.Stack.Count > i + 1)
						Pop();
					state.Stack.RemoveAt(i);
					if (element.Type == UsfmElementTypes.Note)
						sink.EndNote(state, token.Marker);
					else
						sink.EndChar(state, token.Marker, element.Attributes);
					return;
				}
			}
			// With no match, nothing is closed.
			sink.Unmatched(state, token.Marker);
		}

		private string EndMarkerOf(UsfmParserElement element)
		{
			string end = element.Tag.Endmarker;
			// A tag without its own end marker ends with its marker plus "*".
			if (string.IsNullOrEmpty(end))
				end = element.Tag.Marker + "*";
			return element.Marker.StartsWith("+") ? "+" + end : end;
		}

		/// <summary>
		/// Whether an end marker for the token follows before the paragraph ends
		/// </summary>
		private bool IsClosed(UsfmToken token)
		{
			string end = token.EndMarker ?? token.Marker + "*";
			for (int i = state.Index + 1; i < tokens.Count; i++)
			{
				UsfmToken t = tokens[i];
				// The end marker is also accepted without a leading "+".
				if (t.Type == UsfmTokenType.End && (t.Marker == end || t.Marker == end.TrimStart('+')))
					return true;
				if (t.Type == UsfmTokenType.Paragraph || t.Type == UsfmTokenType.Chapter || t.Type == UsfmTokenType.Book)
					return false;
			}
			return false;
		}

		/// <summary>
		/// The text of a \marker ...\marker* right after the current token (alternate numbers), which is then skipped
		/// </summary>
		private string ReadAlternate(string marker)
		{
			int i = state.Index + 1;
			// Requires exactly three tokens: the marker, one text token and an end token. Anything
			// else returns null and consumes nothing.
			if (i + 2 < tokens.Count && tokens[i].Type == UsfmTokenType.Character && tokens[i].Marker == marker &&
				tokens[i + 1].Type == UsfmTokenType.Text && tokens[i + 2].Type == UsfmTokenType.End)
			{
				state.Index = i + 2;
				// ProcessToken never sees the skipped tokens, so their USFM length is added here
				// to keep VerseOffset in step with the text.
				state.VerseOffset += tokens.Skip(i).Take(3).Sum(t => t.ToUsfm(false, !tokensPreserveWhitespace).Length);
				return tokens[i + 1].Text.Trim();
			}
			return null;
		}

		/// <summary>
		/// The text of a \cp paragraph following a chapter (the published chapter number)
		/// </summary>
		private string ReadPublished(string marker)
		{
			// Looks ahead no further than the next verse or chapter.
			for (int i = state.Index + 1; i + 1 < tokens.Count; i++)
			{
				if (tokens[i].Type == UsfmTokenType.Paragraph && tokens[i].Marker == marker && tokens[i + 1].Type == UsfmTokenType.Text)
					return tokens[i + 1].Text.Trim();
				if (tokens[i].Type == UsfmTokenType.Verse || tokens[i].Type == UsfmTokenType.Chapter)
					break;
			}
			return null;
		}

		/// <summary>
		/// The category (\cat ...\cat*) at the start of a note or sidebar
		/// </summary>
		private string ReadCategory()
		{
			int i = state.Index + 1;
			// Only the token right after is checked and nothing is skipped, so the \cat tokens are
			// later processed as ordinary tokens.
			if (i + 2 < tokens.Count && tokens[i].Marker == "cat" && tokens[i + 1].Type == UsfmTokenType.Text)
				return tokens[i + 1].Text.Trim();
			return null;
		}

		private static int LeadingNumber(string data)
		{
			int n = 0;
			// "3-4" gives 3; null, or text not starting with a digit, gives 0.
			foreach (char c in data ?? "")
			{
				if (c < '0' || c > '9')
					break;
				n = n * 10 + (c - '0');
			}
			return n;
		}

		private UsfmParserElement Push(UsfmElementTypes type, UsfmToken token)
		{
			// The element is returned so callers can set IsClosed on it.
			var element = new UsfmParserElement(type, token.Marker, scrStylesheet.GetTag(token.Marker), token.Attributes);
			state.Stack.Add(element);
			return element;
		}

		/// <summary>
		/// Close the innermost element, telling the sink
		/// </summary>
		private void Pop()
		{
			UsfmParserElement element = state.Stack[state.Stack.Count - 1];
			state.Stack.RemoveAt(state.Stack.Count - 1);
			switch (element.Type)
			{
				case UsfmElementTypes.Book: sink.EndBook(state, element.Marker); break;
				case UsfmElementTypes.Para:
					state.ParaStart = false;	// no paragraph is current now
					sink.EndPara(state, element.Marker);
					break;
				case UsfmElementTypes.Char: sink.EndChar(state, element.Marker, element.Attributes); break;
				case UsfmElementTypes.Note: sink.EndNote(state, element.Marker); break;
				case UsfmElementTypes.Table: sink.EndTable(state); break;
				case UsfmElementTypes.Row: sink.EndRow(state, element.Marker); break;
				case UsfmElementTypes.Cell: sink.EndCell(state, element.Marker); break;
				case UsfmElementTypes.Sidebar: sink.EndSidebar(state, element.Marker); break;
			}
		}

		private void CloseAll()
		{
			while (state.Stack.Count > 0)
				Pop();
		}

		/// <summary>
		/// Close elements from the innermost out until one of the given kinds is reached
		/// </summary>
		private void CloseAllBut(params UsfmElementTypes[] keep)
		{
			// Stops at the first element of a kept kind, even if elements of other kinds lie below
			// it.
			while (state.Stack.Count > 0 && !keep.Contains(state.Stack[state.Stack.Count - 1].Type))
				Pop();
		}

		/// <summary>
		/// Close open character styles (and with notes, notes too)
		/// </summary>
		private void CloseChars(bool notes)
		{
			while (state.Stack.Count > 0)
			{
				UsfmElementTypes type = state.Stack[state.Stack.Count - 1].Type;
				// With notes false, an open note stops the loop, so a new note or character style
				// inside a note closes only the styles within it.
				if (type != UsfmElementTypes.Char && !(notes && type == UsfmElementTypes.Note))
					break;
				Pop();
			}
		}
	}
}

using System.Collections.Generic;
using System.Linq;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// A text token of a project's text: the text, where it stands (verse and offset into the verse's text)
	/// and the tokens before and after it.
	/// </summary>
	public class ParatextTextToken : ITextToken
	{
		public ParatextTextToken(string text, VerseRef verseRef, int verseOffset, ParatextTextToken prevToken = null,
			ParatextTextToken nextToken = null, ScrTag style = null, TextType textType = TextType.VerseText,
			bool isParagraphStart = false, bool isNoteStart = false, bool isCellStart = false, bool inSideBar = false)
		{
			Text = text;
			VerseRef = verseRef;
			VerseOffset = verseOffset;
			PrevToken = prevToken;
			NextToken = nextToken;
			Style = style;
			TextType = textType;
			IsParagraphStart = isParagraphStart;
			IsNoteStart = isNoteStart;
			IsCellStart = isCellStart;
			InSideBar = inSideBar;
			IsPublishable = style == null || (style.TextProperties & ScrTextProperties.publishable) != 0;
		}

		public string Text { get; }

		public TextType TextType { get; }

		public VerseRef VerseRef { get; }

		/// <summary>Offset of the text into the USFM text of its verse</summary>
		public int VerseOffset { get; }

		/// <summary>Style of the text (null when unknown)</summary>
		public ScrTag Style { get; }

		public string StyleName => Style?.Marker ?? "";

		public ParatextTextToken PrevToken { get; set; }

		public ParatextTextToken NextToken { get; set; }

		public bool IsParagraphStart { get; }

		public bool IsNoteStart { get; }

		public bool IsCellStart { get; }

		public bool InSideBar { get; }

		/// <summary>True when the text is printed (not a comment or other unpublished text)</summary>
		public bool IsPublishable { get; }

		public bool IsStudyBibleContent { get; set; }

		/// <summary>True when no text of the same verse comes before this token</summary>
		public bool IsAtStartOfVerse()
		{
			for (ParatextTextToken tok = PrevToken; tok != null; tok = tok.PrevToken)
			{
				if (!tok.VerseRef.Equals(VerseRef))
					return true;
				if (tok.TextType == TextType.VerseText && !string.IsNullOrWhiteSpace(tok.Text))
					return false;
			}
			return true;
		}

		/// <summary>True when this token or one after it in the same verse holds verse text</summary>
		public bool VerseContainsVerseText()
		{
			for (ParatextTextToken tok = this; tok != null && tok.VerseRef.Equals(VerseRef); tok = tok.NextToken)
			{
				if (tok.TextType == TextType.VerseText && !string.IsNullOrWhiteSpace(tok.Text))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The text tokens of USFM (given as USFM tokens starting at the given reference): the text of each element with
		/// its kind, and the chapter and verse numbers as tokens of their own.
		/// </summary>
		public static List<ParatextTextToken> FromUsfmTokens(ScrStylesheet stylesheet, List<UsfmToken> usfmTokens, VerseRef startRef)
		{
			var result = new List<ParatextTextToken>();
			var parser = new UsfmParser(stylesheet, usfmTokens, startRef);
			bool paragraphStart = false, noteStart = false, cellStart = false;
			while (parser.ProcessToken())
			{
				UsfmParserState state = parser.State;
				UsfmToken token = parser.Token;
				ParatextTextToken textToken = null;
				switch (token.Type)
				{
					case UsfmTokenType.Paragraph:
						paragraphStart = true;
						break;
					case UsfmTokenType.Note:
						noteStart = true;
						break;
					case UsfmTokenType.Character:
						cellStart |= state.Stack.Count > 0 && state.Stack[state.Stack.Count - 1].Type == UsfmElementTypes.Cell;
						break;
					case UsfmTokenType.Chapter:
						textToken = new ParatextTextToken(token.Data ?? "", state.VerseRef.Clone(), state.VerseOffset, null, null,
							stylesheet.GetTag(token.Marker), TextType.ChapterNumber, true);
						paragraphStart = false;
						break;
					case UsfmTokenType.Verse:
						// A verse number has the style of the paragraph it stands in (a verse in a heading is found so)
						textToken = new ParatextTextToken(token.Data ?? "", state.VerseRef.Clone(), state.VerseOffset, null, null,
							state.ParaTag ?? stylesheet.GetTag(token.Marker), TextType.VerseNumber, paragraphStart);
						paragraphStart = false;
						break;
					case UsfmTokenType.Text:
						// The text of the \id line is no text of the book
						if (string.IsNullOrEmpty(token.Text) || state.Stack.Count > 0 && state.Stack[state.Stack.Count - 1].Type == UsfmElementTypes.Book)
							break;
						ScrTag tag = state.Stack.LastOrDefault(e => e.Tag != null && e.Type != UsfmElementTypes.Cell &&
							e.Type != UsfmElementTypes.Table && e.Type != UsfmElementTypes.Row)?.Tag;
						textToken = new ParatextTextToken(token.Text, state.VerseRef.Clone(), state.VerseOffset, null, null, tag,
							TextTypeOf(state, tag), paragraphStart, noteStart, cellStart,
							state.Stack.Any(e => e.Type == UsfmElementTypes.Sidebar));
						paragraphStart = noteStart = cellStart = false;
						break;
				}
				if (textToken == null)
					continue;
				textToken.IsStudyBibleContent = state.InStudyBibleContent;
				if (result.Count > 0)
				{
					textToken.PrevToken = result[result.Count - 1];
					result[result.Count - 1].NextToken = textToken;
				}
				result.Add(textToken);
			}
			return result;
		}

		private static TextType TextTypeOf(UsfmParserState state, ScrTag tag)
		{
			if (state.NoteTag != null)
				return TextType.NoteText;
			if (state.IsFigure)
				return TextType.Figure;
			switch (tag?.TextType)
			{
				case null:
					return TextType.Unknown;
				case ScrTextType.VerseText:
					return state.VerseRef.VerseNum == 0 ? TextType.NoVerse : TextType.VerseText;
				case ScrTextType.Section:
					return TextType.Section;
				case ScrTextType.NoteText:
					return TextType.NoteText;
				case ScrTextType.ChapterNumber:
					return TextType.ChapterNumber;
				case ScrTextType.VerseNumber:
					return TextType.VerseNumber;
				default:
					return tag.StyleType == ScrStyleType.Unknown ? TextType.Unknown : TextType.Other;
			}
		}

		public override string ToString()
		{
			return VerseRef + " " + TextType + ": " + Text;
		}
	}
}

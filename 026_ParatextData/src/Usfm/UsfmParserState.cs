using System;
using System.Collections.Generic;
using System.Linq;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// Kind of an open element of USFM text
	/// </summary>
	public enum UsfmElementTypes
	{
		Book,
		Para,
		Char,
		Table,
		Row,
		Cell,
		Note,
		Sidebar
	}

	/// <summary>
	/// One open element (book, paragraph, character style, note, table part, sidebar) of the parser's stack
	/// </summary>
	public sealed class UsfmParserElement
	{
		public UsfmParserElement(UsfmElementTypes type, string marker, ScrTag tag, NamedAttribute[] attributes = null)
		{
			Type = type;
			Marker = marker;
			Tag = tag;
			Attributes = attributes;
		}

		public UsfmElementTypes Type { get; }

		/// <summary>The marker as written (with a '+' when nested)</summary>
		public string Marker { get; }

		public ScrTag Tag { get; }

		public NamedAttribute[] Attributes { get; }

		/// <summary>Whether an end marker closes the element (not closed implicitly)</summary>
		public bool IsClosed { get; set; }
	}

	/// <summary>
	/// Where a UsfmParser is in USFM text: reference, offset in the verse, open elements and the current token.
	/// </summary>
	public partial class UsfmParserState
	{
		public UsfmParserState(ScrStylesheet scrStylesheet, VerseRef verseRef)
		{
			ScrStylesheet = scrStylesheet;
			VerseRef = verseRef;
			Stack = new List<UsfmParserElement>();
			Index = -1;
		}

		/// <summary>
		/// A copy with its own stack
		/// </summary>
		protected UsfmParserState(UsfmParserState other)
		{
			ScrStylesheet = other.ScrStylesheet;
			VerseRef = other.VerseRef.Clone();
			VerseOffset = other.VerseOffset;
			Stack = new List<UsfmParserElement>(other.Stack);
			Index = other.Index;
			Tokens = other.Tokens;
			Token = other.Token;
			ParaStart = other.ParaStart;
			SpecialToken = other.SpecialToken;
		}

		public ScrStylesheet ScrStylesheet { get; }

		/// <summary>Reference of the current verse</summary>
		public VerseRef VerseRef { get; set; }

		/// <summary>Offset of the current token in the USFM of the current verse</summary>
		public int VerseOffset { get; set; }

		/// <summary>Open elements, outermost first</summary>
		public List<UsfmParserElement> Stack { get; private set; }

		/// <summary>Index of the current token</summary>
		public int Index { get; set; }

		public IReadOnlyList<UsfmToken> Tokens { get; internal set; }

		/// <summary>The current token</summary>
		public UsfmToken Token { get; internal set; }

		/// <summary>Whether no text has come since the current paragraph started</summary>
		public bool ParaStart { get; set; }

		/// <summary>Whether the current token is part of a marker's data (a number or caller), not text of the verse</summary>
		public bool SpecialToken { get; set; }

		public ScrTag ParaTag => Stack.LastOrDefault(e => e.Type == UsfmElementTypes.Para || e.Type == UsfmElementTypes.Row)?.Tag;

		/// <summary>The innermost character style</summary>
		public ScrTag CharTag => Stack.Count > 0 && Stack[Stack.Count - 1].Type == UsfmElementTypes.Char ? Stack[Stack.Count - 1].Tag : null;

		public ScrTag NoteTag => Stack.LastOrDefault(e => e.Type == UsfmElementTypes.Note)?.Tag;

		public bool IsFigure => CharTag?.Marker == "fig";

		/// <summary>Whether the text is verse text (not a heading, note, figure or other text)</summary>
		public bool IsVerseText
		{
			get
			{
				if (SpecialToken)
					return false;
				foreach (UsfmParserElement element in Stack)
				{
					switch (element.Type)
					{
						case UsfmElementTypes.Para:
						case UsfmElementTypes.Row:
						case UsfmElementTypes.Char:
							if (element.Tag.StyleType != ScrStyleType.Unknown && element.Tag.TextType != ScrTextType.VerseText)
								return false;
							break;
						case UsfmElementTypes.Book:
							// Text of the \id line
							if (element == Stack[Stack.Count - 1])
								return false;
							break;
						case UsfmElementTypes.Note:
						case UsfmElementTypes.Sidebar:
							return false;
					}
				}
				return true;
			}
		}

		/// <summary>Whether the text is printed</summary>
		public bool IsPublishable => !SpecialToken && !OpenElementHas(ScrTextProperties.nonpublishable);

		/// <summary>Whether the text is printed and in the language of the project</summary>
		public bool IsPublishableVernacular => IsPublishable && !OpenElementHas(ScrTextProperties.nonvernacular);

		/// <summary>
		/// Whether an open element's style has the property. The book element (\id) stays open through the whole
		/// book, so it counts only for the text of its own line.
		/// </summary>
		private bool OpenElementHas(ScrTextProperties property)
		{
			return Stack.Where((e, i) => e.Type != UsfmElementTypes.Book || i == Stack.Count - 1)
				.Any(e => e.Tag != null && (e.Tag.TextProperties & property) != 0);
		}

		/// <summary>Whether the text is in a character style that is not plain verse text (e.g. a label or a reference)</summary>
		public bool IsSpecialText => Stack.Any(e => e.Type == UsfmElementTypes.Char && e.Tag.TextType != ScrTextType.VerseText);

		/// <summary>Whether the text is study bible content (a sidebar, an extended note or a category)</summary>
		public bool InStudyBibleContent => Stack.Any(e => e.Type == UsfmElementTypes.Sidebar ||
			e.Marker == "ef" || e.Marker == "ex" || e.Marker == "cat");

		public virtual object Clone()
		{
			return new UsfmParserState(this);
		}

		public override string ToString()
		{
			return VerseRef + " " + string.Join("/", Stack.Select(e => e.Marker));
		}
	}
}

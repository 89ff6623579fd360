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

		public override string ToString()
		{
			return VerseRef + " " + TextType + ": " + Text;
		}
	}
}

using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// A run of text of one kind (verse text, note, heading, ...) as the checks read it, without the markers
	/// around it.
	/// </summary>
	public interface ITextToken
	{
		/// <summary>The text</summary>
		string Text { get; }

		/// <summary>Kind of text</summary>
		TextType TextType { get; }

		/// <summary>Marker of the paragraph or character style the text is in</summary>
		string StyleName { get; }

		/// <summary>Verse the text is in</summary>
		VerseRef VerseRef { get; }

		/// <summary>True when the text starts a paragraph</summary>
		bool IsParagraphStart { get; }

		/// <summary>True when the text starts a note</summary>
		bool IsNoteStart { get; }

		/// <summary>True when the text starts a table cell</summary>
		bool IsCellStart { get; }

		/// <summary>True when the text is in a sidebar</summary>
		bool InSideBar { get; }

		/// <summary>True when the text is Study Bible content (sidebars, extended notes)</summary>
		bool IsStudyBibleContent { get; }
	}
}

/*
 * Every callback here is an empty virtual method, so a subclass only has to override the calls it
 * handles. Books, paragraphs, character styles, notes, tables, rows, cells and sidebars each have
 * a Start and an End call. Chapters, verses, milestones, text and optional breaks each have a
 * single call. Each call gets the parser's UsfmParserState, which holds the current reference, the
 * open elements and the current token.
 */
namespace Paratext.Data
{
	/// <summary>
	/// Receives the structure of USFM text from a UsfmParser. Each method does nothing here; a sink overrides the ones it needs.
	/// </summary>
	public class UsfmParserSink
	{
		/// <summary>Any marker, before the call for its kind</summary>
		public virtual void GotMarker(UsfmParserState state, string marker) { }

		public virtual void StartBook(UsfmParserState state, string marker, string code) { }

		public virtual void EndBook(UsfmParserState state, string marker) { }

		public virtual void Chapter(UsfmParserState state, string number, string marker, string altNumber, string pubNumber) { }

		public virtual void Verse(UsfmParserState state, string number, string marker, string altNumber, string pubNumber) { }

		public virtual void StartPara(UsfmParserState state, string marker, bool unknown, NamedAttribute[] namedAttributes = null) { }

		public virtual void EndPara(UsfmParserState state, string marker) { }

		/// <summary>
		/// The marker arrives without the '+' that nested character markers carry; the stack's
		/// UsfmParserElement.Marker still holds it as written.
		/// </summary>
		public virtual void StartChar(UsfmParserState state, string markerWithoutPlus, bool closed, bool unknown = false, NamedAttribute[] namedAttributes = null) { }

		public virtual void EndChar(UsfmParserState state, string marker, NamedAttribute[] attributes = null) { }

		public virtual void StartNote(UsfmParserState state, string marker, string caller, string category, bool closed) { }

		public virtual void EndNote(UsfmParserState state, string marker) { }

		public virtual void StartTable(UsfmParserState state) { }

		public virtual void EndTable(UsfmParserState state) { }

		public virtual void StartRow(UsfmParserState state, string marker) { }

		public virtual void EndRow(UsfmParserState state, string marker) { }

		/// <summary>
		/// The alignment arrives as a string and the column span as a plain count.
		/// </summary>
		public virtual void StartCell(UsfmParserState state, string marker, string align, int colspan) { }

		public virtual void EndCell(UsfmParserState state, string marker) { }

		public virtual void StartSidebar(UsfmParserState state, string marker, string category, bool closed) { }

		public virtual void EndSidebar(UsfmParserState state, string marker) { }

		public virtual void Milestone(UsfmParserState state, string marker, bool startMilestone, NamedAttribute[] namedAttributes) { }

		/// <summary>
		/// To tell verse text from headings, notes or marker data, check the state's IsVerseText,
		/// IsPublishable and SpecialToken.
		/// </summary>
		public virtual void Text(UsfmParserState state, string text) { }

		/// <summary>An optional line break (//)</summary>
		public virtual void OptBreak(UsfmParserState state) { }

		/// <summary>An end marker with no open marker it closes</summary>
		public virtual void Unmatched(UsfmParserState state, string marker) { }
	}
}

using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// A selection of scripture text: the verse (and for a selection over several verses, the last one), the selected USFM,
	/// its position in the verse's USFM and the text around it.
	/// </summary>
	public class ScriptureSelection
	{
		public ScriptureSelection()
			: this(new VerseRef())
		{
		}

		public ScriptureSelection(VerseRef verseRef, string selectedText = "", int startPosition = 0, string contextBefore = "",
			string contextAfter = "")
			: this(verseRef, verseRef, selectedText, startPosition, contextBefore, contextAfter)
		{
		}

		public ScriptureSelection(VerseRef verseRef, VerseRef endVerseRef, string selectedText, int startPosition,
			string contextBefore = "", string contextAfter = "")
		{
			VerseRef = verseRef;
			EndVerseRef = endVerseRef;
			SelectedText = selectedText ?? "";
			StartPosition = startPosition;
			ContextBefore = contextBefore ?? "";
			ContextAfter = contextAfter ?? "";
		}

		/// <summary>The verse the selection starts in</summary>
		public VerseRef VerseRef { get; set; }

		/// <summary>The verse the selection ends in</summary>
		public VerseRef EndVerseRef { get; set; }

		public string SelectedText { get; set; }

		/// <summary>Offset of the selection in the USFM of its verse</summary>
		public int StartPosition { get; set; }

		/// <summary>Text just before the selection</summary>
		public string ContextBefore { get; set; }

		/// <summary>Text just after the selection</summary>
		public string ContextAfter { get; set; }

		public int Length => SelectedText.Length;

		public int EndPosition => StartPosition + Length;

		public override string ToString()
		{
			return VerseRef + " @" + StartPosition + ": " + SelectedText;
		}
	}
}

using System;
using System.Text.RegularExpressions;
using SIL.Scripture;

namespace Paratext.Data
{
	/// <summary>
	/// A selection of scripture text: the verse (and for a selection over several verses, the last one), the selected USFM,
	/// its position in the verse's USFM and the text around it. Selections sort in verse order, then by position.
	/// </summary>
	public class ScriptureSelection : IComparable<ScriptureSelection>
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

		public int CompareTo(ScriptureSelection other)
		{
			int compare = VerseRef.CompareTo(other.VerseRef);
			return compare != 0 ? compare : StartPosition.CompareTo(other.StartPosition);
		}

		/// <summary>A copy of the selection, changed without changing this one</summary>
		public ScriptureSelection Clone()
		{
			return (ScriptureSelection)MemberwiseClone();
		}

		/// <summary>
		/// Widens this selection to the whole words at its ends, taken from the text around it (not reaching into a
		/// verse reference at the end of the text before).
		/// </summary>
		public void ExpandSelectionToNearestWord(CharacterCategorizer cc)
		{
			int before = ContextBefore.Length;
			string beforeText = ContextBefore, selection = SelectedText, after = ContextAfter;
			Match verseRefMatch = Regex.Match(beforeText, @"(\\v\s\d+)[^\\]*$");
			ExpandToNearestWord(cc, ref before, ref beforeText, ref selection, ref after,
				verseRefMatch.Success ? verseRefMatch.Value.Length : 0);
			StartPosition -= ContextBefore.Length - before;
			ContextBefore = beforeText;
			SelectedText = selection;
			ContextAfter = after;
		}

		/// <summary>
		/// Widen a selection to the whole words at its ends: word-forming characters just before it (not reaching into the
		/// verse reference at the end of the text before) and just after it join the selection.
		/// </summary>
		/// <param name="cc">tells the word-forming characters</param>
		/// <param name="before">length of the text before, updated</param>
		/// <param name="beforeText">the text before, updated</param>
		/// <param name="selection">the selection, updated</param>
		/// <param name="after">the text after, updated</param>
		/// <param name="verseReferenceLength">length of the end of the text before from its last \v (0: none)</param>
		public static void ExpandToNearestWord(CharacterCategorizer cc, ref int before, ref string beforeText, ref string selection,
			ref string after, int verseReferenceLength)
		{
			int lowerBound = verseReferenceLength > 0 ? beforeText.Length - verseReferenceLength : 0;
			if (selection.Length == 0 || cc.IsWordFormingCharacter(selection[0]))
			{
				int start = beforeText.Length;
				while (start > lowerBound && cc.IsWordFormingCharacter(beforeText[start - 1]))
					start--;
				selection = beforeText.Substring(start) + selection;
				beforeText = beforeText.Substring(0, start);
			}
			if (selection.Length == 0 || cc.IsWordFormingCharacter(selection[selection.Length - 1]))
			{
				int end = 0;
				while (end < after.Length && cc.IsWordFormingCharacter(after[end]))
					end++;
				selection += after.Substring(0, end);
				after = after.Substring(end);
			}
			before = beforeText.Length;
		}

		public override string ToString()
		{
			return VerseRef + " @" + StartPosition + ": " + SelectedText;
		}
	}
}

/*
 * Represents one annotation for each zero-width or special space character found in verse USFM, as
 * created by ZeroWidthCharacterMarkupSource. It selects exactly that one character at its index
 * and gives it a "zwmarkup_" style built from the label, e.g. "zwmarkup_Zwj". It shows the tooltip
 * as hover text and has no icon or click handling.
 */
using Paratext.Data;
using Paratext.InternalShared.ScriptureEditor;
using PtxUtils;
using SIL.Scripture;

namespace Paratext.Base.UsfmDiff
{
	/// <summary>
	/// Annotation for invisible zero-width characters
	/// </summary>
	public class ZeroWidthCharacterMarkupAnnotation : Annotation
	{
		private readonly VerseRef _verseRef;
		private readonly int _index;
		private readonly char _zeroWidthChar;
		private readonly string _label;
		private readonly string _tooltip;

		public ZeroWidthCharacterMarkupAnnotation(VerseRef verseRef, int index, char zeroWidthChar, string label, string tooltip)
		{
			_verseRef = verseRef;
			_index = index;
			_zeroWidthChar = zeroWidthChar;
			_label = label;
			_tooltip = tooltip;
		}

		public ScriptureSelection ScriptureSelection
		{
			// A new selection is built on every access.
			get { return new ScriptureSelection(_verseRef, _zeroWidthChar.ToString(), _index); }
		}

		public ScriptureSelection RecalculatedScriptureSelection { get; set; }

		public string Style
		{
			get { return $"zwmarkup_{_label}"; }
		}

		public string Icon
		{
			get { return null; }
		}

		public bool Click(int button, bool onIcon, object control, Coordinates point)
		{
			return false;
		}

		public string HoverText
		{
			get { return _tooltip; }
		}
	}
}

using System;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// A selection inside a study Bible addition: the USFM of the addition split at the selection, the addition
	/// (SelectedAddition), the id of its element in the editor (ElementId) and the caret's offset in it.
	/// </summary>
	public class StudyBibleUsfmSelection : UsfmSelection
	{
		public StudyBibleUsfmSelection(UsfmSelection selection, Guid selectedAddition, string elementId, uint charOffset = 0)
			: this(selection.Before, selection.Selection, selection.After, selectedAddition, elementId, charOffset)
		{
		}

		public StudyBibleUsfmSelection(string before, string selection, string after, Guid selectedAddition,
			string elementId, uint charOffset = 0)
			: base(before, selection, after)
		{
			SelectedAddition = selectedAddition;
			ElementId = elementId;
			CharOffset = charOffset;
		}

		public Guid SelectedAddition { get; }

		public string ElementId { get; }

		public uint CharOffset { get; }
	}
}

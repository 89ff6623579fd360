/*
 * Undoable action that adds an entry to a names index, and on undo removes it again by its Id.
 */
using CBUtilities;

namespace NamesIndexTool.Data
{
	public class AddEntryAction : UndoableAction
	{
		#region Private fields

		NamesIndex ni;
		NIEntry entry;
		#endregion

		#region Constructor
		public AddEntryAction(NamesIndex ni, NIEntry entry)
		{
			this.ni = ni;
			this.entry = entry;
		}
		#endregion

		#region UndoableAction members
		public void Do()
		{
			ni.AddEntry(entry);
		}

		public void Undo()
		{
			ni.RemoveEntry(entry.Id);
		}
		#endregion
	}
}

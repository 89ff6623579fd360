/*
 * Undoable action that deletes an entry from a names index after removing its Id from the See list
 * of every other entry that refers to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CBUtilities;

namespace NamesIndexTool.Data
{
	public class DeleteEntryAction : UndoableAction
	{
		#region Private fields

		NIEntry entry;
		NamesIndex ni;
		List<int> sees;
		#endregion

		#region Constructor
		public DeleteEntryAction(NamesIndex ni, NIEntry entry)
		{
			this.entry = entry;
			this.ni = ni;
		}
		#endregion

		#region UndoableAction members
		public void Do()
		{
			// Do rebuilds this list of referring entries each time, and Undo re-adds the Id to
			// exactly those entries, so Undo must only run after Do.
			sees = new List<int>();
			foreach (NIEntry e in ni.Entries)
			{
				if (e.See.Contains(entry.Id))
				{
					sees.Add(e.Id);
					e.See.Remove(entry.Id);
				}
			}

			// Final task to do is remove it from the list.
			ni.RemoveEntry(entry.Id);
		}

		public void Undo()
		{
			ni.AddEntry(entry);
			foreach (int eId in sees)
				ni[eId].See.Add(entry.Id);
		}
		#endregion
	}
}

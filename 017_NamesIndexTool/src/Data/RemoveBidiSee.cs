/*
 * Undoable action that unlinks two entries by removing each one's Id from the other's See list;
 * Undo restores both links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CBUtilities;
using NamesIndexTool.Data;

namespace NamesIndexTool.Data
{
	public class RemoveBidiSee : UndoableAction
	{
		#region Private fields

		NIEntry entryA;
		NIEntry entryB;
		#endregion

		#region Constructor
		public RemoveBidiSee(NIEntry entryA, NIEntry entryB)
		{
			this.entryA = entryA;
			this.entryB = entryB;
		}
		#endregion

		#region UndoableAction members
		public void Do()
		{
			entryA.See.Remove(entryB.Id);
			entryB.See.Remove(entryA.Id);
		}

		public void Undo()
		{
			// The Contains checks stop Undo from duplicating an Id when the link is still present
			// in either direction.
			if (!entryA.See.Contains(entryB.Id))
				entryA.See.Add(entryB.Id);
			if (!entryB.See.Contains(entryA.Id))
				entryB.See.Add(entryA.Id);
		}
		#endregion
	}
}

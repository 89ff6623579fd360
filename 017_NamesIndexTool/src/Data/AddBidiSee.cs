/*
 * Undoable action that links two entries to each other by adding each one's Id to the other's See
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CBUtilities;

namespace NamesIndexTool.Data
{
	public class AddBidiSee : UndoableAction
	{
		#region Private fields

		NIEntry entryA;
		NIEntry entryB;
		#endregion

		#region Constructor
		public AddBidiSee(NIEntry entryA, NIEntry entryB)
		{
			this.entryA = entryA;
			this.entryB = entryB;
		}
		#endregion

		#region UndoableAction members
		public void Do()
		{
			// The Contains checks stop an Id from being added twice when a link already exists in
			// either direction.
			if (!entryA.See.Contains(entryB.Id))
				entryA.See.Add(entryB.Id);
			if (!entryB.See.Contains(entryA.Id))
				entryB.See.Add(entryA.Id);
		}

		public void Undo()
		{
			entryA.See.Remove(entryB.Id);
			entryB.See.Remove(entryA.Id);
		}
		#endregion
	}
}

/*
 * Bundles an array of changes under one description, so one stack entry undoes or redoes them all,
 * running each inner change in array order.
 */
using System.Collections.Generic;

namespace PtxUtils.UndoRedo
{
	/// <summary>
	/// A undo/redo-able change that groups together multiple other changes
	/// </summary>
	public sealed class MultiItemChange : UndoRedoChange
	{
		private readonly UndoRedoChange[] itemChanges;

		public MultiItemChange(UndoRedoChange[] itemChanges, string description)
		{
			this.itemChanges = itemChanges;
			Description = description;
		}

		public IEnumerable<UndoRedoChange> AllChanges
		{
			get { return itemChanges; }
		}

		#region UndoRedoChange Members

		public void Undo()
		{
			foreach (var change in itemChanges)
				change.Undo();
		}

		public void Redo()
		{
			foreach (var change in itemChanges)
				change.Redo();
		}


		public string Description { get;
			private set; }

		#endregion
	}
}

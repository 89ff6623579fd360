/*
 * Clones each watched item at construction and, on disposal, compares every item with its clone.
 * All items that differ are pushed onto an undo/redo stack as one grouped change. Subclasses turn
 * each difference into a change through CreateChange.
 */
using System;
using System.Collections.Generic;

namespace PtxUtils.UndoRedo
{
	public abstract class ItemChangeWatcher<T> : IDisposable
		where T : ICloneable, IDeepEquatable<T>
	{
		private readonly UndoRedoStack stack;
		private readonly string description;
		/// <summary>
		/// Index-aligned with itemsToWatch: entry i is the clone of item i.
		/// </summary>
		private readonly List<T> itemOriginalState = new List<T>();
		private readonly List<T> itemsToWatch = new List<T>();

		protected ItemChangeWatcher(UndoRedoStack stack, string description, IEnumerable<T> itemsToWatch)
		{
			this.stack = stack;
			this.description = description;
			foreach (var watchItem in itemsToWatch)
			{
				this.itemsToWatch.Add(watchItem);
				itemOriginalState.Add((T)watchItem.Clone());
			}
		}

		protected abstract UndoRedoChange CreateChange(T originalState, T newState);

		public void Dispose()
		{
			// Add a new MultiItemChange to the stack if there any any changes on watched items
			List<UndoRedoChange> changes = new List<UndoRedoChange>();
			for (int flexModelIndex = 0; flexModelIndex < itemsToWatch.Count; flexModelIndex++)
			{
				var oldModelState = itemOriginalState[flexModelIndex];
				var newModel = itemsToWatch[flexModelIndex];

				if (!oldModelState.DeepEquals(newModel))
				{
					// Cloning the new state keeps the change from tracking later edits to the live
					// item; null changes are dropped.
					var change = CreateChange(oldModelState, (T)newModel.Clone());
					if (change != null)
					{
						changes.Add(change);
					}
				}
			}

			if (changes.Count > 0)
				stack.AddChange(new MultiItemChange(changes.ToArray(), description));
		}
	}
}

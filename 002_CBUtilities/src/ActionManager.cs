using System;
using System.Collections.Generic;

namespace CBUtilities
{
	/// <summary>
	/// Keeps the undo and redo history of the actions done on an index.
	/// </summary>
	public class ActionManager
	{
		private class HistoryItem
		{
			public UndoableAction Action;
			public object Context;
			public string Description;
		}

		private readonly Stack<HistoryItem> undoStack = new Stack<HistoryItem>();
		private readonly Stack<HistoryItem> redoStack = new Stack<HistoryItem>();

		/// <summary>
		/// Raised after an action was done, undone or redone; the sender is the context given
		/// with the action.
		/// </summary>
		public event EventHandler ActionPerformed;

		/// <summary>
		/// Does the action and puts it on the undo history; the redo history is dropped.
		/// </summary>
		public void DoAction(UndoableAction action, object context, string description)
		{
			action.Do();
			undoStack.Push(new HistoryItem { Action = action, Context = context, Description = description });
			redoStack.Clear();
			OnActionPerformed(context);
		}

		public bool CanUndo => undoStack.Count > 0;

		public bool CanRedo => redoStack.Count > 0;

		public string UndoDescription => CanUndo ? undoStack.Peek().Description : "";

		public string RedoDescription => CanRedo ? redoStack.Peek().Description : "";

		public void Undo()
		{
			if (!CanUndo)
				return;
			HistoryItem item = undoStack.Pop();
			item.Action.Undo();
			redoStack.Push(item);
			OnActionPerformed(item.Context);
		}

		public void Redo()
		{
			if (!CanRedo)
				return;
			HistoryItem item = redoStack.Pop();
			item.Action.Do();
			undoStack.Push(item);
			OnActionPerformed(item.Context);
		}

		/// <summary>
		/// Forgets the whole history (e.g. when another index is opened).
		/// </summary>
		public void Clear()
		{
			undoStack.Clear();
			redoStack.Clear();
		}

		private void OnActionPerformed(object context)
		{
			ActionPerformed?.Invoke(context, EventArgs.Empty);
		}
	}
}

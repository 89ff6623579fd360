using System;
using System.Collections.Generic;

namespace PtxUtils.UndoRedo
{
	public sealed class UndoRedoStack
	{
		private readonly Stack<UndoRedoChange> undoStack = new Stack<UndoRedoChange>();
		private readonly Stack<UndoRedoChange> redoStack = new Stack<UndoRedoChange>();

		/// <summary>
		/// An event that is raised when the state of the stack changes
		/// </summary>
		public event Action Modified;

		/// <summary>
		/// An event that is raised when a change is undone
		/// </summary>
		public event ChangeUndoneRedoneDelegate ChangeUndone = null;

		/// <summary>
		/// An event that is raised when a change is redone
		/// </summary>
		public event ChangeUndoneRedoneDelegate ChangeRedone = null;

		public bool CanUndo
		{
			get { return undoStack.Count > 0; }
		}

		public bool CanRedo
		{
			get { return redoStack.Count > 0; }
		}

		/// <summary>
		/// Gets the description for the top-most undo change.
		/// Returns an empty string if CanUndo == false
		/// </summary>
		public string UndoDescription
		{
			get { return CanUndo ? undoStack.Peek().Description : ""; }
		}

		/// <summary>
		/// Gets the description for the top-most redo change.
		/// Returns an empty string if CanRedo == false
		/// </summary>
		public string RedoDescription
		{
			get { return CanRedo ? redoStack.Peek().Description : ""; }
		}

		/// <summary>
		/// Add a change to the undo/redo stack
		/// </summary>
		public void AddChange(UndoRedoChange change)
		{
			if (change == null)
				throw new ArgumentNullException("change");
			// The same instance on both stacks would be undone or redone twice.
			if (undoStack.Contains(change) || redoStack.Contains(change))
				throw new ArgumentException("The specified change is already on the undo/redo stack", "change");

			undoStack.Push(change);
			// Any new change discards the redo history, the usual linear undo model.
			redoStack.Clear();

			OnModified();
		}

		/// <summary>
		/// Undo the last change
		/// </summary>
		public void Undo()
		{
			if (!CanUndo)
				return;

			var change = undoStack.Pop();

			// If Undo throws, the change has already been popped and is on neither stack.
			change.Undo();

			redoStack.Push(change);

			// Modified fires before ChangeUndone, so Modified listeners see the stacks already
			// updated.
			OnModified();

			// inform any listeners of this event so they can do extra work
			if (ChangeUndone != null) {
				ChangeUndone(change);
			}
		}

		/// <summary>
		/// Redo a change
		/// </summary>
		public void Redo()
		{
			if (!CanRedo)
				return;

			var change = redoStack.Pop();

			// If Redo throws, the change has been popped and is lost from both stacks.
			change.Redo();

			undoStack.Push(change);

			OnModified();

			// inform any listeners of this event so they can do extra work
			if (ChangeRedone != null) {
				ChangeRedone(change);
			}
		}

		/// <summary>
		/// Clear the undo/redo stacks
		/// </summary>
		public void Clear()
		{
			undoStack.Clear();
			redoStack.Clear();

			OnModified();
		}

		private void OnModified()
		{
			if (Modified != null)
				Modified();
		}

		/// <summary>
		/// Receives the change that was just undone or redone.
		/// </summary>
		public delegate void ChangeUndoneRedoneDelegate(UndoRedoChange change);
	}
}

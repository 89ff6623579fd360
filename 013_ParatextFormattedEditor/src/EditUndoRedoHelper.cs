/*
 * Keeps undo and redo stacks of source snapshots, each paired with a way to restore the selection.
 * Reset seeds the undo stack with a base state that Undo never pops, so CanUndo needs at least two
 * entries. RecordUndoState pushes a state only when it differs from the top, clears the redo
 * stack, and trims the oldest entries beyond 100. Undo moves the top entry to the redo stack and
 * returns the new top, and Redo moves it back. Caret moves in the focused editor keep refreshing
 * the top state's selection unless it is locked.
 */
namespace Paratext.FormattedEditor
{
    using System;
    using System.Diagnostics;
    using System.Collections.Generic;
    using Adaptor;
    using quavitra;

    public sealed class UndoState
    {
        #region Variables
        public readonly object Source;
        public SelectionRestorer Selection;
        /// <summary>
        /// While this is set, selectionchange events no longer overwrite Selection. Undo clears it
        /// on the state that becomes the top.
        /// </summary>
        public bool SelectionLocked;
        #endregion

        #region Constructor
        public UndoState (object source, SelectionRestorer selection)
        {
            Source = source;
            Selection = selection;
        }
        #endregion
    }

    public class EditUndoRedoHelper
    {
        #region Constants
        private const int maxUndoStackSize = 100;
        #endregion

        #region Variables
        public static readonly BooleanSwitch traceSwitch = new BooleanSwitch ("TraceUndoRedoSwitch", "Undo/Redo tracing");
        private readonly IHtmlEditorAdaptor htmlEditor;
        private readonly ISelectionRestorable selectionRestorable;
        private readonly List<UndoState> undoStack = new List<UndoState>();
        private readonly List<UndoState> redoStack = new List<UndoState>();
        #endregion

        #region Events
        public event EventHandler UndoStackChanged;
        #endregion

        #region Constructor
        public EditUndoRedoHelper (IHtmlEditorAdaptor htmlEditor, ISelectionRestorable selectionRestorable)
        {
            this.htmlEditor = htmlEditor;
            this.selectionRestorable = selectionRestorable;
            htmlEditor.HtmlEvent += htmlEditor_HtmlEvent;
        }
        #endregion

        #region Methods
        public void Reset (object savedSource)
        {
            undoStack.Clear();
            // The base state has no selection restorer, so callers of Undo can receive a null
            // Selection.
            undoStack.Add (new UndoState (savedSource, null));
            redoStack.Clear();
            UndoStackChanged?.Invoke (this, EventArgs.Empty);
        }

        public void LockSelection()
        {
            if (undoStack.Count > 0 && ! undoStack[undoStack.Count - 1].SelectionLocked)
                undoStack[undoStack.Count - 1].SelectionLocked = true;
        }

        public void RecordUndoState (object source)
        {
            if (traceSwitch.Enabled)
                Trace.TraceInformation ("RecordUndoState()");

            // Nothing is recorded before Reset, because the stack is empty. Object.Equals compares
            // strings and other types that override Equals by value.
            if (undoStack.Count > 0 && ! Equals (undoStack[undoStack.Count - 1].Source, source))
            {
                redoStack.Clear();
                undoStack.Add (new UndoState (source, selectionRestorable.CreateSelectionRestorer()));
            }
            
            // Example: with 101 entries, one entry is removed from index 0. That entry can be the
            // base state that Reset added.
            if (undoStack.Count > maxUndoStackSize)
                undoStack.RemoveRange (0, undoStack.Count - maxUndoStackSize);
            // The event is raised even when no state was pushed.
            UndoStackChanged?.Invoke (this, EventArgs.Empty);
        }

        public UndoState Undo()
        {
            if (traceSwitch.Enabled)
                Trace.TraceInformation ("Undo()");

            if (undoStack.Count <= 1)
                return null;
            redoStack.Add (undoStack[undoStack.Count - 1]);
            undoStack.RemoveAt (undoStack.Count-1);
            // The new top is unlocked so that caret tracking updates it again.
            undoStack[undoStack.Count - 1].SelectionLocked = false;
            UndoStackChanged?.Invoke (this, EventArgs.Empty);
            return undoStack[undoStack.Count-1];
        }

        public UndoState Redo()
        {
            if (traceSwitch.Enabled) 
                Trace.TraceInformation ("Redo()");

            if (redoStack.Count <= 0)
                return null;
            // Redo does not apply the size limit, but its entries came off the undo stack, so the
            // count stays within the limit.
            undoStack.Add (redoStack[redoStack.Count - 1]);
            var retval = redoStack[redoStack.Count - 1];
            redoStack.RemoveAt (redoStack.Count - 1);
            UndoStackChanged?.Invoke (this, EventArgs.Empty);
            return retval;
        }

        public bool CanUndo => undoStack.Count > 1;
        public bool CanRedo => redoStack.Count > 0;
        #endregion

        #region Event handlers
        private void htmlEditor_HtmlEvent (object s, HtmlEventArgs e)
        {
            if (e.Event.EventType != "selectionchange")
                return;
            // Selection changes are tracked only while the editor has focus.
            if (!htmlEditor.Control.Focused)
                return;
            if (undoStack.Count <= 0 || undoStack[undoStack.Count - 1].SelectionLocked)
                return;
            // A state is updated only when a selection or insertion point exists and the
            // SelectionType is "None"; range selections leave the stored selection unchanged.
            if (!htmlEditor.GetSelectionDetails().DoesSelectionOrInsertionPointExist() ||
                htmlEditor.GetSelectionDetails().SelectionType != "None")
            {
                return;
            }
        
            undoStack[undoStack.Count - 1].Selection = selectionRestorable.CreateSelectionRestorer();
        }
        #endregion
    }
}

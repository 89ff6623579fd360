using System.Windows.Forms;
using System.Drawing;
using Adaptor;
using quavitra;

namespace Paratext.Base.ScriptureEditor
{
	/// <summary>
	/// The IFrameUserControl behind a FormattedScriptureView keeps a class of this type
	/// to manage enabling and disabling of DragAndDrop between the main pane and the
	/// Note Callers stylesheet contents pane.
	/// </summary>
	class DragDropEnabler
	{
		bool dragFromMe;

		public DragDropEnabler(IHtmlEditorAdaptor htmlEditor)
		{
			// Drag operations are tracked so that a drag starting in this editor can be a move
			// rather than only a copy.
			htmlEditor.DragDropped += htmlEditor_DragDropped;
			htmlEditor.DragLeaved += htmlEditor_DragLeaved;
			htmlEditor.DragEntered += htmlEditor_DragEntered;
			htmlEditor.DragDropStarted += htmlEditor_DragDropStarted;
		}

		#region Properties

		public bool EnableDragAndDrop { get; set; }
		public bool Editable { get; set; }

		#endregion

		#region Event Handlers

		/// <summary>
		/// Handles <see cref="IHtmlEditorAdaptor.DragDropped"/> event.
		/// </summary>
		DragDropEffects htmlEditor_DragDropped(DataObject dataObject, Point screenPoint)
		{
			// Dropping needs both editing and drag-and-drop enabled.
			if (!Editable || !EnableDragAndDrop)
				return DragDropEffects.None;
			DragDropEffects toReturn = DragDropEffects.Copy;
			// The move effect is used when we're dragging stuff around within our control
			// and we should move it only, not remove and insert it.
			if (dragFromMe)
				toReturn |= DragDropEffects.Move;
			return toReturn;
		}

		/// <summary>
		/// Handles <see cref="IHtmlEditorAdaptor.DragLeaved"/> event.
		/// </summary>
		void htmlEditor_DragLeaved()
		{
			// Leaving the control ends the in-control drag, so a drag re-entering is treated as a
			// copy.
			dragFromMe = false;
		}

		/// <summary>
		/// Handles <see cref="IHtmlEditorAdaptor.DragDropStarted"/> event.
		/// </summary>
		bool htmlEditor_DragDropStarted()
		{
			dragFromMe = true;
			return true;
		}

		/// <summary>
		/// Handles <see cref="IHtmlEditorAdaptor.DragEntered"/> event.
		/// </summary>
		DragDropEffects htmlEditor_DragEntered(DataObject dataObject, Point screenPoint)
		{
			// Dragging over read-only controls is not allowed.
			if (!EnableDragAndDrop || !dataObject.GetDataPresent(DataFormats.UnicodeText, true))
				return DragDropEffects.None;

			DragDropEffects toReturn = DragDropEffects.Copy;

			// The move effect is used when we're dragging stuff around within our control
			// and we should move it only, not remove and insert it.
			if (Editable && dragFromMe)
				toReturn |= DragDropEffects.Move;
			return toReturn;
		}

		#endregion
	}
}

using System.Drawing;
using System.Windows.Forms;

namespace HelpSystem.Internal
{
	/// <summary>
	/// Keeps the user from resizing a dialog whose auto-sizing was turned off (an auto-sized dialog can't be resized by
	/// dragging its border): a size changed by dragging goes back to the size the dialog had when the drag began.
	/// The program can still set the dialog's size.
	/// </summary>
	internal sealed class DialogResizeStopper
	{
		public DialogResizeStopper(Form dialog)
		{
			Size? sizeAtDragStart = null;
			dialog.ResizeBegin += (s, e) => sizeAtDragStart = dialog.Size;
			dialog.SizeChanged += (s, e) =>
			{
				if (sizeAtDragStart.HasValue && dialog.Size != sizeAtDragStart.Value)
					dialog.Size = sizeAtDragStart.Value;
			};
			dialog.ResizeEnd += (s, e) => sizeAtDragStart = null;
		}
	}
}

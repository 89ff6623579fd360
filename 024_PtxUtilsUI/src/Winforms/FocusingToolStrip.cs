using System.Windows.Forms;

namespace PtxUtils.UI.Winforms
{
	public class FocusingToolStrip : ToolStrip
	{
		/// <summary>
		/// Called whenever a windows message is sent to this ToolStrip.  Override this method if you need to
		/// handle or react to a specific message.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			// When the user activates this ToolStrip via the mouse and the parent form does not
			// contain keyboard focus, give focus to the parent form.
			switch (m.Msg)
			{
				// Sent when a click lands in an inactive window. The form is focused first, then
				// the base handles the message as usual.
				case WM_MOUSEACTIVATE:
					var form = FindForm();
					if ((form != null) && (form.CanFocus) && !form.ContainsFocus)
						form.Focus();
					break;
			}
			base.WndProc(ref m);
		}

		private const int WM_MOUSEACTIVATE = 0x021;
	}
}
